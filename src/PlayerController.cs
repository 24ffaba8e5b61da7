/*
 * Runs a player combat character each frame: it reads movement and look input, moves the
 * transform, turns the look pivots and the weapon platform, and turns fire intent into
 * WeaponManager calls. When there is no NetworkAgent, or the agent reports local control, Update
 * runs Moving, Turning and Shooting and publishes the weapon platform angles to the agent. Remote
 * copies instead apply the replicated angles, look target id, weapon number and sprint flag. After
 * FindNetworkAgent has waited two frames, a CheckDistance coroutine starts for local control; it
 * raycasts and scans CharacterStats.searhableCharacters to pick an enemy target, which feeds aim
 * assist in Turning, the aiming timer and the auto-fire coroutine. Movement and turn speeds come
 * from UpdatePlayerSpeed, which combines the weapon, effect and zoom coefficients and is rerun
 * whenever one of them changes.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using TerraKnightForce;
using UnityStandardAssets.CrossPlatformInput;


/// <summary>
/// WeaponManager component HAVE TO BE ATTACHED to the player GameObject!
/// </summary>
public class PlayerController : TKFCharacterController
{
    /// <summary>
    /// Holds the flag CheckDistance reads on each pass; while it is false, a running auto-shoot
    /// coroutine is stopped there and no new one starts.
    /// </summary>
    public bool AutoFireSetting {
        get { return autoFireSetting; }
        set {
            autoFireSetting = value;
        }
    }

    /// <summary>
    /// The getter reports the user setting only while neither disabling flag is set. The setter
    /// also recomputes aimAssistFact, which is the flag Turning actually tests. Example: setting
    /// true while weaponDisableAimAssist is true reads back false and leaves aimAssistFact false.
    /// </summary>
    public bool AimAssistSetting
    {
		get { return (!tempDisableAimAssist) && (!weaponDisableAimAssist) && aimAssistSetting; }
        set {
            aimAssistSetting = value;
            if(tempDisableAimAssist || weaponDisableAimAssist) {
                aimAssistFact = false;
            }
            else {
                aimAssistFact = aimAssistSetting;
            }
        }
    }

    /// <summary>
    /// Besides recomputing aimAssistFact, this swaps canSeeLayers, the layer mask used by both
    /// raycasts in CheckDistance. When the flag is cleared it goes through AimAssistSetting, so the
    /// weapon-level disable still applies.
    /// </summary>
    public bool TempDisableAimAssist
    {
		get { return tempDisableAimAssist; }
        set
        {
            tempDisableAimAssist = value;

            if (tempDisableAimAssist)
            {
                // Layer mask for the raycasts while the temporary disable is on.
                canSeeLayers = 769;
            }
            else
            {
                canSeeLayers = 525057;
            }

            if (tempDisableAimAssist)
            {
                aimAssistFact = false;
            }
            else
            {
                aimAssistFact = AimAssistSetting;
            }
        }
    }

    /// <summary>
    /// WeaponChangeFeedback sets this from weaponManager.DisableAutoAim after each weapon change;
    /// clearing it restores aimAssistFact from the combined getter.
    /// </summary>
    public bool WeaponDisableAimAssist
    {
        get { return weaponDisableAimAssist; }
        set
        {
            weaponDisableAimAssist = value;

            if (weaponDisableAimAssist)
            {
                aimAssistFact = false;
            }
            else
            {
                aimAssistFact = AimAssistSetting;
            }
        }
    }

    /// <summary>
    /// Yaw pivot; Moving turns the input by its world y angle, so movement follows where the player
    /// looks.
    /// </summary>
    public Transform LookControlHorizontal;
    /// <summary>
    /// Pitch pivot; its forward is the direction of the line-of-sight raycast in CheckDistance.
    /// </summary>
    public Transform LookControlVertical;
    public Transform strafeTransform;

    public float acceleration = 10f;
    public float rotationSpeedX = 1f;
    public float rotationSpeedY = 1f;

    /// <summary>
    /// Used as a fixed Slerp fraction per frame in Turning, not scaled by Time.deltaTime, so 0.4
    /// covers 40% of the remaining turn each frame.
    /// </summary>
    public float rotationSmoothCoef = 0.4f;

    /// <summary>
    /// Degrees from camera forward within which the fallback scan in CheckDistance accepts
    /// candidates.
    /// </summary>
    private float autoLockAngle = 7f;

    private bool targetIsFriendly = false;
    private bool targetIsInSight = false;

    /// <summary>
    /// Set each frame by Moving and possibly vetoed by CheckSprintMode before it is copied to
    /// sprint.
    /// </summary>
    private bool sprintControlIntention = false;
    [SerializeField] private bool sprint = false;
    [SerializeField] private bool zoomed = false;
    /// <summary>
    /// Held-fire intent from the WeaponFireAuto button event; Shooting ORs it with
    /// shootingIntentionAuto, which AutoShootingCor writes.
    /// </summary>
    [SerializeField] private bool shootingIntentionManual = false;
    [SerializeField] private bool shootingIntentionAuto = false;
    [SerializeField] private bool actionRunning = false;
    /// <summary>
    /// Mirrors the last value passed to weaponManager.StartFire, so StartFire only calls the
    /// manager when the state changes; IsShooting exposes it.
    /// </summary>
    [SerializeField] private bool shootingFact = false;
    [SerializeField] private bool turning = false;
    [SerializeField] private bool aimAssistSetting = false;
    [SerializeField] private bool tempDisableAimAssist = false;
    [SerializeField] private bool weaponDisableAimAssist = false;
    /// <summary>
    /// The aim-assist flag Turning checks, kept in step by the three aim-assist property setters.
    /// </summary>
    [SerializeField] private bool aimAssistFact = false;
    [SerializeField] private bool autoFireSetting = true;
    /// <summary>
    /// Latches true the first time gamepad stick input passes the threshold in Moving; it enables
    /// the gamepad weapon buttons in Shooting, and nothing here sets it back to false.
    /// </summary>
    [SerializeField] private bool useGamepad = false;

    /// <summary>
    /// Effect, zoom and weapon coefficients are multiplied in UpdatePlayerSpeed; 1 means no change,
    /// and zooming uses 0.4.
    /// </summary>
    [SerializeField] private float effectSpeedCoeff = 1f;
    [SerializeField] private float zoomSpeedCoeff = 1f;
    [SerializeField] private float weaponSpeedCoeff = 1f;
    private float speedRecoilCoeff = 1f;

    /// <summary>
    /// Current target. CheckDistance sets it on the local player; on remote copies Update looks it
    /// up from the replicated actor id.
    /// </summary>
    [SerializeField] private Transform targetTransform;
    private Transform cameraPosTransform;
    /// <summary>
    /// Updated only in the non-assist branch of Turning, so assist starts one frame after a target
    /// appears and pauses for a frame whenever the target changes.
    /// </summary>
    private Transform targetTransformFrameAgo;

    private Quaternion weaponPlatformRotation = Quaternion.identity;

    /// <summary>
    /// controlLookAt is pushed along local z to the target distance by CheckDistance; factLookAt
    /// copies it locally and is placed on the target for remote copies.
    /// </summary>
    private Transform controlLookAt;
    private Transform factLookAt;

    private bool localControl = false;

    // MAIN STATUSES
    private int lastActiveVeaponNum = -999;
    /// <summary>
    /// For remote copies this is read from the agent each frame, and a change triggers
    /// WeaponChange.
    /// </summary>
    [SerializeField] private int activeVeaponNum;
    private bool activeShootingState = false;

    private bool touchPadTouched = false;

    /// <summary>
    /// True when ComponentFinder provides a separate vertical platform transform, so pitch and yaw
    /// go to different transforms.
    /// </summary>
    private bool weaponPlatformSplitRotation = false;
    private bool aimingCorRunning = false;
    private bool aimed = false;
    /// <summary>
    /// Replicated through the agent; -1 means no target. lookAtActorIdFrameAgo limits the remote
    /// list search to frames where the id changes.
    /// </summary>
    [SerializeField] private int lookAtActorId = 0;
    private int lookAtActorIdFrameAgo = 0;
    private SearchableCharacter searchableCharacter;
    private Coroutine aimingCor;
    private Coroutine autoShootingCor;

    private bool autoShootCorRunning = false;

    private bool targetIsTooFar = false;

    /// <summary>
    /// Refers to the shared static list on CharacterStats rather than a private copy.
    /// </summary>
    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();

    private float weaponPlatformVerticalAngle;
    private float weaponPlatformHorizontalAngle;

    /// <summary>
    /// Copied from the NavMeshAgent speed in FindComponents; it is the full sprint speed and the
    /// base for all speed derivations.
    /// </summary>
    private float maxPlayerSpeed;
    private float gravityCoeff;

    public float MaxSpeed
    {
        get { return maxPlayerSpeed; }
    }

    [SerializeField] private float resultMovingSpeed;
    [SerializeField] private float controlMovingSpeed;
    [SerializeField] private float resultRotationSpeedX;
    [SerializeField] private float resultRotationSpeedY;
    [SerializeField] private float resultSpeedCoeff;

    /// <summary>
    /// Distance from the weapon platform to the point the player controls the view toward.
    /// </summary>
    public float LookAtDistance
    {
        get { return Vector3.Distance(controlLookAt.position, weaponPlatformHorizontal.position); }
    }

    /// <summary>
    /// Setting true calls StartFire(false) at once, and StartFire keeps vetoing fire while it stays
    /// true.
    /// </summary>
    public bool ActionRunning
    {
		get { return actionRunning; }
        set {
            actionRunning = value;

            if (actionRunning) {
                StartFire(false);
            }
        }
    }

    private float startHorizontalLookAngle;
    private float horizontalLookAngle;
    private float verticalLookAngle;

    private Transform weaponPlatformBase;
    private Transform weaponPlatformHorizontal;
    private Transform weaponPlatformVertical;
    private Transform bonusField;

    private CharacterStats characterStats;
    private CameraPositionController cameraPositionController;

    /// <summary>
    /// Measured in units per second from actual movement each frame; VisualizeRecoil scales recoil
    /// by it.
    /// </summary>
    public float linearMovingSpeed = 0;

    private Vector3 currentPos;
    private Vector3 speed;
    private Vector3 goToPos;
    private Vector3 newLookDir;

    /// <summary>
    /// Position at the end of the previous Moving call, used for linearMovingSpeed.
    /// </summary>
    private Vector3 oneFrameAgo;

	private Vector3 direction = new Vector3(0,0,0);
	private Vector3 directionToTarget = new Vector3(0,0,0);
    private Vector3 lookAtPoint;

    private float direction_x;
    private float direction_z;

    private float lookX;
    private float lookY;
    private float lastLookX;
    private float lastLookY;

    private float controlX;
    private float controlY;

    private float distanceToTarget;
    private float realDistanceToTarget;

    private Vector2 deltaV2;
    private Vector2 moveInputDirection;
    /// <summary>
    /// Provides gravitySpeedFactor, added to 1 to scale movement speed each frame.
    /// </summary>
    private MovingMetricsHelper movingMetricsHelper;

    private NavMeshAgent nma;
    private NetworkAgent networkAgent;
    private CollisionChecker collisionChecker;
    private WeaponManager weaponManager;

    private DynamicCrosshair dynamicCrossHair;

    private float distanceToPlane;
    /// <summary>
    /// Time counted by AutoShootingCor before auto fire may begin.
    /// </summary>
    private float autoFireWait = 0f;

    /// <summary>
    /// Angle between aim and target, and the window it is compared with to start or stop auto fire
    /// in CheckDistance.
    /// </summary>
    private float autoAimAngleCorrected;
    private float autoAimAngleLimitCorrected;

    private Vector2 joystickInput;
    /// <summary>
    /// Gamepad stick magnitudes below this count as zero.
    /// </summary>
    [SerializeField]
    private float joystickDeadzone = 0.25f;

    /// <summary>
    /// Extra pitch/yaw in degrees from VisualizeRecoil; Turning adds it to the view and eases it
    /// back to zero.
    /// </summary>
    private Vector3 recoilAngle;
    private Vector3 planePoint;
    private Vector3 v3;
    private Quaternion qWPhorizontal;
    private Quaternion qWPVertical;

    /// <summary>
    /// Per-frame look change in degrees as (pitch, yaw, 0), built from the look input delta.
    /// </summary>
    private Vector3 controlDirectionV3;
    private Quaternion targetDirection = Quaternion.identity;
    private Vector3 targetDirectionV3;
    private Vector3 autoAimCompensationV3;
    private Vector3 autoAimDirectionV3;
    private Vector3 resultDirectionV3;
    /// <summary>
    /// Accumulated view angles in degrees, kept within -180..180 by NormVector, with pitch clamped
    /// to ±45.
    /// </summary>
    private Vector3 correctedControlDirectionV3;

    private Shooter shooterScript;

    private Transform myTransform;
    private Transform gunSocket;

    private PlayerAnimationControl animationControl;

    /// <summary>
    /// Shared RaycastHit reused by both raycasts in CheckDistance.
    /// </summary>
    private RaycastHit hit;
    /// <summary>
    /// Starts at 0 but is set by the TempDisableAimAssist assignment in FindComponents before any
    /// raycast runs.
    /// </summary>
    private int canSeeLayers = 0;

    /// <summary>
    /// Scratch values for NormVector.
    /// </summary>
    private float x;
    private float y;

    /// <summary>
    /// Components have to be found here, before OnEnable starts FindNetworkAgent and Start applies
    /// settings.
    /// </summary>
    void Awake()
    {
        FindComponents();
    }

    void Start()
    {
        // Virtual touch look axes are created only for the object PlayerSpawner marks as the
        // active player.
        if (PlayerSpawner.myActivePlayer == gameObject) {
            ObjectFinder.TouchPadLook.CreateVirtualAxes();
        }

        // Stored settings are applied here and replace the default aim-assist value set in
        // FindComponents.
        SetAtoAimSetting(SettingsManager.enableAutoAim);
        SetAtoFireSetting(SettingsManager.enableAutoFire);
        SetLookSensSetting(SettingsManager.lookSensitivity);
    }

    private void SetAtoAimSetting(bool _anbled){
        AimAssistSetting = _anbled;

    }
    private void SetAtoFireSetting(bool _anbled)
    {
        AutoFireSetting = _anbled;
    }

    /// <summary>
    /// Maps sensitivity to look speed: 0 gives 0.25 and 1 gives 0.75. UpdatePlayerSpeed then
    /// rebuilds the effective rotation speeds from these values.
    /// </summary>
    private void SetLookSensSetting(float _sense)
    {
        rotationSpeedX = 0.25f + _sense * 0.5f;
        rotationSpeedY = 0.25f + _sense * 0.5f;
        UpdatePlayerSpeed();

    }

    /// <summary>
    /// Update needs the components found in Awake; networkAgent stays null until FindNetworkAgent
    /// finishes.
    /// </summary>
    void Update()
    {
		// Runs every frame before the local or remote branch.
		weaponManager.CheckFactFireStatus ();

        // Also taken during the first frames, before FindNetworkAgent assigns the agent.
        if (networkAgent == null) { // offline version.
            Moving();
            Turning();
            Shooting();
        }
        else {
            if (localControl) {
                Moving();
                Turning();
                Shooting();

                // With a split platform, pitch comes from the vertical transform; otherwise both
                // angles come from the single horizontal transform.
                if (weaponPlatformSplitRotation) {
                    networkAgent.WeaponPlatformVerticalRotation = weaponPlatformVertical.localEulerAngles.x;
                    networkAgent.WeaponPlatformHorizontallRotation = weaponPlatformHorizontal.localEulerAngles.y;
                }
                else {
                    networkAgent.WeaponPlatformVerticalRotation = weaponPlatformHorizontal.localEulerAngles.x;
                    networkAgent.WeaponPlatformHorizontallRotation = weaponPlatformHorizontal.localEulerAngles.y;
                }
            }
            else {
                

                // Remote copy: no input is read; state comes from the agent.
                lookAtActorId = networkAgent.LookAtTargetId;
                // -1 is the value ResetTargetId publishes for no target, so the replicated angles
                // are used instead of a target.
                if (lookAtActorId == -1) {
                    weaponPlatformHorizontalAngle = networkAgent.WeaponPlatformHorizontallRotation;
                    weaponPlatformVerticalAngle = networkAgent.WeaponPlatformVerticalRotation;

                    if (weaponPlatformSplitRotation) { //For Battleship
                        // Quaternion.Lerp clamps its factor, so at 60 fps 50*deltaTime is about
                        // 0.83 per frame, and at low frame rates it snaps straight to the value.
                        weaponPlatformHorizontal.localRotation = Quaternion.Lerp(weaponPlatformHorizontal.localRotation, Quaternion.Euler(new Vector3(0, weaponPlatformHorizontalAngle, 0)), Time.deltaTime * 50f);
                        weaponPlatformVertical.localRotation = Quaternion.Lerp(weaponPlatformVertical.localRotation, Quaternion.Euler(new Vector3(weaponPlatformVerticalAngle, 0, 0)), Time.deltaTime * 50f);
                    }
                    else {
                        weaponPlatformRotation = Quaternion.Euler(new Vector3(weaponPlatformVerticalAngle, weaponPlatformHorizontalAngle, 0));
                        weaponPlatformHorizontal.localRotation = Quaternion.Lerp(weaponPlatformHorizontal.localRotation, weaponPlatformRotation, Time.deltaTime * 100f);
                    }
                    // Puts the look point 50 units ahead while there is no target.
                    factLookAt.localPosition = new Vector3(0, 0, 50);
                }
                else{        

                    // The list is searched only when the id changes; if no character has that id,
                    // targetTransform stays null until a different id arrives.
                    if(lookAtActorId != lookAtActorIdFrameAgo){
                        targetTransform = null;
                        searchableCharacters = CharacterStats.searhableCharacters;

                        for (int i = 0; i < searchableCharacters.Count; i++) {
                            if (searchableCharacters[i].characterId == lookAtActorId) {
                                targetTransform = searchableCharacters[i].scTransform;
                                break;
                            }
                        }
                        lookAtActorIdFrameAgo = lookAtActorId;
                    }

                    //Look in target, if found
                    if (targetTransform != null) {
                        // Adds the offset the owner publishes in CheckDistance, so the remote copy
                        // aims at the same point near the target, not its pivot.
                        factLookAt.position = targetTransform.position + networkAgent.LookAtTargetIdCompensationV3;

                        // Splits aim into yaw and pitch. distanceToPlane is the look point's
                        // height above the gun socket along the base's up axis, planePoint is its
                        // projection into the base plane, and v3 pairs that height with the
                        // horizontal distance. Example: height 3 and horizontal distance 4 give v3
                        // (0,3,4), a pitch of about 36.9 degrees up.
                        distanceToPlane = Vector3.Dot(weaponPlatformBase.up, factLookAt.position - gunSocket.position);
                        planePoint = factLookAt.position - weaponPlatformBase.up * distanceToPlane;
                        qWPhorizontal = Quaternion.LookRotation(planePoint - gunSocket.position, weaponPlatformBase.up);

                        v3 = new Vector3(0, distanceToPlane, (planePoint - gunSocket.position).magnitude);
                        qWPVertical = Quaternion.LookRotation(v3);

                        weaponPlatformHorizontal.rotation = qWPhorizontal;
                        weaponPlatformVertical.localRotation = qWPVertical;
                    }
                }

                // lastActiveVeaponNum starts at -999, so the first remote frame applies whatever
                // weapon number the agent reports unless that number is -999.
                activeVeaponNum = networkAgent.ActiveVeaponNum;
                if (lastActiveVeaponNum != activeVeaponNum) {
                    WeaponChange(activeVeaponNum);
                    lastActiveVeaponNum = activeVeaponNum;
                }

                // Keeps the remote sprint animation in step with the owner's flag.
                ApplyRemoteSprintMode(networkAgent.Sprint);
            }
        }
    }

    public bool IsShooting
    {
        get { return shootingFact; }
    }

    /// <summary>
    /// Builds a camera-relative move direction from touch or gamepad input, moves the character,
    /// measures the resulting speed and updates sprint state.
    /// </summary>
    private void Moving()
    {
        direction_x = CrossPlatformInputManager.GetAxisRaw("Horizontal");
        direction_z = CrossPlatformInputManager.GetAxisRaw("Vertical");

        // Falls back to the Unity Input axes only when both virtual axes read zero; the vertical
        // axis is negated.
        if (direction_x == 0f && direction_z == 0f) {
            joystickInput = new Vector2(Input.GetAxisRaw("Horizontal"), -Input.GetAxis("Vertical"));
            if (joystickInput.magnitude < joystickDeadzone) {
                joystickInput = Vector2.zero;
            }
            else {
                joystickInput = joystickInput.normalized;
            }
            direction_x = joystickInput.x;
            direction_z = joystickInput.y;

            // Any stick input past 0.1 here latches gamepad mode.
            if (Mathf.Abs(direction_x + direction_z) > 0.1f) {
                useGamepad = true;
            }
        }


        moveInputDirection = new Vector2(direction_x, direction_z);

        // Needs a raw magnitude above 2 within 45 degrees of forward. The gamepad path above
        // yields length 1 or 0, so it cannot meet this; only the CrossPlatformInput values can.
        if (Vector2.Angle(moveInputDirection, Vector2.up) < 45 && moveInputDirection.magnitude > 2f) {
            sprintControlIntention = true;
        }
        else {
            sprintControlIntention = false;
        }
        // Normalising comes after the sprint test so the test sees the raw magnitude.
        if (moveInputDirection.magnitude > 1f) { //Direction Normalize
            moveInputDirection = moveInputDirection.normalized;  
        }

        // Eases the direction toward the input at 5*deltaTime per frame, giving gradual starts and
        // stops.
        direction = Vector3.Lerp(direction, new Vector3(moveInputDirection.x, 0f, moveInputDirection.y), Time.deltaTime * 5f);

        // Turns the input by camera yaw only, so looking up or down does not tilt movement.
        speed = Quaternion.Euler(new Vector3(0, LookControlHorizontal.rotation.eulerAngles.y, 0)) * direction;
        if (speed.magnitude > 1f) { //Speed Normalize.
            speed = speed.normalized;
        }




        currentPos = myTransform.position;
        goToPos = currentPos + speed;
        // resultMovingSpeed is recomputed every frame from controlMovingSpeed, which
        // UpdatePlayerSpeed sets.
        gravityCoeff = 1f + movingMetricsHelper.gravitySpeedFactor;
        resultMovingSpeed = controlMovingSpeed * gravityCoeff;
        // goToPos is at most one unit away. The factor is deltaTime*resultMovingSpeed; for example
        // a speed of 6 at 60 fps gives 0.1.
        myTransform.position = Vector3.Slerp(currentPos, goToPos, Time.deltaTime * resultMovingSpeed); //for crash bug resolving (when character go into an other body and stops - need to use some coefficient to speed).


        // The actual distance moved divided by frame time, so blocked movement reads low even when
        // input is full.
        linearMovingSpeed = ((myTransform.position - oneFrameAgo).magnitude) / Time.deltaTime;

        oneFrameAgo = myTransform.position;
        // Runs after movement so the sprint decision uses this frame's intention.
        CheckSprintMode();
    }


    /// <summary>
    /// Look axes are treated as absolute positions: the change since last frame, times the
    /// effective rotation speed, becomes this frame's pitch and yaw delta. Aim assist then adds its
    /// correction before the view pivots and weapon platform turn.
    /// </summary>
    private void Turning()
    {
        lookX = CrossPlatformInputManager.GetAxisRaw("HorizontalLook");
        lookY = CrossPlatformInputManager.GetAxisRaw("VerticalLook");

        controlX = (lookX - lastLookX) * resultRotationSpeedX;
        controlY = (lookY - lastLookY) * resultRotationSpeedY;

        lastLookX = lookX;
        lastLookY = lookY;

        touchPadTouched = MyTouchPad.touched;

        // Vertical input maps to negative pitch and horizontal input maps to yaw.
        controlDirectionV3 = new Vector3(-controlY, controlX, 0);

        // Assist runs only for a target held since the previous frame, with assist enabled and not
        // sprinting.
        if (targetTransform != null && targetTransform == targetTransformFrameAgo && aimAssistFact && sprint == false) {
            if (weaponPlatformSplitRotation) {
                directionToTarget = targetTransform.position - cameraPosTransform.position; //Vert not is taken in account..
            }
            else {
                directionToTarget = targetTransform.position - cameraPosTransform.position;
            }

            targetDirection = Quaternion.LookRotation(directionToTarget, Vector3.up);
            // Both angles are wrapped so the difference takes the short way round. For example, a
            // view yaw of 170 and a target yaw of -170 give a difference of 340, which wraps to
            // -20.
            targetDirectionV3 = NormVector(targetDirection.eulerAngles);
            autoAimCompensationV3 = NormVector(correctedControlDirectionV3 - targetDirectionV3);

            if (autoAimCompensationV3.magnitude > 0.02f) {

                // Moves the view toward the target at a steady 10 degrees per second whatever the
                // error; at 60 fps that is about 0.17 degrees per frame.
                autoAimDirectionV3 = (-autoAimCompensationV3 * 10f * Time.deltaTime) / autoAimCompensationV3.magnitude;

                // This step is under 0.02 only when the frame time is below 0.002 seconds.
                if (autoAimDirectionV3.magnitude < 0.02f) {
                    autoAimDirectionV3 = Vector3.zero;
                }
            }

        }
        else {
            directionToTarget = weaponPlatformHorizontal.forward;
            targetDirection = weaponPlatformHorizontal.rotation;
            autoAimDirectionV3 = Vector3.zero;
            targetTransformFrameAgo = targetTransform;
        }
        // Recoil decays by 3*deltaTime of its remainder each frame.
        recoilAngle = Vector3.Lerp(recoilAngle, Vector3.zero, Time.deltaTime * 3f);//Recoil Auto decrease..
        correctedControlDirectionV3 += controlDirectionV3 + autoAimDirectionV3;
        correctedControlDirectionV3 = NormVector(correctedControlDirectionV3);
        // Controlled pitch is limited to ±45 degrees; recoil may add up to a total of ±60.
        correctedControlDirectionV3.x = Mathf.Clamp(correctedControlDirectionV3.x, -45f, 45f);

        resultDirectionV3 = correctedControlDirectionV3 + recoilAngle;
        resultDirectionV3.x = Mathf.Clamp(resultDirectionV3.x, -60f, 60f);

        LookControlVertical.localRotation = Quaternion.Slerp(LookControlVertical.localRotation, Quaternion.Euler(resultDirectionV3.x, 0, 0), rotationSmoothCoef);
        LookControlHorizontal.rotation = Quaternion.Slerp(LookControlHorizontal.rotation, Quaternion.Euler(0, resultDirectionV3.y, 0), rotationSmoothCoef);


        // The same plane split as the remote path, here aimed at controlLookAt.
        distanceToPlane = Vector3.Dot(weaponPlatformBase.up, controlLookAt.position - gunSocket.position);
        planePoint = controlLookAt.position - weaponPlatformBase.up * distanceToPlane;
        qWPhorizontal = Quaternion.LookRotation(planePoint - gunSocket.position, weaponPlatformBase.up);
        v3 = new Vector3(0, distanceToPlane, (planePoint - gunSocket.position).magnitude);
        qWPVertical = Quaternion.LookRotation(v3);

        if (sprint == false) {
            // The platform turns at most 200 degrees per second toward the aim.
            weaponPlatformHorizontal.rotation = Quaternion.RotateTowards(weaponPlatformHorizontal.rotation, qWPhorizontal, 200f * Time.deltaTime);
            weaponPlatformVertical.localRotation = Quaternion.RotateTowards(weaponPlatformVertical.localRotation, qWPVertical, 200f * Time.deltaTime);
        }
        else {
			// While sprinting, the platform yaws toward the movement direction and pitch is reset;
			// a zero speed is skipped because LookRotation needs a non-zero vector.
			if( speed != Vector3.zero){
            	weaponPlatformHorizontal.rotation = Quaternion.RotateTowards(weaponPlatformHorizontal.rotation, Quaternion.LookRotation(speed, Vector3.up), 200f * Time.deltaTime);
			}
            weaponPlatformVertical.localRotation =  Quaternion.identity;
        }

    }

    private Vector3 result = Vector3.zero;

    /// <summary>
    /// Wraps x and y once each into -180..180 and drops z. For example, 350 becomes -10 and -200
    /// becomes 160. Inputs beyond ±540 would stay out of range after one step.
    /// </summary>
    private Vector3 NormVector(Vector3 source)
    {
        result = Vector3.zero;
        x = source.x;
        y = source.y;
        x = x >= -180f ? x : x + 360f;
        x = x <= 180f ? x : x - 360f;
        y = y >= -180f ? y : y + 360f;
        y = y <= 180f ? y : y - 360f;
        result = new Vector3(x, y, 0);

        return result;
    }

    /// <summary>
    /// Gamepad buttons pick weapon slots; fire state is then reconciled every frame from both
    /// intentions.
    /// </summary>
    private void Shooting()
    {

        if (useGamepad) {
            if (Input.GetButtonDown("Fire3")) {
                WeaponChange(WeaponManager.WeaponType.Primary);
            }
            if(Input.GetButtonDown("Fire1")) {
                WeaponChange(WeaponManager.WeaponType.Secondary);
            }
            if (Input.GetButtonDown("Fire2")) {
                WeaponChange(WeaponManager.WeaponType.Special);
            }
        }
        StartFire(shootingIntentionManual || shootingIntentionAuto);
    }


    /// <summary>
    /// Pitch rises by a random amount between 0.8 and 1 of recoilForce.y, and yaw shifts by 0.6 to
    /// 1.4 of recoilForce.x. The whole accumulated angle is then scaled by 0.75 when standing
    /// still, rising to 1 at maxPlayerSpeed, and the crosshair grows by a twentieth of the
    /// magnitude.
    /// </summary>
    public void VisualizeRecoil(Vector2 recoilForce)
    {
        recoilAngle = new Vector3(recoilAngle.x - Random.Range(recoilForce.y * 0.8f, recoilForce.y), recoilAngle.y + Random.Range(recoilForce.x * 0.6f, recoilForce.x * 1.4f), 0);
        speedRecoilCoeff = 0.75f + 0.25f*(linearMovingSpeed / maxPlayerSpeed);
        recoilAngle *= speedRecoilCoeff;
        dynamicCrossHair.ChangeSizeTemp(recoilAngle.magnitude / 20);
    }

    public void WeaponFireManual(WeaponManager.WeaponType weaponType)
    {
        Debug.Log("WeaponFireManual");
    }

    /// <summary>
    /// Bound to the held-fire button event; this sets the manual intention, not the auto-fire one.
    /// </summary>
    public void WeaponFireAuto(bool fire)
    {
        shootingIntentionManual = fire;
    }



    /// <summary>
    /// Contact and running actions veto fire. Starting also waits for animationControl.readyToFire;
    /// because Shooting calls this every frame, a refused start is retried on later frames.
    /// Stopping is never held back.
    /// </summary>
    private void StartFire(bool fire)
    {
        if (collisionChecker.IsInContact)
        {
            fire = false;
        }

        if (actionRunning) {
            fire = false;
        }

        if (shootingFact != fire) {
			if (fire) {
				if (animationControl.readyToFire) {
					shootingFact = fire;
					weaponManager.StartFire (fire);
				}
			} else {
				shootingFact = fire;
				weaponManager.StartFire (fire);
			}
		}
    }

    /// <summary>
    /// Toggles zoom from the camera controller's state. Zooming cuts speed and look rate to 0.4;
    /// without a camera controller, only the speed refresh runs.
    /// </summary>
    public void SetZoom()
    {
        if (cameraPositionController != null) {
            if (cameraPositionController.ConrolZoomed) {
                zoomSpeedCoeff = 1f;
                zoomed = false;
                cameraPositionController.SetControlZoom(0);
            }
            else {
                zoomSpeedCoeff = 0.4f;
                zoomed = true;
                cameraPositionController.SetControlZoom(1);
            }
        }
        UpdatePlayerSpeed();
    }

    /// <summary>
    /// Same as the toggle, but sets the zoom state requested.
    /// </summary>
    public void SetZoom(bool _zoom)
    {
        if (cameraPositionController != null) {
            if (!_zoom) {
                zoomSpeedCoeff = 1f;
                zoomed = false;
                cameraPositionController.SetControlZoom(0);
            }
            else {
                zoomSpeedCoeff = 0.4f;
                zoomed = true;
                cameraPositionController.SetControlZoom(1);
            }
        }
        //Update player speed
        UpdatePlayerSpeed();
    }


    /// <summary>
    /// Each speed coefficient setter has to be followed by UpdatePlayerSpeed for the change to take
    /// effect.
    /// </summary>
    public void SetSpeedEffect(float effectPower)
    {
        this.effectSpeedCoeff = effectPower;
        UpdatePlayerSpeed();
    }

    public void SetSpeedWeaponEffect(float effectPower)
    {
        this.weaponSpeedCoeff = effectPower;
        UpdatePlayerSpeed();
    }

    /// <summary>
    /// Manual fire, a running action or zoom cancel sprint. A change is pushed to speed, animation
    /// and the network flag, and an unchanged state returns early to avoid repeated calls.
    /// </summary>
    private void CheckSprintMode()
    {
        if (shootingIntentionManual || actionRunning || zoomed) {
            sprintControlIntention = false;
        }

        if (sprintControlIntention == sprint) {
            return;
        }
        sprint = sprintControlIntention;
        UpdatePlayerSpeed();
        animationControl.SetSprint(sprint, true);
        if (networkAgent != null) {
            networkAgent.Sprint = sprint;
        }
    }
    /// <summary>
    /// Remote copies update only the animation; speed is not recalculated because they do not run
    /// Moving.
    /// </summary>
    private void ApplyRemoteSprintMode(bool _sprint)
    {
        if(_sprint != sprint) {
            sprint = _sprint;
            animationControl.SetSprint(sprint, true);
        }
    }

    /// <summary>
    /// Example: maxPlayerSpeed 8 with zoom 0.4 gives a coefficient of 0.4, a move speed of
    /// 8*0.75*0.4 = 2.4, and rotation 1*0.4 = 0.4, which stays above the 0.25 floor. Sprint then
    /// overrides with full speed, ignoring zoom (8), and halves the base rotation without that
    /// floor.
    /// </summary>
    private void UpdatePlayerSpeed()
    {
		resultSpeedCoeff = weaponSpeedCoeff * effectSpeedCoeff * zoomSpeedCoeff;

		controlMovingSpeed = maxPlayerSpeed * 0.75f * resultSpeedCoeff;//Max speed only for running mode
		resultRotationSpeedX = rotationSpeedX * zoomSpeedCoeff >= 0.25f? rotationSpeedX * zoomSpeedCoeff : 0.25f;
		resultRotationSpeedY = rotationSpeedY * zoomSpeedCoeff >= 0.25f? rotationSpeedY * zoomSpeedCoeff : 0.25f;
        if (sprint) {
            controlMovingSpeed = maxPlayerSpeed * weaponSpeedCoeff * effectSpeedCoeff;
            resultRotationSpeedX = rotationSpeedX * 0.5f;
            resultRotationSpeedY = rotationSpeedY * 0.5f;
        }
    }

    /// <summary>
    /// Only the locally controlled player takes the pack. Turning bonusField off and back on
    /// reactivates it for each pickup.
    /// </summary>
    public void RecieveAmmoPack()
    {
        if (!localControl) {
            return;
        }

        weaponManager.RecieveAmmoPack();
        if (bonusField != null) {
            bonusField.gameObject.SetActive(false);
            bonusField.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only the locally controlled player repairs.
    /// </summary>
    public void Repair()
    {
        if (!localControl) {
            return;
        }

        characterStats.Repair ();
    }

    /// <summary>
    /// Selects by number; the remote branch of Update uses this form.
    /// </summary>
    public void WeaponChange(int weaponNum)
    {
        weaponManager.WeaponChange(weaponNum);
    }

    private void WeaponSwap(bool right)
    {
        weaponManager.WeaponSwap(right);
    }

    /// <summary>
    /// Clears aiming progress, applies the new weapon's speed coefficient, and refreshes the weapon
    /// number and weapon-level aim-assist flag from the manager.
    /// </summary>
    public void WeaponChangeFeedback(float _coeff)
    {
        ResetAiming();
        //Update player speed
        weaponSpeedCoeff = _coeff;
        UpdatePlayerSpeed();

        activeVeaponNum = weaponManager.ActiveWeaponNum;

        WeaponDisableAimAssist = weaponManager.DisableAutoAim;
    }

    //Use Buttons
    public void WeaponChange(WeaponManager.WeaponType weaponSlot)
    {
        weaponManager.WeaponChange(weaponSlot);
    }





    /// <summary>
    /// Runs every frame for the local player. The sight check and target scan run once more than
    /// 0.15 s has passed since the last check; the look distance, error indicator and auto-fire
    /// window update every frame.
    /// </summary>
    IEnumerator CheckDistance()
    {
        Collider targetHitCollider = null;
        targetIsFriendly = false;
        targetIsInSight = false;
        float waitTime = 0f;
        distanceToTarget = 50f;

        List<SearchableCharacter> searchableCharactersSort = new List<SearchableCharacter>();

        // The camera is fetched once per coroutine run.
        Transform cameraTransform = ObjectFinder.GetCamera().transform;

        // Falls back to the animation's look object if ComponentFinder gave none.
        if (controlLookAt == null) {
            controlLookAt = animationControl.LookObj;
        }

        while (true) {
            //Check if Teamplay immunitet
            if (waitTime > 0.15f) {
                // Casts 50 units from the camera position along the pitch pivot's forward, against
                // canSeeLayers.
                if (Physics.Raycast(cameraPosTransform.position, LookControlVertical.forward, out hit, 50, canSeeLayers)) {
                    // The component is read only when the collider changes. Colliders without
                    // SearchableCharacter count as friendly so they never become targets.
                    if (hit.collider != targetHitCollider) {
                        targetHitCollider = hit.collider;

                        searchableCharacter = targetHitCollider.GetComponent<SearchableCharacter>();
                        if (searchableCharacter != null) {
                            targetIsFriendly = searchableCharacter.scTeamId == networkAgent.TeamId;
                        }
                        else {
                            targetIsFriendly = true;
                        }
                    }
                    distanceToTarget = hit.distance;
                    //Update target transform
                    if (!targetIsFriendly) {
                        // A hostile hit under the crosshair becomes the target and its id is
                        // published.
                        targetTransform = hit.transform;
                        targetIsInSight = true;
                        lookAtActorId = searchableCharacter.characterId;
                        SetTargetId(lookAtActorId);

                    }
                    else {
                        targetIsInSight = false;
                    }
                }
                else {
                    targetIsInSight = false;
                    distanceToTarget = 50;
                    // The scan below reuses searchableCharacter, so the next hit reads its collider anew.
                    targetHitCollider = null;
                }

                // With nothing hostile in sight, auto-fire intent drops unless the touch pad is
                // held, and the fallback scan searches for a target.
                if (!targetIsInSight) {
                    if (!touchPadTouched) {
                        shootingIntentionAuto = false;
                    }
                    int teamIdAi = networkAgent.TeamIdAi;
                    searchableCharacters = CharacterStats.searhableCharacters;

                    searchableCharactersSort.Clear();
                    targetTransform = null;
                    for (int i = 0; i < searchableCharacters.Count; i++) {
                        searchableCharacter = searchableCharacters[i];
                        // Candidates must be on another team, not invisible, within 100 units, and
                        // within autoLockAngle of camera forward; the angle is stored on each
                        // candidate for sorting.
                        if (searchableCharacter.scTeamId != teamIdAi && searchableCharacter.IsInvisible == false && Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position) <= 100) {
                            float angle = Mathf.Abs(Vector3.Angle(cameraTransform.forward, searchableCharacter.scTransform.position - cameraTransform.position));
                            if (angle <= autoLockAngle) {
                                searchableCharacter.playerControllerLookAngle = angle;//Calculate sort value
                                searchableCharactersSort.Add(searchableCharacter);
                            }
                        }
                    }


                    if (searchableCharactersSort.Count > 0) {
                        //Sort list by data
                        searchableCharactersSort.Sort(delegate (SearchableCharacter a, SearchableCharacter b) {
                            return a.playerControllerLookAngle.CompareTo(b.playerControllerLookAngle);
                        });


                        for (int i = 0; i < searchableCharactersSort.Count; i++) {
                            searchableCharacter = searchableCharactersSort[i];
                            Transform examinedTranform = searchableCharacter.scTransform;
                            Vector3 examinedTranformPosition = examinedTranform.position - cameraTransform.position;

                            // The first candidate with clear line of sight wins. A ray that hits
                            // nothing resets the target; a ray blocked by something else moves on
                            // to the next candidate.
                            if (Physics.Raycast(cameraTransform.position, examinedTranformPosition, out hit, 100, canSeeLayers)) {
                                if (hit.transform == examinedTranform) {
                                    targetTransform = examinedTranform;
                                    lookAtActorId = searchableCharacter.characterId;
                                    SetTargetId(lookAtActorId);
                                    break;
                                }
                            }
                            else {
                                ResetTargetId();
                            }
                        }
                    }
                    else {
						ResetTargetId ();
					}

                }
                // The look distance never falls below 4.
                distanceToTarget = distanceToTarget >= 4 ? distanceToTarget : 4; // if distance < 4  -> 4   
                waitTime = 0f;
            }

            // Shows the error image when the target is over 1.5 times the shooter's range away;
            // for example, with a range of 40, beyond 60 units.
            if (targetTransform != null && !tempDisableAimAssist) {
                realDistanceToTarget = Vector3.Distance(targetTransform.position , weaponPlatformHorizontal.position);

                targetIsTooFar = realDistanceToTarget > weaponManager.ActiveShooter.distance * 1.5f ? true : false;
                dynamicCrossHair.errorImage.enabled = targetIsTooFar && targetTransform != null;
            }
            else {
                dynamicCrossHair.errorImage.enabled = false;
            }

            // Window limit is 20/clamp(distance,10,50): 2 degrees at 10 units and 0.4 at 50. Fire
            // starts below half the limit and stops above the full limit, so small aim drift does
            // not toggle it. A held touch pad uses angle 0 and limit 1, so any target starts fire.
            if (autoFireSetting && sprint == false) {
                if (targetTransform != null) {
                    if (touchPadTouched) {
                        autoAimAngleLimitCorrected = 1;
                        autoAimAngleCorrected = 0;
                    }
                    else {
                        if (!targetIsTooFar) {
                            autoAimAngleLimitCorrected = (20 / Mathf.Clamp(realDistanceToTarget, 10, 50));
                            autoAimAngleCorrected = Vector3.Angle(directionToTarget, cameraTransform.forward);
                        }
                        else {
                            autoAimAngleCorrected = 100;
                            autoAimAngleLimitCorrected = 0;
                        }
                    }
                }
                else {
                    autoAimAngleCorrected = 100;
                    autoAimAngleLimitCorrected = 0;
                }

                if (autoAimAngleCorrected < autoAimAngleLimitCorrected / 2) { //Start fire condition
                    if (!autoShootCorRunning)
                        autoShootingCor = StartCoroutine(AutoShootingCor());
                }
                else {
                    if (autoAimAngleCorrected > autoAimAngleLimitCorrected && autoShootCorRunning)//Stop fire condition
                    {
                        StopCoroutine(autoShootingCor);
                        shootingIntentionAuto = false;
                        autoShootCorRunning = false;
                    }
                }
            }
            else {
                if (autoShootCorRunning) {
                    StopCoroutine(autoShootingCor);
                    shootingIntentionAuto = false;
                    autoShootCorRunning = false;
                }
            }

            //Smooth camera look

            controlLookAt.localPosition = Vector3.Lerp(controlLookAt.localPosition, new Vector3(0f, 0f, distanceToTarget), Time.deltaTime * 15f);
            // Locally the actual look point matches the controlled one.
            factLookAt.localPosition = controlLookAt.localPosition;

            if (targetTransform != null) {
                // Publishes the look point's offset from the target, which remote copies add back
                // in Update.
                networkAgent.LookAtTargetIdCompensationV3 = factLookAt.position - targetTransform.position;
            }


            // Counts up toward the next 0.15 s check.
            waitTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Waits 0.25 s after it starts, then each frame copies aimed into shootingIntentionAuto until
    /// CheckDistance stops it.
    /// </summary>
    IEnumerator AutoShootingCor()
    {
        autoShootCorRunning = true;

        autoFireWait = 0f;
        while (autoFireWait < 0.25f)//wait after target in sight...
        {
            autoFireWait += Time.deltaTime;
            yield return null;
        }
        
        while (true)
        {

            shootingIntentionAuto = aimed;
            yield return null;
        }
 
    }

    /// <summary>
    /// Publishes the target id. Weapons with an aiming time start the aiming coroutine unless it is
    /// already running or aim is complete; others are aimed at once.
    /// </summary>
    void SetTargetId(int targetId)
    {
        networkAgent.LookAtTargetId = targetId;
        if (weaponManager.AimingTime > 0f) {
            if (!aimingCorRunning && !aimed) {
                Debug.Log("SetTargetId");
                aimingCor = StartCoroutine(TargetingCoroutine());
            }
        }
        else {
            aimed = true;
        }
    }

    /// <summary>
    /// Returns early when no target is published, so repeated calls from the scan cost little.
    /// Otherwise it clears the target, the offset and all aiming state.
    /// </summary>
    void ResetTargetId()
    {
        if (networkAgent.LookAtTargetId == -1) {
            return;
        }
        targetTransform = null;
        networkAgent.LookAtTargetId = -1;
        networkAgent.LookAtTargetIdCompensationV3 = Vector3.zero;
        if (aimingCor != null)
            StopCoroutine(aimingCor);
        aimingCorRunning = false;
        aimed = false;
        weaponManager.Aimed = false;
        dynamicCrossHair.ChangeAimIndicator(0);
    }

    /// <summary>
    /// Clears aiming progress but keeps the target and id, so a later SetTargetId starts the timer
    /// again.
    /// </summary>
    public void ResetAiming()
    {
        if (networkAgent.LookAtTargetId == -1) {
            return;
        }
        if (aimingCor != null)
            StopCoroutine(aimingCor);
        aimingCorRunning = false;
        aimed = false;
        weaponManager.Aimed = false;
        dynamicCrossHair.ChangeAimIndicator(0);
    }



    /// <summary>
    /// Fills the crosshair indicator with elapsed/aimTime; with aimTime 1 s it reads 0.5 after half
    /// a second, then marks aim complete here and in WeaponManager.
    /// </summary>
    protected IEnumerator TargetingCoroutine()
    {
        yield return null;//Wait a frame after initialization

        float aimTime = weaponManager.AimingTime;
        float curTime = 0;

        aimingCorRunning = true;
        while (curTime < aimTime) {
            curTime += Time.deltaTime;
            dynamicCrossHair.ChangeAimIndicator(curTime / aimTime);
            yield return null;
        }
        aimed = true;
        weaponManager.Aimed = true;
        aimingCorRunning = false;
    }


    /// <summary>
    /// Waits two frames before reading the agent. With no agent, or one not locally controlled, the
    /// NavMeshAgent is disabled and no input events or CheckDistance are started.
    /// </summary>
    private IEnumerator FindNetworkAgent()
    {
        yield return null;
        yield return null;
        networkAgent = myTransform.GetComponent<NetworkAgent>();
        if (networkAgent != null) {
            localControl = networkAgent.LocalControl;
        }
        else {
            localControl = false;
        }

        if (localControl) {
            SubscribeEvents();
        }
        else {
            nma.enabled = false;
        }

        weaponManager.InitializePlayerWeaponManager(true, false);
        if (localControl) {
            StartCoroutine(CheckDistance());
        }
    }


    /// <summary>
    /// OnEnable starts this every time, so re-enabling repeats the agent lookup and restarts
    /// CheckDistance.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(FindNetworkAgent());
    }

    /// <summary>
    /// Stops CheckDistance, aiming and auto-shoot; removing handlers that were never added has no
    /// effect on C# events.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        UnSubscribeEvents();
    }

    /// <summary>
    /// Button, bonus and settings events, subscribed for the locally controlled player.
    /// </summary>
    private void SubscribeEvents()
    {
        GameManager.OnRecieveBonus += RecieveAmmoPack;
        GameManager.OnRepair += Repair;
        ButtonsListener.OnPlayerWeaponSwap += WeaponSwap;
        ButtonsListener.OnPlayerWeaponChange += WeaponChange;
        ButtonsListener.OnPlayerWeaponFire += WeaponFireManual;
        ButtonsListener.OnPlayerWeaponFireAuto += WeaponFireAuto;
        ButtonsListener.OnPlayerZoom += SetZoom;

        SettingsManager.OnAutoAimSettingsChange += SetAtoAimSetting;
        SettingsManager.OnAutoFireSettingsChange += SetAtoFireSetting;
        SettingsManager.OnLookSensSettingsChange += SetLookSensSetting;
    }

    private void UnSubscribeEvents()
    {
        GameManager.OnRecieveBonus -= RecieveAmmoPack;
        GameManager.OnRepair -= Repair;
        ButtonsListener.OnPlayerWeaponSwap -= WeaponSwap;
        ButtonsListener.OnPlayerWeaponChange -= WeaponChange;
        ButtonsListener.OnPlayerWeaponFire -= WeaponFireManual;
        ButtonsListener.OnPlayerWeaponFireAuto -= WeaponFireAuto;
        ButtonsListener.OnPlayerZoom -= SetZoom;

        SettingsManager.OnAutoAimSettingsChange -= SetAtoAimSetting;
        SettingsManager.OnAutoFireSettingsChange -= SetAtoFireSetting;
        SettingsManager.OnLookSensSettingsChange -= SetLookSensSetting;
    }


    /// <summary>
    /// Setting the aim-assist properties first gives canSeeLayers and aimAssistFact their starting
    /// values. The platform's parent becomes the base whose up axis defines the aiming plane, and
    /// the last lines align the platform with the body and seed the accumulated look angles from
    /// the body rotation, so the first Turning call does not snap.
    /// </summary>
    private void FindComponents()
    {
        AimAssistSetting = true;
        TempDisableAimAssist = false;
        myTransform = GetComponent<Transform>();
        nma = GetComponent<NavMeshAgent>();
        maxPlayerSpeed = nma.speed;
        resultMovingSpeed = maxPlayerSpeed;

        ComponentFinder ownerCf = GetComponent<ComponentFinder>();

        bonusField = ownerCf.BonusField();

        gunSocket = ownerCf.GunSocket();
        weaponPlatformHorizontal = ownerCf.WeaponPlatformHorizontal();
        weaponPlatformVertical = ownerCf.WeaponPlatformVertical();
        weaponPlatformBase = weaponPlatformHorizontal.parent;
        controlLookAt = ownerCf.ControlLookAt();
        factLookAt = ownerCf.FactLookAt();
        cameraPositionController = ownerCf.CameraPositionController();
        collisionChecker = ownerCf.CollisionChecker().GetComponent<CollisionChecker>();
        weaponManager = GetComponent<WeaponManager>();
        movingMetricsHelper = GetComponent<MovingMetricsHelper>();
        animationControl = ownerCf._PlayerAnimationControl();


        effectSpeedCoeff = 1f;
        zoomSpeedCoeff = 1f;
        weaponSpeedCoeff = 1f;

        resultRotationSpeedX = rotationSpeedX;
        resultRotationSpeedY = rotationSpeedY;
        dynamicCrossHair = ObjectFinder.GetDynamiccCrosshair();
        if (dynamicCrossHair != null)
        {
            dynamicCrossHair.ChangeAimIndicator(0f);
        }

        if (ownerCf.CameraPositionController() != null) {
            cameraPosTransform = ownerCf.CameraPositionController().transform;
        }

        weaponPlatformSplitRotation = weaponPlatformVertical != null;

        shootingFact = false;
        characterStats = myTransform.GetComponent<CharacterStats>();

        weaponPlatformHorizontal.rotation = myTransform.rotation;
        LookControlHorizontal.localRotation = Quaternion.identity;
        correctedControlDirectionV3 = NormVector(myTransform.rotation.eulerAngles);
    }
}
