/*
 * Turns a NotificationType into one of the assigned prefabs, creates a copy of it under a parent
 * panel and hands it the optional text through NotificationPanel.ShowNotification. Every type goes
 * under notificationsRowsPanel except NewLevel, which goes under notificationsScreenPanel. The
 * static ShowNotification reaches the scene object through the instance property, which looks it
 * up lazily. The panel and parenPanel fields carry the chosen prefab and parent from
 * ShowNotificationInstance into SpawnNotofocationPanel within one call.
 */
using UnityEngine;

public class NotificationsManager : MonoBehaviour
{

    private static NotificationsManager _instance;
    [Header("Parent for Notifications")]
    public RectTransform notificationsRowsPanel;
    public RectTransform notificationsScreenPanel;
    [Header("Notifications Prefabs")]
    public GameObject wavePanel;
    public GameObject waveBossPanel;
    public GameObject minusCrystal;
    public GameObject plusCrystal;
    public GameObject missionComplete;
    public GameObject dataSaved;
    public GameObject GPError;
    public GameObject redPanel;
    public GameObject bluePanel;
    public GameObject newLevelPanel;
    public GameObject baseUnderAttackPanel;
    public enum NotificationType
    {
        Wave,
        WaveBoss,
        MinusCrystal,
        PlusCrystal,
        MissionComplete,
        DataSaved,
        GPError,
        Red,
        Blue,
        NewLevel,
        BaseIsUnderAttack
    }
    //private
    private GameObject panel;
    private Transform panelTransform;
    private NotificationPanel panelScript;
    private RectTransform parenPanel;
    //exist panel
    private NotificationPanel np;
    private Coroutine showNotification;

    public void ShowNotificationInstance(int type)
    {
        // The cast follows declaration order, so 0 is Wave and 10 is BaseIsUnderAttack.
        ShowNotificationInstance((NotificationType)type);
    }

    public void ShowNotificationInstance(NotificationType type, string value = null)
    {
        // Reset on each call so a previous NewLevel choice does not carry over.
        parenPanel = notificationsRowsPanel;
        switch (type)
        {
            case NotificationType.Wave:
                panel = wavePanel;
                break;
            case NotificationType.WaveBoss:
                panel = waveBossPanel;
                break;
            case NotificationType.MinusCrystal:
               panel = minusCrystal;
                break;
            case NotificationType.PlusCrystal:
               panel = plusCrystal;
                break;
            case NotificationType.MissionComplete:
                panel = missionComplete;
                break;
            case NotificationType.DataSaved:
                panel = dataSaved;
                break;
            case NotificationType.GPError:
                panel = GPError;
                break;
            case NotificationType.Red:
                panel = redPanel;
                break;
            case NotificationType.Blue:
                panel = bluePanel;
                break;
            case NotificationType.NewLevel:
                panel = newLevelPanel;
                parenPanel = notificationsScreenPanel;
                break;
            case NotificationType.BaseIsUnderAttack:
                panel=baseUnderAttackPanel;
                break;
            default: break;
        }

        SpawnNotofocationPanel(panel, value);

    }


    private void SpawnNotofocationPanel(GameObject _panelPrefab, string _value)
    {

        // From here panel holds the new copy, not the prefab.
        panel = Instantiate(_panelPrefab);
        panelTransform = panel.GetComponent<Transform>();
        panelScript = panel.GetComponent<NotificationPanel>();
       
        // Passing false keeps the prefab's local layout relative to the new parent instead of its
        // world position.
        panelTransform.SetParent(parenPanel, false);
       // The prefab needs a NotificationPanel component; since the method is virtual, a subclass
       // override runs.
       panelScript.ShowNotification(_value);

    }

    public static void ShowNotification(NotificationType type, string value = null)
    {
        instance.ShowNotificationInstance(type, value);
    }


    public static NotificationsManager instance
    {
        get
        {
            // Searches only when nothing is cached or the cached object has been destroyed, which
            // Unity's equality treats as null.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NotificationsManager)) as NotificationsManager;
                _instance.FindComponents();
            }
            return _instance;
        }
    }

    public void FindComponents()
    {
        
    }


    /// <summary>
    /// Stops coroutines started on this manager.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }

}
