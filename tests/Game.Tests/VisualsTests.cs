/*
 * Tests that drive the game through the GameTest helpers (boot, button presses, engine steps,
 * missions, kills) and then read renderer materials, scales and shadow modes of match characters
 * and their dead bodies. The armory tests buy a mod through the menu, check the unlock data, reset
 * the engine and start a mission, so the purchase has to carry over into the match. The death
 * checks find the corpse by the exact spot where the unit stood before the kill. Every test ends
 * with AssertNoErrors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The looks of the match: monster damage types (MonsterCustomizer), ammo-type mod (WeaponCustomizer,
    // ParticleSystemModifier), the Cloak (InvisibilityField, CharacterCustomizer), character and drone camo in the match.
    public class VisualsTests : GameTest
    {
        /// <summary>Opens the armory's mod shop of the category and buys the first mod to the right on the tab.</summary>
        static void BuyMod(string categoryButton, string tab)
        {
            // The currency count is changed by 1000 before the armory opens, so the later purchase
            // press has funds to spend.
            BootToMenu();
            CurrencyExpManager.ChangeCurrencyCount(1000);
            Press("ArmoryButton", 1);
            Engine.Step(20);
            Press(categoryButton, 1);
            Press("CustomizeButton", 1);
            Press(tab, 1);
            Press("SwipeRightButton", 1);
            Press("PurchaseButton", 1);
        }

        /// <summary>
        /// Reading sharedMaterial gives the asset's name without making a per-renderer copy the way
        /// Unity's material property would; a missing "Body" child makes this throw a
        /// NullReferenceException.
        /// </summary>
        static string Look(GameObject go)
        {
            return go.transform.Find("Body").GetComponent<Renderer>().sharedMaterial.name;
        }

        /// <summary>
        /// Unity's Vector3 == tolerates tiny float differences, so the body only has to lie at
        /// about the same spot; if no DeadBodyLifetime matches, Array.Find returns null and reading
        /// gameObject throws.
        /// </summary>
        static GameObject BodyAt(Vector3 position)
        {
            return System.Array.Find(Object.FindObjectsOfType<DeadBodyLifetime>(), body => body.transform.position == position).gameObject;
        }

        [Fact]
        public void AFireMonsterWearsTheFireLookAndLeavesABodyOfTheSameLookAndSize()
        {
            // Mission 4 (Survive, open after missions 0 to 2) starts at enemy tier 2: its waves come from two spawn
            // points, the first with plain monsters, the second with fire monsters.
            for (int i = 0; i < 3; i++)
                PlayerPrefs.SetInt("m" + i, 3);
            StartMission(4);
            SearchableCharacter fire = null, ballistic = null;
            // The loop stops as soon as both kinds are seen, or after 600 steps; if one never
            // spawns it stays null and the first Look call fails the test.
            for (int i = 0; i < 600 && (fire == null || ballistic == null); i++)
            {
                Engine.Step();
                fire = Enemies().Find(e => e.GetComponent<NetworkAgent>().DamageTypeId == (int)Bullet.DamageType.Fire);
                ballistic = Enemies().Find(e => e.GetComponent<NetworkAgent>().DamageTypeId == (int)Bullet.DamageType.Ballistic);
            }
            Assert.Equal("Monster_Fire", Look(fire.gameObject));
            // The fire monster is scaled up to 1.2 on every axis, unlike the plain one checked
            // below.
            Assert.Equal(Vector3.one * 1.2f, fire.transform.localScale);
            Assert.Equal("Monster_Ballistic", Look(ballistic.gameObject));

            // The position is read before the kill because BodyAt matches the corpse by where the
            // monster stood.
            Vector3 firePosition = fire.transform.position;
            Kill(fire.csCharacterStats, 5);
            GameObject fireBody = BodyAt(firePosition);
            Assert.Equal("Monster_Fire", Look(fireBody));
            Assert.Equal(Vector3.one * 1.2f, fireBody.transform.localScale);

            // A plain monster's body has the plain look, whatever body the pool gives it.
            Vector3 ballisticPosition = ballistic.transform.position;
            Kill(ballistic.csCharacterStats, 5);
            Assert.Equal("Monster_Ballistic", Look(BodyAt(ballisticPosition)));
            // The plain body must also be back at scale one, so a pooled body that last served a
            // fire monster cannot keep its 1.2 size.
            Assert.Equal(Vector3.one, BodyAt(ballisticPosition).transform.localScale);
            AssertNoErrors();
        }

        [Fact]
        public void TheIncendiaryAmmoBoughtInTheArmoryFiresFireBulletsWithAFireTintedMuzzleFlash()
        {
            BuyMod("PrimaryTypeButton", "AmmoTab");
            // The weapon 10 unlock data changing to 1 shows the purchase was recorded before the
            // match starts.
            Assert.Equal(1, ItemUnlocksData.GetWeaponData(10).aa);

            // Resetting the engine before the mission means the bought mod has to come from the
            // saved unlock data rather than from the menu's live state.
            Engine.Reset();
            StartMission();
            ShooterBullet rifle = (ShooterBullet)PlayerSpawner.myActivePlayer.GetComponent<WeaponManager>().ActiveShooter;
            Assert.Equal(10, rifle.weaponId);
            Assert.Equal("BulletFire", rifle.bulletPrefab.name);
            // The mod's +10% on the rifle's 30.
            Assert.Equal(33f, rifle.damage, 3);
            Assert.Equal(600f, rifle.fireRate);
            Assert.Equal("MuzzleFlash_Fire", rifle.ShootParticles.GetComponent<Renderer>().sharedMaterial.name);
            // Only the muzzle flash material changes; its scale stays at one.
            Assert.Equal(Vector3.one, rifle.ShootParticles.transform.localScale);
            AssertNoErrors();
        }

        [Fact]
        public void TheCloakHidesThePlayerAndHisWeaponThenShowsThemAgain()
        {
            // Special ability 1: the Cloak.
            PlayerPrefs.SetInt(ArmoryManager.specialAbilityPrefsKey, 1);
            StartMission();
            GameObject player = PlayerSpawner.myActivePlayer;
            AbilityActivator cloak = player.GetComponent<AbilitiesManager>().AbilitySpecial;
            Assert.Equal("Ability1(Clone)", cloak.name);
            // The body and weapon renderers are held before the cloak so the same objects can be
            // checked both while hidden and after.
            Renderer body = player.transform.Find("Body").GetComponent<Renderer>();
            Renderer weapon = player.GetComponent<WeaponManager>().ActiveShooter.GetComponent<Renderer>();

            // Kills by the player charge it.
            KillEnemiesUntil(() => cloak.ReadyToFire, 10);
            Press("UltimateButton", 40);
            Assert.True(player.GetComponent<SearchableCharacter>().IsInvisible);
            Assert.Equal("invisible", body.sharedMaterial.name);
            // Shadows are switched off as well, so the hidden player casts none.
            Assert.Equal(ShadowCastingMode.Off, body.shadowCastingMode);
            Assert.Equal("invisible", weapon.sharedMaterial.name);

            // It lasts 5 s from the press.
            Engine.Step(250);
            Assert.False(player.GetComponent<SearchableCharacter>().IsInvisible);
            // The original factory materials are put back on the same renderers, and shadow
            // casting is turned on again.
            Assert.Equal("CharacterMaterial_Factory", body.sharedMaterial.name);
            Assert.Equal(ShadowCastingMode.On, body.shadowCastingMode);
            Assert.Equal("WeaponMaterial_Factory", weapon.sharedMaterial.name);
            AssertNoErrors();
        }

        [Fact]
        public void TheCamoBoughtInTheArmoryShowsOnTheMatchCharacterAndOnHisBody()
        {
            BuyMod("CharacterTypeButton", "CharacterMaterialTab");
            Assert.Equal(1, ItemUnlocksData.GetCharacterData(0).mt);

            Engine.Reset();
            StartMission();
            GameObject player = PlayerSpawner.myActivePlayer;
            Assert.Equal("CharacterMaterial_Desert", Look(player));

            Vector3 deathPosition = player.transform.position;
            Kill(player.GetComponent<CharacterStats>(), 5);
            Assert.Equal("CharacterMaterial_Desert", Look(BodyAt(deathPosition)));
            AssertNoErrors();
        }

        [Fact]
        public void TheDroneCamoBoughtInTheArmoryShowsOnTheSupportDroneAndOnItsBody()
        {
            BuyMod("DroneTypeButton", "DroneMaterialTab");
            Assert.Equal(1, ItemUnlocksData.GetDroneData(0).mt);

            Engine.Reset();
            // Auto fire is off so the player kills nothing and no other body appears in the scene.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            Press("DroneButton", 1);
            Engine.Step(30);
            // Index 0 throws if the drone press did not spawn a drone within the 30 steps.
            GameObject drone = SearchableCharacter.GetSearchableCharacters(PlayerSpawner.PlayerId, false, SearchableCharacter.SearchableCharacterType.Drone)[0].gameObject;
            Assert.Equal("DroneMaterial_Desert", Look(drone));

            // The player holds fire, so the drone's is the only body.
            Kill(drone.GetComponent<CharacterStats>(), 5);
            // FindObjectOfType returns a single body, which is only the drone's because no other
            // unit has died.
            Assert.Equal("DroneMaterial_Desert", Look(Object.FindObjectOfType<DeadBodyLifetime>().gameObject));
            AssertNoErrors();
        }
    }
}
