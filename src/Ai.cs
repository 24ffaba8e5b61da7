/* Ai
 * Simple AI for bots and friendly drones
 * Main script for bot and friendly drone object on scens 
 */

using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using TerraKnightForce;

/// <summary>
/// Drives a bot or friendly drone: it picks a target, moves with a NavMeshAgent, and turns its
/// weapon platform to aim and fire; when this machine does not control the unit, it mirrors another
/// machine's aim instead. OnEnable starts FindNetworkAgent, which waits two frames and then decides
/// between local and remote control. For local units it starts ThinkCoroutine, and it starts
/// AimCooldown for every unit. ThinkCoroutine paces the slower work on a cooldown
/// (LookForNewTarget, FindNewTarget and SetTargetPosition), while AimCooldown runs every frame,
/// predicting the target's position with GetFuturePosition and turning the platform with
/// RotateWpToTargetPos. The two loops share fields such as targetTransform, distanceToTarget,
/// canSeeTarget and protectableObjectTransform, and the NetworkAgent carries the target id,
/// platform angles and weapon number between machines.
/// </summary>
public class Ai : TKFCharacterController
{

    //====================================================================================================================================
    //                                                         PUBLIC
    //====================================================================================================================================

    #region public

    public bool advancedAi;         //enable choosing the nearest visible target by priority, otherwise the closest one.
    /// <summary>
    /// When set, ThinkCoroutine skips its first movement step, and SetTargetPosition keeps picking
    /// fresh points around the target instead of stopping near it.
    /// </summary>
    public bool alwaysMove;
    public bool rotateOnlyHorizontal; // not use rotating in vertical axes, bot alwalys stands on the ground.
    public bool healer;             //helping friendly targets, not shooting enemies.
    public float scanRadius; //targets scan radius
    public float shootRadius;     //fire radius
    public float stopRadius;      //radius to stop      
    /// <summary>
    /// A value of 1 aims exactly. Below 1, SetTargetPosition rolls an aim offset of up to 1 -
    /// accuracy per axis for each unit of distance.
    /// </summary>
    public float accuracy = 1f;
    public float thinkCooldownTime = 0.3f;      // thinking cooldown, low thinkCooldownTime means clever, but resource-consuming
    /// <summary>
    /// Maximum angle in degrees between the platform and its aim rotation at which AimCooldown
    /// fires.
    /// </summary>
    public float angelToShoot = 15f;
    public float rotationSpeed; //rotation speed
    /// <summary>
    /// Lets AutoWeaponChange swap between the weapon manager's primary and secondary weapon by
    /// distance, changing the turning rate along with it.
    /// </summary>
    public bool autoWeaponChange;

    /// <summary>
    /// Sets the flag directly. Unlike SetDroneMode, it skips the ownership checks and neither
    /// clears the followed object nor changes speed.
    /// </summary>
    public bool Protector
    {
        get { return this.protector; }
        set { this.protector = value; }
    }

    /// <summary>
    /// The current speed cap, set by SlowDown, SlowDownProtector, OnEnable and OnDisable.
    /// GetFuturePosition also uses it to estimate walking time.
    /// </summary>
    public float MaxSpeed
    {
        get { return myMaxSpeed; }
    }

    /// <summary>
    /// The aim point from GetFuturePosition. When the target is out of range or hidden, AimCooldown
    /// replaces it with a point one unit ahead of the platform.
    /// </summary>
    public Vector3 TargetPositionCorrected
    {
        get { return targetPositionCorrected; }
    }

    /// <summary>
    /// Scales from regularMovingSpeed, which SlowDownProtector may already have halved. With an
    /// original speed of 10, a slowed protector runs at 5, and SlowDown(true) then gives 3. The cap
    /// is also pushed into the NavMeshAgent when there is one.
    /// </summary>
    public void SlowDown(bool slowDown)
    {
        if (slowDown)
            myMaxSpeed = regularMovingSpeed * 0.6f;
        else
            myMaxSpeed = regularMovingSpeed;

        if (navMeshAgent != null)
            navMeshAgent.speed = myMaxSpeed;
    }

    /// <summary>
    /// Returns early when the state already matches, so repeated calls from LookForNewTarget don't
    /// overwrite a speed that SlowDown changed. It works from originalMovingSpeed and also writes
    /// regularMovingSpeed, which makes the halved speed the new base for SlowDown.
    /// </summary>
    void SlowDownProtector(bool slowDown)
    {
        if (slownedDown == slowDown)
            return;

        if (slowDown)
        {
            myMaxSpeed = originalMovingSpeed * 0.5f;
            slownedDown = true;
        }
        else
        {
            myMaxSpeed = originalMovingSpeed;
            slownedDown = false;
        }

        regularMovingSpeed = myMaxSpeed;

        if (navMeshAgent != null)
            navMeshAgent.speed = myMaxSpeed;
    }
    #endregion

    //====================================================================================================================================
    //                                                         PRIVATE
    //====================================================================================================================================

    //=========================================================
    #region control
    [SerializeField] private bool protector;    // protect some object on scene

    /// <summary>
    /// Weapon number last applied. On remote copies, AimCooldown copies it from the NetworkAgent.
    /// </summary>
    [SerializeField] private int activeVeaponNum;   // active auto weapon number
    /// <summary>
    /// Lets the remote branch of AimCooldown call WeaponChange only when the networked number
    /// differs from the last one applied.
    /// </summary>
    private int lastActiveVeaponNum = 0;

    /// <summary>
    /// characterId of the current target, or -1 for none.
    /// </summary>
    [SerializeField] private int lookAtActorId;
    /// <summary>
    /// The id the remote branch has already resolved to a transform. CheckLocalControl sets it to
    /// -1 so the next id is looked up again.
    /// </summary>
    private int lookAtActorIdFrameAgo;

    /// <summary>
    /// True while this machine runs the thinking and movement; false while the unit only mirrors
    /// the NetworkAgent.
    /// </summary>
    private bool localControl = true;
    /// <summary>
    /// The NavMeshAgent speed read in FindComponents, or 0 without an agent. Every speed change is
    /// computed from it.
    /// </summary>
    private float originalMovingSpeed;
    /// <summary>
    /// Base speed for SlowDown. SlowDownProtector lowers it to half while a protector has nothing
    /// to follow.
    /// </summary>
    private float regularMovingSpeed;
    /// <summary>
    /// Turning rate for the single-part platform aim and for the idle spin. AutoWeaponChange
    /// switches it between the far and close rates.
    /// </summary>
    private float rotationSpeedCorrect;
    private float rotationSpeedFar;         // speed correction
    private float rotationSpeedClose;       // speed correction
    /// <summary>
    /// rotationSpeed capped at 25 in OnEnable. It sets how fast a single-part platform faces the
    /// direction of travel.
    /// </summary>
    private float rotationSpeedNoTarget;
    /// <summary>
    /// Equals 1 - accuracy and bounds each axis of the random aim offset.
    /// </summary>
    private float accuracyCoeff;

    private NetworkAgent networkAgent;

    private WeaponManager weaponManager;        //manager of weapon 

    /// <summary>
    /// StartFire keeps this equal to the last value sent to the weapon manager, so repeated
    /// requests are dropped.
    /// </summary>
    private bool shooting;                      //if ai try to shoot
    private bool activeShootingState;           //if ai see a target and shooting
    private bool slownedDown;
    /// <summary>
    /// Refreshed once per think cycle, not every frame. AimCooldown and SetTargetPosition read the
    /// latest value.
    /// </summary>
    private bool canSeeTarget;
    private bool calculateDirection;            // falg to start aiming and calculation
    /// <summary>
    /// True when the platform has a separate vertical part. It selects the two-axis aim (yaw on the
    /// horizontal part, pitch on the vertical part) over turning one part.
    /// </summary>
    private bool weaponPlatformSplitRotation;


    private DroneFormationHelper dph;

    private SearchableCharacter searchableCharacter;
    /// <summary>
    /// Shared character list taken from CharacterStats. Every target search and every id lookup
    /// scans it.
    /// </summary>
    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    /// <summary>
    /// Enemies within scanRadius from the latest non-healer search. The advanced AI sorts this list
    /// by targetPriority.
    /// </summary>
    List<SearchableCharacter> searchableCharactersSort = new List<SearchableCharacter>();
    /// <summary>
    /// Entry chosen by the latest search. Its bounds are copied into targetBounds.
    /// </summary>
    private SearchableCharacter targetSearchabelCharacter;


    private ComponentFinder cf;
    /// <summary>
    /// True from the start of ThinkCoroutine until CheckLocalControl stops it on losing control.
    /// </summary>
    bool thinkCooldownCorRunning;
    private bool isProtectorTemp;   // a protector suspended by a running hack

    private float myMaxSpeed;
    /// <summary>
    /// Distance of the closest enemy found by the last non-healer search. It starts at scanRadius,
    /// and ThinkCoroutine uses it to stretch its cooldown.
    /// </summary>
    private float targetDistance;
    /// <summary>
    /// Distance to the near face of the target, taken as the centre distance minus half the bounds
    /// depth. Recomputed every frame for local units.
    /// </summary>
    private float distanceToTarget;
    private float x;
    private float y;
    /// <summary>
    /// Previous frame's distanceToTarget, used for the closing ratio in the shell lead.
    /// </summary>
    private float distanceToTargetFrameAgo;
    private float walkTimeToTarget;
    private float shellTimeToTarget;
    private float rs;
    private float randomRot;
    /// <summary>
    /// Degrees left between the platform and its aim rotation after each RotateWpToTargetPos step.
    /// AimCooldown compares it with angelToShoot.
    /// </summary>
    private float angleToTarget;
    private float timeToComplete;
    private float donePercentage;
    /// <summary>
    /// Scratch distance written by both ThinkCoroutine and FindNewTarget.
    /// </summary>
    private float distance;
    /// <summary>
    /// Shell speed from the weapon manager. A value of 0 turns off the lead in GetFuturePosition.
    /// </summary>
    private float shellSpeed;

    private int myTeamId;
    private int myPlayerId;
    /// <summary>
    /// Think cycles since the last search while a target is held.
    /// </summary>
    private int findNewTagretIterations;
    /// <summary>
    /// Set in OnEnable: 1 for a shootRadius of 5 or less, otherwise 3.
    /// </summary>
    private int maxFindNewTargetIterations;

    private NavMeshAgent navMeshAgent;
    private RaycastHit hit;
    private Quaternion rotationToTarget;

    private Vector3 targetSpeed;
    private Vector3 targetPositionCorrected;
    private Vector3 targetPositionCorrectedWalk;
    private Vector3 rotationToTargetV3;
    private Vector3 directionToTarget;
    private Vector3 virtualLookAt;
    /// <summary>
    /// Previous-frame positions that GetFuturePosition turns into velocities. Both start at
    /// Vector3.zero.
    /// </summary>
    private Vector3 targetOneFrameAgoPosition = Vector3.zero;
    private Vector3 myOneFrameAgoPosition = Vector3.zero;
    private Vector3 randomPos;
    private Vector3 tp;
    /// <summary>
    /// Random per-axis offset per unit of distance. It is rolled in SetTargetPosition and added to
    /// the aim point in GetFuturePosition.
    /// </summary>
    private Vector3 accuracyCoefficient;
    private Vector3 myPosition;
    private Vector3 myMovingDirection;

    private Transform factLookAt; // false target trasform to set WP LookAt 
    /// <summary>
    /// The committed target that all other methods act on. FindNewTarget only sets it when a search
    /// finishes.
    /// </summary>
    private Transform targetTransform;  //set from targetTransform;
    /// <summary>
    /// Candidate built up during FindNewTarget before it is committed to targetTransform.
    /// </summary>
    private Transform target; //current target
    /// <summary>
    /// Object a protector follows, either the owner's formation slot or the owner's character. Null
    /// means none.
    /// </summary>
    private Transform protectableObjectTransform;

    private Transform myTransform;
    /// <summary>
    /// Parent of the horizontal part. Its up axis defines the plane used for yaw.
    /// </summary>
    private Transform weaponPlatformBase;
    private Transform weaponPlatformHorizontal;
    private Transform weaponPlatformVertical;
    private Transform eyePoint;
    Bounds targetBounds;


    #region weapon platform rotation
    /// <summary>
    /// Height of the aim point above the plane through the horizontal pivot, measured along the
    /// base's up axis.
    /// </summary>
    private float distanceToPlane;
    private float weaponPlatformVerticalAngle;
    private float weaponPlatformHorizontalAngle;
    private float speedCoeff;

    Quaternion weaponPlatformRotation;

    private Vector3 planePoint;
    Vector3 v3;
    Quaternion qWPhorizontal;
    Quaternion qWPVertical;
    /// <summary>
    /// Local rotation of the vertical part, captured in OnEnable. Pitch goals more than 45 degrees
    /// from it are not applied.
    /// </summary>
    Quaternion qWPVerticalStart;
    #endregion

    Coroutine thinkCoroutine;
    Coroutine findNewTargetCoroutine;

    /// <summary>
    /// Layers that the ray in CanSeeTarget can hit. Colliders on any other layer are ignored.
    /// </summary>
    int layerMask = (1 << 0) | (1 << 8) | (1 << 9) | (1 << 19);

    #endregion

    //====================================================================================================================================
    //                                                         Ai
    //====================================================================================================================================

    //=========================================================
    #region Aiupdate

    void Awake()
    {
        // Runs in Awake so that OnEnable, which reads navMeshAgent, weaponPlatformVertical and
        // originalMovingSpeed, finds these references already cached.
        FindComponents();
    }

    /// 
    /// Set drone control mode
    ///
    public void SetDroneMode(bool defenciveMode)
    {
        // Only the owning machine changes the mode. Remote copies and units belonging to another
        // player return without change.
        if (!localControl)
            return;

        if (networkAgent.PlayerId != PlayerSpawner.PlayerId)
            return;

        if (protector == defenciveMode) // already on this mode
            return;

        // Turning protection on only sets the flag. LookForNewTarget finds something to follow on
        // its next pass.
        if (defenciveMode)
        {
            protector = true;
        }
        else
        {
            // Leaving protection drops the followed object and keeps the unit at half speed,
            // because LookForNewTarget stops calling SlowDownProtector once protector is false.
            protector = false;
            protectableObjectTransform = null;
            SlowDownProtector(true); // if not in protection mode, keep slow
        }
    }

    /// 
    /// Change localControl when ai get or lose networkAgent
    ///
    public void CheckLocalControl()
    {
        // Acts only when the NetworkAgent's flag differs from the cached one, so repeated calls
        // with no change do nothing.
        if (localControl == networkAgent.LocalControl)
            return;

        localControl = networkAgent.LocalControl;

        if (localControl)//local
        {
            if (navMeshAgent != null)
            {
                NavMeshHit hit;
                // Find closest position on NavMesh and position clamped to it
                if (NavMesh.SamplePosition(myTransform.position, out hit, 200, NavMesh.AllAreas))
                {
                    // Places the unit on the nearest NavMesh point within 200 units, raised by the
                    // agent's baseOffset.
                    Vector3 vp = new Vector3(hit.position.x, hit.position.y + navMeshAgent.baseOffset, hit.position.z);
                    myTransform.position = vp;
                }
                else
                {
                    Debug.LogError("Could not find position on NavMesh!");
                }
                // Disabling and re-enabling the agent after moving the transform makes it start
                // from the new position.
                navMeshAgent.enabled = false;
                navMeshAgent.enabled = true;
            }

            // Starts the think loop unless one is already running with a handle.
            if (!thinkCooldownCorRunning || thinkCoroutine == null)
                thinkCoroutine = StartCoroutine(ThinkCoroutine());

            // Takes the mode from DroneModeControl.DefenceMode. SetDroneMode's ownership checks
            // still apply.
            SetDroneMode(DroneModeControl.DefenceMode);
        }
        else //remote
        {

            // Stops the think loop. AimCooldown keeps running and switches to mirroring the
            // NetworkAgent on its next frame.
            if (thinkCooldownCorRunning)
            {
                thinkCooldownCorRunning = false;
                StopCoroutine(thinkCoroutine);
            }

            if (navMeshAgent != null)
                navMeshAgent.enabled = false;

            // Clears local targeting so that on the remote branch the published id drives aim. The
            // -1 forces that id to be looked up again.
            targetTransform = null;
            lookAtActorIdFrameAgo = -1;
            protectableObjectTransform = null;

            StartFire(false);
        }
    }

    /// 
    /// Main Ai core script Coroutine to thinking and choosing target periodically
    ///
    IEnumerator ThinkCoroutine()
    {
        // Set first so CheckLocalControl knows there is a loop to stop.
        thinkCooldownCorRunning = true;

        // Before any target exists this stays 0, so both waits below pass without yielding and a
        // cycle lasts one frame. Without a target it keeps its last value.
        float maxCdTime = 0;
        float curCdTime = 0;

        while (true)
        {
            yield return null; //wait one frame

            if (targetTransform != null)
            {
                // Distance and line of sight are refreshed once per cycle. Between refreshes,
                // AimCooldown and SetTargetPosition act on these values.
                this.distance = Vector3.Distance(targetTransform.position, myTransform.position);
                this.canSeeTarget = CanSeeTarget(targetTransform);

                // The cooldown grows with targetDistance from the last non-healer search. With
                // thinkCooldownTime 0.3: beyond 40 each wait is 0.6 s, from 30 to 40 it is 0.45 s,
                // and otherwise 0.3 s.
                if (targetDistance > 40)
                    maxCdTime = thinkCooldownTime * 2f;
                else
                    if (targetDistance >= 30)
                    maxCdTime = thinkCooldownTime * 1.5f;
                else
                    maxCdTime = thinkCooldownTime;

            }

            //also change target position
            if (!alwaysMove)
                SetTargetPosition();

            // Counts scaled frame time, so the wait stretches with Time.timeScale.
            curCdTime = 0f;
            while (curCdTime < maxCdTime)
            {
                yield return null;
                curCdTime += Time.deltaTime;
            }

            // After the first wait the unit searches for a target and then re-plans its path, so
            // the path uses whatever target the search has committed by then.
            LookForNewTarget();

            SetTargetPosition();

            curCdTime = 0f;
            while (curCdTime < maxCdTime)
            {
                yield return null;
                curCdTime += Time.deltaTime;
            }

        }
    }


    /// 
    /// fin new target
    ///
    void LookForNewTarget()
    {
        //changing target if previous was destroyed
        if (targetTransform == null)
        {
            // Without a target, a search starts at once and the re-search counter restarts.
            findNewTargetCoroutine = StartCoroutine(FindNewTarget());
            findNewTagretIterations = 0;
        }
        else
        {
            // While a target is held, the search reruns once the counter passes
            // maxFindNewTargetIterations. Because the counter goes up right after a reset here, a
            // limit of 3 means the fifth call after a search from no target, then every fourth
            // call.
            if (findNewTagretIterations > maxFindNewTargetIterations)
            {
                findNewTargetCoroutine = StartCoroutine(FindNewTarget());
                findNewTagretIterations = 0;
            }
            findNewTagretIterations++;
        }

        // A protector with nothing to follow moves at half speed and looks for its owner each
        // cycle. Once it has one, it returns to full speed.
        if (protector)
            if (protectableObjectTransform == null)
            {
                SlowDownProtector(true);
                protectableObjectTransform = FindProtectableTarget(); //target to follow and protect
            }
            else
            {
                SlowDownProtector(false);
            }
    }

    /// <summary>
    /// True while AimCooldown holds a visible target inside shootRadius. GetFuturePosition leads
    /// the aim only then.
    /// </summary>
    public bool CalculateDirection
    {
        get
        {
            return calculateDirection;
        }
    }


    /// 
    /// predict future position of target, including its speed and distance 
    ///
    void GetFuturePosition()
    {
        // Own movement is tracked even without a target. AimCooldown uses this per-frame
        // displacement to face the direction of travel.
        myPosition = myTransform.position;
        myMovingDirection = myPosition - myOneFrameAgoPosition;
        myOneFrameAgoPosition = myPosition;

        if (targetTransform == null)
            return;

        distanceToTargetFrameAgo = distanceToTarget;
        // Target velocity in units per second, taken from one frame's displacement.
        targetSpeed = (targetTransform.position - targetOneFrameAgoPosition) / (Time.deltaTime);
        targetOneFrameAgoPosition = targetTransform.position;

        // Distance to the target's near face. A target 20 units away with bounds 4 deep counts as
        // 18.
        distanceToTarget = (Vector3.Distance(targetTransform.position, myTransform.position)) - targetBounds.size.z / 2;

        // false target to lookAt
        if (factLookAt != null)
            factLookAt.localPosition = new Vector3(0, 0, distanceToTarget);

        targetPositionCorrected = targetTransform.position;

        if (calculateDirection)
        {
            if (shellSpeed == 0)
            {
                targetPositionCorrected = targetTransform.position;
            }
            else
            {
                // Shell flight time, with distance scaled by the cube of this frame's closing
                // ratio. At 20 units, unchanged from last frame, with shellSpeed 40, it is 0.5 s,
                // so a target moving 4 units/s along x is led by 2 units. The target's own height
                // is kept.
                shellTimeToTarget = (distanceToTarget * Mathf.Pow(distanceToTarget / distanceToTargetFrameAgo, 3f)) / shellSpeed;
                targetPositionCorrected = targetTransform.position + (targetSpeed * shellTimeToTarget);
                targetPositionCorrected.y = targetTransform.position.y;
            }

            //inaccuracy
            if (accuracy < 1)
            {
                // The offset grows with distance. Accuracy 0.8 allows up to ±0.2 per axis per
                // unit, so at 20 units the aim can be off by up to 4 units on each axis.
                targetPositionCorrected += distanceToTarget * accuracyCoefficient;
            }
        }

        // The walking lead is half the target velocity multiplied by the time this unit needs to
        // cover the distance at its speed cap. SetTargetPosition steers to this point.
        walkTimeToTarget = distanceToTarget / myMaxSpeed;
        targetPositionCorrectedWalk = targetTransform.position + (0.5f * targetSpeed * walkTimeToTarget);
        targetPositionCorrectedWalk.y = targetTransform.position.y;
    }

    /// 
    /// Corourine of weapon and WP aiming
    ///
    IEnumerator AimCooldown()
    {
        // Waits two frames before lining the horizontal part up with the body.
        yield return null; yield return null;

        weaponPlatformHorizontal.rotation = myTransform.rotation;

        while (true)
        {
            yield return null;
            // The weapon manager's fire status is checked every frame on both local and remote
            // units.
            weaponManager.CheckFactFireStatus();

            // Remote copies take everything from the NetworkAgent: the target id, platform angles
            // and weapon number that the owner publishes below.
            if (!localControl)//remote
            {
                this.lookAtActorId = networkAgent.LookAtTargetId;

                // An id of -1 means the owner aims without a target, so the published angles are
                // followed directly. At 60 fps, 50 times deltaTime is about 0.83, so the pose
                // almost catches up in one frame.
                if (this.lookAtActorId == -1)
                {
                    weaponPlatformHorizontalAngle = networkAgent.WeaponPlatformHorizontallRotation;
                    weaponPlatformVerticalAngle = networkAgent.WeaponPlatformVerticalRotation;

                    if (weaponPlatformSplitRotation)
                    {
                        weaponPlatformHorizontal.localRotation = Quaternion.Lerp(weaponPlatformHorizontal.localRotation, Quaternion.Euler(0, weaponPlatformHorizontalAngle, 0), Time.deltaTime * 50);
                        weaponPlatformVertical.localRotation = Quaternion.Lerp(weaponPlatformVertical.localRotation, Quaternion.Euler(weaponPlatformVerticalAngle, 0, 0), Time.deltaTime * 50);
                    }
                    else
                    {
                        weaponPlatformRotation = Quaternion.Euler(new Vector3(weaponPlatformVerticalAngle, weaponPlatformHorizontalAngle, 0));
                        weaponPlatformHorizontal.localRotation = Quaternion.Lerp(weaponPlatformHorizontal.localRotation, weaponPlatformRotation, Time.deltaTime * 100);
                    }

                    if (factLookAt != null)
                        factLookAt.localPosition = new Vector3(0, 0, 50f);

                }
                else
                {
                    // The id is resolved to a transform by a linear scan, and only when it
                    // changes. An id that is not in the list leaves targetTransform null.
                    if (this.lookAtActorId != this.lookAtActorIdFrameAgo) // if new id
                    {
                        this.targetTransform = null;

                        for (int i = 0; i < searchableCharacters.Count; i++)
                        {
                            searchableCharacter = searchableCharacters[i];
                            if (searchableCharacter.characterId == lookAtActorId)
                            {
                                this.targetTransform = searchableCharacter.scTransform;
                                break;
                            }
                        }

                        this.lookAtActorIdFrameAgo = this.lookAtActorId;
                    }

                    if (this.targetTransform != null)
                    {
                        // Subtracting the owner's compensation reproduces the owner's barrel
                        // point, because the owner sets the compensation to the target position
                        // minus that point.
                        virtualLookAt = targetTransform.position - networkAgent.LookAtTargetIdCompensationV3;
                        RotateWpToTargetPos(virtualLookAt);

                        if (factLookAt != null)
                            factLookAt.localPosition = new Vector3(0, 0, Vector3.Distance(weaponPlatformHorizontal.position, virtualLookAt));

                    }
                    else
                        if (factLookAt != null)
                        factLookAt.localPosition = new Vector3(0, 0, 50f);
                }

                // Applies a weapon switch only when the published number changes.
                activeVeaponNum = networkAgent.ActiveVeaponNum;
                
                if(lastActiveVeaponNum != activeVeaponNum )
                {
                    WeaponChange(activeVeaponNum);
                    lastActiveVeaponNum = activeVeaponNum;
                }

            }
            else //local
            {
                // Local units refresh the prediction every frame, then take one of three paths: no
                // target, target in range and visible, or target out of range or hidden.
                GetFuturePosition();
                if (targetTransform == null)
                {
                    ResetTargetId();
                    if (factLookAt != null)
                        factLookAt.localPosition = new Vector3(0, 0, 50f);

                    calculateDirection = false;

                    StartFire(false);

                    // With nothing to shoot, the platform spins about the base's up axis at a
                    // third of rotationSpeedCorrect degrees per second, or turns toward the
                    // followed object's rotation.
                    if (protectableObjectTransform == null)
                        weaponPlatformHorizontal.RotateAround(weaponPlatformHorizontal.position, weaponPlatformBase.up, Time.deltaTime * rotationSpeedCorrect / 3f);
                    else
                        weaponPlatformHorizontal.rotation = Quaternion.Slerp(weaponPlatformHorizontal.rotation, protectableObjectTransform.rotation, Time.deltaTime);

                }
                else
                {
                    // Firing needs both range and the line of sight from the last think cycle.
                    if (distanceToTarget <= shootRadius && canSeeTarget)
                    {
                        calculateDirection = true;

                        AutoWeaponChange();

                        virtualLookAt = Vector3.zero;

                        RotateWpToTargetPos(targetPositionCorrected);

                        if (weaponPlatformSplitRotation)
                        {
                            // virtualLookAt is where the barrel actually points, at the target's
                            // distance. Its gap from the target becomes the compensation sent to
                            // remote copies.
                            virtualLookAt = weaponPlatformVertical.position + (targetTransform.position - weaponPlatformVertical.position).magnitude * (weaponPlatformVertical.forward);
                        }
                        else
                        {
                            virtualLookAt = weaponPlatformHorizontal.position + (targetTransform.position - weaponPlatformHorizontal.position).magnitude * (weaponPlatformHorizontal.forward);
                        }

                        //I saw the target
                        if (Mathf.Abs(angleToTarget) < angelToShoot)
                        {
                            // Reached when the angle left after RotateWpToTargetPos is under
                            // angelToShoot degrees.
                            StartFire(true);
                        }
                        else
                        {
                            StartFire(false);
                        }


                        // Publishes the id that FindNewTarget recorded, so remote copies aim at
                        // the same character.
                        SetTargetId(lookAtActorId);
                        networkAgent.LookAtTargetIdCompensationV3 = targetTransform.position - virtualLookAt;
                    }
                    else
                    {
                        calculateDirection = false;

                        StartFire(false);

                        ResetTargetId();

                        //Make protector follow enemies
                        if (protectableObjectTransform == null)
                        {
                            // With no movement since the last frame, the platform's own forward is
                            // used instead, so the normalized direction is never zero.
                            if (myMovingDirection == Vector3.zero)
                                myMovingDirection = weaponPlatformHorizontal.forward;

                            // Aim point one unit ahead in the direction of travel, or along the
                            // followed object's forward below.
                            targetPositionCorrected = weaponPlatformHorizontal.position + myMovingDirection.normalized;
                        }
                        else
                        {
                            targetPositionCorrected = weaponPlatformHorizontal.position + protectableObjectTransform.forward;
                        }

                        if (weaponPlatformSplitRotation)
                        {
                            // Projects the aim point onto the plane through the horizontal pivot,
                            // so the yaw turn ignores height while the vertical part eases back to
                            // its rest pose.
                            distanceToPlane = Vector3.Dot(weaponPlatformBase.up, targetPositionCorrected - weaponPlatformHorizontal.position);
                            planePoint = targetPositionCorrected - weaponPlatformBase.up * distanceToPlane;
                            qWPhorizontal = Quaternion.LookRotation(planePoint - weaponPlatformHorizontal.position, weaponPlatformBase.up);
                            v3 = new Vector3(0, distanceToPlane, (planePoint - weaponPlatformVertical.position).magnitude);

                            weaponPlatformHorizontal.rotation = Quaternion.RotateTowards(weaponPlatformHorizontal.rotation, qWPhorizontal, (rotationSpeed) * Time.deltaTime);
                            if (weaponPlatformSplitRotation)
                                weaponPlatformVertical.localRotation = Quaternion.Lerp(weaponPlatformVertical.localRotation, Quaternion.identity, Time.deltaTime * 5f);
                        }
                        else
                            if (protectableObjectTransform == null)
                        {
                            weaponPlatformHorizontal.forward = Vector3.Lerp(weaponPlatformHorizontal.forward, myMovingDirection.normalized, Time.deltaTime * rotationSpeedNoTarget * 0.1f);
                        }
                        else
                        {
                            weaponPlatformHorizontal.rotation = Quaternion.Slerp(weaponPlatformHorizontal.rotation, protectableObjectTransform.rotation, Time.deltaTime * 5f);
                        }

                    }
                }

                // The owner publishes the platform angles every frame for remote copies. With a
                // single part, both angles come from the horizontal part.
                if (networkAgent != null)
                {
                    if (weaponPlatformSplitRotation)
                    {
                        networkAgent.WeaponPlatformVerticalRotation = weaponPlatformVertical.localEulerAngles.x;
                        networkAgent.WeaponPlatformHorizontallRotation = weaponPlatformHorizontal.localEulerAngles.y;
                    }
                    else
                    {
                        networkAgent.WeaponPlatformVerticalRotation = weaponPlatformHorizontal.localEulerAngles.x;
                        networkAgent.WeaponPlatformHorizontallRotation = weaponPlatformHorizontal.localEulerAngles.y;
                    }

                    // When factLookAt exists, its local position is what gets sent as the
                    // compensation at the end of the frame.
                    if (factLookAt != null)
                        networkAgent.LookAtTargetIdCompensationV3 = factLookAt.localPosition;
                }
            }
        }
    }

    /// <summary>
    /// Turns the platform one frame's step toward a world point and leaves the remaining angle in
    /// angleToTarget for the fire check in AimCooldown.
    /// </summary>
    void RotateWpToTargetPos(Vector3 _targetCoordinates)
    {
        // Remote copies turn 50 times faster so they keep up with the owner's published aim.
        speedCoeff = localControl ? 1f : 50f;

        if (weaponPlatformSplitRotation)
        {
            directionToTarget = (_targetCoordinates - weaponPlatformVertical.position).normalized;
            rotationToTarget = Quaternion.LookRotation(directionToTarget, weaponPlatformVertical.up);
            // The remaining angle is measured on the vertical part, which carries both yaw and
            // pitch.
            angleToTarget = Quaternion.Angle(weaponPlatformVertical.rotation, rotationToTarget);

            distanceToPlane = Vector3.Dot(weaponPlatformBase.up, _targetCoordinates - weaponPlatformHorizontal.position);
            planePoint = _targetCoordinates - weaponPlatformBase.up * distanceToPlane;
            qWPhorizontal = Quaternion.LookRotation(planePoint - weaponPlatformHorizontal.position, weaponPlatformBase.up);
            // v3 holds the height above the horizontal distance, so LookRotation(v3) tilts by
            // atan(height/distance). A point 10 units up and 10 units out gives 45 degrees.
            v3 = new Vector3(0, distanceToPlane, (planePoint - weaponPlatformVertical.position).magnitude);
            qWPVertical = Quaternion.LookRotation(v3);

            weaponPlatformHorizontal.rotation = Quaternion.RotateTowards(weaponPlatformHorizontal.rotation, qWPhorizontal, (rotationSpeed) * Time.deltaTime * speedCoeff);
            // Pitch goals more than 45 degrees from the pose captured in OnEnable are not applied;
            // yaw still turns.
            if (Quaternion.Angle(qWPVerticalStart, qWPVertical) <= 45f)
                weaponPlatformVertical.localRotation = Quaternion.RotateTowards(weaponPlatformVertical.localRotation, qWPVertical, (rotationSpeed) * Time.deltaTime * speedCoeff);
        }
        else //simple auto
        {
            // Flattening the goal to the platform's height keeps the platform level.
            if (rotateOnlyHorizontal)
                _targetCoordinates.y = weaponPlatformHorizontal.position.y;
            
            directionToTarget = (_targetCoordinates - weaponPlatformHorizontal.position);
            rotationToTarget = Quaternion.LookRotation(directionToTarget);

            angleToTarget = Quaternion.Angle(weaponPlatformHorizontal.rotation, rotationToTarget);
            // Turn time grows more slowly than the angle. With 64 degrees to go and
            // rotationSpeedCorrect 20, 64^0.7 ≈ 18.4, giving about 0.92 s.
            timeToComplete = Mathf.Pow(angleToTarget, 0.7f) / (rotationSpeedCorrect * speedCoeff);


            // Fraction of the turn done this frame, capped at 1; at deltaTime 0.02 that is about
            // 2.2%. An angle of 0 makes timeToComplete 0 and the fraction 1.
            donePercentage = Mathf.Min(1F, (Time.deltaTime) / timeToComplete);
            weaponPlatformHorizontal.rotation = Quaternion.Slerp(weaponPlatformHorizontal.rotation, rotationToTarget, donePercentage);
        }
    }
    #endregion

    //====================================================================================================================================
    //                                                        Ai AUXILIARY
    //====================================================================================================================================

    #region Ai AUXILIARY

    void AutoWeaponChange()
    {
        if (!autoWeaponChange)
            return;

        // Inside a third of shootRadius (under 10 with a shootRadius of 30), the secondary weapon
        // is used and the platform turns at double rate.
        if (distanceToTarget < shootRadius / 3f)
        {
            rotationSpeedCorrect = rotationSpeedClose;
            if (activeVeaponNum != weaponManager.secondaryWeaponNum)
            {
                WeaponChange(weaponManager.secondaryWeaponNum);
            }
            // Reads the weapon number back from the NetworkAgent after any switch.
            activeVeaponNum = networkAgent.ActiveVeaponNum;
        }
        else
        {
            rotationSpeedCorrect = rotationSpeedFar;
            if (activeVeaponNum != weaponManager.primaryWeaponNum)
            {
                WeaponChange(weaponManager.primaryWeaponNum);
            }
            activeVeaponNum = networkAgent.ActiveVeaponNum;
        }
    }


    void SetTargetPosition()
    {
        // The random aim offset is rolled here once per call, so it changes at the think pace
        // rather than every frame.
        if (accuracy < 1)
        {
            accuracyCoeff = (1 - accuracy);
            accuracyCoefficient = new Vector3(
                 UnityEngine.Random.Range(-accuracyCoeff, accuracyCoeff),
                 UnityEngine.Random.Range(-accuracyCoeff, accuracyCoeff),
                 UnityEngine.Random.Range(-accuracyCoeff, accuracyCoeff));
        }

        // Leaves the agent alone when there is nothing to chase or follow. The offset above is
        // still refreshed.
        if (navMeshAgent == null || (targetTransform == null && protectableObjectTransform == null))
            return;

        if (!navMeshAgent.enabled)
        {
            navMeshAgent.enabled = true;
        }

        if (protectableObjectTransform == null)
        {
            tp = targetPositionCorrectedWalk;

            if (alwaysMove)
            {
                if (canSeeTarget)
                {
                    // When the target is visible, the goal is a point 0.5 to 0.9 of shootRadius
                    // from the predicted target on this unit's side, swung 30 degrees left or
                    // right, so the unit keeps shifting position within range.
                    randomPos = (myTransform.position - targetPositionCorrectedWalk).normalized;
                    randomPos = (randomPos * (shootRadius) * UnityEngine.Random.Range(0.5f, 0.9f));
                    // Random.Range(0, 2) on ints returns 0 or 1, so the sign is -1 or +1.
                    randomRot = 30 * (UnityEngine.Random.Range(0, 2) * 2 - 1);
                    randomPos = (Quaternion.Euler(0, randomRot, 0) * randomPos);
                }
                else
                {
                    randomPos = Vector3.zero;
                }

                tp = tp + randomPos;
            }
            else
            {
                // Stops inside 80 percent of stopRadius when the target is visible. Returning here
                // keeps the old destination.
                if (distanceToTarget < stopRadius * 0.8f && canSeeTarget)
                {
                    navMeshAgent.isStopped = true;
                    return;
                }
                else
                    navMeshAgent.isStopped = false;

                // Within 20 units, the goal moves off the target by half of the vector from here
                // to the target, swung 135 degrees. For a target 10 units away, the goal lies 5
                // units from it, toward this unit and off to one side.
                if (distanceToTarget < 20)
                {
                    randomPos = targetPositionCorrectedWalk - myTransform.position;
                    randomRot = 135 * (UnityEngine.Random.Range(0, 2) * 2 - 1);
                    randomPos = (Quaternion.Euler(0, randomRot, 0) * randomPos);
                    tp = tp + (randomPos / 2);
                }
            }
        }
        else
        {
            // A protector walks to the followed object whether or not it has an enemy.
            navMeshAgent.isStopped = false;
            tp = protectableObjectTransform.position;
        }

        // A NaN goal is not passed to the agent, so the previous destination stays.
        if (float.IsNaN(tp.x))
            return;

        navMeshAgent.SetDestination(tp);
    }

    // Search for a new target
    IEnumerator FindNewTarget()
    {
        // Clears the candidate and id first. targetTransform keeps its old value until a branch
        // below commits the result.
        target = null;
        this.lookAtActorId = -1;

        // The team is read on every search, so a hack that changes TeamIdAi also changes who
        // counts as friend and foe.
        myTeamId = networkAgent.TeamIdAi;
        searchableCharactersSort.Clear();
        if (healer)
        {
            // A score must beat this value, so only scores under 1 are accepted.
            float hltemp = 1;

            // The healer overwrites the public scanRadius: shootRadius while it follows someone,
            // otherwise 25.
            if (protectableObjectTransform != null)
                scanRadius = shootRadius;
            else
                scanRadius = 25;

            for (int i = 0; i < searchableCharacters.Count; i++)
            {
                searchableCharacter = searchableCharacters[i];
                if (searchableCharacter.scTransform == myTransform)
                    continue;

                if (searchableCharacter.scTeamId != myTeamId)
                    continue;

                distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);

                if (distance > scanRadius)
                    continue;

                float actualHp = searchableCharacter.csCharacterStats.currentHealth / searchableCharacter.csCharacterStats.maxHealth;

                // Allies at full health or above are skipped.
                if (actualHp >= 1)
                    continue;

                // Divides the health share by 1 + tan(90° × (1 - d/r)). At the edge the tangent is
                // 0 and the score is the health share; at half the radius the tangent is 1 and the
                // score halves; closer in it drops toward 0, so nearer allies win.
                actualHp /= 1f + Mathf.Tan((Mathf.PI / 2f) * (1f - (distance / scanRadius)));

                if (searchableCharacter.scIsPlayer || searchableCharacter.scIsBase)
                {
                    // Cubing a share below 1 lowers it, which favours players and bases: 0.5
                    // becomes 0.125.
                    actualHp = Mathf.Pow(actualHp, 3);
                }

                if (actualHp >= hltemp)
                    continue;

                targetSearchabelCharacter = searchableCharacter;
                hltemp = actualHp;
                target = searchableCharacter.scTransform;
                this.lookAtActorId = searchableCharacter.characterId;
            }

            if (target != null)
                targetBounds = targetSearchabelCharacter.scBounds;

            // Commits the lowest score, or null when no ally qualified.
            targetTransform = target;

            yield break;
        }


        //Not healer:
        targetDistance = scanRadius;

        // Skips itself, teammates and invisible characters.
        for (int index = 0; index < searchableCharacters.Count; index++)
        {
            searchableCharacter = searchableCharacters[index];

            if (searchableCharacter.scTransform == myTransform || 
                searchableCharacter.scTeamId == myTeamId || 
                searchableCharacter.IsInvisible)
                continue;

            distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);

            if (distance > scanRadius)
                continue;

            // Buildings count double their distance in the advanced sort, so a building 10 away
            // ranks with a unit 20 away. The closest pick below uses raw distance.
            if (searchableCharacter.searchableCharacterType == SearchableCharacter.SearchableCharacterType.Building)
                searchableCharacter.targetPriority = distance*2;
            else
                searchableCharacter.targetPriority = distance;

            searchableCharactersSort.Add(searchableCharacter);

            //closest target is priority (without advanced AI)
            if (distance < targetDistance)
            {
                targetSearchabelCharacter = searchableCharacter;
                targetDistance = distance;
                target = searchableCharacter.scTransform;
                this.lookAtActorId = searchableCharacter.characterId;
            }
        }

        // no enemies found
        if (searchableCharactersSort.Count == 0)
        {
            targetTransform = null;
            lookAtActorId = -1;
            yield break;
        }

        // targetDistance starts at scanRadius and only decreases, so it is still scanRadius when
        // nothing was nearer: no target then.
        if (targetDistance >= scanRadius)
        {
            targetTransform = null;
            lookAtActorId = -1;
            yield break;
        }

        //Distant target - stop looking
        if (targetDistance > 50)
        {
            // Beyond 50 units, the closest enemy is taken without a visibility check.
            targetBounds = targetSearchabelCharacter.scBounds;
            targetTransform = target;

            yield break;
        }

        //Not advanced ai, no reason for serching for another target:
        if (!advancedAi)
        {
            targetBounds = targetSearchabelCharacter.scBounds;
            targetTransform = target;

            yield break;
        }

        //adanced ai - cheking for another faster targets:
        searchableCharactersSort.Sort(
            delegate (SearchableCharacter sc1, SearchableCharacter sc2)
            {
                // Ascending order, so the lowest priority value is checked first.
                return sc1.targetPriority.CompareTo(sc2.targetPriority);
            }
        );

        for (int index = 0; index < searchableCharactersSort.Count; index++)
        {
            searchableCharacter = searchableCharactersSort[index];

            // Takes the first visible enemy in priority order. There is one raycast per frame, so
            // a long list spreads over several frames while the rest of the AI acts on the
            // previous targetTransform.
            if (searchableCharacter != null && CanSeeTarget(searchableCharacter.scTransform))
            {
                targetTransform = searchableCharacter.scTransform;
                this.lookAtActorId = searchableCharacter.characterId;
                targetBounds = searchableCharacter.scBounds;
                yield break;
            }

            //without cooldowns serching is a total resource consuming
            yield return null;
        }

        //fastest target isn't visible or not else enemies around, atack closest enemy:
        targetTransform = target;
        // The search returned above when no enemy lay within scanRadius, so
        // targetSearchabelCharacter is the closest one found.
        targetBounds = targetSearchabelCharacter.scBounds;

        yield break;
    }
    
    /// Hack the robot
    public void Hack(int hackerId, float hackDuration)
    {
        // Only the owning machine runs the hack.
        if (!localControl)
            return;

        StartCoroutine(HackCoroutine(hackerId, hackDuration));
    }

    IEnumerator HackCoroutine(int hackerId, float hackDuration)
    {
        // Marks the agent as hacked and sets its team to hackerId, which the next FindNewTarget
        // reads.
        networkAgent.Hacked = true;
        networkAgent.TeamIdAi = hackerId;

        // A protector stops protecting during the hack, and its flag is kept in isProtectorTemp so
        // OnDisable can restore it.
        isProtectorTemp = protector;
        if (isProtectorTemp)
        {
            protector = false;
            protectableObjectTransform = null;
        }


        float hackTime = 0;
        // Counts scaled frame time, so pausing time also pauses the hack.
        while (hackTime < hackDuration)
        {
            hackTime += Time.deltaTime;

            yield return null;
        }

        protector = isProtectorTemp;
        isProtectorTemp = false;
        networkAgent.Hacked = false;
    }
    #endregion

    //====================================================================================================================================
    //                                                         Ai LOcator
    //====================================================================================================================================

    #region Ai LOcator

    /// <summary>
    /// Search the own player (or its drone formation position) to follow and protect
    /// </summary>
    /// <returns></returns>
    Transform FindProtectableTarget()
    {
        // A local of its own: the field target belongs to a target search that may still be
        // iterating over frames and would take the followed object as its enemy.
        Transform target = null;

        // Without a NetworkAgent there is no owner to match, so nothing is followed.
        if (networkAgent == null)
            return null;

        myPlayerId = networkAgent.PlayerId;
        // Refreshes the shared list reference from CharacterStats before scanning.
        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++)
        {

            searchableCharacter = searchableCharacters[i];

            if (searchableCharacter.scTransform == myTransform)
                continue;

            // Only the player character with this unit's player id qualifies.
            if (!searchableCharacter.scIsPlayer || searchableCharacter.scPlayerId != myPlayerId)
                continue;
            
            // Prefers this unit's slot in the owner's drone formation, and falls back to the owner
            // itself when no slot is returned.
            try
            {
                dph = searchableCharacter.GetComponent<ComponentFinder>().DroneFormationHelper();
                target = dph.getFormationPosition(myTransform);
                if(target == null)
                {
                    target = searchableCharacter.scTransform;
                }
            }
            catch
            {
                // Any exception, such as a missing ComponentFinder, also falls back to following
                // the owner.
                target = searchableCharacter.scTransform;
            }
            // Stops at the first matching player.
            break;
        }
        
        return target;
    }

    bool CanSeeTarget(Transform _target)
    {

        // True only when the first thing the eye-point ray hits within 100 units is the target's
        // transform. A nearer obstacle, a target beyond 100 units, or a hit reported on another
        // transform all count as not seen.
        if (Physics.Raycast(this.eyePoint.position, _target.position - this.eyePoint.position, out hit, 100, layerMask))
        {
            if (hit.transform == _target)
                return true;

            return false;
        }

        return false;
    }

    #endregion

    //====================================================================================================================================
    //                                                         Ai Weapon
    //====================================================================================================================================

    #region Ai Weapon
    void StartFire(bool fire)
    {
        // Repeated requests for the same state are dropped, so the per-frame calls from
        // AimCooldown reach the weapon manager only on a change.
        if (shooting == fire)
            return;

        shooting = fire;

        weaponManager.StartFire(fire);
    }

    /// <summary>
    /// Also serves as the ArmoryManager event handler. It rereads the active number and shell speed
    /// so GetFuturePosition leads with the new weapon's speed.
    /// </summary>
    public void WeaponChange(int weaponNum)
    {
        weaponManager.WeaponChange(weaponNum);

        activeVeaponNum = weaponManager.ActiveWeaponNum;
        shellSpeed = weaponManager.ShellSpeed;
    }

    /// subscribe to armory event
    void SubscribeArmoryEvent(bool subScribe)
    {
        // Subscribe and unsubscribe must pair up. OnDisable unsubscribes every time, and
        // FindNetworkAgent subscribes only for autopilot units.
        if (subScribe)
            ArmoryManager.OnSelectWeaponEvent += this.WeaponChange;
        else
            ArmoryManager.OnSelectWeaponEvent -= this.WeaponChange;
    }

    #endregion


    //====================================================================================================================================
    //                                                         Ai HELPERS
    //====================================================================================================================================

    private Vector3 NormVector(Vector3 source)
    {
        // Wraps x and y into -180..180 with a single correction each (270 becomes -90) and drops
        // z.
        x = source.x;
        y = source.y;

        if (x < -180)
            x += 360;
        else
            if (x > 180)
            x -= 360;

        if (y < -180)
            y += 360;
        else
            if (y > 180)
            y -= 360;

        return (new Vector3(x, y, 0));
    }

    private void SetTargetId(int _targetId)
    {
        this.lookAtActorId = _targetId;
        // Keeps the local id and the networked id in step.
        networkAgent.LookAtTargetId = _targetId;
    }

    private void ResetTargetId()
    {
        // Returns early when the agent already shows no target, so per-frame calls don't resend
        // it.
        if (networkAgent.LookAtTargetId == -1)
            return;

        this.lookAtActorId = -1;
        networkAgent.LookAtTargetId = -1;
        networkAgent.LookAtTargetIdCompensationV3 = Vector3.zero;
    }
    //====================================================================================================================================
    //                                                         Ai NetWork
    //====================================================================================================================================

    #region Ai NetWork
    IEnumerator FindNetworkAgent()
    {
        yield return null; yield return null; // to wait finds NA in populating

        // Units without a NetworkAgent run locally.
        networkAgent = transform.GetComponent<NetworkAgent>();

        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = true; // no NA - single mode
        }


        if (localControl)//local
        {
            if (navMeshAgent != null)
            {
                NavMeshHit hit;
                // Find closest position on NavMesh and position clamped to it
                if (NavMesh.SamplePosition(gameObject.transform.position, out hit, 500, NavMesh.AllAreas))
                {
                    // Snaps to the NavMesh within 500 units, without adding baseOffset.
                    gameObject.transform.position = hit.position;
                }
                else
                {
                    Debug.LogError("Could not find position on NavMesh!");
                }

                navMeshAgent.enabled = false;
                navMeshAgent.enabled = true;
            }

            // Only locally controlled units think and move.
            thinkCoroutine = StartCoroutine(ThinkCoroutine());

            if(protector)
            {
                SetDroneMode(DroneModeControl.DefenceMode);
            }
        }
        
        // The aim loop runs for both local and remote units.
        StartCoroutine(AimCooldown());

        PlayerController pc = GetComponent<PlayerController>();
        // autoPilot means a PlayerController exists but is not active. Only then does the unit
        // follow armory weapon selections.
        bool autoPilot = pc != null && !pc.isActiveAndEnabled;
        
        weaponManager.InitializePlayerWeaponManager(false, autoPilot);
        // Caches the shell speed for the lead calculation in GetFuturePosition.
        shellSpeed = weaponManager.ShellSpeed;

        if (autoPilot)
        {
            SubscribeArmoryEvent(true);
        }
    }

	private void OnEnable()
    {
        if (navMeshAgent != null)
        {
            // Restores the speed cap and base from the NavMeshAgent speed that Awake read.
            myMaxSpeed = originalMovingSpeed;
            regularMovingSpeed = myMaxSpeed;
        }
        else
        {
            this.originalMovingSpeed = 0;
            this.regularMovingSpeed = 0;
        }
 
        // The close rate doubles the turning speed. The no-target rate is capped at 25.
        rotationSpeedFar = rotationSpeed;
        rotationSpeedClose = rotationSpeed * 2f;
        rotationSpeedCorrect = rotationSpeedFar;
        rotationSpeedNoTarget = Mathf.Min(rotationSpeed, 25);
        
        this.target = null;
        this.targetTransform = null;

        canSeeTarget = false;

        StartCoroutine(FindNetworkAgent());

        // A stopRadius of 0 means stop at shootRadius.
        if (stopRadius == 0) { stopRadius = shootRadius; }

        if (weaponPlatformSplitRotation)
            qWPVerticalStart = weaponPlatformVertical.transform.localRotation;

        // Units with a shootRadius of 5 or less re-search after fewer think cycles.
        maxFindNewTargetIterations = shootRadius <= 5 ? 1 : 3;
    }

	private void OnDisable()
    {
        // Clears targets so that a re-enable starts from a fresh search.
        targetTransform = null;
        protectableObjectTransform = null;

        if (findNewTargetCoroutine != null)
            StopCoroutine(findNewTargetCoroutine);

        // Stops think, aim, hack and search loops alike; a hack interrupted here ends here, so
        // Hacked is cleared and protector restored.
        StopAllCoroutines();

        if (isProtectorTemp)
            protector = true;
        isProtectorTemp = false;

        // Unsubscribing happens whether or not FindNetworkAgent subscribed.
        SubscribeArmoryEvent(false);

        // Sends the stop only if shooting was on.
        StartFire(false);

        if (networkAgent != null)
        {
            networkAgent.Shooting = false;
            networkAgent.Hacked = false;
        }

        if (navMeshAgent != null)
        {
            if (navMeshAgent.isActiveAndEnabled)
            {
                // Stops the agent only while it is active and enabled, then resets the speed cap
                // to the original value.
                this.navMeshAgent.isStopped = true;
            }
            myMaxSpeed = originalMovingSpeed;
            this.regularMovingSpeed = myMaxSpeed;

        }

        // Parks the false look-at point 50 units ahead, the same idle distance used elsewhere.
        if (factLookAt != null)
            factLookAt.localPosition = new Vector3(0, 0, 50f);
    }
    #endregion


    #region FindObject

    void FindComponents()
    {

        this.myTransform = GetComponent<Transform>();
        // navMeshAgent may be null; every user of it checks for that.
        this.navMeshAgent = myTransform.GetComponent<NavMeshAgent>();

        this.cf = GetComponent<ComponentFinder>();
        this.weaponPlatformHorizontal = cf.WeaponPlatformHorizontal();
        this.weaponPlatformVertical = cf.WeaponPlatformVertical();
        this.factLookAt = cf.FactLookAt();
        // The base is the parent of the horizontal part, and its up axis defines yaw.
        this.weaponPlatformBase = weaponPlatformHorizontal.parent;
        this.eyePoint = cf.EyePoint();

        this.weaponManager = GetComponent<WeaponManager>();

        // The split aim is chosen once here, based on whether a vertical part exists.
        this.weaponPlatformSplitRotation = weaponPlatformVertical != null;

        this.searchableCharacters = CharacterStats.searhableCharacters;
        if (navMeshAgent != null)
        {
            // This agent speed becomes the reference for every later speed change.
            originalMovingSpeed = navMeshAgent.speed;
        }
        else
        {
            originalMovingSpeed = 0;
        }
    }
    //====================================================================================================================================
    #endregion
}
