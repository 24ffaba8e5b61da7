/*
 * Holds references to transforms, an animator and helper components on one object and returns them
 * through accessors. Most accessors first run a lazy lookup guarded by searchCompleted. That
 * lookup fills only abilitiesManager and playerAnimationControl from this object and its children,
 * so every other field keeps whatever was assigned in the inspector. LookControlHorizontal,
 * BodyAnimator and direct field access skip the lookup entirely.
 */
using UnityEngine;

public class ComponentFinder : MonoBehaviour 
{
	/// <summary>
	/// Never cleared, so FindComponents runs at most once per instance and components added later
	/// are not picked up.
	/// </summary>
	private bool searchCompleted = false;
	
	
	public Transform body;
	public Transform bonusField;
	public Transform healthField;
	public Transform weaponPlatformHorizontal;
	public Transform weaponPlatformVertical;
	public Transform battlePlatform;
	public Transform collisionChecker;
	public Transform eyePoint;
	public Transform forceField;
	public Transform vehicleExit;
	public Transform healthBarPos;
	public Transform gunSocket;
	public Transform controlLookAt;
	public Transform factLookAt;
	public Transform lookControlHorizontal;
	public Transform LookControlHorizontal {
		get {
			return lookControlHorizontal;
		}
	}
	public CameraPositionController cameraPositionController;
	public DroneFormationHelper droneFormationHelper;
	public PlayerAnimationControl playerAnimationControl;
	public AbilitiesManager abilitiesManager;
	
	public AbilitiesManager AbilitiesManager {
		get {
			// The first call here replaces any inspector-assigned abilitiesManager with the
			// GetComponent result, which may be null.
			if (!searchCompleted)
				FindComponents();
			return abilitiesManager;
		}
	}
	public Animator bodyAnimator;
	public Animator BodyAnimator {
		get {
			return bodyAnimator;
		}
	}
	
	public Transform ForceField() {
		if (!searchCompleted)
			FindComponents();
	
		return forceField;
	}
	public Transform FactLookAt() {
		if (!searchCompleted)
			FindComponents();
	
		return factLookAt;
	}
	public Transform ControlLookAt() {
		if (!searchCompleted)
			FindComponents();
		
		return controlLookAt;
	}
	public CameraPositionController CameraPositionController() {
		if (!searchCompleted)
			FindComponents();
		
		return cameraPositionController;
	}
	public Transform CameraPosition() {
		if (!searchCompleted)
			FindComponents();

		// Unity's overloaded null check also treats a destroyed controller as null, so this
		// returns null rather than touching a dead component.
		if (cameraPositionController != null)
			return cameraPositionController.transform;

		return null;
	}
	public Transform BonusField() {
		if (!searchCompleted)
			FindComponents();
		
		return bonusField;
	}
	public Transform HealthField() {
		if (!searchCompleted)
			FindComponents();
		
		return healthField;
	}
	public Transform WeaponPlatformHorizontal() {
		if (!searchCompleted)
			FindComponents();
		
		return weaponPlatformHorizontal;
	}
	public Transform WeaponPlatformVertical() {
		if (!searchCompleted)
			FindComponents();

		return weaponPlatformVertical;
	}
	public Transform HealthBarPosition() {
		if (!searchCompleted)
			FindComponents();
		
		return healthBarPos;
	}
	public Transform BattlePlatform() {
		if (!searchCompleted)
			FindComponents();
		
		return battlePlatform;
	}
	public Transform CollisionChecker() {
		if (!searchCompleted)
			FindComponents();
		
		return collisionChecker;
	}
	public Transform EyePoint() {
		if (!searchCompleted)
			FindComponents();
		
		return eyePoint;
	}
	
	public Transform GunSocket() {
		if (!searchCompleted)
			FindComponents();

		return gunSocket;
	}

	public DroneFormationHelper DroneFormationHelper() {
		if (!searchCompleted)
			FindComponents();
		
		return droneFormationHelper;
	}
	public PlayerAnimationControl _PlayerAnimationControl() {
		if (!searchCompleted)
			FindComponents();
		
		return playerAnimationControl;
	}
	
	
	private void FindComponents() {
		// Searches only this GameObject; if none is found the field becomes null, dropping any
		// inspector value.
		abilitiesManager = GetComponent<AbilitiesManager>();

		// Searches this object and its descendants, returning the first match; inactive children
		// are skipped by default.
		playerAnimationControl = GetComponentInChildren<PlayerAnimationControl>();


		// Set even when both lookups come back null, so a missing component is not searched for
		// again.
		searchCompleted = true;
	}
}
