/*
 * Holds an Animator and a weapon socket for a networked character, moving the socket between two
 * parents as visibility changes. Awake finds the parent NetworkAgent and the socket through its
 * ComponentFinder, keeping the socket's first parent as the IK base. SetVisible turns the Animator
 * on or off and reparents the socket. The weapon-pose, recoil and action methods are virtual and
 * do nothing here.
 */
using UnityEngine;

/// <summary>
///     Class creates and controlls visual pleyer character. Visual character is object with
///     animations, he action directly controlling by this class.
/// </summary>
public class PlayerAnimationControl : MonoBehaviour {

    // CLASS ---------------------------------------------
    // BEGIN
    public Animator animator;

    public Transform lookAtObj;

    [SerializeField]
    protected bool isVisible;

    [SerializeField]
    protected bool sprint;

    protected NetworkAgent networkAgent;
    protected NetworkTransformAgent networkTransformAgent;

    protected Animator recoilAnimator;

    public float speedCoeff = 0.3f;
    public bool readyToFire = true;

    protected Transform gunSocket;
    protected Transform gunSocketBaseIk;
    protected Transform gunSocketBaseNoIk;

    private void Awake()
    {
        FindComponents();
    }

    protected virtual void FindComponents()
    {
        // GetComponentInParent also searches this object; if no NetworkAgent or ComponentFinder is
        // found, the next line throws.
        networkAgent = transform.GetComponentInParent<NetworkAgent>();
        gunSocket = networkAgent.GetComponent<ComponentFinder>().GunSocket();
        if (gunSocket != null)
        {
            gunSocketBaseIk = gunSocket.parent;
        }
    }

    public virtual void SetSprint(bool _sprint, bool atOnce = true)
    {
        // Only the flag is stored; atOnce has no effect in this class.
        sprint = _sprint;
    }

    public virtual void SetVisible(bool visible)
    {
        isVisible = visible;
        if (animator == null)
        {
            // The Animator is fetched from this object when none was assigned.
            animator = GetComponent<Animator>();
        }
        animator.enabled = isVisible;


        if (visible)
        {
            // Both branches assume FindComponents found a socket.
            gunSocket.SetParent(gunSocketBaseIk);
        }
        else
        {
            if (lookAtObj == null)
            {
                // With no look target, the socket keeps its current parent and local pose.
                return;
            }
            gunSocketBaseNoIk = lookAtObj.parent;
            gunSocket.SetParent(gunSocketBaseNoIk);
        }
        // Zeroing the local pose snaps the socket onto its new parent's origin.
        gunSocket.localRotation = Quaternion.identity;
        gunSocket.localPosition = Vector3.zero;
    }

    public Transform LookObj
    {
        get { return lookAtObj; }
    }

    public virtual void SetWeaponPose(Shooter.WeaponType weaponType, Transform leftHandPos, Vector3 rightHandOffset)
    {
        return;
    }

    public virtual void PlayRecoilAnimation(bool play)
    {
        return;
    }

    public virtual void MakeAction(ActionsController.ActionType _actionType, float _actionTime)
    {
        return;
    }

    public virtual void CanselActions()
    {
        return;
    }

    // END ////////////////////////////////////////////////
}
