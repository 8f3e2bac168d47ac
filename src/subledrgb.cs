using UnityEngine;

/// <summary>
/// RGB LED: refresh shows ledcolor on the part's renderer.
/// </summary>
public class subledrgb : MonoBehaviour {
	public Color32 ledcolor;
	public bool externaldriving;

	public void refresh() {
		Renderer r = GetComponent<Renderer>();
		if (r && r.material)
			mirandamain.applymatcol(r.material, ledcolor);
	}
}
