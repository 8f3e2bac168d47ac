using UnityEngine;

/// <summary>
/// Microphone: loudness is 1 while a sound of the scene plays, else 0.
/// </summary>
public class subsensorsoundloudness : MonoBehaviour {
	public double loudness;

	void Update() {
		loudness = 0;
		foreach (sounds s in FindObjectsOfType<sounds>()) {
			AudioSource a = s.GetComponent<AudioSource>();
			if (a && a.isPlaying)
				loudness = 1;
		}
	}
}
