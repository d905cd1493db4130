/*
 * In Awake, swaps the animator's controller for an AnimatorOverrideController carrying
 * overrideClips, which is destroyed with this object. animatorSpeed is reapplied every frame so
 * changes take effect, and OnValidate finds an Animator in the children when none is assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class WingScaler : MonoBehaviour
{
	public Animator animator;

	public List<AnimationClipPair> overrideClips;

	public float animatorSpeed = 1f;

	protected float phase;

	private AnimatorOverrideController _override;

	private RuntimeAnimatorController _runtime;

	private void Awake()
	{
		_runtime = animator.runtimeAnimatorController;
		_override = new AnimatorOverrideController();
		_override.runtimeAnimatorController = _runtime;
		_override.clips = overrideClips.ToArray();
		animator.runtimeAnimatorController = _override;
		animator.speed = animatorSpeed;
	}

	private void OnDestroy()
	{
		Object.Destroy(_override);
	}

	private void Update()
	{
		animator.speed = animatorSpeed;
	}

	private void OnValidate()
	{
		if (animator == null)
		{
			animator = GetComponentInChildren<Animator>();
		}
	}
}
