using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The gateway, driven through the programming app's stand-in on 127.0.0.1:18080.
/// </summary>
public class gatewaytests : world, IClassFixture<gatewaytests.app> {
	public class app : IDisposable {
		public readonly bridge peer = new bridge();
		public readonly BlockingCollection<string> lines = new BlockingCollection<string>();
		public app() {
			// The tests block their thread while they wait; with the pool's two threads on two
			// cores, the sockets' completions would wait a second for a third.
			ThreadPool.SetMinThreads(8, 8);
			peer.received += lines.Add;
			peer.start();
		}
		public void Dispose() => peer.stop();
	}

	readonly app a;
	public gatewaytests(app a) {
		this.a = a;
		gateway g = new GameObject("Gateway").AddComponent<gateway>();
		for (int i = 0; i < 1000 && !g.connected; i++) {
			Engine.Frame();
			Thread.Sleep(2);
		}
		Assert.True(g.connected);
	}

	/// <summary>
	/// Sends a line from the app and runs frames until an answer other than the device list
	/// comes back; null when none comes.
	/// </summary>
	string ask(string line, string wanted = null) {
		while (a.lines.TryTake(out _)) { }
		a.peer.send(line);
		for (int i = 0; i < (wanted == null ? 60 : 600); i++) {
			Engine.Frame();
			if (a.lines.TryTake(out string l, 10) && (wanted == null ? !l.StartsWith("devicelistis:") : l.StartsWith(wanted)))
				return l;
		}
		return null;
	}
	static byte[] bytes(string reply) => reply.Substring(reply.IndexOf(": ") + 2).Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
	/// <summary>
	/// The float of a sensor reply (FF 55 00 02, the float, CR LF).
	/// </summary>
	float read(string name, string hex) {
		byte[] b = bytes(ask(name + ": " + hex));
		Assert.Equal(new byte[] { 255, 85, 0, 2 }, b.Take(4));
		Assert.Equal(new byte[] { 13, 10 }, b.Skip(8));
		return BitConverter.ToSingle(b, 4);
	}
	void write(string name, string hex) => Assert.Equal(name + ": ff 55 0d 0a", ask(name + ": " + hex));

	static GameObject child(GameObject root, string name) => root.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;

	static GameObject makeblock() {
		GameObject root = scene.mbot();
		msystem m = root.GetComponent<msystem>();
		m.displayname = m.internalname = "Raptor";
		foreach (subledrgb led in root.GetComponentsInChildren<subledrgb>())
			UnityEngine.Object.Destroy(led.gameObject);
		scene.part<subsensorsoundloudness>(root, "Microphone");
		for (int i = 1; i <= 12; i++)
			scene.part<subledrgb>(root, "led" + i).gameObject.AddComponent<MeshRenderer>();
		return root;
	}

	[Fact]
	public void answers_the_version_and_lists_the_supported_robots() {
		Assert.Equal("talsaroversionis1.037", ask("whatistalsaroversion?"));
		scene.mbot();
		makeblock();
		new GameObject("Other").AddComponent<msystem>().internalname = "Other";
		Assert.Equal("devicelistis:mBot;Raptor", ask("hello", "devicelistis:"));
	}

	[Fact]
	public void mbot_reads_its_sensors() {
		GameObject robot = scene.mbot();
		frames(1);
		Assert.Equal(400, read("mBot", "ff 55 04 00 01 01 03"));
		scene.wall();
		Assert.Equal(100, read("mBot", "ff 55 04 00 01 01 03"), 0);

		// The light sensor reads the lights that are on, at most 1, scaled to 1023.
		new GameObject("Light").AddComponent<Light>().intensity = 0.5f;
		frames(1);
		Assert.Equal(511.5f, read("mBot", "ff 55 04 00 01 03 03"));
		new GameObject("Light").AddComponent<Light>();
		frames(1);
		Assert.Equal(1023, read("mBot", "ff 55 04 00 01 03 03"));

		// Line followers: bit 0 clears when Line1 touches, bit 1 when Line2 does.
		Assert.Equal(3, read("mBot", "ff 55 04 00 01 11 02"));
		GameObject line = new GameObject("Line");
		line.AddComponent<BoxCollider>();
		line.transform.position = new Vector3(-0.01f, -0.06f, 0.08f);
		line.transform.localScale = new Vector3(0.005f, 0.02f, 0.1f);
		Assert.Equal(2, read("mBot", "ff 55 04 00 01 11 02"));
		line.transform.localScale = new Vector3(0.1f, 0.02f, 0.1f);
		Assert.Equal(0, read("mBot", "ff 55 04 00 01 11 02"));
	}

	[Fact]
	public void mbot_drives_its_servo_buzzer_motors_and_leds() {
		GameObject robot = scene.mbot();
		write("mBot", "ff 55 06 00 02 0b 01 01 b4");
		Assert.Equal(90, robot.GetComponentInChildren<subbasicrotation>().targetposition);

		write("mBot", "ff 55 07 00 02 22 b8 01 f4 01");
		sounds buzzer = robot.GetComponentInChildren<sounds>();
		Assert.Equal(440, buzzer.frequency);
		Assert.Equal(500, buzzer.duration);
		Assert.True(buzzer.GetComponent<AudioSource>().isPlaying);
		frames(26);
		Assert.False(buzzer.GetComponent<AudioSource>().isPlaying);
		// Up to 65,535 ms is a valid tone: 262 Hz for 60 s.
		write("mBot", "ff 55 07 00 02 22 06 01 60 ea");
		Assert.Equal(60, buzzer.GetComponent<AudioSource>().clip.length, 3);

		// Left 100 and right 50: the first wheel takes the right speed, the second the left one
		// negated.
		write("mBot", "ff 55 07 00 02 05 64 00 32 00");
		frames(1);
		Assert.Equal(50, child(robot, "Left wheel").GetComponent<HingeJoint>().motor.targetVelocity);
		Assert.Equal(-100, child(robot, "Right wheel").GetComponent<HingeJoint>().motor.targetVelocity);
		Assert.True(child(robot, "Right wheel").GetComponent<HingeJoint>().useMotor);

		// LED 1 is "right", 2 "left", 0 both.
		write("mBot", "ff 55 09 00 02 08 07 02 01 ff 00 00");
		Assert.Equal(1, child(robot, "right").GetComponent<MeshRenderer>().material.color.r);
		Assert.Equal(1, child(robot, "left").GetComponent<MeshRenderer>().material.color.g);
		write("mBot", "ff 55 09 00 02 08 07 02 00 00 00 ff");
		Assert.Equal(0, child(robot, "left").GetComponent<MeshRenderer>().material.color.g);
		Assert.Equal(1, child(robot, "right").GetComponent<MeshRenderer>().material.color.b);
	}

	[Fact]
	public void makeblock_reads_its_sensors() {
		GameObject robot = makeblock();
		scene.wall();
		new GameObject("Light").AddComponent<Light>();
		frames(1);
		// Euler angles are folded into -180..180; the Z axis is negated.
		robot.transform.localEulerAngles = new Vector3(-10, 200, 30);
		Assert.Equal(-10, read("Raptor", "ff 55 05 00 01 06 00 01"), 3);
		Assert.Equal(-30, read("Raptor", "ff 55 05 00 01 06 00 02"), 3);
		Assert.Equal(-160, read("Raptor", "ff 55 05 00 01 06 00 03"), 3);
		robot.transform.localEulerAngles = new Vector3(0, 0, 0);

		Assert.Equal(140, read("Raptor", "ff 55 04 00 01 07 00"));
		robot.GetComponentInChildren<sounds>().duration = 100;
		robot.GetComponentInChildren<sounds>().startplay();
		frames(1);
		Assert.Equal(440, read("Raptor", "ff 55 04 00 01 07 00"));

		Assert.Equal(20, read("Raptor", "ff 55 04 00 01 1b 00"));
		Assert.Equal(100, read("Raptor", "ff 55 04 00 01 01 03"), 0);
		Assert.Equal(1023, read("Raptor", "ff 55 04 00 01 03 03"));
		Assert.Equal(3, read("Raptor", "ff 55 04 00 01 11 02"));
	}

	[Fact]
	public void makeblock_drives_its_motors_buzzer_and_led_ring() {
		GameObject robot = makeblock();
		// The wheel whose name holds "Right" takes the right speed negated.
		write("Raptor", "ff 55 07 00 02 05 64 00 32 00");
		Assert.Equal(100, child(robot, "Left wheel").GetComponent<subbasicwheel>().gm);
		Assert.Equal(-50, child(robot, "Right wheel").GetComponent<subbasicwheel>().gm);

		// The buzzer skips one byte more than the Mbot's.
		write("Raptor", "ff 55 08 00 02 22 01 b8 01 f4 01");
		Assert.Equal(440, robot.GetComponentInChildren<sounds>().frequency);
		Assert.Equal(500, robot.GetComponentInChildren<sounds>().duration);

		write("Raptor", "ff 55 09 00 02 08 00 00 03 ff 00 00");
		subledrgb[] ring = robot.GetComponentsInChildren<subledrgb>();
		Assert.Equal(1, child(robot, "led3").GetComponent<MeshRenderer>().material.color.r);
		Assert.Equal(1, ring.Count(l => l.ledcolor.r == 255));
		write("Raptor", "ff 55 09 00 02 08 00 00 00 00 ff 00");
		Assert.All(ring, l => Assert.Equal(255, l.ledcolor.g));
	}

	[Fact]
	public void other_robots_answer_through_their_own_exchange_and_some_frames_get_no_answer() {
		msystem other = new GameObject("Other").AddComponent<msystem>();
		other.displayname = "Other";
		other.internalname = "Other";
		other._externalexchange = d => d[0] == 1 ? d.Reverse().ToArray() : null;
		Assert.Equal("Other: 03 02 01", ask("Other: 01 02 03"));
		Assert.Null(ask("Other: 02"));

		scene.mbot();
		Assert.Null(ask("Nobody: ff 55 04 00 01 01 03"));
		Assert.Null(ask("mBot: ff 55 04 00 01"));
		Assert.Null(ask("mBot: ff 55 04 00 03 01 03"));
		Assert.Null(ask("mBot: ff 55 05 00 02 22 b8"));
		// A frame that makes the decoder throw is printed; the connection stays.
		Assert.Null(ask("mBot: ff 55 09 00 02 08 07"));
		Assert.Equal("talsaroversionis1.037", ask("whatistalsaroversion?"));
	}
}

public class gatewayretrytests : world {
	[Fact]
	public void the_gateway_tries_again_5_s_after_a_failed_try() {
		DateTime start = DateTime.Now;
		gateway g = new GameObject("Gateway").AddComponent<gateway>();
		for (int i = 0; i < 50; i++) {
			Engine.Frame();
			Thread.Sleep(10);
		}
		Assert.False(g.connected);
		bridge peer = new bridge();
		peer.start();
		try {
			while (!g.connected && DateTime.Now - start < TimeSpan.FromSeconds(8)) {
				Engine.Frame();
				Thread.Sleep(10);
			}
			Assert.True(g.connected);
			Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(5));
		} finally {
			peer.stop();
		}
	}
}
