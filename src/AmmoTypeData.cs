using UnityEngine;

/// <summary>
/// Bullet and muzzle flash used by a weapon for one ammo damage type.
/// </summary>
[System.Serializable]
public class AmmoTypeData
{
    public Bullet.DamageType damageType;
    public GameObject bulletPrefab;
    public GameObject muzllzeFlashPrefab;
    public float muzzleFlashScale = 1f;
}
