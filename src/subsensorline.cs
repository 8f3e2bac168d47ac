using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Line follower sensor: incontact holds the colliders, not of this robot, that its own collider
/// touches.
/// </summary>
public class subsensorline : MonoBehaviour {
	public List<Collider> incontact = new List<Collider>();

	void FixedUpdate() {
		incontact.Clear();
		Collider own = GetComponent<Collider>();
		if (!own)
			return;
		foreach (Collider c in Physics.OverlapBox(own.bounds.center, own.bounds.extents)) {
			if (c.transform.root != transform.root)
				incontact.Add(c);
		}
	}
}
