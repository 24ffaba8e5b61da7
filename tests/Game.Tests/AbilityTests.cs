using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Abilities (grenade, support drone, special ability) and orbital support, in the offline Survive match.
    public class AbilityTests : GameTest
    {
        static AbilitiesManager Abilities()
        {
            return PlayerSpawner.myActivePlayer.GetComponent<AbilitiesManager>();
        }

        /// <summary>Kills the wave's enemies as the player until the special ability is charged.</summary>
        static void ChargeSpecial()
        {
            KillEnemiesUntil(() => Abilities().AbilitySpecial.ReadyToFire, 10);
        }

        [Fact]
        public void TheGrenadeFliesWhereThePlayerAimsLandsExplodesAndDamagesAnEnemyThere()
        {
            // The player holds fire: the hits are the grenade's.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            // The look pad turns the aim (and the weapon platform the abilities sit on) off the body's facing.
            DragLookPad(new Vector2(160f, 0f));
            Transform aim = PlayerSpawner.myActivePlayer.GetComponent<ComponentFinder>().WeaponPlatformHorizontal();
            Assert.InRange(Vector3.Angle(Vector3.forward, aim.forward), 20f, 90f);
            CharacterStats enemy = EnemyAt(aim.position + aim.forward * 7f);

            Press("GrenadeButton");
            Engine.Step(30);
            BulletSlowNetworked grenade = Object.FindObjectOfType<BulletSlowNetworked>();
            Assert.Equal(PlayerSpawner.PlayerId, grenade.PlayerId);
            Assert.Equal(100f, enemy.currentHealth);

            // It lands about 6 m out along the aim.
            Engine.Step(60);
            Vector3 landed = grenade.transform.position - aim.position;
            Assert.InRange(landed.y, 0f, 0.2f);
            Assert.InRange(Vector3.Angle(aim.forward, new Vector3(landed.x, 0f, landed.z)), 0f, 5f);
            Engine.Step(90);
            Assert.True(enemy.currentHealth < 100f);
            // Destroyed once its blast is over.
            Assert.Null(Object.FindObjectOfType<BulletSlowNetworked>());
            AssertNoErrors();
        }

        [Fact]
        public void AFrostHitSlowsAndAFireHitBurns()
        {
            // Bought in the armory: the Freeze Grenade and incendiary ammo for the rifle.
            BuyInArmory("GrenadeTypeButton", "Grenade1Button", "BuyButton");
            BuyInArmory("PrimaryTypeButton", "CustomizeButton", "AmmoTab", "SwipeRightButton", "PurchaseButton");
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            Vector3 player = PlayerSpawner.myActivePlayer.transform.position;

            // The frost blast halves the speed of the enemy it catches.
            CharacterStats frozen = EnemyAt(player + new Vector3(1f, 0f, 7f));
            NavMeshAgent agent = frozen.GetComponent<NavMeshAgent>();
            Press("GrenadeButton");
            Engine.Step(130);
            Assert.True(frozen.currentHealth < frozen.maxHealth);
            Assert.Equal(frozen.GetComponent<Ai>().MaxSpeed / 2f, agent.speed);
            Assert.NotNull(GameObject.Find("IceCube(Clone)"));
            // After the 3 s frost, full speed again.
            Engine.Step(150);
            Assert.Equal(frozen.GetComponent<Ai>().MaxSpeed, agent.speed);

            // A fire bullet sets the next enemy alight: it keeps losing health after the shot.
            Kill(frozen);
            Engine.Step();
            CharacterStats burning = EnemyAt(player + new Vector3(0f, 0f, 8f));
            HoldFire(5);
            float shot = burning.currentHealth;
            Assert.True(shot < burning.maxHealth);
            Assert.NotNull(GameObject.Find("FireEffect(Clone)"));
            Engine.Step(100);
            Assert.True(burning == null || burning.currentHealth < shot);
            AssertNoErrors();
        }

        [Fact]
        public void AFrozenEnemyTakenOffTheFieldComesBackAtFullSpeed()
        {
            BuyInArmory("GrenadeTypeButton", "Grenade1Button", "BuyButton");
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            CharacterStats frozen = EnemyAt(PlayerSpawner.myActivePlayer.transform.position + new Vector3(1f, 0f, 7f));
            NavMeshAgent agent = frozen.GetComponent<NavMeshAgent>();
            Press("GrenadeButton");
            Engine.Step(130);
            Assert.Equal(frozen.GetComponent<Ai>().MaxSpeed / 2f, agent.speed);

            // Off and on again during the frost, as a pool does: the frost is over.
            frozen.gameObject.SetActive(false);
            frozen.gameObject.SetActive(true);
            Engine.Step(200);
            Assert.Equal(frozen.GetComponent<Ai>().MaxSpeed, agent.speed);
            AssertNoErrors();
        }

        [Fact]
        public void AnAbilityCountsItsAmmoAndWaitsForItsCooldown()
        {
            StartMission();
            AbilityActivator grenade = Abilities().abilityGranade;
            WeaponSpecialButtonHelper button = Find<WeaponSpecialButtonHelper>("GrenadeButton");
            // The buttons show the charges held from the start: 3 grenades, 2 drones, 1 vehicle.
            Assert.Equal("3", button.myText.text);
            Assert.Equal("2", Find<WeaponSpecialButtonHelper>("DroneButton").myText.text);
            Assert.Equal("1", Find<WeaponSpecialButtonHelper>("ClassAbilityButton").myText.text);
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
        public void AGuardingDroneKeepsAPlaceBesideThePlayerSoTheEnemiesStopToShootHimAndFallToHisFire()
        {
            StartMission();
            GameObject player = PlayerSpawner.myActivePlayer;
            CharacterStats stats = player.GetComponent<CharacterStats>();
            Press("DroneButton");
            Engine.Step(30);
            Transform drone = SearchableCharacter.GetSearchableCharacters(PlayerSpawner.PlayerId, false, SearchableCharacter.SearchableCharacterType.Drone)[0].scTransform;

            // It follows him to a formation place of its own, beside and behind him.
            player.transform.position += new Vector3(0f, 0f, -10f);
            Engine.Step(200);
            Assert.InRange(Vector3.Distance(drone.position, player.transform.position), 2f, 2.5f);

            // The first enemy to come near stops at its firing distance and shoots him.
            SearchableCharacter enemy = FirstEnemyNear(player);
            Assert.InRange(Vector3.Distance(enemy.scTransform.position, player.transform.position), 5f, 10f);
            Assert.True(stats.currentHealth < stats.maxHealth);

            // Turned to it, he brings it down.
            TurnToward(player.GetComponent<ComponentFinder>().WeaponPlatformHorizontal(), enemy.scTransform.position);
            CharacterStats enemyStats = enemy.csCharacterStats;
            HoldFire(150);
            Assert.True(enemyStats.currentHealth <= 0f);
            Assert.True(stats.currentHealth > 0f);
            AssertNoErrors();
        }

        [Fact]
        public void NoMoreDronesThanTheLimitStayOnTheField()
        {
            // Nothing shoots back in Training while the cooldowns run.
            StartTraining();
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
            ChargeSpecial();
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
        public void AHackedEnemyWhoseAiIsSwitchedOffAndOnFightsForItsOwnTeamAgain()
        {
            // Special ability 2: the hack field turns the enemy bots near the player to his team.
            BuyInArmory("AbilityTypeButton", "Ability2Button", "BuyButton");
            StartMission();
            ChargeSpecial();
            for (int i = 0; i < 300 && Enemies().Count == 0; i++)
                Engine.Step();
            Engine.Step(5);
            SearchableCharacter enemy = Enemies()[0];
            NetworkAgent agent = enemy.GetComponent<NetworkAgent>();
            enemy.transform.position = PlayerSpawner.myActivePlayer.transform.position + new Vector3(0f, 0f, 5f);
            Press("UltimateButton");
            Engine.Step(30);
            Assert.Equal(PlayerSpawner.TeamId, agent.TeamIdAi);

            // Its AI off and on again (as a control handover does): the hack is over, past its 10 s as well.
            Ai ai = enemy.GetComponent<Ai>();
            ai.enabled = false;
            ai.enabled = true;
            Engine.Step(550);
            Assert.Equal(-777, agent.TeamIdAi);
            AssertNoErrors();
        }

        [Fact]
        public void OnlineTheHealingFieldHealsTheTeamOfItsOwnerWhoseIdIsNotHisTeam()
        {
            // Special ability 3 in a Defence room: the host is player 1 of team 0.
            BuyInArmory("AbilityTypeButton", "Ability3Button", "BuyButton");
            ModesTests.HostRoom(4, 4);
            CharacterStats player = PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>();
            Assert.NotEqual(PlayerSpawner.PlayerId, PlayerSpawner.TeamId);
            ChargeSpecial();
            player.TakeDamage(Bullet.DamageType.Ballistic, 50f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            float hurt = player.getHealth();

            Press("UltimateButton");
            Engine.Step(100);
            Assert.True(player.getHealth() > hurt);
            AssertNoErrors();
        }

        [Fact]
        public void OrbitalSupportIsReadyAfterAMinuteAndItsStrikeHitsEnemiesWhereThePlayerAimsForACrystal()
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
            float minuteOn = Time.time + 60f;
            KillEnemiesUntil(() => Time.time >= minuteOn, 50);
            // The player aims off to the left.
            DragLookPad(new Vector2(-320f, 0f));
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

            // The artillery shells fall from 10 m out where the player aims.
            CurrencyExpManager.ChangeCurrencyCount(1);
            Transform aim = PlayerSpawner.myActivePlayer.GetComponent<ComponentFinder>().WeaponPlatformHorizontal();
            CharacterStats enemy = EnemyAt(aim.position + aim.forward * 12f);
            float health = enemy.currentHealth;
            Press("ArtStrikeButton");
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
