/*
 * A category tab that passes its itemType to ArmoryManager.ChangeMode when clicked, and shows the
 * sprite ArmoryManager gives it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmoryTypeButton : MonoBehaviour {

    public ArmoryManager.ItemType itemType;
    public Image bgImage;

    private ArmoryManager armoryManager;
    private UIManager uiManager;

    void Awake()
    {
        armoryManager = ObjectFinder.GetArmorymanager();
        uiManager = ObjectFinder.GetUIManager();

    }

    public void ChangeMode()
    {
        armoryManager.ChangeMode(itemType);
        uiManager.clickPlay();
    }
	
    /// <summary>
    /// A tab without bgImage ignores the sprite.
    /// </summary>
    public void SetImage(Sprite sprite)
    {
        if(bgImage != null)
        {
            bgImage.sprite = sprite;
        }
    }
}
