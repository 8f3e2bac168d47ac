using UnityEngine;

/// <summary>
/// Names a part of a device.
/// </summary>
public class misubdevice : MonoBehaviour {
	public string subdevicename = "";
}
