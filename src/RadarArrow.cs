using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One radar arrow on the HUD, pointing at one SearchableCharacter (its ScRadarArrow). Radar
/// creates, turns and removes it.
/// </summary>
public class RadarArrow : MonoBehaviour
{
    public Image arrowImage;

    private SearchableCharacter target;

    public SearchableCharacter Target
    {
        get { return target; }
        set { target = value; }
    }

    /// <summary>
    /// The angle is in degrees from straight ahead, positive to the right; UI rotation about Z
    /// turns the other way.
    /// </summary>
    public void UpdateArrow(float angle, Color color)
    {
        transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
        if (arrowImage != null)
        {
            arrowImage.color = color;
        }
    }
}
