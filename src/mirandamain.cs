using System;
using UnityEngine;

/// <summary>
/// The simulator's main script. Parts ask it through pleasestopsim and pleaserunsim to stop and
/// restart the simulation, which its Update carries out; it also holds the helpers they share.
/// </summary>
public class mirandamain : MonoBehaviour {
	/// <summary>
	/// Set by the scene loader while a saved scene is being loaded.
	/// </summary>
	public static bool justloaded = false;
	public static bool pleasestopsim;
	public static bool pleaserunsim;

	void Start() {
		Physics.autoSimulation = false;
	}

	/// <summary>
	/// A stop request is carried out before a run request, so both together restart the
	/// simulation.
	/// </summary>
	void Update() {
		if (pleasestopsim) {
			Physics.autoSimulation = false;
			foreach (msubsystem m in FindObjectsOfType<msubsystem>()) {
				if (m._externstop != null)
					m._externstop();
			}
			pleasestopsim = false;
		}
		if (pleaserunsim) {
			foreach (msubsystem m in FindObjectsOfType<msubsystem>()) {
				if (m._externplay != null)
					m._externplay();
			}
			Physics.autoSimulation = true;
			pleaserunsim = false;
		}
	}

	public static void applymatcol(Material m, Color32 col) {
		m.color = col;
	}

	/// <summary>
	/// Appends x, y and z to b as 4-byte floats.
	/// </summary>
	public static void push(ref byte[] b, Vector3 v) {
		push(ref b, new float[] { v.x, v.y, v.z });
	}
	/// <summary>
	/// Appends x, y, z and w to b as 4-byte floats.
	/// </summary>
	public static void push(ref byte[] b, Quaternion q) {
		push(ref b, new float[] { q.x, q.y, q.z, q.w });
	}
	static void push(ref byte[] b, float[] f) {
		int pos = b.Length;
		Array.Resize(ref b, pos + f.Length * 4);
		for (int i = 0; i < f.Length; i++) {
			Array.Copy(BitConverter.GetBytes(f[i]), 0, b, pos + i * 4, 4);
		}
	}

	/// <summary>
	/// Reads back what push wrote, from pos, and moves pos past it.
	/// </summary>
	public static void pop(ref byte[] b, ref int pos, ref Vector3 v) {
		v = new Vector3(pop(b, ref pos), pop(b, ref pos), pop(b, ref pos));
	}
	public static void pop(ref byte[] b, ref int pos, ref Quaternion q) {
		q = new Quaternion(pop(b, ref pos), pop(b, ref pos), pop(b, ref pos), pop(b, ref pos));
	}
	static float pop(byte[] b, ref int pos) {
		float f = BitConverter.ToSingle(b, pos);
		pos += 4;
		return f;
	}

	/// <summary>
	/// A device or category name in the current language, unchanged when the table lacks it.
	/// </summary>
	public static string tolanguagespecific2(string name) {
		return language.gettranslation(name);
	}
}
