/*
 * Acts as a scene-wide relay between UI buttons and gameplay. Most public methods raise a matching
 * static event when it has subscribers. A few act directly on the player spawner, the active
 * player's NavMeshAgent, the experience count or the loaded scene. Weapon changes by slot number
 * skip the events and call the owner PlayerController, fetched on enable or again when still
 * missing. SaveData packs the stored unlock strings into an in-memory byte array, and LoadData
 * decodes that array back into ItemUnlocksData.
 */
using UnityEngine;
using System.Text;
using System;

public class ButtonsListener : MonoBehaviour
{
    /// <summary>
    /// Static events let listeners subscribe without a reference to this component; each raiser
    /// checks for null, so an event with no subscribers is skipped.
    /// </summary>
    public delegate void playerModelChangeEvent(int modelNum);
    public static event playerModelChangeEvent PlayerModelChangeEvent;

    public delegate void playerModelChooseEvent();
    public static event playerModelChooseEvent PlayerModelChooseEvent;

    public delegate void playerWeaponSwapAction(bool right);
    public static event playerWeaponSwapAction OnPlayerWeaponSwap;
    
    public delegate void playerWeaponChangeAction(WeaponManager.WeaponType weaponType);
    public static event playerWeaponChangeAction OnPlayerWeaponChange;

    public delegate void playerWeaponFireAction(WeaponManager.WeaponType weaponType);
    public static event playerWeaponFireAction OnPlayerWeaponFire;

    public delegate void playerWeaponFireAutoAction(bool fire);
    public static event playerWeaponFireAutoAction OnPlayerWeaponFireAuto;

    public delegate void playerWeaponRelaodAction();
    public static event playerWeaponRelaodAction OnPlayerReload;

    public delegate void playerGrenadeThrowAction();
    public static event playerGrenadeThrowAction OnPlayerGrenadeThrow;

    public delegate void playerAction(ActionsController.ActionType _actionType, bool _interrupt, float _time, float _fireTime);
    public static event playerAction OnPlayerAction;

    public delegate void playerZoomAction();
    public static event playerZoomAction OnPlayerZoom;

    public delegate void playerSprintAction();
    public static event playerSprintAction OnPlayerSprint;

    public delegate void playerWeaponSpecialFireAction(int weaponSpecialNum);
    public static event playerWeaponSpecialFireAction OnPlayerWeaponSpecialFireAction;



    private static ButtonsListener _instance;

    private PlayerSpawner playerSpawner;
    private PlayerController ownerPlayerController;
    private AsyncOperation async;

    private WeaponManager.WeaponType weaponSlot;

    /// <summary>
    /// Holds the last SaveData result in memory only; while it is null, LoadData logs and returns.
    /// </summary>
    private byte[] gameContentByte;

    void OnEnable()
    {
        // The owner controller may not exist yet; PlayerWeaponChange fetches it again if it is
        // still null.
        playerSpawner = ObjectFinder.GetPlayerSpawner();
        if (playerSpawner != null)
            ownerPlayerController = playerSpawner.OwnerPlayerController;
    }


    public void PlayerWeaponChange(int weaponSlotId)
    {
        // Slots 1 to 5 map to weapon types; any other number keeps the previous slot, or the
        // enum's default before any valid call.
        switch (weaponSlotId)
        {
            case 1:
                weaponSlot = WeaponManager.WeaponType.Primary;
                break;
            case 2:
                weaponSlot = WeaponManager.WeaponType.Secondary;
                break;
            case 3:
                weaponSlot = WeaponManager.WeaponType.Special;
                break;
            case 4:
                weaponSlot = WeaponManager.WeaponType.SpecialAbility;
                break;
            case 5:
                weaponSlot = WeaponManager.WeaponType.Drone;
                break;
        }

        if (ownerPlayerController == null)
            FindPlayerController();
		
        ownerPlayerController.WeaponChange(weaponSlot);
    }


    public void SwitchPlayerNavmeshAgent()
    {
        if (PlayerSpawner.myActivePlayer != null)
        {
            UnityEngine.AI.NavMeshAgent a = PlayerSpawner.myActivePlayer.GetComponent<UnityEngine.AI.NavMeshAgent>();
            // Each call flips the agent between enabled and disabled.
            a.enabled = !a.enabled;
        }
    }


    public void PlayerZoom()
    {
        if (OnPlayerZoom != null)
            OnPlayerZoom();
    }


    public void SetSprint()
    {
        if (OnPlayerSprint != null)
            OnPlayerSprint();
    }


    public void AddWxp()
    {
		// Passes a fixed 1500 to the experience count on each press.
		CurrencyExpManager.ChangeExperienceCount(1500);
    }


    public void PlayerWeaponSpecialFire(int weaponSpecialNum)
    {
        if (OnPlayerWeaponSpecialFireAction != null)
            OnPlayerWeaponSpecialFireAction(weaponSpecialNum);

    }


    public void GiveAvayMastership()
    {
        // The spawner is looked up fresh on each call before GiveAwayLC is called on it.
        playerSpawner = ObjectFinder.GetPlayerSpawner();
        playerSpawner.GiveAwayLC();

    }


    void FindPlayerController()
    {
        playerSpawner = ObjectFinder.GetPlayerSpawner();
        ownerPlayerController = playerSpawner.OwnerPlayerController;
    }


    public void PlayerModelChoose()
    {
        if (PlayerModelChooseEvent != null)
            PlayerModelChooseEvent();
    }


    public void PlayerReload()
    {
        if (OnPlayerReload != null)
            OnPlayerReload();
    }

    public void PlayerGrenadeThrow()
    {
        if (OnPlayerGrenadeThrow != null)
            OnPlayerGrenadeThrow();
    }


    public void PlayerWeaponChange(WeaponManager.WeaponType weaponType)
    {
        if (OnPlayerWeaponChange != null)
            OnPlayerWeaponChange(weaponType);
    }

    public void PlayerWeaponSwap(bool swapRight)
    {
        if (OnPlayerWeaponSwap != null)
            OnPlayerWeaponSwap(swapRight);
    }


    public void PlayerWeaponFire(WeaponManager.WeaponType weaponType)
    {
        if (OnPlayerWeaponFire != null)
            OnPlayerWeaponFire(weaponType);
    }

    public void PlayerWeaponFireAuto(bool fire)
    {
        if (OnPlayerWeaponFireAuto != null)
            OnPlayerWeaponFireAuto(fire);
    }

    /// <summary>
    /// Integer ids are cast straight to ActionType; both overloads request an interrupting action
    /// with zero time values.
    /// </summary>
    public void PlayerAction(int _actionId)
    {
        if (OnPlayerAction != null)
            OnPlayerAction((ActionsController.ActionType) _actionId, true, 0, 0);
    }

    public void PlayerAction(ActionsController.ActionType _actionType)
    {
        if (OnPlayerAction != null)
            OnPlayerAction(_actionType, true, 0, 0);
    }


    public void RestartGame()
    {
        Director director = ObjectFinder.GetDirector();
        if (director != null)
        {
            // Only the master client reloads the active scene, and only while a Director is found.
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.LoadLevel(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }
    }

    public void GPsignIn(bool fromButton)
    {
    }
    public void GPsignOut()
    {
    }
  
    public void SaveGame()
    {
    }
    public void LoadGame()
    {
    }


    public static ButtonsListener instance
    {
        get
        {
            // The !_instance check uses Unity's object test, so a destroyed instance also triggers
            // a new scene search.
            if (!_instance)
            {
                //find the class in the scene (if the instance value hasn't been set, such as in the editor), so it will work even if you don't start from the loading scene.  
                _instance = (ButtonsListener)FindObjectOfType(typeof(ButtonsListener));
            }

            return _instance;
        }
    }

    /// <summary>
    /// Joins the six unlock strings after an empty slot 0, each followed by '|', so a trailing
    /// empty field always remains; ItemUnlocksData.ReadCloudData skips slot 0 and reads slots 1..6.
    /// </summary>
    public void SaveData()
    {
        StringBuilder stringBuilder = new StringBuilder("|");

        stringBuilder.Append(PlayerPrefs.GetString(ItemUnlocksData.wpPPKey)+"|");
        stringBuilder.Append(PlayerPrefs.GetString(ItemUnlocksData.drPPKey) + "|");
        stringBuilder.Append(PlayerPrefs.GetString(ItemUnlocksData.chPPkey) + "|");
        stringBuilder.Append(PlayerPrefs.GetString(ItemUnlocksData.vhPPKey) + "|");
        stringBuilder.Append(PlayerPrefs.GetString(ItemUnlocksData.abPPKey) + "|");
        stringBuilder.Append(PlayerPrefs.GetString(ItemUnlocksData.grPPKey) + "|");

        // With six stored strings a to f, the result is "|a|b|c|d|e|f|", which gives eight fields
        // when split on '|'.
        string contentToSave = stringBuilder.ToString();

        Debug.Log("contentToSave " + contentToSave);

        //When we are saving the game, for the actual savegame data content
        //we convert our string message into a byte[] array.  
        this.gameContentByte = System.Text.Encoding.Default.GetBytes(contentToSave);
    }

    public void LoadData()
    {
        
        if(gameContentByte == null)
        {
            Debug.Log("No data saved to the cloud yet...");
            return;
        }

        // Decodes with the same encoding that SaveData used to write the bytes.
        string content = System.Text.Encoding.Default.GetString(this.gameContentByte);
        Debug.Log("Game sucessfully loaded. Byte[] lenght: " + content);

        ItemUnlocksData.LoadData(true, content);
    }

    public void Synchronise()
    {

    }



}
