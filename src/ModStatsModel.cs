using UnityEngine;

/// <summary>
/// One mod of a mod pack: its shop entry, the material it applies (material mods) and its stat
/// bonuses, as fractions of the item's base stats. The price is a proportion of the item's price.
/// </summary>
[System.Serializable]
public class ModStatsModel
{
    public string name;
    public Sprite sprite;
    public Material material;
    public float priceProportion;

    [Space(10)]
    public float damageBonus;
    public float fireRateBonus;
    public float recoilBonus;
    public float overheatBonus;
    public float weightBonus;
    public float distanceBonus;
    public float armorBonus;
    public float speedBonus;
}
