/*
 * Fills one scoreboard row from preformatted strings, tints the background for the local player's
 * row, and shows a rank label and sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreRow : MonoBehaviour 
{
    public Image backgroundImage;
    public Color regularColor;
    public Color highlightedColor;
    public Text positionText;
    public Text nameText;
    public Text killsText;
    public Text deathsText;
    public Text scoreText;
    public Text rankText;
    public Image rankPic;
    private int myRank = -1;

    public void UpdateScoreRow(bool _myRow, string _positionText, string _nametext, string _scoreText, string _killsText, string _deathsText, int _rank)
    {
        backgroundImage.color = !_myRow ? regularColor : highlightedColor;
        positionText.text = _positionText;
        nameText.text = _nametext;
        scoreText.text = _scoreText;
        killsText.text = _killsText;
        deathsText.text = _deathsText;
        // Rank arrives zero-based, so rank 0 is shown as "1".
        rankText.text = (_rank + 1).ToString();

        // myRank starts at -1, so the first update loads the sprite; later updates reload it only
        // when the rank changes.
        if (myRank != _rank)
        {
            rankPic.sprite = ExperienceVisualizer.GetLevelSprite(_rank);
            myRank = _rank;
        }
    }
}
