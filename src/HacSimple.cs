/*
 * Drives the Animator's IK pass, turning the head toward an optional look target and pinning each
 * hand's position and rotation to its own optional target at full weight.
 */
using UnityEngine;

public class HacSimple : MonoBehaviour
{
	public Transform rightHandTarget;

	public Transform leftHandTarget;

	public Transform lookAtObj;

	private Animator animator;

	private AvatarIKGoal rightHandGoal;

	private AvatarIKGoal leftHandGoal;

	private void Start()
	{
		animator = GetComponent<Animator>();
		rightHandGoal = AvatarIKGoal.RightHand;
		leftHandGoal = AvatarIKGoal.LeftHand;
	}

	/// <summary>
	/// Unity calls this during the IK pass of an Animator layer that has IK Pass enabled, and a
	/// null target only skips its own goal.
	/// </summary>
	private void OnAnimatorIK()
	{
		if (animator)
		{
			if (lookAtObj != null)
			{
				animator.SetLookAtWeight(1f);
				animator.SetLookAtPosition(lookAtObj.position);
			}
			if (rightHandTarget != null)
			{
				animator.SetIKPositionWeight(rightHandGoal, 1f);
				animator.SetIKPosition(rightHandGoal, rightHandTarget.position);
				animator.SetIKRotationWeight(rightHandGoal, 1f);
				animator.SetIKRotation(rightHandGoal, rightHandTarget.rotation);
			}
			if (leftHandTarget != null)
			{
				animator.SetIKPositionWeight(leftHandGoal, 1f);
				animator.SetIKPosition(leftHandGoal, leftHandTarget.position);
				animator.SetIKRotationWeight(leftHandGoal, 1f);
				animator.SetIKRotation(leftHandGoal, leftHandTarget.rotation);
			}
		}
	}
}
