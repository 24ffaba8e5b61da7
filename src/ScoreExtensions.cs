/*
 * Extension methods that keep a Photon player's score in the player's custom properties under the
 * PunPlayerScores.PlayerScoreProp key, so that SetCustomProperties shares it with the room rather
 * than holding it locally.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public static class ScoreExtensions
{
    public static void SetScore(this PhotonPlayer player, int newScore)
    {
        Hashtable playerScore				= new Hashtable();
		playerScore[PunPlayerScores.PlayerScoreProp]				= newScore;

		player.SetCustomProperties(playerScore);
    }

    public static void AddScore(this PhotonPlayer player, int scoreToAddToCurrent)
    {
        // Adds to the value last read from CustomProperties; for example, a stored 10 plus 5
        // writes 15.
        int current					= player.GetScore();
		current						= current + scoreToAddToCurrent;
		Hashtable playerScore		= new Hashtable();
		playerScore[PunPlayerScores.PlayerScoreProp]		= current;

		player.SetCustomProperties(playerScore);
    }

    public static int GetScore(this PhotonPlayer player)
    {
		object score;
		if (player.CustomProperties.TryGetValue(PunPlayerScores.PlayerScoreProp, out score))
		{
			return (int)score;
		}

		return 0;
    }
}
