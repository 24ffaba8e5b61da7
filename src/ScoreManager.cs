/*
 * Keeps the local score as an encoded "scr:N" string behind a lazily created singleton, with
 * static wrappers for setup, changes and reads. Initialise finds the "MainScoreText" label and
 * resets the score to zero. Every change then decodes the current string, adds the delta,
 * re-encodes it and writes the number to the label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Assets.Scripts.Common;

public class ScoreManager : MonoBehaviour
{
    private static ScoreManager _instance;
    public static ScoreManager instance
    {
        get
        {
            // Instance required for the first time, we look for it
            if (_instance == null)
            {
                // Prefers a ScoreManager already in the scene; only when none exists is the
                // "ScoreManager" prefab loaded from Resources, renamed and kept across scene
                // loads.
                _instance = (ScoreManager)FindObjectOfType(typeof(ScoreManager));

                if (_instance == null)
                {
                    GameObject singletonObject = Instantiate(Resources.Load<GameObject>("ScoreManager"));
                    _instance = singletonObject.GetComponent<ScoreManager>();
                    singletonObject.name = "(singleton) " + typeof(ScoreManager).ToString();

                    DontDestroyOnLoad(singletonObject);
                }
            }
            return _instance;
        }
    }

    private string scoreStringEncrypted;
    private string scoreStringDecrypted;
    private Text scoreText;

    private void FindElements()
    {
        // GameObject.Find returns null when no object has this name, and GetComponent would then
        // throw, so the scene must contain the label before Initialise runs.
        scoreText = GameObject.Find("MainScoreText").GetComponent<Text>();
        InstanceResetScore();
    }

    public void InstanceResetScore()
    {
        scoreStringEncrypted = B64X.Encode("scr:0");
        VisualiseScore(0);
    }

    public void InstanceChangeScore(int plusScore)
    {
        // Reads through the static wrapper, which reaches this same instance; for example, a
        // stored "scr:3" with plusScore 4 gives 7, stores the encoded "scr:7" and shows 7.
        int currentScore = GetScore();
        currentScore += plusScore;
        scoreStringDecrypted = "scr:" + currentScore;
        scoreStringEncrypted = B64X.Encode(scoreStringDecrypted);
        VisualiseScore(currentScore);
    }

    public int InstanceGetScore()
    {
        int currentScore = 0;
        scoreStringDecrypted = B64X.Decode(scoreStringEncrypted);

        // Takes the first run of digits from the decoded text, so the "scr:" prefix is skipped; no
        // match leaves the result at 0.
        Match matchCount = Regex.Match(scoreStringDecrypted, @"(\d+)");
        if (matchCount.Success)
        {
            currentScore = int.Parse(matchCount.Groups[1].Value);
        }

        return currentScore;
    }

    private void VisualiseScore(int score)
    {
        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }
    }

    private int ReadString(string stringVal)
    {
        int someValue = 0;

        // Same digit extraction as InstanceGetScore, applied to any string; returns 0 when it
        // holds no digits.
        Match matchCount = Regex.Match(stringVal, @"(\d+)");
        if (matchCount.Success)
        {
            someValue = int.Parse(matchCount.Groups[1].Value);
        }

        return someValue;
    }

    private string MakeString(int count)
    {
        return "CrystalsCount:" + count;
    }

    public static void Initialise()
    {
        instance.FindElements();
    }

    public static void ChangeScore(int count)
    {
        instance.InstanceChangeScore(count);
    }

    public static int GetScore()
    {
        return instance.InstanceGetScore();
    }
}
