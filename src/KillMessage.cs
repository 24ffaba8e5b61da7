/*
 * Shows one kill-feed entry with the killer's and victim's names coloured by the killer's side,
 * then fades it out and destroys it. Initialize fills the texts and starts a lifetime coroutine
 * that waits, fades the CanvasGroup's alpha to zero and removes the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class KillMessage : MonoBehaviour
{
    public enum KillMessageType
    {
        Regular,
        MyFrag,
        MeFragged
    }
    public GameObject messageTextGo;
    
    public Text killerText;
    public Text killedText;

    public Color neutralColor;
    public Color enemyColor;
    public Color allyColor;

    public float lifeTime = 3.0f;
    float effectTime = 0.5f;
    private float showEndTime;
    private CanvasGroup canvasGroup;

    void Awake()
    {
        if (messageTextGo != null)
        {
            LocalisationManager.Initialise(messageTextGo);
        }
    }

    public void Initialize(string killerName, string killedName, NetworkMsgVisualizer.SenderType killerNameType)
    {
        if (killerText != null)
        {

            killerText.text = killerName;

            if (killerNameType == NetworkMsgVisualizer.SenderType.Enemy)
                killerText.color = enemyColor;
            else
            if (killerNameType == NetworkMsgVisualizer.SenderType.Neutral)
                killerText.color = neutralColor;
            else
            if (killerNameType == NetworkMsgVisualizer.SenderType.Ally)
                killerText.color = allyColor;

        }

        if (killedText != null)
        {
            killedText.text = killedName;
            // The victim takes the opposite colour to the killer: an enemy killer marks the victim
            // as ally, an ally killer marks it as enemy, and neutral stays neutral.
            if (killerNameType == NetworkMsgVisualizer.SenderType.Enemy)
                killedText.color = allyColor;
            else 
            if (killerNameType == NetworkMsgVisualizer.SenderType.Neutral)
                killedText.color = neutralColor;
            else
            if (killerNameType == NetworkMsgVisualizer.SenderType.Ally)
                killedText.color = enemyColor;
            
        }
        StartCoroutine(KillMessageLifeTime());
        canvasGroup = GetComponent<CanvasGroup>();
    }
    IEnumerator KillMessageLifeTime()
    {
        // Uses real time, so the timing ignores Time.timeScale; with lifeTime 3 and effectTime 0.5
        // the message stays fully visible for 2.5 seconds.
        showEndTime = Time.realtimeSinceStartup + lifeTime - effectTime;
        while (Time.realtimeSinceStartup <= showEndTime)
        {
            yield return null;
        }
        showEndTime = Time.realtimeSinceStartup + effectTime;
        while (Time.realtimeSinceStartup <= showEndTime)
        {
            // Alpha falls linearly from 1 to 0; with 0.25 seconds left of a 0.5 second fade it is
            // 0.5.
            canvasGroup.alpha = ((showEndTime - Time.realtimeSinceStartup) / effectTime);
            yield return null;
        }
        Destroy(gameObject);
    }
    void OnDisable()
    {
        // Once the coroutine is stopped, a disabled message is not destroyed by it and nothing
        // restarts it on re-enable.
        StopAllCoroutines();
    }
}
