using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Vehicles: called in by the class ability, entered through its sphere and the vehicle button, driven, left.
    public class VehicleTests : GameTest
    {
        static GameObject CallVehicle()
        {
            StartMission();
            // The player aims off the body's facing; the vehicle comes down 9 m out along the aim
            // after the 0.5 s activation.
            DragLookPad(new Vector2(160f, 0f));
            Transform aim = PlayerSpawner.myActivePlayer.GetComponent<ComponentFinder>().WeaponPlatformHorizontal();
            Press("ClassAbilityButton", 28);
            GameObject vehicle = SearchableCharacter.GetSearchableCharacters(PlayerSpawner.PlayerId, false, SearchableCharacter.SearchableCharacterType.Vehicle)[0].gameObject;
            Assert.InRange(Vector3.Angle(aim.forward, vehicle.transform.position - aim.position), 0f, 5f);
            return vehicle;
        }

        static void Enter()
        {
            for (int i = 0; i < 400 && !EnterButton().activeSelf; i++)
                Engine.Step();
            EnterButton().GetComponent<Button>().onClick.Invoke();
            Engine.Step(5);
        }

        static GameObject EnterButton()
        {
            return Find<VehicleButton>("VehicleButton").button.gameObject;
        }

        [Fact]
        public void ThePlayerEntersTheVehicleByItsButtonDrivesItAndLeavesAtItsExitKeepingHealthAmmoAndAbilities()
        {
            PlayerPrefs.SetInt("enableAutoFire", 0);
            GameObject vehicle = CallVehicle();
            GameObject player = PlayerSpawner.myActivePlayer;
            // Out of reach (4 m) the button is hidden; the vehicle, an ally under AI, comes to the player.
            Assert.True(Vector3.Distance(vehicle.transform.position, player.transform.position) > 4f);
            Assert.False(EnterButton().activeSelf);
            Assert.True(vehicle.GetComponent<Ai>().enabled);

            // Hurt, and one grenade thrown (3 → 2) before getting in.
            CharacterStats playerStats = player.GetComponent<CharacterStats>();
            playerStats.TakeDamage(Bullet.DamageType.Ballistic, 50f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, -777);
            float health = playerStats.currentHealth;
            Press("GrenadeButton", 20);
            // A few rifle rounds spent.
            HoldFire(10);
            float ammo = System.Array.Find(player.GetComponents<WeaponSlot>(), s => s.weaponType == WeaponManager.WeaponType.Primary).ammoTotal;
            Assert.True(ammo < 180f);
            Enter();
            Assert.Same(vehicle, PlayerSpawner.myActivePlayer);
            Assert.True(player == null);
            Assert.True(vehicle.GetComponent<PlayerController>().enabled);
            Assert.False(vehicle.GetComponent<Ai>().enabled);
            Assert.True(vehicle.GetComponent<NetworkAgent>().IsPlayer);
            // The way out stays offered while driving; the ability buttons are gone with the trooper.
            Assert.True(EnterButton().activeSelf);
            Assert.Null(GameObject.Find("GrenadeButton"));
            Assert.Equal(health, PlayerPrefs.GetFloat("TempPlayerHealth"));
            Assert.Equal(2, PlayerPrefs.GetInt("WeapSpecAmmo3"));

            // Driving: the joystick now moves the vehicle.
            Vector3 start = vehicle.transform.position;
            JoystickAdvanced joystick = Find<JoystickAdvanced>("Joystick");
            Vector2 press = Input.mousePosition;
            joystick.OnPointerDown(new PointerEventData(null) { position = press });
            joystick.OnDrag(new PointerEventData(null) { position = press + new Vector2(0f, 100f) });
            Engine.Step(50);
            joystick.OnPointerUp(new PointerEventData(null) { position = press + new Vector2(0f, 100f) });
            Assert.True(Vector3.Distance(start, vehicle.transform.position) > 1f);
            Vector3 exit = vehicle.GetComponent<ComponentFinder>().vehicleExit.position;

            EnterButton().GetComponent<Button>().onClick.Invoke();
            Engine.Step(10);
            GameObject trooper = PlayerSpawner.myActivePlayer;
            Assert.NotSame(vehicle, trooper);
            Assert.StartsWith("Trooper", trooper.name);
            Assert.True(Vector3.Distance(exit, trooper.transform.position) < 0.01f);
            Assert.True(vehicle.GetComponent<Ai>().enabled);
            Assert.False(vehicle.GetComponent<PlayerController>().enabled);
            Assert.Equal(health, trooper.GetComponent<CharacterStats>().currentHealth);
            // The rifle's reserve is what was kept, beside a full clip.
            Assert.Equal("30/" + (ammo - 30f), Find<Text>("AmmoText").text);
            // The grenade button is back and shows the charges kept.
            Assert.True(Find<WeaponSpecialButtonHelper>("GrenadeButton").isActiveAndEnabled);
            Assert.Equal("2", Find<WeaponSpecialButtonHelper>("GrenadeButton").myText.text);
            AssertNoErrors();
        }

        [Fact]
        public void TheVehicleLeftAtOnceFiresWhenEnteredAgain()
        {
            GameObject vehicle = CallVehicle();
            Enter();
            EnterButton().GetComponent<Button>().onClick.Invoke();
            Engine.Step(10);
            // The trooper's spawn shield, gone as he gets in, leaves no contact on the muzzle check.
            Enter();
            WeaponSlot gun = System.Array.Find(vehicle.GetComponents<WeaponSlot>(), s => s.weaponType == WeaponManager.WeaponType.Primary);
            float rounds = gun.ammoTotal;
            HoldFire(50);
            Assert.True(gun.ammoTotal < rounds);
        }

        [Fact]
        public void TheVehicleSwipesToItsLauncherKeepsItOutOfRocketsAndEnteredAgainHasItsGunsAsBefore()
        {
            GameObject vehicle = CallVehicle();
            Enter();
            WeaponManager weapons = vehicle.GetComponent<WeaponManager>();

            // Its two slots, no secondary: a swipe on the weapon panel goes from the machine gun to the launcher.
            Vector2 press = Input.mousePosition;
            WeaponSwipeManager panel = Find<WeaponSwipeManager>("WeaponPanel");
            panel.OnPointerDown(new PointerEventData(null) { position = press });
            Input.SimulateTouch(press + new Vector2(200f, 0f));
            Engine.Step();
            panel.OnPointerUp(new PointerEventData(null) { position = press + new Vector2(200f, 0f) });
            Engine.Step(30);
            Assert.Equal(30, weapons.ActiveWeaponNum);
            Assert.True(weapons.ActiveShooter.gameObject.activeInHierarchy);

            // Out of rockets, with no secondary weapon to fall back on, the held trigger keeps the launcher in hand.
            WeaponSlot launcher = System.Array.Find(vehicle.GetComponents<WeaponSlot>(), s => s.weaponType == WeaponManager.WeaponType.Special);
            for (int i = 0; i < 30 && launcher.ammoTotal > 0; i++)
                HoldFire(100);
            Assert.Equal(0f, launcher.ammoTotal);
            HoldFire(100);
            Assert.Equal(30, weapons.ActiveWeaponNum);
            Assert.True(weapons.ActiveShooter.gameObject.activeInHierarchy);

            // Left and entered again: the saved Explosive ammo adds its +30% on the launcher's 150 once, and the
            // machine gun, with no attachment, keeps its own mesh.
            EnterButton().GetComponent<Button>().onClick.Invoke();
            Engine.Step(10);
            Enter();
            Assert.Same(vehicle, PlayerSpawner.myActivePlayer);
            Shooter[] guns = vehicle.GetComponentsInChildren<Shooter>(true);
            Assert.Equal(195f, System.Array.Find(guns, s => s.weaponId == 30).damage, 3);
            Assert.Equal("LightMachineGun", weapons.ActiveShooter.GetComponent<MeshFilter>().sharedMesh.name);
            AssertNoErrors();
        }

        [Fact]
        public void TheTanksGunLocksOnAnEnemyInSightAndFiresAtIt()
        {
            // The Tank; aim assist off (a setting), so the look stays where the player puts it.
            PlayerPrefs.SetInt(ArmoryManager.vehiclePrefsKey, 1);
            PlayerPrefs.SetInt("enableAutoAim", 0);
            GameObject tank = CallVehicle();
            Enter();
            Assert.Same(tank, PlayerSpawner.myActivePlayer);

            // The look dips a little onto an enemy 15 m out; the look ray passes the tank's own body.
            DragLookPad(new Vector2(0f, -25f));
            Vector3 sight = tank.GetComponent<ComponentFinder>().CameraPosition().position + tank.GetComponent<PlayerController>().LookControlVertical.forward * 15f;
            CharacterStats enemy = EnemyAt(new Vector3(sight.x, 0f, sight.z));
            Engine.Step(20);
            Assert.Equal(enemy.MySearchableCharacter.characterId, tank.GetComponent<NetworkAgent>().LookAtTargetId);

            HoldFire(50);
            Assert.True(enemy == null || enemy.currentHealth < enemy.maxHealth);
            AssertNoErrors();
        }

        [Fact]
        public void WithTheVehicleByHimTheTrooperFiresTheEnemiesStopToShootAndDrivenItsGunHurtsThem()
        {
            PlayerPrefs.SetInt("enableAutoFire", 0);
            GameObject vehicle = CallVehicle();
            GameObject player = PlayerSpawner.myActivePlayer;
            // The vehicle comes to stand by him: the enter button shows, and his gun still fires.
            for (int i = 0; i < 400 && !EnterButton().activeSelf; i++)
                Engine.Step();
            Assert.True(EnterButton().activeSelf);
            string ammo = Find<Text>("AmmoText").text;
            HoldFire(10);
            Assert.NotEqual(ammo, Find<Text>("AmmoText").text);

            // The first enemy to come near stops at its firing distance and shoots.
            CharacterStats stats = player.GetComponent<CharacterStats>();
            CharacterStats vehicleStats = vehicle.GetComponent<CharacterStats>();
            SearchableCharacter enemy = FirstEnemyNear(player);
            Assert.InRange(Vector3.Distance(enemy.scTransform.position, player.transform.position), 5f, 10f);
            Assert.True(stats.currentHealth < stats.maxHealth || vehicleStats.currentHealth < vehicleStats.maxHealth);

            // Driven, the vehicle's gun turned to it (a second drag mends the first one's overshoot) hurts it.
            Enter();
            Transform aim = vehicle.GetComponent<ComponentFinder>().WeaponPlatformHorizontal();
            TurnToward(aim, enemy.scTransform.position);
            TurnToward(aim, enemy.scTransform.position);
            CharacterStats enemyStats = enemy.csCharacterStats;
            float health = enemyStats.currentHealth;
            HoldFire(50);
            Assert.True(enemyStats.currentHealth < health);
            AssertNoErrors();
        }

        [Fact]
        public void OnlyTheLocalPlayersActiveCharacterInTheSphereShowsTheButton()
        {
            GameObject vehicle = CallVehicle();
            ControlChangeSphere sphere = vehicle.GetComponentInChildren<ControlChangeSphere>();
            Engine.Step(300);

            // An enemy walking in changes nothing; the player walking out hides the button.
            SearchableCharacter enemy = Enemies()[0];
            enemy.GetComponent<Ai>().enabled = false;
            enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
            GameObject player = PlayerSpawner.myActivePlayer;
            player.transform.position = vehicle.transform.position + new Vector3(30f, 0f, 0f);
            vehicle.GetComponent<Ai>().enabled = false;
            vehicle.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
            Engine.Step(2);
            Assert.False(EnterButton().activeSelf);
            enemy.transform.position = sphere.transform.position;
            Engine.Step(2);
            Assert.False(EnterButton().activeSelf);

            player.transform.position = sphere.transform.position + new Vector3(2f, 0f, 0f);
            Engine.Step(2);
            Assert.True(EnterButton().activeSelf);
            AssertNoErrors();
        }
    }
}
