/*
 * Runs a weapon's firing loop and turns each shot into bullets, a beam, effects, recoil and
 * network messages. StartFire starts a coroutine that calls the overridable Shoot once per cycle
 * of 60/fireRate seconds, fires a synchronised slave shooter at the half-cycle mark and pauses
 * between bursts. ReloadCor, StopFire, ResetWeaponCooldown and OnDisable reset the clip, burst and
 * shot-queue counters and the flags that this loop reads. ShooterBeam's Shoot re-enables a static
 * beam object and arms its Bullet. ShooterBullet's Shoot spawns one or more spread bullets, after
 * an optional delay, either locally or through the network agent. Setup happens once in
 * FindComponents, reached from Awake, which finds child transforms by name and derives the
 * cooldown and queue limits from fireRate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

/* A class that determines the way of shooting.
 * Handles fire rate, bursts, clips, reloading, shoot effects and weapon animations.
 * ShooterBullet creates bullets to fly, but on the other hand ShooterBeam activates a static beam bullet.
 */

public class Shooter : MonoBehaviour
{
    [Space(10)] [Header("Overrided by ItemsStatsContainer")]
    public float            damage;
    /// <summary>
    /// Shots per 60 seconds: one loop cycle lasts 60/fireRate seconds, so 600 gives 0.1 s. Below
    /// 120 every shot is sent by RPC. It also sets the animator speed and the shot-queue limit.
    /// </summary>
    public float            fireRate;
    /// <summary>
    /// Passed to VisualizeRecoil on each locally controlled shot; ShooterBullet halves it for the
    /// first shot of a queue when it does not shoot by RPC.
    /// </summary>
    public Vector2          recoilValues;
    public int              weaponId = 1;
    public float            aimingTime;
    public float            shootDelayTime;
    /// <summary>
    /// Range handed to Bullet.SetBullet by ShooterBullet; ShooterBeam passes 0 instead.
    /// </summary>
    public float            distance = 100f;
    public bool             disableAutoAim;
    /// <summary>
    /// Its Shooter is made a slave during setup and is then fired only by this shooter's loop, half
    /// a cycle after each of its shots.
    /// </summary>
    public GameObject       synchronisedWeapon;
    /// <summary>
    /// Shots per burst; 0 disables both the burst countdown and the pause between bursts.
    /// </summary>
    public int              burstSize;
    public float            burstCooldownTime;
    /// <summary>
    /// Shots per clip; 0 disables clip counting. Setup, reloads and ResetWeaponCooldown refill
    /// ammoInClip from this value.
    /// </summary>
    public int              clipSize;
    [Space(10)] [Header("Shooter base settings")]
    public float            shootHeat = 0.1f;
    /// <summary>
    /// Passed negated to WeaponManager.UpdateAmmo once per Shoot call, however many pellets that
    /// call spawns.
    /// </summary>
    public float            bulletsConsuption = 1f;
    public int              startAmmo = 999;
    /// <summary>
    /// Length of the wait in ReloadCor, in scaled seconds.
    /// </summary>
    public float            reloadTime = 1f;
    /// <summary>
    /// Written to the AnimationIndex parameter whenever an animation starts; writing 0 is how the
    /// reset methods stop it.
    /// </summary>
    public int              recoilAnimIndex = 3;
    public int              reloadAnimIndex = 1;
    public WeaponType       weaponType = WeaponType.Rifle;
    [Space(10)] [Header("Shooter audio settings")]
    public AudioSource      reloadAudio;
    public bool             randomSoundPitch;
    /// <summary>
    /// The sound keeps playing while firing and is stopped by CheckStopShootEffect; slaves with
    /// this set play no shot sound.
    /// </summary>
    public bool             loopShootSound;
    [Space(10)] [Header("Shooter animation settings")]
    public Animator         weaponAnimator;
    /// <summary>
    /// When set, one continuous animation runs from StartFire until StopFire or a burst pause,
    /// instead of a trigger on every shot.
    /// </summary>
    public bool             constantAnimation;
    public Vector3          rightHandPosOffset;
    public bool             playAttackBodyAnimation;
    [Space(10)] [Header("Shooter network settings")]
    public bool             specialWeapon;
    /// <summary>
    /// When set, the barrel position goes into the shoot RPC; otherwise Vector3.zero is sent.
    /// </summary>
    public bool             rpcSendPosition;
    public bool             rpcSendRotation;
    // shooter - weapon icon
    [Space(10)]
    public Sprite           weaponSprite;

    // rpc shooting flag
    protected bool      shootByRPC;
    /// <summary>
    /// Set by the master shooter. A slave ignores StartFire, skips pooling in ShooterBullet and
    /// plays no looped sound.
    /// </summary>
    protected bool      slave;
    /// <summary>
    /// Guards PlayConstantWeaponAnimation so the constant animation is triggered only once per
    /// firing run.
    /// </summary>
    protected bool      constantAnimationIsPlaying;
    
    // weapon parameters
    protected int       weaponIndex;
    protected int       bulletNum;
    /// <summary>
    /// Count of consecutive shots. It widens chaotic spread and scales the first recoil, and
    /// StopFire, a reload or a burst pause returns it to 0.
    /// </summary>
    protected int       bulletInQueue;
    /// <summary>
    /// Derived from fireRate/30, truncated and clamped to 1..5.
    /// </summary>
    protected int       maxBulletInQueue;
    protected int       ammoInClip;
    /// <summary>
    /// Counts down per shot; the loop pauses for burstCooldownTime once it reaches 0.
    /// </summary>
    protected int       ammoInBurst;
    protected int       enemyMultyply = 1;
    // local vars
    protected bool      initialized;
    protected bool      isPlayer;

    // prefabs
    protected GameObject     shootParticles;
    // transforms
    protected Transform      barrelEndTransform;
    protected Transform      shellOutTransform;
    protected Transform      leftHandPosition;
    // variables
    protected Vector3        barrelEndPosition;
    protected Vector2        recoilValuesCorrected;
    protected Quaternion     barrelEndRotation;

    protected Light     shootLight;
    
    // local bool flags: 1 - shooting
    protected bool      shooting;
    protected bool      reloading;

    protected bool      shootingThis;
    protected bool      halfCdDone;
    protected bool      cdDone;
    /// <summary>
    /// Cached from the network agent, and true when there is none; it decides who spawns networked
    /// bullets, applies recoil and delays shots.
    /// </summary>
    protected bool      localControl;
    protected bool      localGame;

    // another weapon if assigned
    protected Shooter       synchronisedShooter;
    // sound effect
    protected AudioSource   gunAudio;

    // bullet speed attribute
    protected float     bulletSpeed;
    /// <summary>
    /// Equal to 2*halfCoolDown; the loop itself measures against 2*halfCoolDown.
    /// </summary>
    protected float     cooldownTime;
    protected float     halfCoolDown;
    /// <summary>
    /// Shared by the per-shot cooldown and the burst pause, which run one after the other inside
    /// the same coroutine.
    /// </summary>
    protected float     cooldownTimePassed;
    protected float     startSoundPitch;
    
    // #animator# Id of parameter, cached for better performance
    protected int       animationIndexId;
    protected int       animationSpeedId;
    protected int       animationRecoilTriggerId;
    
    protected GameObject    myGameObject;
    protected NetworkAgent  networkAgent;
    protected WeaponManager weaponManager;
    protected PlayerController       playerController;
    protected PlayerAnimationControl playerAnimationControl;

    protected WaitForSeconds    shootFireWait;
    protected Coroutine         shootDelayCoroutine;
    
    // boolean flag on the main frame loop
    [SerializeField]
    protected bool      shootingFact;
    /// <summary>
    /// True while a ShootCor cycle is running; StartFire checks it so that only one loop runs at a
    /// time.
    /// </summary>
    protected bool      shootingCorRunning;

    protected bool      isNaN = false;
    protected bool      isZero = false;

    // type of weapon
    public enum WeaponType
    {
        PistolSmall = 0,
        Pistol = 1,
        Rifle = 2,
        SMG = 3,
        Shotgun = 4,
        PistolAuto = 5,
        Lower = 6,
        Upper = 7
    }
	
    /// <summary>
    /// Runs before the first OnEnable, so cached components and timings exist before ActivateWeapon
    /// runs.
    /// </summary>
    void Awake()
    {
        FindComponents();
        CreatePool();
    }

    /// <summary>
    /// Write-only: it forwards the value to the weapon manager and does not touch the serialized
    /// shootingFact field.
    /// </summary>
    bool ShootingFact
    {
        set
        {
            // only if not special weapon give information to weaponManager
            if (!specialWeapon && weaponManager != null)
            {
                weaponManager.ShootingFact = value;
            }
        }
    }

    public int WeaponIndex
    {
        get { return weaponIndex; }
        set { weaponIndex = value; }
    }

    public Transform LeftHandPosition
    {
        get { return leftHandPosition; }
    }

    public WeaponManager WeaponManager
    {
        get { return weaponManager; }
        set { weaponManager = value; }
    }

    public AudioSource GunAudio
    {
        get { return gunAudio; }
        set { gunAudio = value; }
    }

    public GameObject ShootParticles
    {
        get { return shootParticles; }
        set { shootParticles = value; }
    }

    /// <summary>
    /// Hook for subclasses to prepare pooled objects; called from Awake after FindComponents.
    /// </summary>
    public virtual void CreatePool()
    {
    }

    void OnEnable()
    {
        ActivateWeapon();
    }

    public void SetSlave()
    {
        slave = true;
    }

    /// <summary>
    /// StopAllCoroutines cancels any firing loop, reload or delayed shot left over from before the
    /// object was disabled.
    /// </summary>
    public virtual void ActivateWeapon()
    {
        // disable previous fires
        StopAllCoroutines();
        FindNetworkAgent();

        shooting = false;
        halfCdDone = false;
    }

    protected virtual void DeactivateWeapon()
    {
    }

    /// <summary>
    /// In ShooterBullet, an identity rotation and a zero position mean that the local barrel is
    /// used instead of the values passed in.
    /// </summary>
    public virtual void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos, int targetId = -1)
    {
    }

    /// <summary>
    /// Public entry for setup before Awake has run; after the first setup it does nothing.
    /// </summary>
    public void InitializeShooter()
    {
        if (initialized)
        {
            return;
        }

        FindComponents();
    }

    // function used to find initial components and variables
    protected virtual void FindComponents()
    {
        // Only the first call does the setup work; later calls from Awake or InitializeShooter
        // return here.
        if (initialized)
        {
            return;
        }

        // Without a ComponentFinder above this object, the shooter is treated as a non-player and
        // gets no body recoil animation.
        ComponentFinder componentFinder = GetComponentInParent<ComponentFinder>();

        playerController = componentFinder != null ? componentFinder.GetComponent<PlayerController>() : null;
        isPlayer = playerController != null;
        if (componentFinder != null)
        {
            playerAnimationControl = componentFinder._PlayerAnimationControl();
        }

        // shooter attributes
        shootByRPC = fireRate < 120f ? true : false;

        // audio attributes
        if (gunAudio == null)
        {
            gunAudio = GetComponent<AudioSource>();
        }

        if (gunAudio != null)
        {
            // The original pitch is saved so that random pitch multiplies this base value each
            // shot rather than compounding on the last random pitch.
            startSoundPitch = gunAudio.pitch;
        }

        // object components find
        Transform[] tempTransforms = transform.GetComponentsInChildren<Transform>(true);
        // Child names are matched as case-insensitive substrings. The first match wins for each
        // role, and one transform fills at most one role because of the else-if chain.
        for (int j = 0; j < tempTransforms.Length; j++)
        {
            if (shootParticles == null && tempTransforms[j].name.IndexOf("ShootParticle", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                shootParticles = tempTransforms[j].gameObject;
            }
            else if (barrelEndTransform == null && tempTransforms[j].name.IndexOf("BarrelEnd", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                barrelEndTransform = tempTransforms[j];
            }
            else if (leftHandPosition == null && tempTransforms[j].name.IndexOf("LeftHandPos", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                leftHandPosition = tempTransforms[j];
            }
            else if (shellOutTransform == null && tempTransforms[j].name.IndexOf("ShellOut", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                shellOutTransform = tempTransforms[j];
            }
        }

        // animator
        if (weaponAnimator == null)
        {
            weaponAnimator = GetComponentInChildren<Animator>();
        }
        
        // animator int ids
        animationIndexId = Animator.StringToHash("AnimationIndex");
        animationSpeedId = Animator.StringToHash("AnimationSpeed");
        animationRecoilTriggerId = Animator.StringToHash("ShootTrigger");

        // A freshly set up shooter starts with a full clip.
        ammoInClip = clipSize;

        if (weaponAnimator != null)
        {
            // fireRate/60 is shots per second.
            weaponAnimator.SetFloat(animationSpeedId, fireRate/60f);
            weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
            // constant animation property
            if (weaponAnimator != null && !constantAnimation)
            {
                // For per-shot animations the speed is damped, for example 600 fireRate gives 10
                // shots per second and a speed of about 5.0.
                weaponAnimator.SetFloat(animationSpeedId, Mathf.Pow(fireRate/60f, 0.7f));
                weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
            }
        }

        // hide elements
        if (shootLight != null)
        {
            shootLight.enabled = false;
        }

        if (shootParticles != null)
        {
            shootParticles.SetActive(false);
        }

        // find synchro weapon
        if (synchronisedWeapon != null)
        {
            // Only the master calls SetSlave, so StartFire on the synchronised weapon is then
            // ignored.
            synchronisedShooter = synchronisedWeapon.GetComponent<Shooter>();
            if (synchronisedShooter != null)
            {
                synchronisedShooter.SetSlave();
            }
        }

        // no bullet - infinity speed
        bulletSpeed = 999f;

        // tell another shooter that it's now synchronized weapon
        if (synchronisedWeapon != null)
        {
            synchronisedWeapon.GetComponent<Shooter>().SetSlave();
        }

        // For example, fireRate 600 gives 20, which is capped to 5; fireRate 20 gives 0, which is
        // raised to 1.
        maxBulletInQueue = (int)(fireRate/30f);
        maxBulletInQueue = maxBulletInQueue >= 5 ? 5 : maxBulletInQueue;
        maxBulletInQueue = maxBulletInQueue != 0 ? maxBulletInQueue : 1;

        // For example, fireRate 600 gives a half cycle of 0.05 s and a full cycle of 0.1 s.
        halfCoolDown = 30f/fireRate;
        cooldownTime = 2f*halfCoolDown;
        shootFireWait = new WaitForSeconds(halfCoolDown);
        myGameObject = gameObject;

        ammoInBurst = burstSize;
        
        initialized = true;
    }

    /// <summary>
    /// Only the cooldown values are recomputed here; shootByRPC, maxBulletInQueue and the animator
    /// speed keep the values from the first setup.
    /// </summary>
    public void ReinitializeStats()
    {
        halfCoolDown = 30f / fireRate;
        cooldownTime = 2f * halfCoolDown;
        shootFireWait = new WaitForSeconds(halfCoolDown);
    }

	// function allowing to shoot
    public void StartFire()
    {
        // special cases when not allowed to shoot
        if (slave)
        {
            return;
        }

        if (!isActiveAndEnabled)
        {
            return;
        }

        // networkAgent must be set by now. A copy not under local control returns here when
        // shootByRPC is set; otherwise it runs its own loop, starting with a full burst.
        if (!networkAgent.LocalControl)
        {
            if (shootByRPC)
            {
                return;
            }

            ammoInBurst = burstSize;
        }

        shooting = true;

        // start shooting coroutine if not started yet
        if (!shootingCorRunning)
        {
            // The handle is kept so that ResetWeaponCooldown can stop this particular loop.
            shootCor = StartCoroutine(ShootCor());
        }

        if (synchronisedShooter != null)
        {
            synchronisedShooter.PlayConstantWeaponAnimation();
        }

        PlayConstantWeaponAnimation();
    }

	// function to stop shooting
    public void StopFire()
    {
        // The loop is not stopped here; it finishes its current cooldown and exits when it next
        // checks shooting.
        if (shooting)
        {
            shooting = false;
        }
        
        // The next run starts with narrow spread and, in ShooterBullet, reduced first recoil.
        bulletInQueue = 0;

        if (synchronisedShooter != null)
        {
            synchronisedShooter.ResetConstantWeaponAnimation();
        }

        ResetConstantWeaponAnimation();

        // Because shooting is now false, a looping shot sound stops here.
        CheckStopShootEffect();
    }

    public void ReloadWeapon(bool manual)
    {
        // ReloadCor runs as a separate coroutine; StopAllCoroutines in ActivateWeapon or OnDisable
        // ends it, and OnDisable also clears reloading.
        StartCoroutine(ReloadCor(manual ? 0f : reloadTime));
    }

    /// <summary>
    /// Only the sound is stopped; the reload timer keeps running and the reloading flag stays set
    /// until it ends.
    /// </summary>
    public void CancelReload()
    {
        if (SettingsManager.enableSounds && reloadAudio != null && reloadAudio.isPlaying)
        {
            reloadAudio.Stop();
        }
    }

    protected IEnumerator ReloadCor(float _reloadCorTime)
    {
        // While this is set, ShootCor idles one frame at a time and fires nothing.
        reloading = true;

        // With reloading set, this stops a looping shot sound.
        CheckStopShootEffect();

        // reload sound
        if (SettingsManager.enableSounds && reloadAudio != null && !reloadAudio.isPlaying)
        {
            reloadAudio.Play();
        }

        // A timer of its own: the shooting loop's cooldown runs beside it. Reload time advances
        // with Time.deltaTime, so it scales with timescale and pauses when timescale is zero.
        float reloadTimePassed = 0f;
        while (reloadTimePassed < reloadTime)
        {
            reloadTimePassed += Time.deltaTime;
            yield return null;
        }
        // The clip, the burst and the shot queue all restart together when the reload finishes.
        ammoInClip = clipSize;
        ammoInBurst = burstSize;
        bulletInQueue = 0;

        reloading = false;
    }

	// shooting coroutine used allowing time delay between bullets and burst size
    protected IEnumerator ShootCor()
    {
        // Each pass is one shot cycle. Re-firing within a cycle resumes this loop, so shots never
        // come faster than the cooldown.
        while (shooting)
        {
            ShootingFact = true;
            shootingCorRunning = true;
            // While reloading, the loop waits a frame and checks again without firing or running a
            // cooldown.
            if (reloading)
            {
                yield return null;
                ShootingFact = false;
                shootingCorRunning = false;
                continue;
            }
            else
            {
                // reload shooter if non player is shooting
                if (localControl && !isPlayer && ammoInClip <= 0 && clipSize != 0 && weaponManager != null)
                {
                    weaponManager.ReloadShootersNonPlayer();
                }
            }

            // Without a weapon manager every cycle fires; otherwise CanShoot can skip the shot
            // while the cooldown still runs.
            if (weaponManager == null || weaponManager.CanShoot())
            {
                // stuff performed when shooting
                if (shootByRPC && weaponManager != null && weaponManager.Aimed)
                {
                    // Aimed weapons that shoot by RPC pass the network agent's look-at target as
                    // the bullet target.
                    Shoot(Quaternion.identity, Vector3.zero, networkAgent.LookAtTargetId);
                }
                else
                {
                    Shoot(Quaternion.identity, Vector3.zero);
                }
                // The queue counts consecutive shots up to maxBulletInQueue; spread and recoil grow
                // with it until StopFire, a reload or a burst end resets it.
                bulletInQueue = bulletInQueue < maxBulletInQueue ? bulletInQueue + 1 : maxBulletInQueue;

                PlayConstantWeaponAnimation();

                if (playerAnimationControl != null)
                {
                    // Turned on with the shot and off again at the half-cycle mark below.
                    playerAnimationControl.PlayRecoilAnimation(true);
                }

                if (playAttackBodyAnimation)
                {
                    // The body attack animation is sent through the network agent on every shot
                    // when enabled.
                    networkAgent.SendAttackAnimationRPC();
                }
            }

            // update cooldown flag
            halfCdDone = false;

            // Time is added once per frame, so each cycle lasts at least one frame and the frame
            // rate caps the real fire rate.
            cooldownTimePassed = 0f;
            while (cooldownTimePassed < 2 * halfCoolDown)
            {
                // The half-cycle mark, reached once per cycle. At 600 fireRate the master fires at
                // 0 s and the slave at 0.05 s, so the two weapons alternate.
                if (!halfCdDone && cooldownTimePassed >= halfCoolDown)
                {
                    // flag
                    halfCdDone = true;

                    // shoot for synchro weapon
                    if (synchronisedShooter != null && shooting)
                    {
                        // The slave fires only while the trigger is still held.
                        synchronisedShooter.Shoot(Quaternion.identity, Vector3.zero);
                        synchronisedShooter.PlayConstantWeaponAnimation();
                    }

                    if (playerAnimationControl != null)
                    {
                        playerAnimationControl.PlayRecoilAnimation(false);
                    }

                    if (!constantAnimation)
                    {
                        // Clears the per-shot trigger so that the next shot can trigger it again.
                        ResetWeaponAnimation();
                    }
                }

                // cooldown and cost
                cooldownTimePassed += Time.deltaTime;

                yield return null;
            }

            // update effects
            CheckStopShootEffect();

            if (synchronisedShooter != null)
            {
                synchronisedShooter.ResetWeaponAnimation();
            }

            // wait extra time if burst is enabled
            if (ammoInBurst <= 0 && burstSize != 0)
            {
                // Burst pause: the constant animations stop, and ShootingFact is held false every
                // frame until burstCooldownTime has passed.
                if (synchronisedShooter != null)
                {
                    synchronisedShooter.ResetConstantWeaponAnimation();
                }

                ResetConstantWeaponAnimation();

                cooldownTimePassed = 0f;
                while (cooldownTimePassed < burstCooldownTime)
                {
                    cooldownTimePassed += Time.deltaTime;
                    ShootingFact = false;
                    yield return null;
                }
                // After the pause a new burst starts with a full count and narrow spread.
                ammoInBurst = burstSize;
                bulletInQueue = 0;
            }

            // shooting cycle finish
            ShootingFact = false;
            // Clearing this lets a later StartFire start a new loop if shooting has become false
            // and the loop ends.
            shootingCorRunning = false;
        }
        yield break;
    }
    
    Coroutine shootCor;
    /// <summary>
    /// Stops the loop and refills the clip and burst. The shooting flag and the shot queue are left
    /// as they are, so the next StartFire starts a fresh loop with no cooldown.
    /// </summary>
    public void ResetWeaponCooldown()
    {
        // shooting stuff reset
        if (shootCor != null)
        {
            StopCoroutine(shootCor);
        }
        shootingCorRunning = false;
        ShootingFact = false;
        cooldownTimePassed = 0f;
        ammoInClip = clipSize;
        ammoInBurst = burstSize;
    }

    /// <summary>
    /// Only for per-shot animations; constant ones are ended by ResetConstantWeaponAnimation.
    /// </summary>
    public void ResetWeaponAnimation()
    {
        if (constantAnimation)
        {
            return;
        }

        // reset animation
        if (weaponAnimator == null)
        {
            return;
        }
        // Index 0 together with clearing the trigger returns the animator to its idle state.
        weaponAnimator.SetInteger(animationIndexId, 0);
        weaponAnimator.ResetTrigger(animationRecoilTriggerId);
    }

    /// <summary>
    /// Sets the index and fires the trigger for one per-shot animation.
    /// </summary>
    public void PlayWeaponAnimation()
    {
        if (constantAnimation)
        {
            return;
        }

        // reset animation
        if (weaponAnimator == null)
        {
            return;
        }
        
        weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
        weaponAnimator.SetTrigger(animationRecoilTriggerId);
    }

    /// <summary>
    /// Acts only when a constant animation is actually playing, so repeated StopFire calls are
    /// harmless.
    /// </summary>
    public void ResetConstantWeaponAnimation()
    {
        if (!constantAnimation)
        {
            return;
        }

        // reset animation
        if (weaponAnimator == null)
        {
            return;
        }

        if (!constantAnimationIsPlaying)
        {
            return;
        }
        
        weaponAnimator.SetInteger(animationIndexId, 0);

        constantAnimationIsPlaying = false;
    }

    public void PlayConstantWeaponAnimation()
    {
        if (!constantAnimation)
        {
            return;
        }

        // reset animation
        if (weaponAnimator == null)
        {
            return;
        }

        if (constantAnimationIsPlaying)
        {
            return;
        }
        
        // Constant animations use the undamped shots-per-second speed, so that one loop of the
        // animation matches one shot.
        weaponAnimator.SetFloat(animationSpeedId, fireRate / 60f);
        weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
        weaponAnimator.SetTrigger(animationRecoilTriggerId);

        constantAnimationIsPlaying = true;
    }

    /// <summary>
    /// The old particles' local position and rotation are copied onto the new object.
    /// barrelEndTransform must have been found, and the new effect stays hidden until the next
    /// shot.
    /// </summary>
    public void ReplaceShootParticles(GameObject _shootParticlesPrefab)
    {
        Vector3 localPosition = Vector3.zero;
        Quaternion localRotation = Quaternion.identity;

        if (shootParticles != null)
        {
            localPosition = shootParticles.transform.localPosition;
            localRotation = shootParticles.transform.localRotation;
            Destroy(shootParticles);
        }
        
        shootParticles = _shootParticlesPrefab.Spawn(barrelEndTransform);
        shootParticles.transform.localPosition = localPosition;
        shootParticles.transform.localRotation = localRotation;
        shootParticles.SetActive(false);
    }

    protected virtual void PlayShootEffect(bool play)
    {
        // shoot particles
        if (shootParticles != null)
        {
            // Turning the object off and on restarts the effect on every shot, even when it is
            // still active from the previous one.
            shootParticles.SetActive(false);
            shootParticles.SetActive(true);
        }

        // slave weapon cannot loop sounds
        if (loopShootSound && slave)
        {
            return;
        }

        if (SettingsManager.enableSounds && gunAudio != null)
        {
            if (randomSoundPitch)
            {
                // Pitch varies by up to 5% around the saved base pitch.
                gunAudio.pitch = startSoundPitch * Random.Range(0.95f, 1.05f);
            }

            // loop sound or play shoot sound
            if (loopShootSound)
            {
                // A looping sound is started only once and keeps playing across shots.
                if (!gunAudio.isPlaying)
                {
                    gunAudio.Play();
                }
            }
            else
            {
                gunAudio.Play();
            }
        }
    }

    /// <summary>
    /// Affects only looping sounds on non-slave shooters; one-shot sounds simply end on their own.
    /// </summary>
    protected void CheckStopShootEffect()
    {
        // loop sound flag
        if (!loopShootSound || slave)
        {
            return;
        }

        // sounds: stopped once the trigger is released or a reload starts
        if (!shooting || reloading || !SettingsManager.enableSounds)
        {
            if (gunAudio != null && gunAudio.isPlaying)
            {
                gunAudio.Stop();
            }
        }
    }

    public virtual void InstantFire()
    {
    }

    public void setButtonText()
    {
    }

    // return bullet speed parameter
    public float GetBulletSpeed()
    {
        return bulletSpeed;
    }
    
	// return gun shoot heat
    public float GetShootHeat()
    {
        return shootHeat;
    }

    protected void FindNetworkAgent()
    {
        if (networkAgent == null)
        {
            // The agent is looked up on the root object, once per shooter, on the first activation
            // that finds it.
            networkAgent = transform.root.GetComponent<NetworkAgent>();
        }

        if (networkAgent != null)
        {
            // This overwrites the isPlayer value from FindComponents with the check on the agent's
            // object.
            isPlayer = networkAgent.GetComponent<PlayerController>() != null;
            localControl = networkAgent.LocalControl;
        }
        else
        {
            // With no network agent the shooter acts as locally controlled.
            localControl = true;
        }
    }

    /// <summary>
    /// Refreshes the cached flag after the agent's control has changed.
    /// </summary>
    public void CheckLocalControl()
    {
        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
    }

    /// <summary>
    /// Ends all coroutines and clears the flags, so that re-enabling starts idle and not reloading.
    /// </summary>
    void OnDisable()
    {
        // disable prev actions
        StopAllCoroutines();

        shooting = false;
        halfCdDone = false;
        shootingThis = false;

        // Set directly, so the weapon manager is not told through the ShootingFact setter.
        shootingFact = false;
        shootingCorRunning = false;
        reloading = false;
        
        DeactivateWeapon();
    }
}





/// <summary>
/// Fires a static beam object that is switched on for each shot, instead of spawning bullets.
/// </summary>
public class ShooterBeam : Shooter
{
    // bullet visual
    [Space(10)]
    public GameObject   bulletStatic;

    // bullet component of the static visual
    protected Bullet myStaticBullet;

    // normal shooting function
    public override void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos, int targetId)
    {
        // validity check - if we are destroyed during last wait interval we should stop shooting
        if (myGameObject == null || !myGameObject.activeSelf)
        {
            // Checked because Shoot can run from coroutines after the object was destroyed or
            // deactivated.
            return;
        }

        // can shoot
        if (weaponManager != null)
        {
            if (!weaponManager.CanShoot())
            {
                return;
            }
        }

        // Off and then on, so that the beam restarts even when it is still active from the
        // previous shot.
        BulletStaticActivate(false);
        BulletStaticActivate(true);
        
        // optional sound if provided
        if (SettingsManager.enableSounds && gunAudio != null && !gunAudio.isPlaying)
        {
            if (randomSoundPitch)
            {
                // Beam pitch varies by up to 15%, and the sound starts only when it is not already
                // playing.
                gunAudio.pitch = startSoundPitch * Random.Range(0.85f, 1.15f);
            }
            gunAudio.Play();
        }

        if (myStaticBullet != null)
        {
            // The beam gets distance 0 and target -1; networkAgent must be set.
            myStaticBullet.SetBullet(networkAgent.PlayerIdAi, networkAgent.TeamIdAi, damage, 0f, -1);
        }

        if (clipSize != 0)
        {
            // Clip and burst counters drop by one per beam shot when they are enabled.
            ammoInClip--;
        }

        if (burstSize != 0)
        {
            ammoInBurst--;
        }
        
        // UI info
        if (weaponManager != null)
        {
            weaponManager.UpdateAmmo(-bulletsConsuption);
        }

        // player recoil visualization
        if (localControl && playerController != null && playerController.enabled)
        {
            // Beam recoil is applied unscaled, with no first-shot reduction.
            playerController.VisualizeRecoil(recoilValues);
        }

        if (!constantAnimation)
        {
            PlayWeaponAnimation();
        }

        if (shootByRPC)
        {
            // An identity rotation and a zero position are sent, leaving direction and position to
            // the receiver.
            networkAgent.SendShootRPC(specialWeapon, weaponIndex, Quaternion.identity, Vector3.zero, -1);
        }
    }

    // function switching on an off visual element
    private void BulletStaticActivate(bool mode)
    {
        if (bulletStatic != null)
        {
            bulletStatic.SetActive(mode);
        }
    }
    
    /// <summary>
    /// The old beam's parent, local position and rotation carry over. The Bullet is cached again,
    /// and the beam stays hidden until the next Shoot.
    /// </summary>
    public void ReplaceStaticBullet(GameObject _staticBulletPrefab)
    {
        Vector3 localPosition = Vector3.zero;
        Quaternion localRotation = Quaternion.identity;
        Transform localParent = null;
        
        if (bulletStatic != null)
        {
            localPosition = bulletStatic.transform.localPosition;
            localRotation = bulletStatic.transform.localRotation;
            localParent = bulletStatic.transform.parent;
            Destroy(bulletStatic);
        }
        
        bulletStatic = _staticBulletPrefab.Spawn(localParent);
        bulletStatic.transform.localPosition = localPosition;
        bulletStatic.transform.localRotation = localRotation;
        myStaticBullet = bulletStatic.GetComponent<Bullet>();
        bulletStatic.SetActive(false);
    }
    
    protected override void FindComponents()
    {
        base.FindComponents();
        if (bulletStatic != null)
        {
            // Caches the Bullet so that Shoot can set owner, team and damage on it each shot.
            myStaticBullet = bulletStatic.GetComponent<Bullet>();
        }
    }
}




// class for bullet shooter
public class ShooterBullet : Shooter
{
    // bullet prefab
    [Space(10)]
    public GameObject   bulletPrefab;
    /// <summary>
    /// Shells are spawned at shellOutTransform only when this shooter is within 10 units of the
    /// camera.
    /// </summary>
    public GameObject   shellPrefab;

    // bullet game objects
    protected GameObject        bullet;

    // bullet settings
    public int                  bulletsAtOnce;
    public int                  maxBulletsOnScene;

    // network instantiation
    protected bool                   networkedBullet;
    
    /// <summary>
    /// Rotation and position last sent in a shoot RPC; see the end of SpawnBullet.
    /// </summary>
    protected Quaternion    rpcRotation;
    protected Vector3       rpcCoord;
    
    // spread horizontal - static bullet offset vertical - random
    public float        spreadX = 3f;
    /// <summary>
    /// Chaotic spread draws random angles in ±spreadX and ±spreadY; the fixed fan uses only
    /// spreadY.
    /// </summary>
    public float        spreadY = 3f;
    public bool         chaoticSpread = true;

    // transforms cache
    protected Transform     cameraTransform;
    protected Transform     myTransform;

    /// <summary>
    /// Slaves skip pooling; each prefab gets CreatePool(1) when it is assigned.
    /// </summary>
    public override void CreatePool()
    {
        if (slave)
        {
            return;
        }

        // bullets and others
        if (bulletPrefab != null)
        {
            bulletPrefab.CreatePool(1);
        }
        
        if (shellPrefab != null)
        {
            shellPrefab.CreatePool(1);
        }
    }

    /// <summary>
    /// The ammo and recoil work happens in SpawnBullet, after the optional delay.
    /// </summary>
    public override void Shoot(Quaternion _rpcBulletDir, Vector3 _rpcBulletPos, int _targetId)
    {
        // validity check - if we are destroyed during last wait interval we should stop shooting
        if (myGameObject == null || !myGameObject.activeSelf)
        {
            return;
        }

        // can shoot
        if (weaponManager != null)
        {
            if (!weaponManager.CanShoot())
            {
                return;
            }
        }

        // delay shoot if needed
        if (shootDelayTime == 0f || !localControl)
        {
            // Copies not under local control, and shooters with no delay, spawn at once.
            SpawnBullet(_rpcBulletDir, _rpcBulletPos, _targetId);
        }
        else
        {
            // This coroutine is cancelled by StopAllCoroutines in ActivateWeapon and OnDisable,
            // which drops the pending shot.
            shootDelayCoroutine = StartCoroutine(ShootDelayCor(_rpcBulletDir, _rpcBulletPos, _targetId));
        }
    }

    private IEnumerator ShootDelayCor(Quaternion _rpcBulletDir, Vector3 _rpcBulletPos, int _targetId)
    {
        // wait a while
        float delayTime = 0f;
        while (delayTime < shootDelayTime)
        {
            // Yielding before adding time means even a tiny delay waits at least one frame.
            yield return null;
            delayTime += Time.deltaTime;
        }

        SpawnBullet(_rpcBulletDir, _rpcBulletPos, _targetId);
    }

    /// <summary>
    /// Spawns bulletsAtOnce bullets, then applies effects, ammo, recoil, animation and the RPC once
    /// for the whole shot.
    /// </summary>
    private void SpawnBullet(Quaternion _rpcBulletDir, Vector3 _rpcBulletPos, int _targetId)
    {
        bullet = null;
        bulletNum = 0;

        bulletNum = 0;
        while (bulletNum < bulletsAtOnce)
        {
            // calculate bullet part rotation
            if (chaoticSpread)
            {
                // Integer division: the factor is 1 until bulletInQueue reaches maxBulletInQueue.
                // With maxBulletInQueue 2 and 5 pellets, the queue goes 0,1,2,3,2, so pellets 3–5
                // spread twice as wide.
                barrelEndRotation = Quaternion.Euler(Random.Range(-spreadX, spreadX)*(1+bulletInQueue/maxBulletInQueue), Random.Range(-spreadY, spreadY)*(1+bulletInQueue/maxBulletInQueue), 0f);
                // increase shooting set if multiple bullets at once
                if (bulletsAtOnce > 1)
                {
                    // Each extra pellet advances the queue; the <= check lets it go one above
                    // maxBulletInQueue before it drops back.
                    bulletInQueue = bulletInQueue <= maxBulletInQueue ? bulletInQueue + 1 : maxBulletInQueue;
                }
            }
            else
            {
                // Fixed fan for non-chaotic spread: pellets sit evenly from -spreadY/2 to
                // +spreadY/2 (e.g. 3 pellets, spreadY 6 give -3, 0, +3). A single bullet goes
                // straight.
                barrelEndRotation = Quaternion.Euler(0f, bulletsAtOnce > 1 ? spreadY * ((bulletNum * 1f) / (bulletsAtOnce * 1f - 1f) - 0.5f) : 0f, 0f);
            }

            // apply rpc/local rotation or keep static
            barrelEndRotation = _rpcBulletDir == Quaternion.identity ? barrelEndRotation*barrelEndTransform.rotation : _rpcBulletDir;

            // apply fixed shooting point
            barrelEndPosition = _rpcBulletPos == Vector3.zero ? barrelEndTransform.position : _rpcBulletPos;

            // instantiation of a bullet
            // networked instantiation for other players to see the effect
            if (networkedBullet)
            {
                // spawn bullets
                if (localControl)
                {
                    // Networked bullets are spawned only by the controlling side; other copies
                    // play effects and use ammo but create no bullet.
                    bullet = networkAgent.ClientSpawn(bulletPrefab.name, false, barrelEndPosition, barrelEndRotation);
                    bullet.GetComponent<Bullet>().SetBullet(networkAgent.PlayerIdAi, networkAgent.TeamIdAi, damage, distance, _targetId);
                }
            }
            else // instantiation localy
            {
                // Local bullets come from bulletPrefab.Spawn and carry the agent's owner and team
                // IDs.
                bullet = bulletPrefab.Spawn(barrelEndPosition, barrelEndRotation);
                bullet.GetComponent<Bullet>().SetBullet(networkAgent.PlayerIdAi, networkAgent.TeamIdAi, damage, distance, _targetId);
            }

            bulletNum++;
        }

        // shoot animation and effects
        PlayShootEffect(true);
        // Uses cameraTransform and myTransform cached in FindComponents, so spent shells appear
        // only near the camera.
        if (shellPrefab != null && Vector3.Magnitude(myTransform.position-cameraTransform.position) < 10f)
        {
            shellPrefab.Spawn(shellOutTransform.position, shellOutTransform.rotation);
        }

        if (clipSize != 0)
        {
            // Ammo drops by one per call, not per pellet.
            ammoInClip--;
        }

        if (burstSize != 0)
        {
            ammoInBurst--;
        }
        
        // UI info
        if (weaponManager != null)
        {
            weaponManager.UpdateAmmo(-bulletsConsuption);
        }

        // player recoil visualization
        if (localControl && playerController != null && playerController.enabled)
        {
            // if rpcShooting then controll the queue trough shooting cor behaviour (otherwise first bullet will have no recoil)
            if (!shootByRPC)
            {
                // Vector2 divided by int: recoil (2,4) becomes (1,2) with a queue of 0 and stays
                // (2,4) with a queue of 1 or more. The loop raises the queue after Shoot, so the
                // first shot of a run is halved.
                recoilValuesCorrected = bulletInQueue >= 2 ? recoilValues : recoilValues / (2 - bulletInQueue);
            }
            else
            {
                recoilValuesCorrected = recoilValues;
            }

            playerController.VisualizeRecoil(recoilValuesCorrected);
        }

        if (!constantAnimation)
        {
            PlayWeaponAnimation();
        }

        // send info to server what weapon is shooting
        if (shootByRPC)
        {
            // A single bullet sends its spread rotation when rpcSendRotation is false.
            // Multi-pellet shots, or shots with rpcSendRotation set, send identity, which
            // SpawnBullet treats as using the local barrel.
            rpcRotation = !rpcSendRotation && bulletsAtOnce <= 1 ? barrelEndRotation : Quaternion.identity;
            // A zero position likewise makes SpawnBullet use the local barrel position.
            rpcCoord = !rpcSendPosition ? Vector3.zero : barrelEndTransform.position;
            // call a logic
            networkAgent.SendShootRPC(specialWeapon, weaponIndex, rpcRotation, rpcCoord, _targetId);
        }
    }

    /// <summary>
    /// Runs the base setup first, then caches the camera and reads the bullet prefab's speed and
    /// networking.
    /// </summary>
    protected override void FindComponents()
    {
        base.FindComponents();
        
        // object components find
        cameraTransform = ObjectFinder.GetCamera().transform;
        myTransform = transform;

        // bullet attributes
        if (bulletPrefab != null)
        {
            try
            {
                bulletSpeed = bulletPrefab.GetComponent<Bullet>().bulletSpeed;
                // Speeds above 20 are replaced by 90; for example 50 becomes 90, while 15 stays
                // 15.
                bulletSpeed = bulletSpeed > 20f ? 90f : bulletSpeed;

                // network agent to use move sync on bullet
                if (bulletPrefab.GetComponent<NetworkAgentBullet>() != null)
                {
                    // A NetworkAgentBullet on the prefab switches spawning to
                    // networkAgent.ClientSpawn.
                    networkedBullet = true;
                }
            }
            catch
            {
                // Any exception while reading the prefab falls back to the same 999 used when
                // there is no bullet.
                bulletSpeed = 999f;
            }
        }
        else
        {
            bulletSpeed = 999f;
        }
    }

    /// <summary>
    /// Called from OnDisable; it hides the muzzle particles and the light so that they do not stay
    /// visible.
    /// </summary>
    protected override void DeactivateWeapon()
    {
        base.DeactivateWeapon();
        if (shootParticles != null)
        {
            shootParticles.SetActive(false);
        }

        if (shootLight != null)
        {
            shootLight.enabled = false;
        }
    }
}
