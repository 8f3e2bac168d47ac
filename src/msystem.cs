using UnityEngine;

/// <summary>
/// A robot, on its root object. A robot with its own command protocol sets _externalexchange,
/// which answers a command with its reply, or null for none.
/// </summary>
public class msystem : MonoBehaviour {
	public delegate byte[] externalexchange(byte[] datain);
	public string displayname = "";
	public string internalname = "";
	public externalexchange _externalexchange;
}
