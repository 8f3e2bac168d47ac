// Stand-in for the Unity engine's services (UnityEngine): time, console, input, screen, the
// operating system, and the physics queries the sensors make against the colliders' boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		/// <summary>
		/// A settable field that this stub never advances, unlike Unity's read-only Time.time,
		/// which the engine moves on.
		/// </summary>
		public static float time;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>
		/// An unset axis reads 0 here; Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
		/// <summary>
		/// The stand-in mouse: sets what GetAxis reads until it is set again.
		/// </summary>
		public static void SetAxis(string name, float value) => axes[name] = value;
	}

	public static class Screen {
		public static int width { get; private set; } = 800;
		public static int height { get; private set; } = 600;
		public static void SetResolution(int w, int h, bool fullscreen) {
			width = w;
			height = h;
		}
	}

	public static class Application {
		public static void OpenURL(string url) => Console.WriteLine("open " + url);
	}

	public struct RaycastHit {
		public float distance;
		public Collider collider;
	}

	public static class Physics {
		public static bool autoSimulation = true;

		/// <summary>
		/// Colliders are tested as their axis-aligned bounds boxes, unlike Unity, which uses each
		/// collider's true shape.
		/// </summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) {
			List<RaycastHit> hits = new List<RaycastHit>();
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				Bounds b = c.bounds;
				float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
				float near = 0, far = maxDistance;
				for (int i = 0; i < 3 && near <= far; i++) {
					if (d[i] == 0) {
						if (o[i] < lo[i] || o[i] > hi[i])
							far = -1;
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				// A ray that starts inside a box does not hit it, as in Unity.
				bool inside = o[0] > lo[0] && o[0] < hi[0] && o[1] > lo[1] && o[1] < hi[1] && o[2] > lo[2] && o[2] < hi[2];
				if (near <= far && !inside)
					hits.Add(new RaycastHit { distance = near, collider = c });
			}
			return hits.ToArray();
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) {
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (Math.Abs(c.bounds.center.x - center.x) <= c.bounds.extents.x + halfExtents.x
					&& Math.Abs(c.bounds.center.y - center.y) <= c.bounds.extents.y + halfExtents.y
					&& Math.Abs(c.bounds.center.z - center.z) <= c.bounds.extents.z + halfExtents.z)
					found.Add(c);
			}
			return found.ToArray();
		}
	}
}
