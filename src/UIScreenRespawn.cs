/*
 * Fills the respawn screen each time it opens. On game over it replaces the respawn button with
 * the restarting text. Otherwise it colours the respawn button by team, shows the remaining
 * respawn count and listens for team changes until the screen closes. The switch-team button is
 * offered only while the persisted TeamChanged flag is 0, and ChangeTeam sets that flag, so the
 * offer lasts only until one change is made.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenRespawn : UIScreen {
    public Text respawnsLeftCount;
    public Image respawnButtonImage;
    public Color respawnButtonColorDefault;
    public Color respawnButtonColorRed;
    public Color respawnButtonColorBlue;
    public GameObject gameRestartingTextGo;
    public GameObject respawnButtonGo;
    public GameObject switchTeamButton;

    private bool teamChanged;
    private Director director;
    private GameManager gameManager;

    protected override void ActionsOnActivation() {
        base.ActionsOnActivation();
        director = ObjectFinder.GetDirector();
        gameManager = ObjectFinder.GetGameManager();
        teamChanged = (PlayerPrefs.GetInt("TeamChanged", 0) == 1);

        if (gameRestartingTextGo != null) {
            gameRestartingTextGo.SetActive(false);
        }
        if (respawnsLeftCount != null) {
            // The plain count is written first; outside game over it is replaced below by the
            // bracketed form, or the text is hidden.
            respawnsLeftCount.text = gameManager.SinglePlayerRespawnCount.ToString();
        }

        if (switchTeamButton != null) {
            switchTeamButton.SetActive(false);
        }

        if (director.GameOver) {
            if (respawnButtonGo != null) {
                respawnButtonGo.SetActive(false);
            }
            if (gameRestartingTextGo != null) {
                gameRestartingTextGo.SetActive(true);
            }
        } else {
            // Team colours apply only in TeamAssault and Single: TeamId 0 is red and any
            // other id is blue.
            if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.TeamAssault || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Single) {
                if (switchTeamButton != null && !teamChanged) {
                    switchTeamButton.SetActive(true);
                }

                if (respawnButtonImage != null) {
                    respawnButtonImage.color = PlayerSpawner.TeamId == 0 ? respawnButtonColorRed : respawnButtonColorBlue;
                }
            } else {
                if (respawnButtonImage != null) {
                    respawnButtonImage.color = respawnButtonColorDefault;
                }
            }

            int respawns = gameManager.SinglePlayerRespawnCount;
            // For example, 2 respawns shows "[2]", while 0 hides the text rather than showing
            // "[0]".
            if (respawns > 0) {
                if (respawnsLeftCount != null) {
                    respawnsLeftCount.enabled = true;
                    respawnsLeftCount.text = "[" + gameManager.SinglePlayerRespawnCount.ToString() + "]";
                }
            } else if (respawnsLeftCount != null) {
                respawnsLeftCount.enabled = false;
            }
            PlayerSpawner.OnPlayerTeamChange += ChangeTeam;
        }
    }

    /// <summary>
    /// newTeamId is not used; the colour comes from PlayerSpawner.TeamId, with 0 as red and any
    /// other id as blue.
    /// </summary>
    private void ChangeTeam(int newTeamId) {
        if (respawnButtonImage != null) {
            respawnButtonImage.color = PlayerSpawner.TeamId == 0 ? respawnButtonColorRed : respawnButtonColorBlue;
        }
        if (switchTeamButton != null) {
            switchTeamButton.SetActive(false);
        }
        PlayerPrefs.SetInt("TeamChanged", 1);
        PlayerPrefs.Save();
    }

    protected override void ActionsOnDeactivation() {
        base.ActionsOnDeactivation();
        // This runs even when activation took the game-over branch and never subscribed; removing
        // a handler that was not added leaves the delegate as it was.
        PlayerSpawner.OnPlayerTeamChange -= ChangeTeam;
    }

    protected override void FindComponents() {
        base.FindComponents();
    }
}
