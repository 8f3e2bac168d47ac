// Stand-in for the Unity engine's built-in components and assets (UnityEngine): bodies, joints,
// colliders, renderers, lights, cameras, sound, text, textures and asset bundles. They hold their
// values; the physics, rendering and audio are the engine's and are not simulated here.
using System;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class Rigidbody : Component {
		public float mass = 1;
		public bool isKinematic;
		public Vector3 velocity, angularVelocity;
	}

	public struct JointSpring {
		public float spring, damper, targetPosition;
	}
	public struct JointMotor {
		public float targetVelocity;
	}
	public class Joint : Component {
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = new Vector3(1, 0, 0);
		public float massScale = 1, connectedMassScale = 1;
	}
	public class HingeJoint : Joint {
		public bool useSpring, useMotor;
		public JointSpring spring;
		public JointMotor motor;
	}
	public class FixedJoint : Joint {
	}

	/// <summary>
	/// Every collider is taken as a box at its object, the size of the object's scale.
	/// </summary>
	public class Collider : Component {
		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}
	public class BoxCollider : Collider {
	}
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
	}
	public class Mesh : Object {
	}
	public class MeshFilter : Component {
		Mesh m;
		public Mesh mesh {
			get => m ??= new Mesh();
			set => m = value;
		}
	}

	public class Material : Object {
		public Color color = new Color(1, 1, 1);
	}
	public class Renderer : Component {
		public bool enabled = true;
		Material m;
		public Material material {
			get => m ??= new Material();
			set => m = value;
		}
	}
	public class MeshRenderer : Renderer {
	}

	public class Light : Behaviour {
		public float intensity = 1;
	}
	public class Camera : Behaviour {
	}
	public class AudioListener : Behaviour {
	}

	public class AudioClip : Object {
		float[] data;
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, data = new float[lengthSamples * channels], length = (float)lengthSamples / frequency };
		public bool SetData(float[] samples, int offsetSamples) {
			Array.Copy(samples, 0, data, offsetSamples, Math.Min(samples.Length, data.Length - offsetSamples));
			return true;
		}
	}
	/// <summary>
	/// Plays nothing aloud: a clip counts as playing until its length has passed in Time.time.
	/// </summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		float started = -1;
		public void Play() {
			started = Time.time;
		}
		public bool isPlaying => clip && started >= 0 && Time.time - started < clip.length;
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class Texture : Object {
		public int width, height;
	}
	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}
		/// <summary>
		/// Takes the size of a PNG from its header; anything else is refused.
		/// </summary>
		public bool LoadImage(byte[] data) {
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data.Length < 24 || !data.Take(8).SequenceEqual(signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
				return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	/// <summary>
	/// A stand-in bundle is UTF-8 text, one scene path a line.
	/// </summary>
	public class AssetBundle : Object {
		string[] scenes;
		public static AssetBundle LoadFromMemory(byte[] binary) => new AssetBundle {
			scenes = Encoding.UTF8.GetString(binary).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray()
		};
		public string[] GetAllScenePaths() => (string[])scenes.Clone();
		public void Unload(bool unloadAllLoadedObjects) {
			destroyed = true;
		}
	}

	public class AsyncOperation {
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}
