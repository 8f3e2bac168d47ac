using UnityEngine;

/// <summary>
/// Motorised wheel: while driven from outside, its hinge's motor runs at gm.
/// </summary>
public class subbasicwheel : MonoBehaviour {
	public int gm;
	public bool externaldriving;

	void FixedUpdate() {
		if (!externaldriving)
			return;
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj) {
			JointMotor m = hj.motor;
			m.targetVelocity = gm;
			hj.motor = m;
			hj.useMotor = true;
		}
	}
}
