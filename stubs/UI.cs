// Stand-in for Unity's UI kit (UnityEngine.UI) and its events (UnityEngine.Events): the widgets
// hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public class UnityEvent<T> {
		readonly List<Action<T>> listeners = new List<Action<T>>();
		public void AddListener(Action<T> call) => listeners.Add(call);
		public void Invoke(T arg) {
			foreach (Action<T> call in listeners.ToArray())
				call(arg);
		}
	}
}

namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text = "";
	}
	public class Slider : MonoBehaviour {
		public float value;
	}
	public class InputField : MonoBehaviour {
		public string text = "";
	}
	public class RawImage : MonoBehaviour {
		public Texture texture;
	}
	public class Dropdown : MonoBehaviour {
		public class OptionData {
			public string text;
			public OptionData(string text) {
				this.text = text;
			}
		}
		public List<OptionData> options = new List<OptionData>();
		public Events.UnityEvent<int> onValueChanged = new Events.UnityEvent<int>();
		int current;
		/// <summary>
		/// Setting a new value fires onValueChanged.
		/// </summary>
		public int value {
			get => current;
			set {
				if (value == current)
					return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
