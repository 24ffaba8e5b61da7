/*
 * Holds the ArmoryItemButton children for one item category and fills the stat panels for a chosen
 * item. On first use it collects every descendant button, inactive ones included, and fills each
 * with a price, name and image from ItemsStatsContainer. Each time the list is enabled, the
 * buttons' unlock and equip state is refreshed. VisualiseButtonSelection marks one item as active
 * and moves the shared highlight rect onto it. UpdateInfoPanel reads an item's base stats and
 * summed mod bonuses and passes them to whichever info panels are assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArmoryItemList : MonoBehaviour
{
    public ArmoryManager.ItemType itemType;

    public RectTransform activeTransform;

    public ItemInfoPanel infoPanelType;
    public ItemInfoPanel infoPanelDamage;
    public ItemInfoPanel infoPanelFireRate;
    public ItemInfoPanel infoPanelRecoil;
    public ItemInfoPanel infoPanelDistance;
    public ItemInfoPanel infoPanelWeight;
    public ItemInfoPanel infoPanelArmor;
    public ItemInfoPanel infoPanelSpeed;
    public ItemInfoPanel infoPanelDescription;

    [Space(10)]
    public ItemModificationPanel itemModificationPanel;

    List<ArmoryItemButton> armoryItemButtons = new List<ArmoryItemButton>();

    /// <summary>
    /// Scratch field that several methods reuse as their loop variable.
    /// </summary>
    ArmoryItemButton armoryItemButton;
    ArmoryItemButton activeItemButton;

    ItemStatsModel itemStats;
    ModStatsModel modsStats;
    WeaponDataModel weaponDataModel;
    CharacterDataModel characterDataModel;
    DroneDataModel droneDataModel;
    VehicleDataModel vehicleDataModel;

    ArmoryManager armoryManager;

    void Awake()
    {
        Initialize();
    }

    void OnEnable()
    {
        RefreshButtons();
    }

    void Initialize()
    {
        // Initialize runs from both Awake and RefreshButtons; a non-empty list means it has
        // already run. With no child buttons at all, the scan repeats on every call.
        if(armoryItemButtons.Count != 0)
        {
            return;
        }

        // Passing true includes inactive children, whose own Awake may not have run yet.
        ArmoryItemButton[] itemButtons = transform.GetComponentsInChildren<ArmoryItemButton>(true);

        foreach(ArmoryItemButton itemButton in itemButtons)
        {
            armoryItemButtons.Add(itemButton);
        }

        if (armoryManager == null)
        {
            armoryManager = ObjectFinder.GetArmorymanager();
        }

        for (int i = 0; i < armoryItemButtons.Count; i++)
        {
            armoryItemButton = armoryItemButtons[i];

            itemStats = ItemsStatsContainer.GetItemStats(itemType, armoryItemButton.itemId);

            // Repeat calls are ignored by the button, so only this first fill counts.
            armoryItemButton.SetButtonValues(itemStats.price, itemStats.name, itemStats.image);
        }
    }

    public void VisualiseButtonSelection(int id)
    {
        for (int i = 0; i < armoryItemButtons.Count; i++)
        {
            armoryItemButton = armoryItemButtons[i];

            // Every button is visited so the previously active one gets
            // VisualiseActivation(false); if no id matches, activeItemButton keeps its old value
            // and the highlight stays where it was.
            if (armoryItemButton.itemId == id)
            {
                activeItemButton = armoryItemButton;
                armoryItemButton.VisualiseActivation(true);
                armoryItemButton.SetActiveSprite(activeTransform);
            }
            else
            {
                armoryItemButton.VisualiseActivation(false);
            }
        }
    }

    public ArmoryItemButton GetActiveArmItemButton()
    {
        return activeItemButton;
    }

    public void RefreshButtons()
    {
        // Lets RefreshButtons work when it is called from outside before this object's Awake has
        // run.
        Initialize();

        for (int i = 0; i < armoryItemButtons.Count; i++)
        {
            armoryItemButton = armoryItemButtons[i];

            armoryItemButton.RefreshStatus();
        }
    }

    public void CloseList()
    {
    }

    public void UpdateInfoPanel(int itemId, bool reload)
    {
        // Stats are looked up by the manager's UnlockItemType rather than this list's itemType;
        // armoryManager is set in Initialize, so Initialize must have run first.
        itemStats = ItemsStatsContainer.GetItemStats(armoryManager.UnlockItemType, itemId);
        modsStats = ItemsStatsContainer.GetTotalModsStats(armoryManager.UnlockItemType, itemId, reload);

        // Each panel is optional, and unassigned ones are skipped, so a list shows only the stats
        // it has panels for.
        if(infoPanelType != null)
        {
            infoPanelType.Initialize(itemStats.name);
        }

        if(infoPanelDamage != null)
        {
            infoPanelDamage.Initialize(itemStats.damage, modsStats.damageBonus);
        }

        if (infoPanelFireRate != null)
        {
            infoPanelFireRate.Initialize(itemStats.fireRate, modsStats.fireRateBonus);
        }

        if (infoPanelRecoil != null)
        {
            infoPanelRecoil.Initialize(itemStats.recoil, modsStats.recoilBonus);
        }

        if (infoPanelDistance != null)
        {
            infoPanelDistance.Initialize(itemStats.distance, modsStats.distanceBonus);
        }

        if (infoPanelArmor != null)
        {
            infoPanelArmor.Initialize(itemStats.armor, modsStats.armorBonus);
        }

        if (infoPanelWeight != null)
        {
            infoPanelWeight.Initialize(itemStats.weight, modsStats.weightBonus);
        }

        if (infoPanelSpeed != null)
        {
            infoPanelSpeed.Initialize(itemStats.speed, modsStats.speedBonus);
        }

        if (infoPanelDescription != null)
        {
            infoPanelDescription.Initialize(itemStats.description);
        }

        // Only a mod list opens the modification panel, and only when reload is true.
        if (reload && itemType == ArmoryManager.ItemType.ItemMod)
        {
            itemModificationPanel.Activate();
        }
    }
}
