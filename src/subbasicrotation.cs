using PythonSharp.Language;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class subbasicrotation : MonoBehaviour, IFunction
{
    /// <summary>
    /// spring, damper and targetposition mirror the hinge's JointSpring. targetposition is the
    /// angle in degrees the motor drives to when usespring is set.
    /// </summary>
    public float spring = 10;
    public float damper = 1;
    public bool usespring = false;
    public float targetposition = 0;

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
        new props.prop { type = typeof(subbasicrotation), propertyname = "usespring", name_fr = "Motorisé", name_en = "Use motor", prefabindex = 2, linkedpropindex = -1 },
        new props.prop { type = typeof(subbasicrotation), propertyname = "damper", name_fr = "Amortissement", name_en = "Damping", prefabindex = 1, linkedpropindex = -1 },
        new props.prop { type = typeof(subbasicrotation), propertyname = "spring", name_fr = "Couple net global (N)", name_en = "Torque (N)", prefabindex = 1, linkedpropindex = -1 },
        new props.prop { type = typeof(subbasicrotation), propertyname = "targetposition", name_fr = "Angle", name_en = "Angle", prefabindex = 1, linkedpropindex = -1 },
    };


    // physical sub system call this functions (if visible) to have access and change properties.
    props.prop[] getprops()
    {
        return (props);
    }

    void initialize()
    {
        // We are assured that the rb is active
        HingeJoint hj = GetComponent<HingeJoint>();
        if (hj)
        {
            // Copies joint values into the fields, the reverse of refresh, so the panel shows what
            // the joint holds.
            usespring = hj.useSpring;
            JointSpring js = hj.spring;
            spring = js.spring;
            damper = js.damper;
            targetposition = js.targetPosition;
        }
    }

    void refresh()
    {
        HingeJoint hj = GetComponent<HingeJoint>();
        if (hj)
        {
            hj.useSpring = usespring;
            // JointSpring is a struct returned by copy, so it must be read, changed and assigned
            // back as a whole.
            JointSpring js = hj.spring;
            js.spring = spring;
            js.damper = damper;
            js.targetPosition = targetposition;
            hj.spring = js;
        }
    }

    void play()
    {
        HingeJoint hj = GetComponent<HingeJoint>();

        if (hj)
        {
            // ANTI BUG UNITY: if there was a mass factor, we need to recompute the initial transformation in the parent space
            Vector3 va = hj.anchor;
            hj.anchor = new Vector3(hj.anchor.x, hj.anchor.y + 10, hj.anchor.z);
            hj.anchor = va;

            JointSpring js = hj.spring;
            js.targetPosition = targetposition;
            hj.spring = js;

            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = new Vector3(0, 0, 0);
                rb.angularVelocity = new Vector3(0, 0, 0);
            }

            
            if (transform.parent)
            {
                hj.connectedBody = null; // threadsafe
                hj.connectedBody = transform.parent.gameObject.GetComponent<Rigidbody>();
            }
        }
        refresh();
    }

    void stop()
    {
        // Only the field is reset; the joint receives 0 at the next refresh or sim.
        targetposition = 0;
    }

    // Reset the variables.
    void coldstart()
    {
        MeshFilter f1 = GetComponent<MeshFilter>();
        MeshCollider f2 = GetComponent<MeshCollider>();
        if (f1 && f2)
        {
            f2.sharedMesh = f1.mesh;
        }

        HingeJoint hj = GetComponent<HingeJoint>();
        if (hj && transform.parent)
        {
            // Re-attaches to the parent's body. A parent without Rigidbody gives null.
            hj.connectedBody = transform.parent.gameObject.GetComponent<Rigidbody>();
        }

    }


    // called when we add this object to the scene via the "Add" button.
    // We can add there all the joints and the scripts with the *hard* modifications (coordinates, values, and so on)
    // If everything go well then we return 0
    // Else we return -1 and fill the error variable with the appropriate string
    int spawned(out string error)
    {
        HingeJoint sjc = GetComponent<HingeJoint>();

        // sanity check
        if (transform.parent == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent");
            return (-1);
        }
        if (transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent");
            return (-1);
        }

        coldstart();// Reset the object variables.

        error = "";
        return (0);
    }


    void externcycle(interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
    {
        // A hinge without motor offers no block, so there is nothing to run.
        if (!usespring)
            return;

        if (id == scratchblockid)
        {
            // A next of -1 leaves tobeactivated unchanged.
            if (next != -1)
                tobeactivated = next;
            // count indexes this block's entry in piS._iSis. Its value becomes the target angle in
            // degrees.
            float so = (float)INTER.computevalue(ref piS, (uint)count, 1 << 0);
            // write stuff
            targetposition = so;
            iscratch._iSi ii = piS._iSis[count];
            INTER.setstat(ref ii.stat, 0);
            piS._iSis[count] = ii;
        }
    }


    int scratchblockid;
    /// <summary>
    /// add the "scratchblocks" (at runtime as now the user create custum subsystems) to the pile and increment id
    /// also add categories as needed (if not already in the list)
    /// This function can be called before Start so we don't know ids (element initialize here)
    /// </summary>
    /// <param name="blkids">current id that can be used by this function</param>
    /// <param name="cats">the categories</param>
    /// <param name="blks">the blocks</param>
    void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        // Without motor the subsystem exposes no block: its ios is cleared and no id is consumed.
        if (!usespring)
        {
            msubsystem msbs = GetComponent<msubsystem>();
            if (msbs)
                msbs.ios = null;
            return;
        }

        misubdevice misbd = GetComponent<misubdevice>();

        if (blks.Length > 0)
            blks += "\r\n";
        // id entries category numberofvariableentries (the entries)
        blks += "regular#2#" + blkids.ToString("x") + "#";
        blks += language.gettranslation("Défini l'angle en degrés");
        if ((misbd != null) && (misbd.subdevicename != null) && (misbd.subdevicename.Length > 0) && (misbd.subdevicename != ""))
        {
            blks += " " + language.gettranslation("pour") + " ";
            blks += mirandamain.tolanguagespecific2(misbd.subdevicename);
        }
        blks += " " + language.gettranslation("à") + " {V:0}";
        blks += "#f06080#f0bfff";
        // Kept so externcycle can recognise this block. blkids is left at the next free id.
        scratchblockid = blkids;
        blkids++;
    }

    // called before simulation to generate a (scratch) program code for this system
    public void getstartprog(ref string startprog, string devicename)
    {
        if (!usespring)
            return;

        // add header (and possibly "from import name" in the future)
        startprog += "# " + devicename + ".";
        misubdevice misbd = GetComponent<misubdevice>();
        if (misbd != null && misbd.subdevicename != null && misbd.subdevicename.Length > 0)
        {
            // hack to get en python name (guard)
            string l = language.newlang;
            language.newlang = "en";

            // call the python "translator"
            startprog += substub.nametopythonclass(mirandamain.tolanguagespecific2(misbd.subdevicename));
            // backforth
            language.newlang = l;
            startprog += ".";
        }
        // With devicename "robot", no subdevice name and English UI, this gives "#
        // robot.setangle(<angle (degrees)>)\n".
        startprog += "setangle";
        if (language.newlang == "fr")
            startprog += "(<angle (en degrés)>)\n";
        else
            startprog += "(<angle (degrees)>)\n";
    }

    string fname = "";
    string fname2 = "";
    PythonSharp.Machine machine;
    // called at the beginning of the simulation to give "pointer" to the function methods that can be called from the script
    void addpfunctions(ref PythonSharp.Machine _machine, string devicename)
    {
        if (!usespring)
            return;

        fname = "";
        fname2 = "";

        machine = _machine;

        misubdevice misbd = GetComponent<misubdevice>();
        if (misbd != null && misbd.subdevicename != null && misbd.subdevicename.Length > 0)
        {
            // hack to get en python name (guard)
            string l = language.newlang;
            language.newlang = "en";

            // call the python "translator"
            fname += substub.nametopythonclass(mirandamain.tolanguagespecific2(misbd.subdevicename));
            // backforth
            language.newlang = l;

            fname2 = fname;

            fname += "_";
            fname2 += ".";
        }
        fname += "setangle";
        fname2 += "setangle";

        // With devicename "robot" and no subdevice name, fname is "robot_setangle" and fname2 is
        // "robot.setangle". Only fname is registered, pointing at this object, and Apply acts only
        // on that name.
        fname = devicename + "_" + fname;
        fname2 = devicename + "." + fname2;

        // and point to us !
        machine.environment.SetValue(fname, this);
    }

    int[] _importloaded = new int[1];
    // for py import
    void importloaded(int pos)
    {
        // _importloaded has one slot, so only pos 0 is valid. Apply rejects calls until it is 1.
        _importloaded[pos] = 1;
    }

    void getpwords(ref string[] pwords, string devicename)
    {
        if (!usespring)
            return;

        string s = devicename + ".";

        misubdevice misbd = GetComponent<misubdevice>();
        if (misbd != null && misbd.subdevicename != null && misbd.subdevicename.Length > 0)
        {
            // hack to get en python name (guard)
            string l = language.newlang;
            language.newlang = "en";

            // call the python "translator"
            s += substub.nametopythonclass(mirandamain.tolanguagespecific2(misbd.subdevicename));
            // backforth
            language.newlang = l;

            s += ".";
        }
        s += "setangle";

        // Adds two entries: an example call with 20 and a usage text describing the argument.
        System.Array.Resize(ref pwords, pwords.Length + 2);
        // if this subsystem has no import
        pwords[pwords.Length - 2] = s + "(20)";
        if (language.newlang == "fr")
            pwords[pwords.Length - 1] += s + "(<angle (en degrés)>)" + "\nParamètre: défini l'angle en degrés";
        else
            pwords[pwords.Length - 1] = s + "(<angle (degrees)>)" + "\nArgument: set the angle";
    }

    void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        if (!usespring)
            return;

        // Pairs the dotted form (o) with the registered underscored form (n). This relies on
        // addpfunctions having filled both names; otherwise they are empty.
        System.Array.Resize(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = fname2;
        rkeywords[rkeywords.Length - 1].n = fname;
    }


    /// IFUNCTION
    // called from a script with the function
    public object Apply(string name, MonoBehaviour MB, IContext context,
        System.Collections.Generic.IList<object> arguments,
        System.Collections.Generic.IDictionary<string, object> namedArguments)
    {
        if (!usespring)
            return null;

        if (_importloaded[0] == 0)
            throw new PythonSharp.Exceptions.TypeError("no module imported for " + fname);

        if (name == fname)
        {
            // check args
            if (arguments == null || arguments.Count != 1 || (namedArguments != null &&  namedArguments.Count != 0))
                throw new PythonSharp.Exceptions.TypeError("" + fname + " expect 1 argument");

            float val = 0;
            // A failed parse leaves val at 0, so a non-numeric argument sets 0 degrees. Only the
            // field changes; the joint gets it at the next sim.
            float.TryParse(arguments[0].ToString(), out val);

            // do the job
            targetposition = val;
        }

        return null; // we need nothing in return
    }


    // Use this for initialization
    void Start()
    {
        landsdef lds = GetComponent<landsdef>();
        if (lds)
        {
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
        pleaselinktostub = 1;
    }

    void simnoprog()
    {
        // Without external driving the target is zeroed. With it, the current fields are pushed to
        // the joint as refresh does.
        if (externaldriving == false)
            targetposition = 0; // not auto mode so we put the motor in zero speed
        else
        {   // imagine that we load the js from UI
            HingeJoint hj = GetComponent<HingeJoint>();

            if (hj)
            {
                // imitate refresh
                hj.useSpring = usespring;
                JointSpring js = hj.spring;
                js.spring = spring;
                js.damper = damper;
                js.targetPosition = targetposition;
                hj.spring = js;
            }
        }
    }

    void sim()
    {
        // Pushes the fields to the joint on every call, so values set by blocks, scripts or the
        // panel reach the hinge here.
        HingeJoint hj = GetComponent<HingeJoint>();

        if (hj)
        {
            // imitate refresh
            hj.useSpring = usespring;
            JointSpring js = hj.spring;
            js.spring = spring;
            js.damper = damper;
            js.targetPosition = targetposition;
            hj.spring = js;
        }
    }



    public UnityEngine.UI.Slider sl;
    public UnityEngine.UI.Text txt;

    void fromuis()
    {
        HingeJoint hj = GetComponent<HingeJoint>();
        JointSpring js = hj.spring;
        // The slider value goes to the joint only; targetposition keeps its value.
        js.targetPosition = sl.value;
        hj.spring = js;
    }

    void touis()
    {
        HingeJoint hj = GetComponent<HingeJoint>();
        if (hj != null)
        {
            // The integer part is truncated toward zero: 37.9 shows "37" and -2.5 shows "-2".
            txt.text = ((int)(hj.spring.targetPosition)).ToString();
        }
    }

    void touis2()
    {
        // The slider is always left disabled afterwards, whatever its state before.
        sl.enabled = true;
        HingeJoint hj = GetComponent<HingeJoint>();
        if (hj)
        {
            sl.value = hj.spring.targetPosition;
        }
        sl.enabled = false;
    }

    void setmanu()
    {
        sl.enabled = true;
    }

    void setauto()
    {
        sl.enabled = false;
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
        typeof(HingeJoint), 
        typeof(MeshFilter), 
        typeof(MeshCollider), 
        typeof(subbasicrotation)
    };

    int pleaselinktostub=0;
    public bool externaldriving = false;
    substub sbs;

    private float _localX = 0;
    private float _localY = 0;
    private float _localZ = 0;

    // Update is called once per frame
    void Update()
    {
        if (pleaselinktostub > 0)
        {
            sbs = root.GetComponent<substub>();
            M = root.GetComponent<msystem>();

            if (sbs)
            {
                pleaselinktostub--;

                // Subscriptions are made once, when the counter reaches 0, so no handler is added
                // twice.
                if (pleaselinktostub == 0)
                {
                    sbs.sgetscratchblockandcats += getscratchblockandcats;
                    sbs.sexterncycle += externcycle;

                    sbs.sexternsimnoprog += simnoprog;
                    sbs.sexternsim += sim;
                    sbs.sgetstartprog += getstartprog;
                    sbs.saddpfunctions += addpfunctions;
                    sbs.simportloaded += importloaded;
                    sbs.sgetpwords += getpwords;
                    sbs.sgetrkeywords += getrkeywords;

                    sbs.sexterntouis += touis;
                    sbs.sexterntouis2 += touis2;
                    sbs.sexternfromuis += fromuis;
                    sbs.ssetauto += setauto;
                    sbs.ssetmanu += setmanu;
                }
            }
        }
    }
}
