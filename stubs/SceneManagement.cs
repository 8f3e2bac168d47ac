// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): it keeps which scenes are
// loaded; loading a scene creates nothing.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	public struct Scene {
		public bool isLoaded;
	}

	public static class SceneManager {
		static readonly HashSet<string> loaded = new HashSet<string>();
		public static void LoadScene(string path, LoadSceneMode mode) {
			if (mode == LoadSceneMode.Single)
				loaded.Clear();
			loaded.Add(path);
		}
		/// <summary>
		/// As in Unity, a scene that is not loaded can't be unloaded.
		/// </summary>
		public static bool UnloadScene(string path) {
			if (!loaded.Remove(path))
				throw new System.ArgumentException("The scene " + path + " is not loaded");
			return true;
		}
		public static AsyncOperation UnloadSceneAsync(string path) {
			loaded.Remove(path);
			return new AsyncOperation { isDone = true, progress = 1 };
		}
		public static Scene GetSceneByPath(string path) => new Scene { isLoaded = loaded.Contains(path) };
	}
}
