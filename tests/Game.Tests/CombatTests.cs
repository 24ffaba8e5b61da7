using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Move, aim, shoot, reload, switch weapons; damage, death, respawn; AI enemies.
    public class CombatTests : GameTest
    {
        static CharacterStats FirstEnemy()
        {
            for (int i = 0; i < 300 && Enemies().Count == 0; i++)
                Engine.Step();
            // Its parts start the frame after it is spawned.
            Engine.Step();
            return Enemies()[0].csCharacterStats;
        }

        static PointerEventData Pointer(Vector2 position)
        {
            return new PointerEventData(null) { position = position };
        }

        static WeaponSlot Slot(WeaponManager.WeaponType type)
        {
            return System.Array.Find(PlayerSpawner.myActivePlayer.GetComponents<WeaponSlot>(), s => s.weaponType == type);
        }

        [Fact]
        public void TheJoystickMovesThePlayerTheFireAreaShootsTheEnemyInFrontAndTheLookPadAims()
        {
            // Auto fire off (a setting), so only the fire area shoots.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            Transform player = PlayerSpawner.myActivePlayer.transform;
            Vector3 start = player.position;

            // Without a touch screen the joystick centres on the mouse; the finger drags one radius up.
            JoystickAdvanced joystick = Find<JoystickAdvanced>("Joystick");
            Vector2 press = Input.mousePosition;
            joystick.OnPointerDown(Pointer(press));
            joystick.OnDrag(Pointer(press + new Vector2(0f, 100f)));
            Engine.Step(50);
            joystick.OnPointerUp(Pointer(press + new Vector2(0f, 100f)));

            Assert.True(player.position.z - start.z > 1f);
            Assert.True(Mathf.Abs(player.position.x - start.x) < 0.1f);

            CharacterStats enemy = FirstEnemy();
            Assert.Equal(enemy.maxHealth, enemy.currentHealth);
            enemy.transform.position = player.position + new Vector3(0f, 0f, 8f);

            HoldFire(10);

            Assert.True(enemy.currentHealth < enemy.maxHealth);
            Assert.True(Slot(WeaponManager.WeaponType.Primary).ammoInClip < 30);

            // A drag to the right on the look pad turns the aim (and the gun) to the right.
            MyTouchPad lookPad = Find<MyTouchPad>("TouchPadLook");
            lookPad.OnPointerDown(Pointer(press));
            lookPad.OnDrag(Pointer(press + new Vector2(160f, 0f)));
            Engine.Step(50);
            lookPad.OnPointerUp(Pointer(press + new Vector2(160f, 0f)));
            float gunYaw = PlayerSpawner.myActivePlayer.GetComponent<ComponentFinder>().WeaponPlatformHorizontal().eulerAngles.y;
            Assert.InRange(gunYaw, 20f, 90f);
            AssertNoErrors();
        }

        [Fact]
        public void TheReloadButtonRefillsTheClipAfterTheReloadTimeAndTheWeaponAndZoomButtonsWork()
        {
            StartMission();
            WeaponManager weaponManager = PlayerSpawner.myActivePlayer.GetComponent<WeaponManager>();
            WeaponSlot primary = Slot(WeaponManager.WeaponType.Primary);
            HoldFire(20);
            float leftInClip = primary.ammoInClip;
            Assert.True(leftInClip < 30);

            Press("ReloadButton", 50);
            Assert.Equal(leftInClip, primary.ammoInClip);
            Engine.Step(30);
            Assert.Equal(30, primary.ammoInClip);
            Assert.Equal("30/" + (primary.ammoTotal - 30), Find<Text>("AmmoText").text);

            Press("WeaponSecondaryButton", 1);
            Assert.Equal(0, weaponManager.ActiveWeaponNum);
            Assert.Equal("Pistol", weaponManager.ActiveShooter.name);
            Assert.False(primary.shooters[0].gameObject.activeSelf);

            Press("ZoomButton");
            Assert.True(PlayerSpawner.myActivePlayer.GetComponent<ComponentFinder>().CameraPositionController().ConrolZoomed);
            AssertNoErrors();
        }

        [Fact]
        public void UnderAHeldTriggerTheSpreadStopsGrowingAndAReloadHoldsTheFireToItsEnd()
        {
            // Auto fire and aim assist off (settings): only the held finger fires and nothing turns the gun.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            PlayerPrefs.SetInt("enableAutoAim", 0);
            StartMission();
            WeaponSlot primary = Slot(WeaponManager.WeaponType.Primary);
            Transform barrel = primary.shooters[0].transform.Find("BarrelEnd");
            MyTouchPad touchPad = Find<MyTouchPad>("TouchPadLook");
            Vector2 fireArea = Find<RectTransform>("FireButton").position;
            touchPad.OnPointerDown(Pointer(fireArea));

            // 25 rounds of the rifle (spread 1 degree, doubled at most): each bullet within 2.83 degrees of the barrel.
            Dictionary<BulletFast, Quaternion> shots = new Dictionary<BulletFast, Quaternion>();
            float widest = 0f;
            for (int i = 0; i < 150; i++)
            {
                Engine.Step();
                foreach (BulletFast bullet in Object.FindObjectsOfType<BulletFast>())
                {
                    if (shots.TryGetValue(bullet, out Quaternion seen) && seen == bullet.transform.rotation)
                        continue;
                    shots[bullet] = bullet.transform.rotation;
                    widest = Mathf.Max(widest, Quaternion.Angle(bullet.transform.rotation, barrel.rotation));
                }
            }
            Assert.Equal(5f, primary.ammoInClip);
            Assert.InRange(widest, 0.5f, 2.9f);

            // A reload started with the trigger still held: no round leaves until it ends.
            float ammo = primary.ammoTotal;
            Press("ReloadButton");
            for (int i = 0; i < 100 && primary.reloadCorRunning; i++)
            {
                Assert.Equal(ammo, primary.ammoTotal);
                Engine.Step();
            }
            touchPad.OnPointerUp(Pointer(fireArea));
            Assert.False(primary.reloadCorRunning);
            AssertNoErrors();
        }

        [Fact]
        public void ATapOnTheWeaponPanelReloadsAndASwipeSwapsTheWeapon()
        {
            StartMission();
            WeaponManager weaponManager = PlayerSpawner.myActivePlayer.GetComponent<WeaponManager>();
            WeaponSwipeManager panel = Find<WeaponSwipeManager>("WeaponPanel");
            // The crosshair shows at its full size from the start, and the shots widen it.
            RectTransform crosshair = Find<RectTransform>("Crosshair");
            Assert.Equal(new Vector2(100f, 100f), crosshair.sizeDelta);
            HoldFire(20);
            Assert.True(Slot(WeaponManager.WeaponType.Primary).ammoInClip < 30);
            Assert.True(crosshair.sizeDelta.x > 100f);

            // Without a touch screen the press is at the mouse; the finger lifts where it went down.
            Vector2 press = Input.mousePosition;
            panel.OnPointerDown(Pointer(press));
            Input.SimulateTouch(press);
            Engine.Step();
            panel.OnPointerUp(Pointer(press));
            Engine.Step(80);
            Assert.Equal(30, Slot(WeaponManager.WeaponType.Primary).ammoInClip);

            // Lifted 200 px to the right: more than a third of the 300 px panel.
            int primary = weaponManager.ActiveWeaponNum;
            panel.OnPointerDown(Pointer(press));
            Input.SimulateTouch(press + new Vector2(200f, 0f));
            Engine.Step();
            panel.OnPointerUp(Pointer(press + new Vector2(200f, 0f)));
            Engine.Step(30);
            Assert.NotEqual(primary, weaponManager.ActiveWeaponNum);

            // With a mouse no finger is in touches: released 200 px to the left swaps back.
            panel.OnPointerDown(Pointer(press));
            Engine.Step();
            panel.OnPointerUp(Pointer(press - new Vector2(200f, 0f)));
            Engine.Step(30);
            Assert.Equal(primary, weaponManager.ActiveWeaponNum);
            AssertNoErrors();
        }

        [Fact]
        public void DamageFollowsTheArmourDeathLeavesABodyAndRespawnsRunOutIntoGameOver()
        {
            // Character 1 is the HeavyTrooper: 300 health, armour 0.8 against bullets, 0.6 against explosions.
            PlayerPrefs.SetInt(ArmoryManager.characterPrefsKey, 1);
            StartMission();
            CharacterStats player = PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>();

            player.TakeDamage(Bullet.DamageType.Explosive, 100f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            Assert.Equal(240f, player.currentHealth);
            player.TakeDamage(Bullet.DamageType.Ballistic, 100f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            Assert.Equal(160f, player.currentHealth);
            Assert.Equal(160f / 300f, Find<Slider>("HealthBar").value, 3);

            Vector3 deathPosition = player.transform.position;
            player.TakeDamage(Bullet.DamageType.Ballistic, 10000f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            Engine.Step(60);
            Assert.True(player == null);
            Assert.Contains(Object.FindObjectsOfType<DeadBodyLifetime>(), body => body.transform.position == deathPosition);
            Assert.Equal(UIScreen.UIScreenType.GameRespawnUI, ActiveScreen());
            // Survive's 3 s cooldown holds the respawn button.
            Button respawn = Find<Button>("RespawnButton");
            Assert.False(respawn.interactable);
            Engine.Step(150);
            Assert.True(respawn.interactable);

            respawn.onClick.Invoke();
            Engine.Step(20);
            CharacterStats respawned = PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>();
            Assert.Equal(300f, respawned.currentHealth);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());

            // The second death is the last of Survive's two lives.
            respawned.TakeDamage(Bullet.DamageType.Ballistic, 10000f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            Engine.Step(60);
            Assert.True(ObjectFinder.GetGameManager().GameIsOver);
            Assert.Equal(UIScreen.UIScreenType.GameOverUI, ActiveScreen());
            AssertNoErrors();
        }

        [Fact]
        public void AnEnemySeesThePlayerComesIntoRangeAndShootsHim()
        {
            // The player holds his fire.
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            CharacterStats player = PlayerSpawner.myActivePlayer.GetComponent<CharacterStats>();
            CharacterStats enemy = FirstEnemy();
            float startDistance = Vector3.Distance(enemy.transform.position, player.transform.position);

            Engine.Step(100);
            Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) < startDistance - 3f);

            for (int i = 0; i < 800 && player.currentHealth == player.maxHealth; i++)
                Engine.Step();
            Assert.True(player.currentHealth < player.maxHealth);
            // The shooter aims at him from within its fire radius: 25 m to his near side.
            Assert.Contains(Enemies(), sc => sc.GetComponent<NetworkAgent>().LookAtTargetId == player.MySearchableCharacter.characterId
                && Vector3.Distance(sc.scTransform.position, player.transform.position) <= 25.5f);
            AssertNoErrors();
        }

        [Fact]
        public void AnEnemyTakenOffTheFieldAndBackTurnsItsBodyToWhereItWalks()
        {
            StartMission();
            Transform player = PlayerSpawner.myActivePlayer.transform;
            CharacterStats enemy = FirstEnemy();
            Transform body = enemy.GetComponent<ComponentFinder>().BattlePlatform();

            // Off and on again, as a pool does, then it walks in from the side.
            enemy.gameObject.SetActive(false);
            enemy.gameObject.SetActive(true);
            enemy.transform.position = player.position + new Vector3(20f, 0f, 0f);
            Engine.Step(100);
            Vector3 from = enemy.transform.position;
            Engine.Step(25);
            Assert.InRange(Vector3.Angle(body.forward, enemy.transform.position - from), 0f, 20f);
            AssertNoErrors();
        }

        [Fact]
        public void TheLookTargetSentIsTheEnemyUnderTheAimWhenTheAimComesBackToIt()
        {
            // The player holds his fire and aims by hand (settings).
            PlayerPrefs.SetInt("enableAutoFire", 0);
            PlayerPrefs.SetInt("enableAutoAim", 0);
            StartMission();
            NetworkAgent agent = PlayerSpawner.myActivePlayer.GetComponent<NetworkAgent>();
            // Held 15 m ahead of the camera (0.6 m right of the aim), just under its level line.
            Transform aim = PlayerSpawner.myActivePlayer.GetComponent<ComponentFinder>().WeaponPlatformHorizontal();
            int enemy = EnemyAt(aim.position + new Vector3(0.6f, 0f, 12f)).MySearchableCharacter.characterId;
            DragLookPad(new Vector2(0f, -21f));
            Assert.Equal(enemy, agent.LookAtTargetId);

            // Up over it into the empty distance and down on it again, while the next enemies are on the field.
            DragLookPad(new Vector2(0f, 21f));
            Assert.Equal(-1, agent.LookAtTargetId);
            Assert.True(Enemies().Count > 1);
            DragLookPad(new Vector2(0f, -21f));
            Assert.Equal(enemy, agent.LookAtTargetId);
            AssertNoErrors();
        }

        [Fact]
        public void ARocketKillsTheEnemyItHitsHurtsTheOneBesideByDistanceAndTheLauncherReloadsItself()
        {
            PlayerPrefs.SetInt("enableAutoFire", 0);
            StartMission();
            for (int i = 0; i < 300 && Enemies().Count < 2; i++)
                Engine.Step();
            Engine.Step();
            CharacterStats hit = Enemies()[0].csCharacterStats, beside = Enemies()[1].csCharacterStats;
            Press("WeaponSpecialButton", 5);
            WeaponManager weapons = PlayerSpawner.myActivePlayer.GetComponent<WeaponManager>();
            Assert.Equal(30, weapons.ActiveWeaponNum);
            // The saved loadout fits the launcher with Explosive ammo: +30% damage on 150, -20% range on 60.
            Assert.Equal(195f, weapons.ActiveShooter.damage, 3);
            Assert.Equal(48f, weapons.ActiveShooter.distance, 3);

            Vector3 front = PlayerSpawner.myActivePlayer.transform.position + new Vector3(0f, 0f, 10f);
            hit.transform.position = front;
            beside.transform.position = front + new Vector3(4f, 0f, -2f);
            HoldFire(3);

            // 195 explosive damage on the 100 health of the one hit; less with the distance for the other.
            Assert.True(hit == null);
            Assert.InRange(beside.currentHealth, 1f, 99f);
            WeaponSlot special = Slot(WeaponManager.WeaponType.Special);
            Assert.Equal(0f, special.ammoInClip);
            Engine.Step(80);
            Assert.Equal(1f, special.ammoInClip);
            Assert.Equal(9f, special.ammoTotal);
            AssertNoErrors();
        }

        [Fact]
        public void AHitBoxPassesDamageFromTheOtherTeamAndOnlyHealingFromItsOwn()
        {
            StartMission();
            CharacterStats enemy = FirstEnemy();
            DamageReciever hitBox = enemy.GetComponentInChildren<DamageReciever>();

            Assert.False(hitBox.RecieveDamage(Bullet.DamageType.Ballistic, 30f, Vector3.zero, Vector3.zero, 0f, 0f, -777, -777));
            Assert.Equal(100f, enemy.currentHealth);
            Assert.True(hitBox.RecieveDamage(Bullet.DamageType.Ballistic, 30f, Vector3.zero, Vector3.zero, 0f, 0f, PlayerSpawner.TeamId, PlayerSpawner.PlayerId));
            Assert.Equal(70f, enemy.currentHealth);
            Assert.True(hitBox.RecieveDamage(Bullet.DamageType.Healing, -20f, Vector3.zero, Vector3.zero, 0f, 0f, -777, -777));
            Assert.Equal(90f, enemy.currentHealth);
            AssertNoErrors();
        }
    }
}
