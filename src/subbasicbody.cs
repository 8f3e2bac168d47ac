/*
 * Gives a scene body its color, collider and physics setup, and hooks it into its subsystem and
 * network stub through delegates. Start registers spawn, cold start, property, play, initialize
 * and refresh handlers on the msubsystem. Update waits until a substub component is found and then
 * registers the packet and reset handlers on it. Network packets carry the body's world position
 * and rotation, 28 bytes, written and read in the same order. Two static methods let the user pick
 * a PNG thumbnail through a file dialog and preview it in the active property panel.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class subbasicbody : MonoBehaviour
{
    /// <summary>
    /// Start replaces the all-zero default with orange (250, 198, 0, 255); initialize and refresh
    /// apply it again to the renderer's material.
    /// </summary>
    public Color32 shapecolor;

    public string vignettename;
    /// <summary>
    /// Shared by all bodies and replaced on every call to doloadvignette that reads the file, even
    /// when the preview check then reports a wrong size.
    /// </summary>
    public static Texture2D vignette;

    /// <summary>
    /// Receives this body's handlers in Start; when it is not set, none of those handlers are
    /// registered.
    /// </summary>
    public msubsystem mbs;

    /// <summary>
    /// Start sets this to 1. While it is above zero, Update looks for a substub each frame, and it
    /// registers the stub handlers once, when the count reaches zero.
    /// </summary>
    int pleaselinktostub;
    substub sbs;

    /// <summary>
    /// Opens the file browser in load mode, filtered to .png and in the current language, with
    /// doloadvignette as the callback for the chosen path.
    /// </summary>
    public static void loadvignette()
    {
        string[] extensions = { ".png" };
        SimpleFileBrowser.FileBrowser.reset();
        SimpleFileBrowser.FileBrowserHelpers.Mode = default;
        SimpleFileBrowser.FileBrowser.Mode = default;
        SimpleFileBrowser.FileBrowser.SetFilters(false, extensions);
        SimpleFileBrowser.FileBrowser.lang = language.newlang;
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(doloadvignette, null, false, null, language.gettranslation("Chargement d'une vignette (png 100x100)"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");
    }

    /// <summary>
    /// Reads the file and keeps it in the static vignette. When the active property field has a
    /// parent, it loads a second copy into the first RawImage under that parent as a preview. Read
    /// or load exceptions are caught and logged with a translated message.
    /// </summary>
    public static void doloadvignette(string path, bool exist, bool delete, bool ro, int id)
    {
        try
        {
            byte[] data = File.ReadAllBytes(path);
            vignette = new Texture2D(100, 100);
            vignette.LoadImage(data);

            if (uiprop.activeo && uiprop.activeo.transform.parent)
            {
                GameObject child = uiprop.activeo.transform.parent.gameObject;
                if (child)
                {
                    RawImage i = child.GetComponentInChildren<RawImage>();
                    if (i)
                    {
                        i.texture = new Texture2D(100, 100);
                        ((Texture2D)i.texture).LoadImage(data);

                        // After LoadImage the texture takes the PNG's own size, so a non-100x100
                        // image is detected and reported here.
                        if (((Texture2D)i.texture).height != 100 || ((Texture2D)i.texture).width != 100)
                        {
                            Debug.LogError(language.gettranslation("Impossible de charger la vignette"));
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(language.gettranslation("Impossible de charger la vignette") + " : " + e.ToString());
        }
    }

    /// <summary>
    /// Component types handed to landsdef in Start as the ones to save for this body.
    /// </summary>
    readonly static Type[] componentstobesaved = { typeof(midevice), typeof(misubdevice), typeof(msubsystem), typeof(Transform), typeof(Rigidbody), typeof(MeshFilter), typeof(MeshCollider), typeof(subbasicbody) };

    /// <summary>
    /// Editable property descriptors returned through getprops. Each entry names a component type
    /// and member with French and English labels. Start sets go on every entry to this object.
    /// </summary>
    props.prop[] props = {  new props.prop { type = typeof (midevice), propertyname = "devicename", name_fr = "Nom", name_en = "Name", prefabindex = 4, linkedpropindex = -1 },
                            new props.prop { type = typeof (midevice), propertyname = "catname", name_fr = "Catégorie", name_en = "Category", prefabindex = 4, linkedpropindex = -1 },
                            new props.prop { type = typeof (Transform), propertyname = "localPosition", name_fr = "Position (m)", name_en = "Position (m)", prefabindex = 0, linkedpropindex = -1 },
                            new props.prop { type = typeof (Transform), propertyname = "localRotation", name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex = 0, linkedpropindex = -1 },
                            new props.prop { type = typeof (Transform), propertyname = "localScale", name_fr = "Echelle", name_en = "Scale", prefabindex = 0, special = 1, linkedpropindex = 3 },
                            new props.prop { type = typeof (Transform), propertyname = "localScale", name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex = 0, special = 3, linkedpropindex = 2 },
                            new props.prop { type = typeof (Rigidbody), propertyname = "mass", name_fr = "Masse (Kg)", name_en = "Mass (Kg)", prefabindex = 1, special = 0, linkedpropindex = -1 },
                            new props.prop { type = typeof (msubsystem), propertyname = "visibility", name_fr = "Visible", name_en = "Visible", prefabindex = 2, special = 0, linkedpropindex = 0 },

                            new props.prop { type = typeof (subbasicbody), propertyname = "shapecolor", name_fr = "Couleur", name_en = "Color", prefabindex = 6, special = 0, linkedpropindex = 0 } };

    props.prop[] getprops()
    {
        return props;
    }

    /// <summary>
    /// Gives the collider the filter's mesh so collisions follow the displayed shape; if either
    /// component is missing, nothing changes.
    /// </summary>
    void coldstart()
    {
        MeshFilter mf = GetComponent<MeshFilter>();
        MeshCollider mcol = GetComponent<MeshCollider>();

        if (mf && mcol)
        {
            mcol.sharedMesh = mf.mesh;
        }
    }

    /// <summary>
    /// A body must be a root object. Spawning under a parent returns -1 with a translated error;
    /// otherwise the body is cold-started and 0 is returned with an empty error.
    /// </summary>
    int spawned(out string error)
    {
        if (transform.parent != null)
        {
            error = language.gettranslation("Un corps ne doit pas avoir d'objet parent");
            return -1;
        }

        coldstart();
        error = "";
        return 0;
    }
   
    void setbodycolor(Color32 col)
    {
        Renderer bcom = gameObject.GetComponent<Renderer>();
        if (bcom && bcom.material)
        {
            mirandamain.applymatcol(bcom.material, col);
        }
    }

    /// <summary>
    /// A mass below 0.0001 makes the body kinematic, so mass 0 keeps it out of the physics
    /// simulation while mass 1 lets physics move it. Both velocities are zeroed so every play
    /// starts from rest.
    /// </summary>
    void play()
    {
        Rigidbody rbcom = GetComponent<Rigidbody>();
        if (rbcom)
        {

            if (rbcom.mass < 0.0001)
            {
                rbcom.isKinematic = true;
            }
            else
            {
                rbcom.isKinematic = false;
            }

            rbcom.velocity = new Vector3(0, 0, 0);
            rbcom.angularVelocity = new Vector3(0, 0, 0);
        }
    }

    new void Start()
    {
        // An all-zero Color32 means no color was stored, so such a body gets the orange default.
        if (shapecolor.r == 0 && shapecolor.g == 0 && shapecolor.b == 0 && shapecolor.a == 0)
            shapecolor = new Color32(250, 198, 0, 255);

        setbodycolor(shapecolor);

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
            mbs._externinitialize += initialize;
            mbs._externrefresh += refresh;
        }

        pleaselinktostub = 1;
    }

    /// <summary>
    /// Registered as the substub's reset handler. It forwards the reset to every subcustom in this
    /// object's children, and each of them reloads its bundle scene.
    /// </summary>
    void reset()
    {
       subcustom[] cs = GetComponentsInChildren<subcustom>();
       foreach (subcustom c in cs)
       {
           c.reset();
       }
    }

    void Update()
    {
        if (pleaselinktostub > 0)
        {
            sbs = GetComponent<substub>();
            if (sbs)
            {
                // With the count at 1, the handlers are added on the first frame the stub is
                // found; the outer test then fails, so they are never added twice.
                if (--pleaselinktostub == 0)
                {
                    sbs._externgetnetworkpacketlen += getnetworkpacketlen;
                    sbs._externgetnetworkpacket += getnetworkpacket;
                    sbs._externreceivenetworkpacket += receivenetworkpacket;
                    sbs.sexternreset += reset;
                }
            }
        }
    }

    /// <summary>
    /// Adds to len instead of setting it, so several handlers can sum their sizes: 3*4 bytes of
    /// position plus 4*4 of rotation add 28. forsending is not used.
    /// </summary>
    public void getnetworkpacketlen(bool forsending, ref int len)
    {
        len += 3*4+4*4;
    }

    public void getnetworkpacket(ref byte[] b)
    {
        // Position first, then rotation, the same order receivenetworkpacket pops them in; both
        // are world-space values.
        mirandamain.push(ref b, transform.position);
        mirandamain.push(ref b, transform.rotation);
    }

    public void receivenetworkpacket(byte[] b, ref int pos, int len)
    {
        // Reads only when at least 28 bytes remain after pos; otherwise the data is skipped and
        // pos is left unchanged.
        if ((len - pos) >= (3 * 4 + 4 * 4))
        {

            Vector3 posi = new Vector3(0, 0, 0);
            mirandamain.pop(ref b, ref pos, ref posi);
            transform.position = posi;

            Quaternion rotat = new Quaternion();
            mirandamain.pop(ref b, ref pos, ref rotat);
            transform.rotation = rotat;
        }
    }

    /// <summary>
    /// initialize and refresh both apply shapecolor again, so a color edited through the properties
    /// appears on the renderer.
    /// </summary>
    void initialize()
    {
        setbodycolor(shapecolor);
    }

    void refresh()
    {
        setbodycolor(shapecolor);
    }
}
