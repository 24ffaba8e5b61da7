/*
 * Shows a full-screen tint that fades from a chosen color to clear over two seconds, reached
 * through a static instance found in the scene. A request picks the color, then either starts the
 * fade coroutine or, if one is running, restarts its timer so the running fade picks up the new
 * color. Disabling stops the fade and hides the image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScreenFlash : MonoBehaviour
{
    public enum ScreenFlashType
    {
        DamageForward,
        DamageBackward,
        DamageLeft,
        DamageRight,
        Heal,
        BonusGreen,
        BonusBlue
    }

    private Image flashImage;
    private Color flashColor;
    private Color flashColorDamage = new Color(1f, 0f, 0f, .2f);
    private Color flashColorBonus = new Color(0f, 1f, 0f, .2f);
    private Color flashColorBonusLight = new Color(0f, 1f, 0f, .1f);
    private bool visCorRunning;
    private float flasShowTime;
    private float flasMaxShowTime = 2f;
    private Coroutine flashCor;
    private int damageInt;

    public static ScreenFlash _instance;
    public static ScreenFlash instance
    {
        get
        {
            // Instance required for the first time, we look for it
            if (_instance == null)
            {
                // Only searches the scene; with no ScreenFlash present this stays null and
                // VisualiseFlash throws.
                _instance = (ScreenFlash)FindObjectOfType(typeof(ScreenFlash));
            }
            return _instance;
        }
    }

    void Awake()
    {
        flashImage = GetComponent<Image>();
        visCorRunning = false;
        flashImage.color = flashColorBonusLight;
        flashImage.enabled = false;
    }

    private void VisualiseFlashInstance(ScreenFlashType _screenFlashType)
    {
        switch (_screenFlashType)
        {
            case ScreenFlashType.Heal:
                flashColor = flashColorBonus;
                break;
            case ScreenFlashType.BonusGreen:
                flashColor = flashColorBonus;
                break;
            case ScreenFlashType.BonusBlue:
                flashColor = flashColorBonusLight;
                break;
            // All four damage directions share the red tint.
            default:
                flashColor = flashColorDamage;
                break;
        }

        if (visCorRunning)
        {
            // The running loop reads flashColor every frame, so resetting the time restarts the
            // fade at full strength in the new color.
            flasShowTime = 0f;
        }
        else
        {
            flashCor = StartCoroutine(FlashVisCor());
        }
    }
    
    protected IEnumerator FlashVisCor()
    {
        visCorRunning = true;
        flashImage.enabled = true;
        flasShowTime = 0f;

        while (flasShowTime < flasMaxShowTime)
        {
            // Example: at 1 of 2 seconds the red tint's alpha is halfway from 0.2 to 0, which is
            // 0.1.
            flashImage.color = Color.Lerp(flashColor, Color.clear, flasShowTime / flasMaxShowTime);
            flasShowTime += Time.deltaTime;
            yield return null;
        }

        flashImage.enabled = false;
        visCorRunning = false;
    }

    void OnDisable()
    {
        if (flashCor != null)
        {
            StopAllCoroutines();
        }
        // Clearing the flag matters because the stopped coroutine never reaches its own reset;
        // without it, later requests would only reset the timer and never show a flash.
        visCorRunning = false;
        flashImage.color = flashColorBonusLight;
        flashImage.enabled = false;
    }

    public static void VisualiseFlash(ScreenFlashType _screenFlashType)
    {
        instance.VisualiseFlashInstance(_screenFlashType);
    }
}
