/*
 * Keeps the saved frag limit in PlayerPrefs between 1 and 50 and mirrors it in an input field. A
 * stored value is corrected when the object is enabled, and each edit is validated before saving.
 */
using UnityEngine;
using UnityEngine.UI;

public class FragCountHandler : MonoBehaviour
{
    public Text fragCountText;
    private InputField inputField;

    private int fragCount;
    private int defaultFragCount = 1;

    private void OnEnable()
    {
        inputField = GetComponent<InputField>();

        // PlayerPrefs.GetInt returns 0 for a missing key, which the lower clamp turns into 1 and
        // stores.
        fragCount = PlayerPrefs.GetInt(PrefsKeys.FragLimit.ToString());
        if (fragCount < defaultFragCount)
        {
            fragCount = defaultFragCount;
            PlayerPrefs.SetInt(PrefsKeys.FragLimit.ToString(), fragCount);
        }
        if (fragCount > 50)
        {
            fragCount = 50;
            PlayerPrefs.SetInt(PrefsKeys.FragLimit.ToString(), fragCount);
        }

        inputField.text = PlayerPrefs.GetInt(PrefsKeys.FragLimit.ToString()).ToString();
    }

    public void SetFragsCount()//Called by inputField
    {
        // Text that is not a number falls back to 1. Numbers are clamped, so 75 becomes 50 and 0
        // becomes 1.
        if (int.TryParse(fragCountText.text, out fragCount))
        {
            if (fragCount < defaultFragCount)
            {
                fragCount = defaultFragCount;
            }
            if (fragCount > 50)
            {
                fragCount = 50;
            }
        }
        else
        {
            fragCount = defaultFragCount;
        }

        print("save text " + fragCount);

        inputField.text = fragCount.ToString();
        PlayerPrefs.SetInt(PrefsKeys.FragLimit.ToString(), fragCount);
        PlayerPrefs.Save();
    }
}
