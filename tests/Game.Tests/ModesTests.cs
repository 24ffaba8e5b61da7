using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Modes: Defence, Coop Assault, Training, Deathmatch, and the Survive rating rule (game over).
    public class ModesTests : GameTest
    {
        /// <summary>Starts the mission with missions 0 and 1 done, so the ones after them are open.</summary>
        static void StartOpenMission(int id)
        {
            PlayerPrefs.SetInt("m0", 1);
            PlayerPrefs.SetInt("m1", 1);
            StartMission(id);
        }

        /// <summary>The AI characters and bases of a team.</summary>
        static List<SearchableCharacter> Team(int teamId)
        {
            return CharacterStats.searhableCharacters.FindAll(sc => sc.scTeamId == teamId && !sc.scIsPlayer);
        }

        static SearchableCharacter Base(int teamId)
        {
            return Team(teamId).Find(sc => sc.searchableCharacterType == SearchableCharacter.SearchableCharacterType.Base);
        }

        /// <summary>Kills every enemy of the wave (not the bases) until the condition holds.</summary>
        static void KillWavesUntil(System.Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                foreach (SearchableCharacter enemy in Team(-777))
                    if (enemy.searchableCharacterType != SearchableCharacter.SearchableCharacterType.Base)
                        Kill(enemy.csCharacterStats);
                Engine.Step(50);
            }
            Assert.True(done());
        }

        [Fact]
        public void DefenceSpawnsTheAllyBaseAndSurvivingTheLastWaveWins()
        {
            StartOpenMission(1);
            Assert.IsType<DirectorDefence>(ObjectFinder.GetDirector());
            SearchableCharacter allyBase = Base(0);
            Assert.Equal(GameObject.Find("BaseSpawnPos1").transform.position, allyBase.scTransform.position);
            Assert.Equal(-555, allyBase.scPlayerId);
            Assert.Equal(GameObject.Find("PlayerSpawnPosAssault1").transform.position, PlayerSpawner.myActivePlayer.transform.position);

            GameManager gameManager = ObjectFinder.GetGameManager();
            // Mission 1 has 8 waves; the 9th is not fought: the match is won.
            KillWavesUntil(() => gameManager.GameIsOver);
            Assert.True(gameManager.Win);
            Assert.Equal(UIScreen.UIScreenType.GameOverUI, ActiveScreen());
            Assert.Equal(1, PlayerPrefs.GetInt("m1"));
            Assert.Equal(6 + ScoreManager.GetScore() / 9999, CurrencyExpManager.GetCurrencyCount());
            AssertNoErrors();
        }

        [Fact]
        public void LosingTheBaseLosesADefenceMatch()
        {
            StartOpenMission(1);
            Kill(Base(0).csCharacterStats);
            Engine.Step(10);

            GameManager gameManager = ObjectFinder.GetGameManager();
            Assert.True(gameManager.GameIsOver);
            Assert.False(gameManager.Win);
            Assert.Equal(UIScreen.UIScreenType.GameOverUI, ActiveScreen());
            // No stars and no mission reward: mission 1 stays at the stars it had.
            Assert.Equal(1, PlayerPrefs.GetInt("m1"));
            Assert.Equal(0, CurrencyExpManager.GetCurrencyCount());
            AssertNoErrors();
        }

        [Fact]
        public void CoopAssaultSpawnsBothBasesAndDestroyingTheEnemyBaseWins()
        {
            StartOpenMission(2);
            Assert.IsType<DirectorAssault>(ObjectFinder.GetDirector());
            Engine.Step(100);
            Assert.Equal(GameObject.Find("BaseSpawnPos1").transform.position, Base(0).scTransform.position);
            Assert.Equal(GameObject.Find("BaseSpawnPos2").transform.position, Base(-777).scTransform.position);
            Assert.IsType<BaseSpawnerAlly>(Base(0).GetComponent<BaseSpawner>());
            Assert.IsType<BaseSpawnerEnemy>(Base(-777).GetComponent<BaseSpawner>());
            // The bases send reinforcements after 5 s.
            Engine.Step(400);
            Assert.NotEmpty(Team(-777).FindAll(sc => sc.scPlayerId == -777 && sc.GetComponent<Ai>() != null && sc.GetComponent<BaseSpawner>() == null));
            Assert.True(Team(0).Count > 1);

            Kill(Base(-777).csCharacterStats);
            Engine.Step(100);

            GameManager gameManager = ObjectFinder.GetGameManager();
            Assert.True(gameManager.GameIsOver);
            Assert.True(gameManager.Win);
            // The losing side's troops are wiped out.
            Assert.Empty(Team(-777));
            Assert.Equal(1, PlayerPrefs.GetInt("m2"));
            AssertNoErrors();
        }

        [Fact]
        public void TrainingSpawnsTargetsAgainstTheClockAndScoresStars()
        {
            StartOpenMission(3);
            Assert.IsType<DirectorTraining>(ObjectFinder.GetDirector());
            Engine.Step(100);
            Assert.True(Find<Transform>("TimerPanel").gameObject.activeInHierarchy);
            Assert.Equal("1:58", Find<Text>("TimerText").text);
            List<Vector3> respawns = new List<Vector3>();
            foreach (GameObject point in GameObject.FindGameObjectsWithTag("Respawn"))
                respawns.Add(point.transform.position);
            List<SearchableCharacter> targets = Team(-777);
            // At most four targets at a time, on the respawn points.
            Assert.Equal(4, targets.Count);
            Assert.All(targets, t => Assert.Contains(t.scTransform.position, respawns));

            // Shoot targets for the whole 2 minutes.
            GameManager gameManager = ObjectFinder.GetGameManager();
            for (int i = 0; i < 200 && !gameManager.GameIsOver; i++)
            {
                foreach (SearchableCharacter target in Team(-777))
                    Kill(target.csCharacterStats);
                Engine.Step(50);
            }

            Assert.True(gameManager.GameIsOver);
            int score = ScoreManager.GetScore();
            Assert.True(score > 3000);
            Assert.True(gameManager.Win);
            // One star per fifth of pointsToWin above it, at most 5.
            Assert.Equal(Mathf.Clamp((score - 3000) / 600, 0, 5), PlayerPrefs.GetInt("m3"));
            AssertNoErrors();
        }

        [Fact]
        public void TrainingWithoutEnoughPointsIsLostWithoutStars()
        {
            StartOpenMission(3);
            Engine.Step(6200);

            GameManager gameManager = ObjectFinder.GetGameManager();
            Assert.True(gameManager.GameIsOver);
            Assert.False(gameManager.Win);
            Assert.Equal("0:00", Find<Text>("TimerText").text);
            Assert.Equal(0, PlayerPrefs.GetInt("m3"));
            AssertNoErrors();
        }

        [Fact]
        public void SurviveStarsAreOnePlusOnePerFiveWavesPastTheLast()
        {
            StartOpenMission(0);
            Director director = ObjectFinder.GetDirector();
            PlayerPrefs.SetInt("m0", 0);
            // Mission 0 has 5 waves: reaching the last one earns no star yet.
            KillWavesUntil(() => Wave(director) == 5);
            director.SetLevelRating(false);
            Assert.Equal(0, PlayerPrefs.GetInt("m0"));
            // Wave 11 is 6 past the last: 1 + 6 / 5 = 2 stars.
            KillWavesUntil(() => Wave(director) == 11);
            director.SetLevelRating(false);
            Assert.Equal(2, PlayerPrefs.GetInt("m0"));
            AssertNoErrors();
        }

        /// <summary>
        /// Hosts a room of the multiplayer screen's mode (0 Coop Assault, 1 Team Assault, 2 Deathmatch,
        /// 3 Team Deathmatch, 4 Defence) for the given player count, then respawns into its map.
        /// </summary>
        internal static Director HostRoom(int mode, int players)
        {
            BootToMenu();
            Press("MultiplayerButton", 200);
            Press("CreateServerButton", 5);
            Find<Dropdown>("ModeDropdown").value = mode;
            Find<Slider>("PlayerCountSlider").value = players;
            Press("CreateRoomButton");
            for (int i = 0; i < 300 && ObjectFinder.GetDirector() == null; i++)
                Engine.Step();
            Engine.Step(20);
            // Online the match opens on the respawn screen.
            Assert.Equal(UIScreen.UIScreenType.GameRespawnUI, ActiveScreen());
            Press("RespawnButton", 10);
            Assert.NotNull(PlayerSpawner.myActivePlayer);
            return ObjectFinder.GetDirector();
        }

        [Theory]
        [InlineData(0, typeof(DirectorAssault), 2)]
        [InlineData(1, typeof(DirectorAssault), 2)]
        public void EveryOnlineModeStartsItsDirectorAndRuns(int mode, System.Type director, int bases)
        {
            Assert.IsType(director, HostRoom(mode, 4));
            Engine.Step(1000);
            Assert.Equal(bases, CharacterStats.searhableCharacters.FindAll(sc => sc.searchableCharacterType == SearchableCharacter.SearchableCharacterType.Base).Count);
            Assert.False(ObjectFinder.GetGameManager().GameIsOver);
            AssertNoErrors();
        }

        [Fact]
        public void ADeathmatchRoomStartsThePvpDirectorWithItsScoreLimitAndBonusCrates()
        {
            Director director = HostRoom(2, 4); // Deathmatch
            Assert.IsType<DirectorPVP>(director);
            Assert.Equal(PlayerSpawner.GameMode.Deathmatch, PlayerSpawner.MyGameMode);
            // 4 players × 2 kills.
            Assert.Equal(8, director.GetMaxScore());

            // A bonus crate (team -999) comes every 2 s next to a respawn point, two at most.
            Engine.Step(300);
            List<SearchableCharacter> crates = Team(-999);
            Assert.Equal(2, crates.Count);
            foreach (SearchableCharacter crate in crates)
            {
                float nearest = float.MaxValue;
                foreach (GameObject point in GameObject.FindGameObjectsWithTag("Respawn"))
                    nearest = Mathf.Min(nearest, Vector3.Distance(point.transform.position, crate.scTransform.position + Vector3.down));
                // One metre off the point, raised a metre by its BonusSpawner.
                Assert.Equal(1f, nearest, 3);
            }

            // A broken crate drops two bonuses (away from the player, who would pick them up).
            Vector3 player = PlayerSpawner.myActivePlayer.transform.position;
            crates.Sort((a, b) => Vector3.Distance(b.scTransform.position, player).CompareTo(Vector3.Distance(a.scTransform.position, player)));
            Kill(crates[0].csCharacterStats);
            Engine.Step(5);
            Assert.Equal(2, Object.FindObjectsOfType<Bonus>().Length);
            AssertNoErrors();
        }

        [Fact]
        public void BesideABonusCrateThePlayerFiresOnlyOnceHisGunFacesAwayFromIt()
        {
            PlayerPrefs.SetInt("enableAutoFire", 0);
            PlayerPrefs.SetInt("enableAutoAim", 0);
            HostRoom(2, 4); // Deathmatch
            Engine.Step(300);
            Transform crate = Team(-999)[0].scTransform;
            Transform player = PlayerSpawner.myActivePlayer.transform;
            Transform gun = player.GetComponent<ComponentFinder>().WeaponPlatformVertical();
            WeaponSlot primary = System.Array.Find(player.GetComponents<WeaponSlot>(), s => s.weaponType == WeaponManager.WeaponType.Primary);
            float clip = primary.ammoInClip;

            // The gun's muzzle pushed into the crate (raised a metre by its BonusSpawner): no shot.
            player.position = crate.position + Vector3.down - gun.forward * 1.2f - gun.right * 0.3f;
            Engine.Step(2);
            HoldFire(20);
            Assert.Equal(clip, primary.ammoInClip);

            // Turned away from it, standing where he was, he fires.
            DragLookPad(new Vector2(800f, 0f));
            HoldFire(20);
            Assert.True(primary.ammoInClip < clip);
            AssertNoErrors();
        }

        [Fact]
        public void AfterPickingUpWhatABrokenCrateDropsThePlayerFiresAtTheNextCrate()
        {
            PlayerPrefs.SetInt("enableAutoFire", 0);
            PlayerPrefs.SetInt("enableAutoAim", 0);
            HostRoom(2, 4); // Deathmatch
            Engine.Step(300);
            List<SearchableCharacter> crates = Team(-999);
            Transform player = PlayerSpawner.myActivePlayer.transform;
            WeaponSlot primary = System.Array.Find(player.GetComponents<WeaponSlot>(), s => s.weaponType == WeaponManager.WeaponType.Primary);

            // He stands where the first crate was and its bonuses fly to him through his gun's muzzle.
            player.position = crates[0].scTransform.position + Vector3.down;
            Kill(crates[0].csCharacterStats, 100);
            Assert.Empty(Object.FindObjectsOfType<Bonus>());

            // Then, 8 m from the second crate and facing it, he fires.
            player.position = crates[1].scTransform.position + Vector3.down - player.GetComponent<ComponentFinder>().WeaponPlatformVertical().forward * 8f;
            float clip = primary.ammoInClip;
            HoldFire(20);
            Assert.True(primary.ammoInClip < clip);
            AssertNoErrors();
        }

        /// <summary>The director's wave number, as its inspector shows it.</summary>
        static int Wave(Director director)
        {
            return (int)typeof(Director).GetField("waveNum", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(director);
        }
    }
}
