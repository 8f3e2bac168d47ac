using UnityEngine;

/// <summary>
/// Distance sensor (ultrasonic): measures straight ahead of the part, up to range metres.
/// </summary>
public class subsensordistance : MonoBehaviour {
	public float range = 4;

	/// <summary>
	/// d is the distance to the nearest collider ahead, not of this robot, divided by range; with
	/// none in range d is 1 and the result false.
	/// </summary>
	public bool getshortest(out float d) {
		d = 1;
		bool found = false;
		foreach (RaycastHit hit in Physics.RaycastAll(transform.position, transform.forward, range)) {
			if (hit.collider.transform.root != transform.root && hit.distance / range < d) {
				d = hit.distance / range;
				found = true;
			}
		}
		return found;
	}
}
