/// <summary>
/// Applies bullet status effects to a character: fire burns over time, frost slows movement, and
/// healing shows a visual, each effect with a spawned visual attached to the character. When a hit
/// lands while an effect is already going, the existing visual is recharged and the running
/// coroutine's timer is reset instead of a second coroutine being started. Frost and fire gameplay
/// runs only on the instance whose NetworkAgent has local control. The other classes fade out a
/// splash screen, scroll a tank-track texture with speed, grow, spin and fill a targeting indicator
/// before hiding it, and hide a team-switch button outside team modes or after game over.
/// </summary>
public class SpecialBulletEffectApplyer : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject iceCubePrefab;
    public UnityEngine.GameObject fireEffectPrefab;
    public UnityEngine.GameObject healingEffectPrefab;
    public UnityEngine.Transform effectBaseTransform;
    private UnityEngine.GameObject spawnedIceCube;
    private UnityEngine.GameObject spawnedFireEffect;
    private UnityEngine.GameObject spawnedHealingEffect;
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private Ai ai;
    private UnityEngine.AI.NavMeshAgent navMeshAgent;
    private CharacterStats characterStats;
    private ParticleSystemMultiplier particleSystemMultiplier;
    private HitEffect hitEffectFreeze;
    private HitEffect hitEffectFire;
    private HitEffect hitEffectHeal;
    /// <summary>
    /// Elapsed slow time, kept in a field so a new frost hit in Freeze can reset the running
    /// FreezeCor.
    /// </summary>
    private float freezeTime;
    private bool frostCorRunning;
    /// <summary>
    /// Length of the collider's bounds diagonal, set in Start; a 1x2x2 box gives 3. Fire particles
    /// are scaled to half of it.
    /// </summary>
    private float objectSize;
    private float fireTime;
    private float fireCooldown;
    /// <summary>
    /// FireCor reads this on every tick, so a new fire hit changes the damage of a burn that is
    /// already running.
    /// </summary>
    private float firePower;
    private bool fireCorRunning;
    private bool isPlayer;
    private UnityEngine.Coroutine freezeCor;
    private UnityEngine.Coroutine fireCor;
    private void Start() {
        networkAgent = GetComponent<NetworkAgent>();
        playerController = GetComponent<PlayerController>();
        characterStats = GetComponent<CharacterStats>();
        ai = GetComponent<Ai>();
        navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        // Needs a Collider on this object, or Start fails here.
        objectSize = GetComponent<UnityEngine.Collider>().bounds.size.magnitude;
        // A disabled PlayerController counts as non-player, so the NavMeshAgent speed path is used
        // instead.
        if (playerController != null && playerController.isActiveAndEnabled)
            isPlayer = true;
        if (effectBaseTransform == null)
            effectBaseTransform = transform;
    }
    private void OnDisable() {
        StopAllCoroutines();
        // A freeze or burn stopped here ends here: full speed again, and the next hit starts anew.
        if (frostCorRunning) {
            if (isPlayer)
                playerController.SetSpeedEffect(1);
            else if (navMeshAgent != null && ai != null)
                navMeshAgent.speed = ai.MaxSpeed;
        }
        frostCorRunning = false;
        fireCorRunning = false;
    }
    /// <summary>
    /// Only Fire, Frost and Healing do anything. playerId reaches only the fire path, where it is
    /// passed to TakeDamage with each burn tick.
    /// </summary>
    public void ApplyEffect(Bullet.DamageType effectType, float effectPower, float effectTime, int playerId) {
        switch (effectType) {
            case Bullet.DamageType.Fire:
                Fire(effectPower, effectTime, playerId);
                break;
            case Bullet.DamageType.Frost:
                Freeze(effectPower, effectTime);
                break;
            case Bullet.DamageType.Healing:
                Heal(effectPower, effectTime);
                break;
        }
    }
    private void Heal(float effectPower, float effectTime) {
        // Healing here only spawns or refreshes the visual; with no prefab assigned it returns at
        // once.
        if (healingEffectPrefab == null)
            return;
        if(spawnedHealingEffect == null) {
            // Random yaw only, and parented to this transform rather than effectBaseTransform,
            // unlike ice and fire.
            spawnedHealingEffect = healingEffectPrefab.Spawn(effectBaseTransform.position, UnityEngine.Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
            spawnedHealingEffect.transform.SetParent(transform);
            hitEffectHeal = spawnedHealingEffect.GetComponent<HitEffect>();
            hitEffectHeal.maxLifeTime = effectTime;
        } else {
            // Recharge and then a fresh maxLifeTime keep the visual alive for the new hit's
            // duration.
            hitEffectHeal.Recharge();
            hitEffectHeal.maxLifeTime = effectTime;
        }
    }
    private void Freeze(float effectPower, float effectTime) {
        // An inactive cube is treated like a missing one, so a new cube is spawned instead of
        // recharging a hidden one.
        if(spawnedIceCube == null || !spawnedIceCube.activeSelf) {
            spawnedIceCube = iceCubePrefab.Spawn(effectBaseTransform.position,
                UnityEngine.Quaternion.Euler(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)));
            spawnedIceCube.transform.SetParent(effectBaseTransform);
            hitEffectFreeze = spawnedIceCube.GetComponent<HitEffect>();
            hitEffectFreeze.maxLifeTime = effectTime;
        } else {
            hitEffectFreeze.Recharge();
            hitEffectFreeze.maxLifeTime = effectTime;
        }
        // Remote copies only show the ice cube; the speed change happens where the agent is
        // controlled locally.
        if (networkAgent.LocalControl) {
            if (frostCorRunning && freezeCor != null) {
                // Restarts the slow with the first hit's power and duration; the new values are
                // not used. Duration 3 s, re-hit at 2 s with duration 5: the slow ends at 5 s.
                freezeTime = 0;
            } else
                freezeCor = StartCoroutine(FreezeCor(effectPower, effectTime));
        }
    }
    private System.Collections.IEnumerator FreezeCor(float freezePower, float freezeDuration) {
        frostCorRunning = true;
        if (isPlayer)
            playerController.SetSpeedEffect(1 - freezePower);
        else if (navMeshAgent != null && ai != null)
            navMeshAgent.speed = ai.MaxSpeed * (1 - freezePower);
        freezeTime = 0f;
        // Counts scaled frame time, so a paused time scale holds the slow in place.
        while (freezeTime < freezeDuration) {
            freezeTime += UnityEngine.Time.deltaTime;
            yield return null;
        }
        // Restores full speed for players or the AI's MaxSpeed once the time runs out.
        if (isPlayer)
            playerController.SetSpeedEffect(1);
        else if (navMeshAgent != null && ai != null)
            navMeshAgent.speed = ai.MaxSpeed;
        frostCorRunning = false;
        yield break;
    }
    private void Fire(float effectPower, float effectTime, int playerId) {
        // Same rule as frost: an inactive effect is respawned, not recharged.
        if (spawnedFireEffect == null || !spawnedFireEffect.activeSelf) {
            spawnedFireEffect = fireEffectPrefab.Spawn(effectBaseTransform.position, UnityEngine.Quaternion.identity);
            spawnedFireEffect.transform.SetParent(effectBaseTransform);
            hitEffectFire = spawnedFireEffect.GetComponent<HitEffect>();
            hitEffectFire.maxLifeTime = effectTime;
            particleSystemMultiplier = spawnedFireEffect.GetComponent<ParticleSystemMultiplier>();
            if (particleSystemMultiplier != null)
                particleSystemMultiplier.multiplier = objectSize / 2;
        } else {
            hitEffectFire.Recharge();
            hitEffectFire.maxLifeTime = effectTime;
        }
        if (networkAgent.LocalControl) {
            if (fireCorRunning && fireCor != null) {
                // Resetting both timers restarts the burn at the new power, but its length stays
                // the first hit's _fireDuration.
                fireTime = 0;
                fireCooldown = 0;
                firePower = effectPower;
            } else {
                fireCor = StartCoroutine(FireCor(effectPower, effectTime, playerId));
            }
        }
    }
    private System.Collections.IEnumerator FireCor(float _firePower, float _fireDuration, int _playerId) {
        fireCorRunning = true;
        fireTime = 0;
        fireCooldown = 0;
        firePower = _firePower;
        while (fireTime < _fireDuration) {
            fireTime += UnityEngine.Time.deltaTime;
            fireCooldown += UnityEngine.Time.deltaTime;
            // Ticks after each _fireDuration / 3.5 seconds. For 7 s that is every 2 s, giving
            // about three ticks; the fourth would need 8 s. The overshoot is dropped when the
            // cooldown resets, so ticks drift slightly later.
            if (fireCooldown > _fireDuration / 3.5f) {
                fireCooldown = 0;
                // Burn damage uses the current firePower and credits _playerId, at this
                // character's position with no force.
                characterStats.TakeDamage(Bullet.DamageType.Fire, firePower, 1, transform.position, UnityEngine.Vector3.zero, 0, 0, _playerId);
            }
            yield return null;
        }
        fireCorRunning = false;
        yield break;
    }
}
public class SplashScreenVisualisation : UnityEngine.MonoBehaviour {
    public float totalLifeTime = 0.5f;
    public float fadeTime = 0.2f;
    private float lifetime;
    private UnityEngine.CanvasGroup canvasGroup;
    private UnityEngine.GameObject splashGameobject;
    private void Start() {
        canvasGroup = GetComponent<UnityEngine.CanvasGroup>();
        splashGameobject = gameObject;
        StartCoroutine(SplashCoroutine());
    }
    private System.Collections.IEnumerator SplashCoroutine() {
        lifetime = 0f;
        // Holds full alpha for totalLifeTime minus fadeTime, 0.3 s with the defaults, and then
        // fades over fadeTime.
        while (lifetime < totalLifeTime - fadeTime) {
            lifetime += UnityEngine.Time.deltaTime;
            yield return null;
        }
        lifetime = 0f;
        while (lifetime < fadeTime) {
            // Alpha falls linearly: halfway through a 0.2 s fade, at 0.1 s, alpha is 0.5. With
            // fadeTime 0 this loop never runs.
            canvasGroup.alpha = 1 - lifetime / fadeTime;
            lifetime += UnityEngine.Time.deltaTime;
            yield return null;
        }
        // Start runs only once, so enabling the object again does not replay the splash.
        splashGameobject.SetActive(false);
        yield break;
    }
    private void OnDisable() {
        StopAllCoroutines();
    }
}
public class TankTrackControl : UnityEngine.MonoBehaviour {
    /// <summary>
    /// The negative default reverses the scroll direction relative to Speed.
    /// </summary>
    public float speedCoeff = -1;
    public UnityEngine.Renderer rend;
    private UnityEngine.Material mat;
    private float speed;
    public float Speed {
        get { return speed; }
        set { speed = value; }
    }
    private float textureOffset, textureOffsetNext;
    private float startVolume;
    private void Start() {
        // Reading material gives this renderer its own material instance, so other renderers
        // sharing it do not scroll.
        mat = rend.material;
        StartCoroutine(RotateTracksCor());
    }
    private System.Collections.IEnumerator RotateTracksCor() {
        while (true) {
            // At zero speed the offset stays where it was.
            if (speed != 0) {
                if (textureOffsetNext < -1000)
                    textureOffsetNext = 0;
                textureOffsetNext = textureOffset + speed * speedCoeff;
                // Lerp covers the fraction deltaTime of a gap equal to speed*speedCoeff, so the
                // offset moves speed*speedCoeff*deltaTime per frame. With speed 2, coeff -1 and dt
                // 0.02, it moves by -0.04.
                textureOffset = UnityEngine.Mathf.Lerp(textureOffset, textureOffsetNext, UnityEngine.Time.deltaTime);
                mat.mainTextureOffset = new UnityEngine.Vector2(textureOffset, 0);
            }
            yield return null;
        }
    }
}
public class TargetingSystemEffect : UnityEngine.MonoBehaviour {
    public float rotationSpeed = 150;
    public float expandTime = 1;
    public float totalLifeTime = 5;
    public float targetSize = 1f;
    public UnityEngine.UI.Image indicator;
    private UnityEngine.Transform myTransform;
    private float lifetime;
    private float sizeCoeff;
    void Awake() {
        myTransform = GetComponent<UnityEngine.Transform>();
    }
    /// <summary>
    /// Each enable restarts the effect from zero scale and zero fill.
    /// </summary>
    private void OnEnable() {
        StartCoroutine(Lifetime());
    }
    private void OnDisable() {
        StopAllCoroutines();
    }
    private System.Collections.IEnumerator Lifetime() {
        lifetime = 0;
        if (indicator != null)
            indicator.fillAmount = 0;
        // With expandTime 0 or less the current scale is kept and the expand step is skipped.
        if (expandTime > 0)
            myTransform.localScale = new UnityEngine.Vector3(0, 0, 0);
        while (lifetime < totalLifeTime) {
            if (expandTime > 0 && lifetime < expandTime) {
                // expandTime 1 and lifetime 0.5 give half of targetSize. Scale grows only while
                // lifetime is below expandTime.
                sizeCoeff = lifetime / expandTime;
                myTransform.localScale = new UnityEngine.Vector3(sizeCoeff, sizeCoeff, sizeCoeff) * targetSize;
            }
            if (indicator != null)
                indicator.fillAmount = lifetime / totalLifeTime;
            if (rotationSpeed != 0) {
                // Spins around its own forward axis at rotationSpeed degrees per second.
                myTransform.RotateAround(myTransform.position, myTransform.forward, UnityEngine.Time.deltaTime * rotationSpeed);
            }
            lifetime += UnityEngine.Time.deltaTime;
            yield return null;
        }
        // Hiding the object triggers OnDisable, which stops the coroutines.
        gameObject.SetActive(false);
        yield break;
    }
}
public class TeamSwitchButton : UnityEngine.MonoBehaviour {
    private Director director;
    private PlayerSpawner playerSpawner;
    private void OnEnable() {
        StartCoroutine(initializeCor());
    }
    public void TeamSwitch() {
        // Uses the spawner found by initializeCor.
        playerSpawner.TeamSwitch();
    }
    private System.Collections.IEnumerator initializeCor() {
        // The checks run one frame after enabling, not inside OnEnable itself.
        yield return null;
        if (!PlayerSpawner.TeamBasedGameMode)
            gameObject.SetActive(false);
        // Lookups are cached, so later enables skip the search.
        if (playerSpawner == null)
            playerSpawner = ObjectFinder.GetPlayerSpawner();
        if (director == null)
            director = ObjectFinder.GetDirector();
        // After game over the button is hidden even in team modes.
        if (director.GameOver)
            gameObject.SetActive(false);
        yield break;
    }
    private void OnDisable() {
        StopAllCoroutines();
    }
}
