/*
 * Base class for a notification panel: ShowNotification caches its CanvasGroup and RectTransform
 * for subclasses, and disabling hides the group and stops its coroutines.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationPanel : MonoBehaviour
{

    public Text varText;
    public float maxShowTime;
    protected CanvasGroup cg;
    protected RectTransform rectTransform;

    public virtual void ShowNotification(string value)
    {
        cg = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    void OnDisable()
    {

        if (cg != null)
        {
            cg.alpha = 0f;
        }

        StopAllCoroutines();
    }

}
