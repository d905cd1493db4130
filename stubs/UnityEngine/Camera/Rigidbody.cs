// Stand-in for Unity's Rigidbody and ForceMode (UnityEngine): body data; forces change velocities, nothing is integrated.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public class Rigidbody : Component
	{
		[SerializeField]
		float _mass = 1f;
		[SerializeField]
		bool _isKinematic;
		[SerializeField]
		float _maxAngularVelocity = 7f;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get { return _mass; } set { _mass = value; } }
		public bool isKinematic { get { return _isKinematic; } set { _isKinematic = value; } }
		public float maxAngularVelocity { get { return _maxAngularVelocity; } set { _maxAngularVelocity = value; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void MovePosition(Vector3 position)
		{
			// Moves at once; Unity moves the body during the next physics step.
			transform.position = position;
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		// The velocity change one fixed step of this push gives; torque uses the mass as its inertia.
		Vector3 Change(Vector3 push, ForceMode mode)
		{
			if (_isKinematic)
				return Vector3.zero;
			switch (mode)
			{
				case ForceMode.Force: return push / _mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return push * Time.fixedDeltaTime;
				case ForceMode.Impulse: return push / _mass;
				default: return push;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// Velocity changes at once; Unity applies added forces during the next physics step.
			velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			var w = angularVelocity + Change(torque, mode);
			angularVelocity = w.magnitude > _maxAngularVelocity ? w.normalized * _maxAngularVelocity : w;
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			AddTorque(transform.TransformDirection(torque), mode);
		}
	}
}
