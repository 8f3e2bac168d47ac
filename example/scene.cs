// Does the engine's part for a try of the scripts: builds one scene, then runs its frames, 50 a
// second, until Enter is pressed or standard input ends. The tests build their robots here too.
using System;
using System.Threading;
using UnityEngine;

public static class scene {
	static void Main() {
		build();
		ManualResetEventSlim done = new ManualResetEventSlim();
		new Thread(() => {
			Console.ReadLine();
			done.Set();
		}) { IsBackground = true }.Start();
		Console.WriteLine("Running; press Enter to stop.");
		while (!done.Wait(20)) {
			Engine.Frame();
		}
	}

	/// <summary>
	/// The main script, the gateway, the robot, a wall 1 m ahead of its ultrasonic sensor and a
	/// light.
	/// </summary>
	public static void build() {
		new GameObject("Main").AddComponent<mirandamain>();
		new GameObject("Gateway").AddComponent<gateway>();
		mbot();
		wall();
		new GameObject("Directional Light").AddComponent<Light>();
	}

	/// <summary>
	/// A wall whose face is 1 m ahead of the robot's ultrasonic sensor.
	/// </summary>
	public static GameObject wall() {
		GameObject wall = new GameObject("Wall");
		wall.transform.position = new Vector3(0, 0, 1.15f);
		wall.transform.localScale = new Vector3(2, 1, 0.1f);
		wall.AddComponent<BoxCollider>();
		return wall;
	}

	public static GameObject mbot() {
		GameObject root = new GameObject("mBot");
		msystem m = root.AddComponent<msystem>();
		m.displayname = "mBot";
		m.internalname = "Mbot";
		root.AddComponent<midevice>().devicename = "mBot";
		msubsystem ms = root.AddComponent<msubsystem>();
		root.AddComponent<substub>();
		root.AddComponent<subbasicbody>().mbs = ms;
		root.AddComponent<Rigidbody>();
		root.AddComponent<MeshFilter>();
		root.AddComponent<MeshCollider>();
		root.AddComponent<MeshRenderer>();
		root.AddComponent<landsdef>();

		part<subbasicrotation>(root, "Servo", new Vector3(0, 0.1f, 0)).gameObject.AddComponent<HingeJoint>();
		foreach (string wheel in new[] { "Left wheel", "Right wheel" }) {
			GameObject w = part<subbasicwheel>(root, wheel, new Vector3(wheel[0] == 'L' ? -0.06f : 0.06f, 0, 0)).gameObject;
			w.AddComponent<HingeJoint>();
			w.GetComponent<msubsystem>().internalname = "wheel.wheel";
		}
		part<subsensordistance>(root, "Ultrasonic", new Vector3(0, 0, 0.1f)).gameObject.AddComponent<BoxCollider>();
		part<subsensorlightintensity>(root, "Lightsensor1", new Vector3(0, 0.05f, 0));
		foreach (string line in new[] { "Line1", "Line2" }) {
			GameObject l = part<subsensorline>(root, line, new Vector3(line == "Line1" ? -0.01f : 0.01f, -0.05f, 0.08f)).gameObject;
			l.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			l.AddComponent<BoxCollider>();
		}
		part<sounds>(root, "Buzzer").gameObject.AddComponent<AudioSource>();
		part<subledrgb>(root, "left").gameObject.AddComponent<MeshRenderer>();
		part<subledrgb>(root, "right").gameObject.AddComponent<MeshRenderer>();
		return root;
	}

	/// <summary>
	/// A part of a robot: a child named name, with its script, whose mbs (where it has one) is the
	/// part's msubsystem.
	/// </summary>
	public static T part<T>(GameObject root, string name, Vector3 position = default) where T : MonoBehaviour, new() {
		GameObject go = new GameObject(name);
		go.transform.SetParent(root.transform, false);
		go.transform.localPosition = position;
		go.AddComponent<misubdevice>().subdevicename = name;
		msubsystem ms = go.AddComponent<msubsystem>();
		go.AddComponent<Rigidbody>();
		T script = go.AddComponent<T>();
		typeof(T).GetField("mbs")?.SetValue(script, ms);
		return script;
	}
}
