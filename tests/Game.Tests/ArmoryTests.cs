/*
 * Drives the armory the way a player would, by pressing named UI objects and stepping the engine,
 * then reads the outcome from three places: CurrencyExpManager for crystals, ItemUnlocksData
 * records for unlocks and mods, and PlayerPrefs for the equipped loadout. OpenArmory gives each
 * test the same start: a fresh boot to the menu, an optional crystal grant, and a check that the
 * armory screen really opened. Shown, Info and PreviewWeapon turn button layout, info rows and the
 * preview character's hands into values a test can assert. The restart test calls Engine.Reset
 * between buying and checking, so its assertions can only pass on data that was persisted. The
 * checksum tests build a bare autopilot character and read the loadout check's verdict from
 * PhotonNetwork.connected.
 */
using System;
using System.IO;
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Armory: browse, buy, equip; mod shop; persisted unlocks, loadout and mods;
    // Back from the armory; the loadout checksum ("TempAppData") WeaponManager checks.
    public class ArmoryTests : GameTest
    {
        /// <summary>Boots, gets the crystals (before the screen opens: a gain presses Back) and opens the armory.</summary>
        static ArmoryManager OpenArmory(int crystals = 0)
        {
            BootToMenu();
            // Zero, the default, skips the grant, so the restart test can reopen the armory with
            // whatever crystal count was saved.
            if (crystals > 0)
                CurrencyExpManager.ChangeCurrencyCount(crystals);
            Press("ArmoryButton", 1);
            Engine.Step(20);
            // Failing here stops a test early if the screen did not switch, so callers can trust
            // that the returned manager belongs to an open armory.
            Assert.Equal(UIScreen.UIScreenType.MenuArmoryUI, ActiveScreen());
            return ObjectFinder.GetArmorymanager();
        }

        /// <summary>ArmoryManager shows one action button at (0, 0) and moves the others 500 down.</summary>
        static bool Shown(string buttonName)
        {
            // Unity's == on Vector2 allows only a tiny float error, so a button parked 500 down,
            // or anywhere off the origin, counts as hidden.
            return Find<RectTransform>(buttonName).anchoredPosition == Vector2.zero;
        }

        /// <summary>The weapon in the armory preview character's hands.</summary>
        static Shooter PreviewWeapon(int model = 0)
        {
            // Assert.Single fails if the preview character holds no shooter or more than one. The
            // model argument picks CharacterModel0, CharacterModel1 and so on, which is how the
            // character test reads the second character.
            return Assert.Single(Find<WeaponManager>("CharacterModel" + model).ActiveShooters);
        }

        static string Info(string row)
        {
            // For example, Info("PrimaryNameInfo") reads the Text named "PrimaryNameInfoValue".
            return Find<Text>(row + "Value").text;
        }


        // ------------------------------------------------------------------ armory: browse, buy, equip

        [Fact]
        public void APlayerBrowsesBuysAndEquipsAWeapon()
        {
            // The 1000 crystals cover the Carbine's 300, which leaves the 700 checked after the
            // purchase.
            ArmoryManager armory = OpenArmory(1000);
            Assert.Equal(ArmoryManager.ItemType.Armory, armory.ActiveItemType);

            Press("PrimaryTypeButton", 1);
            Assert.True(GameObject.Find("PrimaryList").activeSelf);
            Assert.Equal("Assault Rifle", Info("PrimaryNameInfo"));
            Assert.True(Shown("CustomizeButton"));

            // Carbine: 300 crystals, level 1, which level 0 may buy (one level early).
            Press("Primary11Button", 1);
            Assert.Equal("Carbine", Info("PrimaryNameInfo"));
            Assert.True(Shown("BuyButton"));
            Assert.Equal("300", Find<Text>("ItemPriceText").text);

            Press("BuyButton", 1);
            Assert.Equal(700, CurrencyExpManager.GetCurrencyCount());
            // unl moves from 1, which the too-few-crystals test shows for the same unbought
            // weapon, to 2 once it is bought.
            Assert.Equal(2, ItemUnlocksData.GetWeaponData(11).unl);
            // Buying also equips: the primary key moves from 10, the default seen in the
            // too-few-crystals test, to 11.
            Assert.Equal(11, PlayerPrefs.GetInt(ArmoryManager.primaryWeaponPrefsKey));
            Assert.True(Shown("CustomizeButton"));
            Assert.False(Find<ArmoryItemButton>("Primary11Button").pricePanel.activeSelf);
            Assert.Equal("equipped", Find<Image>("Primary11Status").sprite.name);
            // The preview character holds it.
            Assert.Equal(11, PreviewWeapon().weaponId);
            Assert.True(PreviewWeapon().gameObject.activeInHierarchy);
            AssertNoErrors();
        }

        [Fact]
        public void TheSecondCharacterBoughtHoldsTheEquippedPrimaryAndKeepsItWhenTheCharacterChanges()
        {
            // The Heavy Trooper: 1500 crystals, level 5.
            BootToMenu();
            // 1500 is exactly the character's price, and the large experience grant lifts the
            // player past the level 5 it needs.
            CurrencyExpManager.ChangeCurrencyCount(1500);
            CurrencyExpManager.ChangeExperienceCount(100000);
            Press("ArmoryButton", 20);
            foreach (string button in new[] { "CharacterTypeButton", "Character1Button", "BuyButton", "BackButton" })
                Press(button, 1);
            // Weapon 10 is the Assault Rifle, the equipped primary, now in the new character's
            // hands.
            Assert.Equal(10, PreviewWeapon(1).weaponId);
            Assert.True(PreviewWeapon(1).gameObject.activeInHierarchy);

            // Switching to character 0 and back again must not drop or hide the primary on
            // character 1.
            foreach (string button in new[] { "CharacterTypeButton", "Character0Button", "BackButton", "CharacterTypeButton", "Character1Button", "BackButton" })
                Press(button, 1);
            Assert.Equal(10, PreviewWeapon(1).weaponId);
            Assert.True(PreviewWeapon(1).gameObject.activeInHierarchy);
            AssertNoErrors();
        }

        [Fact]
        public void WithTooFewCrystalsBuyOpensTheGetCrystalsVideoAndChangesNothing()
        {
            OpenArmory(100);
            Press("PrimaryTypeButton", 1);
            Press("Primary11Button", 1);

            // LogOf captures what the press writes to the log. An "AddCount" entry is what this
            // test takes as proof that the get-crystals path ran instead of a purchase.
            string log = LogOf(() => Press("BuyButton", 1));

            Assert.Contains("AddCount", log);
            Assert.Equal(100, CurrencyExpManager.GetCurrencyCount());
            // unl still reads 1 and the key still reads 10, so the failed buy neither unlocked nor
            // equipped the Carbine.
            Assert.Equal(1, ItemUnlocksData.GetWeaponData(11).unl);
            Assert.Equal(10, PlayerPrefs.GetInt(ArmoryManager.primaryWeaponPrefsKey));
        }

        [Fact]
        public void AnItemTwoLevelsAheadShowsTheLevelItNeedsInsteadOfBuy()
        {
            OpenArmory(1000);
            Press("PrimaryTypeButton", 1);

            // From player level 0, an item two levels ahead is refused, while the Carbine one
            // level ahead was offered for sale.
            Press("Primary14Button", 1);

            Assert.False(Shown("BuyButton"));
            Assert.True(Shown("LevelReqButton"));
            Assert.Equal("2", Find<Text>("ItemLevelReqText").text);
            Assert.Equal(1000, CurrencyExpManager.GetCurrencyCount());
        }

        // ------------------------------------------------------------------ mod shop

        [Fact]
        public void AModIsPreviewedBoughtForItsShareOfTheItemPriceAndOwnedModsActivate()
        {
            OpenArmory(1000);
            Press("PrimaryTypeButton", 1);
            Press("CustomizeButton", 1);
            Assert.True(GameObject.Find("ItemModList").activeSelf);
            Assert.Equal("No Attachment", Find<Text>("ModNameText").text);
            Assert.True(GameObject.Find("ModActivatedText").activeSelf);
            // The trailing space and the absence of any bracketed bonus show the base damage of 30
            // with no mod applied.
            Assert.Equal("30 ", Info("ModDamageInfo"));

            // A locked mod: its bonus is previewed in the stats, its price is 0.25 x 800.
            Press("SwipeRightButton", 1);
            Assert.Equal("Compensator", Find<Text>("ModNameText").text);
            Assert.Equal("200", Find<Text>("ModPriceText").text);
            // The previewed +6 is the Compensator's 20% of 30, and it shows before anything is
            // bought.
            Assert.Equal("30 <color=#059400>[+6]</color>", Info("ModDamageInfo"));

            // 1000 − 200 leaves the 800 checked next.
            Press("PurchaseButton", 1);
            Assert.Equal(800, CurrencyExpManager.GetCurrencyCount());
            WeaponDataModel rifle = ItemUnlocksData.GetWeaponData(10);
            // ba becomes the selected mod's index, 1, and bad[1] takes 2, the same value bought
            // entries hold in the restart test.
            Assert.Equal(1, rifle.ba);
            Assert.Equal(2, rifle.bad[1]);
            Assert.True(GameObject.Find("ModActivatedText").activeSelf);
            Assert.True(PreviewWeapon().transform.Find("Compensator").gameObject.activeSelf);

            // Swiping onto an owned mod installs it at once.
            Press("SwipeRightButton", 1);
            Assert.Equal(0, ItemUnlocksData.GetWeaponData(10).ba);
            Assert.True(GameObject.Find("ModActivatedText").activeSelf);
            Assert.False(PreviewWeapon().transform.Find("Compensator").gameObject.activeSelf);

            // A bought material shows on the preview character's weapon.
            Press("WeaponMaterialTab", 1);
            Press("SwipeRightButton", 1);
            Press("PurchaseButton", 1);
            Assert.Equal(1, ItemUnlocksData.GetWeaponData(10).mt);
            Assert.Equal("WeaponMaterial_Desert", PreviewWeapon().GetComponent<WeaponCustomizer>().body.GetComponent<Renderer>().sharedMaterial.name);
            AssertNoErrors();
        }

        [Fact]
        public void ABoughtCompensatorAndRedDotSightShowOnTheMatchWeaponAndAddTheirBonuses()
        {
            // The chain buys the Compensator on the barrel tab, then moves to the targeting tab
            // and buys the next sight.
            BuyInArmory("PrimaryTypeButton", "CustomizeButton", "SwipeRightButton", "PurchaseButton", "TargetingTab", "SwipeRightButton", "PurchaseButton");
            StartMission();
            Shooter rifle = PlayerSpawner.myActivePlayer.GetComponent<WeaponManager>().ActiveShooter;
            Assert.True(rifle.transform.Find("Compensator").gameObject.activeSelf);
            Assert.True(rifle.transform.Find("RedDotSight").gameObject.activeSelf);
            // +20% and +10% on the rifle's damage of 30; the compensator takes 20% off its recoil.
            Assert.Equal(39f, rifle.damage, 3);
            // 20% off a base of (0.6, 0.4) gives (0.48, 0.32).
            Assert.True(rifle.recoilValues == new Vector2(0.48f, 0.32f));
            AssertNoErrors();
        }

        [Fact]
        public void AMaterialIsShownOnThePreviewModelAndTooFewCrystalsBuyNothing()
        {
            OpenArmory(100);
            Press("CharacterTypeButton", 1);
            Press("CustomizeButton", 1);
            Renderer body = Find<Renderer>("CharacterBody0");
            Assert.Equal("CharacterMaterial_Factory", body.sharedMaterial.name);

            Press("SwipeRightButton", 1);
            Assert.Equal("Desert", Find<Text>("ModNameText").text);
            // Swiping alone puts the Desert material on the preview body, even though it is not
            // bought.
            Assert.Equal("CharacterMaterial_Desert", body.sharedMaterial.name);
            string log = LogOf(() => Press("PurchaseButton", 1));

            Assert.Contains("AddCount", log);
            Assert.Equal(100, CurrencyExpManager.GetCurrencyCount());
            // mt stays at 0 and mtd[1] stays at 1, the same locked value the material list showed
            // before the failed purchase.
            Assert.Equal(0, ItemUnlocksData.GetCharacterData(0).mt);
            Assert.Equal(1, ItemUnlocksData.GetCharacterData(0).mtd[1]);
        }

        // ------------------------------------------------------------------ persisted unlocks, loadout and mods

        [Fact]
        public void UnlocksLoadoutAndModsSurviveARestart()
        {
            OpenArmory(2000);
            Press("PrimaryTypeButton", 1);
            Press("Primary11Button", 1);
            Press("BuyButton", 1);
            Press("CustomizeButton", 1);
            Press("SwipeRightButton", 1);
            Press("PurchaseButton", 1);
            Press("WeaponMaterialTab", 1);
            Press("SwipeRightButton", 1);
            Press("PurchaseButton", 1);

            // Everything asserted after this line must have survived the reset, which is what the
            // test checks.
            Engine.Reset();
            OpenArmory();
            Press("PrimaryTypeButton", 1);

            Assert.Equal("Carbine", Info("PrimaryNameInfo"));
            Assert.False(Find<ArmoryItemButton>("Primary11Button").pricePanel.activeSelf);
            WeaponDataModel carbine = ItemUnlocksData.GetWeaponData(11);
            Assert.Equal(1, carbine.ba);
            // Both barrel entries read 2, the bought value. In mtd, index 1 is the bought Desert
            // material at 2, and index 2 is still unbought at 1.
            Assert.Equal(new[] { 2, 2 }, carbine.bad);
            Assert.Equal(1, carbine.mt);
            Assert.Equal(2, carbine.mtd[1]);
            Assert.Equal(1, carbine.mtd[2]);
            // The total spent is 300 for the Carbine, 75 for the Compensator (0.25 × 300, the same
            // share as 0.25 × 800 for the rifle), and 36 for the material.
            Assert.Equal(2000 - 300 - 75 - 36, CurrencyExpManager.GetCurrencyCount());
            AssertNoErrors();
        }

        [Fact]
        public void ASaveWithoutSomeWeaponsLeavesTheirMaterialsForSale()
        {
            // An older save that holds the Assault Rifle (10) alone; the Pistol (0) is owned by default.
            PlayerPrefs.SetString(ItemUnlocksData.wpPPKey, "{\"dataList\":[{\"id\":10,\"unl\":2,\"ba\":0,\"ls\":0,\"ts\":0,\"aa\":0,\"mt\":0,"
                + "\"bad\":[2,1],\"lsd\":[2,1],\"tsd\":[2,1],\"aad\":[2,1,1,1,0,0,0],\"mtd\":[0]}]}");
            OpenArmory();
            Press("SecondaryTypeButton", 1);
            Press("CustomizeButton", 1);
            Press("WeaponMaterialTab", 1);
            Press("SwipeRightButton", 1);

            Assert.NotNull(GameObject.Find("PurchaseButton"));
            // The save has no entry for weapon 0, yet its material list must reach index 2 and
            // read 1 there, and a purchase button must be on offer.
            Assert.Equal(1, ItemUnlocksData.GetWeaponData(0).mtd[2]);
            AssertNoErrors();
        }

        // ------------------------------------------------------------------ Back

        [Fact]
        public void BackLeavesTheModShopThenTheCategoryThenTheArmory()
        {
            ArmoryManager armory = OpenArmory();
            Press("PrimaryTypeButton", 1);
            Press("CustomizeButton", 1);

            Press("BackButton", 1);
            Assert.True(GameObject.Find("PrimaryList").activeSelf);
            Assert.Equal(ArmoryManager.ItemType.Primary, armory.ActiveItemType);

            Press("BackButton", 1);
            Assert.True(GameObject.Find("ArmoryCategoryList").activeSelf);
            Assert.Equal(ArmoryManager.ItemType.Armory, armory.ActiveItemType);

            // Escape takes the same path as the Back button. The 300 steps give the camera time to
            // travel back.
            Input.SimulateKeyDown(KeyCode.Escape);
            Engine.Step(300);
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            Vector3 center = GameObject.Find("CameraPositions/DefaultCenter").transform.position;
            Assert.True(Vector3.Distance(center, Find<Camera>("GameCamera").transform.position) < 0.05f);
            AssertNoErrors();
        }

        // ------------------------------------------------------------------ loadout checksum

        /// <summary>An autopilot character, as Ai starts it: its WeaponManager loads the saved loadout and checks it.</summary>
        static void StartAutopilotWeapons()
        {
            GameObject go = new GameObject("Autopilot");
            // Components added to an inactive GameObject get no Awake until activation, so
            // primaryWeaponNum is already set when the WeaponManager first runs.
            go.SetActive(false);
            go.AddComponent<ComponentFinder>();
            go.AddComponent<CharacterStats>();
            go.AddComponent<PhotonView>();
            go.AddComponent<NetworkAgent>();
            WeaponManager weapons = go.AddComponent<WeaponManager>();
            weapons.primaryWeaponNum = -1;
            go.SetActive(true);
            weapons.InitializePlayerWeaponManager(false, true);
        }

        [Fact]
        public void TheLoadoutChecksumTheArmoryWritesPassesWeaponManagersCheckAndATamperedLoadoutDisconnects()
        {
            OpenArmory(1000);
            Press("PrimaryTypeButton", 1);
            Press("Primary11Button", 1);
            Press("BuyButton", 1);
            // In offline mode PUN reports itself connected, so the later drop to false shows that
            // the loadout check disconnected.
            PhotonNetwork.offlineMode = true;

            StartAutopilotWeapons();
            Assert.True(PhotonNetwork.connected);

            // Writing the key directly, without the armory, leaves the stored checksum out of step
            // with the loadout.
            PlayerPrefs.SetInt(ArmoryManager.primaryWeaponPrefsKey, 26);
            StartAutopilotWeapons();
            Assert.False(PhotonNetwork.connected);
        }
    }
}
