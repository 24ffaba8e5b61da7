using UnityEngine;

/// <summary>
/// Full animation control of a humanoid character: moving speed, weapon pose with hand IK on the
/// weapon, recoil and action (reload) animations.
/// </summary>
public class HumanoidAnimationControl : PlayerAnimationControl
{
    float linearMovingSpeed;
    // -1 so the first speed, 0 included, is always sent.
    float linearMovingSpeedFrameAgo = -1f;

    int speedId;
    int weaponTypeId;
    int shootTriggerId;
    int animationIndexId;
    int animationSpeedId;

    Transform leftHandTarget;
    Vector3 rightHandOffset;

    protected override void FindComponents()
    {
        base.FindComponents();
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        networkTransformAgent = networkAgent.GetComponent<NetworkTransformAgent>();

        speedId = Animator.StringToHash("Speed");
        weaponTypeId = Animator.StringToHash("WeaponType");
        shootTriggerId = Animator.StringToHash("ShootTrigger");
        animationIndexId = Animator.StringToHash("AnimationIndex");
        animationSpeedId = Animator.StringToHash("AnimationSpeed");
    }

    private void LateUpdate()
    {
        if (networkTransformAgent == null)
        {
            return;
        }

        linearMovingSpeed = networkTransformAgent.LinearMovingSpeed;
        if (linearMovingSpeed != linearMovingSpeedFrameAgo)
        {
            animator.SetFloat(speedId, linearMovingSpeed * speedCoeff / 5f);
            linearMovingSpeedFrameAgo = linearMovingSpeed;
        }
    }

    /// <summary>
    /// The left hand holds leftHandPos, the right hand sits at rightHandOffset from the gun socket.
    /// </summary>
    public override void SetWeaponPose(Shooter.WeaponType weaponType, Transform leftHandPos, Vector3 _rightHandOffset)
    {
        leftHandTarget = leftHandPos;
        rightHandOffset = _rightHandOffset;
        animator.SetInteger(weaponTypeId, (int)weaponType);
    }

    public override void PlayRecoilAnimation(bool play)
    {
        if (play)
        {
            animator.SetTrigger(shootTriggerId);
        }
        else
        {
            animator.ResetTrigger(shootTriggerId);
        }
    }

    /// <summary>
    /// Plays the action's animation so that it lasts _actionTime seconds.
    /// </summary>
    public override void MakeAction(ActionsController.ActionType _actionType, float _actionTime)
    {
        animator.SetFloat(animationSpeedId, _actionTime > 0 ? 1f / _actionTime : 1f);
        animator.SetInteger(animationIndexId, (int)_actionType);
    }

    public override void CanselActions()
    {
        animator.SetInteger(animationIndexId, -1);
    }

    private void OnAnimatorIK()
    {
        if (animator == null)
        {
            return;
        }

        if (lookAtObj != null)
        {
            animator.SetLookAtWeight(1f);
            animator.SetLookAtPosition(lookAtObj.position);
        }

        if (gunSocket != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
            animator.SetIKPosition(AvatarIKGoal.RightHand, gunSocket.position + gunSocket.rotation * rightHandOffset);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);
            animator.SetIKRotation(AvatarIKGoal.RightHand, gunSocket.rotation);
        }

        if (leftHandTarget != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
            animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandTarget.position);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
            animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandTarget.rotation);
        }
    }
}
