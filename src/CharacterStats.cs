/*
 * Tracks a networked actor's health, damage resistances and death. Awake collects sibling
 * components and records the inspector max health. SetSearhableCharacter then registers the actor
 * in a shared static list, and SetAlive sets health to full, scaled by the player count.
 * GetHealthSlider then binds a health bar. Damage, healing, repair and regeneration all go through
 * UpdateHealth. Under local control it changes health itself; otherwise it copies the NetworkAgent
 * values. It then refreshes the slider and asks the agent to destroy the actor once health reaches
 * zero. CharacterDeath later spawns the death effect and corpse and raises static events.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common;
using UnityEngine;

public class CharacterStats : MonoBehaviour
{
	public ActorType actorType;
	public SearchableCharacter.SearchableCharacterType searchableCharacterType;
    public int actorId = 0;
    /// <summary>
    /// Used by GetRewardScore and by the searchable registration; 0 makes the reward 0.
    /// </summary>
    public int power = 1;
    public float maxHealth = 0f;
    public float currentHealth = 0f;
    /// <summary>
    /// Fraction of maxHealth restored per regen tick; RegenCor only starts if this is above 0 when
    /// the object is enabled.
    /// </summary>
    public float regenRate = 0f;
	/// <summary>
	/// Seconds that must accumulate between regen ticks.
	/// </summary>
	public float regenCooldown = 0f;
	public GameObject deathEffectPrefab;
	public GameObject deadBodyPrefab;
	public GameObject spownEffect;
	public GameObject healthBarPrefab;
    /// <summary>
    /// Shared by every instance: SetSearhableCharacter adds to it, OnDisable removes from it and
    /// OnApplicationQuit clears it.
    /// </summary>
    public static List<SearchableCharacter> searhableCharacters = new List<SearchableCharacter>();

	[Space(10f)]
    public Animator hitAnimator;
    /// <summary>
    /// Hash of the "Hit" trigger, set in FindElements only when hitAnimator is assigned.
    /// </summary>
    private int hitAnimId = 0;
    private bool hitAnimRunning;

	/// <summary>
	/// Per-type multipliers picked in TakeDamage; 1 leaves damage unchanged, and any value below 1
	/// also blocks the special effects of fire, frost and healing hits.
	/// </summary>
	[Space(10f)] public float damageCoeffBallistic = 1f;
    public float damageCoeffFire = 1f;
    public float damageCoeffFrost = 1f;
    public float damageCoeffArmorPiercing = 1f;
    public float damageCoeffExplosive = 1f;
    public float damageCoeffAcid = 1f;
    public float damageCoeffElecticity = 1f;
    public float damageCoeffHealing = 1f;

    private Transform healthBarPosition;
    /// <summary>
    /// Player id of the last damage source, passed to NetworkAgent.Destroy on death.
    /// </summary>
    private int lastHitterId = -777;
    private int damageTypeId = -1;

    private float damageCoeffResult = 1f;
    /// <summary>
    /// Kept as a field, so a damage type that TakeDamage does not match reuses the coefficient of
    /// the previous hit.
    /// </summary>
    private float damageCoeffArmor = 1f;

    /// <summary>
    /// Inspector max health captured in Awake; SetAlive always scales from it, so repeated calls
    /// don't compound.
    /// </summary>
    private float initialMaxHealth = 0;
    private float correctedMaxHealth = 0;

    private bool localControl = true;

    private float tempFloat;

    private GameObject go;
    private DeadBodyLifetime deadBodyHelper;
    /// <summary>
    /// Encrypted text of currentHealth + maxHealth keyed by the session id; SetAlive and
    /// UpdateHealth write it, and UpdateHealth compares it on every local player health change.
    /// </summary>
    private string playerStateData;

    private bool demoMode;
    private bool deathAnim = false;
    private bool repaired = false;
    private bool canTakeDamage = true;
    private bool isPlayer;
    private bool activateBulletEffect;
    private bool baseAttackedWarningCorRunning;
    private bool healthBonusRecieved;
    private bool dataMatching;

    private Bullet deathEffectBullet;
    private HealthSlider healthSlider;
    private Vector3 hitPointPosition;
    private Vector3 stopForceVector;

    private Transform transf;
    private Transform battlePlatform;
    private Transform weaponPlatform;
    private Transform deadWeaponPlatform;
    private Transform forceField;
    private Transform healthField;
    private Vector3 lastPos;
    private Quaternion lastRot;
    private GameManager gameManager;
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private Coroutine HitCooldownCor;
	private MonsterCustomizer monsterCustomizer;
	private SpecialBulletEffectApplyer specialBulletEffectApplyer;
	private SearchableCharacter mySearchableCharacter;

#region events
	public delegate void HitCameraShake(float shakeForce);
	public delegate void DamageRecievedEvent(float damage, float damageCoeff);
	public delegate void PlayerDestroyed();
	public delegate void BaseDestroyed(int baseId);
	public static event HitCameraShake OnHitCameraShake;
	public static event DamageRecievedEvent OnDamageReceived;
	public static event PlayerDestroyed OnPlayerDestroyed;
	public static event BaseDestroyed OnBaseDestroyed;
#endregion

	private void Awake()
    {
        // References are collected here so that OnEnable, Start and later calls can rely on them.
        FindElements();
    }

	public HealthSlider HealthSlider
	{
		get
		{
			return healthSlider;
		}
	}

	/// <summary>
	/// Max health after the last SetAlive scaling.
	/// </summary>
	public float CorrectedMaxHealth
	{
		get
		{
			return correctedMaxHealth;
		}
	}

	void Start()
    {
        // Without a NetworkAgent the actor counts as locally controlled; CheckLocalControl
        // refreshes this later.
        if (networkAgent != null) localControl = networkAgent.LocalControl;
        else localControl = true;

        demoMode = ObjectFinder.GetDemoMode();

        // CharacterDeath only calls SetBullet on the spawned effect when this cached Bullet
        // exists.
        if (deathEffectPrefab != null)
	        deathEffectBullet = deathEffectPrefab.GetComponent<Bullet>();
    }

	void OnEnable()
	{
		// Pools of one are prepared on each enable so CharacterDeath can Spawn the corpse and
		// effect.
		if (deadBodyPrefab != null)
		{
			deadBodyPrefab.CreatePool(1);
		}

		if (deathEffectPrefab != null)
		{
			deathEffectPrefab.CreatePool(1);
		}

		StartCoroutine(showSpownEffect());
        if (regenRate > 0) StartCoroutine(RegenCor());
    }

	/// <summary>
	/// Power 0 yields 0 even for players; a player otherwise yields 2000, and any other actor 100
	/// per power level, e.g. power 3 gives 100 + 2 * 100 = 300.
	/// </summary>
	public int GetRewardScore()
	{
		if (power == 0)
			return 0;

		if (isPlayer)
			return 2000;

		return 100 + (power - 1) * 100;
	}

	/// <summary>
	/// Needs networkAgent, and ends by resetting health to full through SetAlive on every call.
	/// </summary>
	public void SetSearhableCharacter()
	{
	    // An enabled PlayerController overrides the inspector type with Player.
	    if (playerController != null && playerController.enabled)
	    {
		    searchableCharacterType = SearchableCharacter.SearchableCharacterType.Player;
	    }

		// The SearchableCharacter is added and listed only once; later calls just refresh its team
		// and player ids.
		if (mySearchableCharacter == null)
		{
            if (networkAgent == null)
            {
                networkAgent = transform.GetComponent<NetworkAgent>();
            }

			mySearchableCharacter = gameObject.AddComponent<SearchableCharacter>();
			mySearchableCharacter.SetSearchableCharacter(
				transform,
				power,
				networkAgent.TeamId,
				networkAgent.PlayerId,
				networkAgent.photonView.viewID,
				searchableCharacterType,
                this
			);
			searhableCharacters.Add(mySearchableCharacter);
		}
		else
		{
			mySearchableCharacter.scTeamId = networkAgent.TeamId;
			mySearchableCharacter.scPlayerId = networkAgent.PlayerId;
		}

        // Actors with team id -777 and no BaseSpawner get more health per extra player: with 3
        // players a normal actor gets 1 + 2 * 0.4 = 1.8, so 100 health becomes 180, and a boss
        // gets 1 + 2 * 0.33 = 1.66.
        if (networkAgent.TeamId == -777 && gameObject.GetComponent<BaseSpawner>() == null)
        {
            int playersOnServer = NetworkScoreManager.PlayersCount;

            if (playersOnServer > 1)
            {
                float damageCoeff = searchableCharacterType == SearchableCharacter.SearchableCharacterType.Boss ?
                    0.33f : 0.4f;

                SetAlive(1 + (playersOnServer - 1) * damageCoeff);
            }
            else SetAlive(1f);
        }
        else SetAlive(1f);
        // Called last so the bar shows the health SetAlive just set.
        GetHealthSlider();
	}

	/// <summary>
	/// A Fire or Frost typed actor takes 0.75 of the damage from its own element, which in
	/// TakeDamage also stops that element's special effect on it.
	/// </summary>
	public void SetDamageType(int _damageType)
    {
        if (monsterCustomizer != null)
        {
            monsterCustomizer.SetMonsterType(_damageType);
        }
        switch (_damageType)
        {
            case (int)Bullet.DamageType.Fire:
                damageCoeffFire = 0.75f;
                break;
            case (int)Bullet.DamageType.Frost:
                damageCoeffFrost = 0.75f;
                break;
        }
    }

    public void GetHealthSlider()
    {
        // Any previous bar is released first so repeated calls don't leave a stale one.
        if (healthSlider != null)
        {
            healthSlider.DestroyHealthSlider();
            healthSlider = null;
        }

        // Bases use the shared ally or enemy base slider, and the locally controlled player uses
        // the HUD slider. Other actors get their own bar from healthBarPrefab, except in demo
        // mode.
        if (searchableCharacterType == SearchableCharacter.SearchableCharacterType.Base)
        {
            bool showAlly = (networkAgent.TeamId == PlayerSpawner.TeamId);

            healthSlider = (!showAlly) ? ObjectFinder.GetEnemyBaseHealthSlider() : ObjectFinder.GetAllyHealthSlidery();
            LocalisationManager.Initialise(healthSlider.gameObject);

            if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Defence)
            {
                healthSlider.SetSliderDirection(true);
            }
        }
        else if (isPlayer && networkAgent.LocalControl && playerController.isActiveAndEnabled)
        {
            healthSlider = ObjectFinder.GetHealthSlider();
        }
        else if (healthBarPrefab != null && !demoMode)
        {
            // Only players get a name label.
            string playerName = isPlayer ? networkAgent.PlayerName() : null;

            bool showAlly = networkAgent.TeamId == PlayerSpawner.TeamId;
            // True only for actors owned by the local player id.
            bool showAllyYellow = networkAgent.PlayerId == PlayerSpawner.PlayerId;

            GameObject go = Instantiate(healthBarPrefab);
            healthSlider = go.GetComponent<HealthSlider>();
	        healthSlider.Initialize(healthBarPosition, playerName, isPlayer, showAlly, showAllyYellow);
        }

        // Passes show as false, unlike the true passed after each health change.
        UpdateHealthSliders(false);
    }

    /// <summary>
    /// Refreshes ally colouring on the existing bar without recreating it.
    /// </summary>
    public void ReInitializeHealthSlider()
    {
        if (healthSlider != null)
        {
            bool showAlly = networkAgent.TeamId == PlayerSpawner.TeamId;
            bool showAllyYellow = networkAgent.PlayerId == PlayerSpawner.PlayerId;

            healthSlider.UpdateProps(isPlayer, showAlly, showAllyYellow);
        }
    }

	public SearchableCharacter MySearchableCharacter { get { return mySearchableCharacter; } }

	private IEnumerator showSpownEffect()
	{
		// Waits two frames, then spawns the effect parented to the actor.
		yield return null;
		yield return null;

		if (spownEffect != null)
		{
			var effectGo = spownEffect.Spawn(transform.position, Quaternion.identity);
			effectGo.transform.SetParent(transform);
		}
	}

	/// <summary>
	/// Each tick adds maxHealth * regenRate once more than regenCooldown seconds have accumulated,
	/// e.g. 200 max health at 0.05 gives 10. The loop only ends when the coroutines are stopped.
	/// </summary>
	IEnumerator RegenCor()
    {
        float regenTime = 0;
        while (true)
        {
            regenTime += Time.deltaTime;

            yield return null;

            if (regenTime > regenCooldown)
            {
                regenTime = 0;
                UpdateHealth(maxHealth * regenRate);
            }
        }
    }

    /// <summary>
    /// Ignored once deathAnim is set. Damage is scaled by the caller's coefficient times the armor
    /// coefficient of its type: 40 fire damage with _damageCoeffDr 0.5 and damageCoeffFire 0.75
    /// becomes 40 * 0.375 = 15 and reaches UpdateHealth as -15.
    /// </summary>
    public void TakeDamage(Bullet.DamageType _damageType, float _damage, float _damageCoeffDr, Vector3 _hitPoint, Vector3 _stopForceVector, float _effectPower = 0, float _effectTime = 0, int _playerId = -777)
    {
        if (deathAnim) return;
        
        activateBulletEffect = false;
        // Hit point, force vector and hitter id are kept for CharacterDeath and for the destroy
        // call in UpdateHealth.
        hitPointPosition = _hitPoint;
	    stopForceVector = _stopForceVector;
	    lastHitterId = _playerId;
        damageTypeId = (int)_damageType;

        if (damageTypeId == (int) Bullet.DamageType.Ballistic)
        {
            damageCoeffArmor = damageCoeffBallistic;
        }
        else if (damageTypeId == (int)Bullet.DamageType.Fire)
        {
            damageCoeffArmor = damageCoeffFire;
            activateBulletEffect = true;
        }
        else if (damageTypeId == (int)Bullet.DamageType.Frost)
        {
            damageCoeffArmor = damageCoeffFrost;
            activateBulletEffect = true;
        }
        else if (damageTypeId == (int)Bullet.DamageType.ArmorPiercing)
        {
            damageCoeffArmor = damageCoeffArmorPiercing;
        }
        else if (damageTypeId == (int)Bullet.DamageType.Explosive)
        {
            damageCoeffArmor = damageCoeffExplosive;
        }
        else if (damageTypeId == (int)Bullet.DamageType.Acid)
        {
            damageCoeffArmor = damageCoeffAcid;
        }
        else if (damageTypeId == (int)Bullet.DamageType.Electicity)
        {
            damageCoeffArmor = damageCoeffElecticity;
        }
        else if (damageTypeId == (int)Bullet.DamageType.Healing)
        {
	        damageCoeffArmor = damageCoeffHealing;
	        activateBulletEffect = true;
        }

        damageCoeffResult = _damageCoeffDr * damageCoeffArmor;

        _damage *= damageCoeffResult;

        UpdateHealth(-_damage);

        // Fire, frost and healing effects apply only when this actor's coefficient for that type
        // is at least 1 and the hit carries effect power.
        if (activateBulletEffect && damageCoeffArmor >= 1f && specialBulletEffectApplyer != null && _effectPower > 0)
        {
            specialBulletEffectApplyer.ApplyEffect(_damageType, _effectPower, _effectTime, _playerId);
        }

        // Raised only for damage dealt by the local player, with the scaled amount.
        if (_playerId == PlayerSpawner.PlayerId && _damage> 0 && OnDamageReceived != null)
        {
            OnDamageReceived(_damage, damageCoeffResult);
        }
    }

    /// <summary>
    /// Heals a fifth of max health, e.g. 200 gives 40; vehicles get nothing. Toggling healthField
    /// off and on re-runs its enable handlers.
    /// </summary>
    public void TakeHealth()
    {
        if (actorType == ActorType.Vehicle) return;

        UpdateHealth(maxHealth / 5);

        if (healthField != null)
        {
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Returns false for remote or vehicle actors. Otherwise it returns healthBonusRecieved, which
	/// UpdateHealth only refreshes for a positive change on the local, non-demo player; it is true
	/// there when health was below max.
	/// </summary>
	public bool TakeHealth(float health)
	{
		if (!localControl) return false;
		if (actorType == ActorType.Vehicle) return false;

		UpdateHealth(health);
		
		return healthBonusRecieved;
	}

	public void Repair()
    {
        // Adds the full max health; UpdateHealth caps the result at maxHealth.
        UpdateHealth(maxHealth);

        if (healthField != null)
        {
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
    }

    public float getHealth()
    {
        // Health as a fraction, e.g. 50 of 200 gives 0.25.
        return currentHealth / maxHealth;
    }

    public void TurnOnForceField()
    {
        if (forceField != null) forceField.GetComponent<ForceField>().RechargeForceField();
        ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.BonusBlue);
    }

    public void CharacterDeath()
    {
        deathAnim = true;
        transf = gameObject.transform;
        lastPos = transf.position;
        lastRot = transf.rotation;
        // An actor never hit has a zero hit point, so its own position is used; the effect keeps
        // the actor's x and z at the hit's height.
        if (hitPointPosition == Vector3.zero)
        {
            hitPointPosition = lastPos;
        }
        Vector3 newPos = new Vector3(lastPos.x, hitPointPosition.y, lastPos.z);

        // The corpse is rotated like the weapon platform, or like the battle platform when there
        // is none.
        if (weaponPlatform != null) lastRot = weaponPlatform.rotation;
        else lastRot = battlePlatform.rotation;

        if (deathEffectPrefab != null)
        {
			go = deathEffectPrefab.Spawn(newPos);
            if (deathEffectBullet != null)
            {
                // The spawned effect is tagged with this actor's player and team ids.
                go.GetComponent<Bullet>().SetBullet(networkAgent.PlayerId, networkAgent.TeamId, 0, 0, -1);
            }
        }

        if (deadBodyPrefab != null)
        {
            go = deadBodyPrefab.Spawn(lastPos, lastRot);
            deadBodyHelper = go.GetComponent<DeadBodyLifetime>();
            if (deadBodyHelper != null)
            {
                deadBodyHelper.Initialize(stopForceVector);
            }
            // The corpse takes the monster's dead-body material and size, and a customised
            // character's default materials.
            if (monsterCustomizer != null)
            {
                MonsterCustomizer mc = go.GetComponent<MonsterCustomizer>();

                if (mc != null)
                {
                    mc.SetDeadBody(monsterCustomizer.deadBodyMaterial, monsterCustomizer.deadBodySize);
                }
            }

            var player = GetComponent<CharacterCustomizer>();
            if (player != null)
            {
                var cloth = go.GetComponent<CharacterCustomizer>();
                cloth.ChangeMaterialsSimple(player.DefaultMaterialMesh);
            }
        }

        // Only the locally controlled player raises OnPlayerDestroyed and the camera death effect.
        if (isPlayer && networkAgent.LocalControl)
        {
            OnPlayerDestroyed();
            // The menu demo leaves the camera on the menu's own positions.
            if (!demoMode) GameCamera.ShowDeathEffect(lastPos);
        }

        if (searchableCharacterType == SearchableCharacter.SearchableCharacterType.Base && OnBaseDestroyed != null)
        {
            OnBaseDestroyed(networkAgent.TeamId);
        }
    }

    /// <summary>
    /// A non-zero change is truncated toward zero, e.g. -12.7 becomes -12. Under local control it
    /// is applied and mirrored to the NetworkAgent. Otherwise, and for a zero argument, health and
    /// max health are copied from the agent.
    /// </summary>
    public void UpdateHealth(float healthChange = 0f)
    {
        if (healthChange != 0)
        {
            healthChange = (int)healthChange;

            if (networkAgent.LocalControl)
            {
                // Feedback for the local non-demo player: damage flashes and shakes the camera by
                // its size, while healing flashes only when health was below max.
                if (!demoMode && isPlayer)
                {
                    if (healthChange < 0)
                    {
                        ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.DamageForward);
                        OnHitCameraShake(Mathf.Abs(healthChange));
                    }
                    else
                    {
	                    healthBonusRecieved = false;
                        if (currentHealth < maxHealth) 
                        { 
                            ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.Heal);
	                        healthBonusRecieved = true;
                        }
                    }
                }

                // Before the change, the stored encrypted sum must equal currentHealth +
                // maxHealth. Afterwards the new sum is stored, or the client disconnects from
                // Photon when they did not match.
                if (isPlayer)
                {
	                tempFloat = float.Parse(B64X.Decrypt(playerStateData, SceneLoader.SessionId));
	                dataMatching = tempFloat == currentHealth + maxHealth;
                }

                currentHealth += healthChange;
                // Capped at max but not floored at 0; the death check below uses <= 0.
                if (currentHealth > maxHealth) currentHealth = maxHealth;

                if (networkAgent != null)
                {
                    networkAgent.CurrentHealth = currentHealth;
                    networkAgent.MaxHealth = maxHealth;
                }

                if (isPlayer)
                {
                    if (dataMatching)
                    {
	                    playerStateData = B64X.Encrypt((currentHealth + maxHealth).ToString(), SceneLoader.SessionId);
                    }
                    else
                    {
	                    PhotonNetwork.Disconnect();
                    }
                }
            }
            else
            {
                currentHealth = networkAgent.CurrentHealth;
                maxHealth = networkAgent.MaxHealth;
            }

            // The hit animation starts for a change of 0 or less and at most once per two seconds.
            if (healthChange <= 0 && hitAnimator != null && !hitAnimRunning) HitCooldownCor = StartCoroutine(HitCooldownCoroutine());

            if (searchableCharacterType == SearchableCharacter.SearchableCharacterType.Base)
            {
                // Only the local team's base warns, at most once per seven seconds.
                if (healthChange < 0 && !baseAttackedWarningCorRunning && networkAgent.TeamId == PlayerSpawner.TeamId)
                {
                    StartCoroutine(BaseAttackedMessageCdCor());
                }
            }
        }
        else
        {
            currentHealth = networkAgent.CurrentHealth;
            maxHealth = networkAgent.MaxHealth;
        }

        UpdateHealthSliders(true);

        // At zero or below, deathAnim blocks further damage and the agent is asked to destroy the
        // actor, crediting lastHitterId; remote copies reach this when the agent reports 0.
        if (currentHealth <= 0f)
        {
            deathAnim = true;

            if (networkAgent != null)
            {
                networkAgent.Destroy(lastHitterId);
            }

            return;
        }
    }

    IEnumerator HitCooldownCoroutine()
    {
        hitAnimRunning = true;

        float cdTime = 0f;
        hitAnimator.SetTrigger(hitAnimId);

        while (cdTime < 2f)
        {
            cdTime += Time.deltaTime;
            yield return null;
        }

        hitAnimRunning = false;
    }

    IEnumerator BaseAttackedMessageCdCor()
    {
        baseAttackedWarningCorRunning = true;

        NotificationsManager.ShowNotification(NotificationsManager.NotificationType.BaseIsUnderAttack);

        float cdTime = 0;
        float maxCdTime = 7f;

        while (cdTime < maxCdTime)
        {
            cdTime += Time.deltaTime;
            yield return null;
        }

        baseAttackedWarningCorRunning = false;
    }

    public void SaveHealthState()
    {
        // One PlayerPrefs key serves all instances, so the last save wins.
        PlayerPrefs.SetFloat("TempPlayerHealth", currentHealth);
        PlayerPrefs.Save();
    }

    public void LoadHealthState()
    {
        // With nothing saved this loads 0, and UpdateHealth() copies that back from the agent, so
        // the actor is treated as dead.
        currentHealth = PlayerPrefs.GetFloat("TempPlayerHealth", 0);
        networkAgent.CurrentHealth = currentHealth;
        UpdateHealth();
    }

    private void UpdateHealthSliders(bool show)
    {
        if (healthSlider != null)
        {
            healthSlider.SetValue(show, currentHealth, maxHealth);
        }
    }

    public GameObject getDeadBodyPrefab()
    {
        return deadBodyPrefab;
    }

    /// <summary>
    /// Scales both max values by coeff from the base max health, rounding up. For example, 150 * 1.8
    /// gives 270, also when this is called again.
    /// </summary>
    public void SetAlive(float coeff)
    {
		correctedMaxHealth = (int) Mathf.Ceil(initialMaxHealth * coeff);
		maxHealth = correctedMaxHealth;
		currentHealth = maxHealth;

        // A remote actor keeps the agent's health when it is above 0, so a damaged copy isn't
        // shown at full health.
        if (networkAgent != null)
        {
            if (localControl)
            {
                networkAgent.CurrentHealth = currentHealth;
                networkAgent.MaxHealth = maxHealth;
            }
            else
            {
                if (networkAgent.CurrentHealth > 0)
                {
                    currentHealth = networkAgent.CurrentHealth;
                }
            }
        }

        UpdateHealthSliders(false);
        // Clears deathAnim so the actor takes damage again.
        deathAnim = false;

        if (isPlayer && networkAgent.LocalControl)
        {
	        // Seeds the encrypted sum that UpdateHealth checks on the next change.
	        playerStateData = B64X.Encrypt((currentHealth + maxHealth).ToString(), SceneLoader.SessionId);
        }
    }

    private void OnDisable()
    {
        // Exceptions here, such as from a missing slider, are swallowed so the coroutines still
        // get stopped.
        try
        {
            searhableCharacters.Remove(mySearchableCharacter);
            Destroy(mySearchableCharacter);
            healthSlider.DestroyHealthSlider();
        }
        catch { }

        if (HitCooldownCor != null) StopCoroutine(HitCooldownCor);
        StopAllCoroutines();
    }

    public void CheckLocalControl()
    {
        localControl = networkAgent.LocalControl;
    }

    private void OnApplicationQuit()
    {
        searhableCharacters.Clear();
    }

    private void FindElements()
    {
        // Captured before anything changes maxHealth.
        initialMaxHealth = maxHealth;

        playerController = GetComponent<PlayerController>();
        isPlayer = playerController != null ? true : false;

	    // A ComponentFinder on the same object is required; the calls below throw without one.
	    ComponentFinder cf = GetComponent<ComponentFinder>();
	    weaponPlatform = cf.WeaponPlatformHorizontal();
        battlePlatform = cf.BattlePlatform();
        healthField = cf.HealthField();
        forceField = cf.ForceField();
		healthBarPosition = cf.HealthBarPosition();
		networkAgent = transform.GetComponent<NetworkAgent>();
		specialBulletEffectApplyer = GetComponent<SpecialBulletEffectApplyer>();

		if (hitAnimator != null) hitAnimId = Animator.StringToHash("Hit");
		currentHealth = maxHealth;
        monsterCustomizer = GetComponent<MonsterCustomizer>();
    }

	public enum ActorType
	{
		Default,
		Character,
		Drone,
		Vehicle
	}
}
