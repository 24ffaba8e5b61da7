using System.Collections;
using UnityEngine;

/// <summary>
/// Runs one timed action at a time for a player character: reload, weapon change or one of the
/// four abilities. It sits on every prefab that has a PlayerController, beside WeaponManager,
/// AbilitiesManager and NetworkAgent. The locally controlled active player listens to the HUD
/// buttons; remote copies only play the animation of the actions they receive.
/// </summary>
public class ActionsController : MonoBehaviour
{
    /// <summary>
    /// Travels as int (ActionRPC, ButtonsListener.PlayerAction(int), the "WeapSpecAmmo"/
    /// "WeapSpecCD" keys), so the order must not change. None is 0, the default of an unset field.
    /// </summary>
    public enum ActionType
    {
        None,
        Reload,
        WeaponChange,
        GrenadeThrow,
        Drone,
        Ultimate,
        ClassAbility
    }

    private float weaponChangeTime = 0.3f;

    [SerializeField]
    private ActionType currentAction = ActionType.None;
    [SerializeField]
    private bool actionRunning;
    // Set once an ability has fired, so an interruption after it no longer cancels the ability.
    private bool actionFired;
    private bool subscribed;
    private Coroutine actionCor;

    private WeaponManager weaponManager;
    private AbilitiesManager abilitiesManager;
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private PlayerAnimationControl playerAnimationControl;

    void Awake()
    {
        FindComponents();
    }

    /// <summary>
    /// The HUD events are static, so only the character the local player drives at the moment
    /// listens to them; control moves with vehicles and respawns.
    /// </summary>
    void Update()
    {
        bool controlled = networkAgent.LocalControl && playerController.isActiveAndEnabled
            && gameObject == PlayerSpawner.myActivePlayer;

        if (controlled != subscribed)
        {
            if (controlled)
            {
                SubscribeEvents();
            }
            else
            {
                UnSubscribeEvents();
            }
        }
    }

    void OnDisable()
    {
        UnSubscribeEvents();
        StopAllCoroutines();
        actionRunning = false;
        currentAction = ActionType.None;
    }

    private void SubscribeEvents()
    {
        ButtonsListener.OnPlayerAction += PerfromAction;
        ButtonsListener.OnPlayerReload += PlayerReload;
        ButtonsListener.OnPlayerGrenadeThrow += PlayerGrenadeThrow;
        subscribed = true;
    }

    private void UnSubscribeEvents()
    {
        ButtonsListener.OnPlayerAction -= PerfromAction;
        ButtonsListener.OnPlayerReload -= PlayerReload;
        ButtonsListener.OnPlayerGrenadeThrow -= PlayerGrenadeThrow;
        subscribed = false;
    }

    private void PlayerReload()
    {
        PerfromAction(ActionType.Reload, true, 0f, 0f);
    }

    private void PlayerGrenadeThrow()
    {
        PerfromAction(ActionType.GrenadeThrow, true, 0f, 0f);
    }

    /// <summary>
    /// None cancels the running action. Another action starts only when it is ready, and replaces
    /// a running one only when _interrupt is set. Locally the times come from the weapon and the
    /// ability; the received times are used by remote copies only.
    /// </summary>
    public void PerfromAction(ActionType _actionType, bool _interrupt, float _actionTime, float _fireTime)
    {
        if (!networkAgent.LocalControl)
        {
            PlayRemoteAction(_actionType, _actionTime);
            return;
        }

        if (_actionType == ActionType.None)
        {
            StopCurrentAction();
            return;
        }

        if (actionRunning && !_interrupt)
        {
            return;
        }

        if (!ReadyForAction(_actionType))
        {
            return;
        }

        StopCurrentAction();

        currentAction = _actionType;
        actionRunning = true;
        actionFired = false;

        switch (_actionType)
        {
            case ActionType.Reload:
                actionCor = StartCoroutine(ReloadCor());
                break;
            case ActionType.WeaponChange:
                actionCor = StartCoroutine(WeaponChangeCor());
                break;
            default:
                actionCor = StartCoroutine(AbilityCor(_actionType));
                break;
        }
    }

    private bool ReadyForAction(ActionType _actionType)
    {
        switch (_actionType)
        {
            case ActionType.Reload:
                return weaponManager.ReadyToReload();
            case ActionType.WeaponChange:
                return true;
            default:
                return abilitiesManager.ReadyToFire(_actionType);
        }
    }

    IEnumerator ReloadCor()
    {
        float reloadTime = weaponManager.ActiveWeaponReloadTime;

        weaponManager.StartReloadActiveWeaponSlot();
        MakeAction(ActionType.Reload, reloadTime);
        networkAgent.SendActionRPC(ActionType.Reload, reloadTime, 0f);

        WeaponSwipeManager weaponSwipeManager = ObjectFinder.GetWeaponSwipeManager();
        float passedTime = 0f;
        while (passedTime < reloadTime)
        {
            weaponSwipeManager.VisualiseReload(passedTime / reloadTime);
            passedTime += Time.deltaTime;
            yield return null;
        }
        weaponSwipeManager.VisualiseReload(1f);

        weaponManager.EndReloadActiveWeaponSlot();
        actionRunning = false;
        currentAction = ActionType.None;
    }

    IEnumerator WeaponChangeCor()
    {
        MakeAction(ActionType.WeaponChange, weaponChangeTime);
        networkAgent.SendActionRPC(ActionType.WeaponChange, weaponChangeTime, 0f);

        yield return new WaitForSeconds(weaponChangeTime);

        actionRunning = false;
        currentAction = ActionType.None;
        weaponManager.EndWeaponChange();
    }

    /// <summary>
    /// Aim (StartAction) for the activation time, then Fire, then hold for the fire time.
    /// </summary>
    IEnumerator AbilityCor(ActionType _actionType)
    {
        float activationTime = abilitiesManager.GetActivationTime(_actionType);
        float fireTime = abilitiesManager.GetFireTime(_actionType);

        abilitiesManager.StartAction(_actionType);
        MakeAction(_actionType, activationTime);
        networkAgent.SendActionRPC(_actionType, activationTime, fireTime);

        if (activationTime > 0f)
        {
            yield return new WaitForSeconds(activationTime);
        }

        actionFired = true;
        abilitiesManager.Fire(_actionType);

        if (fireTime > 0f)
        {
            yield return new WaitForSeconds(fireTime);
        }

        abilitiesManager.DisableAimEffect(_actionType);
        actionRunning = false;
        currentAction = ActionType.None;
    }

    /// <summary>
    /// Undoes whatever the running action has started, on this client and on the remote copies.
    /// </summary>
    private void StopCurrentAction()
    {
        if (!actionRunning)
        {
            return;
        }

        if (actionCor != null)
        {
            StopCoroutine(actionCor);
            actionCor = null;
        }
        actionRunning = false;

        ActionType stoppedAction = currentAction;
        currentAction = ActionType.None;

        switch (stoppedAction)
        {
            case ActionType.Reload:
                weaponManager.CancelActiveWEaponSlotReload();
                weaponManager.ResetReloadAnimation();
                ObjectFinder.GetWeaponSwipeManager().VisualiseReload(1f);
                return;

            case ActionType.WeaponChange:
                break;

            default:
                if (actionFired)
                {
                    abilitiesManager.DisableAimEffect(stoppedAction);
                }
                else
                {
                    abilitiesManager.CancelAction(stoppedAction);
                }
                break;
        }

        playerAnimationControl.CanselActions();
        networkAgent.SendActionRPC(ActionType.None, 0f, 0f);
    }

    /// <summary>
    /// Remote copies only animate; the effects of the action reach them through their own
    /// messages (shots, spawned objects, synced ammo).
    /// </summary>
    private void PlayRemoteAction(ActionType _actionType, float _actionTime)
    {
        if (_actionType != ActionType.None)
        {
            MakeAction(_actionType, _actionTime);
        }
        else
        {
            playerAnimationControl.CanselActions();
        }
    }

    private void MakeAction(ActionType _actionType, float _actionTime)
    {
        playerAnimationControl.MakeAction(_actionType, _actionTime);
    }

    void FindComponents()
    {
        weaponManager = GetComponent<WeaponManager>();
        abilitiesManager = GetComponent<AbilitiesManager>();
        networkAgent = GetComponent<NetworkAgent>();
        playerController = GetComponent<PlayerController>();

        playerAnimationControl = GetComponent<ComponentFinder>()._PlayerAnimationControl();
    }
}
