/*
 * Manages a character's guns: Awake gathers every Shooter under the instantiated weapons prefab,
 * and the character is then set up as a local player or as a remote or AI copy. A local player
 * gets Primary, Secondary and Special WeaponSlot components that hold ammo, reload and switching.
 * Other characters switch directly by weapon id, with firing and switches driven by network state
 * and shoot RPCs. For the local player, slot switches go through ActionsController:
 * StartWeaponChange stores the target slot, and EndWeaponChange applies it when the action
 * completes.
 */
using System.Collections.Generic;
using Assets.Scripts.Common;
using UnityEngine;
using Photon;

public class WeaponManager : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// The weapon slots are created in the order of the first three values, which WeaponSwap steps
	/// through.
	/// </summary>
	public enum WeaponType
	{
		Primary,
		   Secondary,
		   Special,
		   SpecialAbility,
		   Drone
	}
	/// <summary>
	/// Default ids; LoadActiveWeaponIds reads stored ids only while primaryWeaponNum is -1.
	/// </summary>
	public int primaryWeaponNum = 10;
	public int secondaryWeaponNum;
	public int specialWeaponNum = 30;
	public GameObject weaponsPrefab;
	public bool sendWeaponSetRpc;
	/// <summary>
	/// Chooses whether ShellSpeed is the slowest or the fastest bullet speed among the active
	/// shooters when switching by id.
	/// </summary>
	public bool bulletSpeedBySlowest;
	// weapon slots ammo
	private int primaryWeaponAmmo = 100;
	private int secondaryWeaponAmmo = -999;
	private int specialWeaponAmmo = 20;

	public AudioSource recieveAmmoAudio;

	public int ActiveWeaponNum
	{
		get { return activeWeaponNum; }
		set { activeWeaponNum = value; }
	}

	private Transform gunSocket;
	private float aimingTime;

	private List<Shooter> shooters = new List<Shooter>();
	/// <summary>
	/// shooters holds only non-special Shooters, while shootersAll holds every one, in the order
	/// that assigned each its WeaponIndex.
	/// </summary>
	private List<Shooter> shootersAll = new List<Shooter>();
	/// <summary>
	/// Cache searched first by RecieveShootRPC; each shooter found in shootersAll is appended once.
	/// </summary>
	private List<Shooter> shootersLastUsed = new List<Shooter>();
	private List<Shooter> activeShooters = new List<Shooter>();

	private int activeWeaponAmmo;
	[SerializeField]
	private int activeWeaponNum;
	[SerializeField]
	private Shooter.WeaponType shooterType;
	private WeaponType activeWeaponType;
	private WeaponType slotToChange;

	private Transform myTransform;
	private Transform leftHandPos;
	private Vector3 rightHandOffset;

	private GameObject weapons;
	private PlayerController playerController;
	private ActionsController actionsController;

	private WeaponSlot weaponSlot;
	public bool ShootingFact
	{
		// Only the locally controlled copy records firing; remote copies take it from the network
		// in CheckFactFireStatus.
		set { if (localControl) { shootingFact = value; } }
	}

	private WeaponSlot activeWeaponSlot;
	private List<WeaponSlot> weaponSlots = new List<WeaponSlot>();

	private bool localControl;
	/// <summary>
	/// True only for the local human player; most slot, ammo and reload calls return early or
	/// report a default when it is false, because only this case creates weaponSlots.
	/// </summary>
	private bool localControlPlayer;
	private bool shooting;
	private bool aimed;
	private bool componentsFound;
	[SerializeField]
	private bool disableAutoAim;
	[SerializeField]
	private bool canShoot;
	[SerializeField]
	private bool shootingFact;
	private Shooter activeShooter;
	private float shellSpeed;
	public float ShellSpeed
	{
		get { return shellSpeed; }
	}
	public bool DisableAutoAim
	{
		get { return disableAutoAim; }
	}
	private float weaponWeightCoeff;

	private ComponentFinder componentFinder;
	private NetworkAgent networkAgent;
	private CharacterStats characterStats;
	private PlayerAnimationControl playerAnimationControl;

	public float WeaponWeightCoeff
	{
		get { return weaponWeightCoeff; }
	}

	public bool CanShootByNetwork
	{
		get { return canShoot; }
	}

	public float AimingTime
	{
		get { return aimingTime; }
	}

	public bool Aimed
	{
		get { return aimed; }
		set { aimed = value; }
	}

	public Shooter ActiveShooter
	{
		get { return activeShooter; }
	}

	public List<Shooter> ActiveShooters
	{
		get { return activeShooters; }
	}

	public void SaveAmmoState()
	{
		if(!localControlPlayer)
		{
			return;
		}
		foreach(WeaponSlot slot in weaponSlots)
		{
			slot.SaveAmmoState();
		}
		PlayerPrefs.Save();
	}

	public void LoadAmmoState()
	{
		if (!localControlPlayer)
		{
			return;
		}
		foreach (WeaponSlot slot in weaponSlots)
		{
			slot.LoadAmmoState();
		}
	}

	/// <summary>
	/// Steps to the next or previous slot in weaponSlots and wraps at both ends. With three slots,
	/// right from index 2 gives 3, which wraps to 0, and left from 0 gives -1, which wraps to 2.
	/// </summary>
	public void WeaponSwap(bool swapRight)
	{

		int currentInd = weaponSlots.IndexOf(activeWeaponSlot);
		int weaponSlotsCount = weaponSlots.Count;
		int newIndex;
		if(swapRight)
		{
			newIndex = currentInd + 1;
		}
		else
		{
			newIndex = currentInd - 1;
		}
		if(newIndex > weaponSlotsCount - 1)
		{
			newIndex = 0;
		}
		else if(newIndex < 0)
		{
			newIndex = weaponSlotsCount - 1;
		}

		// A slot index, so a missing secondary slot is skipped.
		StartWeaponChange(weaponSlots[newIndex].weaponType, true);
	}

	/// <summary>
	/// Must run before EndWeaponChange, which applies whatever slotToChange holds. Firing is
	/// cleared so the switch does not carry over a held trigger.
	/// </summary>
	public void StartWeaponChange(WeaponType _weaponType, bool fromUi)
	{
		slotToChange = _weaponType;
		actionsController.PerfromAction(ActionsController.ActionType.WeaponChange, fromUi, 0f, 0f);
		shootingFact = false;
	}

	public void EndWeaponChange()
	{
		if(!localControlPlayer)
		{
			return;
		}
		WeaponChange(slotToChange);
	}

	/// <summary>
	/// Switches to the slot of the given type and disables every other slot. This assumes the slot
	/// has at least one shooter. A type without a slot (no secondary weapon) changes nothing.
	/// </summary>
	public void WeaponChange(WeaponType weaponType)
	{
		if (!weaponSlots.Exists(slot => slot.weaponType == weaponType))
		{
			return;
		}
		foreach (WeaponSlot weaponSlot in weaponSlots)
		{
			if(weaponSlot.weaponType == weaponType)
			{
				// Slot values are copied into the manager's fields so the pose, network and aiming
				// code below reads the new weapon.
				activeWeaponSlot = weaponSlot;
				weaponSlot.EnableSlot(true);
				activeShooters = weaponSlot.shooters;
				activeShooter = activeShooters[0];
				activeWeaponNum = weaponSlot.weaponNum;
				shooterType = weaponSlot.shooterType;
				leftHandPos = weaponSlot.leftHandPos;
				rightHandOffset = weaponSlot.rightHandOffset;
				disableAutoAim = weaponSlot.disableAutoAim;
			}
			else
			{
				weaponSlot.EnableSlot(false);
			}
		}
		activeWeaponType = weaponType;
		if (playerAnimationControl != null)
		{
			playerAnimationControl.SetWeaponPose(shooterType, leftHandPos, rightHandOffset);
		}
		// Re-applies the current trigger state to the new shooters so holding fire continues after
		// a switch.
		StartFire(shooting);
		if (networkAgent != null && localControl)
		{
			networkAgent.ActiveVeaponNum = activeWeaponNum;
		}
		aimingTime = activeWeaponSlot.aimingTime;
		SetWeightCoeff();
	}

	/// <summary>
	/// Activates every non-special shooter whose weaponId matches and deactivates the rest, picking
	/// up pose data from the last match. The shell speed starts at 100 and keeps the minimum, or
	/// starts at 0 and keeps the maximum. With speeds 80 and 120 this gives 80 or 120. With 150 and
	/// 200 the slowest mode stays at 100.
	/// </summary>
	public void WeaponChange(int weaponId)
	{
		activeShooters.Clear();
		if(bulletSpeedBySlowest)
		{
			shellSpeed = 100f;
		}
		else
		{
			shellSpeed = 0;
		}
		
		foreach (Shooter shooter in shooters)
		{
			if(shooter.gameObject.activeSelf)
			{
				shooter.gameObject.SetActive(false);
			}

			if (shooter.weaponId == weaponId)
			{
				shooter.gameObject.SetActive(true);
				shooter.WeaponManager = this;
				activeShooters.Add(shooter);
				if (bulletSpeedBySlowest)
				{
					shellSpeed = shooter.GetBulletSpeed() >= shellSpeed ? shellSpeed : shooter.GetBulletSpeed();
				}
				else
				{
					shellSpeed = shooter.GetBulletSpeed() <= shellSpeed ? shellSpeed : shooter.GetBulletSpeed();
				}
				shooterType = shooter.weaponType;
				leftHandPos = shooter.LeftHandPosition;
				rightHandOffset = shooter.rightHandPosOffset;
			}
		}
		activeWeaponNum = weaponId;
		if (playerAnimationControl != null)
		{
			playerAnimationControl.SetWeaponPose(shooterType, leftHandPos, rightHandOffset);
		}
		if (networkAgent != null && localControl)
		{
			networkAgent.ActiveVeaponNum = activeWeaponNum;
		}
		StartFire(shooting);
	}

	/// <summary>
	/// Non-player copies always may shoot. During a running reload this returns false but leaves
	/// canShoot and shootingFact as they were. Otherwise an empty slot clears both.
	/// </summary>
	public bool CanShoot()
	{
		if(!localControlPlayer)
		{
			canShoot = true;
			return canShoot;
		}
		if(activeWeaponSlot.CanShoot())
		{
			canShoot = true;
			return canShoot;
		}

		if(activeWeaponSlot.reloadCorRunning)
		{
			return false;
		}

		canShoot = false;
		shootingFact = false;
		return canShoot;
	}

	public bool CanShoot(WeaponType wt)
	{
		if(!localControlPlayer)
		{
			return true;
		}
		for(int i = 0; i < weaponSlots.Count; i++)
		{
			if(weaponSlots[i].weaponType == wt)
			{
				return weaponSlots[i].CanShoot();
			}
		}
		return true;
	}

	public void StartFire(bool _fire)
	{
		shooting = _fire;
		for (int i = 0; i < activeShooters.Count; i++)
		{
			if(_fire)
			{
				activeShooters[i].StartFire();
			}
			else
			{
				activeShooters[i].StopFire();
			}
		}
	}

	/// <summary>
	/// Call periodically. The owner publishes its firing state. A remote copy reads it and starts
	/// or stops its shooters only when the state differs, so repeated calls do not restart fire.
	/// </summary>
	public void CheckFactFireStatus()
	{
		if (localControl)
		{
			networkAgent.Shooting = shootingFact;
		}
		else
		{
			shootingFact		= networkAgent.Shooting;
			
			if (shootingFact != shooting)
			{
				StartFire(shootingFact);
			}
		}
	}

	public void SetWeightCoeff()
	{
		if(!localControlPlayer)
		{
			return;
		}
		// Heavier weapons give a lower coefficient, clamped at 0.5. For example, weight 10 gives 1
		// - 0.2 = 0.8, while weight 30 gives 0.4, which is raised to 0.5.
		weaponWeightCoeff = 1f - ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Weapon, activeWeaponNum).weight/50f;
		if (weaponWeightCoeff < 0.5f)
		{
			weaponWeightCoeff = 0.5f;
		}
		playerController.WeaponChangeFeedback(weaponWeightCoeff);
	}

	public void RecieveAmmoPack()
	{
		if (!localControlPlayer)
		{
			return;
		}
		// Refills each slot without its own flash so the pack shows one flash.
		RecieveAmmo(WeaponType.Primary, false);
		RecieveAmmo(WeaponType.Secondary, false);
		RecieveAmmo(WeaponType.Special, false);
		
		ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.BonusBlue);
	}

	public void UpdateAmmo(float value)
	{
		if(!localControlPlayer)
		{
			return;
		}
		activeWeaponSlot.ChangeAmmo(value);
	}

	public bool RecieveAmmo(WeaponType _weaponType, float damageInAmmo, bool _withEffect)
	{
		if (!localControlPlayer)
		{
			return false;
		}
		foreach (WeaponSlot weaponSlot in weaponSlots)
		{
			if (weaponSlot.weaponType == _weaponType)
			{
				// Only the first slot of the type is used. The result is the slot's own answer,
				// and false when no slot matches.
				return weaponSlot.RecieveAmmo(damageInAmmo);
			}
		}
		return false;
	}

	public void RecieveAmmo(WeaponType _weaponType, bool _withEffect)
	{
		if (!localControlPlayer)
		{
			return;
		}
		foreach (WeaponSlot weaponSlot in weaponSlots)
		{
			if (weaponSlot.weaponType == _weaponType)
			{
				weaponSlot.RecieveAmmo();
				break;
			}
		}

		// The flash plays even when no slot of that type exists.
		if (_withEffect)
		{
			ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.BonusBlue);
		}
	}

	/// <summary>
	/// Replays a remote shot by the shooter's WeaponIndex. A non-special shooter of another weapon
	/// first switches the whole weapon by id so the right model shows.
	/// </summary>
	public void RecieveShootRPC(int weaponIndex, Quaternion dir, Vector3 pos, int targetId)
	{
		foreach (Shooter shooter in shootersLastUsed)
		{
			if (shooter.WeaponIndex == weaponIndex)
			{
				if(shooter.weaponId != activeWeaponNum && !shooter.specialWeapon)
				{
					WeaponChange(shooter.weaponId);
				}
				shooter.Shoot(dir, pos, -1);
				return;
			}
		}
		foreach (Shooter shooter in shootersAll)
		{
			if (shooter.WeaponIndex == weaponIndex)
			{
				if(shooter.weaponId != activeWeaponNum && !shooter.specialWeapon)
				{
					WeaponChange(shooter.weaponId);
				}
				shooter.Shoot(dir, pos, -1);
				shootersLastUsed.Add(shooter);
				break;
			}
		}
	}

	/// <summary>
	/// Besides returning the matching non-special shooters, this sets activeShooter to the first
	/// one, so each call changes the active shooter. An empty result is logged as an error.
	/// </summary>
	private List<Shooter> GetActiveShooters(int weaponId)
	{
		List<Shooter> _activeShooters = new List<Shooter>();
		foreach (Shooter shooter in shooters)
		{
			if (shooter.weaponId == weaponId)
			{
				shooter.WeaponManager = this;
				_activeShooters.Add(shooter);
			}
		}
		if (_activeShooters.Count == 0)
		{
			Debug.LogError("There is no shooters with id " + weaponId);
		}
		else
		{
			activeShooter = _activeShooters[0];
		}
		return _activeShooters;
	}

	public void ReloadShootersNonPlayer()
	{
		if(localControlPlayer)
		{
			return;
		}

		// The first active shooter's reloadTime is used both as the animation value and as the RPC
		// values. Zero means reload is off for this weapon, so nothing is played or sent. At least
		// one active shooter must exist.
		float bulletsToRestore = activeShooters[0].reloadTime;

		if(bulletsToRestore == 0)
		{
			//disabled
			return;
		}

		if (playerAnimationControl != null)
		{
			playerAnimationControl.MakeAction(ActionsController.ActionType.Reload, bulletsToRestore);
		}
		ReloadActiveShooters();

		// Tells other clients to show the same reload action.
		networkAgent.SendActionRPC(ActionsController.ActionType.Reload, bulletsToRestore, bulletsToRestore);

	}

	/// <summary>
	/// Valid only for the local player, since other characters have no slot.
	/// </summary>
	public float ActiveWeaponReloadTime
	{
		get { return activeWeaponSlot.reloadMaxTime; }
	}

	public void StartReloadActiveWeaponSlot ()
	{
		if(!localControlPlayer)
		{
			return;
		}
		activeWeaponSlot.StartReloadWeaponSlot();
	}

	public void EndReloadActiveWeaponSlot()
	{
		if (!localControlPlayer)
		{
			return;
		}
		activeWeaponSlot.EndReloadingWeaponSlot();
	}

	public void InitiateAutomaticReload()
	{
		if (!localControlPlayer)
		{
			return;
		}
		if(actionsController != null)
		{
			actionsController.PerfromAction(ActionsController.ActionType.Reload, true, 0f, 0f);
		}
	}

	public bool ReadyToReload()
	{
		if(!localControlPlayer)
		{
			return true;
		}

		// Non-player copies always report ready, and the local player asks the active slot.
		if (activeWeaponSlot.CheckReadyToReload())
		{
			return true;
		}
		return false;
	}

	public void ResetReloadAnimation()
	{
		if(playerAnimationControl != null)
		{
			playerAnimationControl.CanselActions();
		}
		// Sends a None action so other clients also stop the reload animation.
		networkAgent.SendActionRPC(ActionsController.ActionType.None, 0, 0);
	}

	public void CancelPlayerAction()
	{
		if (actionsController != null)
		{
			actionsController.PerfromAction(ActionsController.ActionType.None, true, 0f, 0f);
		}
	}

	public void CancelActiveWEaponSlotReload()
	{
		if (!localControlPlayer)
		{
			return;
		}
		activeWeaponSlot.CancelReloading();
	}

	public void ReloadActiveShooters()
	{
		for (int i = 0; i < activeShooters.Count; i++)
		{
			activeShooters[i].ReloadWeapon(false);
		}
	}

	public void CheckLocalControl()
	{
		localControl = networkAgent.LocalControl;
		foreach (Shooter shooter in shootersAll)
		{
			shooter.CheckLocalControl();
		}
	}

	/// <summary>
	/// Ids must be loaded before the slots are created, since each slot is built from them. The
	/// slot-based WeaponChange must come last because it needs the slots and resets the active
	/// shooter that SetWeaponData changes. Non-player characters never get slots and switch by id.
	/// </summary>
	public void InitializePlayerWeaponManager(bool _isPl, bool _autoPilot)
	{
		localControl = networkAgent.LocalControl;
		if (localControl)
		{
			if (_isPl)
			{
				localControlPlayer = true;
				LoadActiveWeaponIds();
				CreateWeaponSlots();
				SetWeaponData();
				WeaponChange(WeaponType.Primary);
			}
			else
			{
				localControlPlayer = false;
				if (_autoPilot)
				{
					LoadActiveWeaponIds();
				}
				WeaponChange(primaryWeaponNum);
			}
		}
		else
		{
			WeaponChange(primaryWeaponNum);
		}
	}

	public void CreateWeaponSlots()
	{
		if (!localControlPlayer)
		{
			return;
		}
		// Switching by id first deactivates every other non-special shooter and makes the primary
		// shooters active.
		WeaponChange(primaryWeaponNum);
		weaponSlots.Clear();
		// GetComponentsInChildren also finds slots on this object, so every earlier slot is
		// removed before new ones are added.
		WeaponSlot[] wslots = GetComponentsInChildren<WeaponSlot>();
		foreach (WeaponSlot item in wslots)
		{
			Destroy(item);
		}
		weaponSlot = gameObject.AddComponent<WeaponSlot>();
		weaponSlot.InitialiseWeaponSlot(this, WeaponType.Primary, primaryWeaponNum, GetActiveShooters(primaryWeaponNum), primaryWeaponAmmo, recieveAmmoAudio);
		weaponSlots.Add(weaponSlot);

		// A secondary id of -1 means there is no secondary slot. The slot order is Primary,
		// Secondary, Special, the order WeaponSwap steps through.
		if (secondaryWeaponNum != -1)
		{
			weaponSlot = gameObject.AddComponent<WeaponSlot>();
			weaponSlot.InitialiseWeaponSlot(this, WeaponType.Secondary, secondaryWeaponNum, GetActiveShooters(secondaryWeaponNum), secondaryWeaponAmmo, recieveAmmoAudio);
			weaponSlots.Add(weaponSlot);
		}

		weaponSlot = gameObject.AddComponent<WeaponSlot>();
		weaponSlot.InitialiseWeaponSlot(this, WeaponType.Special, specialWeaponNum, GetActiveShooters(specialWeaponNum), specialWeaponAmmo, recieveAmmoAudio);
		weaponSlots.Add(weaponSlot);

	}

	private void SetWeaponData()
	{
		if(!localControlPlayer)
		{
			return;
		}

		// A secondary id of -1 is still passed here, so GetActiveShooters logs its no-shooters
		// error for it.
		SetWeapon(primaryWeaponNum);
		SetWeapon(secondaryWeaponNum);
		SetWeapon(specialWeaponNum);

		// Each of the three ids is sent in its own RPC, and only when sendWeaponSetRpc is set.
		SendSetWeaponDataRPC();
	}

	private void SetWeapon(int id)
	{
		List<Shooter> shootersList = GetActiveShooters(id);
		for (int i = 0; i < shootersList.Count; i++)
		{
			Shooter shooter = shootersList[i];
			WeaponCustomizer wc = shooter.GetComponent<WeaponCustomizer>();
			if (wc != null)
			{
				wc.SetShooter();
			}
		}
	}

	private void SendSetWeaponDataRPC()
	{
		if(!sendWeaponSetRpc)
		{
			return;
		}
		WeaponDataModel weaponDataModel = ItemUnlocksData.GetWeaponData(primaryWeaponNum);
		networkAgent.SendSetWeaponDataRPC(primaryWeaponNum, weaponDataModel.ba, weaponDataModel.ls, weaponDataModel.ts, weaponDataModel.aa, weaponDataModel.mt);
		weaponDataModel = ItemUnlocksData.GetWeaponData(secondaryWeaponNum);
		networkAgent.SendSetWeaponDataRPC(secondaryWeaponNum, weaponDataModel.ba, weaponDataModel.ls, weaponDataModel.ts, weaponDataModel.aa, weaponDataModel.mt);
		weaponDataModel = ItemUnlocksData.GetWeaponData(specialWeaponNum);
		networkAgent.SendSetWeaponDataRPC(specialWeaponNum, weaponDataModel.ba, weaponDataModel.ls, weaponDataModel.ts, weaponDataModel.aa, weaponDataModel.mt);
	}

	/// <summary>
	/// Receiving side of SendSetWeaponDataRPC: applies the given attachment, sight, targeting, ammo
	/// and material ids to every shooter of that weapon.
	/// </summary>
	public void SetWeaponRemote(int id, int barrelAttachmentId, int laserSightId, int targetingSystemId, int ammoTypeId, int materialId)
	{
		List<Shooter> shootersList = GetActiveShooters(id);
		for (int i = 0; i < shootersList.Count; i++)
		{
			Shooter shooter = shootersList[i];
			WeaponCustomizer wc = shooter.GetComponent<WeaponCustomizer>();
			if (wc != null)
			{
				wc.SetShooter(barrelAttachmentId, laserSightId, targetingSystemId, ammoTypeId, materialId);
			}
		}
	}

	void LoadActiveWeaponIds()
	{
		// Returns whenever primaryWeaponNum is not -1, leaving ids assigned beforehand unchanged.
		if(primaryWeaponNum != -1 || primaryWeaponNum != -1 || primaryWeaponNum != -1)
		{
			return;//weapon loaded from room properties
		}
		primaryWeaponNum	= PlayerPrefs.GetInt(ArmoryManager.primaryWeaponPrefsKey, 10);
		secondaryWeaponNum	= PlayerPrefs.GetInt(ArmoryManager.secondaryWeaponPrefsKey, 0);
		specialWeaponNum	= PlayerPrefs.GetInt(ArmoryManager.specialWeaponPrefsKey, 30);

		string temp = (string)PlayerPrefs.GetString("TempAppData", "0");
		// When a "TempAppData" value is stored and, decrypted with MenuManager.MidState, it
		// differs from the three ids joined by colons, the client disconnects from Photon.
		if (temp != "0" && B64X.Decrypt(temp, MenuManager.MidState) != (primaryWeaponNum + ":" + secondaryWeaponNum + ":" + specialWeaponNum))
		{
			PhotonNetwork.Disconnect();
		}
	}

	/// <summary>
	/// Applies the ammo type to every shooter, special ones included.
	/// </summary>
	public void SetWeaponMonster(int ammoTypeId)
	{
		for (int i = 0; i < shootersAll.Count; i++)
		{
			Shooter shooter = shootersAll[i];
			WeaponCustomizer wc = shooter.GetComponent<WeaponCustomizer>();
			if (wc != null)
			{
				wc.ApplyBulletType(ammoTypeId, false);
			}
		}
	}

	protected void FindComponents()
	{
		myTransform			= transform;
		characterStats		= GetComponent<CharacterStats>();
		componentFinder		= GetComponent<ComponentFinder>();
		networkAgent		= GetComponent<NetworkAgent>();
		playerController	= GetComponent<PlayerController>();
		if (playerController != null)
		{
			// Stays null for characters without a PlayerController; InitiateAutomaticReload and
			// CancelPlayerAction check for that.
			actionsController	= GetComponent<ActionsController>();
		}
		playerAnimationControl = componentFinder._PlayerAnimationControl();
		gunSocket			= componentFinder.GunSocket();
		if (weaponsPrefab != null)
		{
			weapons			= Instantiate(weaponsPrefab, gunSocket);
			weapons.transform.position = gunSocket.position;
			weapons.transform.rotation = gunSocket.rotation;
			// Laser sights are turned off on characters whose stats component is not active.
			if (!characterStats.isActiveAndEnabled)
			{
				DisableLaserSights disableLaserSights = weapons.GetComponent<DisableLaserSights>();
				if (disableLaserSights != null)
				{
					disableLaserSights.DisableLS();
				}
			}
		}
		
		shooters.Clear();
		shootersAll.Clear();
		shootersLastUsed.Clear();
		
		// Passing true includes inactive children, so shooters already hidden are still found.
		Shooter[] _shootersAll = myTransform.GetComponentsInChildren<Shooter>(true);

		for (int i = 0; i < _shootersAll.Length; i++)
		{
			Shooter shooter = _shootersAll[i];

			if (!shooter.specialWeapon)
			{
				shooters.Add(shooter);
				shooter.WeaponManager = this;
				// Non-special shooters start hidden until a WeaponChange activates them, and their
				// position in _shootersAll becomes the WeaponIndex used by RecieveShootRPC.
				shooter.gameObject.SetActive(false);
			}
			shootersAll.Add(shooter);
			shooter.WeaponIndex = i;
		}
	}

	void Awake()
	{
		FindComponents();
	}

	void Start ()
	{
		if (!ObjectFinder.GetDemoMode())
		{
			WeaponChange(primaryWeaponNum);
		}
	}

	/// <summary>
	/// The slot components are destroyed, so CreateWeaponSlots must run again before any slot-based
	/// call after re-enabling.
	/// </summary>
	void OnDisable()
	{
		for (int i = 0; i < weaponSlots.Count; i++)
		{
			Destroy(weaponSlots[i]);
		}
		weaponSlots.Clear();
	}
}
