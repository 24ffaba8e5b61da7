/*
 * Runs the armory menu. It keeps one equipped item id per category, loaded from PlayerPrefs in
 * Awake and written back when an item is equipped. ChangeMode picks the visible ArmoryItemList and
 * the camera position, maps the category to an ItemUnlocksData type in unlockItemType, and then
 * calls SelectItem. SelectItem reads the chosen button's unlock state and stats and shows the Buy,
 * Customize or level-requirement button; selecting an unlocked item equips it at once, while
 * EquipItem buys a locked one with currency. Selections are mirrored to the visualisers under
 * demotransform, and weapon equips also rewrite an encoded string of the three weapon ids.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.Common;

public class ArmoryManager : MonoBehaviour {

    /// <summary>
    /// PlayerPrefs keys for the equipped ids, read in FindComponents and written by
    /// SetActItemIdByType and SaveAllActiveIds. Renaming a key leaves ids saved under the old key
    /// unread, so the defaults in FindComponents apply again.
    /// </summary>
    public static string primaryWeaponPrefsKey = "ActivePrimaryWeaponId";
    public static string secondaryWeaponPrefsKey = "ActiveSecondaryWeaponId";
    public static string specialWeaponPrefsKey = "ActiveSpecialWeaponId";
    public static string supportPrefsKey = "ActiveSupportId";
    public static string characterPrefsKey = "ActiveCharacterId";
    public static string vehiclePrefsKey = "ActiveVehicleId";
    public static string specialAbilityPrefsKey = "ActiveAbilityId";
    public static string grenadePrefsKey = "ActiveGrenadeId";

    public delegate void SelectWeaponEvent(int weaponId);
    /// <summary>
    /// Raised by ChangeAutopilotEquipment, and only for primary weapons. It is null while nothing
    /// is subscribed, which is why the caller checks it before invoking.
    /// </summary>
    public static event SelectWeaponEvent OnSelectWeaponEvent;

    /// <summary>
    /// Armory is the overview state, where no category list is open and all equipped items are
    /// shown. ItemMod is the mod shop, which keeps activeItemType on the category being modded.
    /// </summary>
    public enum ItemType
    {
        Primary = 0,
        Secondary = 1,
        Special = 2,
        PlayerModel = 3,
        SuppotDrone = 4,
        Vehicle = 5,
        SpecialAbility = 6,
        Grenade = 7,
        ItemMod = 8,
        Armory = 9
    }

    /// <summary>
    /// None matches no case in SetButtonMode, so passing it leaves all three buttons hidden.
    /// </summary>
    public enum ArmoryButtonMode
    {
        None = 0,
        Buy = 1,
        Customize = 2,
        LevelReq = 3,
    }

    public GameObject demotransform;
    public RectTransform btnCustomize;
    public RectTransform btnBuy;
    public RectTransform btnLevelReq;

    public Text itemPriceText;
    public Text itemLevelReqText;

    [SerializeField] private ItemType activeItemType;
    /// <summary>
    /// lastActivatedItemType is the last argument ChangeMode received; its starting value of Armory
    /// makes the first OnEnable open the overview. previousActivatedItemType is the category before
    /// the last real change of category, and ChangeMode uses it to detect that the mod shop was
    /// just left.
    /// </summary>
    private ItemType lastActivatedItemType = ItemType.Armory;
    private ItemType previousActivatedItemType = ItemType.Armory;
    /// <summary>
    /// Set in ChangeMode for each category except Armory and ItemMod, which keep the previous
    /// value. This is why stats lookups and SaveUnlock inside the mod shop still use the modded
    /// item's unlock type.
    /// </summary>
    private ItemUnlocksData.ItemType unlockItemType;

    [SerializeField] private ArmoryItemList activeArmoryItemList;

    [SerializeField] private int activeItemId;
    /// <summary>
    /// Captured in OnDisable and restored in OnEnable, so reopening the armory returns to the item
    /// that was being browsed.
    /// </summary>
    private int lastActivatedItemId;
    [SerializeField] private int activeItemPrice;
    [SerializeField] private int activeItemLevReq;
    [SerializeField] private bool activeItemUnlocked;

    private ArmoryItemButton activeArmoryItemButton;
    private ItemStatsModel itemStatsModel;

    [SerializeField] private string appId;

    /// <summary>
    /// Equipped id per category, filled in FindComponents and changed only through
    /// SetActItemIdByType.
    /// </summary>
    private int activePrimaryWeaponId;
    private int activeSecondaryWeaponId;
    private int activeSpecialWeaponId;
    private int activePlayerModelId;
    private int activeSupportDroneId;
    private int activeVehicleId;
    private int activeSpecialAbilityId;
    private int activeGrenadeId;

    private List<ArmoryTypeButton> armoryTypeButtons = new List<ArmoryTypeButton>();
    private List<ArmoryItemList> armoryItemLists = new List<ArmoryItemList>();
    private List<ArmoryItemVisualiser> armoryItemVisualisers = new List<ArmoryItemVisualiser>();

    /// <summary>
    /// The action buttons are shown and hidden by moving their anchoredPosition rather than by
    /// deactivating them; y = -500 places a hidden button away from the active spot.
    /// </summary>
    private Vector2 btnActivePos = new Vector2(0f, 0f);
    private Vector2 btnHidePos = new Vector2(0f, -500f);

    public bool initialized;

    public ItemType ActiveItemType
    {
        get{ return activeItemType; }
    }

    public ItemUnlocksData.ItemType UnlockItemType
    {
        get { return unlockItemType; }
    }

    public int ActiveItemId
    {
        get { return activeItemId; }
    }

    public int ActiveItemPrice
    {
        get { return activeItemPrice; }
    }

    /// <summary>
    /// Awake runs before this object's OnEnable and Start, so the lists, the visualisers and the
    /// equipped ids exist before the first ChangeMode call.
    /// </summary>
    void Awake ()
    {
        FindComponents();
    }

    void Start()
    {
        VisualizeItemsOnStart();
    }

    /// <summary>
    /// Shows the equipped drone, character and primary weapon on the demo, then applies the saved
    /// weapon mods.
    /// </summary>
    void VisualizeItemsOnStart()
    {
        VisualizeItem(ItemType.SuppotDrone, activeSupportDroneId);
        VisualizeItem(ItemType.PlayerModel, activePlayerModelId);
        VisualizeItem(ItemType.Primary, activePrimaryWeaponId);
        LoadSavedWeaponMods();
    }

    void OnEnable()
    {
        // On the first enable, activeItemType is set to Primary before ChangeMode(Armory) runs.
        // ChangeMode then records Primary as previousActivatedItemType, and because
        // IsWeaponType(Primary) is true the equipped primary weapon is drawn.
        if(lastActivatedItemType == ItemType.Armory)
        {
            activeItemType = ItemType.Primary;
            activeItemId = activePrimaryWeaponId;
            ChangeMode(ItemType.Armory);
        }
        else
        {
            ChangeMode(lastActivatedItemType);
            // ChangeMode has already selected the equipped item. This re-selects the item that was
            // being browsed when the screen closed, in its category: in the mod shop activeItemType
            // still holds the modded item's category. An id of 0 is not restored.
            if(lastActivatedItemId > 0)
            {
                SelectItem(activeItemType, lastActivatedItemId);
            }
        }

        // The visualisers are switched on each time the armory opens.
        for(int i = 0;i < armoryItemVisualisers.Count;i++)
        {
            armoryItemVisualisers[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Leaving the mod shop returns to the category being modded, which activeItemType still holds;
    /// from any other list the overview is shown.
    /// </summary>
    public void CloseShop() {
        if(lastActivatedItemType == ItemType.ItemMod)
        {
            ChangeMode(activeItemType);
        }
        else
        {
            ChangeMode(ItemType.Armory);
        }
    }

    /// <summary>
    /// For an unlocked item, this equips it and returns to the overview. For a locked item, it
    /// checks that the balance covers the price, then equips, records the unlock, subtracts the
    /// price and stays in the list with Customize shown. Example: a balance of 500 and a price of
    /// 300 leave 200; a balance of 200 opens the crystals screen instead.
    /// </summary>
    public void EquipItem()
    {
        if(activeItemUnlocked)
        {
            SetActItemIdByType(activeItemType, activeItemId);
            ChangeMode(ItemType.Armory);
            ChangeAutopilotEquipment(activeItemType, activeItemId);
            return;
        }

        if (CurrencyExpManager.GetCurrencyCount() >= activeItemPrice)
        {
            print("ShowADOnPlay");
            SetActItemIdByType(activeItemType, activeItemId);
            SaveUnlock(activeItemType, activeItemId);
            CurrencyExpManager.ChangeCurrencyCount(-activeItemPrice);
            ChangeAutopilotEquipment(activeItemType, activeItemId);
            SetButtonMode(ArmoryButtonMode.Customize);
            // The buttons are refreshed before the unlock status is read again, so
            // activeItemUnlocked reflects the purchase.
            activeArmoryItemList.RefreshButtons();
            activeItemUnlocked = activeArmoryItemButton.GetUnlockedStatus();
        }
        else
        {
            ObjectFinder.GetMenuManager().ShowGetCrystalsScreen();
        }
    }

    /// <summary>
    /// VisualiseButtonSelection must run before GetActiveArmItemButton, which returns the button it
    /// marked. The stats lookup uses unlockItemType, so ChangeMode must have set the matching
    /// category first. If no button is found, only the demo visuals update.
    /// </summary>
    public void SelectItem(ItemType it, int id)
    {
        activeItemType = it;
        activeItemId = id;

        activeArmoryItemList.VisualiseButtonSelection(id);
       
        activeArmoryItemButton = activeArmoryItemList.GetActiveArmItemButton();

        if (activeArmoryItemButton != null)
        {
            activeItemUnlocked = activeArmoryItemButton.GetUnlockedStatus();
            
            // price and levelRequirement are cached for EquipItem and for the buy-button labels.
            itemStatsModel = ItemsStatsContainer.GetItemStats(unlockItemType, activeItemId);
            activeItemPrice = itemStatsModel.price;
            activeItemLevReq = itemStatsModel.levelRequirement;

            UpdateInfoPannel(true);

            if (!activeItemUnlocked)
            {
                // The player may buy an item whose requirement is at most one above the current
                // level. Example: at level 4, a requirement of 5 gives 4 + 1 >= 5 and shows Buy,
                // while a requirement of 6 shows LevelReq.
                if(ExperienceVisualizer.GetLevel() + 1 >= itemStatsModel.levelRequirement)
                {
                    SetButtonMode(ArmoryButtonMode.Buy);
                }
                else
                {
                    SetButtonMode(ArmoryButtonMode.LevelReq);
                }

               UpdateBuyButton(activeItemPrice, activeItemLevReq);
            }
            else
            {
                // Selecting an unlocked item equips it immediately and saves it to PlayerPrefs;
                // there is no separate confirm step.
                SetActItemIdByType(activeItemType, activeItemId);
                ChangeAutopilotEquipment(activeItemType, activeItemId);
                activeArmoryItemList.RefreshButtons();
                SetButtonMode(ArmoryButtonMode.Customize);
            }

        }

        // These calls run even when no button was found, so the demo always shows the requested id
        // together with its saved mods.
        VisualizeItem(activeItemType, activeItemId);
        LoadSavedWeaponMods();
        LoadSavedItemMods(activeItemType, activeItemId);

    }

    void VisualizeItem(ItemType it, int id)
    {
        for(int i = 0;i < armoryItemVisualisers.Count;i++)
        {
            armoryItemVisualisers[i].ActivateItem(it, id);
        }
    }

    public void ActivateWeaponMod(ItemUnlocksData.ModType modType, int modId)
    {
        for(int i = 0;i < armoryItemVisualisers.Count;i++)
        {
            armoryItemVisualisers[i].ChangeActiveWeaponMod(modType, modId);
        }
    }

    public void LoadSavedItemMods(ItemType it, int id)
    {
        for (int i = 0; i < armoryItemVisualisers.Count; i++)
        {
            armoryItemVisualisers[i].LoadSavedItemMods(it, id);
        }
    }

    public void LoadSavedWeaponMods()
    {
        for (int i = 0; i < armoryItemVisualisers.Count; i++)
        {
            armoryItemVisualisers[i].LoadSavedWeaponMods();
        }
    }

    /// <summary>
    /// Records the mode, moves the camera and shows the one matching list. The Armory case returns
    /// early. Otherwise the method sets unlockItemType and ends by reselecting an item.
    /// </summary>
    public void ChangeMode(ItemType itemType)
    {
        lastActivatedItemType = itemType;

        // previousActivatedItemType changes only on a real switch of category. Example: going from
        // Primary to ItemMod sets it to Primary; going from ItemMod back to Primary sets it to
        // ItemMod, which triggers the mod-shop branch further down.
        if (activeItemType != itemType)
        {
            previousActivatedItemType = activeItemType;
        }

        SetCameraMode(previousActivatedItemType, itemType);

        // If no list has this itemType, activeArmoryItemList keeps the previous list; if several
        // match, the last one found becomes active.
        for (int i = 0; i < armoryItemLists.Count; i++)
        {
            if(armoryItemLists[i].itemType == itemType)
            {
                armoryItemLists[i].gameObject.SetActive(true);
                activeArmoryItemList = armoryItemLists[i];
            }
            else
            {
                armoryItemLists[i].gameObject.SetActive(false);
            }
        }

        // Overview: all buttons are hidden, each category tab shows its equipped item's sprite,
        // and the equipped drone, character and vehicle are drawn with their saved mods.
        if(itemType == ItemType.Armory)
        {
            HideButtons();

            for (int i = 0; i < armoryTypeButtons.Count; i++)
            {
                armoryTypeButtons[i].SetImage(GetActiveSpriteByType(armoryTypeButtons[i].itemType));
            }

            VisualizeItem(ItemType.SuppotDrone, activeSupportDroneId);
            LoadSavedItemMods(ItemType.SuppotDrone, activeSupportDroneId);
            VisualizeItem(ItemType.PlayerModel, activePlayerModelId);
            LoadSavedItemMods(ItemType.PlayerModel, activePlayerModelId);
            VisualizeItem(ItemType.Vehicle, activeVehicleId);
            LoadSavedItemMods(ItemType.Vehicle, activeVehicleId);

            // activeItemType still holds the category being left, because it is overwritten only
            // just below. A browsed but unequipped weapon is therefore replaced on the demo by the
            // equipped one.
            if (IsWeaponType(activeItemType))
            {
                VisualizeItem(activeItemType, GetActItemIdByType(activeItemType));
            }

            activeItemType = itemType;
            return;
        }

        // Maps the menu category to ItemUnlocksData's type, used for stats lookups and unlock
        // saving.
        if (itemType == ItemType.Primary || itemType == ItemType.Secondary || itemType == ItemType.Special)
        {
            unlockItemType = ItemUnlocksData.ItemType.Weapon;
        }
        else if(itemType == ItemType.PlayerModel)
        {
            unlockItemType = ItemUnlocksData.ItemType.Character;
        }
        else if(itemType == ItemType.SuppotDrone)
        {
            unlockItemType = ItemUnlocksData.ItemType.Drone;
        }
        else if (itemType == ItemType.Vehicle)
        {
            unlockItemType = ItemUnlocksData.ItemType.Vehicle;
        }
        else if (itemType == ItemType.SpecialAbility)
        {
            unlockItemType = ItemUnlocksData.ItemType.SpecialAbility;
        }
        else if (itemType == ItemType.Grenade)
        {
            unlockItemType = ItemUnlocksData.ItemType.Grenade;
        }

        // In the mod shop, activeItemType is left on the modded item's category so that CloseShop
        // and OnEnable can return to it.
        if(itemType == ItemType.ItemMod)
        {
            UpdateInfoPannel(true);
            HideButtons();
        }
        else
        {
            activeItemType = itemType;
        }

        //closed mod shop and went back to other list
        if (previousActivatedItemType == ItemType.ItemMod)
        {
            // This reselects activeItemId, the item that was being modded, rather than the
            // equipped item of the category.
            activeArmoryItemList.CloseList();
            SelectItem(itemType, activeItemId);
        }

        // On a plain switch between categories, the equipped item of the new category is selected.
        if(previousActivatedItemType != ItemType.ItemMod && itemType != ItemType.ItemMod)
        {
            SelectItem(itemType , GetActItemIdByType(itemType));
        }


    }

    void ChangeAutopilotEquipment(ItemType it, int id)
    {
        // The menu demo's AI character (Ai.WeaponChange) takes the selected primary weapon.
        if (it == ItemType.Primary && OnSelectWeaponEvent != null) OnSelectWeaponEvent(id);
    }

    void UpdateBuyButton(int _price, int levelReq)
    {
        itemPriceText.text = _price.ToString();
        itemLevelReqText.text = levelReq.ToString();
    }

    /// <summary>
    /// Hides all three buttons, then moves back the one for the requested mode.
    /// </summary>
    void SetButtonMode(ArmoryButtonMode mode)
    {
        btnCustomize.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnBuy.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnLevelReq.GetComponent<RectTransform>().anchoredPosition = btnHidePos;

        switch (mode)
        {
            case ArmoryButtonMode.Buy:
                btnBuy.GetComponent<RectTransform>().anchoredPosition = btnActivePos;
                break;
            case ArmoryButtonMode.Customize:
                btnCustomize.GetComponent<RectTransform>().anchoredPosition = btnActivePos;
                break;
            case ArmoryButtonMode.LevelReq:
                btnLevelReq.GetComponent<RectTransform>().anchoredPosition = btnActivePos;
                break;

        }

        // Special abilities and grenades never show Customize, so in Customize mode they show no
        // button at all.
        if(activeItemType == ItemType.SpecialAbility || activeItemType == ItemType.Grenade)
        {
            btnCustomize.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        }


    }

    /// <summary>
    /// Passes the current activeItemId to the active list.
    /// </summary>
    public void UpdateInfoPannel(bool reload = false)
    {
        activeArmoryItemList.UpdateInfoPanel(activeItemId, reload);
    }

    void HideButtons()
    {
        btnCustomize.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnBuy.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
        btnLevelReq.GetComponent<RectTransform>().anchoredPosition = btnHidePos;
    }

    /// <summary>
    /// Returns the image of the equipped item of a category, used on the overview tabs. ItemMod and
    /// Armory give null.
    /// </summary>
    public Sprite GetActiveSpriteByType(ItemType it)
    {
        switch (it)
        {
            case ItemType.Primary:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Weapon, activePrimaryWeaponId).image;

            case ItemType.Secondary:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Weapon, activeSecondaryWeaponId).image;

            case ItemType.Special:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Weapon, activeSpecialWeaponId).image;

            case ItemType.PlayerModel:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Character, activePlayerModelId).image;

            case ItemType.SuppotDrone:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Drone, activeSupportDroneId).image;

            case ItemType.Vehicle:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Vehicle, activeVehicleId).image;

            case ItemType.SpecialAbility:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.SpecialAbility, activeSpecialAbilityId).image;

            case ItemType.Grenade:
                return ItemsStatsContainer.GetItemStats(ItemUnlocksData.ItemType.Grenade, activeGrenadeId).image;

            case ItemType.ItemMod:
                return null;

        }

        return null;
    }

    /// <summary>
    /// ItemMod has no case here, so opening the mod shop leaves the camera where it was.
    /// </summary>
    void SetCameraMode(ItemType itemTypePrev, ItemType itemType)
    {
        switch(itemType)
        {
            case ItemType.Primary:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryWeapon);
                break;

            case ItemType.Secondary:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryWeapon);
                break;

            case ItemType.Special:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryWeapon);
                break;

            case ItemType.PlayerModel:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryPlayer);
                break;

            case ItemType.SuppotDrone:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmorySupport);
                break;

            case ItemType.Vehicle:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryVehicle);
                break;

            case ItemType.SpecialAbility:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryMain);
                break;

            case ItemType.Grenade:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryMain);
                break;

            case ItemType.Armory:
                GameCamera.SetPosition(CameraStaticPosition.CameraPosType.DefaultArmoryMain);
                break;

        }
    }

    /// <summary>
    /// Returns the equipped id for a category.
    /// </summary>
    int GetActItemIdByType(ItemType it)
    {
        switch (it)
        {
            case ItemType.Primary:
                return activePrimaryWeaponId;

            case ItemType.Secondary:
                return activeSecondaryWeaponId;

            case ItemType.Special:
                return activeSpecialWeaponId;


            case ItemType.PlayerModel:
                return activePlayerModelId;

            case ItemType.SuppotDrone:
                return activeSupportDroneId;


            case ItemType.Vehicle:
                return activeVehicleId;

            case ItemType.SpecialAbility:
                return activeSpecialAbilityId;

            case ItemType.Grenade:
                return activeGrenadeId;
        }

        // ItemMod and Armory fall through to the primary weapon id.
        return activePrimaryWeaponId;
    }

    bool IsWeaponType(ItemType it)
    {
        return (it == ItemType.Primary || it == ItemType.Secondary || it == ItemType.Special) ? true : false;
    }

    /// <summary>
    /// Updates the equipped field and its PlayerPrefs key. The three weapon categories also rebuild
    /// the encoded weapon-id string.
    /// </summary>
    void SetActItemIdByType(ItemType it, int id)
    {
        switch (it)
        {
            case ItemType.Primary:
                activePrimaryWeaponId = id;
                PlayerPrefs.SetInt(primaryWeaponPrefsKey, activePrimaryWeaponId);
                CreateReserveWeaponNumSave();
                break;

            case ItemType.Secondary:
                activeSecondaryWeaponId = id;
                PlayerPrefs.SetInt(secondaryWeaponPrefsKey, activeSecondaryWeaponId);
                CreateReserveWeaponNumSave();
                break;
                
            case ItemType.Special:
                activeSpecialWeaponId = id;
                PlayerPrefs.SetInt(specialWeaponPrefsKey, activeSpecialWeaponId);
                CreateReserveWeaponNumSave();
                break;


            case ItemType.PlayerModel:
                activePlayerModelId = id;
                PlayerPrefs.SetInt(characterPrefsKey, activePlayerModelId);
                break;

            case ItemType.SuppotDrone:
                activeSupportDroneId = id;
                PlayerPrefs.SetInt(supportPrefsKey, activeSupportDroneId);
                break;


            case ItemType.Vehicle:
                activeVehicleId = id;
                PlayerPrefs.SetInt(vehiclePrefsKey, activeVehicleId);
                break;

            case ItemType.SpecialAbility:
                activeSpecialAbilityId = id;
                PlayerPrefs.SetInt(specialAbilityPrefsKey, activeSpecialAbilityId);
                break;

            case ItemType.Grenade:
                activeGrenadeId = id;
                PlayerPrefs.SetInt(grenadePrefsKey, activeGrenadeId);
                break;
        }

        // Runs for every call, including categories with no case above.
        PlayerPrefs.Save();
    }
 
    /// <summary>
    /// An item counts as unlocked only when its unl field equals 2. Categories with no matching
    /// branch are looked up in the weapon data.
    /// </summary>
    public bool CheckIsUnlocked(ItemType it, int id)
    {
        if (it == ItemType.Primary || it == ItemType.Secondary || it == ItemType.Special)
        {
            return (ItemUnlocksData.GetWeaponData(id).unl == 2) ? true : false;
        }
        else if (it == ItemType.PlayerModel)
        {
            return (ItemUnlocksData.GetCharacterData(id).unl == 2) ? true : false;
        }
        else if (it == ItemType.SuppotDrone)
        {
            return (ItemUnlocksData.GetDroneData(id).unl == 2) ? true : false;
        }
        else if (it == ItemType.Vehicle)
        {
            return (ItemUnlocksData.GetVehicleData(id).unl == 2) ? true : false;
        }
        else if (it == ItemType.SpecialAbility)
        {
            return (ItemUnlocksData.GetAbilityData(id).unl == 2) ? true : false;
        }
        else if (it == ItemType.Grenade)
        {
            return (ItemUnlocksData.GetGrenadeData(id).unl == 2) ? true : false;
        }

        return (ItemUnlocksData.GetWeaponData(id).unl == 2) ? true : false;
    }

    /// <summary>
    /// For ItemMod and Armory, the comparison is made against the primary weapon id because of
    /// GetActItemIdByType's fallback.
    /// </summary>
    public bool CheckIsEquiped(ItemType it, int id)
    {
        return (GetActItemIdByType(it) == id) ? true : false;
    }

    /// <summary>
    /// The unlock is recorded under unlockItemType, which is the mapping ChangeMode last set.
    /// </summary>
    void SaveUnlock(ItemType it, int id)
    {
        ItemUnlocksData.UnlockItem(this.UnlockItemType, id);
    }

    /// <summary>
    /// Writes all eight equipped ids in one batch and then refreshes the encoded weapon string.
    /// </summary>
    void SaveAllActiveIds()
    {
        PlayerPrefs.SetInt(primaryWeaponPrefsKey, activePrimaryWeaponId); 
        PlayerPrefs.SetInt(secondaryWeaponPrefsKey, activeSecondaryWeaponId); 
        PlayerPrefs.SetInt(specialWeaponPrefsKey, activeSpecialWeaponId);

        PlayerPrefs.SetInt(supportPrefsKey, activeSupportDroneId); 
        PlayerPrefs.SetInt(characterPrefsKey, activePlayerModelId); 
        PlayerPrefs.SetInt(vehiclePrefsKey, activeVehicleId);

        PlayerPrefs.SetInt(specialAbilityPrefsKey, activeSpecialAbilityId); 
        PlayerPrefs.SetInt(grenadePrefsKey, activeGrenadeId); 

        PlayerPrefs.Save();

        CreateReserveWeaponNumSave();
    }

    void CreateReserveWeaponNumSave()
    {
        // The three ids are joined with ':' as WeaponManager.LoadActiveWeaponIds checks them. Example: 10, 0 and 30 give "10:0:30".
        string numSave = activePrimaryWeaponId + ":" + activeSecondaryWeaponId + ":" + activeSpecialWeaponId;
        // The string is encoded with MenuManager.MidState as the key. The result is also kept in
        // the serialized appId field.
        appId = B64X.Encrypt(numSave.ToString(), MenuManager.MidState);

        PlayerPrefs.SetString("TempAppData", appId);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Collects the child tabs and lists (including inactive ones) and the visualisers under
    /// demotransform, then loads the equipped ids.
    /// </summary>
    protected void FindComponents()
    {
        armoryTypeButtons.Clear();

        var _armoryTypeButtons = GetComponentsInChildren<ArmoryTypeButton>(true);

        foreach(var x in _armoryTypeButtons)
        {
            armoryTypeButtons.Add(x);
        }

        var _armoryItemLists = GetComponentsInChildren<ArmoryItemList>(true);

        foreach (var x in _armoryItemLists)
        {
            armoryItemLists.Add(x);
        }


        // Without demotransform, the visualiser list stays empty and every visualiser loop does
        // nothing.
        if(demotransform != null)
        {
            var _armoryItemVisualisers = demotransform.GetComponentsInChildren<ArmoryItemVisualiser>(true);

            foreach (var x in _armoryItemVisualisers)
            {
                armoryItemVisualisers.Add(x);
            }

        }

        // These are the ids used when no value has been saved: 10 for primary, 30 for special, and
        // 0 for every other category.
        activePrimaryWeaponId = PlayerPrefs.GetInt(primaryWeaponPrefsKey, 10);
        activeSecondaryWeaponId = PlayerPrefs.GetInt(secondaryWeaponPrefsKey, 0);
        activeSpecialWeaponId = PlayerPrefs.GetInt(specialWeaponPrefsKey, 30);
        activeSupportDroneId = PlayerPrefs.GetInt(supportPrefsKey, 0);
        activePlayerModelId = PlayerPrefs.GetInt(characterPrefsKey, 0);
        activeVehicleId = PlayerPrefs.GetInt(vehiclePrefsKey, 0);
        activeSpecialAbilityId = PlayerPrefs.GetInt(specialAbilityPrefsKey, 0);
        activeGrenadeId = PlayerPrefs.GetInt(grenadePrefsKey, 0);

        // The encoded string is rebuilt on each load, so it matches the ids just read.
        CreateReserveWeaponNumSave();

        LocalisationManager.Initialise(gameObject);
    }



    /// <summary>
    /// Stores the browsed id so that OnEnable can reselect it.
    /// </summary>
    void OnDisable()
    {
        lastActivatedItemId = activeItemId;
    }


   
}
