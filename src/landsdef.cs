using System;
using UnityEngine;

/// <summary>
/// Tells the save system which components make up a part; the part's script fills it in.
/// </summary>
public class landsdef : MonoBehaviour {
	public Type[] componentstobesaved;
}
