/*
 * Tracks how a unit moves and turns, and drives its body tilt, battle-platform rotation, animator
 * speed and track speed from that motion. Awake caches transforms and components; each enable
 * starts a coroutine that waits two frames, reads the NetworkAgent and its local-control flag,
 * then starts the per-frame CheckMetrics loop. The loop samples position over windows of more than
 * 0.1 s to get a movement vector and horizontal speed. A remote copy applies the rotations held by
 * its NetworkAgent. A locally controlled copy raycasts the ground to tilt the body, turns the
 * platform along its movement and writes both rotations back to the agent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;


public class MovingMetricsHelper : MonoBehaviour
{

    /// <summary>
    /// When relief bending is on, the battle platform faces the object's own forward instead of the
    /// movement direction.
    /// </summary>
    [SerializeField]
    public bool stationaryObject;
    [SerializeField]
    public bool calculateReliefBending;
    [SerializeField]
    public bool calculateReliefSpeedFactor;
    [SerializeField]
    public bool calculateWpRotSpeed;
    [SerializeField]
    public bool animMultipleStates;
    [SerializeField]
    public bool calculateWpRotAngle;
    /// <summary>
    /// Set only on a locally controlled copy with calculateReliefSpeedFactor on, and kept within
    /// [-0.3, 0].
    /// </summary>
    public float gravitySpeedFactor;
    public float animatorSpeedCoeff = 1f;
    /// <summary>
    /// Scaled by frame time to give the Lerp factor; at 60 fps, 5 * 0.0167 is about 0.083 per
    /// frame.
    /// </summary>
    public float battlePlatforRotationSpeed = 5f;


    public Animator animator;

    private bool localControl;

    private NetworkAgent networkAgent;
    private Vector3 movingVector;
    private Vector3 movingVectorHorizontal;
    private Vector3 newLookDir;
    private Vector3 posOneFrameAgo;
    private Vector3 movementVectorCompensation;
    /// <summary>
    /// Speed is distance over an accumulated window of more than this many seconds, not over a
    /// single frame.
    /// </summary>
    private float movingTimeCheckCooldown = 0.1f;
    private Vector3 hitNormal;
    private Vector3 reliefNormal;

    /// <summary>
    /// The ground raycast runs at most once per this many seconds; the normal between casts comes
    /// from smoothing.
    /// </summary>
    private float reliefCheckCooldown = 0.25f;
    private Transform bodyTransform;
    private Transform weaponPlatformHorizontal;
    private Transform battlePlatform;
    private int sign;
    private int speedId;
    private int attackId;
    /// <summary>
    /// Layer mask for the downward ground raycast.
    /// </summary>
    private int checkLayers = 769;
    private Transform myTransform;
    float linearMovingSpeed;
    float cross;
    float rotationAngleNL;
    float rotLocalFrameAgo;
    float rotLocal;
    float rotationSpeed;
    float movingTimeCheckTime;
    float reliefCheckTime;
    float timeSpan;

    Vector3 lookDirV3;
    Quaternion battlePlatformRotation;

    DynamicCrosshair dynamicCrosshair;
    NetworkTransformAgent networkTransformAgent;
    RaycastHit rcHit;
    TankTrackControl tankTrackKontrol;

    NavMeshHit closestHit;


    void Awake()
    {
        FindElements();
    }





    public Vector3 MovingVector
    {
        get { return movingVector; }
    }


    /// <summary>
    /// Needs networkAgent, which is only assigned two frames after enable.
    /// </summary>
    public void CheckLocalControl()
    {
        localControl = networkAgent.LocalControl;
    }

    /// <summary>
    /// attackId is only hashed in FindElements when an animator was found then.
    /// </summary>
    public void PlayAttackAnimation()
    {
        animator.SetTrigger(attackId);
    }

    IEnumerator CheckMetrics()
    {
        // Waiting a frame lets the object settle before the first position sample.
        yield return null;
        posOneFrameAgo = myTransform.position;
        while (true)
        {
            // This frame's delta drives every Lerp factor and the window timers below.
            timeSpan = Time.deltaTime;

            movingTimeCheckTime += timeSpan;

            if (!localControl)
            {
                if (networkAgent == null)
                {
                    // No NetworkAgent: no rotation is received to turn the body or platform by.
                }
                else if (bodyTransform != null)
                {
                    // The body takes the received rotation at once, while the platform eases
                    // toward a yaw-only local rotation.
                    bodyTransform.rotation = networkAgent.BodyRotation;

                    if (battlePlatform != null)
                        battlePlatform.localRotation = Quaternion.Lerp(battlePlatform.localRotation, Quaternion.Euler(0, networkAgent.BattlePlatformRotationAngle, 0), timeSpan * battlePlatforRotationSpeed);
                }
                else
                {
                    // Without a body, the platform's whole world rotation eases toward the
                    // received one.
                    if (battlePlatform != null)
                        battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation, networkAgent.BattlePlatformRotation, timeSpan * battlePlatforRotationSpeed);
                }



                // Between sampling windows the speed reported by the transform agent stands; when
                // a window elapses, the position-based value replaces it.
                if (networkTransformAgent != null)
                    linearMovingSpeed = networkTransformAgent.LinearMovingSpeed;

                if (movingTimeCheckTime > movingTimeCheckCooldown)
                {
                    movingVector = myTransform.position - posOneFrameAgo;
                    posOneFrameAgo = myTransform.position;

                    movingVectorHorizontal = new Vector3(movingVector.x, 0, movingVector.z);

                    // For example, 0.5 units of horizontal travel over a 0.12 s window gives about
                    // 4.17 units per second.
                    linearMovingSpeed = movingVectorHorizontal.magnitude / movingTimeCheckTime;

                    // Speeds below 0.05 units per second count as standing still; here
                    // movingVector is left as measured.
                    if (linearMovingSpeed < 0.05f)
                        linearMovingSpeed = 0;

                    movingTimeCheckTime = 0;

                }
            }
            else
            {
                if (movingTimeCheckTime > movingTimeCheckCooldown)
                {
                    movingVector = myTransform.position - posOneFrameAgo;
                    posOneFrameAgo = myTransform.position;

                    movingVectorHorizontal = new Vector3(movingVector.x, 0, movingVector.z);

                    linearMovingSpeed = movingVectorHorizontal.magnitude / movingTimeCheckTime;

                    // The crosshair size is rounded to one decimal: speed 1 gives 1.333, which
                    // becomes 1.3; speed 4.5 gives 2.5.
                    if (networkAgent.IsPlayer && localControl && dynamicCrosshair != null)
                        dynamicCrosshair.ChangeSizeConstant(Mathf.Round((1 + linearMovingSpeed / 3) * 10) / 10);


                    if (linearMovingSpeed < 0.05f)
                    {
                        linearMovingSpeed = 0;
                        // A zero vector stops the platform from turning below, because those
                        // branches skip a zero movement vector.
                        movingVector = Vector3.zero;
                    }

                    movingTimeCheckTime = 0;

                }

                if (calculateReliefBending)
                {
                    if (reliefCheckTime > reliefCheckCooldown)
                    {
                        // Casts up to 5 units straight down; on a miss hitNormal keeps its
                        // previous value.
                        if (Physics.Raycast(myTransform.position, -myTransform.up, out rcHit, 5, checkLayers))
                        {
                            hitNormal = rcHit.normal;
                        }
                        reliefCheckTime = 0;
                    }

                    // Smooths the tilt toward the latest hit normal at a factor of 10 times the
                    // frame time.
                    reliefNormal = Vector3.Lerp(reliefNormal, hitNormal, timeSpan * 10);
                    if (calculateReliefSpeedFactor)
                    {
                        // The dot product is negative when the platform faces uphill; clamping
                        // keeps only that uphill slowdown, no lower than -0.3.
                        gravitySpeedFactor = Vector3.Dot(reliefNormal, weaponPlatformHorizontal.forward);
                        gravitySpeedFactor = Mathf.Clamp(gravitySpeedFactor, -0.3f, 0);
                    }
                    // The timer only advances here, so the first raycast happens once more than
                    // 0.25 s has accumulated.
                    reliefCheckTime += timeSpan;
                }


                if (bodyTransform != null)
                {
                    bodyTransform.up = reliefNormal;

                    // Published so remote copies can copy it directly in their own loop.
                    networkAgent.BodyRotation = bodyTransform.rotation;
                }

                if (battlePlatform != null)
                {
                    if (calculateReliefBending)
                    {
                        if (stationaryObject)
                        {
                            // A stationary object overwrites movingVector with its forward each
                            // frame, so the platform only follows the terrain.
                            movingVector = transform.forward;
                            battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation,
                            Quaternion.LookRotation(movingVector, reliefNormal),
                            timeSpan * battlePlatforRotationSpeed);
                        }
                        else
                        {
                            if (movingVector != Vector3.zero)
                                battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation,
                                    Quaternion.LookRotation(movingVector, reliefNormal),
                                    timeSpan * battlePlatforRotationSpeed);
                        }
                    }
                    else
                    {
                        // Without relief bending, the platform turns only horizontally, keeping
                        // the object's own up.
                        if (movingVector != Vector3.zero)
                            battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation,
                                    Quaternion.LookRotation(movingVectorHorizontal, myTransform.up),
                                    timeSpan * battlePlatforRotationSpeed);
                    }
                    // Sends world rotation when there is no body and the local yaw when there is
                    // one, matching the two remote branches above.
                    if (bodyTransform == null)
                        networkAgent.BattlePlatformRotation = battlePlatform.rotation;
                    else
                        networkAgent.BattlePlatformRotationAngle = battlePlatform.localEulerAngles.y;
                }
            }


            if (calculateWpRotAngle)
            {
                newLookDir = new Vector3(weaponPlatformHorizontal.forward.x, 0, weaponPlatformHorizontal.forward.z);

                // The Y part of the cross product tells which side the weapon points to;
                // near-parallel vectors count as positive.
                cross = Vector3.Cross(movingVector, newLookDir).y;

                if (Mathf.Abs(cross) > 0.01f)
                    sign = cross >= 0 ? -1 : 1;
                else
                    sign = 1;

                rotationAngleNL = Vector3.Angle(movingVector, newLookDir) * sign;
                // An angle of 90 rotates forward to (1,0,0); the result eases toward it at 15
                // times the frame time.
                lookDirV3 = Vector3.Lerp(lookDirV3, Quaternion.Euler(new Vector3(0, rotationAngleNL, 0)) * Vector3.forward, timeSpan * 15f);
                if (networkAgent != null)
                    networkAgent.DirectionV3 = lookDirV3.normalized;
            }

            if (calculateWpRotSpeed)
            {
                rotLocalFrameAgo = rotLocal;
                rotLocal = weaponPlatformHorizontal.eulerAngles.y;
                // For example, a 3 degree change in 0.02 s gives 3 / 0.3 = 10.
                rotationSpeed = Mathf.Abs(rotLocal - rotLocalFrameAgo) / (timeSpan * 15f);
                if (networkAgent != null)
                    networkAgent.WpRotSpeed = rotationSpeed;
            }

            if (animator != null)
            {
                // With several states, speed goes to the Speed parameter; otherwise it scales
                // playback speed.
                if (animMultipleStates)
                    animator.SetFloat(speedId, linearMovingSpeed * animatorSpeedCoeff);
                else
                    animator.speed = linearMovingSpeed * animatorSpeedCoeff;
            }

            if(tankTrackKontrol != null)
            {
                tankTrackKontrol.Speed = linearMovingSpeed;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Expects a ComponentFinder on the same object; the animator falls back to the body animator,
    /// then to one on this object.
    /// </summary>
    void FindElements()
    {
        dynamicCrosshair = ObjectFinder.GetDynamiccCrosshair();
        ComponentFinder wpCFinder = GetComponent<ComponentFinder>();
        weaponPlatformHorizontal = wpCFinder.WeaponPlatformHorizontal();
        battlePlatform = wpCFinder.BattlePlatform();
        bodyTransform = wpCFinder.body;
        networkTransformAgent = GetComponent<NetworkTransformAgent>();
        myTransform = transform;

        if (animator == null)
            animator = wpCFinder.BodyAnimator;

        if (animator == null)
            animator = GetComponent<Animator>();

        tankTrackKontrol = GetComponent<TankTrackControl>();

        // Demo mode turns off the weapon-platform rotation speed calculation.
        if (ObjectFinder.GetDemoMode())
        {
            calculateWpRotSpeed = false;
        }

        // A humanoid animation control forces the weapon angle calculation on, whatever the
        // inspector says.
        if (wpCFinder.playerAnimationControl != null)
        {
            HumanoidAnimationControl hac = wpCFinder.playerAnimationControl.GetComponent<HumanoidAnimationControl>();
            if (hac != null)
                calculateWpRotAngle = true;
        }

        if (animator != null)
        {
            speedId = Animator.StringToHash("Speed");
            attackId = Animator.StringToHash("Attack");

            // Starts the animator at zero speed until the loop provides a value.
            if (animMultipleStates)
                animator.SetFloat("Speed", 0);
            else
                animator.speed = 0;
        }

        Vector3 eulerAngls = myTransform.rotation.eulerAngles;

        eulerAngls = new Vector3(0, eulerAngls.y, 0);

        if (battlePlatform != null)
        {
            // The platform starts with the object's yaw only, dropping pitch and roll.
            battlePlatform.localRotation = Quaternion.Euler(eulerAngls);
        }

        // The speed factor reads the smoothed relief normal, so enabling it forces relief bending
        // on.
        if (calculateReliefSpeedFactor)
            calculateReliefBending = true;
    }

    /// <summary>
    /// Waits two frames before reading NetworkAgent, then starts the metrics loop.
    /// </summary>
    IEnumerator findNetworkAgent()
    {
        yield return null;
        yield return null;
        networkAgent = transform.transform.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = false;
        }

        StartCoroutine(CheckMetrics());

        yield break;
    }

    // Awake runs first; each enable, the first one included, starts the loop that OnDisable stops.
    void OnEnable()
    {
        StartCoroutine(findNetworkAgent());
    }

    void OnDisable()
    {
        // Stops both coroutines; the next enable restarts the two-frame wait and the loop from
        // scratch.
        StopAllCoroutines();
    }


}
