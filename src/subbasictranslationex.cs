/*
 * Drives a custom SliderJoint from editor settings and from user programs, so that a part slides
 * along one axis relative to its parent or to another named part. Start hooks the editor events of
 * msubsystem (spawn, cold start, properties, play, stop, refresh, initialize). Update, on a later
 * frame, hooks the scripting and UI events of the root's substub. The target position comes from
 * the editor field targetposition, or from progtargetposition when a Scratch block or the Python
 * function setpos runs. Each value reaches the joint through settargetposition, which shares
 * lasttargetpos with initialize, reset and play. Update also snapshots the local pose while
 * physics is paused and reimposes parts of it while physics runs.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.AI;
using UnityEngine.UI;
using System.Collections.Generic;
using AltSDK;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine.Networking;
using System.Collections;
using PythonSharp.Language;
using Lean.Gui;
using XenStudio.UI;
using SliderJoint = Assets.SliderJoint.Scripts.SliderJoint;
using JointSpring = Assets.SliderJoint.Scripts.JointSpring;

public class subbasictranslationex : MonoBehaviour, IFunction
{
	/// <summary>
	/// Editable properties returned to the editor by getprops. Each entry names a component type
	/// and one of its members. Start sets every entry's go to this object. The two localScale
	/// entries differ only in special and linkedpropindex.
	/// </summary>
	private props.prop[] props = new props.prop[]
	{
		new props.prop{type=typeof(misubdevice),propertyname="subdevicename",name_fr="Nom",name_en="Name",prefabindex=3,linkedpropindex=-1},
		new props.prop{type=typeof(msubsystem),propertyname="visibility",name_fr="Visible",name_en="Visible",prefabindex=2,special=0,linkedpropindex=0},
		new props.prop{type=typeof(Transform),propertyname="localPosition",name_fr="Position (m)",name_en="Position (m)",prefabindex=0,linkedpropindex=-1},
		new props.prop{type=typeof(Transform),propertyname="localRotation",name_fr="Rotation (degrés)",name_en="Rotation (degrees)",prefabindex=0,linkedpropindex=-1},
		new props.prop{type=typeof(Transform),propertyname="localScale",name_fr="Echelle",name_en="Scale",prefabindex=0,special=1,linkedpropindex=3},
		new props.prop{type=typeof(Transform),propertyname="localScale",name_fr="Dimension (m)",name_en="Size (m)",prefabindex=0,special=3,linkedpropindex=2},
		new props.prop{type=typeof(Rigidbody),propertyname="mass",name_fr="Masse (kg)",name_en="Mass (kg)",prefabindex=1,special=0,linkedpropindex=-1},
		new props.prop{type=typeof(subbasictranslationex),propertyname="usespring",name_fr="Motorisé",name_en="Use motor",prefabindex=2,linkedpropindex=-1},
		new props.prop{type=typeof(subbasictranslationex),propertyname="damper",name_fr="Amortissement",name_en="Damping",prefabindex=1,linkedpropindex=-1},
		new props.prop{type=typeof(subbasictranslationex),propertyname="spring",name_fr="Force (N)",name_en="Force (N)",prefabindex=1,linkedpropindex=-1},
		new props.prop{type=typeof(subbasictranslationex),propertyname="targetposition",name_fr="Position",name_en="Position",prefabindex=1,linkedpropindex=-1},
		new props.prop{type=typeof(subbasictranslationex),propertyname="otherobjectname",name_fr="Nom de l'objet lié",name_en="Name of the linked object",prefabindex=3,linkedpropindex=-1},
		new props.prop{type=typeof(subbasictranslationex),propertyname="perfectjoint",name_fr="Lien rigide",name_en="Rigid joint",prefabindex=2,special=0,linkedpropindex=0},
		new props.prop{type=typeof(subbasictranslationex),propertyname="forcedjoint",name_fr="Lien forcé",name_en="Forced joint",prefabindex=2,special=0,linkedpropindex=0},
		new props.prop{type=typeof(subbasictranslationex),propertyname="massscale",name_fr="Facteur de masse",name_en="Mass scale",prefabindex=1,special=0,linkedpropindex=0},
		new props.prop{type=typeof(subbasictranslationex),propertyname="massscaleparent",name_fr="Facteur de masse du parent",name_en="Parent mass scale",prefabindex=1,special=0,linkedpropindex=0},
		new props.prop{type=typeof(subbasictranslationex),propertyname="translationaxis",name_fr="Axe de translation",name_en="Translation axis",prefabindex=0,special=8,linkedpropindex=0},
	};

	public bool usespring = false;
	public float spring = 10f;
	public float damper = 1f;
	public float targetposition = 0f; // En centimetres
	public float massscale = 1f;
	public float massscaleparent = 1f;
	public Vector3 translationaxis = new Vector3(0, 1, 0);

	/// <summary>
	/// Handed to landsdef in Start as the list of components it keeps for this object.
	/// </summary>
	private static Type[] componentstobesaved = new Type[]
	{
		typeof(midevice),typeof(misubdevice),typeof(msubsystem),
		typeof(Transform),typeof(Rigidbody),typeof(HingeJoint),typeof(MeshFilter),typeof(MeshCollider),typeof(subbasictranslationex)
	};

	/// <summary>
	/// Copied from mirandamain.justloaded in Start. Chooses between absolute and delta writes in
	/// settargetposition.
	/// </summary>
	private bool justloaded;
	/// <summary>
	/// Last value passed to settargetposition. initialize and reset set it to 0, so the next write
	/// sends the full value.
	/// </summary>
	private float lasttargetpos;
	/// <summary>
	/// Block id handed out by getscratchblockandcats. externcycle acts only on blocks carrying this
	/// id.
	/// </summary>
	int scratchblockid = 0;
	public msubsystem mbs;
	public GameObject root;
	private PythonSharp.Machine machine;
	private string fname;
	private string fname2;
	/// <summary>
	/// Set to 1 in Start. Update links to the substub on the first frame the root has one, then
	/// this drops to 0 so linking happens once.
	/// </summary>
	private int pleaselinktostub;
	public msystem M;
	private substub sbs;
	public Slider sl;
	public Text txt;
	public string otherobjectname = "";
	public bool perfectjoint = false;
	public bool forcedjoint = false;
	public string aformula = "";
	public string ainterpolate = "";
	/// <summary>
	/// Local pose captured while Physics.autoSimulation is off and reapplied in Update by forced
	/// and rigid joints.
	/// </summary>
	private float _localX;
	private float _localY;
	private float _localZ;
	private float _localRX;
	private float _localRY;
	private float _localRZ;
	private float _localQX;
	private float _localQY;
	private float _localQZ;
	private float _localQW;

	/// <summary>
	/// Index of the dominant axis (0 = x, 1 = y, 2 = z) set by play. At -1 the forced-joint switch
	/// in Update matches no case.
	/// </summary>
	private int dom = -1;
	private bool notfirsttime;

	private props.prop[] getprops()
	{
		return props;
	}

	/// <summary>
	/// Pushes the editor settings into the joint and clears both stored positions. Unlike the other
	/// callers, it writes targetposition straight into the joint rather than through
	/// settargetposition.
	/// </summary>
	private void initialize()
	{
		lasttargetpos = 0;
		progtargetposition = 0;
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			myj.UseSpring = usespring;
			JointSpring myjs = myj.Spring;
			myjs.Spring = spring;
			myjs.Damper = damper;
			myjs.TargetPosition = targetposition;
			myj.Spring = myjs;
			myj.Axis = translationaxis;
		}
	}

	private void settargetposition(ref JointSpring spring_, float pos) // pos in centimetres pour patati
	{
		if(justloaded) // Si je suis dans une scene qui vient d'etre chargee, il faut utiliser la valeur de pos (sinon il y a un angle bizarre que je ne comprends pas correspondant a pos)
			spring_.TargetPosition = pos;
		else
			spring_.TargetPosition = pos - lasttargetpos;
		// Example, when not justloaded: with lasttargetpos 5, a pos of 12 writes 7 and stores 12,
		// and calling again with 12 writes 0.
		lasttargetpos = pos;
	}

	private void refresh()
	{
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			// The mass scales are written only when they differ. The spring is rewritten on every
			// call.
			if(myj.ConnectedMassScale != massscaleparent || myj.MassScale != massscale)
			{
				myj.ConnectedMassScale = massscaleparent;
				myj.MassScale = massscale;
			}
			if(myj.Axis != translationaxis)
			{
				myj.Axis = translationaxis;
			}
			myj.UseSpring = usespring;
			JointSpring myjs = myj.Spring;
			myjs.Spring = spring;
			myjs.Damper = damper;
			// Going through settargetposition also updates lasttargetpos.
			settargetposition(ref myjs, targetposition);
			myj.Spring = myjs;
		}
	}

	/// <summary>
	/// Makes the program's target start from the editor value. Clearing lasttargetpos makes the
	/// next write absolute.
	/// </summary>
	private void reset()
	{
		progtargetposition = targetposition;
		lasttargetpos = 0;
	}

	/// <summary>
	/// Turns the local axis into the parent's frame, the one of the local position that Update
	/// writes for forced joints, to choose its dominant axis; then connects the joint to the
	/// parent's Rigidbody, or to the part named in otherobjectname.
	/// </summary>
	private void play()
	{
		Vector3 axe = translationaxis;
		// Example: a 90° local rotation about z turns an axis of (0,1,0) into (-1,0,0), so dom
		// becomes 0.
		axe = transform.localRotation * axe;
		dom = dominant(axe);

		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			JointSpring myjs = myj.Spring;
			settargetposition(ref myjs, targetposition);
			myj.Spring = myjs;
			myj.MassScale = massscale;
			myj.ConnectedMassScale = massscaleparent;
			myj.Axis = translationaxis;
			Rigidbody rb = GetComponent<Rigidbody>();
			if(rb)
			{
				rb.velocity = new Vector3(0, 0, 0);
				rb.angularVelocity = new Vector3(0, 0, 0);
			}
			// An empty name links to the parent's Rigidbody. spawned refuses objects without a
			// parent Rigidbody.
			if(otherobjectname.Length == 0)
				myj.ConnectedBody = transform.parent.gameObject.GetComponent<Rigidbody>();
			else
			{
				GameObject go = getobjectfromname(root, otherobjectname);
				if(go)
					myj.ConnectedBody = go.GetComponent<Rigidbody>();
				else
				{
					EasyMessageBox.Show(language.gettranslation("Lien Translation Ext : impossible de créer un lien avec l'objet") + " " + otherobjectname + language.gettranslation(" : objet non trouvé"), null, null, null, false, null, "OK", null, null, null);
					myj.ConnectedBody = null;
				}
			}
		}
		Rigidbody rb2 = GetComponent<Rigidbody>();
		if(rb2)
		{
			rb2.velocity = new Vector3(0, 0, 0);
			rb2.angularVelocity = new Vector3(0, 0, 0);
		}
		// play has already stored lasttargetpos, so refresh writes the delta again. When not
		// justloaded, a targetposition of 8 from 0 is written as 8 by play and then 0 by refresh.
		refresh();
	}

	/// <summary>
	/// Leaves the joint unconnected until the next play.
	/// </summary>
	private void stop()
	{
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			myj.ConnectedBody = null;
		}
	}

	/// <summary>
	/// Depth-first search from o, checking each object before its children. Matches a midevice or
	/// misubdevice name ignoring case and returns the first hit, or null for an empty name or no
	/// match.
	/// </summary>
	private GameObject getobjectfromname(GameObject o, string name)
	{
		if(name == null || name.Length == 0)
			return null;
		midevice md = o.GetComponent<midevice>();
		if(md != null && md.devicename.Equals(name, StringComparison.OrdinalIgnoreCase))
			return o;
		misubdevice md2 = o.GetComponent<misubdevice>();
		if(md2 != null && md2.subdevicename.Equals(name, StringComparison.OrdinalIgnoreCase))
			return o;
		for(int i=0; i < o.transform.childCount; i++)
		{
			GameObject go = getobjectfromname(o.transform.GetChild(i).gameObject, name);
			if(go != null)
				return go;
		}
		return null;
	}

	private void coldstart()
	{
		// Only the case where both are 0 is reset to 1. A single zero is kept.
		if(massscale == 0 && massscaleparent == 0)
		{
			massscale = 1;
			massscaleparent = 1;
		}
		MeshFilter mf = GetComponent<MeshFilter>();
		MeshCollider mc = GetComponent<MeshCollider>();
		// Gives the collider the filter's current mesh.
		if(mf && mc)
			mc.sharedMesh = mf.mesh;
	}

	/// <summary>
	/// Called by msubsystem when the object is spawned. It reads the joint's mass scales and axis
	/// back into the fields before checking the parent. Returns -1 with a translated message when
	/// there is no parent or the parent has no Rigidbody, otherwise runs coldstart and returns 0.
	/// </summary>
	private int spawned(out string error)
	{
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			massscale = myj.MassScale;
			massscaleparent = myj.ConnectedMassScale;
			translationaxis = myj.Axis;
		}

		if(transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
		{
			error = language.gettranslation("Cet objet doit avoir un objet parent");
			return -1;
		}

		coldstart();

		error = "";
		return 0;
	}

	/// <summary>
	/// Runs only for the block registered in getscratchblockandcats, and only with the motor on. It
	/// queues the next block, stores input count as progtargetposition for sim, then reads the
	/// block's entry, resets its stat to 0 and writes it back into the array.
	/// </summary>
	void externcycle(interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
	{
		if(!usespring)
			return;
		if(id == scratchblockid)
		{
			if(next != -1)
				tobeactivated = next;

			float value = (float)INTER.computevalue(ref piS, (uint)count, 1);
			progtargetposition = value;
			iscratch._iSi _input = piS._iSis[count];
			INTER.setstat(ref _input.stat, 0);
			piS._iSis[count] = _input;
		}
	}

	/// <summary>
	/// With the motor off this object adds no block and clears the subsystem's ios. Otherwise it
	/// appends one block line, separated from earlier ones by CRLF, in the form regular#2#&lt;hex
	/// id&gt;#&lt;label with {V:0}&gt;#&lt;two colours&gt;.
	/// </summary>
	private void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
	{
		if(!usespring)
		{
			msubsystem mb = GetComponent<msubsystem>();
			if(mb)
				mb.ios = null;
			return;
		}

		misubdevice mf = GetComponent<misubdevice>();

		if(blks.Length > 0)
			blks += "\r\n";

		// Example: blkids 10 is written as "a", and the next block gets 11.
		blks += "regular#2#" + blkids.ToString("x") + "#";
		blks += language.gettranslation("Défini la position en cm");
		if(mf != null && mf.subdevicename != null && mf.subdevicename.Length > 0 && mf.subdevicename != "")
		{
			blks += " " + language.gettranslation("pour") + " ";
			blks += mirandamain.tolanguagespecific2(mf.subdevicename);
		}
			// Appended whether or not the part name was added.
			blks += " " + language.gettranslation("à") + " {V:0}";			
		blks +="#f06080#f0bfff";
		scratchblockid = blkids;
		blkids++;
	}

	/// <summary>
	/// Adds a commented usage line such as "# dev.Part.setpos(&lt;position (cm)&gt;)". The part
	/// segment is left out when the subdevice has no name.
	/// </summary>
	public void getstartprog(ref string startprog, string devicename)
	{
		if(!usespring)
			return;

		startprog += "# " + devicename + ".";
		misubdevice mf = GetComponent<misubdevice>();
		if(mf != null && mf.subdevicename != null && mf.subdevicename.Length > 0)
		{
			// The part name is converted with the language set to English, then the user's
			// language is restored.
			string s0 = language.newlang;
			language.newlang = "en";
			startprog += substub.nametopythonclass(mirandamain.tolanguagespecific2(mf.subdevicename));
			language.newlang = s0;
			startprog += ".";
		}
		startprog += "setpos";

		if(language.newlang == "fr")
			startprog += "(<position (en cm)>)\n";
		else
			startprog += "(<position (cm)>)\n";
	}

	/// <summary>
	/// Builds two names: underscored (fname, e.g. dev_Part_setpos or dev_setpos) and dotted
	/// (fname2, e.g. dev.Part.setpos). Only the underscored one is bound to this object in the
	/// Python environment, and Apply compares calls against it.
	/// </summary>
	private void addpfunctions(ref PythonSharp.Machine _machine, string devicename)
	{
		if(!usespring)
			return;

		fname = "";
		fname2 = "";
		machine = _machine;
		misubdevice mf = GetComponent<misubdevice>();
		if(mf != null && mf.subdevicename != null && mf.subdevicename.Length > 0)
		{
			string s0 = language.newlang;
			language.newlang = "en";
			fname += substub.nametopythonclass(mirandamain.tolanguagespecific2(mf.subdevicename));
			language.newlang = s0;
			fname2 = fname;
			fname += "_";
			fname2 += ".";
		}
		fname += "setpos";
		fname2 += "setpos";
		fname = devicename + "_" + fname;
		fname2 = devicename + "." + fname2;
		machine.environment.SetValue(fname, this);
	}

	/// <summary>
	/// Only index 0 exists. importloaded(0) marks the module as imported, which Apply requires.
	/// </summary>
	int[] _importloaded = new int[1];
	private void importloaded(int pos)
	{
		_importloaded[pos] = 1;
	}

	/// <summary>
	/// Grows pwords by two. It adds an example call with 20 and a signature line followed by a help
	/// text in French or English.
	/// </summary>
	private void getpwords(ref string[] pwords, string devicename)
	{
		if(!usespring)
			return;

		string ss = devicename + ".";
		misubdevice mf = GetComponent<misubdevice>();
		if(mf != null && mf.subdevicename != null && mf.subdevicename.Length > 0)
		{
			string s0 = language.newlang;
			language.newlang = "en";
			ss += substub.nametopythonclass(mirandamain.tolanguagespecific2(mf.subdevicename));
			language.newlang = s0;
			ss += ".";
		}
		ss += "setpos";
		Array.Resize(ref pwords, pwords.Length + 2);
		pwords[pwords.Length - 2] = ss + "(20)";
		if(language.newlang == "fr")
			pwords[pwords.Length - 1] += ss + "(<position (en cm)>)\nParamètre: défini la position en centièmtres";
		else
			pwords[pwords.Length - 1] = ss + "(<position (cm)>)\nArgument: set the position in centimeters";
	}

	/// <summary>
	/// Adds one keyword pairing the dotted name (o) with the underscored name (n) from
	/// addpfunctions. It relies on addpfunctions having run first.
	/// </summary>
	private void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
	{
		if(!usespring)
			return;

		Array.Resize(ref rkeywords, rkeywords.Length + 1);
		rkeywords[rkeywords.Length-1].o = fname2;
		rkeywords[rkeywords.Length-1].n = fname;
	}

	/// <summary>
	/// Called by the Python runtime. It returns null with the motor off and throws until the module
	/// is marked imported. A call to fname needs exactly one positional argument.
	/// </summary>
	public object Apply(string name, MonoBehaviour MB, IContext context,
		IList<object> arguments, IDictionary<string, object> namedArguments)
	{
		if(!usespring)
			return null;
		if (_importloaded[0] == 0)
			throw new PythonSharp.Exceptions.TypeError("no module imported for " + fname);

		if (name == fname)
		{
			if (arguments == null || (arguments.Count != 1) || (namedArguments != null && namedArguments.Count != 0))
			{
				throw new PythonSharp.Exceptions.TypeError(fname + " expect 1 argument");
			}
			float v = 0;
			// An argument that does not parse leaves v at 0, so the target becomes 0.
			float.TryParse(arguments[0].ToString(), out v);
			progtargetposition = v;
		}
		return null;
	}


	// Use this for initialization
	void Start () 
	{
		// Read once here, so a scene load later in this object's life does not change it.
		justloaded = mirandamain.justloaded;
		landsdef ld = GetComponent<landsdef>();
		if(ld)
			ld.componentstobesaved = componentstobesaved;
		root = gameObject;
		// Walks up to the top object, which is searched by getobjectfromname and must carry the
		// substub.
		while(root.transform.parent != null)
		{
			root = root.transform.parent.gameObject;
		}

		for(int i=0; i<props.Length; i++)
			props[i].go = gameObject;

		// The editor events are hooked only when mbs has been assigned.
		if(mbs)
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

	/// <summary>
	/// Used when no program runs. It keeps the editor target and switches the motor to match
	/// usespring.
	/// </summary>
	private void simnoprog()
	{
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			myj.UseSpring = usespring;
			JointSpring myjs = myj.Spring;
			settargetposition(ref myjs, targetposition);
			myj.Spring = myjs;
		}
	}

	public float progtargetposition = 0f;
	/// <summary>
	/// Used while a program runs. The target is progtargetposition, set by externcycle or Apply.
	/// </summary>
	private void sim()
	{
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			myj.UseSpring = usespring;
			JointSpring myjs = myj.Spring;
			myjs.Spring = spring;
			myjs.Damper = damper;
			settargetposition(ref myjs, progtargetposition);
			myj.Spring = myjs;
		}
	}

	/// <summary>
	/// Manual mode: the slider value becomes the target.
	/// </summary>
	private void fromuis()
	{
		SliderJoint myj = GetComponent<SliderJoint>();
		JointSpring myjs = myj.Spring;
		settargetposition(ref myjs, sl.value);
		myj.Spring = myjs;
	}

	private void touis()
	{
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj != null)
		{
			// Shows the value last written to the joint, truncated toward zero (12.7 gives 12,
			// -3.9 gives -3). Unless justloaded, that value is the delta from settargetposition.
			txt.text = ((int)myj.Spring.TargetPosition).ToString();
		}
	}

	private void touis2()
	{
		// The slider is enabled only long enough to set its value, then locked again.
		sl.enabled = true;
		SliderJoint myj = GetComponent<SliderJoint>();
		if(myj)
		{
			sl.value = myj.Spring.TargetPosition;
		}
		sl.enabled = false;
	}

	private void setmanu()
	{
		sl.enabled = true;
	}
	private void setauto()
	{
		sl.enabled = false;
	}

	/// <summary>
	/// Ties fall through to z. For example (1,1,0) returns 2, and (0.2,-0.9,0.3) returns 1.
	/// </summary>
	int dominant(Vector3 v)
	{
		if(Math.Abs(v.x) > Math.Abs(v.y) && Math.Abs(v.x) > Math.Abs(v.z))
			return 0;
		if(Math.Abs(v.y) > Math.Abs(v.x) && Math.Abs(v.y) > Math.Abs(v.z))
			return 1;
		return 2;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// On the first frame this object sees physics running, it asks mirandamain to stop and
		// rerun the simulation, once per instance.
		if(Physics.autoSimulation && notfirsttime == false)
		{
			notfirsttime = true;
			mirandamain.pleasestopsim = true;
			mirandamain.pleaserunsim = true;
		}

		// Overwrites the dominant-axis coordinate with the raw targetposition and keeps the other
		// two from the paused snapshot.
		if(forcedjoint && Physics.autoSimulation)
		{
			switch(dom)
			{
				case 0:
					gameObject.transform.localPosition = new Vector3(targetposition, _localY, _localZ);
					break;
				case 1:
					gameObject.transform.localPosition = new Vector3(_localX, targetposition, _localZ);
					break;
				case 2:
					gameObject.transform.localPosition = new Vector3(_localX, _localY, targetposition);
					break;
			}
		}
		// Holds the part still and restores the rotation captured while physics was paused.
		if(perfectjoint && Physics.autoSimulation)
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			if(rb)
			{
				rb.velocity = new Vector3(0, 0, 0);
				rb.angularVelocity = new Vector3(0, 0, 0);
			}
			gameObject.transform.localRotation = new Quaternion(_localQX, _localQY, _localQZ, _localQW);
		}

		// The snapshot refreshes only while paused, so the forced and rigid joints hold the pose
		// from just before the run.
		if(Physics.autoSimulation == false)
		{
			_localX = transform.localPosition.x;
			_localY = transform.localPosition.y;
			_localZ = transform.localPosition.z;
			_localRX = transform.localEulerAngles.x;
			_localRY = transform.localEulerAngles.y;
			_localRZ = transform.localEulerAngles.z;
			_localQX = transform.localRotation.x;
			_localQY = transform.localRotation.y;
			_localQZ = transform.localRotation.z;
			_localQW = transform.localRotation.w;
		}

		if(pleaselinktostub > 0)
		{
			sbs = root.GetComponent<substub>();
			M = root.GetComponent<msystem>();
			if(sbs)
			{
				// With a start value of 1, linking happens on the first frame a substub is found.
				// Frames without one do not count down.
				if(--pleaselinktostub == 0)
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

					sbs.sexternreset += reset;
				}
			}
		}
	}
}
