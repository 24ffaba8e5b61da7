using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J22 bonuses and dispensers.
    public class BonusTests : GameTest
    {
        /// <summary>Starts the Training mission (mission 3: still targets, nothing shoots back).</summary>
        static GameObject StartTraining()
        {
            PlayerPrefs.SetInt("m0", 1);
            BootToMenu();
            Find<Button>("PlayButton").onClick.Invoke();
            Engine.Step(20);
            Find<Button>("LevelButton3").onClick.Invoke();
            Find<Button>("StartMissionButton").onClick.Invoke();
            for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "game_level3"; i++)
                Engine.Step();
            Engine.Step(12);
            return PlayerSpawner.myActivePlayer;
        }

        static WeaponSlot PrimarySlot(GameObject player)
        {
            return System.Array.Find(player.GetComponents<WeaponSlot>(), s => s.weaponType == WeaponManager.WeaponType.Primary);
        }

        [Fact]
        public void WalkingIntoABonusAppliesItOnceAndItDisappears()
        {
            // The rocket launcher (10 rockets) as primary weapon: its ammo is limited.
            PlayerPrefs.SetInt(ArmoryManager.primaryWeaponPrefsKey, 30);
            GameObject player = StartTraining();
            CharacterStats stats = player.GetComponent<CharacterStats>();
            stats.TakeDamage(Bullet.DamageType.Ballistic, 60f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            WeaponSlot primary = PrimarySlot(player);
            primary.ChangeAmmo(-6);
            float health = stats.currentHealth, ammo = primary.ammoTotal;
            int crystals = CurrencyExpManager.GetCurrencyCount();

            // Bonuses are network objects, dropped as NetworkAgent.SpawnBonus drops them.
            Vector3 start = player.transform.position;
            GameObject[] bonuses = {
                PhotonNetwork.Instantiate("BonusHealth", start + new Vector3(8f, 0f, 0f), Quaternion.identity, 0),
                PhotonNetwork.Instantiate("BonusAmmo", start + new Vector3(0f, 0f, 8f), Quaternion.identity, 0),
                PhotonNetwork.Instantiate("BonusCrystal", start + new Vector3(-8f, 0f, 0f), Quaternion.identity, 0)
            };
            Engine.Step(60);
            // Nothing is picked up from afar.
            Assert.Equal(health, stats.currentHealth);
            Assert.All(bonuses, b => Assert.True(b != null));

            foreach (GameObject bonus in bonuses)
            {
                player.transform.position = bonus.transform.position;
                Engine.Step(60);
                Assert.True(bonus == null);
            }
            Engine.Step(100);

            // Health: a fifth of max health; ammo: 600 damage worth; one crystal.
            Assert.Equal(health + stats.maxHealth / 5, stats.currentHealth);
            Assert.Equal(ammo + Mathf.Clamp((int)(600f / player.GetComponent<WeaponManager>().ActiveShooter.damage), 1, 30), primary.ammoTotal);
            Assert.Equal(crystals + 1, CurrencyExpManager.GetCurrencyCount());
            AssertNoErrors();
        }

        [Fact]
        public void ADispenserHealsTeamMatesInItsRadiusUntilItExpires()
        {
            GameObject player = StartTraining();
            NetworkAgent agent = player.GetComponent<NetworkAgent>();
            Vector3 at = player.transform.position;
            CharacterStats mate = Spawn(-555, 0, at + new Vector3(3f, 0f, 0f));
            CharacterStats farMate = Spawn(-555, 0, at + new Vector3(0f, 0f, 20f));
            CharacterStats enemy = Spawn(-777, -777, at + new Vector3(-3f, 0f, 0f));
            foreach (CharacterStats cs in new[] { mate, farMate, enemy })
                cs.TakeDamage(Bullet.DamageType.Ballistic, 50f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -1);

            // Dropped by the player as an ability drops it: it serves the player's team.
            GameObject dispencer = agent.ClientSpawn("HealthDispencer", false, at + new Vector3(1f, 0f, 0f), Quaternion.identity);
            Engine.Step(75);

            // One tick of 20 after the first second.
            Assert.Equal(mate.maxHealth - 30f, mate.currentHealth);
            Assert.Equal(farMate.maxHealth - 50f, farMate.currentHealth);
            Assert.Equal(enemy.maxHealth - 50f, enemy.currentHealth);
            Engine.Step(100);
            Assert.Equal(mate.maxHealth, mate.currentHealth);

            // After its 20 s it breaks down.
            Engine.Step(1000);
            Assert.True(dispencer == null);
            AssertNoErrors();
        }

        static CharacterStats Spawn(int playerId, int teamId, Vector3 position)
        {
            GameObject go = PhotonNetwork.InstantiateSceneObject("EnemySoldier", position, Quaternion.identity, 0, null);
            go.GetComponent<NetworkAgent>().SetCharacter(playerId, teamId, 0);
            go.GetComponent<Ai>().enabled = false;
            return go.GetComponent<CharacterStats>();
        }
    }
}
