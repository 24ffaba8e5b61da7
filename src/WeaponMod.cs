/*
 * Swaps the parent Shooter's muzzle flash and shot sound while the mod is active. The Shooter is
 * looked up once, in Awake or on the first Activate. Deactivate puts back only the sound it saved,
 * and it does nothing if the mod was never activated.
 */
using UnityEngine;

public class WeaponMod : MonoBehaviour {

	public GameObject muzzleFlashReplacementPrefab;
	public AudioSource shootSoundReplacement;

	GameObject baseShootParticle;
	AudioSource baseShootSound;

	Shooter myShooter;

	bool modActivated;
	bool initialized;

	void Awake ()
	{
		if(!initialized)
		{
			FindComponents();
		}
	}

	public void Activate()
	{
		if(!initialized)
		{
			FindComponents();
		}
		if (muzzleFlashReplacementPrefab != null)
		{
			myShooter.ReplaceShootParticles(muzzleFlashReplacementPrefab);
		}
		if (shootSoundReplacement != null)
		{
			baseShootSound = myShooter.GunAudio;
			myShooter.GunAudio = shootSoundReplacement;
		}
		modActivated = true;
	}

	public void Deactivate()
	{
		if(!modActivated)
		{
			return;
		}
		if (shootSoundReplacement != null)
		{
			myShooter.GunAudio = baseShootSound;
		}
		modActivated = false;
	}

	void FindComponents()
	{
		// The Shooter must be on the direct parent, and a missing one logs both object names.
		myShooter = transform.parent.GetComponent<Shooter>();
		if(myShooter == null)
		{
			Debug.Log(transform.name + "  " + transform.parent.name);
		}
		initialized = true;
	}
}
