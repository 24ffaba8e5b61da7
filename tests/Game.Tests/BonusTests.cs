/*
 * Puts bonuses and dispensers into real matches and measures their effects on the player, team
 * mates and enemies. The drop test maps every bonus type to a reading of what it should raise, so
 * whichever type the first kill drops is judged the same way: no change from afar, a rise once the
 * player stands on it. Spawn adds scene-owned soldiers with chosen player and team ids and their
 * AI switched off, so they stay where the dispenser test puts them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Bonuses and dispensers.
    public class BonusTests : GameTest
    {
        static WeaponSlot Slot(GameObject player, WeaponManager.WeaponType type)
        {
            // Array.Find returns null when the player has no slot of that type, and a measure
            // reading that slot would then throw.
            return Array.Find(player.GetComponents<WeaponSlot>(), s => s.weaponType == type);
        }

        [Fact]
        public void AKilledEnemyDropsABonusThatChangesWhatItNamesWhenPickedUpAndDisappears()
        {
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            GameObject player = PlayerSpawner.myActivePlayer;
            CharacterStats stats = player.GetComponent<CharacterStats>();
            Collider shield = player.transform.Find("ForceField").GetComponent<Collider>();
            // Room for every kind: hurt, a rifle burst, a rocket and a drone spent; the spawn shield is down after 10 s.
            stats.TakeDamage(Bullet.DamageType.Ballistic, 60f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            HoldFire(10);
            Press("WeaponSpecialButton");
            HoldFire(10);
            Press("DroneButton", 600);
            Assert.False(shield.enabled);
            Dictionary<Bonus.Bonus_type, Func<float>> named = new Dictionary<Bonus.Bonus_type, Func<float>> {
                { Bonus.Bonus_type.health, () => stats.currentHealth },
                { Bonus.Bonus_type.ammo_primary, () => Slot(player, WeaponManager.WeaponType.Primary).ammoTotal },
                { Bonus.Bonus_type.ammo_special, () => Slot(player, WeaponManager.WeaponType.Special).ammoTotal },
                { Bonus.Bonus_type.ammo_drone, () => float.Parse(Find<WeaponSpecialButtonHelper>("DroneButton").myText.text) },
                { Bonus.Bonus_type.force_field, () => shield.enabled ? 1f : 0f },
                { Bonus.Bonus_type.currency, () => CurrencyExpManager.GetCurrencyCount() } };

            // The player's kills until one drops a bonus where it fell.
            Bonus bonus = null;
            // The lambda assigns bonus as it searches, so the loop leaves it holding the first
            // bonus that appeared.
            KillEnemiesUntil(() => (bonus = UnityEngine.Object.FindObjectOfType<Bonus>()) != null, 10);
            Func<float> measure = named[bonus.bonus_type];
            float before = measure();
            Engine.Step(60);
            // Nothing is picked up from afar.
            Assert.Equal(before, measure());

            // y is set to 0 so the player stands on the ground beneath the bonus.
            player.transform.position = new Vector3(bonus.transform.position.x, 0f, bonus.transform.position.z);
            Engine.Step(60);
            // A destroyed Unity object compares equal to null while its C# reference is not null,
            // so Assert.Null would fail here. Assert.True(bonus == null) is used instead, and the
            // same holds for the dispenser below.
            Assert.True(bonus == null);
            Assert.True(measure() > before);
            AssertNoErrors();
        }

        [Fact]
        public void ADispenserFromTheArmoryHealsTeamMatesInItsRadiusUntilItExpires()
        {
            // The Health Dispenser bought as support item; the drone button sets it down.
            BuyInArmory("DroneTypeButton", "Drone3Button", "BuyButton");
            GameObject player = StartTraining();
            Vector3 at = player.transform.position;
            // The mate stands 3 m away and the far mate 20 m away, both on the player's team 0.
            // The enemy stands 3 m away on the other side.
            CharacterStats mate = Spawn(-555, 0, at + new Vector3(3f, 0f, 0f));
            CharacterStats farMate = Spawn(-555, 0, at + new Vector3(0f, 0f, 20f));
            CharacterStats enemy = Spawn(-777, -777, at + new Vector3(-3f, 0f, 0f));
            foreach (CharacterStats cs in new[] { mate, farMate, enemy })
                cs.TakeDamage(Bullet.DamageType.Ballistic, 50f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -1);

            Press("DroneButton", 90);
            Dispencer dispencer = UnityEngine.Object.FindObjectOfType<Dispencer>();
            Assert.Equal(PlayerSpawner.TeamId, dispencer.GetComponent<NetworkAgent>().TeamId);

            // One tick of 20 after the first second.
            Assert.Equal(mate.maxHealth - 30f, mate.currentHealth);
            // The far mate stays outside the radius and the enemy is on another team, so both keep
            // the full 50 damage.
            Assert.Equal(farMate.maxHealth - 50f, farMate.currentHealth);
            Assert.Equal(enemy.maxHealth - 50f, enemy.currentHealth);
            // The mate is 30 short, so two more ticks of 20 bring it back to maximum, with the
            // second tick stopping at the cap.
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
            // With its AI off, the soldier neither moves nor shoots, so its distance from the
            // dispenser and its health change only through what the test does.
            go.GetComponent<Ai>().enabled = false;
            return go.GetComponent<CharacterStats>();
        }
    }
}
