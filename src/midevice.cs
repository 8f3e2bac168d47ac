using UnityEngine;

/// <summary>
/// Names a device (a robot or an object of the scene) and its library category.
/// </summary>
public class midevice : MonoBehaviour {
	public string devicename = "";
	public string catname = "";
}
