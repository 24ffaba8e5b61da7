using UnityEngine;

/// <summary>
/// Sits on a muzzle flash and fits it to the weapon's ammo type: the particle material of the
/// damage type (its tint) and a scale multiplier of the flash's base scale.
/// </summary>
public class ParticleSystemModifier : MonoBehaviour
{
    /// <summary>
    /// Indexed by Bullet.DamageType as int; a missing or null entry keeps the current material.
    /// </summary>
    public Material[] damageTypeMaterials;

    private Renderer[] renderers;
    private Vector3 baseScale;

    /// <summary>
    /// Run before the first change, so baseScale is the flash's own scale.
    /// </summary>
    void Initialize()
    {
        if (renderers != null)
        {
            return;
        }

        baseScale = transform.localScale;
        renderers = GetComponentsInChildren<Renderer>(true);
    }

    public void ApplyProperties(Bullet.DamageType damageType, float muzzleFlashScale)
    {
        Initialize();

        int typeId = (int)damageType;
        if (damageTypeMaterials != null && typeId < damageTypeMaterials.Length && damageTypeMaterials[typeId] != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = damageTypeMaterials[typeId];
            }
        }

        // A scale of 0 or less keeps the flash's own size.
        if (muzzleFlashScale > 0)
        {
            transform.localScale = baseScale * muzzleFlashScale;
        }
    }
}
