// Stand-in for the RLD runtime level design library: its prefab library places a copy of a
// prefab in the scene, and its preview buttons hold their prefab.
using UnityEngine;

namespace RLD {
	public class RTPrefabLibDb : MonoBehaviour {
		public void OnPrefabPreviewButtonClicked(GameObject prefab) {
			Instantiate(prefab).SetActive(true);
		}
	}

	public class RTPrefabPreviewButton : MonoBehaviour {
		public GameObject Prefab;
	}
}
