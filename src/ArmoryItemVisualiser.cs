/*
 * Shows the 3D preview for one armory category by switching among a fixed array of WeaponManager
 * models and applying weapons and mods to them. ActivateItem routes each selection. Weapon
 * categories change the weapon on every model, but only in the player-model visualiser; model
 * categories switch which array entry is shown when the category matches this visualiser.
 * lastModel holds the index of the shown model, and every mod or saved-mod call acts on
 * weaponManagers[lastModel]; until ChangeActiveModel runs, that is the first entry. Material mods
 * go to the model's CharacterCustomizer, and weapon mods go to the WeaponCustomizer on each active
 * shooter.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmoryItemVisualiser : MonoBehaviour
{
    public ArmoryManager.ItemType armoryItemType;

    public WeaponManager[] weaponManagers;
    /// <summary>
    /// Index last passed to ChangeActiveModel; 0 until then.
    /// </summary>
    int lastModel;
    bool canChangeWeapons;

    public GameObject spawnEffect;

    WeaponManager weaponManager;

    List<Shooter> targetShooters;

    WeaponCustomizer weaponCustomizer;

    CharacterCustomizer characterCustomizer;

    /// <summary>
    /// The loop amounts to a direct index: an id outside the array, such as 5 with three managers,
    /// makes no call.
    /// </summary>
    void ChangeActiveMaterial(int id, int materialId)
    {
        for (int i = 0; i < weaponManagers.Length; i++)
        {
            if (i == id)
            {
                weaponManagers[i].GetComponent<CharacterCustomizer>().SetDefaultBodyMaterial(materialId);

                return;
            }
        }
    }

    /// <summary>
    /// Leaves only the model at id active; an id outside the array leaves every model inactive.
    /// </summary>
    void ChangeActiveModel(int id)
    {
        for (int i = 0; i < weaponManagers.Length; i++)
        {
            if (i == id)
            {
                weaponManagers[i].gameObject.SetActive(true);
            }
            else
            {
                weaponManagers[i].gameObject.SetActive(false);
            }
        }

        lastModel = id;
    }

    public void ActivateItem(ArmoryManager.ItemType it, int id)
    {
        // Primary, Secondary and Special all go to ChangeActiveWeapon, which itself checks for the
        // player-model visualiser; model categories act only when they match this visualiser's
        // category.
        switch(it)
        {
            
            case ArmoryManager.ItemType.Primary:
                ChangeActiveWeapon(id);
                break;
            case ArmoryManager.ItemType.Secondary:
                ChangeActiveWeapon(id);
                break;
            case ArmoryManager.ItemType.Special:
                ChangeActiveWeapon(id);
                break;

            case ArmoryManager.ItemType.PlayerModel:
                if (armoryItemType == it)
                {
                    ChangeActiveModel(id);
                }
                break;
            case ArmoryManager.ItemType.SuppotDrone:
                if (armoryItemType == it)
                {
                    ChangeActiveModel(id);
                }
                break;
            case ArmoryManager.ItemType.Vehicle:
                if (armoryItemType == it)
                {
                    ChangeActiveModel(id);
                }
                break;
        }
    }

    /// <summary>
    /// Reacts only to this visualiser's own category and reapplies the saved mods to the model
    /// currently shown.
    /// </summary>
    public void LoadSavedItemMods(ArmoryManager.ItemType it, int id)
    {
        if(armoryItemType != it)
        {
            return;
        }

        weaponManager = weaponManagers[lastModel];

        characterCustomizer = weaponManager.GetComponent<CharacterCustomizer>();
        characterCustomizer.SetCharacterMods();
    }

    /// <summary>
    /// Every model gets WeaponChange, inactive ones included.
    /// </summary>
    void ChangeActiveWeapon(int weaponId)
    {
        if (armoryItemType != ArmoryManager.ItemType.PlayerModel)
        {
            return;
        }

        for (int i = 0; i < weaponManagers.Length; i++)
        {
            weaponManagers[i].WeaponChange(weaponId);          
        }
    }

    public void ChangeActiveWeaponMod(ItemUnlocksData.ModType modType, int modId)
    {
        // Maps a mod type to the item type it belongs to: the three material types go to their
        // owners, and any other type counts as a weapon mod, so WeaponLaserSight maps to Weapon.
        ItemUnlocksData.ItemType itemType;

        if(modType == ItemUnlocksData.ModType.CharacterMaterial)
        {
            itemType = ItemUnlocksData.ItemType.Character;
        }
        else if (modType == ItemUnlocksData.ModType.DroneMaterial)
        {
            itemType = ItemUnlocksData.ItemType.Drone;
        }
        else if (modType == ItemUnlocksData.ModType.VehicleMaterial)
        {
            itemType = ItemUnlocksData.ItemType.Vehicle;
        }
        else
        {
            itemType = ItemUnlocksData.ItemType.Weapon;
        }

        // A mod is applied only when its owner matches this visualiser's category; a DroneMaterial
        // sent to the player-model visualiser matches no branch and does nothing.
        if (armoryItemType == ArmoryManager.ItemType.PlayerModel && itemType == ItemUnlocksData.ItemType.Weapon)
        {
            weaponManager = weaponManagers[lastModel];

            targetShooters = weaponManager.ActiveShooters;

            // Applied to each active shooter of the current model; a weapon mod type not listed
            // below does nothing.
            for (int i = 0; i < targetShooters.Count; i++)
            {
                weaponCustomizer = targetShooters[i].GetComponent<WeaponCustomizer>();

                if (modType == ItemUnlocksData.ModType.WeaponBarrelAttachment)
                {
                    weaponCustomizer.ApplyBarrelAttachment(modId, true);
                }
                else if (modType == ItemUnlocksData.ModType.WeaponLaserSight)
                {
                    weaponCustomizer.ApplyLaserSight(modId, true);
                }
                else if (modType == ItemUnlocksData.ModType.WeaponTargetingSystem)
                {
                    weaponCustomizer.ApplyTargetingSystem(modId, true);
                }
                else if (modType == ItemUnlocksData.ModType.WeaponMaterial)
                {
                    weaponCustomizer.ApplyMaterial(modId);
                }
            }
        }
        else if(armoryItemType == ArmoryManager.ItemType.PlayerModel && itemType == ItemUnlocksData.ItemType.Character)
        {
            weaponManager = weaponManagers[lastModel];

            characterCustomizer = weaponManager.GetComponent<CharacterCustomizer>();
            // The material id goes through SetCharacterModsRemote, and the drone and vehicle
            // branches below do the same.
            characterCustomizer.SetCharacterModsRemote(modId);
        }
        else if (armoryItemType == ArmoryManager.ItemType.SuppotDrone && itemType == ItemUnlocksData.ItemType.Drone)
        {
            weaponManager = weaponManagers[lastModel];

            characterCustomizer = weaponManager.GetComponent<CharacterCustomizer>();
            characterCustomizer.SetCharacterModsRemote(modId);
        }
        else if (armoryItemType == ArmoryManager.ItemType.Vehicle && itemType == ItemUnlocksData.ItemType.Vehicle)
        {
            weaponManager = weaponManagers[lastModel];

            characterCustomizer = weaponManager.GetComponent<CharacterCustomizer>();
            characterCustomizer.SetCharacterModsRemote(modId);
        }
    }

    /// <summary>
    /// Player-model visualiser only: each active shooter's WeaponCustomizer reloads its saved setup
    /// through SetShooter.
    /// </summary>
    public void LoadSavedWeaponMods()
    {
        if (armoryItemType != ArmoryManager.ItemType.PlayerModel)
        {
            return;
        }

        weaponManager = weaponManagers[lastModel];

        targetShooters = weaponManager.ActiveShooters;

        for (int i = 0; i < targetShooters.Count; i++)
        {
            weaponCustomizer = targetShooters[i].GetComponent<WeaponCustomizer>();

            weaponCustomizer.SetShooter();
        }
    }

}
