// Stand-in for the slider joint asset (Assets.SliderJoint.Scripts): the joint's settings only;
// the physics is the engine's.
using UnityEngine;

namespace Assets.SliderJoint.Scripts {
	public struct JointSpring {
		public float Spring, Damper, TargetPosition;
	}

	public class SliderJoint : MonoBehaviour {
		public bool UseSpring;
		public JointSpring Spring;
		public Vector3 Axis = new Vector3(1, 0, 0);
		public float MassScale = 1, ConnectedMassScale = 1;
		public Rigidbody ConnectedBody;
	}
}
