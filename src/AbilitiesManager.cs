/*
 * Routes each ActionsController.ActionType to one of four AbilityActivator slots and forwards
 * readiness queries, action starts, fires, cancels and bonus ammo to it. An empty slot gives a
 * neutral result: false, 0 or no action. Awake caches the PlayerController and NetworkAgent before
 * Start uses them. Only on the active local player does Start spawn the special-ability shooter
 * from the saved choice, send that id over the network, and bind the on-screen buttons. Remote
 * copies replay shots through RecieveShootRPC. Bonus ammo, saving and loading act only on the
 * local player.
 */
using UnityEngine;

public class AbilitiesManager : MonoBehaviour {

    public AbilityActivator AbilitySpecial
    {
        get
        {
            return abilitySpecial;
        }
    }

    public AbilityActivator abilityGranade;
    public AbilityActivator abilityDrone;
    public AbilityActivator abilityClass;
    /// <summary>
    /// Serialized for the inspector, but SpawnSpecialAbilityShooter replaces it at runtime with the
    /// spawned shooter's activator.
    /// </summary>
    [SerializeField]
    AbilityActivator abilitySpecial;
    PhotonView photonView;

    PlayerController playerController;
    NetworkAgent networkAgent;
    bool localPlayer;


    void Awake()
    {
        FindComponents();
    }

    void Start()
    {
        // The shooter is spawned before AssignButtons, so the Ultimate slot is already filled when
        // the buttons are bound to their activators.
        if (playerController && gameObject == PlayerSpawner.myActivePlayer)
        {
            localPlayer = true;
            InitializeSuperShooter();
            AssignButtons();
        }
    }

    /// <summary>
    /// A missing slot counts as not ready. Otherwise the activator decides, and a refusal from it
    /// may also flash an error on its button.
    /// </summary>
    public bool ReadyToFire(ActionsController.ActionType _actionType)
    {
        if (GetAbilityActivator(_actionType) == null)
            return false;

        return GetAbilityActivator(_actionType).ReadyToFire;
    }

    /// <summary>
    /// Returns 0 for an empty slot. GetFireTime below follows the same rule.
    /// </summary>
    public float GetActivationTime(ActionsController.ActionType _actionType)
    {
        if (GetAbilityActivator(_actionType) == null)
            return 0;

        return GetAbilityActivator(_actionType).activationTime;
    }

    public float GetFireTime(ActionsController.ActionType _actionType)
    {
        if (GetAbilityActivator(_actionType) == null)
            return 0;

        return GetAbilityActivator(_actionType).fireTime;
    }

    public void StartAction(ActionsController.ActionType _actionType)
    {
        if (GetAbilityActivator(_actionType) == null)
            return;

        GetAbilityActivator(_actionType).StartAction();
    }

    public void Fire(ActionsController.ActionType _actionType)
    {
        if (GetAbilityActivator(_actionType) == null)
            return;

        GetAbilityActivator(_actionType).Fire();
    }

    public void CancelAction(ActionsController.ActionType _actionType)
    {
        if (GetAbilityActivator(_actionType) == null)
            return;

        GetAbilityActivator(_actionType).CancelAction();
    }

    public void DisableAimEffect(ActionsController.ActionType _actionType)
    {
        if (GetAbilityActivator(_actionType) == null)
            return;

        GetAbilityActivator(_actionType).DisableAimEffect();
    }

    /// <summary>
    /// Has an effect only on the local player with a filled slot. withEffect adds a blue screen
    /// flash after the ammo is granted.
    /// </summary>
    public void RecieveSpecialBonusAmmo(ActionsController.ActionType _actionType, bool withEffect)
    {
        if (!localPlayer)
            return;

        if (GetAbilityActivator(_actionType) == null)
            return;

        GetAbilityActivator(_actionType).RecieveBonusAmmo();

        if (withEffect)
        {
            ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.BonusBlue);
        }
    }

    /// <summary>
    /// Only remote copies replay the shot on their special shooter. The local player returns at
    /// once.
    /// </summary>
    public void RecieveShootRPC(int _weaponIndex, Quaternion _rot, Vector3 _pos)
    {
        Debug.Log("RecieveShootRPC");

        if (localPlayer)
            return;

        if (abilitySpecial != null)
            abilitySpecial.ShootRemote(_weaponIndex, _rot, _pos);
    }

    void InitializeSuperShooter()
    {
        // GetInt returns 0 when the key is absent, so with no saved choice the special ability
        // with id 0 is spawned.
        int specialAbilityId = PlayerPrefs.GetInt(ArmoryManager.specialAbilityPrefsKey);
        SpawnSpecialAbilityShooter(specialAbilityId);
        // Sends the chosen id to the other clients after the local shooter has been created.
        networkAgent.SendAbilityDataRPC(specialAbilityId);

    }

    /// <summary>
    /// Places the special-ability prefab on a weapon platform chosen by its aimingType. Directional
    /// goes on the vertical platform. Simple, DirectionalSingle and any other value go on the
    /// horizontal one.
    /// </summary>
    public void SpawnSpecialAbilityShooter(int specialAbilityId)
    {
        Transform weaponPlatformHorizontal = GetComponent<ComponentFinder>().WeaponPlatformHorizontal();
        Transform weaponPlatformVertical = GetComponent<ComponentFinder>().WeaponPlatformVertical();

        GameObject shooterSpecialObj = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.SpecialAbility, specialAbilityId).prefab;

        GameObject shooter;
        Transform platform;
        switch (shooterSpecialObj.GetComponent<AbilityActivator>().aimingType)
        {
            case AbilityActivator.AimingType.Simple:
                platform = weaponPlatformHorizontal;
                break;

            case AbilityActivator.AimingType.DirectionalSingle:
                platform = weaponPlatformHorizontal;
                break;

            case AbilityActivator.AimingType.Directional:
                platform = weaponPlatformVertical;
                break;

            default:
                platform = weaponPlatformHorizontal;
                break;
        }

        shooter = Instantiate(shooterSpecialObj, platform);
        // Zeroing the local position puts the shooter exactly at the platform's origin.
        shooter.transform.localPosition = Vector3.zero; //equip const
        abilitySpecial = shooter.GetComponent<AbilityActivator>();
    }

    /// <summary>
    /// Expects every button helper's actionType to map to a filled slot, because
    /// GetAbilityActivator's result is used here without a null check.
    /// </summary>
    void AssignButtons()
    {
        foreach (WeaponSpecialButtonHelper wsbh in ObjectFinder.WeaponSpecialButtonHelpers())
        {
            GetAbilityActivator(wsbh.actionType).AssignButton(wsbh);
            wsbh.EnableButton(true);
        }
    }

    /// <summary>
    /// Action types not listed here return null, which the public forwarders treat as an empty
    /// slot.
    /// </summary>
    AbilityActivator GetAbilityActivator(ActionsController.ActionType _actionType)
    {
        switch (_actionType)
        {
            case ActionsController.ActionType.GrenadeThrow:
                return abilityGranade;

            case ActionsController.ActionType.Drone:
                return abilityDrone;

            case ActionsController.ActionType.Ultimate:
                return abilitySpecial;

            case ActionsController.ActionType.ClassAbility:
                return abilityClass;
        }

        return null;
    }

    void FindComponents()
    {
        playerController = GetComponent<PlayerController>();
        networkAgent = GetComponent<NetworkAgent>();
    }

    /// <summary>
    /// Saves the grenade, drone and special slots. Each writes PlayerPrefs keys made from its own
    /// action type, so the slots do not overwrite one another.
    /// </summary>
    public void SaveData()
    {
        if (!localPlayer)
            return;

        if (abilityGranade != null)
            abilityGranade.SaveData();
        if (abilityDrone != null)
            abilityDrone.SaveData();
        if (abilitySpecial != null)
            abilitySpecial.SaveData();
    }

    public void LoadData()
    {
        if (!localPlayer)
            return;

        if (abilityGranade != null)
            abilityGranade.LoadData();
        if (abilityDrone != null)
            abilityDrone.LoadData();
        if (abilitySpecial != null)
            abilitySpecial.LoadData();
    }
}
