/*
 * Drives a humanoid Animator from networked movement: LateUpdate reads speed and direction from
 * the network agents, writes them to Animator parameters only when they change, then turns the
 * head and tower bone toward their targets.
 */
using UnityEngine;

public class HumanoidAnimationControlSimple : PlayerAnimationControl
{
    public Transform towerBone;
    public Transform head;
    public Transform lookAtCompens;

    float linearMovingSpeed;

    int speedId;

    int directionIdX_f;
    int directionIdY_f;

    Vector3 directionV3;
    /// <summary>
    /// Starts as the zero vector, so a zero direction in the first frame is never written to the
    /// Animator.
    /// </summary>
    Vector3 directionV3FrameAgo;

    // moving speed int the previous frame
    private float linearMovingSpeedFrameAgo = -1f;

    private void Awake()
    {
        FindComponents();
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        networkTransformAgent = networkAgent.GetComponent<NetworkTransformAgent>();

        linearMovingSpeed = 0f;

        // Hashing once here lets LateUpdate set parameters without string lookups.
        speedId = Animator.StringToHash("Speed");
        directionIdX_f = Animator.StringToHash("DirectionX_f");
        directionIdY_f = Animator.StringToHash("DirectionY_f");
    }

    private void LateUpdate()
    {
        linearMovingSpeed = networkTransformAgent.LinearMovingSpeed;
        directionV3 = networkAgent.DirectionV3;

        if (directionV3 != directionV3FrameAgo)
        {
            animator.SetFloat(directionIdX_f, directionV3.x);
            animator.SetFloat(directionIdY_f, directionV3.z);

            directionV3FrameAgo = directionV3;
        }

        // The -1 start value forces a first write for any non-negative speed; the value is scaled
        // by speedCoeff/5, e.g. speed 10 with speedCoeff 1 gives 2.
        if (linearMovingSpeed != linearMovingSpeedFrameAgo)
        {
            animator.SetFloat(speedId, linearMovingSpeed * speedCoeff / 5f);
            linearMovingSpeedFrameAgo = linearMovingSpeed;
        }

        // LateUpdate runs after the Animator pose, so these LookAt calls override the animated
        // rotations of both bones.
        head.LookAt(lookAtCompens);
        towerBone.LookAt(lookAtObj);
    }
}
