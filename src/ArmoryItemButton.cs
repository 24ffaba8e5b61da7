/*
 * Shows one purchasable armory item: its name, price and picture, plus a status icon for the
 * locked and equipped states. SetButtonValues fills the fixed values once. RefreshStatus asks the
 * armory manager for the unlocked and equipped state and redraws through VisualiseStatus. Activate
 * passes a click to the manager's SelectItem and calls the UI manager's clickPlay. The unlocked
 * flag only ever moves from false to true, so once an item is unlocked the manager is no longer
 * asked about it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmoryItemButton : MonoBehaviour
{
    public int itemId;

    public ArmoryManager.ItemType itemType;

    public Image itemImage;
    public Image statusImage;
    public Text priceText;

    public Text itemNameText;
    public GameObject pricePanel;

    public Sprite lockedSprite;
    public Sprite activeSprite;

    public Color unlockedColor;
    Color lockedColor = new Color(0, 0, 0);

    ArmoryManager armoryManager;

    /// <summary>
    /// Set by the first SetButtonValues call so that later calls return early and the first values
    /// stay.
    /// </summary>
    bool buttonValuesSettedUp;

    bool unlocked;
    bool equipped;
    bool activated;
    /// <summary>
    /// Makes sure the price panel is hidden only once; it is never reset, so the panel stays hidden
    /// even if a later call passes _unlocked as false.
    /// </summary>
    bool alreadyUnlocked;

    int price;

    UIManager uiManager;

    void Awake()
	{
        armoryManager = ObjectFinder.GetArmorymanager();
        uiManager = ObjectFinder.GetUIManager();

        return;
    }

	public void RefreshStatus()
	{
        // Covers calls made before this component's Awake has run, for example while the button
        // object is inactive.
        if (armoryManager == null)
        {
            armoryManager = ObjectFinder.GetArmorymanager();
        }

		// An unlocked item is not queried again, so unlocking can't be undone here.
		if (!unlocked)
		{
			unlocked = armoryManager.CheckIsUnlocked(itemType, itemId);
		}

		equipped = armoryManager.CheckIsEquiped(itemType, itemId);

		VisualiseStatus(activated, equipped, unlocked);
	}

    public void SetButtonValues(int _price, string _name, Sprite _sprite)
    {
        if (buttonValuesSettedUp)
        {
            return;
        }

        priceText.text = _price.ToString();
        price = _price;

        itemNameText.text = _name;

        if (_sprite != null)
        {
            itemImage.sprite = _sprite;
        }         

        buttonValuesSettedUp = true;
    }

    /// <summary>
    /// Moves the shared highlight rect onto this button as its first child, so it draws behind its
    /// siblings, and stretches it over the button: the left and right edges sit 3 units outside the
    /// button, the bottom edge 7 units above its bottom, and the top edge 3 units above its top.
    /// </summary>
    public void SetActiveSprite(RectTransform _rectTransform)
    {
        _rectTransform.SetParent(this.transform);
        _rectTransform.SetSiblingIndex(0);

        _rectTransform.anchorMin = new Vector2(0, 0);
        _rectTransform.anchorMax = new Vector2(1, 1);

        _rectTransform.offsetMin = new Vector2(-3, 7);
        _rectTransform.offsetMax = new Vector2(3, 3);
    }

    public Sprite GetItemSprite()
    {
        return itemImage.sprite;
    }

    public bool GetUnlockedStatus()
    {
        return unlocked;
    }

    public int GetPrice()
    {
        return price;
    }

    public void Activate()
	{
        activated = true;

        armoryManager.SelectItem(itemType, itemId);

        uiManager.clickPlay();
    }

    /// <summary>
    /// Records state only and redraws nothing; the icon changes on the next RefreshStatus.
    /// </summary>
    public void VisualiseActivation(bool _activated)
	{
        activated = _activated;

        equipped = armoryManager.CheckIsEquiped(itemType, itemId);
    }

    public void VisualiseStatus(bool _activated, bool _equipped, bool _unlocked)
    {
        if(_unlocked)
        {
            if(!alreadyUnlocked)
            {
                pricePanel.SetActive(false);
                alreadyUnlocked = true;
            }
        }

        if (statusImage != null)
        {
            // Equipped and unlocked shows the active sprite in unlockedColor; locked shows the
            // lock sprite in black; unlocked but not equipped hides the icon.
            if (_equipped && _unlocked)
            {
                statusImage.enabled = true;
                statusImage.sprite = activeSprite;
                statusImage.color = unlockedColor;
            }
            else if (!_unlocked)
            {
                statusImage.enabled = true;
                statusImage.sprite = lockedSprite;
                statusImage.color = lockedColor;
            }
            else
            {
                statusImage.enabled = false;
            }
        }
    }
}
