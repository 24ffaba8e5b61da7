using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J19 abilities (grenade, support drone, special ability) and J20 orbital support, in the offline Survive match.
    public class AbilityTests : GameTest
    {
        /// <summary>The first enemy of the wave, held still at the given place.</summary>
        static CharacterStats EnemyAt(Vector3 position)
        {
            for (int i = 0; i < 300 && Enemies().Count == 0; i++)
                Engine.Step();
            SearchableCharacter enemy = Enemies()[0];
            enemy.GetComponent<Ai>().enabled = false;
            enemy.GetComponent<NavMeshAgent>().enabled = false;
            enemy.transform.position = position;
            return enemy.csCharacterStats;
        }

        static void Press(string button)
        {
            Find<Button>(button).onClick.Invoke();
        }

        static AbilitiesManager Abilities()
        {
            return PlayerSpawner.myActivePlayer.GetComponent<AbilitiesManager>();
        }

        [Fact]
        public void TheGrenadeButtonThrowsAGrenadeThatLandsExplodesAndDamagesAnEnemy()
        {
            // The player holds fire: the hits are the grenade's.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            // The grenade flies about 6 m ahead of the player (at z = -20, facing +z) and lands.
            CharacterStats enemy = EnemyAt(new Vector3(1f, 0f, -13f));

            Press("GrenadeButton");
            Engine.Step(30);
            BulletSlowNetworked grenade = Object.FindObjectOfType<BulletSlowNetworked>();
            Assert.NotNull(grenade);
            Assert.Equal(PlayerSpawner.PlayerId, grenade.PlayerId);
            Assert.Equal(100f, enemy.currentHealth);

            Engine.Step(60);
            Assert.InRange(grenade.transform.position.y, 0f, 0.2f);
            Engine.Step(90);
            Assert.True(enemy.currentHealth < 100f);
            // Destroyed once its blast is over.
            Assert.Null(Object.FindObjectOfType<BulletSlowNetworked>());
            AssertNoErrors();
        }

        [Fact]
        public void AnAbilityCountsItsAmmoAndWaitsForItsCooldown()
        {
            StartMission();
            AbilityActivator grenade = Abilities().abilityGranade;
            WeaponSpecialButtonHelper button = Find<WeaponSpecialButtonHelper>("GrenadeButton");
            Assert.True(grenade.ReadyToFire);

            Press("GrenadeButton");
            Engine.Step(20);
            // Thrown: 3 → 2, and the 3 s cooldown shows on the button and refuses another throw.
            Assert.Single(Object.FindObjectsOfType<BulletSlowNetworked>());
            Assert.True(button.cooldownImage.enabled);
            Assert.Equal("2", button.myText.text);
            Press("GrenadeButton");
            Engine.Step(20);
            Assert.Single(Object.FindObjectsOfType<BulletSlowNetworked>());
            Assert.True(button.flashImage.gameObject.activeSelf);

            Engine.Step(150);
            Assert.False(button.cooldownImage.enabled);
            Press("GrenadeButton");
            Engine.Step(20);
            Assert.Single(Object.FindObjectsOfType<BulletSlowNetworked>());

            // Saved and loaded per action number (GrenadeThrow = 3): one grenade left, cooldown under way.
            Abilities().SaveData();
            Assert.Equal(1, PlayerPrefs.GetInt("WeapSpecAmmo3"));
            Assert.InRange(PlayerPrefs.GetFloat("WeapSpecCD3"), 0.1f, 3f);
            AssertNoErrors();
        }

        [Fact]
        public void TheDroneButtonSpawnsASupportDroneThatFollowsThePlayerAndAttacksOnCommand()
        {
            // The player holds fire: the hits are the drone's.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            GameObject player = PlayerSpawner.myActivePlayer;

            Press("DroneButton");
            Engine.Step(30);
            List<SearchableCharacter> drones = SearchableCharacter.GetSearchableCharacters(PlayerSpawner.PlayerId, false, SearchableCharacter.SearchableCharacterType.Drone);
            Assert.Single(drones);
            Ai drone = drones[0].GetComponent<Ai>();
            Assert.Equal(PlayerSpawner.TeamId, drones[0].scTeamId);
            Assert.True(drone.enabled);
            Assert.True(drone.Protector);

            // It keeps up with the player.
            player.transform.position += new Vector3(15f, 0f, 0f);
            Engine.Step(200);
            Assert.True(Vector3.Distance(drone.transform.position, player.transform.position) < 3f);

            // The drone mode button sends it after the enemies; it shoots the one it finds.
            Press("DroneModeButton");
            Assert.False(DroneModeControl.DefenceMode);
            Assert.False(drone.Protector);
            CharacterStats enemy = EnemyAt(drone.transform.position + new Vector3(0f, 0f, 12f));
            for (int i = 0; i < 300 && enemy != null && enemy.currentHealth == enemy.maxHealth; i++)
                Engine.Step();
            Assert.True(enemy == null || enemy.currentHealth < enemy.maxHealth);
            AssertNoErrors();
        }

        [Fact]
        public void NoMoreDronesThanTheLimitStayOnTheField()
        {
            StartMission();
            // Two drones at most: the third call removes the oldest. Cooldowns: 10 s, then 30 s on an empty slot.
            Press("DroneButton");
            Engine.Step(520);
            Press("DroneButton");
            Engine.Step(1520);
            Press("DroneButton");
            Engine.Step(30);

            Assert.Equal(2, SearchableCharacter.GetSearchableCharacters(PlayerSpawner.PlayerId, false, SearchableCharacter.SearchableCharacterType.Drone).Count);
            AssertNoErrors();
        }

        [Fact]
        public void TheSpecialAbilityChargesFromKillsThenRaisesItsField()
        {
            // Special ability 0: the shield.
            StartMission();
            AbilityActivator special = Abilities().AbilitySpecial;
            Assert.Equal("Ability0(Clone)", special.name);
            GameObject field = special.graphicsEffect;

            // Energy-bound: it starts on a full cooldown.
            Press("UltimateButton");
            Engine.Step(30);
            Assert.False(field.activeSelf);

            // Kills by the player charge it.
            for (int i = 0; i < 200 && !special.ReadyToFire; i++)
            {
                foreach (SearchableCharacter enemy in Enemies())
                    enemy.csCharacterStats.TakeDamage(Bullet.DamageType.Ballistic, 10000f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, PlayerSpawner.PlayerId);
                Engine.Step(10);
            }
            Assert.True(Time.time < 30f);

            Press("UltimateButton");
            Engine.Step(30);
            Assert.True(field.activeSelf);
            Assert.NotNull(field.GetComponent<ForceFieldSimple>());
            // It lasts 5 s; then the charge starts over.
            Engine.Step(260);
            Assert.False(field.activeSelf);
            Assert.False(special.ReadyToFire);
            AssertNoErrors();
        }

        [Fact]
        public void OrbitalSupportIsReadyAfterAMinuteAndItsStrikeHitsEnemiesForACrystal()
        {
            // The player holds fire: the hits are the strike's.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();

            // Not ready yet: the error flashes and the main screen stays.
            Press("OrbitalSupportButton");
            Engine.Step();
            Assert.True(GameObject.Find("OrbitalSupportButton").transform.Find("ErrorImage").gameObject.activeSelf);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());

            // A minute on; the player keeps the enemies off.
            for (int i = 0; i < 60; i++)
            {
                foreach (SearchableCharacter e in Enemies())
                    e.csCharacterStats.TakeDamage(Bullet.DamageType.Ballistic, 10000f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, PlayerSpawner.PlayerId);
                Engine.Step(50);
            }
            Press("OrbitalSupportButton");
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameOrbitalSupportUI, ActiveScreen());

            // Without a crystal no strike comes and the support stays ready.
            Assert.Equal(0, CurrencyExpManager.GetCurrencyCount());
            Press("AirStrikeButton");
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Assert.Null(Object.FindObjectOfType<BulletAirStrike>());
            Press("OrbitalSupportButton");
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameOrbitalSupportUI, ActiveScreen());

            // The air strike sweeps the ground from 10 m ahead of the player.
            CurrencyExpManager.ChangeCurrencyCount(1);
            GameObject player = PlayerSpawner.myActivePlayer;
            CharacterStats enemy = EnemyAt(player.transform.position + player.transform.forward * 14f);
            float health = enemy.currentHealth;
            Press("AirStrikeButton");
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Assert.Equal(0, CurrencyExpManager.GetCurrencyCount());
            Engine.Step(200);
            Assert.True(enemy == null || enemy.currentHealth < health);

            // The cooldown starts again.
            Press("OrbitalSupportButton");
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            AssertNoErrors();
        }
    }
}
