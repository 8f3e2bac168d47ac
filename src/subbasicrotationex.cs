/*
 * Drives a hinge joint between this object and its parent or a named object, and lets the joint's
 * target angle be set from a property editor, a visual block, a Python call, a UI slider or a
 * per-frame formula. Start hooks the lifecycle callbacks (spawned, coldstart, play, stop, refresh,
 * initialize) onto the msubsystem in mbs, and a later Update hooks the programming and UI
 * callbacks onto the substub found on the root object. play connects the joint and copies the
 * fields into it, and refresh, sim and Update push later target changes into the hinge spring.
 * While physics auto-simulation is off, Update records the local pose, and the forced and rigid
 * joint options hold that pose during a run. When usespring is false, the block, start-program,
 * Python, word-list and keyword hooks all return without adding anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PythonSharp.Language;
using PythonSharp.Helper.DataType;
using PythonSharp.Components;
using PythonSharp.Exceptions;
using iscratch;
using ipython;
using XenStudio.UI.Buttons;
using XenStudio.UI.InAnimationTypes;
using XenStudio.UI.MultipleCallBehaviours;
using XenStudio.UI.MessageLayout;
using XenStudio.UI.OutAnimationTypes;
using XenStudio.UI.DragTypes;
using System.Runtime.CompilerServices;

/// <summary>
/// Implements IFunction so that addpfunctions can register this instance in the Python machine's
/// environment, after which calls to the registered name reach Apply.
/// </summary>
public class subbasicrotationex : MonoBehaviour,IFunction
{
    /// <summary>
    /// Handed to the object's landsdef in Start as the list of component types whose state is saved
    /// with this object.
    /// </summary>
    static System.Type[] componentstobesaved ={
	 typeof(midevice),
	 typeof(misubdevice),
	 typeof(msubsystem),
	 typeof(Transform),
	 typeof(Rigidbody),
	 typeof(HingeJoint),
	 typeof(MeshFilter),
	 typeof(MeshCollider),
	 typeof(subbasicrotationex)
	};
    /// <summary>
    /// When false, the hooks for blocks, the start program, Python functions, words and keywords
    /// return early, and getscratchblockandcats also clears the subsystem's ios.
    /// </summary>
    public bool usespring=false;
    public float spring=10f;
    public float damper=1f;
    /// <summary>
    /// Target angle in degrees for the hinge spring. It can be written by a block in externcycle,
    /// by Apply, by the formula in Update, or reset to 0 by simnoprog.
    /// </summary>
    public float targetposition=0f;
    /// <summary>
    /// Copied into the hinge's massScale by play and refresh and read back from the hinge by
    /// spawned. coldstart resets this and massscaleparent to 1 only when both are exactly zero.
    /// </summary>
    public float massscale=1f;
    public float massscaleparent=1f;
    /// <summary>
    /// Empty means the joint connects to the parent's Rigidbody; otherwise play searches from root
    /// for a device or subdevice with this name.
    /// </summary>
    public string otherobjectname="";
    /// <summary>
    /// Hinge axis in the joint's local space. play also rotates it into the parent's frame to
    /// choose dom.
    /// </summary>
    public Vector3 rotationaxis=new Vector3(0,1.0f,0.0f);
    /// <summary>
    /// Update only reads the form "angleof(name)", optionally with a leading '-'; any other text
    /// gives a raw angle of 0.
    /// </summary>
    public string aformula="";
    /// <summary>
    /// Comma-separated pairs "input,output,input,output,..." that Update uses to remap the raw
    /// angle piecewise-linearly.
    /// </summary>
    public string ainterpolate="";
    /// <summary>
    /// When set, Update zeroes velocities and pins the local position to the recorded pose on every
    /// frame of a run.
    /// </summary>
    public bool perfectjoint=false;
    /// <summary>
    /// When set, Update writes targetposition straight into the local Euler angle on the dominant
    /// axis, keeping the recorded values for the other two axes.
    /// </summary>
    public bool forcedjoint=false;
    /// <summary>
    /// Rows shown by the property editor. Start binds each row to this gameObject, and getprops
    /// returns the array to the subsystem.
    /// </summary>
    props.prop[] props= {
	new props.prop(){type=typeof(misubdevice),propertyname="subdevicename",name_fr="Nom",name_en="Name",prefabindex=3,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(msubsystem),propertyname="visibility",name_fr="Visible",name_en="Visible",prefabindex=2,special=0,linkedpropindex=0},
	new props.prop(){type=typeof(Transform),propertyname="localPosition",name_fr="Position (m)",name_en="Position (m)",prefabindex=0,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(Transform),propertyname="localRotation",name_fr="Rotation (degrés)",name_en="Rotation (degrees)",prefabindex=0,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(Transform),propertyname="localScale",name_fr="Echelle",name_en="Scale",prefabindex=0,special=1,linkedpropindex=3},
	new props.prop(){type=typeof(Transform),propertyname="localScale",name_fr="Dimension (m)",name_en="Size (m)",prefabindex=0,special=3,linkedpropindex=2},
	new props.prop(){type=typeof(Rigidbody),propertyname="mass",name_fr="Masse (kg)",name_en="Mass (kg)",prefabindex=1,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="usespring",name_fr="Motorisé",name_en="Use motor",prefabindex=2,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="damper",name_fr="Amortissement",name_en="Damping",prefabindex=1,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="spring",name_fr="Couple net global (N)",name_en="Torque (N)",prefabindex=1,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="targetposition",name_fr="Angle",name_en="Angle",prefabindex=1,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="otherobjectname",name_fr="Nom de l'objet lié",name_en="Name of the linked object",prefabindex=3,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="perfectjoint",name_fr="Lien rigide",name_en="Rigid joint",prefabindex=2,special=0,linkedpropindex=0},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="forcedjoint",name_fr="Lien forcé",name_en="Forced joint",prefabindex=2,special=0,linkedpropindex=0},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="massscale",name_fr="Facteur de masse",name_en="Mass scale",prefabindex=1,special=0,linkedpropindex=0},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="massscaleparent",name_fr="Facteur de masse du parent",name_en="Parent mass scale",prefabindex=1,special=0,linkedpropindex=0},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="rotationaxis",name_fr="Axe de rotation",name_en="Rotation axis",prefabindex=0,special=8,linkedpropindex=0},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="aformula",name_fr="Formule de calcul de l'angle",name_en="Angle formula",prefabindex=3,special=0,linkedpropindex=-1},
	new props.prop(){type=typeof(subbasicrotationex),propertyname="ainterpolate",name_fr="Table d'interpolation de l'angle",name_en="Angle interpolation table",prefabindex=3,special=0,linkedpropindex=-1}
};

    // for generic function link
    public msubsystem mbs=null;
    /// <summary>
    /// Topmost ancestor of this object, found in Start. It is the starting point for name searches
    /// and the place where substub and msystem are looked up.
    /// </summary>
    public GameObject root;
    public msystem M=null;
    /// <summary>
    /// Block id assigned in getscratchblockandcats and matched in externcycle to recognise this
    /// device's block.
    /// </summary>
    int scratchblockid;
    PythonSharp.Machine machine;
    /// <summary>
    /// Axis index (0 = X, 1 = Y, 2 = Z) chosen in play. It stays -1 before the first play, so the
    /// forced-joint switch in Update matches no case.
    /// </summary>
    int dom=-1;
    /// <summary>
    /// Underscore-form Python name registered in the machine and matched by Apply. fname2 holds the
    /// dotted form that the user writes.
    /// </summary>
    string fname;
    string fname2;
    /// <summary>
    /// Set to 1 in Start. Update decrements it only once root has a substub, so the substub hooks
    /// are attached once, on the first frame where one is found.
    /// </summary>
    int pleaselinktostub=0;
    substub sbs;

    props.prop[] getprops()
    {
        return props;
    }
    /// <summary>
    /// Reverse of refresh: reads the hinge's spring settings back into the fields.
    /// </summary>
    void initialize()
    {
        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj)
        {
            usespring=hj.useSpring;
            JointSpring js=hj.spring;
            spring=js.spring;
            damper=js.damper;
            targetposition=js.targetPosition;
        }
    }
    /// <summary>
    /// Copies the fields into the hinge. The mass scales and axis are assigned only when they
    /// differ; the spring values are always assigned.
    /// </summary>
    void refresh()
    {
        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj)
        {
            if(hj.connectedMassScale!=massscaleparent ||
                hj.massScale!=massscale)
            {
                hj.connectedMassScale=massscaleparent;
                hj.massScale=massscale;
            }
            if(hj.axis!=rotationaxis)
            {
                hj.axis=rotationaxis;
            }

            hj.useSpring=usespring;
            // JointSpring is a struct returned by value, so it is edited as a copy and assigned
            // back through hj.spring.
            JointSpring js=hj.spring;
            js.spring=spring;
            js.damper=damper;
            js.targetPosition=targetposition;
            hj.spring=js;
        }
    }
    void play()
    {
        Vector3 ax=this.rotationaxis;
        // The axis is turned into the parent's frame, the one of the local Euler angles that
        // Update writes, before the dominant component is picked.
        ax=this.transform.localRotation*ax;
        // dominant picks the component with the largest magnitude, and that index decides which
        // Euler angle forcedjoint writes.
        dom=dominant(ax);
        // NaN never equals any float, so the first formula pass of a run always applies its angle
        // to the joint.
        lastangle=float.NaN;

        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj)
        {
            JointSpring js=hj.spring;
            js.targetPosition=targetposition;
            hj.spring=js;
            hj.massScale=massscale;
            hj.connectedMassScale=massscaleparent;
            hj.axis=rotationaxis;
            Rigidbody rb = GetComponent<Rigidbody>();
            if(rb)
            {
                // Clears any leftover motion so the joint starts the run from rest.
                rb.velocity=new Vector3(0.0f,0.0f,0.0f);
                rb.angularVelocity=new Vector3(0.0f,0.0f,0.0f);
            }
            if(otherobjectname.Length==0)
            {
                // spawned refuses an object whose parent lacks a Rigidbody, so this parent
                // normally has one.
                hj.connectedBody=this.transform.parent.gameObject.GetComponent<Rigidbody>();
                // changes the subsystem anchor to avoid a jump
                Vector3 vv=hj.anchor;
                hj.anchor=new Vector3(hj.anchor.x,hj.anchor.y+10.00f,hj.anchor.z);
                hj.anchor=vv;
            }
            else
            {
                GameObject linked=getobjectfromname(root,otherobjectname);
                if(linked)
                {
                    hj.connectedBody=linked.GetComponent<Rigidbody>();
                    // changes the subsystem anchor to avoid a jump
                    Vector3 vv=hj.anchor;
                    hj.anchor=new Vector3(hj.anchor.x,hj.anchor.y+10.00f,hj.anchor.z);
                    hj.anchor=vv;
                }
                else
                {
                    // Reports a linked name that could not be found and leaves the joint
                    // unconnected.
                    EasyMessageBox.Show(language.gettranslation("Lien Rotation Ext : impossible de créer un lien avec l'objet")+" "+otherobjectname+language.gettranslation(" : objet non trouvé"),null,null,null,false,null,"OK");

                    hj.connectedBody=null;
                }
            }
        }
        // Velocities are cleared again here because this step runs even when there is no
        // HingeJoint.
        Rigidbody rb2 = GetComponent<Rigidbody>();
        if(rb2)
        {
            rb2.velocity=new Vector3(0.0f,0.0f,0.0f);
            rb2.angularVelocity=new Vector3(0.0f,0.0f,0.0f);
        }
        // Pushes the spring settings that the block above does not set (useSpring, spring,
        // damper).
        refresh();
    }

    /// <summary>
    /// Disconnecting the body frees this object from its parent or linked object between runs.
    /// </summary>
    void stop()
    {
        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj)
        {
            hj.connectedBody=null;
        }
    }
    /// <summary>
    /// Depth-first, pre-order search for the first object whose midevice or misubdevice name
    /// matches, ignoring case. A node is checked before its children, and children are checked in
    /// index order. A null or empty name returns null at once.
    /// </summary>
    GameObject getobjectfromname(GameObject o,string name)
    {
        if(name==null ||
           name.Length==0)
            return null;
        midevice md=o.GetComponent<midevice>();
        if(md!=null &&
           md.devicename.Equals(name,StringComparison.OrdinalIgnoreCase))
            return o;
        misubdevice msd=o.GetComponent<misubdevice>();
        if(msd!=null &&
           msd.subdevicename.Equals(name,StringComparison.OrdinalIgnoreCase))
            return o;
        for(int i=0;i<o.transform.childCount;i++)
        {
            GameObject go=getobjectfromname(o.transform.GetChild(i).gameObject,name);
            if(go!=null)
                return go;
        }
        return null;
    }
    /// <summary>
    /// A pair of zero mass scales is treated as unset and replaced with 1. A single zero is kept.
    /// </summary>
    void coldstart()
    {
        if(this.massscale==0.0f &&
           this.massscaleparent==0.0f)
        {
            this.massscale=1.0f;
            this.massscaleparent=1.0f;
        }
//DO NOT REMOVE THE CODE BELOW NO MATTER HOW IT LOOKS
        MeshFilter mf=GetComponent<MeshFilter>();
        MeshCollider mc=GetComponent<MeshCollider>();
        if(mf && mc)
        {
            // Gives the collider the same mesh that the filter displays.
            mc.sharedMesh=mf.mesh;
        }
    }
    /// <summary>
    /// Returns 0 on success, or -1 with a translated message when the object has no parent or the
    /// parent has no Rigidbody.
    /// </summary>
    int spawned(out string error)
    {
        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj)
        {
            // These reads happen before the parent check, so the fields are updated even when
            // spawning fails.
            massscale=hj.massScale;
            massscaleparent=hj.connectedMassScale;
            rotationaxis=hj.axis;
        }
        if(this.transform.parent==null ||
           this.transform.parent.gameObject.GetComponent<Rigidbody>()==null)
        {
            error=language.gettranslation("Cet objet doit avoir un objet parent");
            return -1;
        }
        coldstart();
        error="";
        return 0;
    }

    /// <summary>
    /// Handles one execution step of this device's block. If the block has a follower, next is
    /// queued, the computed value becomes targetposition, and the block's stat is reset to 0.
    /// </summary>
    void externcycle(interpretor INTER,uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count)
    {
        if(usespring==false)
            return;
        if(id==scratchblockid)
        {
            if(next!=-1)
                tobeactivated=next;
            float f=(float)INTER.computevalue(ref piS,(uint)count,1);
            targetposition=f;
            // The entry is read out, its stat is changed, and it is stored back so the change
            // reaches piS.
            iscratch._iSi si=piS._iSis[count];
            INTER.setstat(ref si.stat,0);
            piS._iSis[count]=si;
        }
    }

    /// <summary>
    /// Appends this device's block definition as one line. For example, with blkids 26 and no
    /// subdevice name, it adds "regular#2#1a#" followed by the translated "set angle … to {V:0}"
    /// text and the two colours. blkids is then advanced for the next device.
    /// </summary>
    void getscratchblockandcats(ref int blkids,ref string cats,ref string blks)
    {
        if(usespring==false)
        {
            msubsystem ms=GetComponent<msubsystem>();
            if(ms)
                ms.ios=null;
            return;
        }
        misubdevice sd = GetComponent<misubdevice>();
        // A CRLF separator is added only when earlier definitions exist.
        if(blks.Length>0)
            blks=blks+"\r\n";
        blks=blks+"regular#2#"+blkids.ToString("x")+"#";
        blks=blks+language.gettranslation("Défini l'angle en degrés");
        if(sd!=null && sd.subdevicename!=null && sd.subdevicename.Length>0 && sd.subdevicename!="")
        {
            blks=blks+" "+language.gettranslation("pour")+" ";
            blks=blks+mirandamain.tolanguagespecific2(sd.subdevicename);
        }
        blks=blks+" "+language.gettranslation("à")+" {V:0}";
        blks=blks+"#f06080#f0bfff";

        scratchblockid=blkids;
        blkids++;
    }


    /// <summary>
    /// Appends a commented usage hint such as "# robot.setangle(&lt;angle (degrees)&gt;)", with the
    /// subdevice's class name inserted after the device name when one is set.
    /// </summary>
    public void getstartprog(ref string startprog,string devicename)
    {
        if(usespring==false)
            return;
        startprog=startprog+"# "+devicename+".";
        misubdevice sd = GetComponent<misubdevice>();
        if(sd!=null && sd.subdevicename!=null && sd.subdevicename.Length>0)
        {
            // The class name is always built in English, and the previous language is restored
            // afterwards. The usage text still follows the current language.
            string l=language.newlang;
            language.newlang="en";
            startprog=startprog+substub.nametopythonclass(mirandamain.tolanguagespecific2(sd.subdevicename));
            language.newlang=l;
            startprog=startprog+".";
        }
        startprog=startprog+"setangle";
        if(language.newlang=="fr")
            startprog=startprog+"(<angle (en degrés)>)\n";
        else
            startprog=startprog+"(<angle (degrees)>)\n";
    }

    /// <summary>
    /// Builds the two function names and registers this object under the underscore form. For
    /// example, device "robot" with a class name "Arm" gives fname "robot_Arm_setangle" and fname2
    /// "robot.Arm.setangle"; without a subdevice name they are "robot_setangle" and
    /// "robot.setangle".
    /// </summary>
    void addpfunctions(ref PythonSharp.Machine _machine,string devicename)
    {
        if(usespring==false)
            return;
        fname="";
        fname2="";
        machine=_machine;
        misubdevice sd = GetComponent<misubdevice>();
        if(sd!=null && sd.subdevicename!=null && sd.subdevicename.Length>0)
        {
            string l=language.newlang;
            language.newlang="en";
            fname=fname+substub.nametopythonclass(mirandamain.tolanguagespecific2(sd.subdevicename));
            language.newlang=l;
            fname2=fname;
            fname=fname+"_";
            fname2=fname2+".";
        }
        fname=fname+"setangle";
        fname2=fname2+"setangle";
        fname=devicename+"_"+fname;
        fname2=devicename+"."+fname2;
        machine.environment.SetValue(fname, this);
    }

    /// <summary>
    /// Import flag read by Apply. importloaded sets it, and only index 0 exists.
    /// </summary>
    int[] _importloaded=new int[]{0};

    void importloaded(int pos)
    {
        _importloaded[pos]=1;
    }

    /// <summary>
    /// Adds two entries: an example call ending in "(20)", and a usage line with a help text in the
    /// current language.
    /// </summary>
    void getpwords(ref string [] pwords,string devicename)
    {
        if(usespring==false)
            return;
        string fname="";
        fname=fname+devicename+".";
        misubdevice sd = GetComponent<misubdevice>();
        if(sd!=null && sd.subdevicename!=null && sd.subdevicename.Length>0)
        {
            string l=language.newlang;
            language.newlang="en";
            fname=fname+substub.nametopythonclass(mirandamain.tolanguagespecific2(sd.subdevicename));
            language.newlang=l;
            fname=fname+".";
        }
        fname=fname+"setangle";
        Array.Resize(ref pwords,pwords.Length+2);
        pwords[pwords.Length-2]=fname+"(20)";
        if(language.newlang=="fr")
            pwords[pwords.Length-1]=pwords[pwords.Length-1]+fname+"(<angle (en degrés)>)\n"+"Paramètre: défini l'angle en degrés";
        else
            pwords[pwords.Length-1]=fname+"(<angle (degrees)>)\n"+"Argument: set the angle";
    }

    /// <summary>
    /// Maps the dotted name the user writes (o) to the underscore name registered in the machine
    /// (n), using the values from the last addpfunctions call.
    /// </summary>
    void getrkeywords(ref keyword [] rkeywords,string devicename)
    {
        if(usespring==false)
            return;
        Array.Resize(ref rkeywords,rkeywords.Length+1);
        rkeywords[rkeywords.Length-1].o=fname2;
        rkeywords[rkeywords.Length-1].n=fname;
    }
    
    /// <summary>
    /// Python entry point for setangle. It accepts exactly one positional argument and no named
    /// ones and stores its float value as the target angle. Calls under any other name return null
    /// without effect.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context,
                        IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if(usespring==false)
            return null;
        // Calls fail with a TypeError until importloaded has flagged the module.
        if(_importloaded[0]==0)
            throw new TypeError("no module imported for "+fname);
        if(name==fname)
        {
            if ((arguments == null) || (arguments.Count != 1) ||
                ((namedArguments != null) && (namedArguments.Count != 0)))
                throw new TypeError(fname+" expect 1 argument");
            float f=0f;
            // The argument is parsed from its string form. If it cannot be parsed, the target
            // becomes 0.
            Single.TryParse(arguments[0].ToString(),out f);
            this.targetposition=f;
        }
        return null;
    }
    // Start is called before the first frame update
    void Start()
    {
        // for generic link to extract save-related info
        landsdef landd=GetComponent<landsdef>();
        // Only objects that carry a landsdef get the save list.
        if(landd)
            landd.componentstobesaved=componentstobesaved;
        
        // for generic function link;
        root=this.gameObject;
        // Walks up the parents until it reaches the one with no parent.
        while(root.transform.parent!=null)
        {
            root=root.transform.parent.gameObject;
        }

        for(int i=0;i<props.Length;i++)
            props[i].go=this.gameObject;
        
        // mbs is a public field, so these hooks are attached only if something assigned it before
        // Start.
        if(mbs)
        {
            mbs._externspawned+=spawned;
            mbs._externcoldstart+=coldstart;
            mbs._externgetprops+=getprops;
            mbs._externplay+=play;
            mbs._externstop+=stop;
            mbs._externrefresh+=refresh;
            mbs._externinitialize+=initialize;
        }
        // The substub hooks wait for Update because the root's substub may not be available yet.
        pleaselinktostub=1;
    }
    /// <summary>
    /// Without a program the target angle falls back to 0.
    /// </summary>
    void simnoprog()
    {
        this.targetposition=0f;
    }
    /// <summary>
    /// Pushes the motor flag, spring, damper and current target into the hinge each time it is
    /// called, so block and Python changes take effect here.
    /// </summary>
    void sim()
    {
        
        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj)
        {
            hj.useSpring=usespring;
            JointSpring js=hj.spring;
            js.spring=spring;
            js.damper=damper;
            js.targetPosition=targetposition;
            hj.spring=js;
        }
    }
    /// <summary>
    /// Uses the slider value as the hinge's target angle.
    /// </summary>
    void fromuis()
    {
        HingeJoint hj= GetComponent<HingeJoint>();
        JointSpring js=hj.spring;
        js.targetPosition=sl.value;
        hj.spring=js;
    }
    /// <summary>
    /// Shows the hinge's target angle as an integer truncated toward zero; for example, 45.7
    /// displays as "45".
    /// </summary>
    void touis()
    {
        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj!=null)
        {
            txt.text=((int)hj.spring.targetPosition).ToString();
        }
    }
    /// <summary>
    /// The slider is enabled for the assignment and disabled again afterwards, leaving it under
    /// automatic control.
    /// </summary>
    void touis2()
    {
        sl.enabled=true;
        HingeJoint hj= GetComponent<HingeJoint>();
        if(hj)
        {
            sl.value=hj.spring.targetPosition;
        }
        sl.enabled=false;
    }
    void setmanu()
    {
        sl.enabled=true;
    }
    void setauto()
    {
        sl.enabled=false;
    }
    public Slider sl=null;
    public Text txt=null;

    /// <summary>
    /// Ties fall through to 2. For example, (1, 1, 0) returns 2 because neither x nor y is strictly
    /// larger than both of the other components.
    /// </summary>
    int dominant(Vector3 v)
    {
        if(Math.Abs(v.x)>Math.Abs(v.y) &&
           Math.Abs(v.x)>Math.Abs(v.z))
            return 0;
        if(Math.Abs(v.y)>Math.Abs(v.x) &&
           Math.Abs(v.y)>Math.Abs(v.z))
            return 1;
        return 2;
    }

    /// <summary>
    /// Local position and Euler angles recorded on every frame while auto-simulation is off. The
    /// rigid and forced joint options restore them during a run.
    /// </summary>
    float _localX;
    float _localY;
    float _localZ;
    float _localRX;
    float _localRY;
    float _localRZ;
    // The wheel's raw angle at the last pass of the formula; NaN until a run's first pass.
    float lastangle=float.NaN;
    // Update is called once per frame
    void Update()
    {
        // formula
        if(Physics.autoSimulation && aformula!=null && aformula.Length>0)
        {
            // Stays 0 unless the formula names a wheel that is found.
            float angle=0f;
            int pos=aformula.IndexOf("angleof(");
            if(pos>=0)
            {
                // pf is counted from index 8, so ')' sits at 8+pf and the name length is pf-pos.
                // For example, "-angleof(w1)" gives pos 1 and pf 3, so the name is Substring(9, 2)
                // = "w1".
                int pf=aformula.Substring(8).IndexOf(')');
                if(pf>0)
                {
                    string pname=aformula.Substring(pos+8,pf-pos);
                    GameObject o=getobjectfromname(root,pname);
                    if(o!=null)
                    {
                        msubsystem m=o.GetComponent<msubsystem>();
                        // Only subsystems whose internalname is "wheel.wheel" provide an angle.
                        if(m && m.internalname=="wheel.wheel")
                        {
                            float tx=o.transform.localEulerAngles.x;
                            float ty=o.transform.localEulerAngles.y;
                            // Unity reports local Euler x only in 0–90 or 270–360, with y near 180
                            // when the rotation has passed the vertical. This remap turns that
                            // into a full turn: x 30 with y 180 becomes 150, and x 330 with y 180
                            // becomes 210.
                            if(ty>90.0f && ty<270.00f)
                            {
                                if(tx>=0.0f && tx<=90.0f)
                                    tx=180.0f-tx;
                                else
                                    tx=540.0f-tx;
                            }
                            angle=tx;
                            // A '-' just before "angleof(" reverses the sign of the angle.
                            if(pos>0 && aformula[pos-1]=='-')
                                angle=-angle;
                        }
                    }
                }
            }
            // Applied when the raw angle changes, on a run's first pass, or when the target was set
            // elsewhere. The raw angle is stored first and is replaced only if a segment matches.
            if(targetposition!=angle || lastangle!=angle)
            {
                lastangle=angle;
                targetposition=angle;
                if(ainterpolate!=null && ainterpolate.Length>0)
                {
                    // Segments join consecutive pairs, and the first segment whose input range
                    // contains the angle is used. For example, "0,0,90,45" with angle 30 gives
                    // (30-0)/(90-0)*(45-0)+0 = 15. Entries that fail to parse count as 0.
                    string[] s=ainterpolate.Split(',');
                    if(s.Length>3)
                    {
                        // A list with n pairs has n-1 segments, and any odd trailing entry is
                        // ignored.
                        for(int i=0;i<s.Length/2-1;i++)
                        {
                            float f0=0f;
                            float f1=0f;
                            Single.TryParse(s[i*2],out f0);
                            Single.TryParse(s[((i+1)*2)],out f1);
                            // If no segment contains the angle, the raw angle set above stays as
                            // the target. When a segment does remap it, the target differs from
                            // the raw angle, so this block runs again on every frame.
                            if(angle>=f0 && angle<=f1)
                            {
                                float f2=0f;
                                float f3=0f;
                                Single.TryParse(s[i*2+1],out f2);
                                Single.TryParse(s[((i+1)*2)+1],out f3);
                                angle=angle-f0;
                                angle=angle/(f1-f0);
                                targetposition=(f3-f2)*angle+f2;
                                break;
                            }
                        }
                    }
                }
                HingeJoint hj= GetComponent<HingeJoint>();
                if(hj)
                {
                    JointSpring js=hj.spring;
                    js.targetPosition=targetposition;
                    hj.spring=js;
                }
            }
        }
        // Applies only after play has set dom; while dom is -1 no case matches.
        if(forcedjoint==true && Physics.autoSimulation)
        {
            switch(dom)
            {
            case 0://X
                this.gameObject.transform.localEulerAngles=new Vector3(targetposition,_localRY,_localRZ);
                break;
            case 1://Y
                this.gameObject.transform.localEulerAngles=new Vector3(_localRX,targetposition,_localRZ);
                break;
            case 2://Z
                this.gameObject.transform.localEulerAngles=new Vector3(_localRX,_localRY,targetposition);
                break;
            }
        }
        // Pinning the position every frame holds the object at its recorded spot, so only its
        // rotation can change.
        if(perfectjoint==true && Physics.autoSimulation)
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if(rb)
            {
                rb.velocity=new Vector3(0.0f,0.0f,0.0f);
                rb.angularVelocity=new Vector3(0.0f,0.0f,0.0f);
            }
            this.gameObject.transform.localPosition=new Vector3(_localX,_localY,_localZ);
        }
        // The pose is recorded while simulation is paused, so a run starts from the last edited
        // pose.
        if(Physics.autoSimulation==false)
        {
            _localX=this.transform.localPosition.x;
            _localY=this.transform.localPosition.y;
            _localZ=this.transform.localPosition.z;

            _localRX=this.transform.localEulerAngles.x;
            _localRY=this.transform.localEulerAngles.y;
            _localRZ=this.transform.localEulerAngles.z;
        }
        // special function connection for this device
        if(pleaselinktostub>0)
        {
            // Searched every frame until found; the msystem reference is refreshed alongside it.
            sbs=root.GetComponent<substub>();
            M=root.GetComponent<msystem>();
            if(sbs)
            {
                pleaselinktostub--;
                if(pleaselinktostub==0)
                {
                    sbs.sgetscratchblockandcats+=getscratchblockandcats;
                    sbs.sexterncycle+=externcycle;
                    sbs.sexternsimnoprog+=simnoprog;
                    sbs.sexternsim+=sim;
                    sbs.sgetstartprog+=getstartprog;
                    sbs.saddpfunctions+=addpfunctions;
                    sbs.simportloaded+=importloaded;
                    sbs.sgetpwords+=getpwords;
                    sbs.sgetrkeywords+=getrkeywords;
                    sbs.sexterntouis+=touis;
                    sbs.sexterntouis2+=touis2;
                    sbs.sexternfromuis+=fromuis;
                    sbs.ssetauto+=setauto;
                    sbs.ssetmanu+=setmanu;
                }
            }
        }
    }
}
