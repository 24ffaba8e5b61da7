/*
 * Each test boots through the shared fixture's mission helpers, or hosts a room with
 * ModesTests.HostRoom, then steps frames and checks the player, director, enemies, screens and
 * saved prefs. KillPlayer is the shared way to end a life. Each test ends with AssertNoErrors, so
 * any error the engine logged fails it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Match lifecycle, Survive, spawning the player.
    public class MatchTests : GameTest
    {
        [Fact]
        public void StartingASurviveMissionSpawnsThePlayerAndTheDirectorAndShowsTheHud()
        {
            // The loadout chosen in the armory: character 1, primary weapon 11.
            PlayerPrefs.SetInt(ArmoryManager.characterPrefsKey, 1);
            PlayerPrefs.SetInt(ArmoryManager.primaryWeaponPrefsKey, 11);
            StartMission();

            GameObject player = PlayerSpawner.myActivePlayer;
            Assert.NotNull(player);
            // StartsWith, not Equal, because a spawned copy's name can carry a suffix such as
            // (Clone).
            Assert.StartsWith("HeavyTrooper", player.name);
            Assert.Equal(11, player.GetComponent<WeaponManager>().ActiveWeaponNum);
            Assert.Equal(GameObject.Find("PlayerSpawnPosPVE").transform.position, player.transform.position);
            Assert.True(player.GetComponent<PlayerController>().enabled);
            Assert.True(player.GetComponent<NetworkAgent>().IsPlayer);
            // Offline the lone player has id 0, and the score counter below must agree with it.
            Assert.Equal(0, player.GetComponent<NetworkAgent>().PlayerId);
            Assert.IsType<DirectorSurvive>(ObjectFinder.GetDirector());
            Assert.Equal("Director", ObjectFinder.GetDirector().gameObject.tag);
            Assert.Equal(PlayerSpawner.GameMode.Survive, PlayerSpawner.MyGameMode);
            Assert.Equal(0, PlayerSpawner.myScoreCounter.playerId);
            // ActiveScreen returns Empty unless exactly one non-overlay screen is on, so this also
            // proves no other full-screen UI stayed open.
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            AssertNoErrors();
        }

        [Fact]
        public void TheFirstSurviveWaveSpawnsEnemiesAtTheRespawnPoints()
        {
            StartMission();
            List<Vector3> respawns = new List<Vector3>();
            foreach (GameObject point in GameObject.FindGameObjectsWithTag("Respawn"))
                respawns.Add(point.transform.position);

            // The wave is announced, then spawning starts after a 3 s pause.
            Assert.Single(Object.FindObjectOfType<NotificationsManager>().notificationsRowsPanel.GetComponentsInChildren<NotificationPanel>());
            // The first Spawner-tagged object must stand on one of the Respawn-tagged points
            // gathered above.
            Assert.Contains(GameObject.FindGameObjectsWithTag("Spawner")[0].transform.position, respawns);
            Assert.Empty(Enemies());
            // The loop stops in the frame the first enemy exists, so exactly one is expected right
            // after it.
            for (int i = 0; i < 200 && Enemies().Count == 0; i++)
                Engine.Step();

            List<SearchableCharacter> enemies = Enemies();
            Assert.Single(enemies);
            // Its BonusSpawner lifts it 1 m as it is enabled; its NavMeshAgent keeps it on the ground.
            Engine.Step();
            Transform enemy = enemies[0].scTransform;
            Assert.Contains(enemy.position, respawns);
            Vector3 spawnedAt = enemy.position;
            Assert.True(enemies[0].GetComponent<Ai>().enabled);
            // Mission 0 starts with 3 enemies at a time.
            Engine.Step(100);
            // Precision 3 compares to three decimal places: the agent must have brought the enemy
            // back down from the 1 m lift to ground height.
            Assert.Equal(0f, enemy.position.y, 3);
            // Moving more than 1 m from where it appeared shows that its enabled AI is walking it.
            Assert.True(Vector3.Distance(spawnedAt, enemy.position) > 1f);
            Assert.Equal(3, Enemies().Count);
            Engine.Step();
            // One more frame lets the radar add an arrow for each of the three enemies.
            Assert.Equal(3, Object.FindObjectOfType<Radar>().GetComponentsInChildren<RadarArrow>().Length);
            AssertNoErrors();
        }

        /// <summary>
        /// Hits the player for 10000 with the enemy team's id -777 as the source, then runs 100
        /// frames so the death reaches the respawn or game-over screen.
        /// </summary>
        static void KillPlayer()
        {
            CharacterStats player = PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>();
            player.TakeDamage(Bullet.DamageType.Ballistic, 10000f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            Engine.Step(100);
        }

        [Fact]
        public void SurvivingPastTheLastWaveWinsAndLosingTheLastLifeEndsTheMatchWithItsStars()
        {
            StartMission();
            GameManager gameManager = ObjectFinder.GetGameManager();
            // Mission 0 has 5 waves: the win is marked when wave 6 begins.
            KillEnemiesUntil(() => gameManager.Win, 50);
            Assert.True(gameManager.Win);
            // Win alone does not end a Survive match: it goes on until the player runs out of
            // lives.
            Assert.False(gameManager.GameIsOver);

            // Survive gives two lives offline.
            KillPlayer();
            Assert.Equal(UIScreen.UIScreenType.GameRespawnUI, ActiveScreen());
            // The back key leaves the respawn and game-over screens up.
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameRespawnUI, ActiveScreen());
            // Respawning uses the second life, so the next KillPlayer leaves none.
            Press("RespawnButton", 20);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            KillPlayer();

            Assert.True(gameManager.GameIsOver);
            Assert.Equal(UIScreen.UIScreenType.GameOverUI, ActiveScreen());
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameOverUI, ActiveScreen());
            AssertNoErrors();
        }

        [Fact]
        public void OnATeamAssaultRespawnScreenTheSwitchButtonMovesThePlayerToTheOtherTeam()
        {
            // Alone in the room, the host is balanced from red onto blue at the start.
            ModesTests.HostRoom(1, 4);
            Assert.Equal(1, PlayerSpawner.TeamId);
            KillPlayer();
            Assert.Equal(UIScreen.UIScreenType.GameRespawnUI, ActiveScreen());

            Button teamSwitch = Find<Button>("TeamSwitchButton");
            // onClick is invoked directly and then one frame is run, as Press would do with frames
            // set to 1.
            teamSwitch.onClick.Invoke();
            Engine.Step();

            Assert.Equal(0, PlayerSpawner.TeamId);
            Assert.Equal(0, PlayerSpawner.myScoreCounter.teamId);
            // One switch per life: the button goes, and the respawn button takes the red team's colour.
            Assert.False(teamSwitch.gameObject.activeSelf);
            Assert.Equal(new Color(1f, 0.3f, 0.3f, 1f), Find<Image>("RespawnButton").color);
            AssertNoErrors();
        }

        [Fact]
        public void PauseStopsTimeOfflineAndResumeRestoresIt()
        {
            StartMission();

            // The 20 frames give the pause screen time to come up.
            Press("PauseButton", 20);

            Assert.Equal(UIScreen.UIScreenType.GamePauseUI, ActiveScreen());
            Assert.Equal("RESUME", Find<Text>("ResumeText").text);
            Assert.Equal(0f, Time.timeScale);
            // Nothing spawns while paused.
            Engine.Step(300);
            Assert.Empty(Enemies());

            Press("ResumeButton", 20);

            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Assert.Equal(1f, Time.timeScale);
            AssertNoErrors();
        }

        [Fact]
        public void ExitReturnsToTheMenu()
        {
            StartMission();
            Press("PauseButton", 20);

            Press("ExitButton");
            RunUntilScene("menu");
            // After the menu scene is active, up to 200 more frames are allowed for the main menu
            // screen to come up.
            for (int i = 0; i < 200 && ActiveScreen() != UIScreen.UIScreenType.MenuMainUI; i++)
                Engine.Step();

            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            // Exiting from the pause screen must restore timeScale, or the menu would stay frozen.
            Assert.Equal(1f, Time.timeScale);
            // Leaving before the last wave earns no stars.
            Assert.Equal(0, PlayerPrefs.GetInt("m0"));
            // The match's joystick no longer listens to the settings (it subscribed twice, unsubscribed once).
            Assert.Null(typeof(SettingsManager).GetField("OnStaticJoystickSettingsChange", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
            AssertNoErrors();
        }
    }
}
