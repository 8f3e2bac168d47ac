using System;
using UnityEngine;
using PythonSharp.Language;
using XenStudio.UI;


/// <summary>
/// Fix a 3D part to an object with a "fixed joint" (as if they where glued together).
/// This object must have a parent.
/// The "fixed joint" is on the child
/// </summary>
public class subbasicdoublefix2 : MonoBehaviour
{
    /// <summary>
    /// Name of the object with which to create a fixed joint. If empty (Default value) then the parent is used.
    /// </summary>
    public string otherobjectname = "";
    /// <summary>
    /// In Unity physics simulation, when there are two rigidbody fixed-jointed together,
    /// there is sometimes some "small" variations (even after many simulation steps).
    /// This parameter will set the localposition (when no simulation is played) or compensate it between 2 simulation steps
    /// </summary>
    public bool perfectjoint = false;

    /// <summary>
    /// Copied into FixedJoint.massScale at play; 1 leaves this body's mass unscaled. coldstart
    /// resets both factors to 1 only when both are 0, so a single 0 is kept.
    /// </summary>
    public float massscale = 1;
    public float massscaleparent = 1;


    props.prop[] props = new props.prop[] {
        // properties of the prefabindex determined in the Start function (the "false" ones)
        // 0 = translation
        // 1 = orientation
        // 2 = color
        // 3 = anything else
        // if a special is defined in the prop structure it can overwrite this value.
        new props.prop { type = typeof(misubdevice), propertyname = "subdevicename", name_fr = "Nom", name_en = "Name", prefabindex = 3, linkedpropindex = -1},
        new props.prop { type = typeof(msubsystem), propertyname = "visibility", name_fr = "Visible", name_en = "Visible" , prefabindex = 2, special = 0x0000, linkedpropindex = 0},
        new props.prop { type = typeof(Transform), propertyname = "localPosition", name_fr = "Position (m)", name_en = "Position (m)", prefabindex = 0, linkedpropindex = -1 },
        new props.prop { type = typeof(Transform), propertyname = "localRotation", name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex = 0, linkedpropindex = -1 },
        new props.prop { type = typeof(Transform), propertyname = "localScale", name_fr = "Echelle", name_en = "Scale", prefabindex = 0, special = 0x0001,  linkedpropindex = 3},
        new props.prop { type = typeof(Transform), propertyname = "localScale", name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex = 0, special = 0x0003, linkedpropindex = 2 },
        new props.prop { type = typeof(Rigidbody), propertyname = "mass", name_fr = "Masse (kg)", name_en = "Mass (kg)", prefabindex = 1, special = 0X0000, linkedpropindex = -1 },
        new props.prop { type = typeof(subbasicdoublefix2), propertyname = "otherobjectname", name_fr="Nom de l'objet lié", name_en = "Name of the linked object", prefabindex = 3, linkedpropindex = -1},
        new props.prop { type = typeof(subbasicdoublefix2), propertyname = "perfectjoint", name_fr = "Lien rigide", name_en = "Rigid joint", prefabindex = 2, special = 0x0000, linkedpropindex = 0},
        new props.prop { type = typeof(subbasicdoublefix2), propertyname = "massscale", name_fr = "Facteur de masse", name_en = "Mass scale", prefabindex = 1, special = 0X0000, linkedpropindex = 0 },
        new props.prop { type = typeof(subbasicdoublefix2), propertyname = "massscaleparent", name_fr = "Facteur de masse du parent", name_en = "Parent mass scale", prefabindex = 1, special = 0X0000, linkedpropindex = 0 },
    };


    props.prop[] getprops()
    {
        return (props);
    }

    void initialize()
    {
    }

    void refresh()
    {
    }

    void play()
    {
        FixedJoint fj = GetComponent<FixedJoint>();

        if (fj)
        {
            // ANTI BUG UNITY: if there was a mass factor, we need to recompute the initial transformation in the parent space
            Vector3 va = fj.anchor;
            // Writing a different anchor and then the original forces the joint to take its anchor
            // again. The net anchor is unchanged.
            fj.anchor = new Vector3(fj.anchor.x, fj.anchor.y + 10, fj.anchor.z);
            fj.anchor = va;

            if (fj)
            {
                fj.massScale = massscale;
                fj.connectedMassScale = massscaleparent;
            }

            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = new Vector3(0, 0, 0);
                rb.angularVelocity = new Vector3(0, 0, 0);
            }

            // le parent peut etre un Rigidbody ou pas (le plancher par exemple peut ne pas etre un rigidbody)
            if (otherobjectname.Length == 0)
            {
                fj.connectedBody = null;
                // This assumes a parent, which spawned requires. A parent without Rigidbody gives
                // null, which ties the joint to the world instead of to another body.
                fj.connectedBody = transform.parent.gameObject.GetComponent<Rigidbody>();
            }
            else
            {
                // The search starts at the scene root found in Start, so any object in the
                // hierarchy can be named, not only siblings.
                GameObject cb = getobjectfromname(root, otherobjectname);
                if (cb)
                {
                    fj.connectedBody = null;
                    fj.connectedBody = cb.GetComponent<Rigidbody>();
                }
                else
                {
                    // When the object is not found, the user is told and the joint is tied to the
                    // world instead of the parent.
                    EasyMessageBox.Show(language.gettranslation("Lien Double fixe: impossible de créer un lien avec l'objet") + " " + otherobjectname +language.gettranslation(" : objet non trouvé"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null);
                    fj.connectedBody = null;
                }
            }
        }

        // This also runs when there is no FixedJoint, so the body starts at rest either way.
        Rigidbody rb2 = GetComponent<Rigidbody>();
        if (rb2)
        {
            rb2.velocity = new Vector3(0, 0, 0);
            rb2.angularVelocity = new Vector3(0, 0, 0);
        }
        refresh();
    }

    void stop()
    {
    }

    /// <summary>
    /// Depth-first, with each object tested before its children. Names compare case-insensitively
    /// and the first match wins, with the midevice name tested before the misubdevice name. A null
    /// or empty name gives null.
    /// </summary>
    GameObject getobjectfromname(GameObject o, string name)
    {
        if(name == null || name.Length==0)
            return(null);

        midevice md = o.GetComponent<midevice>();
        if ((md != null) && (md.devicename.Equals(name, System.StringComparison.OrdinalIgnoreCase)))
            return (o);

        misubdevice misbd = o.GetComponent<misubdevice>();
        if ((misbd != null) && (misbd.subdevicename.Equals(name, System.StringComparison.OrdinalIgnoreCase)))
            return (o);

        for (int i = 0; i < o.transform.childCount; i++)
        {
            GameObject go = getobjectfromname(o.transform.GetChild(i).gameObject, name);
            if (go != null)
                return (go);
        }

        return (null);
    }

    // Reset the variables.
    void coldstart()
    {
        // if file loaded from an old file
        if (massscale == 0 && massscaleparent == 0)
        {
            massscale = 1;
            massscaleparent = 1;
        }

        MeshFilter f1 = GetComponent<MeshFilter>();
        MeshCollider f2 = GetComponent<MeshCollider>();
        if (f1 && f2)
        {
            // Makes the collider use the same mesh the filter shows.
            f2.sharedMesh = f1.mesh;
        }
    }


    // called when we add this object to the scene via the "Add" button.
    // We can add there all the joints and the scripts with the *hard* modifications (coordinates, values, and so on)
    // If everything go well then we return 0
    // Else we return -1 and fill the error variable with the appropriate string
    int spawned(out string error)
    {
        FixedJoint sjc = GetComponent<FixedJoint>();
        if (sjc)
        {
            // The joint's current scales are read before the checks, so they become the field
            // values even when spawning is refused.
            massscale = sjc.massScale;
            massscaleparent = sjc.connectedMassScale;
        }

        // sanity check
        if (transform.parent == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent");
            return (-1);
        }
        // This uses the same message as the parentless case: the parent must also have a Rigidbody
        // for the joint to attach to.
        if (transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent");
            return (-1);
        }

        coldstart();// Reset the object variables.

        error = "";
        return (0);
    }


    public msubsystem mbs;
    public GameObject root;
    public msystem M;

    private static System.Type[] componentstobesaved =
    {
        typeof(midevice),
        typeof(misubdevice),
        typeof(msubsystem),
        typeof(Transform),
        typeof(Rigidbody),
        typeof(FixedJoint),
        typeof(MeshFilter),
        typeof(MeshCollider),
        typeof(subbasicdoublefix2)
    };

    substub sbs;

    // Use this for initialization
    void Start()
    {
        landsdef lds = GetComponent<landsdef>();
        if (lds)
        {
            // Tells landsdef which components this part stores.
            lds.componentstobesaved = componentstobesaved;
        }

        for (int i = 0; i < props.Length; i++)
            props[i].go = gameObject;

        root = gameObject;
        while (root.transform.parent != null)
            root = root.transform.parent.gameObject;

        if (mbs)
        {
            mbs._externspawned += spawned;
            mbs._externcoldstart += coldstart;
            mbs._externgetprops += getprops;
            mbs._externplay += play;
            mbs._externstop += stop;
            mbs._externrefresh += refresh;
            mbs._externinitialize += initialize;
        }

        // Update retries every frame until a substub is found on the root.
        pleaselinktostub = 1;
    }

    private float _localX = 0;
    private float _localY = 0;
    private float _localZ = 0;
    private float _localRX = 0;
    private float _localRY = 0;
    private float _localRZ = 0;

    // Update is called once per frame
    int pleaselinktostub = 0;
    void Update()
    {
        // Allows to correct the small variations for an exact match (when rigid fix linked)
        if (perfectjoint)
        {
            // While physics runs, the pose recorded before play is put back every frame, all three
            // angles included.
            if (Physics.autoSimulation == true)
            {
                gameObject.transform.localPosition = new Vector3(_localX, _localY, _localZ);
                gameObject.transform.localEulerAngles = new Vector3(_localRX, _localRY, _localRZ);
            }
            else
            {
                // While physics is not auto-simulating, the local pose is recorded every frame, so
                // the last pose before play is the one held.
                _localX = transform.localPosition.x;
                _localY = transform.localPosition.y;
                _localZ = transform.localPosition.z;
                _localRX = transform.localEulerAngles.x;
                _localRY = transform.localEulerAngles.y;
                _localRZ = transform.localEulerAngles.z;
            }
        }


        if (pleaselinktostub > 0)
        {
            sbs = root.GetComponent<substub>();
            M = root.GetComponent<msystem>();
            if (sbs)
                pleaselinktostub--;
        }
    }
}
