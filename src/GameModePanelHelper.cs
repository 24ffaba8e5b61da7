/*
 * Turns on one of three text labels from a mode string. "Assault" and "singleAssault" both show
 * the assault label, and any unrecognised string shows the PVE label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModePanelHelper : MonoBehaviour
{
    public Text pvpText;
    public Text pveText;
    public Text assaultText;

    /// <summary>
    /// Labels are only ever enabled here, so one enabled by an earlier call stays visible. Calling
    /// with "PVP" and then "PVE" leaves both shown.
    /// </summary>
    public void ChangeMode(string mode)
    {
        switch (mode)
        {
            case "Assault":
                assaultText.enabled = true;
                break;
            
            case "singleAssault":
                assaultText.enabled = true;
                break;

            case "PVP":
                pvpText.enabled = true;
                break;

            case "PVE":
                pveText.enabled = true;
                break;

            default:
                pveText.enabled = true;
                break;
        }

    }

}
