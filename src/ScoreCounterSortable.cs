/*
 * A scoreboard row whose natural order is by score, highest first, so sorting a list of rows puts
 * the leaders on top.
 */
using System;

public class ScoreCounterSortable: IComparable<ScoreCounterSortable>
{
    public int playerRank; //top 10 selected by temporary rank
    public int playerId;
    public int teamId;
    public int score;
    public int kills;
    public int deaths;
    public string playerName;
   

    public ScoreCounterSortable(int _playerRank, int _playerId, int _teamId, string _playerName, int _score, int _kills, int _deaths)
    {
        playerRank = _playerRank;
        playerId = _playerId;
        teamId = _teamId;
        score = _score;
        kills = _kills;
        deaths = _deaths;
        playerName = _playerName;
    }

    public int CompareTo(ScoreCounterSortable other)
    {
        if(other == null)
        {
            return 1;
        }

        // Subtracting this score from the other's gives descending order: for scores 10 and 30
        // this returns 20, so 30 sorts first.
        return other.score - this.score;
    }
}
