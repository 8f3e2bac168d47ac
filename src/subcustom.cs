/*
 * Downloads an asset bundle for a parented object and shows the bundle's first scene additively in
 * place of the object's own mesh. Cold start downloads from address only while no bundle is held,
 * and shows progress on a text mesh. Reset unloads scenes left from the previous load and loads
 * the first scene again. After a load, Update hides lights named Directional Light when a
 * replacement light exists, and moves the main camera to the bundle's camera, disabling that
 * camera. OnDestroy brings the hidden lights back, unloads the scene and releases the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class subcustom : MonoBehaviour
{
    public float mass;

    public msubsystem mbs;

    /// <summary>
    /// Download URL for the bundle, also exposed as an editable property; it is read each time a
    /// download starts.
    /// </summary>
    public string address;

    public AssetBundle LoadedAssetBundle;

    public bool abloaded;

    /// <summary>
    /// Shows the download percentage while a request runs and is cleared when the request ends.
    /// </summary>
    public TextMesh TM;

    readonly static Type[] componentstobesaved = { typeof(misubdevice), typeof(Transform), typeof(Rigidbody), typeof(MeshFilter), typeof(MeshRenderer), typeof(subcustom) };

    props.prop[] props = {  new props.prop { type = typeof (misubdevice), propertyname = "subdevicename", name_fr = "Nom", name_en = "Name", prefabindex = 3, linkedpropindex = -1 },
                            new props.prop { type = typeof (Transform), propertyname = "localPosition", name_fr = "Position (m)", name_en = "Position (m)", prefabindex = 0, linkedpropindex = -1 },
                            new props.prop { type = typeof (Transform), propertyname = "localRotation", name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex = 0, linkedpropindex = -1 },
                            new props.prop { type = typeof (Transform), propertyname = "localScale", name_fr = "Echelle", name_en = "Scale", prefabindex = 0, special = 1, linkedpropindex = 3 },
                            new props.prop { type = typeof (Transform), propertyname = "localScale", name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex = 0, special = 3, linkedpropindex = 2 },
                            new props.prop { type = typeof (msubsystem), propertyname = "visibility", name_fr = "Visible", name_en = "Visible", prefabindex = 2, special = 0, linkedpropindex = 0 },

                            new props.prop { type = typeof (subcustom), propertyname = "address", name_fr = "Définir l'adresse", name_en = "Set address", prefabindex = 3, special = 0, linkedpropindex = 0 } };

    /// <summary>
    /// Scene paths of the loaded bundle from the last reset. Only the first path is loaded, but
    /// every path is checked when unloading.
    /// </summary>
    string[] scenePath;

    /// <summary>
    /// 0 means no camera work. 1 is set after a load and lets Update deactivate the bundle camera's
    /// object. After its first pass Update sets it to 2, so the camera search keeps running every
    /// frame.
    /// </summary>
    int pleaseprocesscamera;
    /// <summary>
    /// Set after a load; Update handles it once and clears it.
    /// </summary>
    bool pleaseprocesslights;

    /// <summary>
    /// Lights that Update deactivated, kept so OnDestroy can reactivate them.
    /// </summary>
    List<GameObject> tobereactivated = new List<GameObject>();

    props.prop[] getprops()
    {
        return props;
    }

    void stop()
    {
    }
    void initialize()
    {
    }

    /// <summary>
    /// Does nothing until a bundle is loaded. It runs after each download and, through a parent
    /// body's reset, on later resets.
    /// </summary>
    public void reset()
    {
        if (!LoadedAssetBundle)
            return;

        if (scenePath != null && scenePath.Length != 0)
        {
            for (int i = 0; i < scenePath.Length; i++)
            {
                // Scenes from the previous load that are still loaded are unloaded before the
                // bundle's scenes are read again, so repeated resets do not stack copies.
                if (SceneManager.GetSceneByPath(scenePath[i]).isLoaded)
                    SceneManager.UnloadScene(scenePath[i]);
            }
        }

        // Loads the bundle's first scene additively, so the current scene stays, and hides this
        // object's own renderer. A bundle with no scenes leaves the renderer as it is.
        scenePath = LoadedAssetBundle.GetAllScenePaths();
        if (scenePath.Length != 0)
        {
            SceneManager.LoadScene(scenePath[0], LoadSceneMode.Additive);
            if (GetComponent<MeshRenderer>())
               GetComponent<MeshRenderer>().enabled = false;
        }
    }

    void play()
    {
    }

    void refresh()
    {
        coldstart();
    }

    /// <summary>
    /// Reactivates every hidden light and ignores any exception, such as from a light that has
    /// already been destroyed. It then unloads the first bundle scene, and the bundle together with
    /// the assets loaded from it.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < tobereactivated.Count; i++)
        {
            try
            {
                tobereactivated[i].SetActive(true);
            }
            catch (Exception)
            {
            }
        }

        tobereactivated = new List<GameObject>();

        if (scenePath != null && scenePath.Length != 0)
        {
            SceneManager.UnloadSceneAsync(scenePath[0]);
        }

        if (LoadedAssetBundle)
        {
            LoadedAssetBundle.Unload(true);
            LoadedAssetBundle = null;
            abloaded = false;
        }
    }

    /// <summary>
    /// Runs beside the request and updates the text once per frame with the truncated percentage:
    /// progress 0.456 gives 45.6 and shows "45%". The text is cleared when the request finishes.
    /// </summary>
    IEnumerator DownloadProgress(UnityWebRequestAsyncOperation operation)
    {
        while (!operation.isDone)
        {
            float progress = operation.progress * 100;

            TM.text = ((int)progress).ToString() + "%";
            yield return null;
           
        }
        TM.text = "";
    }

    /// <summary>
    /// Fetches the bundle bytes from address while DownloadProgress reports on the request. It then
    /// loads the bundle from memory and calls reset to load the bundle's scene.
    /// </summary>
    IEnumerator DownloadAndCache()
    {
        UnityWebRequest www = UnityWebRequest.Get(address);
        UnityWebRequestAsyncOperation operation = www.SendWebRequest();
        StartCoroutine(DownloadProgress(operation));
        yield return operation;

        // A failed download loads nothing; a later cold start or refresh tries again.
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError(www.error);
            yield break;
        }

        // A download that ends after another one loaded its bundle keeps that bundle.
        if (LoadedAssetBundle != null)
            yield break;
        LoadedAssetBundle = AssetBundle.LoadFromMemory(www.downloadHandler.data);
        abloaded = true;
        reset();
        // Update hides the lights and takes the camera that the loaded scene replaces.
        pleaseprocesslights = true;
        pleaseprocesscamera = 1;
    }

    void coldstart()
    {
        // The download starts only when no bundle is loaded, so cold starts or refreshes after a
        // load do not download again.
        if (LoadedAssetBundle == null)
        {
            StartCoroutine(DownloadAndCache());
        }
    }

    /// <summary>
    /// Unlike a body, this object must have a parent. Spawning without one returns -1 with a
    /// translated error; otherwise the download starts and 0 is returned.
    /// </summary>
    int spawned(out string error)
    {
        if (transform.parent == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent");
            return -1;
        }

        coldstart();
        error = "";
        return 0;
    }

    new void Start()
    {
        landsdef lds = GetComponent<landsdef>();
        if (lds)
            lds.componentstobesaved = componentstobesaved;

        for (int i = 0; i < props.Length; i++)
        {
            props[i].go = gameObject;
        }

        if (mbs)
        {
            mbs._externspawned += spawned;
            mbs._externcoldstart += coldstart;
            mbs._externgetprops += getprops;
            mbs._externplay += play;
            mbs._externstop += stop;
            mbs._externinitialize += initialize;
            mbs._externrefresh += refresh;
        }
    }

    void Update()
    {
        // The replacement light only acts as a marker. If any active light is named Replace
        // Directional Light, every active light named Directional Light is deactivated and
        // remembered.
        if (pleaseprocesslights)
        {
            Light[] lights = FindObjectsOfType<Light>();
            int indice = -1;
            int iL;
            for (iL = 0; iL < lights.Length; iL++)
            {
                if (lights[iL].name == "Replace Directional Light")
                {
                    indice = iL;
                }
            }
            if (indice != -1)
            {
                for (iL = 0; iL < lights.Length; iL++)
                {
                    if (lights[iL].name == "Directional Light")
                    {
                        tobereactivated.Add(lights[iL].gameObject);
                        lights[iL].gameObject.SetActive(false);
                    }
                }
            }
            pleaseprocesslights = false;
        }
        // Only active cameras are found. When several share a name, the last one found is used.
        if (pleaseprocesscamera != 0)
        {
            Camera[] cameras;

            int indexmain = -1;
            int indexscene = -1;

            cameras = FindObjectsOfType<Camera>();
            for (int i = 0; i < cameras.Length; i++)
            {
                if (cameras[i].name == "Main Camera")
                {
                    indexmain = i;
                }
                if (cameras[i].name == "Camera")
                {
                    indexscene = i;
                }
            }

            // When both cameras exist, the main camera takes the bundle camera's position and
            // rotation. The bundle camera's Camera and AudioListener are disabled, so only one
            // camera renders and only one listener stays active.
            if ((indexscene != -1) && (indexmain != -1))
            {
                cameras[indexmain].transform.position = cameras[indexscene].transform.position;
                cameras[indexmain].transform.rotation = cameras[indexscene].transform.rotation;

                Camera scom = cameras[indexscene].gameObject.GetComponent<Camera>();
                if (scom)
                    scom.enabled = false;

                AudioListener alc = cameras[indexscene].gameObject.GetComponent<AudioListener>();
                if (alc)
                    alc.enabled = false;

                // The bundle camera's object is deactivated only on the first pass; after that,
                // searches no longer find it.
                if (pleaseprocesscamera == 1)
                {
                    cameras[indexscene].gameObject.SetActive(false);
                }
            }

            if ((cameras != null) && (indexscene != -1) && (indexmain != -1))
            {
                cameras[indexmain].transform.position = cameras[indexscene].transform.position;
            }
            pleaseprocesscamera = 2;
        }
    }
}
