using System;
using UnityEngine;

/// <summary>
/// Buzzer: plays a tone of frequency (Hz) for duration (ms) on the part's AudioSource.
/// </summary>
public class sounds : MonoBehaviour {
	public int frequency;
	public int duration;

	public void startplay() {
		const int rate = 44100;
		float[] data = new float[(long)rate * duration / 1000];
		for (int i = 0; i < data.Length; i++) {
			data[i] = (float)Math.Sin(2 * Math.PI * frequency * i / rate);
		}
		AudioClip clip = AudioClip.Create("tone", data.Length, 1, rate, false);
		clip.SetData(data, 0);
		AudioSource source = GetComponent<AudioSource>();
		source.clip = clip;
		source.Play();
	}
}
