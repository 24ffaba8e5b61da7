using UnityEngine;

/// <summary>
/// Holds the stats of every item and the mod packs of the shop. Items are looked up by their id,
/// mods by their index in the pack, which is the modId of the saved mod data.
/// </summary>
public class ItemsStatsContainer : MonoBehaviour
{
    private static ItemsStatsContainer _instance;

    public ItemStatsModel[] weaponsStats;
    public ItemStatsModel[] charactersStats;
    public ItemStatsModel[] dronesStats;
    public ItemStatsModel[] vehiclesStats;
    public ItemStatsModel[] specialAbilitiesStats;
    public ItemStatsModel[] grenadesStats;

    [Space(10)]
    public ModStatsModel[] weaponBarrelAttachmentMods;
    public ModStatsModel[] weaponLaserSightMods;
    public ModStatsModel[] weaponTargetingSystemMods;
    public ModStatsModel[] weaponAmmoTypeMods;
    public ModStatsModel[] weaponMaterialMods;
    /// <summary>
    /// Material packs for items that have no customMaterials of their own.
    /// </summary>
    public ModStatsModel[] characterMaterialMods;
    public ModStatsModel[] droneMaterialMods;
    public ModStatsModel[] vehicleMaterialMods;

    // The mod shown in the mod shop, counted by GetTotalModsStats in place of the installed one of
    // its type until the next reload.
    private bool previewActive;
    private ItemUnlocksData.ModType previewModType;
    private int previewModId;

    private ItemStatsModel[] GetItemsStatsInstance(ItemUnlocksData.ItemType type)
    {
        switch (type)
        {
            case ItemUnlocksData.ItemType.Weapon:
                return weaponsStats;
            case ItemUnlocksData.ItemType.Character:
                return charactersStats;
            case ItemUnlocksData.ItemType.Drone:
                return dronesStats;
            case ItemUnlocksData.ItemType.Vehicle:
                return vehiclesStats;
            case ItemUnlocksData.ItemType.SpecialAbility:
                return specialAbilitiesStats;
            case ItemUnlocksData.ItemType.Grenade:
                return grenadesStats;
        }

        return null;
    }

    private ItemStatsModel GetItemStatsInstance(ItemUnlocksData.ItemType type, int id)
    {
        ItemStatsModel[] itemsStats = GetItemsStatsInstance(type);

        if (itemsStats != null)
        {
            for (int i = 0; i < itemsStats.Length; i++)
            {
                if (itemsStats[i] != null && itemsStats[i].id == id)
                {
                    return itemsStats[i];
                }
            }
        }

        Debug.LogError("ID not found in Items Stats Container: " + type + " " + id);
        return null;
    }

    private ModStatsModel[] GetModsStatsPackInstance(ItemUnlocksData.ModType modType)
    {
        switch (modType)
        {
            case ItemUnlocksData.ModType.WeaponBarrelAttachment:
                return weaponBarrelAttachmentMods;
            case ItemUnlocksData.ModType.WeaponLaserSight:
                return weaponLaserSightMods;
            case ItemUnlocksData.ModType.WeaponTargetingSystem:
                return weaponTargetingSystemMods;
            case ItemUnlocksData.ModType.WeaponAmmoType:
                return weaponAmmoTypeMods;
            case ItemUnlocksData.ModType.WeaponMaterial:
                return weaponMaterialMods;
            case ItemUnlocksData.ModType.CharacterMaterial:
                return characterMaterialMods;
            case ItemUnlocksData.ModType.DroneMaterial:
                return droneMaterialMods;
            case ItemUnlocksData.ModType.VehicleMaterial:
                return vehicleMaterialMods;
        }

        // Placeholder types have no mods.
        return new ModStatsModel[0];
    }

    /// <summary>
    /// An item's own customMaterials replace the shared pack of its material type.
    /// </summary>
    private ModStatsModel[] GetModsStatsPackInstance(ItemUnlocksData.ItemType itemType, int itemId, ItemUnlocksData.ModType modType)
    {
        if (modType == ItemUnlocksData.ModType.WeaponMaterial || modType == ItemUnlocksData.ModType.CharacterMaterial
            || modType == ItemUnlocksData.ModType.DroneMaterial || modType == ItemUnlocksData.ModType.VehicleMaterial)
        {
            ItemStatsModel itemStats = GetItemStatsInstance(itemType, itemId);

            if (itemStats != null && itemStats.customMaterials != null && itemStats.customMaterials.Length > 0)
            {
                return itemStats.customMaterials;
            }
        }

        return GetModsStatsPackInstance(modType);
    }

    /// <summary>
    /// Null when the pack has no mod at modId.
    /// </summary>
    private static ModStatsModel GetModFromPack(ModStatsModel[] pack, int modId)
    {
        if (pack == null || modId < 0 || modId >= pack.Length)
        {
            return null;
        }

        return pack[modId];
    }

    private ModStatsModel GetTotalModsStatsInstance(ItemUnlocksData.ItemType itemType, int itemId, bool reload)
    {
        if (reload)
        {
            previewActive = false;
        }

        ModStatsModel totalModsStats = new ModStatsModel();

        switch (itemType)
        {
            case ItemUnlocksData.ItemType.Weapon:
                // Mod 0 of a weapon slot is the bare weapon and adds nothing, as in WeaponCustomizer.
                WeaponDataModel weaponDataModel = ItemUnlocksData.GetWeaponData(itemId);
                AddModStats(totalModsStats, itemType, itemId, ItemUnlocksData.ModType.WeaponBarrelAttachment, weaponDataModel.ba, false);
                AddModStats(totalModsStats, itemType, itemId, ItemUnlocksData.ModType.WeaponLaserSight, weaponDataModel.ls, false);
                AddModStats(totalModsStats, itemType, itemId, ItemUnlocksData.ModType.WeaponTargetingSystem, weaponDataModel.ts, false);
                AddModStats(totalModsStats, itemType, itemId, ItemUnlocksData.ModType.WeaponAmmoType, weaponDataModel.aa, false);
                break;
            case ItemUnlocksData.ItemType.Character:
                AddModStats(totalModsStats, itemType, itemId, ItemUnlocksData.ModType.CharacterMaterial, ItemUnlocksData.GetCharacterData(itemId).mt, true);
                break;
            case ItemUnlocksData.ItemType.Drone:
                AddModStats(totalModsStats, itemType, itemId, ItemUnlocksData.ModType.DroneMaterial, ItemUnlocksData.GetDroneData(itemId).mt, true);
                break;
            case ItemUnlocksData.ItemType.Vehicle:
                AddModStats(totalModsStats, itemType, itemId, ItemUnlocksData.ModType.VehicleMaterial, ItemUnlocksData.GetVehicleData(itemId).mt, true);
                break;
        }

        return totalModsStats;
    }

    private void AddModStats(ModStatsModel total, ItemUnlocksData.ItemType itemType, int itemId, ItemUnlocksData.ModType modType, int installedModId, bool countModZero)
    {
        int modId = (previewActive && previewModType == modType) ? previewModId : installedModId;

        if (modId == 0 && !countModZero)
        {
            return;
        }

        ModStatsModel mod = GetModFromPack(GetModsStatsPackInstance(itemType, itemId, modType), modId);
        if (mod == null)
        {
            return;
        }

        total.damageBonus += mod.damageBonus;
        total.fireRateBonus += mod.fireRateBonus;
        total.recoilBonus += mod.recoilBonus;
        total.overheatBonus += mod.overheatBonus;
        total.weightBonus += mod.weightBonus;
        total.distanceBonus += mod.distanceBonus;
        total.armorBonus += mod.armorBonus;
        total.speedBonus += mod.speedBonus;
    }

    public static ItemStatsModel GetItemStats(ItemUnlocksData.ItemType type, int id)
    {
        return instance.GetItemStatsInstance(type, id);
    }

    /// <summary>
    /// The armory categories map as ArmoryManager.ChangeMode maps them; ItemMod and Armory have no
    /// items.
    /// </summary>
    public static ItemStatsModel GetItemStats(ArmoryManager.ItemType type, int id)
    {
        switch (type)
        {
            case ArmoryManager.ItemType.Primary:
            case ArmoryManager.ItemType.Secondary:
            case ArmoryManager.ItemType.Special:
                return GetItemStats(ItemUnlocksData.ItemType.Weapon, id);
            case ArmoryManager.ItemType.PlayerModel:
                return GetItemStats(ItemUnlocksData.ItemType.Character, id);
            case ArmoryManager.ItemType.SuppotDrone:
                return GetItemStats(ItemUnlocksData.ItemType.Drone, id);
            case ArmoryManager.ItemType.Vehicle:
                return GetItemStats(ItemUnlocksData.ItemType.Vehicle, id);
            case ArmoryManager.ItemType.SpecialAbility:
                return GetItemStats(ItemUnlocksData.ItemType.SpecialAbility, id);
            case ArmoryManager.ItemType.Grenade:
                return GetItemStats(ItemUnlocksData.ItemType.Grenade, id);
        }

        return GetItemStats(ItemUnlocksData.ItemType.None, id);
    }

    public static ModStatsModel GetModsStats(ItemUnlocksData.ModType modType, int modId)
    {
        return GetModFromPack(instance.GetModsStatsPackInstance(modType), modId);
    }

    /// <summary>
    /// Null when the item's pack has no mod at modId.
    /// </summary>
    public static ModStatsModel GetModsStats(ItemUnlocksData.ItemType itemType, int itemId, ItemUnlocksData.ModType modType, int modId)
    {
        return GetModFromPack(instance.GetModsStatsPackInstance(itemType, itemId, modType), modId);
    }

    public static ModStatsModel[] GetModsStatsPack(ItemUnlocksData.ModType modType)
    {
        return instance.GetModsStatsPackInstance(modType);
    }

    public static ModStatsModel[] GetModsStatsPack(ItemUnlocksData.ItemType itemType, int itemId, ItemUnlocksData.ModType modType)
    {
        return instance.GetModsStatsPackInstance(itemType, itemId, modType);
    }

    /// <summary>
    /// Sum of the bonuses of the mods installed on the item, read from ItemUnlocksData. Without
    /// reload, the mod last passed to ChangeModsStats counts in place of the installed one of its
    /// type; reload drops it.
    /// </summary>
    public static ModStatsModel GetTotalModsStats(ItemUnlocksData.ItemType itemType, int itemId, bool reload)
    {
        return instance.GetTotalModsStatsInstance(itemType, itemId, reload);
    }

    public static void ChangeModsStats(ItemUnlocksData.ModType modType, int modId)
    {
        instance.previewActive = true;
        instance.previewModType = modType;
        instance.previewModId = modId;
    }

    /// <summary>
    /// Lazy singleton: an instance already in the scene is used first. Otherwise the
    /// "ItemsStatsContainer" prefab from Resources is spawned and kept across scene loads.
    /// </summary>
    private static ItemsStatsContainer instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (ItemsStatsContainer)FindObjectOfType(typeof(ItemsStatsContainer));

                if (!_instance)
                {
                    GameObject container = Instantiate(Resources.Load<GameObject>("ItemsStatsContainer"));
                    _instance = container.GetComponent<ItemsStatsContainer>();

                    container.name = "(singleton) " + typeof(ItemsStatsContainer).ToString();

                    DontDestroyOnLoad(container);
                }
            }

            return _instance;
        }
    }
}
