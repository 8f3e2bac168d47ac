using UnityEngine;

/// <summary>
/// The property panel.
/// </summary>
public class uiprop : MonoBehaviour {
	/// <summary>
	/// The panel entry whose property is being edited.
	/// </summary>
	public static GameObject activeo;
}
