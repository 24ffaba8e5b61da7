using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player count of the room and the match scoreboard. The scoreboard is built from the
/// NetworkScoreCounters whenever one of them changes: rows sorted by score, the local player's
/// row highlighted, and the leader reported to the director (free-for-all ends on it).
/// </summary>
public class NetworkScoreManager : MonoBehaviour
{
    private static NetworkScoreManager instance;

    public ScoreRow[] scoreRows;

    private List<ScoreCounterSortable> sortedCounters = new List<ScoreCounterSortable>();

    /// <summary>
    /// Human players in the room; 1 offline.
    /// </summary>
    public static int PlayersCount
    {
        get
        {
            if (PhotonNetwork.offlineMode || !PhotonNetwork.inRoom)
            {
                return 1;
            }
            return PhotonNetwork.playerList.Length;
        }
    }

    void OnEnable()
    {
        instance = this;
        UpdateScoresInstance();
    }

    void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void UpdateScores()
    {
        if (instance != null)
        {
            instance.UpdateScoresInstance();
        }
    }

    private void UpdateScoresInstance()
    {
        sortedCounters.Clear();
        List<NetworkScoreCounter> counters = NetworkScoreCounter.NetworkScoreCounters;
        for (int i = 0; i < counters.Count; i++)
        {
            NetworkScoreCounter c = counters[i];
            sortedCounters.Add(new ScoreCounterSortable(c.playerRank, c.playerId, c.teamId, c.playerName, c.score, c.kills, c.deaths));
        }
        sortedCounters.Sort();

        for (int i = 0; i < scoreRows.Length; i++)
        {
            ScoreRow row = scoreRows[i];
            if (i < sortedCounters.Count)
            {
                ScoreCounterSortable s = sortedCounters[i];
                row.gameObject.SetActive(true);
                row.UpdateScoreRow(s.playerId == PlayerSpawner.PlayerId, (i + 1).ToString(), s.playerName, s.score.ToString(), s.kills.ToString(), s.deaths.ToString(), s.playerRank);
            }
            else
            {
                row.gameObject.SetActive(false);
            }
        }

        // Only the master's director acts on it; in free-for-all the player id is the team id.
        if (sortedCounters.Count > 0 && PhotonNetwork.isMasterClient)
        {
            Director director = ObjectFinder.GetDirector();
            if (director != null)
            {
                director.UpdateLeaderStats(sortedCounters[0].teamId, sortedCounters[0].kills);
            }
        }
    }
}
