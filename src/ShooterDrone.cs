/*
 * Drives a drone's gun. FindComponents wires up child parts by name and derives timing values from
 * fireRate. ActivateWeapon resets shooting state and the animator speed. Shoot, when allowed, asks
 * the network agent to spawn the bullet prefab at the barrel end, then plays effects, spends ammo
 * and triggers recoil. Shoot does nothing until FindComponents has set myGameObject, and only the
 * locally controlled copy fires.
 */
using UnityEngine;

public class ShooterDrone : Shooter 
{
	[Space(10)]
	public GameObject bulletPrefab;

	public override void CreatePool ()
	{
        if (slave)
        {
            return;
        }
    }


	public override void Shoot (Quaternion rpcBulletDir, Vector3 rpcBulletPos, int targetId)
	{
		// Remote copies stop here, so a shot is spawned once, by the owner, through the network
		// agent.
		if (myGameObject == null || !myGameObject.activeSelf || !localControl) 
		{
			return;
		}

		if (weaponManager != null && !weaponManager.CanShoot())
		{
			return;
		}


		networkAgent.ClientSpawn (bulletPrefab.name, false, barrelEndTransform.position, barrelEndTransform.rotation);

		PlayShootEffect (true);

		if (clipSize != 0) 
		{
			ammoInClip -- ;
		}

		if( weaponManager != null)
		{
			weaponManager.UpdateAmmo (-bulletsConsuption);
		}

		if (weaponAnimator != null) 
		{
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
			weaponAnimator.SetTrigger (animationRecoilTriggerId);
		}

	}




   	protected override void PlayShootEffect(bool play)
	{
		if (shootParticles != null) 
		{
			// Switching off before switching on restarts the particle object even when it is still
			// active from the last shot.
			shootParticles.SetActive (false);
			shootParticles.SetActive (true);
		}

		if(gunAudio != null && SettingsManager.enableSounds)
		{
			gunAudio.Play();
		}

	}



	public override void ActivateWeapon ()
	{
		StopAllCoroutines ();
		FindNetworkAgent ();

		shooting = false;
		halfCdDone = false;

		if (weaponAnimator != null)
		{
			// fireRate is shots per minute, and the exponent 0.7 softens the speed-up: 600 per
			// minute is 10 per second and gives an animator speed of about 5, while FindComponents
			// sets 10 for the same rate.
			weaponAnimator.SetFloat (animationSpeedId, Mathf.Pow( fireRate / 60, 0.7f ));
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
		}

	}


	protected override void FindComponents ()
	{
		gunAudio = GetComponent<AudioSource> ();

		// Children are matched by exact name, inactive ones included; if two share a name, the
		// later one in the hierarchy wins.
		foreach(Transform tr in transform.GetComponentsInChildren<Transform>(true))
		{
			switch (tr.name) 
			{
				case "ShootParticle":
					shootParticles = tr.gameObject;
					break;
				case "ShootLight":
					shootLight = tr.GetComponent<Light>();
					break;

				case "BarrelEnd":
					barrelEndTransform = tr;
					break;

				case "ShellOut":
					shellOutTransform = tr;
					break;
			}

		}

		weaponAnimator = GetComponentInChildren<Animator> ();
		animationIndexId = Animator.StringToHash ("AnimationIndex");
		animationSpeedId = Animator.StringToHash ("AnimationSpeed");
		animationRecoilTriggerId = Animator.StringToHash ("ShootTrigger");


		// The weapon starts with a full clip.
		ammoInClip = clipSize;

		if (weaponAnimator != null)
		{
			weaponAnimator.SetFloat(animationSpeedId, fireRate/60);
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
		}

		if (shootLight != null)
		{
			shootLight.enabled = false;
		}

		if (shootParticles != null) 
		{
			shootParticles.SetActive (false);
		}

        if (synchronisedWeapon != null)
        {
            synchronisedShooter = synchronisedWeapon.GetComponent<Shooter>();
            if (synchronisedShooter != null)
            {
                synchronisedShooter.SetSlave();
            }
        }

        if (bulletPrefab != null)
        {
            try
            {
                bulletSpeed = bulletPrefab.GetComponent<Bullet>().bulletSpeed;
                // Any speed above 20 is replaced by 90. If reading the Bullet component throws,
                // for example when the prefab lacks one, 999 is used, and 999 is also used when
                // there is no prefab.
                if (bulletSpeed > 20)
                {
                    bulletSpeed = 90;
                }
            } catch {
                bulletSpeed = 999;
            }
        }
        else
        {
            bulletSpeed = 999;
        }

        if (synchronisedWeapon != null) {synchronisedWeapon.GetComponent<Shooter>().SetSlave();}

		// Queue length is fireRate / 30 truncated, capped at 5 and raised to at least 1: 90 gives
		// 3, 600 gives 5 and 20 gives 1.
		maxBulletInQueue = (int) (fireRate / 30);
		maxBulletInQueue = maxBulletInQueue >= 5 ? 5 : maxBulletInQueue;
		maxBulletInQueue = maxBulletInQueue != 0 ? maxBulletInQueue : 1;

		// The full cooldown is 60 / fireRate seconds, the gap between shots at that per-minute
		// rate; 600 gives 0.05 s for the half and 0.1 s for the whole.
		halfCoolDown = 30 / fireRate;
		cooldownTime = 2 * halfCoolDown;
		shootFireWait = new WaitForSeconds(halfCoolDown);

		// This is set last, and Shoot refuses to fire while it is null.
		myGameObject = this.gameObject;
	}

    protected override void DeactivateWeapon()
    {
        
        if (shootParticles != null)
        {
            shootParticles.SetActive(false);
        }

        
        if (shootLight != null)
        {
            shootLight.enabled = false;
        }
    }


}
