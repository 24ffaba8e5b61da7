/*
 * Health bar that can also tint its fill image from MinHealthColor through MiddleHealthColor to
 * MaxHealthColor, using two linear blends split at half health.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthSliderScreen : HealthSlider
{
    public bool changeColors;

    public Color MaxHealthColor = new Color(0f, 1f, 0f, 0.5f);

    public Color MiddleHealthColor = new Color(1f, 1f, 0f, 0.5f);

    public Color MinHealthColor = new Color(1f, 0f, 0f, 1f);

    private Image healthSliderUiFillImage;

    public override void SetValue(bool show, float health, float maxHealth)
    {
        base.SetValue(show, health, maxHealth);
        if (changeColors)
        {
            if (health > maxHealth / 2f)
            {
                // The upper half remaps 0.5–1 onto 0–1; for example, 75 of 100 gives 0.75*2-1 =
                // 0.5, halfway between the middle and max colours.
                healthSliderUiFillImage.color = Color.Lerp(MiddleHealthColor, MaxHealthColor, health / maxHealth * 2f - 1f);
                return;
            }
            healthSliderUiFillImage.color = Color.Lerp(MinHealthColor, MiddleHealthColor, health / maxHealth * 2f);
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        if (!changeColors)
        {
            return;
        }
        // Includes inactive children, and if several are named HealthSliderFill the last one found
        // wins; this lookup runs only if changeColors is already true at Awake.
        Transform[] children = transform.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in children)
        {
            if (child.name == "HealthSliderFill")
            {
                healthSliderUiFillImage = child.GetComponent<Image>();
            }
        }
    }
}
