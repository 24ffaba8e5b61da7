/*
 * Drives the mission map reached from Play. Mission buttons are locked or open according to the
 * stars stored under "m" plus the id, and the last open mission is selected first. Start Mission
 * stores ActiveMission and GameMode, puts Photon in offline mode with its room, and loads the
 * scene named game_level plus the id. The helpers boot to that map and tell which mission is
 * selected by comparing a button's image colour with its selectedColor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Choose and start a mission.
    public class MissionTests : GameTest
    {
        /// <summary>Boots to the menu and presses Play, which opens the mission map.</summary>
        static void OpenMissionMap()
        {
            BootToMenu();
            Press("PlayButton", 20);
            Assert.Equal(UIScreen.UIScreenType.MenuLevelSelectUI, ActiveScreen());
        }

        static bool Selected(string levelButton)
        {
            LevelButton button = Find<LevelButton>(levelButton);
            return button.GetComponent<Image>().color.Equals(button.selectedColor);
        }

        [Fact]
        public void StartingTheOpenMissionCreatesTheOfflineRoomAndLoadsItsMap()
        {
            OpenMissionMap();

            Press("StartMissionButton");

            // With no stars stored, mission 0 is the mission that gets selected and started, and
            // Survive is the mode stored for it.
            Assert.Equal(0, PlayerPrefs.GetInt("ActiveMission", -1));
            Assert.Equal((int)PlayerSpawner.GameMode.Survive, PlayerPrefs.GetInt("GameMode", -1));
            Assert.True(PhotonNetwork.offlineMode);
            Assert.Equal("oflineRoom", PhotonNetwork.room.Name);
            RunUntilScene("game_level0");
            Assert.Equal(0, MissionDataContainer.GetMissionData().id);
            AssertNoErrors();
        }

        [Fact]
        public void ALockedMissionCannotBeSelectedOrStarted()
        {
            OpenMissionMap();
            Button locked = Find<Button>("LevelButton1");
            Assert.False(locked.interactable);
            Assert.True(Find<LevelButton>("LevelButton1").lockedImage.gameObject.activeSelf);

            // Invoking onClick directly goes past the non-interactable button, yet the selection
            // is still expected to stay on mission 0.
            locked.onClick.Invoke();
            Press("StartMissionButton");

            Assert.True(Selected("LevelButton0"));
            Assert.False(Selected("LevelButton1"));
            Assert.Equal(0, PlayerPrefs.GetInt("ActiveMission", -1));
            RunUntilScene("game_level0");
        }

        [Fact]
        public void StarsComeFromTheMissionKeyAndOpenTheMissionsAfterIt()
        {
            // Director.SetLevelRating stores the stars under "m" + id.
            PlayerPrefs.SetInt("m0", 3);
            OpenMissionMap();

            LevelButton done = Find<LevelButton>("LevelButton0");
            // Three stored stars give a rating image 96 units wide.
            Assert.Equal(96f, done.ratingImageTransform.sizeDelta.x);
            Assert.False(done.available);
            // With stars on mission 0, missions 1 and 3 open while mission 2 stays locked.
            Assert.True(Find<Button>("LevelButton1").interactable);
            Assert.True(Find<Button>("LevelButton3").interactable);
            Assert.False(Find<Button>("LevelButton2").interactable);
            Assert.False(Find<LevelButton>("LevelButton1").ratingImageTransform.GetComponent<Image>().enabled);
            // The last open mission is selected first; a completed one can be chosen again.
            Assert.True(Selected("LevelButton3"));
            Press("LevelButton1");
            Assert.True(Selected("LevelButton1"));

            Press("StartMissionButton");

            Assert.Equal(1, PlayerPrefs.GetInt("ActiveMission", -1));
            RunUntilScene("game_level1");
        }

        [Fact]
        public void ANewlyOpenedMissionFlashesOnce()
        {
            PlayerPrefs.SetInt("m0", 1);
            BootToMenu();
            Press("PlayButton");
            Assert.True(Find<LevelButton>("LevelButton1").unlockedImage.isActiveAndEnabled);
            // The 100 frames cover the flash's fade in and out, after which its flag is stored so
            // it does not flash again.
            Engine.Step(100);

            // The flash (0.3 s in, 1.5 s out) is remembered under the key + "unl".
            Assert.Equal(1, PlayerPrefs.GetInt("m1unl"));
            // Mission 2 is still locked, so no flag is stored for it.
            Assert.Equal(0, PlayerPrefs.GetInt("m2unl"));
        }
    }
}
