/*
 * Handles one player ability: its ammo count, its cooldown, its mobile button, and the graphics,
 * aiming and sound effects shown while it is used. Start runs FindComponents, which resets ammo,
 * decides whether this copy is locally controlled and whether the ability depends on energy.
 * Energy-dependent local abilities start in cooldown, and RegenCor fills the cooldown over time
 * while kill rewards add to it through AddEnergy. Subclasses call base.Fire, then check cooldown,
 * spawn their effect and start RegenCor again. Ammo and cooldown progress can be stored in
 * PlayerPrefs under keys made from the action type.
 */
using UnityEngine;
using System.Collections;

public class AbilityActivator : MonoBehaviour {

    public enum AimingType
    {
        Simple,
        DirectionalSingle,
        Directional,
    }
    
    // controlled by user
    public ActionsController.ActionType actionType;
    /// <summary>
    /// A value of 999 means unlimited: Fire never decreases ammo and UpdateButtonText leaves the
    /// button text alone.
    /// </summary>
    public int startAmmo;
    /// <summary>
    /// Any value above 0 makes the ability energy-dependent. AddEnergy converts energy into
    /// cooldown seconds using this price.
    /// </summary>
    public int energyPrice = 500;
    public float activationTime = 0.5f;
    public float fireTime = 0.5f;
    public float minDistance = 5f;
    public float maxDistance = 20f;
    /// <summary>
    /// RegenCor uses this duration when ammo remains, and regenCooldownTime when ammo is 0 or below
    /// at the moment it starts.
    /// </summary>
    public float regularCooldownTime;
    public float regenCooldownTime;
    public GameObject graphicsEffect;
    public GameObject aimingEffect;
    public AimingType aimingType;

    // protected
    [SerializeField]
    protected int ammo;
    [SerializeField]
    protected float cooldownTimePassed;
    protected AudioSource audioEffect;

    protected bool localControl;
    protected bool cooldown;
    protected bool isPlayer;
    protected bool energyDependent;
    protected float cooldownTime;
    protected int weaponSpecialNum;
    protected string ammoText;

    protected NetworkAgent networkAgent;
    protected PlayerController playerController;
    protected WeaponSpecialButtonHelper myButton;
    protected TargetingSystemEffect targetingSystemEffect;
    protected AbilityAimingEffect abilityAimingEffect;
    [Space(20)]
    bool notFirstFire;

    public bool ReadyToFire
    {
        get
        {
            // Remote copies always report ready. Only the locally controlled copy checks cooldown
            // and the subclass rule, and flashes an error on its button when either one fails.
            if (!localControl)
                return true;

            if (cooldown)
            {
                if (myButton != null)
                    myButton.VisualiseError();

                return false;
            }

            if (!CheckReadyToFire())
            {
                if (myButton != null)
                    myButton.VisualiseError();

                return false;
            }

            return true;
        }
    }

    void Start()
    {
        FindComponents();
    }

    public virtual bool CheckReadyToFire()
    {
        return true;
    }

    public virtual void StartAction()
    {
        if (graphicsEffect != null)
        {
            graphicsEffect.SetActive(false);
            // Turning the effect off and on again restarts it, because its OnDisable and OnEnable
            // both run.
            graphicsEffect.SetActive(true);
        }

        if (localControl)
        {
            if (aimingEffect != null)
            {
                aimingEffect.SetActive(true);
            }
        }

        if (SettingsManager.enableSounds && audioEffect != null)
        {
            audioEffect.Play();
        }
    }

    public virtual void CancelAction()
    {
        if (graphicsEffect != null)
        {
            graphicsEffect.SetActive(false);
        }
        if (aimingEffect != null)
        {
            aimingEffect.SetActive(false);
        }

        if (SettingsManager.enableSounds && audioEffect != null)
        {
            audioEffect.Stop();
        }
    }

    public void DisableAimEffect()
    {
        if (graphicsEffect != null)
        {
            graphicsEffect.SetActive(false);
        }
        if (aimingEffect != null)
        {
            aimingEffect.SetActive(false);
        }

        if (SettingsManager.enableSounds && audioEffect != null)
        {
            audioEffect.Stop();
        }
    }
    
    /// <summary>
    /// Refuses while cooling down and does nothing when inactive. This method does not start the
    /// cooldown itself; the subclasses start RegenCor after calling it.
    /// </summary>
    public virtual void Fire()
    {
        if (cooldown)
        {
            myButton.VisualiseError();
            return;
        }

        if (!gameObject.activeSelf)
        {
            return;
        }

        // Ammo decreases only on the locally controlled copy of a limited ability.
        if (startAmmo < 999 && localControl)
        {
            ammo--;
            UpdateButtonText();
        }

        notFirstFire = true;
    }

    /// <summary>
    /// Rewards are ignored for abilities that do not depend on energy. Example: with energyPrice
    /// 500 and cooldownTime 20, a reward of 100 adds 100/500*20 = 4 seconds. After the first fire,
    /// rewards are dropped until cooldownTimePassed reaches cooldownTime/20, which is 1 second in
    /// this example. The float cast stops the division from rounding down to 0.
    /// </summary>
    protected virtual void AddEnergy(int _plusEnergy)
    {
        if (!energyDependent)
            return;

        if (notFirstFire && cooldownTimePassed < cooldownTime / 20)
            return;

        float t_reg = (float)_plusEnergy / energyPrice * cooldownTime;
        cooldownTimePassed += t_reg;
    }

    /// <summary>
    /// Shows a full cooldown on the button and blocks firing. Nothing here starts RegenCor to clear
    /// the flag again.
    /// </summary>
    protected virtual void ResetEnergy()
    {
        if (myButton != null)
        {
            myButton.RefullCooldown();
        }

        cooldown = true;
    }

    public virtual void ShootRemote(int id, Quaternion _rot, Vector3 _pos)
    {
    }

    //=======================================
    // ### ammo and cooldown
    //=======================================

    public void SaveData()
    {
        // The key joins a prefix with the integer value of actionType, and Save writes the values
        // to disk at once.
        PlayerPrefs.SetInt("WeapSpecAmmo" + (int)actionType, ammo);
        PlayerPrefs.SetFloat("WeapSpecCD" + (int)actionType, cooldownTimePassed);
        PlayerPrefs.Save();
    }

    public void LoadData()
    {
        // Missing keys read as 0 ammo and 0 progress. A saved progress above 0 resumes
        // regeneration from that point.
        ammo = PlayerPrefs.GetInt("WeapSpecAmmo" + (int)actionType);
        UpdateButtonText();
        cooldownTimePassed = PlayerPrefs.GetFloat("WeapSpecCD" + (int)actionType);

        if (cooldownTimePassed > 0f )
            StartCoroutine(RegenCor(cooldownTimePassed));
    }

    protected void UpdateButtonText()
    {
        if (startAmmo == 999)
            return;

        if (myButton != null)
        {
            myButton.SetText(GetButtonText());
        }
    }

    /// <summary>
    /// Clamps a start value that is too large and then counts up by frame time. Example: with ammo
    /// above 0, regularCooldownTime 10 and startCdTime 4, it runs for about 6 seconds while the
    /// button fill falls from 0.6 to 0. It needs myButton to be assigned, because myButton is used
    /// without a null check.
    /// </summary>
    protected IEnumerator RegenCor(float startCdTime)
    {
        cooldown = true;
        cooldownTimePassed = startCdTime;

        if (ammo <= 0)
            cooldownTime = regenCooldownTime;
        else
            cooldownTime = regularCooldownTime;

        if (cooldownTimePassed > cooldownTime)
            cooldownTimePassed = cooldownTime;

        while (cooldownTimePassed < cooldownTime)
        {
            cooldownTimePassed += Time.deltaTime;

            myButton.VisualiseCooldown(1f - cooldownTimePassed / cooldownTime);
            yield return null;
        }

        myButton.VisualiseCooldown(0);

        // An empty ability gets exactly one charge back. Any other ammo count is left as it is.
        if (ammo == 0)
            ammo = 1;

        cooldownTimePassed = 0;
        UpdateButtonText();

        cooldown = false;
    }

    public void RecieveBonusAmmo()
    {
        ammo++;
        UpdateButtonText();

        // StopAllCoroutines stops every coroutine on this component, including a running RegenCor.
        // The button and flag are then cleared so the bonus ammo can be used at once.
        if (cooldown)
        {
            StopAllCoroutines();
            myButton.ResetCooldown();
            cooldown = false;
        }
    }

    //=======================================
    // BUTTONS - mobile device part
    //=======================================

    protected string GetButtonText()
    {
        // 0 is shown as "-", -999 as "∞", and any other value as its number.
        switch (ammo)
        {
            case 0:
                ammoText = "-";
                break;

            case -999:
                ammoText = "∞";
                break;

            default:
                ammoText = ammo.ToString();
                break;
        }

        return ammoText;
    }

    public void AssignButton(WeaponSpecialButtonHelper _wsbh)
    {
        myButton = _wsbh;
        UpdateButtonText();

        // Energy-dependent abilities start on the button with a full cooldown and blocked. The
        // others start with an empty cooldown.
        if (energyDependent)
        {
            myButton.RefullCooldown();
            cooldown = true;
        }
        else
        {
            myButton.ResetCooldown();
        }

        Sprite buttonImage = null;

        // The image comes from the saved selection for this action type, with 0 when nothing is
        // saved. The class ability uses the character's icon, and an unlisted type leaves the
        // sprite null.
        switch (_wsbh.actionType)
        {
            case ActionsController.ActionType.GrenadeThrow:
                int grenadeSelectedIndex = PlayerPrefs.GetInt(ArmoryManager.grenadePrefsKey, 0);
                buttonImage = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Grenade, grenadeSelectedIndex).image;
                break;

            case ActionsController.ActionType.Drone:
                int supportSelectedIndex = PlayerPrefs.GetInt(ArmoryManager.supportPrefsKey, 0);
                buttonImage = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Drone, supportSelectedIndex).image;
                break;

            case ActionsController.ActionType.Ultimate:
                int specialSelectedIndex = PlayerPrefs.GetInt(ArmoryManager.specialAbilityPrefsKey, 0);
                buttonImage = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.SpecialAbility, specialSelectedIndex).image;
                break;

            case ActionsController.ActionType.ClassAbility:
                int characterSelectedIndex = PlayerPrefs.GetInt(ArmoryManager.characterPrefsKey, 0);
                buttonImage = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Character, characterSelectedIndex).icon;
                break;
        }


        myButton.SetItemImage(buttonImage);
    }

    protected virtual void FindComponents()
    {
        // Every Start resets ammo to startAmmo, so LoadData has to run afterwards for saved ammo
        // to take effect.
        ammo = startAmmo;
        UpdateButtonText();

        playerController = GetComponentInParent<PlayerController>();
        if (playerController != null)
        {
            networkAgent = playerController.transform.GetComponent<NetworkAgent>();
            if (playerController.gameObject == PlayerSpawner.myActivePlayer)
            {
                isPlayer = true;
            }
        }


        if (graphicsEffect != null)
        {
            targetingSystemEffect = graphicsEffect.GetComponent<TargetingSystemEffect>();

            if (targetingSystemEffect != null)
            {
                targetingSystemEffect.totalLifeTime = activationTime;
            }
        }

        // Without a NetworkAgent the ability counts as locally controlled.
        if (networkAgent != null)
            localControl = networkAgent.LocalControl;
        else
            localControl = true;

        energyDependent = energyPrice > 0;

        bool demoMode = ObjectFinder.GetDemoMode();

        // Outside demo mode, a local energy-dependent ability listens for kill rewards only when
        // its agent belongs to the spawner's player. It then starts regeneration from 0, so it
        // cannot fire until a full cooldown has passed.
        if (localControl && !demoMode && energyDependent)
        {
            if (networkAgent.PlayerId == PlayerSpawner.PlayerId)
            {
                NetworkAgent.OnSendKillEnergyReward += AddEnergy;
            }

            StartCoroutine(RegenCor(0f));
        }

		if (aimingEffect != null)
        {
	        aimingEffect.SetActive(false);
			
            if ( localControl )
			{
				// Only DirectionalSingle aiming moves its effect under the horizontal look control
				// and sets it up with the distance range and activation time.
				if ( aimingType == AimingType.DirectionalSingle )
				{
					abilityAimingEffect = aimingEffect.GetComponent<AbilityAimingEffect>();

					if ( abilityAimingEffect != null )
					{
						Transform platform = playerController.GetComponent<ComponentFinder> ().LookControlHorizontal;
						Transform position = playerController.GetComponent<ComponentFinder> ().CameraPosition().parent;

						abilityAimingEffect.transform.SetParent (platform);
						abilityAimingEffect.InitializeAimingEffect( playerController, position, minDistance, maxDistance, activationTime );
					}
				}
			}
        }
		
    }

    /// <summary>
    /// Stops regeneration and removes the AddEnergy subscription. Removing a subscription that was
    /// never added has no effect.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        NetworkAgent.OnSendKillEnergyReward -= AddEnergy;

        if (localControl && myButton != null)
        {
            myButton.EnableButton(false);
        }
    }

}
