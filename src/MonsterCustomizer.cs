using UnityEngine;

/// <summary>
/// Gives a monster the look of its damage type (Ballistic, Fire, Frost...) and passes that look on
/// to its dead body: the material of the type and a size multiplier of the base scale.
/// </summary>
public class MonsterCustomizer : MonoBehaviour
{
    /// <summary>
    /// Indexed by Bullet.DamageType as int; a missing or null entry keeps the current look.
    /// </summary>
    public Material[] monsterMaterials;
    public float[] monsterSizes;

    public Material deadBodyMaterial;
    public float deadBodySize = 1f;

    private Renderer[] renderers;
    private Vector3 baseScale;

    /// <summary>
    /// Run by the setters before their first change, so baseScale is the object's own scale.
    /// </summary>
    void Initialize()
    {
        if (renderers != null)
        {
            return;
        }

        baseScale = transform.localScale;
        renderers = GetComponentsInChildren<Renderer>();
    }

    public void SetMonsterType(int damageType)
    {
        Initialize();

        if (damageType < 0)
        {
            return;
        }

        if (monsterMaterials != null && damageType < monsterMaterials.Length && monsterMaterials[damageType] != null)
        {
            deadBodyMaterial = monsterMaterials[damageType];
            ApplyMaterial(deadBodyMaterial);
        }

        if (monsterSizes != null && damageType < monsterSizes.Length && monsterSizes[damageType] > 0)
        {
            deadBodySize = monsterSizes[damageType];
            transform.localScale = baseScale * deadBodySize;
        }
    }

    /// <summary>
    /// Called on a pooled dead body each time it is spawned, so the scale is set from the base
    /// scale and never compounds.
    /// </summary>
    public void SetDeadBody(Material material, float size)
    {
        Initialize();

        if (material != null)
        {
            ApplyMaterial(material);
        }

        if (size > 0)
        {
            transform.localScale = baseScale * size;
        }
    }

    void ApplyMaterial(Material material)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null)
            {
                renderers[i].material = material;
            }
        }
    }
}
