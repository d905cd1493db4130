// Stand-in for Unity's Joint, HingeJoint, ConfigurableJoint, JointSpring and JointDrive (UnityEngine): joint data only.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct JointSpring
	{
		public float spring;
		public float damper;
	}

	[Serializable]
	public struct JointDrive
	{
		public float positionSpring;
		public float positionDamper;
		public float maximumForce;
	}

	public class Joint : Component
	{
		[SerializeField]
		Rigidbody _connectedBody;

		/// <summary>
		/// Only stored: in Unity a null connectedBody anchors the joint to the world, but nothing
		/// in this stub acts on any body.
		/// </summary>
		public Rigidbody connectedBody { get { return _connectedBody; } set { _connectedBody = value; } }
	}

	public class HingeJoint : Joint
	{
		[SerializeField]
		JointSpring _spring;

		public JointSpring spring { get { return _spring; } set { _spring = value; } }
	}

	public class ConfigurableJoint : Joint
	{
		[SerializeField]
		JointDrive _angularXDrive = new JointDrive { maximumForce = float.MaxValue };
		[SerializeField]
		JointDrive _angularYZDrive = new JointDrive { maximumForce = float.MaxValue };

		public JointDrive angularXDrive { get { return _angularXDrive; } set { _angularXDrive = value; } }
		public JointDrive angularYZDrive { get { return _angularYZDrive; } set { _angularYZDrive = value; } }
	}
}
