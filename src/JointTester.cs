/*
 * Holds a physics body at this object's pose plus a fixed rotation offset, so the animated
 * transform steers the body each physics step. Awake records the starting pose, finds the animator
 * and target body if they are unset, places the target and unparents _child. OnValidate re-parents
 * _child in the editor. R toggles the animator's useRotation flag, A toggles the animator on and
 * off, and holding S resets this object and the target to the starting pose.
 */
using UnityEngine;

public class JointTester : MonoBehaviour {

    [SerializeField]
    Transform _child;

    [SerializeField]
    Rigidbody _target;

	// Use this for initialization
	void Awake () {
        _position = transform.position;
        _rotation = transform.rotation;

        if(_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
        _animator.SetBool("useRotation", _useRotation);

        // The target is searched under _child, so _child must be assigned whenever _target is not.
        if(_target == null)
        {
            _target = _child.GetComponentInChildren<Rigidbody>();
        }

        _target.transform.position = _position;
        _target.transform.rotation = _rotation * Quaternion.Euler(_offsetRotation);

        // Unparenting happens after the target is placed, so from here on only FixedUpdate moves
        // the body, not this transform's hierarchy.
        _child.SetParent(null);

	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.R))
        {
            // GetKeyDown is true only on the frame the key goes down, so each press of R or A flips
            // the state once.
            _animator.SetBool("useRotation", _useRotation = !_useRotation);
        }
        if (Input.GetKey(KeyCode.S))
        {
            transform.position = _position;
            transform.rotation = _rotation;

            _target.transform.position = _position;
            _target.transform.rotation = _rotation * Quaternion.Euler(_offsetRotation);
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            _animator.enabled = !_animator.enabled;
        }
	}

    void FixedUpdate()
    {
        if (_target != null)
        {
            // Moves the Rigidbody rather than its Transform, so the motion is applied in the
            // physics step; the offset defaults to 90 degrees about Y.
            _target.position = transform.position;
            _target.rotation = transform.rotation * Quaternion.Euler(_offsetRotation);
        }
    }

    void OnValidate()
    {
        if (_child != null)
        {
            _child.SetParent(transform);
        }
    }

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private bool _useRotation;
    private Vector3 _position;
    private Quaternion _rotation;

    [SerializeField]
    private Vector3 _offsetRotation = new Vector3(0, 90, 0);


}
