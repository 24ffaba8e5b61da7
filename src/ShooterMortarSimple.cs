/*
 * Fires a mortar-style weapon whose bullet is spawned directly at the aimed hit point rather than
 * at the barrel. Shoot merges the aim passed in with the last known aim and adds random spread
 * only for local shots. It then spawns and configures the bullet, plays effects and spends ammo.
 * When shootByRPC is set, it sends the final point so remote copies replay the shot without fresh
 * spread.
 */
using UnityEngine;

public class ShooterMortarSimple : ShooterBullet
{
    [Space(10)]
    private Vector3 hitPositionAim;
    private Vector3 hitPositionFact;
    private Quaternion hitRotationAim;
    protected bool rpcShoot = false;


    public override void ActivateWeapon()
    {
        base.ActivateWeapon();
    }

    public override void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos, int targetId)
    {
        if (myGameObject == null || !myGameObject.activeSelf)
        {
            return;
        }

        if (weaponManager != null && !weaponManager.CanShoot())
        {
            return;
        }
        bullet = null;

        // An identity rotation and a zero position mean nothing was passed; if either value is
        // set, the call is treated as a replay from the network.
        if (rpcBulletDir != Quaternion.identity || rpcBulletPos != Vector3.zero)
        {
            rpcShoot = true;
        }
        else
        { rpcShoot = false; }

        // Arguments left unset keep the previous aim, so a call with default values reuses the
        // last target.
        hitRotationAim = rpcBulletDir == Quaternion.identity ? hitRotationAim : rpcBulletDir;
        hitPositionAim = rpcBulletPos == Vector3.zero ? hitPositionAim : rpcBulletPos;

        if (!rpcShoot && chaoticSpread)
        {
            // Spread scales world x and z by 1 plus a random fraction of up to spreadX or spreadY
            // percent and leaves height untouched. Replays skip it because the point they receive
            // already includes it.
            hitPositionFact = new Vector3(hitPositionAim.x * (1 + (Random.Range(-spreadX, spreadX) / 100)), hitPositionAim.y, hitPositionAim.z * (1 + (Random.Range(-spreadY, spreadY) / 100)));
        }
        else
        {
            hitPositionFact = hitPositionAim;
        }

        // The bullet appears at the hit point itself, not at a barrel.
        bullet = bulletPrefab.Spawn(hitPositionFact, hitRotationAim); 
        bullet.GetComponent<Bullet>().SetBullet(networkAgent.PlayerIdAi, 
                                                networkAgent.TeamIdAi,
                                                damage,
                                                distance,
                                                targetId);

        PlayShootEffect(true);

        // Shell casings are spawned only when the camera is within 10 units.
        if (shellPrefab != null && Vector3.Magnitude(myTransform.position - cameraTransform.position) < 10)
        {
            shellPrefab.Spawn(shellOutTransform.position, shellOutTransform.rotation);
        }

        if (clipSize != 0)
        {
            ammoInClip--;
        }

        if (burstSize != 0)
        {
            ammoInBurst--;
        }

        if (weaponManager != null)
        {
            weaponManager.UpdateAmmo(-bulletsConsuption);
        }

        if (localControl && playerController != null && playerController.enabled)
        {
            playerController.VisualizeRecoil(recoilValues);
        }

        if (!constantAnimation)
        {
            PlayWeaponAnimation();
        }

        if (shootByRPC)
        {
            // The spread point, not the raw aim, is sent, so every client lands the shot in the
            // same place.
            rpcRotation = hitRotationAim;
                rpcCoord = hitPositionFact;

                networkAgent.SendShootRPC(specialWeapon, weaponIndex, rpcRotation, rpcCoord, targetId);
        }

    }

    protected override void DeactivateWeapon()
    {
        base.DeactivateWeapon();
        StopAllCoroutines();
    }
}
