/*
 * Each frame, including in edit mode, moves this object to _localPosition as seen in the reference
 * transform's local space.
 */
using UnityEngine;





[ExecuteInEditMode]
public class CopyTransformPosition : MonoBehaviour
{
	[SerializeField]
	private Transform _referenceTransform;

	[SerializeField]
	private Vector3 _localPosition = Vector3.zero;

	private void Update()
	{
		if (_referenceTransform != null)
		{
			transform.position = _referenceTransform.TransformPoint(_localPosition);
		}
	}
}
