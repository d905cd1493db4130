using UnityEngine;

/// <summary>
/// The arena camera pose. Its transform looks at orbitPosition from orbitDistance; a drag that
/// starts inside activeInputRectangle turns it around that point, and a pinch or the scroll wheel
/// zooms. The pitch and yaw it is placed at in the scene are the rest pose Recenter returns to.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
	public float orbitDistance = 10f;
	public float orbitDistanceDefault = 10f;
	public Vector3 orbitPosition;
	public Rect activeInputRectangle;

	private float _pitchDefault;
	private float _yawDefault;
	private float _pitch;
	private float _yaw;
	private bool _dragging;
	private Vector3 _dragPosition;
	private float _pinchDistance;
	private bool _changed = true;
	private Vector3 _restPosition;

	void Awake()
	{
		Vector3 angles = transform.eulerAngles;
		_pitchDefault = _pitch = Mathf.DeltaAngle(0f, angles.x);
		_yawDefault = _yaw = angles.y;
	}

	/// <summary>
	/// Back to the rest pitch, yaw and distance around the current orbitPosition, at once.
	/// </summary>
	public void Recenter()
	{
		orbitDistance = orbitDistanceDefault;
		_pitch = _pitchDefault;
		_yaw = _yawDefault;
		_dragging = false;
		Place();

		_restPosition = transform.position;
		_changed = false;
		GameController.Instance.OnCameraReset();
	}

	void Update()
	{
		Vector3 position = UserInput.Position(0);
		if (UserInput.Down(0))
		{
			_dragging = activeInputRectangle.Contains(position);
			_dragPosition = position;
		}
		else if (!UserInput.Stay(0) || UserInput.Touches() > 1)
		{
			_dragging = false;
		}

		if (_dragging)
		{
			// A drag across the whole width turns half a circle; one across the whole height tips
			// a quarter, between level with the ground and straight down.
			Vector3 delta = position - _dragPosition;
			_dragPosition = position;
			_yaw += delta.x / Screen.width * 180f;
			_pitch = Mathf.Clamp(_pitch - delta.y / Screen.height * 90f, 0f, 89f);
		}

		float zoom = 1f - Input.GetAxis("Mouse ScrollWheel");
		if (UserInput.Touches() > 1)
		{
			float pinch = Vector3.Distance(UserInput.Position(0), UserInput.Position(1));
			if (_pinchDistance > 0f && pinch > 0f)
			{
				zoom *= _pinchDistance / pinch;
			}
			_pinchDistance = pinch;
		}
		else
		{
			_pinchDistance = 0f;
		}
		orbitDistance = Mathf.Clamp(orbitDistance * zoom, orbitDistanceDefault * 0.5f, orbitDistanceDefault * 2f);

		Place();

		// The first move away from the rest pose, by input or a new orbitPosition, is announced once.
		if (!_changed && transform.position != _restPosition)
		{
			_changed = true;
			GameController.Instance.OnCameraChange();
		}
	}

	private void Place()
	{
		transform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
		transform.position = orbitPosition - transform.forward * orbitDistance;
	}
}
