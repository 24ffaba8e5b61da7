/*
 * Checks the menu's background battle and how the armory reaches it. Loading the start scene runs
 * the Demo game mode offline. The spawned player is the chosen character, driven by Ai with
 * PlayerController off. The first test runs frames while it fights: every new enemy must appear at
 * a Respawn point, and the test waits until the character is destroyed and spawns again. The
 * second test buys and equips primaries in the armory and reads the demo character's active weapon
 * number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The menu's background demo battle.
    public class DemoTests : GameTest
    {
        [Fact]
        public void TheMenuRunsAnAiCopyOfThePlayersCharacterThatFightsUpToThreeEnemiesFallsAndComesBack()
        {
            // Character 1 is the one whose name must start with HeavyTrooper below.
            PlayerPrefs.SetInt(ArmoryManager.characterPrefsKey, 1);
            Scenes.RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.StartScene);
            // This waits up to 500 frames for the demo character to spawn and stops early once it
            // has.
            for (int i = 0; i < 500 && PlayerSpawner.myActivePlayer == null; i++)
                Engine.Step();

            GameObject demo = PlayerSpawner.myActivePlayer;
            Vector3 spawnPos = GameObject.Find("PlayerSpawnPosPVE").transform.position;
            Assert.StartsWith("HeavyTrooper", demo.name);
            Assert.Equal(spawnPos, demo.transform.position);
            Assert.True(demo.GetComponent<Ai>().enabled);
            Assert.False(demo.GetComponent<PlayerController>().enabled);
            Assert.Equal(PlayerSpawner.GameMode.Demo, PlayerSpawner.MyGameMode);
            Assert.IsType<DirectorDemo>(ObjectFinder.GetDirector());
            Assert.True(PhotonNetwork.offlineMode);
            Assert.Equal("oflineRoom", PhotonNetwork.room.Name);

            List<Vector3> respawns = new List<Vector3>();
            foreach (GameObject point in GameObject.FindGameObjectsWithTag("Respawn"))
                respawns.Add(point.transform.position);
            // The set makes each enemy's position get checked only on the frame it is first seen,
            // while it still stands at its spawn point.
            HashSet<SearchableCharacter> seen = new HashSet<SearchableCharacter>();
            // The loop ends when the demo character is destroyed, which Unity's == null reports,
            // or after 3000 frames.
            for (int i = 0; i < 3000 && demo != null; i++)
            {
                Engine.Step();
                Assert.True(Enemies().Count <= 3);
                foreach (SearchableCharacter enemy in Enemies())
                    if (seen.Add(enemy))
                        Assert.Contains(enemy.scTransform.position, respawns);
            }
            // It fought (enemies fell and new ones came) and fell; it comes back at its spawn point.
            Assert.True(demo == null);
            // More than three distinct enemies, with never more than three alive at once, means
            // fallen enemies were replaced.
            Assert.True(seen.Count > 3);
            for (int i = 0; i < 100 && PlayerSpawner.myActivePlayer == null; i++)
                Engine.Step();
            Assert.Equal(spawnPos, PlayerSpawner.myActivePlayer.transform.position);
            Assert.True(PlayerSpawner.myActivePlayer.GetComponent<Ai>().enabled);
            // The demo stays in the background: the camera keeps the menu's view, and its kills earn nothing.
            Vector3 center = GameObject.Find("CameraPositions/DefaultCenter").transform.position;
            Assert.True(Vector3.Distance(center, Find<Camera>("GameCamera").transform.position) < 0.05f);
            Assert.Equal(0, CurrencyExpManager.GetExperienceCount());
            AssertNoErrors();
        }

        [Fact]
        public void APrimaryWeaponChosenInTheArmoryArmsTheDemoCharacter()
        {
            BootToMenu();
            // The 1000 crystals cover the Carbine's price.
            CurrencyExpManager.ChangeCurrencyCount(1000);
            Press("ArmoryButton", 20);
            Press("PrimaryTypeButton", 1);
            WeaponManager weapons = PlayerSpawner.myActivePlayer.GetComponent<WeaponManager>();
            // Weapon 10 is the Assault Rifle, which is equipped at the start.
            Assert.Equal(10, weapons.ActiveWeaponNum);

            // The Carbine is bought, then equipped; the Assault Rifle is selected back.
            Press("Primary11Button", 1);
            // Selecting an item that has not been bought leaves the demo's weapon as it was; only
            // Buy equips the new one.
            Assert.Equal(10, weapons.ActiveWeaponNum);
            Press("BuyButton");
            Assert.Equal(11, weapons.ActiveWeaponNum);
            Press("Primary10Button");
            Assert.Equal(10, weapons.ActiveWeaponNum);
            AssertNoErrors();
        }
    }
}
