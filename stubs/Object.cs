// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// scripts and transforms, enough for the project's scripts to run on the frame loop of Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		// As in Unity, an object tests false once destroyed.
		public static implicit operator bool(Object o) => o is not null && !o.destroyed;

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.scene.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t)
							found.Add(t);
			return found.ToArray();
		}

		/// <summary>
		/// The object is destroyed at once, so it already tests false on the next line; Unity
		/// delays destruction until after the current Update loop.
		/// </summary>
		public static void Destroy(Object o) {
			if (o)
				o.destroy();
		}
		internal virtual void destroy() {
			destroyed = true;
		}

		/// <summary>
		/// Copies a hierarchy. References inside the copy to objects of the copied hierarchy point
		/// at the copies; scripts keep only what Unity would save (public fields of plain values,
		/// strings and object references) and build the rest from their initialisers.
		/// </summary>
		public static GameObject Instantiate(GameObject original) {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = original.copy(null, copies);
			copy.name = original.name + "(Clone)";
			foreach (Object o in copies.Values)
				if (o is Component c && !(c is Transform))
					for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (f.GetValue(c) is Object r && copies.TryGetValue(r, out Object mapped))
								f.SetValue(c, mapped);
			return copy;
		}
	}

	public sealed class GameObject : Object {
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		public Transform transform { get; }

		public GameObject(string name = "New Game Object") {
			this.name = name;
			transform = attach(new Transform());
			scene.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag changes here, whereas Unity runs the scripts' OnEnable or OnDisable during
		/// SetActive.
		/// </summary>
		public void SetActive(bool value) {
			active = value;
		}

		public T AddComponent<T>() where T : Component, new() => attach(new T());
		T attach<T>(T c) where T : Component {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default;
		}
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>();
			collect(found);
			return found.ToArray();
		}
		void collect<T>(List<T> found) {
			if (!activeInHierarchy)
				return;
			foreach (Component c in components)
				if (c is T t)
					found.Add(t);
			foreach (Transform child in transform.children)
				child.gameObject.collect(found);
		}

		internal override void destroy() {
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.destroy();
			foreach (Component c in components.ToArray())
				c.destroy();
			destroyed = true;
			transform.SetParent(null);
			scene.Remove(this);
		}

		internal GameObject copy(Transform parent, Dictionary<Object, Object> copies) {
			GameObject go = new GameObject(name);
			go.active = active;
			copies[this] = go;
			copies[transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = transform.localPosition;
			go.transform.localRotation = transform.localRotation;
			go.transform.localScale = transform.localScale;
			foreach (Component c in components) {
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				bool script = c is MonoBehaviour;
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object v = f.GetValue(c);
						// Unity also saves public arrays and lists of such values, and private
						// fields marked SerializeField; here a script's copy rebuilds these from
						// its initialisers.
						bool saved = v == null || v is string || v is Object || f.FieldType.IsValueType;
						if (!script || (f.IsPublic && saved))
							f.SetValue(n, v);
					}
				go.attach(n);
				copies[c] = n;
			}
			foreach (Transform child in transform.children)
				child.gameObject.copy(go.transform, copies);
			return go;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		/// <summary>
		/// A Transform is removed here like any other component, whereas Unity refuses to destroy a
		/// Transform and logs an error.
		/// </summary>
		internal override void destroy() {
			if (destroyed)
				return;
			if (this is MonoBehaviour)
				Engine.call(this, "OnDestroy");
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field, so setting it runs nothing; in Unity enabled is a property that calls
		/// OnEnable or OnDisable.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public void StartCoroutine(IEnumerator routine) {
			Engine.startcoroutine(this, routine);
		}
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Transform parent {
			get => parentTransform;
			set => SetParent(value);
		}
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p, bool worldPositionStays = true) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				localScale = p == null ? scale : divide(scale, p.lossyScale);
			}
		}

		internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
		static Vector3 divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
			set => localPosition = parent == null ? value : divide(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale);
		}
		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 localEulerAngles {
			get => localRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
		}
		public Vector3 eulerAngles {
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value.x, value.y, value.z);
		}
		public Vector3 forward => rotation * Vector3.forward;
	}
}
