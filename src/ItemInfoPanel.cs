/*
 * Shows one item stat as a text line with an optional colored bonus and, when sliders are
 * assigned, a two-slider bar. Every overload ends in the float or string version, and a zero value
 * or empty text hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoPanel : MonoBehaviour
{
    public Text infoText;

    public Slider statsSliderBase;
    public Slider statsSliderBonus;
    public Image statsSliderBonusImage;

    public Color colorBonusPlus = Color.green;
    public Color colorBonusMinus = Color.red;

    private string bonusString;
    private string colorString;
    private string colorStringGood = "<color=#059400>";
    private string colorStringBad = "<color=#e10808>";

    public void Initialize(string info)
    {
        infoText.supportRichText = true;

        if (string.IsNullOrEmpty(info))
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

            infoText.text = info;
        }
    }

    /// <summary>
    /// Casts to float so whole-number stats share the float formatting and slider logic.
    /// </summary>
    public void Initialize(int info, float bonus = 0.0f)
    {
        Initialize((float)info, bonus);

    }

    /// <summary>
    /// Turns a recoil pair into a score out of 100: (1, 2) gives 100 - 3 * 10 = 70, while a zero
    /// pair hides the panel.
    /// </summary>
    public void Initialize(Vector2 infoV2, float bonus = 0.0f)
    {
        if (infoV2 == Vector2.zero)
        {
            Initialize(0.0f, 0.0f);
            return;
        }

        float f = 100.0f - ((infoV2.x + infoV2.y) * 10.0f);

        Initialize(f, bonus);
    }

    public void Initialize(float info, float bonus = 0.0f)
    {
        if (info == 0.0f)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

            // bonus arrives as a fraction and becomes a whole absolute amount: info 70 with bonus
            // 0.1 gives 7, shown as "70 [+7]" in green rich text.
            bonus = Mathf.RoundToInt(info * bonus);

            if (infoText)
            {
                if (bonus == 0.0f)
                {
                    bonusString = null;
                }
                else if (bonus > 0.0f)
                {
                    colorString = colorStringGood;
                    bonusString = colorString + "[+" + bonus.ToString() + "]</color>";
                }
                else
                {
                    colorString = colorStringBad;
                    bonusString = colorString + "[" + bonus.ToString() + "]</color>";
                }

                infoText.text = info.ToString() + " " + bonusString;
            }

            if (statsSliderBase != null)
            {
                // A gain sets base 70 and bonus 77 in colorBonusPlus; a loss shortens the base to
                // info + bonus and leaves the bonus slider at info in colorBonusMinus, so the gap
                // between them shows the change.
                if (bonus == 0.0f)
                {
                    statsSliderBase.value = info;
                    statsSliderBonus.value = 0.0f;
                }
                else if (bonus > 0.0f)
                {
                    statsSliderBase.value = info;
                    statsSliderBonus.value = info + bonus;
                    statsSliderBonusImage.color = colorBonusPlus;
                }
                else
                {
                    statsSliderBase.value = info + bonus;
                    statsSliderBonus.value = info;
                    statsSliderBonusImage.color = colorBonusMinus;
                }
            }
        }
    }
}
