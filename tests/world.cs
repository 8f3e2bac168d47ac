using System;
using System.IO;
using UnityEngine;
using Xunit;

// The tests share one scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene; Dispose destroys what it built and puts the program's
/// settings back.
/// </summary>
public class world : IDisposable {
	public static void frames(int n) {
		for (int i = 0; i < n; i++)
			Engine.Frame();
	}

	/// <summary>
	/// What a runs prints, on standard output and standard error.
	/// </summary>
	public static string printed(Action a) {
		TextWriter output = Console.Out, error = Console.Error;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		Console.SetError(w);
		try {
			a();
		} finally {
			Console.SetOut(output);
			Console.SetError(error);
		}
		return w.ToString();
	}

	public virtual void Dispose() {
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t && t.parent == null)
				UnityEngine.Object.Destroy(t.gameObject);
		Physics.autoSimulation = true;
		mirandamain.justloaded = mirandamain.pleasestopsim = mirandamain.pleaserunsim = false;
		language.newlang = "en";
	}
}
