// Stand-in for the Unity engine's frame loop, which has no Unity counterpart: a host program
// calls Engine.Frame() for each frame. Scripts are called by method name, private ones too.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class Engine {
		/// <summary>
		/// Async code started from a script continues here, on the frame loop, as in Unity.
		/// </summary>
		class FrameContext : SynchronizationContext {
			internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
			public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
			public override SynchronizationContext CreateCopy() => this;
		}
		class Routine {
			internal MonoBehaviour owner;
			internal IEnumerator body;
		}

		static readonly FrameContext context = new FrameContext();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// One frame: Start for new scripts, then FixedUpdate, Update, the coroutines and what async
		/// code has queued. Time advances 0.02 s.
		/// </summary>
		public static void Frame() {
			SynchronizationContext previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try {
				Time.time += 0.02f;
				List<MonoBehaviour> scripts = new List<MonoBehaviour>();
				foreach (GameObject go in GameObject.scene.ToArray())
					foreach (Component c in go.components)
						if (c is MonoBehaviour m)
							scripts.Add(m);
				foreach (MonoBehaviour m in scripts)
					if (!m.started && live(m)) {
						m.started = true;
						call(m, "Start");
					}
				foreach (string method in new[] { "FixedUpdate", "Update" })
					foreach (MonoBehaviour m in scripts)
						if (m.started && live(m))
							call(m, method);
				foreach (Routine r in routines.ToArray())
					if (!live(r.owner))
						routines.Remove(r);
					else if (!(r.body.Current is AsyncOperation op) || op.isDone)
						step(r);
				for (int n = context.queue.Count; n > 0 && context.queue.TryDequeue(out var item); n--)
					run(() => item.Item1(item.Item2));
			} finally {
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		static bool live(MonoBehaviour m) => m && m.enabled && m.gameObject.activeInHierarchy;

		internal static void call(Component c, string name) {
			Type type = c.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo method)) {
				for (Type t = type; method == null && t != null; t = t.BaseType)
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(type, name)] = method;
			}
			if (method != null)
				run(() => method.Invoke(c, null));
		}

		internal static void startcoroutine(MonoBehaviour owner, IEnumerator body) {
			Routine r = new Routine { owner = owner, body = body };
			routines.Add(r);
			step(r);
		}
		static void step(Routine r) {
			bool more = false;
			run(() => more = r.body.MoveNext());
			if (!more)
				routines.Remove(r);
		}

		// An exception in a script is printed and the frame goes on, as in Unity.
		static void run(Action a) {
			try {
				a();
			} catch (Exception e) {
				Debug.LogError((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
			}
		}
	}
}
