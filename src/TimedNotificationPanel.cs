using UnityEngine;
using System.Collections;

/// <summary>
/// The notification panel the NotificationsManager prefabs carry: shows the value in varText,
/// fades in, stays for maxShowTime and fades out, then removes itself. Realtime is used, so it
/// also runs while the game is paused.
/// </summary>
public class TimedNotificationPanel : NotificationPanel
{
    private float fadeTime = 0.3f;

    public override void ShowNotification(string value)
    {
        base.ShowNotification(value);

        varText.text = value;

        StartCoroutine(ShowCor());
    }

    IEnumerator ShowCor()
    {
        yield return StartCoroutine(Fade(0f, 1f));

        float endTime = Time.realtimeSinceStartup + maxShowTime;
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
        }

        yield return StartCoroutine(Fade(1f, 0f));
        Destroy(gameObject);
    }

    IEnumerator Fade(float from, float to)
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < startTime + fadeTime)
        {
            cg.alpha = Mathf.Lerp(from, to, (Time.realtimeSinceStartup - startTime) / fadeTime);
            yield return null;
        }

        cg.alpha = to;
    }
}
