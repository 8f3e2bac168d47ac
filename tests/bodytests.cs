/*
 * Tests for the robot body and the custom-scene part, run through their extern hooks. Each test
 * builds robots with scene.mbot and moves the engine forward with frames or until. It then calls
 * hooks such as _externspawned, _externplay, _externrefresh and _externcoldstart, and checks the
 * components, the loaded scenes and the printed output. Some state is shared between tests:
 * Console.In, uiprop.activeo, the loaded scenes and a fixed HTTP port. Each test sets or restores
 * that state itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The body (the robot's root, as the example builds it) and the custom-scene part.
/// </summary>
public class bodytests : world {
	/// <summary>
	/// xUnit creates a new class instance for each test, so every test gets its own robot.
	/// </summary>
	readonly GameObject robot = scene.mbot();
	msubsystem body => robot.GetComponent<msubsystem>();

	[Fact]
	public void a_body_spawns_at_the_root_is_coloured_and_plays() {
		// A second robot shows that colour is set per body: after one frame the first robot still
		// has the default yellow, while the other's blue channel is 255/255 = 1.
		GameObject other = scene.mbot();
		other.GetComponent<subbasicbody>().shapecolor = new Color32(0, 0, 255, 255);
		frames(1);
		Assert.Equal(new Color(250 / 255f, 198 / 255f, 0, 1), robot.GetComponent<MeshRenderer>().material.color);
		Assert.Equal(1, other.GetComponent<MeshRenderer>().material.color.b);
		robot.GetComponent<subbasicbody>().shapecolor = new Color32(255, 0, 0, 255);
		// The new shapecolor reaches the material through _externrefresh.
		body._externrefresh();
		Assert.Equal(new Color(1, 0, 0, 1), robot.GetComponent<MeshRenderer>().material.color);

		// Zero means the spawn succeeded; after it, the collider shares the mesh filter's mesh.
		Assert.Equal(0, body._externspawned(out string error));
		Assert.Same(robot.GetComponent<MeshFilter>().mesh, robot.GetComponent<MeshCollider>().sharedMesh);
		// Giving a body a parent makes its spawn fail with -1 and an error message.
		other.transform.SetParent(robot.transform);
		Assert.Equal(-1, other.GetComponent<msubsystem>()._externspawned(out error));
		Assert.Equal("A body must not have a parent object", error);

		// Under 0.0001 kg a body is kinematic; play starts it at rest.
		Rigidbody rb = robot.GetComponent<Rigidbody>();
		// A nonzero velocity lets the test see play reset the body to rest.
		rb.velocity = new Vector3(1, 2, 3);
		rb.mass = 0.00005f;
		body._externplay();
		Assert.True(rb.isKinematic);
		Assert.Equal(new Vector3(0, 0, 0), rb.velocity);
		// A mass of 1 is above the threshold, so play makes the body dynamic again.
		rb.mass = 1;
		body._externplay();
		Assert.False(rb.isKinematic);
	}

	[Fact]
	public void a_bodys_network_packet_recreates_its_pose_on_another_body() {
		GameObject copy = scene.mbot();
		frames(2);
		robot.transform.position = new Vector3(1, 2, 3);
		robot.transform.eulerAngles = new Vector3(10, 20, 30);
		substub from = robot.GetComponent<substub>(), to = copy.GetComponent<substub>();
		int len = 0;
		// Both the announced length and the built packet come to 28 bytes.
		from._externgetnetworkpacketlen(true, ref len);
		// The empty array is passed by ref and replaced, since the packet ends up 28 long.
		byte[] packet = new byte[0];
		from._externgetnetworkpacket(ref packet);
		Assert.Equal((28, 28), (len, packet.Length));

		int pos = 0;
		// One byte short: pos stays 0 and the copy does not move, so a truncated packet is not
		// applied in part.
		to._externreceivenetworkpacket(packet.Take(27).ToArray(), ref pos, 27);
		Assert.Equal((0, new Vector3(0, 0, 0)), (pos, copy.transform.position));
		to._externreceivenetworkpacket(packet, ref pos, 28);
		Assert.Equal(28, pos);
		Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);
		// Only the y angle is checked, to three decimals, because Euler angles read back from a
		// rotation can differ slightly.
		Assert.Equal(20, copy.transform.eulerAngles.y, 3);
	}

	/// <summary>
	/// Writes a header-only image file: fixed leading bytes, then an IHDR chunk whose width and
	/// height are BitConverter bytes in reversed order. The file is named by its size so each call
	/// writes its own file.
	/// </summary>
	static string png(int width, int height) {
		string path = Path.Combine(Path.GetTempPath(), "thumb" + width + "x" + height + ".png");
		byte[] size = BitConverter.GetBytes(width).Reverse().Concat(BitConverter.GetBytes(height).Reverse()).ToArray();
		File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13 }
			.Concat(Encoding.ASCII.GetBytes("IHDR")).Concat(size).Concat(new byte[] { 8, 6, 0, 0, 0, 0, 0, 0, 0 }).ToArray());
		return path;
	}
	/// <summary>
	/// Feeds one line to Console.In, runs loadvignette under printed to get its output, and
	/// restores the original reader in finally even if loading throws.
	/// </summary>
	static string load(string line) {
		TextReader input = Console.In;
		Console.SetIn(new StringReader(line + "\n"));
		try {
			return printed(subbasicbody.loadvignette);
		} finally {
			Console.SetIn(input);
		}
	}

	[Fact]
	public void a_thumbnail_is_loaded_beside_the_property_being_edited() {
		// The test places a RawImage on the parent of uiprop.activeo; the assertions read the
		// loaded texture from that image.
		GameObject panel = new GameObject("Panel");
		RawImage image = panel.AddComponent<RawImage>();
		uiprop.activeo = new GameObject("Entry");
		uiprop.activeo.transform.SetParent(panel.transform);
		try {
			Assert.DoesNotContain("Unable", load(png(100, 100)));
			Assert.Equal((100, 100), (subbasicbody.vignette.width, image.texture.width));
			// A 50x40 file is reported as unloadable, yet its texture still reaches the image, as
			// the height check shows.
			Assert.Contains("Unable to load the thumbnail", load(png(50, 40)));
			Assert.Equal(40, image.texture.height);
			Assert.Contains("Unable to load the thumbnail : System.IO", load("/nowhere/thumb.png"));
		} finally {
			// uiprop.activeo is static, so it is cleared to keep later tests from seeing this
			// Entry.
			uiprop.activeo = null;
		}
	}

	/// <summary>
	/// The bundle lists two scene paths; the tests expect only the first to be loaded.
	/// </summary>
	const string first = "Assets/Custom/Arena.unity", second = "Assets/Custom/Other.unity";
	static string bundle() {
		string path = Path.GetTempFileName();
		File.WriteAllText(path, first + "\n" + second + "\n");
		return path;
	}
	/// <summary>
	/// Adds the MeshRenderer and TextMesh that the part hides and empties once its scene is loaded.
	/// </summary>
	subcustom custom(string address) {
		subcustom c = scene.part<subcustom>(robot, "Custom");
		c.gameObject.AddComponent<MeshRenderer>();
		c.TM = c.gameObject.AddComponent<TextMesh>();
		c.address = address;
		return c;
	}
	/// <summary>
	/// Polls at most 5000 times with a 2 ms sleep each, then returns silently, leaving the next
	/// assertions to fail.
	/// </summary>
	static void until(Func<bool> done) {
		for (int i = 0; i < 5000 && !done(); i++) {
			Engine.Frame();
			Thread.Sleep(2);
		}
	}

	[Fact]
	public void a_custom_part_loads_its_scene_from_a_file_and_hands_it_the_light_and_camera() {
		// The light named "Directional Light" is deactivated while the scene is loaded and
		// reactivated when the part is destroyed.
		GameObject light = new GameObject("Directional Light");
		light.AddComponent<Light>();
		new GameObject("Replace Directional Light").AddComponent<Light>();
		Camera main = new GameObject("Main Camera").AddComponent<Camera>();
		// The main camera keeps its position, while this camera and its listener are switched off.
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		cam.gameObject.AddComponent<AudioListener>();
		cam.transform.position = new Vector3(0, 5, -10);
		subcustom c = custom("file://" + bundle());
		frames(2);

		Assert.Equal(0, ms(c)._externspawned(out string error));
		until(() => c.abloaded);
		frames(1);
		Assert.True(SceneManager.GetSceneByPath(first).isLoaded);
		Assert.False(SceneManager.GetSceneByPath(second).isLoaded);
		Assert.False(c.GetComponent<MeshRenderer>().enabled);
		Assert.Equal("", c.TM.text);
		Assert.False(light.activeSelf);
		Assert.Equal(new Vector3(0, 5, -10), main.transform.position);
		Assert.False(cam.enabled || cam.GetComponent<AudioListener>().enabled || cam.gameObject.activeSelf);

		// The body's reset reloads the scene, the only one loaded; a refresh does not download again.
		robot.GetComponent<substub>().sexternreset();
		Assert.True(SceneManager.GetSceneByPath(first).isLoaded);
		Assert.False(SceneManager.GetSceneByPath(second).isLoaded);
		// After a manual unload, a reset loads the scene once more.
		SceneManager.UnloadScene(first);
		robot.GetComponent<substub>().sexternreset();
		Assert.True(SceneManager.GetSceneByPath(first).isLoaded);
		AssetBundle loaded = c.LoadedAssetBundle;
		ms(c)._externrefresh();
		frames(2);
		Assert.Same(loaded, c.LoadedAssetBundle);

		UnityEngine.Object.Destroy(c.gameObject);
		Assert.True(light.activeSelf);
		Assert.False(SceneManager.GetSceneByPath(first).isLoaded);
		// Unity's bool conversion is false for a destroyed bundle.
		Assert.False(loaded);
		Assert.False(c.abloaded);
	}

	[Fact]
	public void a_custom_part_downloads_over_http_and_a_failed_download_loads_nothing() {
		// Unloads a scene an earlier test may have left, so the isLoaded checks reflect this test
		// only.
		SceneManager.UnloadSceneAsync(first);
		using HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:18081/");
		server.Start();
		int served = 0;
		// The server never stops looping. Each request waits 300 ms, so a refresh can arrive
		// mid-download; served counts the completed responses.
		Task.Run(async () => {
			while (true) {
				HttpListenerContext ctx = await server.GetContextAsync();
				await Task.Delay(300);
				byte[] data = File.ReadAllBytes(bundle());
				ctx.Response.ContentLength64 = data.Length;
				ctx.Response.OutputStream.Write(data);
				ctx.Response.Close();
				served++;
			}
		});
		GameObject light = new GameObject("Directional Light");
		light.AddComponent<Light>();
		subcustom web = custom("http://127.0.0.1:18081/arena.bundle"), broken = custom("file:///nowhere/arena.bundle");
		// A part with no parent must fail to spawn.
		GameObject loose = new GameObject("Loose");
		subcustom alone = loose.AddComponent<subcustom>();
		alone.mbs = loose.AddComponent<msubsystem>();
		frames(1);

		Assert.Equal(-1, alone.mbs._externspawned(out string error));
		Assert.Equal("This object must have a parent object", error);
		AssetBundle loaded = null;
		string log = printed(() => {
			ms(web)._externcoldstart();
			ms(broken)._externcoldstart();
			// A refresh during the download starts a second one; the part keeps the first bundle.
			Thread.Sleep(150);
			ms(web)._externrefresh();
			until(() => web.abloaded);
			loaded = web.LoadedAssetBundle;
			// Waits until both requests have been served and the label has been cleared.
			until(() => served == 2 && web.TM.text == "");
			frames(2);
		});
		Assert.True(SceneManager.GetSceneByPath(first).isLoaded);
		Assert.True(light.activeSelf);
		Assert.Contains("nowhere", log);
		Assert.False(broken.abloaded);
		Assert.Null(broken.LoadedAssetBundle);
		Assert.True(broken.GetComponent<MeshRenderer>().enabled);
		Assert.Same(loaded, web.LoadedAssetBundle);
		UnityEngine.Object.Destroy(web.gameObject);
		Assert.False(loaded);
	}

	static msubsystem ms(Component c) => c.GetComponent<msubsystem>();
}
