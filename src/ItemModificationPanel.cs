/*
 * Runs the carousel where the player browses, buys and equips the mods of the armory's active
 * item. Activate asks each ItemModificationButton whether its slot applies, picks the first one
 * that does and pads the row with placeholders; SetModType adopts that button's panelElements
 * list, so the status and modId written here are what the button sees too. Initialize loads the
 * saved statuses and the equipped mod, keeping only mods above status 0 in availableMods, and
 * SetPanel draws the current, previous and next mod. Status 1 shows the lock and purchase button,
 * 2 the activate button, 3 the activated label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemModificationPanel : MonoBehaviour
{
    public ItemUnlocksData.ModType modType;
    public ItemUnlocksData.ItemType itemType;

    public Text modTypeText;
    public Text itemNameText;
    public Text modPriceText;
    public Image itemImage;
    public Image lockedImage;
    public Image itemImageLeft;
    public Image lockedImageLeft;
    public Image itemImageRight;
    public Image lockedImageRight;
    public Button purchaseButton;
    public Button activateButton;
    public RectTransform activatedText;
    public RectTransform activeTransform;

    public ItemModificationButton[] itemModButtons;
    public GameObject[] placeholders;

    public List<WeaponModPanelElement> panelElements = new List<WeaponModPanelElement>();
    public List<WeaponModPanelElement> availableMods = new List<WeaponModPanelElement>();
    private RectTransform imageRectTransform;
    private RectTransform imageLeftRectTransform;
    private RectTransform imageRightRectTransform;
    private ItemModificationButton itemModButton;
    private ItemModificationButton activeItemModButton;

    private WeaponDataModel weaponDataModel;
    private CharacterDataModel characterDataModel;
    private DroneDataModel droneDataModel;
    private VehicleDataModel vehicleDataModel;

    private ArmoryManager armoryManager;
    private WeaponModPanelElement weaponModPanelElement;
    private WeaponModPanelElement weaponModPanelElementPrev;
    private WeaponModPanelElement weaponModPanelElementNext;
    private ItemStatsModel itemStatsModel;
    private ModStatsModel[] itemModsData;

    [SerializeField]
    private int activePanelId, activeModId, activatedModId, activeModStatusId;
    [SerializeField]
    private int activeItemId;
    /// <summary>
    /// modsCount mirrors availableMods.Count and bounds the carousel wrap.
    /// </summary>
    private int modsCount, modStatus, modPrice, modsButtonsCount;

    private bool initialized;
    private int[] savedModData;

    bool modSelected;
    bool componentsFound = false;

    void Awake()
    {
        // Activate may have found them already; Initialize enabling the panel then runs Awake,
        // which must not reset the carousel midway.
        if (!componentsFound)
        {
            FindComponents();
        }
    }

    public void Activate()
    {
        if (!componentsFound)
        {
            FindComponents();
        }

        // Reads the item from the armory on every call, so the panel follows whichever item is
        // currently selected.
        itemType = armoryManager.UnlockItemType;
        activeItemId = armoryManager.ActiveItemId;

        modSelected = false;
        activeItemModButton = null;
        modsButtonsCount = 0;
        for (int i = 0; i < itemModButtons.Length; i++)
        {
            itemModButton = itemModButtons[i];

            // Every button is checked, even after one is selected, so each hides or shows itself
            // and modsButtonsCount counts all active slots.
            if (itemModButton.CheckActive(itemType, activeItemId))
            {
                if (!modSelected)
                {
                    modSelected = true;
                    SetModType(itemModButton.modType);
                }
                modsButtonsCount++;
            }
        }

        for (int i = 0; i < placeholders.Length; i++)
        {
            // Placeholders fill the row up to five slots: with 2 active buttons, placeholders 0 to
            // 2 are shown and the rest hidden.
            if(i < 5 - modsButtonsCount)
            {
                placeholders[i].SetActive(true);
            }
            else
            {
                placeholders[i].SetActive(false);
            }
        }
    }

    public void SetModType(ItemUnlocksData.ModType _modType)
    {
        for (int i = 0; i < itemModButtons.Length; i++)
        {
            itemModButton = itemModButtons[i];
            if (itemModButton.modType == _modType)
            {
                modType = _modType;
                itemType = itemModButton.itemType;
                // Takes the button's list itself rather than a copy, so Initialize updates the
                // elements the button displays from.
                panelElements = itemModButton.panelElements;
                // This pack, indexed by mod id, supplies the priceProportion used by
                // SetButtonPrice.
                itemModsData = ItemsStatsContainer.GetModsStatsPack(modType);
                // Initialize chooses weaponModPanelElement, and activeItemModButton is set before
                // SetPanel reads its modTypeText.
                Initialize();
                activeItemModButton = itemModButton;
                activeItemModButton.SetActiveSprite(activeTransform);
                SetPanel();
                break;
            }
        }
    }

    public void Swipe(bool swipeRight)
    {
        if (swipeRight)
        {
            // Wraps around both ends: with 4 mods, right from 3 goes to 0 and left from 0 goes to
            // 3.
            if (activePanelId + 1 >= modsCount)
                activePanelId = 0;
            else
                activePanelId++;
        }
        else
        {
            if (activePanelId - 1 < 0)
                activePanelId = modsCount - 1;
            else
                activePanelId--;
        }

        weaponModPanelElement = availableMods[activePanelId];
        activeModId = weaponModPanelElement.modId;
        activeModStatusId = weaponModPanelElement.statusId;

        // Landing on a status 2 mod that is not equipped equips it straight away through
        // ActivateMod; landing on the equipped one shows it as active; a locked mod is only
        // previewed with its price.
        if (activeModStatusId == 2 && activeModId != activatedModId)
        {
            ActivateMod();
        }
        else if (activeModId == activatedModId)
        {
            activeModStatusId = 3;
        }

        // Passes the shown mod to ItemsStatsContainer on every swipe, locked ones included.
        ItemsStatsContainer.ChangeModsStats(modType, activeModId);

        SetPanel();
    }

    private WeaponModPanelElement GetNextElement(bool _right)
    {
        // Same wrap as Swipe but without moving; with a single mod both neighbours are the current
        // element.
        int tempNextElementId;
        if (_right)
        {
            if (activePanelId + 1 >= modsCount)
                tempNextElementId = 0;
            else
                tempNextElementId = activePanelId + 1;
        }
        else
        {
            if (activePanelId - 1 < 0)
                tempNextElementId = modsCount - 1;
            else
                tempNextElementId = activePanelId - 1;
        }

        return availableMods[tempNextElementId];
    }

    public void ActivateMod()
    {
        // Stores status 2 for the shown mod through ItemUnlocksData, then Initialize reloads the
        // slot's equipped mod and statuses from saved data.
        ItemUnlocksData.UnlockMod(itemType, modType, activeItemId, activeModId, 2);

        Initialize();
    }

    public void UnlockMod()
    {
        // Spends modPrice as computed by SetButtonPrice for the shown mod and stores status 3 for
        // it; with too little currency the get-crystals screen opens and nothing changes.
        if (CurrencyExpManager.GetCurrencyCount() >= modPrice)
        {
            CurrencyExpManager.ChangeCurrencyCount(-modPrice);
            ItemUnlocksData.UnlockMod(itemType, modType, activeItemId, activeModId, 3);
            Initialize();
            SetPanel();
        }
        else
        {
            ObjectFinder.GetMenuManager().ShowGetCrystalsScreen();
        }
    }

    public void GoToId(int targetId)
    {
    }

    private void SetPanel()
    {
        // Needs activeItemModButton set; SetModType assigns it before the first call here.
        modTypeText.text = activeItemModButton.modTypeText.text;

        itemNameText.text = weaponModPanelElement.elementName;
        itemImage.sprite = weaponModPanelElement.elementSprite;

        SetButtonMode(activeModStatusId);

        lockedImage.enabled = (activeModStatusId == 1);

        // Passes the shown mod to the armory and updates its info panel, locked mods included.
        armoryManager.ActivateWeaponMod(modType, activeModId);
        armoryManager.UpdateInfoPannel(false);

        // The button only switches to mods with status above 1, so previewing a locked mod leaves
        // it on the one it showed.
        if (activeItemModButton != null && activeModStatusId > 1)
        {
            activeItemModButton.RefreshButton(activeModId);
        }

        // Material images are enlarged to 30 units past each edge of their frame; other mod
        // images, vehicle material included, are inset 5 units.
        if (modType == ItemUnlocksData.ModType.CharacterMaterial || modType == ItemUnlocksData.ModType.WeaponMaterial || modType == ItemUnlocksData.ModType.DroneMaterial)
        {
            imageRectTransform.offsetMax = new Vector2(30, 30);
            imageRectTransform.offsetMin = new Vector2(-30, -30);
            imageLeftRectTransform.offsetMax = new Vector2(30, 30);
            imageLeftRectTransform.offsetMin = new Vector2(-30, -30);
            imageRightRectTransform.offsetMax = new Vector2(30, 30);
            imageRightRectTransform.offsetMin = new Vector2(-30, -30);
        }
        else
        {
            imageRectTransform.offsetMax = new Vector2(-5, -5);
            imageRectTransform.offsetMin = new Vector2(5, 5);
            imageLeftRectTransform.offsetMax = new Vector2(-5, -5);
            imageLeftRectTransform.offsetMin = new Vector2(5, 5);
            imageRightRectTransform.offsetMax = new Vector2(-5, -5);
            imageRightRectTransform.offsetMin = new Vector2(5, 5);
        }

        weaponModPanelElementPrev = GetNextElement(false);
        weaponModPanelElementNext = GetNextElement(true);

        itemImageLeft.sprite = weaponModPanelElementPrev.elementSprite;
        itemImageRight.sprite = weaponModPanelElementNext.elementSprite;

        // Neighbours show the lock icon by their own status, which may differ from the centre one.
        lockedImageLeft.enabled = (weaponModPanelElementPrev.statusId == 1);
        lockedImageRight.enabled = (weaponModPanelElementNext.statusId == 1);
    }

    private void SetButtonMode(int buttonModeId)
    {
        // All three controls are hidden first so at most one shows; status 0 or any other value
        // leaves none visible.
        activatedText.gameObject.SetActive(false);
        purchaseButton.gameObject.SetActive(false);
        activateButton.gameObject.SetActive(false);
        switch (buttonModeId)
        {
            case 1:
                SetButtonPrice();
                purchaseButton.gameObject.SetActive(true);
                break;
            case 2:
                activateButton.gameObject.SetActive(true);
                break;
            case 3:
                activatedText.gameObject.SetActive(true);
                break;
        }
    }

    private void SetButtonPrice()
    {
        // Price is a rounded share of the item's price: priceProportion 0.25 on a 1000 item gives
        // 250. itemModsData is indexed by mod id, not by carousel position.
        modPrice = Mathf.RoundToInt(itemModsData[activeModId].priceProportion * armoryManager.ActiveItemPrice);

        modPriceText.text = modPrice.ToString();
    }

    public bool Initialize()
    {
        // Loads the equipped mod id and the status array of the current slot for the active item;
        // activatedModId remembers the equipped one while activeModId later follows swipes.
        activeItemId = armoryManager.ActiveItemId;

        if (itemType == ItemUnlocksData.ItemType.Weapon)
        {
            weaponDataModel = ItemUnlocksData.GetWeaponData(activeItemId);

            switch (modType)
            {
                case ItemUnlocksData.ModType.WeaponBarrelAttachment:
                    activeModId = weaponDataModel.ba;
                    activatedModId = activeModId;
                    savedModData = weaponDataModel.bad;
                    break;
                case ItemUnlocksData.ModType.WeaponLaserSight:
                    activeModId = weaponDataModel.ls;
                    activatedModId = activeModId;
                    savedModData = weaponDataModel.lsd;
                    break;
                case ItemUnlocksData.ModType.WeaponTargetingSystem:
                    activeModId = weaponDataModel.ts;
                    activatedModId = activeModId;
                    savedModData = weaponDataModel.tsd;
                    break;
                case ItemUnlocksData.ModType.WeaponAmmoType:
                    activeModId = weaponDataModel.aa;
                    activatedModId = activeModId;
                    savedModData = weaponDataModel.aad;
                    break;
                case ItemUnlocksData.ModType.WeaponMaterial:
                    activeModId = weaponDataModel.mt;
                    activatedModId = activeModId;
                    savedModData = weaponDataModel.mtd;
                    break;
            }
        }
        else if (itemType == ItemUnlocksData.ItemType.Character)
        {
            characterDataModel = ItemUnlocksData.GetCharacterData(activeItemId);
            switch (modType)
            {
                case ItemUnlocksData.ModType.CharacterMaterial:
                    activeModId = characterDataModel.mt;
                    activatedModId = activeModId;
                    savedModData = characterDataModel.mtd;
                    itemType = ItemUnlocksData.ItemType.Character;
                    break;
            }
        }
        else if (itemType == ItemUnlocksData.ItemType.Drone)
        {
            droneDataModel = ItemUnlocksData.GetDroneData(activeItemId);
            switch (modType)
            {
                case ItemUnlocksData.ModType.DroneMaterial:
                    activeModId = droneDataModel.mt;
                    activatedModId = activeModId;
                    savedModData = droneDataModel.mtd;
                    itemType = ItemUnlocksData.ItemType.Drone;
                    break;
            }
        }
        else if (itemType == ItemUnlocksData.ItemType.Vehicle)
        {
            vehicleDataModel = ItemUnlocksData.GetVehicleData(activeItemId);
            switch (modType)
            {
                case ItemUnlocksData.ModType.VehicleMaterial:
                    activeModId = vehicleDataModel.mt;
                    activatedModId = activeModId;
                    savedModData = vehicleDataModel.mtd;
                    itemType = ItemUnlocksData.ItemType.Vehicle;
                    break;
            }
        }

        // With no saved data the panel hides and reports false before any list is touched.
        if (savedModData.Length > 0 && !gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        else if (savedModData.Length == 0)
        {
            gameObject.SetActive(false);

            return false;
        }

        availableMods.Clear();
        int psLenght = panelElements.Count;
        // Walks no further than the shorter of savedModData and panelElements, numbering each
        // element by its index and keeping those above status 0: {1, 0, 2, 3} keeps mods 0, 2 and
        // 3.
        for (int i = 0; i < savedModData.Length; i++)
        {
            if (i >= psLenght)
                break;

            modStatus = savedModData[i];
            panelElements[i].statusId = modStatus;
            panelElements[i].modId = i;

            if (modStatus > 0)
            {
                availableMods.Add(panelElements[i]);
            }
        }

        modsCount = availableMods.Count;
        // Places the carousel on the equipped mod: in the example above with mod 3 equipped,
        // activePanelId becomes 2; if it is not among them, activePanelId keeps its previous
        // value.
        for (int i = 0; i < modsCount; i++)
        {
            if (availableMods[i].modId == activeModId)
            {
                activePanelId = i;
                break;
            }
        }

        // Activate reaches here only for a slot whose CheckActive counted at least two mods above
        // zero, so availableMods is not empty on that path.
        weaponModPanelElement = availableMods[activePanelId];
        activeModId = weaponModPanelElement.modId;
        activeModStatusId = weaponModPanelElement.statusId;

        // The equipped mod always displays as status 3, whatever its stored value.
        if (activeModId == activatedModId)
        {
            activeModStatusId = 3;
        }

        // Finally asks the armory to reload the active item's saved mods.
        armoryManager.LoadSavedItemMods(armoryManager.ActiveItemType, activeItemId);

        return true;
    }

    private void FindComponents()
    {
        // Resets the carousel position and caches the armory and the three image rect transforms;
        // componentsFound stops Awake or Activate from doing this twice.
        activeModId = 0;
        activePanelId = 0;
        armoryManager = ObjectFinder.GetArmorymanager();
        imageRectTransform = itemImage.rectTransform;
        imageLeftRectTransform = itemImageLeft.rectTransform;
        imageRightRectTransform = itemImageRight.rectTransform;

        componentsFound = true;
    }
}
