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
        /// <summary>Main menu → MULTIPLAYER → server list → joins an open Survive room on game_level2 (the joiner of an
        /// empty room is its master); "Bot" joins while the map loads. Returns once the map has started.</summary>
        protected static PhotonRemoteClient StartOnlineMatch()
        {
            PlayerPrefs.SetString("PlayerName", "Ace");
            BootToMenu();
            Find<Button>("MultiplayerButton").onClick.Invoke();
            Engine.Step(200);
            Hashtable properties = new Hashtable { { "version", "0" }, { "pass", "" }, { "name", "Alpha" }, { "map", "3" }, { "mode", "4" }, { "diff", "1" } };
            PhotonCloud.CreateRoom("r1", new RoomOptions { MaxPlayers = 4, CustomRoomProperties = properties,
                CustomRoomPropertiesForLobby = new[] { "version", "pass", "name", "map", "mode", "diff" } });
            Find<Button>("BrowseServersButton").onClick.Invoke();
            Engine.Step(10);
            Find<Transform>("ServerList").GetComponentInChildren<ServerListElementUI>().GetComponent<Button>().onClick.Invoke();
            for (int i = 0; i < 10 && !PhotonNetwork.inRoom; i++)
                Engine.Step();
            PhotonRemoteClient bot = PhotonCloud.JoinRemoteClient(PhotonNetwork.room, "Bot");
            RunUntilScene("game_level2");
            Engine.Step(10);
            return bot;
        }

        protected static void RunSeconds(float seconds)
        {
            Engine.Step((int)(seconds / Engine.FrameTime) + 1);
        }

        protected static PhotonView SpawnerView()
        {
            return Object.FindObjectOfType<PlayerSpawner>().photonView;
        }
    }

    // J31 online match start, ping check and master handoff, disconnects, room visibility.
    public class OnlineTests : OnlineTest
    {
        [Fact]
        public void JoiningARoomStartsTheMatchOnTheMasterAndTheRespawnButtonSpawnsThePlayer()
        {
            PhotonRemoteClient bot = StartOnlineMatch();

            Assert.True(PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode);
            Assert.True(PhotonNetwork.isMessageQueueRunning);
            Assert.Contains("LoadMyScene(game_level2)", bot.received);
            Director director = ObjectFinder.GetDirector();
            Assert.IsType<DirectorSurvive>(director);
            Assert.True(director.photonView.isSceneView && director.photonView.isMine);
            Assert.Equal(PlayerSpawner.GameMode.Survive, PlayerSpawner.MyGameMode);
            // The counter carries the actor number and the nickname; the others get both, buffered.
            NetworkScoreCounter counter = PlayerSpawner.myScoreCounter;
            Assert.Equal(new object[] { 1, "Ace" }, new object[] { counter.playerId, counter.playerName });
            Assert.Contains(bot.received, r => r.StartsWith("SetScoreCounterRPC(") && r.EndsWith(", 1, 0, Ace)"));
            Assert.Equal(0, PhotonNetwork.player.GetScore());
            Assert.Equal(new object[] { 0, 0, 0, 0 }, bot.serialized[counter.photonView.viewID]);
            // A late joiner gets the buffered counter data, not the scene load.
            PhotonRemoteClient late = PhotonCloud.JoinRemoteClient(PhotonNetwork.room, "Late");
            Assert.Contains(late.received, r => r.StartsWith("SetScoreCounterRPC(") && r.EndsWith(", 1, 0, Ace)"));
            Assert.DoesNotContain("LoadMyScene(game_level2)", late.received);
            Assert.Equal(UIScreen.UIScreenType.GameRespawnUI, ActiveScreen());

            Find<Button>("RespawnButton").onClick.Invoke();
            Engine.Step(5);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Assert.Equal(1, PlayerSpawner.myActivePlayer.GetComponent<NetworkAgent>().PlayerId);
            Assert.True(PlayerSpawner.myActivePlayer.GetPhotonView().isMine);
            AssertNoErrors();
        }

        [Fact]
        public void AQuickChatButtonShowsItsLineHereAndSendsItToTheOtherPlayers()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            Find<Button>("RespawnButton").onClick.Invoke();
            Engine.Step(5);

            Find<Button>("ChatAttackButton").onClick.Invoke();
            Engine.Step();

            ChatMessage line = Find<Transform>("Chat").GetComponentInChildren<ChatMessage>();
            Assert.Equal("Ace", line.senderNameText.text);
            Assert.Equal("ATTACK!", line.messageText.text);
            Assert.Equal("msg_attack", line.messageImage.sprite.name);
            Assert.Contains("ChatRPC(1, 0, 2)", bot.received);
            AssertNoErrors();
        }

        [Fact]
        public void AClientThatJoinsLaterGetsTheCharactersHealthWithTheNextUpdate()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            Find<Button>("RespawnButton").onClick.Invoke();
            Engine.Step(10);
            int viewID = PlayerSpawner.myActivePlayer.GetPhotonView().viewID;
            // Unchanged health and weapon are left out of the updates.
            Assert.Equal(false, bot.serialized[viewID][1]);

            PhotonRemoteClient late = PhotonCloud.JoinRemoteClient(PhotonNetwork.room, "Late");
            Engine.Step(5);
            Assert.Equal(true, late.serialized[viewID][1]);
            Assert.Equal(PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>().CorrectedMaxHealth, late.serialized[viewID][3]);
            AssertNoErrors();
        }

        [Fact]
        public void ThePingIsAveragedIntoAPlayerPropertyAndTheMasterPassesToALowerPingAndBack()
        {
            PhotonRemoteClient bot = StartOnlineMatch();
            PhotonNetwork.networkingPeer.RoundTripTime = 110;
            bot.player.SetCustomProperties(new Hashtable { { "Ping", 40f } });

            RunSeconds(11);
            // Ten samples a second apart, summed and divided by eleven.
            Assert.Equal(100f, PhotonNetwork.player.CustomProperties["Ping"]);
            Assert.True(PhotonNetwork.isMasterClient);

            RunSeconds(15);
            Assert.False(PhotonNetwork.isMasterClient);
            Assert.False(ObjectFinder.GetDirector().photonView.isMine);

            // The master leaves: this client takes over the director and measures its ping again.
            PhotonNetwork.networkingPeer.RoundTripTime = 55;
            bot.Leave();
            Engine.Step(2);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(ObjectFinder.GetDirector().photonView.isMine);
            RunSeconds(11);
            Assert.Equal(50f, PhotonNetwork.player.CustomProperties["Ping"]);
            AssertNoErrors();
        }

        [Theory]
        [InlineData("eu")]
        [InlineData("")]
        public void AHighPingOnAManualRegionClearsTheRegionAndReturnsToTheMenuWithItsNotice(string manualRegion)
        {
            PlayerPrefs.SetString("PUNCloudManualRegion", manualRegion);
            StartOnlineMatch();
            PhotonNetwork.networkingPeer.RoundTripTime = 330;

            RunSeconds(11);
            Assert.Equal(300f, PhotonNetwork.player.CustomProperties["Ping"]);
            if (manualRegion == "")
            {
                Assert.True(PhotonNetwork.inRoom);
                return;
            }
            Assert.Equal("", PlayerPrefs.GetString("PUNCloudManualRegion"));
            RunUntilScene("menu");
            Engine.Step(50);
            Assert.True(Object.FindObjectOfType<MenuManager>().disconnectedPingNotificationScreen.ScreenActivated);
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
            Engine.SendMessage(spawner.gameObject, "OnApplicationPause", true);
            Engine.Step(2);
            Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient);

            bot.Leave();
            Engine.Step(2);
            Engine.SendMessage(spawner.gameObject, "OnApplicationPause", true);
            Assert.False(PhotonNetwork.connected);
            Engine.Step(2);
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
            Find<Button>("RespawnButton").onClick.Invoke();
            Engine.Step(2);
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Step(2);
            Assert.Equal(UIScreen.UIScreenType.GamePauseUI, ActiveScreen());

            Find<Button>("ExitButton").onClick.Invoke();
            Assert.False(PhotonNetwork.connected);
            RunUntilScene("menu");
            Engine.Step(50);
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
            director.SendNewWaveRPC(5, 10, false);
            Assert.Single(PhotonCloud.GetLobbyList());
            director.SendNewWaveRPC(6, 10, false);
            Assert.Empty(PhotonCloud.GetLobbyList());
            Assert.Contains("DisplayNewWaweRPC(6, 10, False)", bot.received);

            Object.FindObjectOfType<GameManager>().ReloadScene();
            Engine.Step(20);
            Assert.Single(PhotonCloud.GetLobbyList());
            Assert.Equal(2, bot.received.Count(r => r == "LoadMyScene(game_level2)"));
            Assert.NotSame(director, ObjectFinder.GetDirector());
            Assert.Single(Object.FindObjectsOfType<Director>());
            AssertNoErrors();
        }
    }
}
