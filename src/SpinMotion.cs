using UnityEngine;

/// <summary>
/// Spin gameObject.
/// </summary>
[AddComponentMenu("DorreFen Toolkit/GameObject/Motion/Spin")]
public class SpinMotion : MonoBehaviour
{
	/// <summary>
	/// Random speed range.
	/// </summary>
	[System.Serializable]
	public class RandomSpeed
	{
		public bool enabled;
		public float minSpeed = 1.0f;
		public float maxSpeed = 5.0f;

		/// <summary>
		/// Value
		/// </summary>
		public float Value
		{
			// Each read draws a new value between min and max, so read it once and keep the
			// result.
			get
			{
				return Random.Range(minSpeed, maxSpeed);
			}
		}
	}
	
	/// <summary>
	/// The space.
	/// Local or global space.
	/// </summary>
	public Space space;
	
	/// <summary>
	/// The axis about which to spin
	/// Default is UnityEngine.Vector3.up
	/// </summary>
	public Vector3 axis = Vector3.up;
	
	/// <summary>
	/// The speed.
	/// </summary>
	public float speed = 1.0f;

	/// <summary>
	/// Play on Awake if true.
	/// Default is true.
	/// </summary>
	public bool playOnAwake = true;

	/// <summary>
	/// Options to set spin speed to a random value instead of speed.
	/// </summary>
	public RandomSpeed randomSpeed;

	/// <summary>
	/// Options to make each instance of a spinning object start at a random angle.
	/// </summary>
	public bool randomOffset;

	/// <summary>
	/// Spin operation.
	/// "Absolute" results in the transform being set on a clean cycle of 360 degrees.
	/// "Accumulative" results in rotation += speed * TimeDelta.
	/// Default is Accumulative.
	/// </summary>
	public SpinType spinType;

	// offset = randon 0 - 360 degrees for each instance spawn
	private float offset;
	
	// original rotation of transform on entry to Awake()
	private Quaternion originalRotation = Quaternion.identity;

	// function pointer for the currently selected spinType
	private System.Action doUpdate = null;

	/// <summary>
	/// Convenience property for testing and setting playing state.
	/// </summary>
	private bool playing
	{
		// Playing means an update delegate is set. A spin type matching neither case leaves it
		// null, and the object then never counts as playing.
		get
		{
			return doUpdate != null;
		}
		set
		{
			if(value == true)
			{
				switch(spinType)
				{
				case SpinType.Absolute:
					doUpdate = UpdateAbsolute;
					break;
					
				case SpinType.Accumulative:
					doUpdate = UpdateAccumulative;
					break;
				}
			}
			else
			{
				doUpdate = null;
			}
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// set defaults
		offset = 0.0f;

		// The random speed is taken before the offset below, because the accumulative offset is
		// multiplied by speed.
		if( randomSpeed.enabled )
		{
			speed = randomSpeed.Value;
		}

		// if random offsets, seed rotation
		if( randomOffset )
		{
			switch(spinType)
			{
			case SpinType.Absolute:
				// Time offset in seconds, from 0 to 1000. The start angle is that value times
				// speed, for example 500 s × 2 = 1000 degrees.
				offset = Random.value * 1000.0f;
				break;
				
			case SpinType.Accumulative:
				if( space == Space.Self )
				{
					transform.localRotation = Quaternion.AngleAxis( Random.value * 1000.0f * speed, axis );
				}
				else
				{
					transform.rotation = Quaternion.AngleAxis( Random.value * 1000.0f * speed, axis );
				}
				break;
			}
		}

		// Captured after any random start rotation, so Stop returns to the randomized pose.
		originalRotation = transform.localRotation;
		
		if( playOnAwake == true )
		{
			playing = true;
		}
	}

	/// <summary>
	/// Called on enable
	/// </summary>
	void OnEnable()
	{
		// Calls Play only when the object is already playing. If it was not playing on Awake,
		// enabling does not start it.
		if( playing )
			Play();
	}

	/// <summary>
	/// Called on disable
	/// </summary>
	void OnDisable()
	{
		// Note: Absolute spin get scewed if not stopped when disabled.
		// Accumulative spin will resume at exactly where it stopped.
		
		StopAllCoroutines();
	}

	/// <summary>
	/// Start spinning
	/// </summary>
	public void Play()
	{
		playing = true;
	}

	/// <summary>
	/// Stop spinning and restore original rotation.
	/// </summary>
	public void Stop()
	{
		transform.localRotation = originalRotation;
		playing = false;
	}
	
	/// <summary>
	/// Pause spinning.
	/// </summary>
	public void Pause()
	{
		playing = false;
	}

	/// <summary>
	/// Update for accumulative spin.
	/// Called by Update() through function pointer doUpdate.
	/// </summary>
	private void UpdateAccumulative()
	{
		// Degrees per second about the axis, in the chosen space.
		transform.Rotate(axis, Time.deltaTime * speed, space);
	}

	/// <summary>
	/// Update for absolute spin.
	/// Called by Update() through function pointer doUpdate.
	/// </summary>
	private void UpdateAbsolute()
	{
		if(space == Space.Self)
		{
			// The angle comes from time alone, so pausing and resuming jumps to where the clock
			// now is.
			transform.localRotation = Quaternion.AngleAxis( (Time.time + offset) * speed, axis);
		}
		else if(space == Space.World)
		{
			transform.rotation = Quaternion.AngleAxis( (Time.time + offset) * speed, axis);
		}
	}

	/// <summary>
	/// Update this instance.
	/// Called by Unity.
	/// </summary>
	private void Update()
	{
		if( doUpdate != null )
		{
			doUpdate();
		}
	}
}
