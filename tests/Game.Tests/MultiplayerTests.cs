/*
 * Exercises the multiplayer menu by stepping the Engine frame by frame, pressing buttons and
 * invoking input callbacks directly. Each test starts with OpenMultiplayer, which registers an
 * empty game_level2 scene and waits until the lobby is joined. Rooms hosted by other clients go
 * into PhotonCloud through OtherClientsRoom, and the server list is built from their lobby
 * properties. Rows and Row read that list by each row's shown name. Tests that end inside a room
 * finish with AssertMapLoads, which checks the loading screen and then waits for game_level2 to
 * become active.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Player name, create a room, room list and join, Back on the multiplayer screen.
    public class MultiplayerTests : GameTest
    {
        /// <summary>Main menu → MULTIPLAYER; waits until the launcher has joined the lobby and the list cooldown is over.</summary>
        static MultiplayerUIManager OpenMultiplayer()
        {
            BootToMenu();
            // The match on the map is tested elsewhere: here the map scene loads empty.
            Engine.RegisterScene("game_level2", () => { });
            Press("MultiplayerButton", 5);
            // This is a fixed 200 frames with no polling. If connecting, joining the lobby and the
            // list cooldown take longer, the insideLobby assert fails instead of waiting.
            Engine.Step(200);
            Assert.Equal(UIScreen.UIScreenType.MenuMultiplayerUI, ActiveScreen());
            Assert.True(PhotonNetwork.insideLobby);
            // The manager is returned so tests can check its panels directly, as the Back test
            // does.
            return Object.FindObjectOfType<MultiplayerUIManager>();
        }

        /// <summary>A room another client made and is in, as that client's NetworkLauncher publishes it.</summary>
        static void OtherClientsRoom(string roomName, string version, string serverName, string password)
        {
            Hashtable properties = new Hashtable();
            properties["version"] = version;
            properties["pass"] = password;
            properties["name"] = serverName;
            properties["map"] = "3";
            properties["mode"] = "3";
            properties["diff"] = "1";
            // Only keys named in CustomRoomPropertiesForLobby reach lobby clients, so every key
            // the list reads must be listed here. The NoDiff room in another test leaves "diff"
            // out of both.
            PhotonCloud.HostRoom(roomName, new RoomOptions
            {
                MaxPlayers = 4,
                CustomRoomProperties = properties,
                CustomRoomPropertiesForLobby = new[] { "version", "pass", "name", "map", "mode", "diff" }
            }, "Host");
        }

        static ServerListElementUI[] Rows()
        {
            // GetComponentsInChildren skips inactive objects by default, so pooled rows that are
            // switched off are not counted.
            return Find<Transform>("ServerList").GetComponentsInChildren<ServerListElementUI>();
        }

        static ServerListElementUI Row(string serverName)
        {
            // Single throws when no row or more than one row has this name, so a missing or
            // duplicated room fails here.
            return Rows().Single(r => r.customRoomNameText.text == serverName);
        }

        /// <summary>The room's map loads, with the loading screen showing that map's title and the room's mode.</summary>
        static void AssertMapLoads(string sceneName)
        {
            // This is checked before any stepping: joining is expected to pause the message queue
            // while the map loads.
            Assert.False(PhotonNetwork.isMessageQueueRunning);
            // The expected title is looked up by scene name and then translated, so it follows the
            // current localisation instead of a fixed string.
            Assert.Equal(LocalisationManager.Translate(SceneLoader.Instance.GetSceneDataByName(sceneName).sceneTitle), SceneLoader.Instance.sceneNameText.text);
            // The expected mode text comes from the room's own "mode" property, so the helper
            // works for any mode.
            Assert.Equal(SceneLoader.GetGameModeTitle(PhotonNetwork.room.CustomProperties["mode"].ToString()), SceneLoader.Instance.gameModeText.text);
            // The loop runs at most 100 frames and stops as soon as the scene is active; the
            // assert below fails if the limit ran out.
            for (int i = 0; i < 100 && SceneManager.GetActiveScene().name != sceneName; i++)
                Engine.Step();
            Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
            Engine.Step(60); // SceneLoader's static "loading" flag clears when its splash ends
        }

        [Fact]
        public void TheStoredNameIsShownAndANewNameIsStoredAndBecomesTheNickname()
        {
            // The name is stored before the screen opens, so both the field and the nickname must
            // come from PlayerPrefs.
            PlayerPrefs.SetString("PlayerName", "Ace");
            OpenMultiplayer();
            InputField nameField = Find<InputField>("PlayerNameInputField");
            Assert.Equal("Ace", nameField.text);
            Assert.Equal("Ace", PhotonNetwork.player.NickName);

            // This calls the same handler as finishing an edit, without simulating typing.
            nameField.onEndEdit.Invoke("Bolt");

            Assert.Equal("Bolt", PlayerPrefs.GetString("PlayerName"));
            Assert.Equal("Bolt", PhotonNetwork.player.NickName);
            AssertNoErrors();
        }

        [Fact]
        public void CreatingARoomPublishesItsSettingsAndLoadsItsMap()
        {
            OpenMultiplayer();
            Press("CreateServerButton", 5);
            Find<InputField>("ServerNameInputField").onEndEdit.Invoke("Night Raid");
            Find<InputField>("ServerPasswordInputField").onEndEdit.Invoke("pw");
            Find<Dropdown>("ModeDropdown").value = 4; // Defence
            Find<Dropdown>("MapDropdown").value = 2; // third map: SceneLoader index 3
            Find<Dropdown>("DifficultyDropdown").value = 2; // Hard
            // Setting the slider runs its change handler, which updates the label and later
            // becomes the room's MaxPlayers of 3.
            Find<Slider>("PlayerCountSlider").value = 3;
            Assert.Equal("3", Find<Text>("PlayerCountText").text);

            Press("CreateRoomButton", 5);
            Engine.Step(5);

            // Exactly one room may be listed: the one just created.
            RoomInfo room = Assert.Single(PhotonCloud.GetLobbyList());
            Assert.Equal(3, room.MaxPlayers);
            Hashtable p = room.CustomProperties;
            // Dropdown positions are not sent as they are: ModeDropdown 4 becomes mode "2",
            // MapDropdown 2 becomes map "3", and DifficultyDropdown 2 stays diff "2". Version is
            // "0".
            Assert.Equal(new object[] { "0", "pw", "Night Raid", "3", "2", "2" },
                new[] { p["version"], p["pass"], p["name"], p["map"], p["mode"], p["diff"] });
            Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
            // Map "3" is the scene game_level2.
            AssertMapLoads("game_level2");
            AssertNoErrors();
        }

        [Fact]
        public void AModeWithoutDifficultyCapsThePlayersAndSendsDifficultyThree()
        {
            OpenMultiplayer();
            Press("CreateServerButton", 5);
            Find<Dropdown>("ModeDropdown").value = 2; // Deathmatch

            // Choosing the mode alone raises the slider limit to 8 and disables the difficulty
            // dropdown, before any room is made.
            Assert.Equal(8, Find<Slider>("PlayerCountSlider").maxValue);
            Assert.False(Find<Dropdown>("DifficultyDropdown").interactable);
            Press("CreateRoomButton", 5);
            Engine.Step(5);
            // diff is still sent, fixed at "3". ModeDropdown position 2 becomes mode "1".
            Assert.Equal("3", PhotonNetwork.room.CustomProperties["diff"]);
            Assert.Equal("1", PhotonNetwork.room.CustomProperties["mode"]);
        }

        [Fact]
        public void TheListShowsOtherClientsRoomsAndOnlyRoomsOfThisVersionJoin()
        {
            OpenMultiplayer();
            OtherClientsRoom("r1", "0", "Alpha", "");
            OtherClientsRoom("r2", "1", "Old Beta", "");
            // "bare" has no custom properties at all, so it has no name to show.
            PhotonCloud.HostRoom("bare", new RoomOptions { MaxPlayers = 4 }, "Host");
            Press("BrowseServersButton", 5);
            Engine.Step(5);

            // The names are sorted because row order is not part of the test. "bare" gets no row.
            Assert.Equal(new[] { "Alpha", "Old Beta" }, Rows().Select(r => r.customRoomNameText.text).OrderBy(n => n));
            // "1/4" means only Host is in the room, out of MaxPlayers 4.
            Assert.Equal("1/4", Row("Alpha").playersText.text);
            Assert.Equal(Row("Alpha").baseColor, Row("Alpha").backgroundImage.color);
            Assert.Equal(Row("Old Beta").inactiveColor, Row("Old Beta").backgroundImage.color);

            // Version "1" differs from this client's "0", so clicking that row must not join even
            // after 10 frames.
            Row("Old Beta").GetComponent<Button>().onClick.Invoke();
            Engine.Step(10);
            Assert.False(PhotonNetwork.inRoom);

            Row("Alpha").GetComponent<Button>().onClick.Invoke();
            Engine.Step(5);
            Assert.Equal("r1", PhotonNetwork.room.Name);
            AssertMapLoads("game_level2");
            AssertNoErrors();
        }

        [Fact]
        public void ARoomWithoutDifficultyTakesNoRowAndTheListStillFills()
        {
            OpenMultiplayer();
            OtherClientsRoom("r1", "0", "Alpha", "");
            Hashtable properties = new Hashtable { { "version", "0" }, { "pass", "" }, { "name", "NoDiff" }, { "map", "3" }, { "mode", "3" } };
            PhotonCloud.HostRoom("r2", new RoomOptions { MaxPlayers = 4, CustomRoomProperties = properties, CustomRoomPropertiesForLobby = new[] { "version", "pass", "name", "map", "mode" } }, "Host");
            Press("BrowseServersButton", 5);
            Engine.Step(5);

            // Alpha still gets its row, so one room without "diff" does not stop the rest of the
            // list from filling.
            Assert.Equal("Alpha", Assert.Single(Rows()).customRoomNameText.text);
            AssertNoErrors();
        }

        [Fact]
        public void APasswordRoomAsksForThePasswordAndOnlyTheRightOneJoins()
        {
            OpenMultiplayer();
            OtherClientsRoom("locked", "0", "Gamma", "secret");
            Press("BrowseServersButton", 5);
            Engine.Step(5);
            // A non-empty "pass" shows the row's locakedCg at full alpha.
            Assert.Equal(1f, Row("Gamma").locakedCg.alpha);

            // A password room opens the check screen instead of joining.
            Row("Gamma").GetComponent<Button>().onClick.Invoke();
            Engine.Step(5);
            MultiplayerUIPasswordCheck passwordCheck = Object.FindObjectOfType<MultiplayerUIPasswordCheck>();
            Assert.True(passwordCheck.ScreenActivated);

            Find<InputField>("PasswordInputField").onEndEdit.Invoke("guess");
            Press("PasswordOkButton", 5);
            Engine.Step(10);
            Assert.False(PhotonNetwork.inRoom);
            // After a wrong password the client stays outside the room and the dialog stays open
            // for another try.
            Assert.True(passwordCheck.ScreenActivated);

            Find<InputField>("PasswordInputField").onEndEdit.Invoke("secret");
            Press("PasswordOkButton", 5);
            // No extra frames are stepped here; the frames inside Press are enough to close the
            // dialog and join.
            Assert.False(passwordCheck.ScreenActivated);
            Assert.Equal("locked", PhotonNetwork.room.Name);
            AssertMapLoads("game_level2");
            AssertNoErrors();
        }

        [Fact]
        public void BackOnASubScreenReturnsToTheMultiplayerMainScreenThenToTheMainMenu()
        {
            MultiplayerUIManager manager = OpenMultiplayer();
            Press("CreateServerButton", 5);
            Assert.True(manager.multiplayerUiPanelServerCreate.activeSelf);

            // The first Back only swaps panels inside the multiplayer screen; the active UIScreen
            // stays MenuMultiplayerUI.
            Press("BackButton", 5);
            Engine.Step(20);
            Assert.True(manager.multiplayerUiPanelMain.activeSelf);
            Assert.False(manager.multiplayerUiPanelServerCreate.activeSelf);
            Assert.Equal(UIScreen.UIScreenType.MenuMultiplayerUI, ActiveScreen());

            // A second Back from the main panel leaves for the main menu.
            Press("BackButton", 5);
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            AssertNoErrors();
        }
    }
}
