/*
 * Represents one mod slot, a modType of one itemType, in the armory's modification menu.
 * CheckActive decides from ItemUnlocksData whether the slot is worth showing for the chosen item,
 * builds its list of panel elements and shows the currently equipped mod's name and sprite.
 * ItemModificationPanel reads panelElements and modType from here, moves its highlight onto the
 * selected button through SetActiveSprite, and calls RefreshButton when the shown mod changes;
 * Activate hands this slot to that panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemModificationButton : MonoBehaviour
{
    public ItemModificationPanel itemModificationPanel;
    public ItemUnlocksData.ModType modType;
    public ItemUnlocksData.ItemType itemType;
    public ArmoryManager armoryManager;

    public Text modTypeText;
    public Text itemNameText;
    public Image itemImage;

    public GameObject placeHolder;

    private bool initialized;
    private ModStatsModel[] itemModsData;

    public List<WeaponModPanelElement> panelElements = new List<WeaponModPanelElement>();
    public List<WeaponModPanelElement> availableMods = new List<WeaponModPanelElement>();
    private WeaponModPanelElement weaponModPanelElement;
    private DroneDataModel droneDataModel;
    private WeaponDataModel weaponDataModel;
    private CharacterDataModel characterDataModel;
    private VehicleDataModel vehicleDataModel;

    /// <summary>
    /// Per-mod status array loaded for this slot; an entry above zero counts as available.
    /// </summary>
    private int[] savedModData;
    private int activeModId;
    private int ulockableCount;

    public void Activate()
    {
        // The panel looks the button up by modType and makes this slot the shown one.
        itemModificationPanel.SetModType(modType);
    }

    public void SetActiveSprite(RectTransform _rectTransform)
    {
        // Reparents the single highlight rectangle to this button, first among its siblings so it
        // is drawn before the button's own graphics, and stretches it over the button and 3 units
        // beyond each edge.
        _rectTransform.SetParent(transform);
        _rectTransform.SetSiblingIndex(0);
        _rectTransform.anchorMin = new Vector2(0, 0);
        _rectTransform.anchorMax = new Vector2(1, 1);
        _rectTransform.offsetMin = new Vector2(-3, -3);
        _rectTransform.offsetMax = new Vector2(3, 3);
    }

    public bool CheckActive(ItemUnlocksData.ItemType _itemType, int _activeItemId)
    {
        // A slot for another item type hides itself and reports false, so the panel does not count
        // it.
        if (_itemType != itemType)
        {
            gameObject.SetActive(false);
            return false;
        }

        if (itemType == ItemUnlocksData.ItemType.Weapon)
        {
            weaponDataModel = ItemUnlocksData.GetWeaponData(_activeItemId);

            switch (modType)
            {
                case ItemUnlocksData.ModType.WeaponBarrelAttachment:
                    activeModId = weaponDataModel.ba;
                    savedModData = weaponDataModel.bad;
                    break;
                case ItemUnlocksData.ModType.WeaponLaserSight:
                    activeModId = weaponDataModel.ls;
                    savedModData = weaponDataModel.lsd;
                    break;
                case ItemUnlocksData.ModType.WeaponTargetingSystem:
                    activeModId = weaponDataModel.ts;
                    savedModData = weaponDataModel.tsd;
                    break;
                case ItemUnlocksData.ModType.WeaponAmmoType:
                    activeModId = weaponDataModel.aa;
                    savedModData = weaponDataModel.aad;
                    break;
                case ItemUnlocksData.ModType.WeaponMaterial:
                    activeModId = weaponDataModel.mt;
                    savedModData = weaponDataModel.mtd;
                    break;
            }
        }
        else if (itemType == ItemUnlocksData.ItemType.Character)
        {
            characterDataModel = ItemUnlocksData.GetCharacterData(_activeItemId);
            switch (modType)
            {
                case ItemUnlocksData.ModType.CharacterMaterial:
                    activeModId = characterDataModel.mt;
                    savedModData = characterDataModel.mtd;
                    itemType = ItemUnlocksData.ItemType.Character;
                    break;
            }
        }
        else if (itemType == ItemUnlocksData.ItemType.Drone)
        {
            droneDataModel = ItemUnlocksData.GetDroneData(_activeItemId);
            switch (modType)
            {
                case ItemUnlocksData.ModType.DroneMaterial:
                    activeModId = droneDataModel.mt;
                    savedModData = droneDataModel.mtd;
                    break;
            }
        }
        else if (itemType == ItemUnlocksData.ItemType.Vehicle)
        {
            vehicleDataModel = ItemUnlocksData.GetVehicleData(_activeItemId);
            switch (modType)
            {
                case ItemUnlocksData.ModType.VehicleMaterial:
                    activeModId = vehicleDataModel.mt;
                    savedModData = vehicleDataModel.mtd;
                    break;
            }
        }

        // Only a slot with two or more available mods is offered: {3, 0, 1} counts 2 and shows the
        // button, while {2, 0, 0} counts 1 and hides it, since there is nothing to switch between.
        ulockableCount = 0;
        for (int i = 0; i < savedModData.Length; i++)
        {
            if (savedModData[i] > 0)
            {
                ulockableCount++;
            }
        }

        if (ulockableCount > 1)
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
        }
        else if (ulockableCount <= 1)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
            return false;
        }

        // Elements must exist before RefreshButton searches them for activeModId.
        FillPanelElements();

        RefreshButton(activeModId);

        return true;
    }

    public void RefreshButton(int _activeModId)
    {
        // Finds the element whose modId matches; when none does, weaponModPanelElement keeps
        // whatever it last held and that element is shown.
        for (int i = 0; i < panelElements.Count; i++)
        {
            if (panelElements[i].modId == _activeModId)
            {
                weaponModPanelElement = panelElements[i];
                break;
            }
        }

        if (weaponModPanelElement != null)
        {
            itemNameText.text = weaponModPanelElement.elementName;
            itemImage.sprite = weaponModPanelElement.elementSprite;
        }
    }

    public void FillPanelElements()
    {
        // Material slots other than vehicle rebuild their elements from the stats pack of the
        // active item, in pack order, so list position matches the mod index used in savedModData;
        // other slots keep their existing list.
        if (modType == ItemUnlocksData.ModType.CharacterMaterial || modType == ItemUnlocksData.ModType.WeaponMaterial || modType == ItemUnlocksData.ModType.DroneMaterial)
        {
            panelElements.Clear();

            int itemId = armoryManager.ActiveItemId;
            itemModsData = ItemsStatsContainer.GetModsStatsPack(itemType, itemId, modType);

            for (int i = 0; i < itemModsData.Length; i++)
            {
                weaponModPanelElement = new WeaponModPanelElement(itemModsData[i].name, itemModsData[i].sprite, i, 0);
                panelElements.Add(weaponModPanelElement);
            }
        }

        // Translates each translatable name once; the Translated flag stops a later call from
        // translating the already translated text again.
        for (int i = 0; i < panelElements.Count; i++)
        {
            weaponModPanelElement = panelElements[i];
            if (weaponModPanelElement.translatable && !weaponModPanelElement.Translated)
            {
                weaponModPanelElement.elementName = LocalisationManager.Translate(weaponModPanelElement.elementName);
                weaponModPanelElement.Translated = true;
            }
        }
    }

    private void SetPanel(WeaponModPanelElement _weaponModPanelElement)
    {
        // Same one-time translation as FillPanelElements, then shows the given element on this
        // button.
        if (_weaponModPanelElement.translatable && !_weaponModPanelElement.Translated)
        {
            _weaponModPanelElement.elementName = LocalisationManager.Translate(_weaponModPanelElement.elementName);
            _weaponModPanelElement.Translated = true;
        }

        itemNameText.text = _weaponModPanelElement.elementName;
        itemImage.sprite = _weaponModPanelElement.elementSprite;
    }
}
