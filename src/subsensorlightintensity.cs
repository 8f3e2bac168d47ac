using System;
using UnityEngine;

/// <summary>
/// Light sensor: intensity is the summed intensity of the lights that are on, at most 1.
/// </summary>
public class subsensorlightintensity : MonoBehaviour {
	public double intensity;

	void Update() {
		double sum = 0;
		foreach (Light l in FindObjectsOfType<Light>()) {
			if (l.enabled)
				sum += l.intensity;
		}
		intensity = Math.Min(sum, 1);
	}
}
