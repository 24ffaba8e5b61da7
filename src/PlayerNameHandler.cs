/*
 * Keeps the Photon nickname in step with a name stored in PlayerPrefs, and shows that name in an
 * InputField or a Text on the same object. SetPlayerName saves a new name and raises a static
 * event. Every enabled handler subscribes to that event in OnEnable, so each one re-reads the
 * stored name and applies it to its own UI and to PhotonNetwork.player.NickName.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameHandler : MonoBehaviour
{
    /// <summary>
    /// PlayerSpawner also reads this same "PlayerName" key directly, so the two must stay
    /// identical.
    /// </summary>
    private static string playerNamePrefKey = "PlayerName";

    public delegate void NameUpdateEvent();
    public static event NameUpdateEvent OnNameUpdateEvent;

    private void Start()
    {
        UpdateName();
    }

    private void UpdateName()
    {
        string playerName = string.Empty;

        InputField inputField = GetComponent<InputField>();
        if(inputField != null)
        {
            // With an InputField and no saved key the field is left as is, and the nickname is the
            // default "Player".
            if (PlayerPrefs.HasKey(playerNamePrefKey))
            {
                playerName = PlayerPrefs.GetString(playerNamePrefKey);
                if (string.IsNullOrEmpty(playerName))
                {
                    playerName = "Player";
                }
                inputField.text = playerName;
            }
            else
            {
                playerName = "Player";
            }
        }
        else
        {
            // Without an InputField the object must carry a Text. A missing or empty saved name is
            // shown as "Player".
            playerName = PlayerPrefs.GetString(playerNamePrefKey);
            if (string.IsNullOrEmpty(playerName))
            {
                playerName = "Player";
            }
            Text text = GetComponent<Text>();
            text.text = playerName;
        }

        PhotonNetwork.player.NickName = playerName;
    }

    public void SetPlayerName(string value)
    {
        PlayerPrefs.SetString(playerNamePrefKey, value);

        // Every enabled handler re-runs UpdateName here, this one included.
        OnNameUpdateEvent();
    }

    private void OnEnable()
    {
        OnNameUpdateEvent += UpdateName;
    }

    private void OnDisable()
    {
        OnNameUpdateEvent -= UpdateName;
    }
}
