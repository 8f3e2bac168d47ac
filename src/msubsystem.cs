using UnityEngine;

/// <summary>
/// The program's handle on a part: the part's script registers its handlers here, and the
/// program calls them to spawn, reset, edit, play and stop it.
/// </summary>
public class msubsystem : MonoBehaviour {
	public delegate int externspawned(out string error);
	public delegate void externcoldstart();
	public delegate props.prop[] externgetprops();
	public delegate void externplay();
	public delegate void externstop();

	public externspawned _externspawned;
	public externcoldstart _externcoldstart;
	public externgetprops _externgetprops;
	public externplay _externplay;
	public externstop _externstop;
	public externstop _externrefresh;
	public externstop _externinitialize;

	public string internalname = "";
	public bool visibility = true;
	/// <summary>
	/// The part's entry in the I/O panel.
	/// </summary>
	public GameObject ios;
}
