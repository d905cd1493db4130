/*
 * Holds a kinematic rigidbody on its parent's position, via MovePosition during physics steps and
 * by direct assignment when editing outside play mode.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody)), ExecuteInEditMode]
public class BindRigidbody : MonoBehaviour 
{
	[SerializeField]
	Transform _parent = null;

	Rigidbody _rigidbody;

	/// <summary>
	/// An assigned _parent overrides the hierarchy parent.
	/// </summary>
	Transform parent
	{
		get
		{
			if(_parent == null)
			{
				return transform.parent;
			}

			return _parent;
		}
	}

	void FixedUpdate()
	{
		if(_rigidbody == null)
		{
			_rigidbody = GetComponent<Rigidbody>();
			_rigidbody.isKinematic = true;
		}

		if(parent != null)
		{
			_rigidbody.MovePosition(parent.position);
		}
	}

	void Update()
	{
		if(Application.isEditor && !Application.isPlaying && parent != null)
		{
			transform.position = parent.position;
		}
	}
}
