/*
 * Base health bar that finds a child Slider on Awake, sets its maximum to 1 and shows health as a
 * fraction of maxHealth. Its other virtual hooks are empty so subclasses can override them.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthSlider : MonoBehaviour
{
    protected Slider slider;

    private void Awake()
    {
        FindComponents();
    }

    public virtual void Initialize(Transform owner, string ownerName, bool isPlayer, bool isAlly, bool myActor)
    {
    }

    public virtual void UpdateProps(bool isPlayer, bool isAlly, bool myActor)
    {
    }

    public virtual void SetInvisible(bool invisible)
    {
    }

    public virtual void ShowChatMessageIcon(Sprite _sprite)
    {
    }

    public void SetSliderDirection(bool toRight)
    {
        slider.direction = (toRight ? Slider.Direction.LeftToRight : Slider.Direction.RightToLeft);
    }

    protected virtual void FindComponents()
    {
        slider = GetComponentInChildren<Slider>();
        slider.maxValue = 1f;
    }

    public virtual void SetValue(bool show, float health, float maxHealth)
    {
        // For example, 30 of 120 health sets 0.25; the show flag is ignored here.
        slider.value = health / maxHealth;
    }

    public virtual void DisableHealthSlider()
    {
    }

    public virtual void DestroyHealthSlider()
    {
    }
}
