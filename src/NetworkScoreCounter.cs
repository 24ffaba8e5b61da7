using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One per player, on the "ScoreCounter" prefab that PlayerSpawner instantiates over the network,
/// so every client holds a counter for every player. The owner writes its score, kills, deaths
/// and rank; the others receive them through serialization. Id, name and team go out as buffered
/// RPCs so late joiners get them with the counter.
/// </summary>
public class NetworkScoreCounter : Photon.PunBehaviour, IPunObservable
{
    private static List<NetworkScoreCounter> networkScoreCounters = new List<NetworkScoreCounter>();

    public int playerRank;
    public int playerId = -1;
    // Unset (-1) until SetScoreCounter arrives, so such a counter is on no team.
    public int teamId = -1;
    public string playerName;
    public int score;
    public int kills;
    public int deaths;

    /// <summary>
    /// Counters of all players in the room, own included. Counters destroyed without OnDestroy
    /// (scene reset) are dropped here.
    /// </summary>
    public static List<NetworkScoreCounter> NetworkScoreCounters
    {
        get
        {
            networkScoreCounters.RemoveAll(c => c == null);
            return networkScoreCounters;
        }
    }

    public static int CountScoreCounters(int teamId)
    {
        int count = 0;
        List<NetworkScoreCounter> counters = NetworkScoreCounters;
        for (int i = 0; i < counters.Count; i++)
        {
            if (counters[i].teamId == teamId)
            {
                count++;
            }
        }
        return count;
    }

    void OnEnable()
    {
        if (!networkScoreCounters.Contains(this))
        {
            networkScoreCounters.Add(this);
        }
        NetworkScoreManager.UpdateScores();
    }

    void OnDestroy()
    {
        networkScoreCounters.Remove(this);
        NetworkScoreManager.UpdateScores();
    }

    public void SetScoreCounter(int level, int playerId, int teamId, string playerName)
    {
        SetScoreCounterRPC(level, playerId, teamId, playerName);
        if (!PhotonNetwork.offlineMode && PhotonNetwork.inRoom)
        {
            photonView.RPC("SetScoreCounterRPC", PhotonTargets.OthersBuffered, level, playerId, teamId, playerName);
        }
    }

    public void SetTeam(int teamId)
    {
        SetTeamRPC(teamId);
        if (!PhotonNetwork.offlineMode && PhotonNetwork.inRoom)
        {
            photonView.RPC("SetTeamRPC", PhotonTargets.OthersBuffered, teamId);
        }
    }

    public void AddScore(int value)
    {
        score += value;
        NetworkScoreManager.UpdateScores();
    }

    public void AddKills(int value)
    {
        kills += value;
        NetworkScoreManager.UpdateScores();
    }

    public void AddKDeaths(int value)
    {
        deaths += value;
        NetworkScoreManager.UpdateScores();
    }

    [PunRPC]
    public void SetScoreCounterRPC(int newLevel, int newPlayerId, int newTeamId, string newPlayerName)
    {
        playerRank = newLevel;
        playerId = newPlayerId;
        teamId = newTeamId;
        playerName = newPlayerName;
        NetworkScoreManager.UpdateScores();
    }

    [PunRPC]
    public void SetTeamRPC(int newTeamId)
    {
        teamId = newTeamId;
        NetworkScoreManager.UpdateScores();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(playerRank);
            stream.SendNext(score);
            stream.SendNext(kills);
            stream.SendNext(deaths);
        }
        else
        {
            playerRank = (int)stream.ReceiveNext();
            score = (int)stream.ReceiveNext();
            kills = (int)stream.ReceiveNext();
            deaths = (int)stream.ReceiveNext();
            NetworkScoreManager.UpdateScores();
        }
    }
}
