/*
 * Tracks ammo, clip contents, heat and reload state for one weapon slot made of one or more
 * Shooter components, and pushes that state to the WeaponSwipeManager HUD while the slot is
 * enabled. InitialiseWeaponSlot must run first, because it sets the shooters, the reference
 * shooter, the WeaponManager and the HUD that later calls use. ChangeAmmo is the central path.
 * Negative counts come from shots: they add heat and drain the clip and the total. Positive counts
 * refill up to the shooter's start ammo, and zero only refreshes the HUD. Update cools the heat
 * each frame and starts Overheat once heat passes 1.1; while it runs, CanShoot refuses. A total of
 * 999 skips the changes to the total in several branches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponSlot : MonoBehaviour
{
	public WeaponManager.WeaponType weaponType;
	/// <summary>
	/// Total rounds, clip contents included; ammoInInventory is the part outside the clip.
	/// </summary>
	public float ammoTotal;
	public float ammoInInventory;
	public float ammoInClip;
	public float clipSize;
	public float aimingTime;
	public float reloadMaxTime;
	public List<Shooter> shooters;
	public bool disableAutoAim;
	public int weaponNum;
	public Shooter.WeaponType shooterType;
	public Transform leftHandPos;
	public Vector3 rightHandOffset;
	public bool canShoot = true;
	public bool reloadCorRunning;

	private bool bonusAmmoTaken;
	private Shooter shooter;
	private WeaponSwipeManager weaponUiManager;
	private WeaponManager weaponManager;
	private float startAmmo;
	/// <summary>
	/// Rises by shootHeat per shot and falls over time; above 1.1 the weapon overheats.
	/// </summary>
	private float heatPercent;
	private float heatPercentSmooth;
	private float shootHeat;
	/// <summary>
	/// Heat units removed per second, so a full heat of 1.0 cools in about 3.2 s.
	/// </summary>
	private float coolDownSpeed = 0.31f;
	private float overHeatTime;
	private float overHeatMaxTime = 2f;
	private AudioSource recieveAmmoAudio;
	[SerializeField] private bool overHeat;
	[SerializeField] private bool slotEnabled;
	private Sprite weaponSprite;

	public void InitialiseWeaponSlot(WeaponManager _wm, WeaponManager.WeaponType _newWeaponType, int _newWeaponNum, List<Shooter> _slotShooters, int _startAmmo, AudioSource _recieveAmmoAudio)
	{
		weaponManager = _wm;
		weaponType = _newWeaponType;
		shooters = _slotShooters;
		ammoTotal = _startAmmo; 
		weaponNum = _newWeaponNum;
		overHeat = false;
		heatPercent = 0;
		heatPercentSmooth = 0;

		// shootHeat keeps the largest heat of all shooters and clipSize sums their clips, so clips
		// of 10 and 15 give 25; the other fields end up with the last shooter's values, which also
		// overrides the _startAmmo argument.
		foreach (var sm in shooters)
		{
			shooter = sm;
			shootHeat = shooter.GetShootHeat() > shootHeat ? shooter.GetShootHeat() : shootHeat;
			shooterType = shooter.weaponType;
			aimingTime = shooter.aimingTime;
			disableAutoAim = shooter.disableAutoAim;
			weaponSprite = shooter.weaponSprite;
			clipSize += shooter.clipSize;
			startAmmo = shooter.startAmmo;
			ammoTotal = shooter.startAmmo;
			reloadMaxTime = shooter.reloadTime;
			recieveAmmoAudio = _recieveAmmoAudio;

		}
		
		if(weaponSprite == null)
		{
			weaponSprite = ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Weapon, shooter.weaponId).image;
		}
		// The clip starts full: a total of 60 with a clip of 25 leaves 35 in inventory.
		ammoInClip = clipSize; 
		ammoInInventory = ammoTotal - ammoInClip;
		if(ammoTotal == 999)
			ammoInInventory = ammoTotal;
		weaponUiManager = ObjectFinder.GetWeaponSwipeManager();
	}

	/// <summary>
	/// Stored per weapon type, under "AmmoTemp" followed by the enum name; slots with a total of
	/// 999 are not saved.
	/// </summary>
	public void SaveAmmoState()
	{if(ammoTotal == 999) return;
		PlayerPrefs.SetFloat("AmmoTemp" + weaponType, ammoTotal);
	}

	/// <summary>
	/// PlayerPrefs.GetFloat returns 0 when nothing was saved; ChangeAmmo(0) then redraws the HUD.
	/// </summary>
	public void LoadAmmoState()
	{if(ammoTotal == 999) return;
		ammoTotal = PlayerPrefs.GetFloat("AmmoTemp" + weaponType);
		ammoInInventory = ammoTotal - ammoInClip;

		ChangeAmmo(0);
	}

	void Update()
	{
		// Heat may dip just below zero. The smoothed value follows it there, and that negative
		// value is what lets SetHeat hide the gauge and ends this block.
		if (heatPercent > 0 || heatPercentSmooth > 0) {
			if (!overHeat) heatPercent -= Time.deltaTime * coolDownSpeed;

			heatPercentSmooth = Mathf.Lerp(heatPercentSmooth, heatPercent, Time.deltaTime * 5);

			if (slotEnabled && weaponUiManager != null)
			{
				weaponUiManager.SetHeat(heatPercentSmooth);
			}
			
			// With a shootHeat of 0.2, six shots fired faster than the cooling reach 1.2 and
			// trigger this.
			if (heatPercent > 1.1f && !overHeat)
			{
				StartCoroutine(Overheat());
			}  
		}
	}

	/// <summary>
	/// Cooling in Update is paused while overHeat is true. After 2 s the heat is set to 1.05, just
	/// under the trigger, so the gauge stays near full and cooling resumes.
	/// </summary>
	IEnumerator Overheat()
	{ 
		overHeat = true;
		overHeatTime = 0f;
		while (overHeatTime < overHeatMaxTime)
		{
			yield return null;
			overHeatTime += Time.deltaTime;
		}

		heatPercent = 1.05f; 
		overHeat = false;
	}

	/// <summary>
	/// Hand positions come from the last shooter in the list. ChangeAmmo(0) then replaces the plain
	/// total with clip/inventory text for weapons that use a clip.
	/// </summary>
	public void EnableSlot(bool enable)
	{
		slotEnabled = enable;
		foreach (var sm in shooters)
		{
			sm.gameObject.SetActive(enable);
			leftHandPos = sm.LeftHandPosition;
			rightHandOffset = sm.rightHandPosOffset;
		}

		if (enable)
		{
			 weaponUiManager.SetText((int) Mathf.Ceil(ammoTotal));
			 weaponUiManager.SetHeat(heatPercentSmooth);
			 weaponUiManager.SetSprite(weaponSprite);
			 weaponUiManager.VisualiseReload(0);
		}
		else
		{
			if (reloadCorRunning) reloadCorRunning = false;
		}
		ChangeAmmo(0);
	}
	
	/// <summary>
	/// Weapons with a clip gain one clip's worth; other weapons gain a quarter of their start ammo,
	/// truncated, so 50 gives 12.
	/// </summary>
	public void RecieveAmmo()
	{  
        if (clipSize > 0)
        {
	        ChangeAmmo(clipSize);
        }
        else
        {
	        ChangeAmmo((int) (startAmmo/4));
        }
	}

	/// <summary>
	/// Damage is converted to rounds and clamped to 1–30: 100 damage at 30 per shot gives 3. The
	/// return value tells whether ChangeAmmo actually added any.
	/// </summary>
	public bool RecieveAmmo(float damageInAmmo)
	{
		int recieveAmmo = Mathf.Clamp((int) (damageInAmmo/shooter.damage), 1, 30);
		ChangeAmmo(recieveAmmo);

		return bonusAmmoTaken;
	}

	public void ChangeAmmo(float changeCount)
	{bonusAmmoTaken = false;
		if (changeCount < 0)
		{
			heatPercent += shootHeat;
		}
		if(ammoTotal == 999 && clipSize == 0) return;
		if (changeCount <= 0)
		{ 
			if (clipSize > 0)
			ammoInClip += changeCount;
			if (ammoTotal != 999)
			ammoTotal += changeCount;
		}
		else  if (ammoTotal != 999 && ammoTotal < shooter.startAmmo) //Add ammo
		 { 
			// Refills happen only below the shooter's start ammo and are capped there: 55 + 10
			// with a start of 60 gives 60.
			ammoTotal += changeCount;
			
			if (ammoTotal >= shooter.startAmmo)
			{
				ammoTotal = shooter.startAmmo;
			}
		    ammoInInventory = ammoTotal - ammoInClip;
		    
		    ScreenFlash.VisualiseFlash(ScreenFlash.ScreenFlashType.BonusBlue);
			if (slotEnabled)
			    recieveAmmoAudio.Play();
			
			bonusAmmoTaken = true;
		}

		// A shot that empties the clip while reserve ammo remains and no reload is running
		// requests an automatic reload.
		if (ammoTotal < 0)
		{
			ammoTotal = 0;	
		}
        else if (changeCount < 0 && ammoTotal > 0 && clipSize > 0 && ammoInClip <= 0 && !reloadCorRunning)
        {
        	weaponManager.InitiateAutomaticReload();
        }
        
		if (slotEnabled && weaponUiManager != null)
		{
            if (clipSize > 0)
            {
	            weaponUiManager.SetText((int) ammoInInventory, (int)ammoInClip);
            }
            else
            {
				weaponUiManager.SetText((int) ammoTotal);
            }
		}
	}

	public bool CheckReadyToReload()
	{
		return ammoTotal > 0 && !reloadCorRunning && !(ammoInClip == clipSize);
	}

	public void CancelReloading()
	{
		reloadCorRunning = false;
		for (int i = 0; i < shooters.Count; i++)
		{
			shooters[i].CancelReload();
		}
	}

	public void StartReloadWeaponSlot()
	{
		for (int i = 0; i < shooters.Count; i++)
		{
			shooters[i].ReloadWeapon(true);
		}
		reloadCorRunning = true;
	}

	/// <summary>
	/// The inventory becomes the total minus a full clip. If that is not positive, the whole total
	/// goes into the clip: a total of 20 with a clip of 25 leaves 20 in the clip and 0 in
	/// inventory.
	/// </summary>
	public void EndReloadingWeaponSlot()
	{
		if (ammoTotal != 999)
		ammoInInventory = ammoTotal - clipSize;
		if (ammoInInventory <= 0)
		{
			ammoInInventory = 0;
			ammoInClip = ammoTotal;
		}
		else
		{
			ammoInClip = clipSize;
		}
		
		
		ChangeAmmo(0);
		reloadCorRunning = false;
	}
	
	public int GetAmmo()
	{
		return (int)ammoTotal;
	}

	/// <summary>
	/// An empty clip with reserve ammo starts a reload and refuses the shot. A total of exactly
	/// zero on a non-secondary weapon switches to the secondary, and the shot is still refused
	/// further down.
	/// </summary>
	public bool CanShoot()
	{
		if (ammoTotal > 0 && clipSize > 0 && ammoInClip <= 0 && !reloadCorRunning)
		{
            weaponManager.InitiateAutomaticReload();
            return false;
		}

		if (ammoTotal == 0 && weaponType != WeaponManager.WeaponType.Secondary)
		{
			weaponManager.StartWeaponChange(WeaponManager.WeaponType.Secondary, false);
		}
		
		if (overHeat)
		{
			if(weaponUiManager != null)
			weaponUiManager.VisualiseError();
			return false;
		}

		if (ammoTotal <= 0)
        { 
            if(weaponUiManager != null)
                weaponUiManager.VisualiseError();
            return false;  
		}

		if (reloadCorRunning && ammoInClip == 0)
		{
			if(weaponUiManager != null)
				weaponUiManager.VisualiseError();
			return false;
		}

		return true; 
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		// The stopped overheat starts again on enable: the heat is still over 1.1.
		overHeat = false;
	}
}
