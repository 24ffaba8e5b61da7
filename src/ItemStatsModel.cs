using UnityEngine;

/// <summary>
/// One item's stats, price and display data, as ItemData holds them, plus the level needed to buy
/// it and its small icon. The shown name is the asset's name; customMaterials is the item's own
/// material mod pack.
/// </summary>
public class ItemStatsModel : ItemData
{
    public int levelRequirement;
    public Sprite icon;
}
