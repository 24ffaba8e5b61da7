/*
 * Shows kill lines and team chat lines in the HUD. The static entry points reach one scene
 * instance, which is set in Awake or found by a scene search. Kill lines are instantiated fresh,
 * while chat lines are spawned from the pool Awake creates. Names come from the player's score
 * counter, then the Photon nickname, then the raw id. The killer's colour type comes from the
 * message type, the environment threshold, the killer's team, or else the side opposite the
 * victim.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HUD feed of kill lines and team chat lines. Names come from the players' score counters (or
/// their Photon nicknames); ids of -777 and below are the environment (enemies, kill zones).
/// Colours are chosen from the local player's side.
/// </summary>
public class NetworkMsgVisualizer : MonoBehaviour
{
    public enum SenderType
    {
        Ally,
        Enemy,
        Neutral
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points here, so destroying an old
    /// visualizer does not wipe a newer one.
    /// </summary>
    private static NetworkMsgVisualizer instance;

    public GameObject killMessagePrefab;
    public Transform killMessagesPanel;
    public GameObject chatMessagePrefab;
    public Transform chatMessagesPanel;
    public string environmentName = "AI";

    void Awake()
    {
        instance = this;
        chatMessagePrefab.CreatePool(2);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Searches the scene when Awake has not run yet or the stored instance was destroyed.
    /// </summary>
    private static NetworkMsgVisualizer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<NetworkMsgVisualizer>();
            }
            return instance;
        }
    }

    public static void ShowKillMessage(int killerId, int killedPlayerId, int killedTeamId, KillMessage.KillMessageType type)
    {
        Instance.ShowKillMessageInstance(killerId, killedPlayerId, killedTeamId, type);
    }

    public static void ShowChatMessage(int playerId, int teamId, int messageType)
    {
        Instance.ShowChatMessageInstance(playerId, teamId, messageType);
    }

    private void ShowKillMessageInstance(int killerId, int killedPlayerId, int killedTeamId, KillMessage.KillMessageType type)
    {
        SenderType killerType;
        // MyFrag and MeFragged fix the colour from the local player's view; other types are judged
        // from the ids, e.g. killerId -800 gives Neutral, and a killer counter on team 2 when the
        // local TeamId is 2 gives Ally.
        switch (type)
        {
            case KillMessage.KillMessageType.MyFrag:
                killerType = SenderType.Ally;
                break;
            case KillMessage.KillMessageType.MeFragged:
                killerType = SenderType.Enemy;
                break;
            default:
                if (killerId <= -777)
                {
                    killerType = SenderType.Neutral;
                }
                else
                {
                    // The killer's team is taken from its counter; without one, it is the side
                    // opposite the victim.
                    NetworkScoreCounter killer = FindScoreCounter(killerId);
                    if (killer != null)
                    {
                        killerType = GetSenderType(killer.teamId);
                    }
                    else
                    {
                        // For example, if the victim is on the local team 1 and the killer has no
                        // counter, the killer shows as Enemy.
                        killerType = killedTeamId == PlayerSpawner.TeamId ? SenderType.Enemy : SenderType.Ally;
                    }
                }
                break;
        }

        GameObject messageObj = Instantiate(killMessagePrefab, killMessagesPanel);
        KillMessage killMessage = messageObj.GetComponent<KillMessage>();
        killMessage.Initialize(GetPlayerName(killerId), GetPlayerName(killedPlayerId), killerType);
    }

    private void ShowChatMessageInstance(int playerId, int teamId, int messageType)
    {
        GameObject messageObj = chatMessagePrefab.Spawn(chatMessagesPanel);
        ChatMessage chatMessage = messageObj.GetComponent<ChatMessage>();
        chatMessage.Initialize(GetPlayerName(playerId), messageType, GetSenderType(teamId));

        // The message icon also shows over the sender's character.
        if (chatMessage.MessageSprite != null)
        {
            List<SearchableCharacter> characters = CharacterStats.searhableCharacters;
            for (int i = 0; i < characters.Count; i++)
            {
                SearchableCharacter sc = characters[i];
                // Only the first matching player character gets the icon; entries without stats or
                // a health slider are skipped.
                if (sc != null && sc.scIsPlayer && sc.scPlayerId == playerId && sc.csCharacterStats != null && sc.csCharacterStats.HealthSlider != null)
                {
                    sc.csCharacterStats.HealthSlider.ShowChatMessageIcon(chatMessage.MessageSprite);
                    break;
                }
            }
        }
    }

    private SenderType GetSenderType(int teamId)
    {
        // Any team other than the local one counts as Enemy, including the -1 of a counter that
        // has no team yet.
        return teamId == PlayerSpawner.TeamId ? SenderType.Ally : SenderType.Enemy;
    }

    private static NetworkScoreCounter FindScoreCounter(int playerId)
    {
        List<NetworkScoreCounter> counters = NetworkScoreCounter.NetworkScoreCounters;
        for (int i = 0; i < counters.Count; i++)
        {
            // Returns the first counter with this id; a counter that has not received
            // SetScoreCounter still holds -1.
            if (counters[i].playerId == playerId)
            {
                return counters[i];
            }
        }
        return null;
    }

    /// <summary>
    /// For example, -777 gives environmentName, and a counter with an empty name falls through to
    /// the Photon player list. An id found nowhere is shown as its digits, such as "12".
    /// </summary>
    private string GetPlayerName(int playerId)
    {
        if (playerId <= -777)
        {
            return environmentName;
        }

        NetworkScoreCounter counter = FindScoreCounter(playerId);
        if (counter != null && !string.IsNullOrEmpty(counter.playerName))
        {
            return counter.playerName;
        }

        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].ID == playerId)
            {
                return players[i].NickName;
            }
        }
        return playerId.ToString();
    }
}
