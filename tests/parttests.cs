/*
 * Tests the rotation, extended rotation, translation and fixed joint parts by building them on a
 * robot from scene.mbot(). Each part gets a mesh and the joint type its kind calls for. The parts
 * are then driven through the handlers on their msubsystem component and on the robot's substub.
 * Each test adds parts with add and steps frames so their start-up code runs, then calls the
 * handlers in the order the checks need: spawn checks, cold start, play, sim and the UI exchange.
 * Physics.autoSimulation and the static flags on mirandamain and language are changed freely here;
 * world.Dispose resets them after each test.
 */
using System;
using System.Linq;
using Assets.SliderJoint.Scripts;
using PythonSharp.Exceptions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The motor and joint parts, through the handlers they register on msubsystem and substub, on a
/// robot built as the example builds one.
/// </summary>
public class parttests : world {
	/// <summary>
	/// xUnit builds one instance per test, so each test gets a fresh robot; the parts under test
	/// are added as its children.
	/// </summary>
	readonly GameObject robot = scene.mbot();

	/// <summary>
	/// Creates a part of kind T under parent and gives it a MeshFilter and MeshCollider, which the
	/// spawn test expects to end up sharing one mesh. The joint follows the kind: a SliderJoint for
	/// subbasictranslationex, a FixedJoint for subbasicdoublefix2 and a HingeJoint for any other
	/// kind, so both rotation kinds get hinges.
	/// </summary>
	static T add<T>(GameObject parent, string name) where T : MonoBehaviour, new() {
		T p = scene.part<T>(parent, name);
		p.gameObject.AddComponent<MeshFilter>();
		p.gameObject.AddComponent<MeshCollider>();
		if (p is subbasictranslationex)
			p.gameObject.AddComponent<SliderJoint>();
		else if (p is subbasicdoublefix2)
			p.gameObject.AddComponent<FixedJoint>();
		else
			p.gameObject.AddComponent<HingeJoint>();
		return p;
	}
	/// <summary>
	/// The tests index the result, so [0] is the plain rotation, [1] the extended rotation, [2] the
	/// translation and [3] the fixed part.
	/// </summary>
	static MonoBehaviour[] all(GameObject parent) => new MonoBehaviour[] {
		add<subbasicrotation>(parent, "Rotation"), add<subbasicrotationex>(parent, "Rotationex"),
		add<subbasictranslationex>(parent, "Translation"), add<subbasicdoublefix2>(parent, "Fix") };
	static msubsystem ms(Component c) => c.GetComponent<msubsystem>();
	/// <summary>
	/// Matches the name exactly; First throws if no descendant has it, so only names present in the
	/// mbot build can be used.
	/// </summary>
	GameObject child(string name) => robot.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;
	/// <summary>
	/// Uses the HingeJoint when there is one and the SliderJoint otherwise, so it is only called on
	/// hinge and slider parts, never on the fixed part.
	/// </summary>
	static float target(Component p) => p.GetComponent<HingeJoint>() ? p.GetComponent<HingeJoint>().spring.targetPosition : p.GetComponent<SliderJoint>().Spring.TargetPosition;

	[Fact]
	public void parts_spawn_only_under_a_parent_with_a_body_and_list_their_properties() {
		// A root object with no body; every part added under it must refuse to spawn.
		GameObject loose = new GameObject("Loose");
		MonoBehaviour[] good = all(robot), bad = all(loose);
		// One frame lets the parts' start-up code run before their spawn checks are queried.
		frames(1);
		foreach (MonoBehaviour p in good) {
			Assert.Equal(0, ms(p)._externspawned(out string error));
			Assert.Equal("", error);
			// The mesh set on the filter at start must also be the collider's shared mesh.
			Assert.Same(p.GetComponent<MeshFilter>().mesh, p.GetComponent<MeshCollider>().sharedMesh);
		}
		// The Orphan part is created after the frame above, so a frame is stepped inside the loop
		// before each check; both it and the parts under Loose give -1 with the same message.
		foreach (MonoBehaviour p in bad.Append(add<subbasicrotation>(new GameObject("Alone"), "Orphan"))) {
			frames(1);
			Assert.Equal(-1, ms(p)._externspawned(out string error));
			Assert.Equal("This object must have a parent object", error);
		}
		// The robot's body is checked along with the parts: each listed property must point at the
		// part's own object and name a real field or property on its type, found by reflection.
		foreach (Component p in good.Append<Component>(robot.GetComponent<subbasicbody>()))
			foreach (props.prop pr in ms(p)._externgetprops()) {
				Assert.Same(p.gameObject, pr.go);
				Assert.True(pr.type.GetField(pr.propertyname) != null || pr.type.GetProperty(pr.propertyname) != null, pr.propertyname);
			}
	}

	[Fact]
	public void play_links_the_joint_to_the_parent_or_the_named_part_with_the_parts_fields() {
		MonoBehaviour[] parts = all(robot);
		frames(1);
		Rigidbody wheel = child("Left wheel").GetComponent<Rigidbody>();
		// Skip(1) leaves the plain rotation part, index 0, for the end, to show it links to the
		// parent without these fields.
		foreach (dynamic p in parts.Skip(1)) {
			// Zero mass scales show that cold start resets massscale to 1; massscale is then set
			// to 2 before play so the joints' mass scale can be traced back to the field.
			p.massscale = p.massscaleparent = 0f;
			ms(p)._externcoldstart();
			Assert.Equal(1f, p.massscale);
			p.massscale = 2f;
			ms(p)._externplay();
		}
		foreach (MonoBehaviour p in parts.Skip(1))
			Assert.Same(robot.GetComponent<Rigidbody>(), p.GetComponent<Joint>() ? p.GetComponent<Joint>().connectedBody : p.GetComponent<SliderJoint>().ConnectedBody);
		// Index 3 is the fixed part and 2 the translation; both carry the massscale of 2 set
		// before play.
		Assert.Equal(2, parts[3].GetComponent<FixedJoint>().massScale);
		Assert.Equal(2, parts[2].GetComponent<SliderJoint>().MassScale);

		// A name is looked up under the root, device or part name, in any case.
		foreach (dynamic p in parts.Skip(1)) {
			// Upper-case LEFT still finds the child named Left wheel.
			p.otherobjectname = "LEFT wheel";
			ms(p)._externplay();
		}
		Assert.Same(wheel, parts[1].GetComponent<HingeJoint>().connectedBody);
		Assert.Same(wheel, parts[2].GetComponent<SliderJoint>().ConnectedBody);
		Assert.Same(wheel, parts[3].GetComponent<FixedJoint>().connectedBody);
		foreach (dynamic p in parts.Skip(1)) {
			p.otherobjectname = "Nowhere";
			// An unknown name is printed to the console and, as the checks below show, leaves each
			// joint unconnected rather than still on the wheel.
			Assert.Contains("Nowhere: object not found", printed(() => ms(p)._externplay()));
		}
		Assert.Null(parts[1].GetComponent<HingeJoint>().connectedBody);
		Assert.Null(parts[2].GetComponent<SliderJoint>().ConnectedBody);
		Assert.Null(parts[3].GetComponent<FixedJoint>().connectedBody);

		// The plain rotation part, untouched so far, links to the robot's body on play.
		ms(parts[0])._externplay();
		Assert.Same(robot.GetComponent<Rigidbody>(), parts[0].GetComponent<HingeJoint>().connectedBody);
	}

	[Fact]
	public void motor_parts_offer_a_scratch_block_and_a_python_function() {
		// Each kind gets its own robot with the built-in subbasicrotation object destroyed, so Arm
		// 1 is the only motor the substub reports and pwords[0] and rk[0] belong to it.
		foreach (string kind in new[] { "rotation", "rotationex", "translation" }) {
			GameObject r = scene.mbot();
			UnityEngine.Object.Destroy(r.GetComponentInChildren<subbasicrotation>().gameObject);
			dynamic p = kind == "rotation" ? add<subbasicrotation>(r, "Arm 1") : kind == "rotationex" ? add<subbasicrotationex>(r, "Arm 1") : add<subbasictranslationex>(r, "Arm 1");
			bool slide = kind == "translation";
			string fn = slide ? "setpos" : "setangle";
			substub sbs = r.GetComponent<substub>();
			// Two frames let the destroy complete and the new part start before the substub is
			// queried.
			frames(2);

			// Without a motor there is no block and the part leaves the I/O panel.
			ms(p).ios = r;
			// 26 is the next free block id: with no block emitted it comes back unchanged, and
			// once the block is added it advances to 27, the id later given to sexterncycle.
			int id = 26;
			string cats = "", blks = "";
			sbs.sgetscratchblockandcats(ref id, ref cats, ref blks);
			Assert.Equal(("", 26), (blks, id));
			Assert.Null(ms(p).ios);

			p.usespring = true;
			// Starting blks with x shows the new block is appended after a CRLF rather than
			// replacing the text.
			blks = "x";
			sbs.sgetscratchblockandcats(ref id, ref cats, ref blks);
			Assert.Equal("x\r\nregular#2#1a#Set the " + (slide ? "position in cm" : "angle in degrees") + " for Arm 1 to {V:0}#f06080#f0bfff", blks);
			Assert.Equal(27, id);
			// French changes both the block text and the starting program's placeholder; English
			// is restored before the checks below so later strings match.
			language.newlang = "fr";
			blks = "";
			sbs.sgetscratchblockandcats(ref id, ref cats, ref blks);
			Assert.Contains(" pour Arm 1 à {V:0}", blks);
			string sp = "";
			sbs.sgetstartprog(ref sp, "mBot");
			Assert.Equal("# mBot.Arm_1." + fn + (slide ? "(<position (en cm)>)\n" : "(<angle (en degrés)>)\n"), sp);
			language.newlang = "en";

			// The block's first entry becomes the target, and the next block is activated.
			iscratch._iS piS = new iscratch._iS { _iSis = new[] { new iscratch._iSi { stat = 1, entries = new[] { "12.5" } } } };
			int next = -1;
			sbs.sexterncycle(new interpretor(), 27, ref piS, ref next, 5, 0);
			// Translation parts take the value into progtargetposition, the rotation kinds into
			// targetposition.
			Assert.Equal(12.5f, slide ? p.progtargetposition : p.targetposition);
			Assert.Equal((5, 0), (next, piS._iSis[0].stat));
			// An entry that is not a number gives a target of 0.
			piS._iSis[0].entries[0] = "much";
			sbs.sexterncycle(new interpretor(), 27, ref piS, ref next, -1, 0);
			Assert.Equal(0f, slide ? p.progtargetposition : p.targetposition);

			PythonSharp.Machine m = new PythonSharp.Machine();
			sbs.saddpfunctions(ref m, "mBot");
			// The function name joins robot, part and function with underscores, with the space in
			// Arm 1 turned into one, and its value is the part itself, which the Apply calls below
			// use.
			Assert.Same(p, m.environment.GetValue("mBot_Arm_1_" + fn));
			string[] pwords = new string[0];
			sbs.sgetpwords(ref pwords, "mBot");
			Assert.Equal("mBot.Arm_1." + fn + "(20)", pwords[0]);
			Assert.StartsWith("mBot.Arm_1." + fn + "(<", pwords[1]);
			ipython.keyword[] rk = new ipython.keyword[0];
			sbs.sgetrkeywords(ref rk, "mBot");
			Assert.Equal(("mBot.Arm_1." + fn, "mBot_Arm_1_" + fn), (rk[0].o, rk[0].n));

			string name = "mBot_Arm_1_" + fn;
			// Before simportloaded the call fails naming no imported module; afterwards a wrong
			// argument count still throws, and one string argument sets the target to 33.
			Assert.Contains("no module imported", Assert.Throws<TypeError>(() => p.Apply(name, null, null, new object[] { "33" }, null)).Message);
			sbs.simportloaded(0);
			Assert.Throws<TypeError>(() => p.Apply(name, null, null, new object[] { "1", "2" }, null));
			p.Apply(name, null, null, new object[] { "33" }, null);
			Assert.Equal(33f, slide ? p.progtargetposition : p.targetposition);

			// sim pushes the target to the joint; the slider's targets are sent relative to the
			// last one.
			sbs.sexternsim();
			Assert.Equal(33, target(p));
			// The part's slider and text are created here; touis copies the target into both and
			// leaves the slider disabled until manual mode.
			p.sl = new GameObject("Slider").AddComponent<Slider>();
			p.txt = new GameObject("Text").AddComponent<Text>();
			sbs.sexterntouis();
			sbs.sexterntouis2();
			Assert.Equal(("33", 33f, false), (p.txt.text, p.sl.value, p.sl.enabled));
			sbs.ssetmanu();
			Assert.True(p.sl.enabled);
			sbs.ssetauto();
			Assert.False(p.sl.enabled);
			p.sl.value = 40;
			sbs.sexternfromuis();
			// The slider is sent 40 minus the 33 sent before, which is 7; the hinge takes 40 as it
			// is.
			Assert.Equal(slide ? 7 : 40, target(p));
			// The target drops to 0: the slider is sent 0 minus 40, and the rotation parts'
			// targetposition becomes 0.
			sbs.sexternsimnoprog();
			if (slide)
				Assert.Equal(-40, target(p));
			else
				Assert.Equal(0f, p.targetposition);
		}
	}

	[Fact]
	public void rotationex_follows_a_wheel_through_its_formula_and_table() {
		subbasicrotationex arm = add<subbasicrotationex>(robot, "Arm");
		frames(1);
		Transform wheel = child("Left wheel").transform;
		wheel.localEulerAngles = new Vector3(30, 0, 0);
		// The lower-case left wheel still finds Left wheel, and the hinge spring gets the wheel's
		// X angle of 30.
		arm.aformula = "angleof(left wheel)";
		frames(1);
		Assert.Equal(30, arm.GetComponent<HingeJoint>().spring.targetPosition, 3);
		arm.aformula = "-angleof(Left wheel)";
		frames(1);
		Assert.Equal(-30, arm.targetposition, 3);

		// With the wheel turned about Y, X is read the other way round.
		wheel.localEulerAngles = new Vector3(30, 180, 0);
		arm.aformula = "angleof(Left wheel)";
		frames(1);
		// X of 30 read the other way round gives 180 minus 30, which is 150.
		Assert.Equal(150, arm.targetposition, 3);
		// The table maps the angle when it changes: 30 lies in the segment 0..60 -> 0..90.
		arm.ainterpolate = "0,0,60,90,360,100";
		wheel.localEulerAngles = new Vector3(30, 0, 0);
		frames(1);
		Assert.Equal(45, arm.targetposition, 3);
		// Also when the new angle equals the mapped target.
		wheel.localEulerAngles = new Vector3(45, 0, 0);
		frames(1);
		// 45 maps to 45/60 * 90 = 67.5, even though 45 equals the previous mapped target.
		Assert.Equal(67.5f, arm.targetposition, 3);

		arm.aformula = "angleof(Servo)";
		frames(1);
		// A name that matches no object leaves the target at 0.
		Assert.Equal(0, arm.targetposition);
		// With the physics simulation off, the formula is not applied and the target stays 0.
		Physics.autoSimulation = false;
		arm.aformula = "angleof(Left wheel)";
		frames(1);
		Assert.Equal(0, arm.targetposition);

		// And on a run's first pass, whatever the target was.
		arm.ainterpolate = "0,10,360,100";
		// The table 0,10,360,100 maps angle 0 to 10, which reaches the hinge spring on the first
		// frame after play.
		wheel.localEulerAngles = new Vector3(0, 0, 0);
		ms(arm)._externplay();
		Physics.autoSimulation = true;
		frames(1);
		Assert.Equal(10, arm.GetComponent<HingeJoint>().spring.targetPosition, 3);
	}

	[Fact]
	public void forced_and_rigid_joints_hold_the_pose_taken_while_stopped() {
		subbasicrotationex hinge = add<subbasicrotationex>(robot, "Hinge");
		subbasictranslationex slide = add<subbasictranslationex>(robot, "Slide");
		subbasicdoublefix2 fix = add<subbasicdoublefix2>(robot, "Fix");
		// The fixed part takes only perfectjoint, since it has no axis to force.
		hinge.forcedjoint = hinge.perfectjoint = slide.forcedjoint = slide.perfectjoint = fix.perfectjoint = true;
		// With the simulation off, the pose set below is the stopped pose that play holds.
		Physics.autoSimulation = false;
		foreach (Component p in new Component[] { hinge, slide, fix }) {
			p.transform.localPosition = new Vector3(0, 0.2f, 0);
			p.transform.localEulerAngles = new Vector3(10, 30, 0);
		}
		frames(1);
		foreach (Component p in new Component[] { hinge, slide, fix }) {
			ms(p)._externplay();
			// After play the pose and velocity are scrambled; the first simulated frame must bring
			// back the held pose, with the forced axis taken from the target.
			p.transform.localPosition = new Vector3(1, 1, 1);
			p.transform.localEulerAngles = new Vector3(50, 60, 70);
			p.GetComponent<Rigidbody>().velocity = new Vector3(1, 0, 0);
		}
		hinge.targetposition = 45;
		slide.targetposition = 0.5f;
		Physics.autoSimulation = true;
		frames(1);
		// Forced: the target on the axis (Y here); rigid: the rest of the pose.
		Assert.Equal(45, hinge.transform.localEulerAngles.y, 3);
		Assert.Equal(10, hinge.transform.localEulerAngles.x, 3);
		Assert.Equal(0.2f, hinge.transform.localPosition.y, 5);
		// The slider's target of 0.5 replaces its stopped Y of 0.2 along its axis, and its
		// velocity is zeroed.
		Assert.Equal(0.5f, slide.transform.localPosition.y, 5);
		Assert.Equal(30, slide.transform.localEulerAngles.y, 3);
		Assert.Equal(0, slide.GetComponent<Rigidbody>().velocity.x);
		Assert.Equal(0.2f, fix.transform.localPosition.y, 5);
		Assert.Equal(30, fix.transform.localEulerAngles.y, 3);
		Assert.Equal(10, fix.transform.localEulerAngles.x, 3);

		// On a turned robot the forced axis is the one the parent sees.
		robot.transform.localEulerAngles = new Vector3(0, 90, 0);
		// Both use axis X; with the robot turned 90 degrees about Y, the hinge ends at (30, 0, 0)
		// and the slider at (0.2, 0.1, 0) in the parent's terms.
		hinge.rotationaxis = slide.translationaxis = new Vector3(1, 0, 0);
		Physics.autoSimulation = false;
		hinge.transform.localEulerAngles = slide.transform.localEulerAngles = new Vector3(0, 0, 0);
		slide.transform.localPosition = new Vector3(0, 0.1f, 0);
		frames(1);
		ms(hinge)._externplay();
		ms(slide)._externplay();
		hinge.targetposition = 30;
		slide.targetposition = 0.2f;
		Physics.autoSimulation = true;
		frames(1);
		Assert.Equal((30f, 0f, 0f), (hinge.transform.localEulerAngles.x, hinge.transform.localEulerAngles.y, hinge.transform.localEulerAngles.z));
		Assert.Equal((0.2f, 0.1f, 0f), (slide.transform.localPosition.x, slide.transform.localPosition.y, slide.transform.localPosition.z));
	}

	[Fact]
	public void translationex_sends_relative_targets_and_restarts_the_simulation_once() {
		// The mirandamain object leaves the simulation stopped after start, as the assert below
		// shows, and takes the stop and run requests.
		new GameObject("Main").AddComponent<mirandamain>();
		subbasictranslationex slide = add<subbasictranslationex>(robot, "Slide");
		frames(2);
		Assert.False(Physics.autoSimulation);
		SliderJoint joint = slide.GetComponent<SliderJoint>();
		slide.targetposition = 5;
		ms(slide)._externrefresh();
		slide.targetposition = 8;
		ms(slide)._externrefresh();
		// Relative targets: 8 after 5 is sent as 3.
		Assert.Equal(3, joint.Spring.TargetPosition);
		robot.GetComponent<substub>().sexternreset();
		robot.GetComponent<substub>().sexternsim();
		// After sexternreset the next sim sends the whole 8.
		Assert.Equal(8, joint.Spring.TargetPosition);

		// Right after a load, targets are absolute.
		mirandamain.justloaded = true;
		subbasictranslationex loaded = add<subbasictranslationex>(robot, "Loaded");
		frames(1);
		loaded.targetposition = 5;
		ms(loaded)._externrefresh();
		loaded.targetposition = 8;
		ms(loaded)._externrefresh();
		// With justloaded set, 8 after 5 is sent as 8.
		Assert.Equal(8, loaded.GetComponent<SliderJoint>().Spring.TargetPosition);

		// On its first running frame the part asks for a stop then a run: every part stops,
		// then plays again.
		Physics.autoSimulation = true;
		frames(1);
		Assert.True(mirandamain.pleasestopsim && mirandamain.pleaserunsim);
		// Clearing the connection shows that the play following the stop request reconnects the
		// joint to the robot body.
		joint.ConnectedBody = null;
		frames(1);
		Assert.False(mirandamain.pleasestopsim || mirandamain.pleaserunsim);
		Assert.True(Physics.autoSimulation);
		Assert.Same(robot.GetComponent<Rigidbody>(), joint.ConnectedBody);
		// A further frame raises no new stop request, so the restart happens once.
		frames(1);
		Assert.False(mirandamain.pleasestopsim);
	}
}
