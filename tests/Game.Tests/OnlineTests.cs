/*
 * Runs online matches with remote clients standing in for other players. OnlineTest saves the name
 * "Ace" and opens the multiplayer menu. A remote "Host" creates room "r1" on game_level2 with a
 * director scene object, and the room is then joined by clicking its row in the list.
 * StartOnlineMatch also makes Host leave, so the local client becomes master, and then adds "Bot".
 * The tests act as those clients by sending RPCs and serialized state, and read what the clients
 * got through received and serialized. They cover joining a running match, ping averaging and
 * master handoff, pause and exit disconnects, and when the room is listed.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>An online match as a player reaches it, with a second client ("Bot") in the room.</summary>
    public abstract class OnlineTest : GameTest
    {
        /// <summary>Main menu (saved name "Ace") → MULTIPLAYER; "Host" runs room "r1" on game_level2 in the mode
        /// (4 Survive, 1 Deathmatch), whose director it made as master.</summary>
        protected static PhotonRemoteClient HostedMatch(string mode, string director)
        {
            // The saved name makes this client "Ace" in the scoreboard, the kill feed and the
            // counters the tests check.
            PlayerPrefs.SetString("PlayerName", "Ace");
            BootToMenu();
            // The 200 frames play the same role as the wait in the multiplayer menu tests: the
            // lobby must be joined before Host's room is looked for.
            Press("MultiplayerButton", 200);
            Hashtable properties = new Hashtable { { "version", "0" }, { "pass", "" }, { "name", "Alpha" }, { "map", "3" }, { "mode", mode }, { "diff", "1" } };
            // Map "3" is game_level2, which is what JoinFromTheList waits for.
            PhotonRemoteClient host = PhotonCloud.HostRoom("r1", new RoomOptions { MaxPlayers = 4, CustomRoomProperties = properties,
                CustomRoomPropertiesForLobby = new[] { "version", "pass", "name", "map", "mode", "diff" } }, "Host");
            // Host is master when it creates the director, so the director is a scene view that
            // this client does not own after joining.
            host.InstantiateSceneObject(director, Vector3.zero, Quaternion.identity);
            return host;
        }

        /// <summary>Server list → the room's row; returns once its map has started.</summary>
        protected static void JoinFromTheList()
        {
            Press("BrowseServersButton", 10);
            // GetComponentInChildren takes the first active row, which is only right because r1 is
            // the only listed room.
            Find<Transform>("ServerList").GetComponentInChildren<ServerListElementUI>().GetComponent<Button>().onClick.Invoke();
            RunUntilScene("game_level2");
            Engine.Step(10);
        }

        /// <summary>Joins Host's match; Host then leaves, so this client is the master, and "Bot" joins.</summary>
        protected static PhotonRemoteClient StartOnlineMatch(string mode = "4", string director = "DirectorSurvive")
        {
            PhotonRemoteClient host = HostedMatch(mode, director);
            JoinFromTheList();
            // With Host gone, this client is the only one left, so it becomes master before Bot
            // joins.
            host.Leave();
            Engine.Step(2);
            return PhotonCloud.JoinRemoteClient(PhotonNetwork.room, "Bot");
        }

        protected static void RunSeconds(float seconds)
        {
            // Frames = seconds / FrameTime, truncated, plus one. For example, with a FrameTime of
            // 0.02, 11 seconds gives 550 + 1 = 551 frames, so the whole span is always covered.
            Engine.Step((int)(seconds / Engine.FrameTime) + 1);
        }

        protected static PhotonView SpawnerView()
        {
            // This spawner's view is the one chat RPCs are addressed to.
            return Object.FindObjectOfType<PlayerSpawner>().photonView;
        }
    }

    // Online match start, ping check and master handoff, disconnects, room visibility.
    public class OnlineTests : OnlineTest
    {
        [Fact]
        public void JoiningAnotherPlayersMatchGetsItsMapAndDirectorAndThePlayerRespawnsFiresAndScores()
        {
            // Auto-fire is off so that only HoldFire makes the player shoot.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            PhotonRemoteClient host = HostedMatch("1", "DirectorPVP");
            // Host's counter and its buffered data, sent before this client joins.
            int hostCounter = host.Instantiate("ScoreCounter", Vector3.zero, Quaternion.identity);
            // OthersBuffered keeps the call on the server, so this client gets it when it joins
            // later.
            host.Rpc(hostCounter, "SetScoreCounterRPC", PhotonTargets.OthersBuffered, 3, host.player.ID, host.player.ID, "Host");
            JoinFromTheList();

            // The joiner is not master, and its message queue runs again once the map has loaded.
            Assert.True(!PhotonNetwork.isMasterClient && PhotonNetwork.isMessageQueueRunning);
            Director director = ObjectFinder.GetDirector();
            Assert.IsType<DirectorPVP>(director);
            Assert.True(director.photonView.isSceneView && !director.photonView.isMine);
            Assert.Equal(PlayerSpawner.GameMode.Deathmatch, PlayerSpawner.MyGameMode);
            ScoreRow[] rows = Object.FindObjectOfType<NetworkScoreManager>().scoreRows;
            // Take(2) reads the two filled rows; sorting ignores their order by score.
            Assert.Equal(new[] { "Ace", "Host" }, rows.Take(2).Select(r => r.nameText.text).OrderBy(n => n));
            // The own counter carries the actor number and the nickname; Host gets both, buffered.
            Assert.Contains(host.received, r => r.StartsWith("SetScoreCounterRPC(") && r.EndsWith(", 2, 2, Ace)"));
            // A joined player starts on the respawn screen, not in a character.
            Assert.Equal(UIScreen.UIScreenType.GameRespawnUI, ActiveScreen());

            Press("RespawnButton", 5);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Transform player = PlayerSpawner.myActivePlayer.transform;
            // PlayerId 2 is this client's actor number, because Host took 1 by joining first.
            Assert.Equal(2, player.GetComponent<NetworkAgent>().PlayerId);
            // Host's character comes up in front of the player; the player fires, and Host's client reports the frag.
            int hostCharacter = host.Instantiate("Trooper", player.position + player.forward * 8f, Quaternion.identity);
            // AllBuffered means this client applies the setup too, as would any client that joins
            // later.
            host.Rpc(hostCharacter, "SetCharacterRPC", PhotonTargets.AllBuffered, true, host.player.ID, host.player.ID, 0);
            Engine.Step(2);
            HoldFire(10);
            // The first field of this character's state, as Host receives it, becomes true once it
            // has fired.
            Assert.Equal(true, host.serialized[player.gameObject.GetPhotonView().viewID][0]);
            // This client's own ID is given as the killer, so the frag is credited here.
            host.Rpc(hostCharacter, "CharacterDeath", PhotonTargets.All, PhotonNetwork.player.ID);
            Engine.Step(2);
            // A frag is worth 2000 points.
            Assert.Equal(2000, PlayerSpawner.myScoreCounter.score);
            Assert.Equal("2000", Find<Text>("MainScoreText").text);
            AssertNoErrors();
        }

        [Fact]
        public void AnotherPlayersGrenadeFliesOnThisClientAsItsOwnerThrewIt()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            // Bot throws forward at 10 m/s; its launch reaches this client within the same physics step.
            int grenade = bot.Instantiate("Grenade0", new Vector3(0f, 2f, 0f), Quaternion.identity);
            // PhotonNetwork.time is passed as the throw time, so the copy here can place itself
            // along its path from that moment.
            bot.Rpc(grenade, "SetBulletRPC", PhotonTargets.Others, bot.player.ID, 0, 0f, new Vector3(0f, 0f, 10f), PhotonNetwork.time);
            Engine.Step(10);
            Transform copy = Object.FindObjectOfType<BulletSlowNetworked>().transform;
            // A z between 1.5 and 2.5 shows the copy moved forward along Bot's velocity instead of
            // staying at its spawn point at z 0.
            Assert.InRange(copy.position.z, 1.5f, 2.5f);
            AssertNoErrors();
        }

        [Fact]
        public void ANewPlayerIsNamedPlayerWithItsNumberInTheMatchAndNamesItsRoomInTheList()
        {
            // No PlayerName is stored, so both the room name and the nickname fall back to
            // defaults.
            BootToMenu();
            Press("MultiplayerButton", 200);
            Press("CreateServerButton", 5);
            Press("CreateRoomButton", 5);

            Assert.Equal("Player", Assert.Single(PhotonCloud.GetLobbyList()).CustomProperties["name"]);
            // The scene to wait for is found from the room's own map property.
            RunUntilScene(SceneLoader.GetSceneData(PhotonNetwork.room.CustomProperties["map"].ToString()).sceneName);
            Engine.Step(10);
            // "Player 1" is "Player" plus the actor number, which is 1 for the only client in the
            // room.
            Assert.Equal("Player 1", PhotonNetwork.player.NickName);
            Assert.Equal("Player 1", PlayerSpawner.myScoreCounter.playerName);
            AssertNoErrors();
        }

        [Fact]
        public void ThePlayerCanFireFromEveryRespawnPointFacingTheCentre()
        {
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartOnlineMatch("1", "DirectorPVP");
            Press("RespawnButton", 5);
            Transform player = PlayerSpawner.myActivePlayer.transform;
            WeaponSlot primary = System.Array.Find(player.GetComponents<WeaponSlot>(), s => s.weaponType == WeaponManager.WeaponType.Primary);

            // Every object tagged Respawn is tried in turn, with the player placed at its position
            // and rotation.
            foreach (GameObject point in GameObject.FindGameObjectsWithTag("Respawn"))
            {
                player.position = point.transform.position;
                player.rotation = point.transform.rotation;
                Engine.Step(2);
                float ammo = primary.ammoInClip;
                HoldFire(5);
                // The point's name is the failure message, so a point that cannot fire is named.
                Assert.True(primary.ammoInClip < ammo, point.name);
            }
            AssertNoErrors();
        }

        [Fact]
        public void AClientThatJoinsLaterGetsTheCharactersHealthWithTheNextUpdate()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            Press("RespawnButton", 10);
            int viewID = PlayerSpawner.myActivePlayer.GetPhotonView().viewID;
            // Unchanged health and weapon are left out of the updates.
            Assert.Equal(false, bot.serialized[viewID][1]);

            // "Late" joins after the character's first updates were sent.
            PhotonRemoteClient late = PhotonCloud.JoinRemoteClient(PhotonNetwork.room, "Late");
            Engine.Step(5);
            // The late client's first update carries the health fields that Bot's updates left
            // out.
            Assert.Equal(true, late.serialized[viewID][1]);
            // Field 3 of that update is the corrected max health.
            Assert.Equal(PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>().CorrectedMaxHealth, late.serialized[viewID][3]);
            AssertNoErrors();
        }

        [Fact]
        public void AnEnemySetUpAgainByTheNewMasterKeepsItsMaxHealthForThePlayerCount()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            // The loop waits up to 300 frames for the first enemy to spawn.
            for (int i = 0; i < 300 && Enemies().Count == 0; i++)
                Engine.Step();
            Engine.Step(5);
            CharacterStats enemy = Enemies()[0].csCharacterStats;
            // Two players: 1.4 times the soldier's 100.
            Assert.Equal(140f, enemy.maxHealth);

            // Bot takes over and sets the room's characters up again for the others, as a new master does.
            Object.FindObjectOfType<PlayerSpawner>().GiveAwayLC();
            Engine.Step(2);
            // Bot sends the setup RPC again to the others, as a new master would, with -777 given
            // for both IDs.
            bot.Rpc(enemy.GetComponent<PhotonView>().viewID, "SetCharacterRPC", PhotonTargets.OthersBuffered, false, -777, -777, 0);
            Engine.Step(2);
            // The max health set for two players must survive being set up again.
            Assert.Equal(140f, enemy.maxHealth);
            AssertNoErrors();
        }

        [Fact]
        public void ThePingIsAveragedIntoAPlayerPropertyAndTheMasterPassesToALowerPingAndBack()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            // The round trip is fixed at 110 ms, while Bot reports 40, which is lower.
            PhotonNetwork.networkingPeer.RoundTripTime = 110;
            bot.player.SetCustomProperties(new Hashtable { { "Ping", 40f } });

            // Ten samples of 110 make 1100, and 1100 / 11 gives 100.
            RunSeconds(11);
            // Ten samples a second apart, summed and divided by eleven.
            Assert.Equal(100f, PhotonNetwork.player.CustomProperties["Ping"]);
            // Measuring alone does not hand over mastership.
            Assert.True(PhotonNetwork.isMasterClient);

            // After 15 more seconds, mastership moves to Bot, whose ping of 40 is lower.
            RunSeconds(15);
            Assert.False(PhotonNetwork.isMasterClient);
            // The director's view follows the master, so it is no longer this client's.
            Assert.False(ObjectFinder.GetDirector().photonView.isMine);

            // The master leaves: this client takes over the director and measures its ping again.
            PhotonNetwork.networkingPeer.RoundTripTime = 55;
            bot.Leave();
            Engine.Step(2);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(ObjectFinder.GetDirector().photonView.isMine);
            // Ten samples of 55 make 550, and 550 / 11 gives 50.
            RunSeconds(11);
            Assert.Equal(50f, PhotonNetwork.player.CustomProperties["Ping"]);
            AssertNoErrors();
        }

        [Fact]
        public void ABaseTakenOverByANewMasterGoesOnFromTheMatchTimeItWasSent()
        {
            ModesTests.HostRoom(0, 4); // Coop Assault
            // Bot joins so there is a client to hand the master role to.
            PhotonRemoteClient bot = PhotonCloud.JoinRemoteClient(PhotonNetwork.room, "Bot");
            RunSeconds(10);
            // The base is the searchable character that carries a BaseSpawnerEnemy.
            int baseView = CharacterStats.searhableCharacters.Find(sc => sc.GetComponent<BaseSpawnerEnemy>() != null).GetComponent<PhotonView>().viewID;
            Object.FindObjectOfType<PlayerSpawner>().GiveAwayLC();
            Engine.Step(2);

            // Bot's base has run five minutes; the base's state ends with the match time.
            object[] state = (object[])bot.serialized[baseView].Clone();
            // Only the last field, the match time, is changed; the other fields are sent back as
            // Bot last received them.
            state[state.Length - 1] = 300;
            bot.Serialize(baseView, state);
            Engine.Step(2);
            // When Bot leaves, this client is master again and takes the base over from the state
            // Bot sent.
            bot.Leave();
            RunSeconds(2);

            PhotonRemoteClient late = PhotonCloud.JoinRemoteClient(PhotonNetwork.room, "Late");
            Engine.Step(5);
            Assert.True(PhotonNetwork.isMasterClient);
            // The expected value is 300 from Bot plus about the two seconds run since then; 301 to
            // 303 allows for frame rounding.
            Assert.InRange((int)late.serialized[baseView][state.Length - 1], 301, 303);
            AssertNoErrors();
        }

        [Theory]
        [InlineData("eu")]
        [InlineData("")]
        public void AHighPingOnAManualRegionClearsTheRegionAndReturnsToTheMenuWithItsNotice(string manualRegion)
        {
            PlayerPrefs.SetString("PUNCloudManualRegion", manualRegion);
            StartOnlineMatch();
            // The round trip is set above the limit the test checks against.
            PhotonNetwork.networkingPeer.RoundTripTime = 330;

            RunSeconds(11);
            // Ten samples of 330 make 3300, and 3300 / 11 gives 300.
            Assert.Equal(300f, PhotonNetwork.player.CustomProperties["Ping"]);
            // Without a manual region, the same ping leaves the client in the room.
            if (manualRegion == "")
            {
                Assert.True(PhotonNetwork.inRoom);
                return;
            }
            // The manual region is cleared so the next connection does not use it again.
            Assert.Equal("", PlayerPrefs.GetString("PUNCloudManualRegion"));
            RunUntilScene("menu");
            Engine.Step(50);
            Assert.True(Object.FindObjectOfType<MenuManager>().disconnectedPingNotificationScreen.ScreenActivated);
            // DisconnectedMsg stays 0, because the ping notice replaces the plain disconnect
            // notice.
            Assert.Equal(0, PlayerPrefs.GetInt("DisconnectedMsg"));
            AssertNoErrors();
        }

        [Fact]
        public void OnlyTheMasterDisconnectsWhenPausedAndTheMenuThenShowsTheDisconnectNotice()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            PlayerSpawner spawner = Object.FindObjectOfType<PlayerSpawner>();
            // Debug "give away mastership": a client that is not master keeps playing when paused.
            spawner.GiveAwayLC();
            Engine.Step(2);
            // Pausing is sent as the engine message the spawner handles.
            Engine.SendMessage(spawner.gameObject, "OnApplicationPause", true);
            Engine.Step(2);
            Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient);

            bot.Leave();
            Engine.Step(2);
            // Bot's leaving made this client master, so this pause disconnects at once, before any
            // frame is stepped.
            Engine.SendMessage(spawner.gameObject, "OnApplicationPause", true);
            Assert.False(PhotonNetwork.connected);
            Engine.Step(2);
            // The flag set here is what makes the menu show the disconnect notice.
            Assert.Equal(1, PlayerPrefs.GetInt("DisconnectedMsg"));
            RunUntilScene("menu");
            Engine.Step(50);
            Assert.True(Object.FindObjectOfType<MenuManager>().disconnectedNotificationScreen.ScreenActivated);
            AssertNoErrors();
        }

        [Fact]
        public void ExitingFromThePauseScreenLeavesTheRoomAndShowsNoDisconnectNotice()
        {
            StartOnlineMatch();
            Press("RespawnButton", 2);
            // Escape during play opens the pause screen.
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Step(2);
            Assert.Equal(UIScreen.UIScreenType.GamePauseUI, ActiveScreen());

            // Exit disconnects at once, before any frame is stepped.
            Press("ExitButton");
            Assert.False(PhotonNetwork.connected);
            RunUntilScene("menu");
            Engine.Step(50);
            // A deliberate exit leaves DisconnectedMsg at 0, so the menu shows no notice.
            Assert.Equal(0, PlayerPrefs.GetInt("DisconnectedMsg"));
            Assert.False(Object.FindObjectOfType<MenuManager>().disconnectedNotificationScreen.ScreenActivated);
            // Bot stays in the room, which stays listed.
            Assert.Equal(1, Assert.Single(PhotonCloud.GetLobbyList()).PlayerCount);
            AssertNoErrors();
        }

        [Fact]
        public void TheRoomLeavesTheServerListAfterWaveFiveAndReturnsWhenTheMatchRestarts()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            Director director = ObjectFinder.GetDirector();
            // Wave 5 still leaves the room listed.
            director.SendNewWaveRPC(5, 10, false);
            Assert.Single(PhotonCloud.GetLobbyList());
            // Wave 6 takes the room off the list.
            director.SendNewWaveRPC(6, 10, false);
            Assert.Empty(PhotonCloud.GetLobbyList());
            // The RPC's text is matched exactly, including its spelling and arguments.
            Assert.Contains("DisplayNewWaweRPC(6, 10, False)", bot.received);

            // A restart makes the room visible again and loads the map again for the others.
            Object.FindObjectOfType<GameManager>().ReloadScene();
            Engine.Step(20);
            Assert.Single(PhotonCloud.GetLobbyList());
            // Bot must get LoadMyScene exactly once.
            Assert.Single(bot.received, r => r == "LoadMyScene(game_level2)");
            Assert.NotSame(director, ObjectFinder.GetDirector());
            // The old director is gone, and only the new one remains.
            Assert.Single(Object.FindObjectsOfType<Director>());
            AssertNoErrors();
        }
    }
}
