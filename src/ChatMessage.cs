/*
 * Shows one pooled chat entry with a sender name and a command or emoticon. Initialize colours the
 * name by ally or enemy and maps the numeric message type to a localisation key and icon. It then
 * starts a coroutine that keeps the entry opaque, fades it out and recycles it to its pool. Timing
 * uses realtimeSinceStartup, so it ignores the time scale.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChatMessage : MonoBehaviour
{
	public enum ChatMessageType 
	{ 
		Yes, No, Attack, Protect, Help, Fallback, CommandPlaceHolder1, CommandPlaceHolder2,
		EmoticonHappy, EmoticonSmile, EmoticonSad, EmoticonAngry, EmoPlaceHolder1, EmoPlaceHolder2
	}

    public Text senderNameText;
    public Text messageText;
    public Image messageImage;

    public Color enemyColor;
    public Color allyColor;

    public Sprite messageIconYes;
    public Sprite messageIconNo;
    public Sprite messageIconAttack;
    public Sprite messageIconProtect;
    public Sprite messageIconHelp;
    public Sprite messageIconFallback;

    public Sprite messageIconEmoticonHappy;
    public Sprite messageIconEmoticonSmile;
    public Sprite messageIconEmoticonSad;
    public Sprite messageIconEmoticonAngry;
    /// <summary>
    /// Total seconds on screen, including the effectTime fade.
    /// </summary>
    public float lifeTime = 3f;

    private string messageTextKeyYes = "MsgYesText";
    private string messageTextKeyNo = "MsgNoText";
    private string messageTextKeyAttack = "MsgAttackText";
    private string messageTextKeyProtect = "MsgHoldPositionText";
    private string messageTextKeyHelp = "MsgHelpText";
    private string messageTextKeyFallback = "MsgFallbackText";

    private ChatMessageType messageType;

    private string messageTextKey;

    private Sprite messageSprite;

    private float effectTime = 0.5f;
    private float showEndTime;

    private CanvasGroup canvasGroup;

    public Sprite MessageSprite
    {
        get { return messageSprite; }
    }

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Initialize(string senderName, int messageTypeId, NetworkMsgVisualizer.SenderType senderType)
    {
        senderNameText.text = senderName;

        // Only Ally senders get allyColor; every other sender type gets enemyColor.
        Color c = (senderType == NetworkMsgVisualizer.SenderType.Ally) ? allyColor : enemyColor;
        senderNameText.color = c;
        messageText.color = Color.white;

        // Reset because a recycled entry ends its previous life faded to 0.
        canvasGroup.alpha = 1f;

        // Emoticons carry only an icon; placeholder and unknown ids fall to default and show
        // neither text nor icon.
        switch (messageTypeId)
        {
            case (int)ChatMessageType.Yes:
                messageTextKey = messageTextKeyYes;
                messageSprite = messageIconYes;
                break;
            case (int)ChatMessageType.No:
                messageTextKey = messageTextKeyNo;
                messageSprite = messageIconNo;
                break;
            case (int)ChatMessageType.Attack:
                messageTextKey = messageTextKeyAttack;
                messageSprite = messageIconAttack;
                break;
            case (int)ChatMessageType.Protect:
                messageTextKey = messageTextKeyProtect;
                messageSprite = messageIconProtect;
                break;
            case (int)ChatMessageType.Help:
                messageTextKey = messageTextKeyHelp;
                messageSprite = messageIconHelp;
                break;
            case (int)ChatMessageType.Fallback:
                messageTextKey = messageTextKeyFallback;
                messageSprite = messageIconFallback;
                break;

            case (int)ChatMessageType.EmoticonHappy:
                messageTextKey = null;
                messageSprite = messageIconEmoticonHappy;
                break;
            case (int)ChatMessageType.EmoticonSmile:
                messageTextKey = null;
                messageSprite = messageIconEmoticonSmile;
                break;
            case (int)ChatMessageType.EmoticonSad:
                messageTextKey = null;
                messageSprite = messageIconEmoticonSad;
                break;
            case (int)ChatMessageType.EmoticonAngry:
                messageTextKey = null;
                messageSprite = messageIconEmoticonAngry;
                break;
            default:
                messageTextKey = null;
                messageSprite = null;
                break;
        }

        messageText.text = (messageTextKey != null) ? LocalisationManager.Translate(messageTextKey) : null;
        messageImage.sprite = messageSprite;

        StartCoroutine(ChatMessageLifetime());
    }

    private IEnumerator ChatMessageLifetime()
    {
        // With lifeTime 3 and effectTime 0.5, the entry stays opaque for 2.5 s and then fades over
        // 0.5 s.
        showEndTime = Time.realtimeSinceStartup + lifeTime - effectTime;
        while (Time.realtimeSinceStartup <= showEndTime)
        {
            yield return null;
        }

        showEndTime = Time.realtimeSinceStartup + effectTime;

        while (Time.realtimeSinceStartup <= showEndTime)
        {
            // Alpha is the remaining fraction of the fade, e.g. 0.25 s left of 0.5 gives 0.5.
            canvasGroup.alpha = (showEndTime - Time.realtimeSinceStartup) / effectTime;
            yield return null;
        }

        // Returns the object to its pool instead of destroying it.
        gameObject.Recycle();
    }
}
