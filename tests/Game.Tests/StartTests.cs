/*
 * Checks the start-up path. Booting to the menu initialises Appodeal for rewarded video only. The
 * legacy loading component goes to the consent scene, or through the ads scene to the menu,
 * depending on whether result_gdpr is stored. The consent dialog asked on GetCrystals stores its
 * answer under GDPRConsentKey for the next boot.
 */
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Boot and open the main menu; the GDPR consent dialog (in the menu).
    public class StartTests : GameTest
    {
        [Fact]
        public void BootLoadsTheMenuAndInitialisesAds()
        {
            BootToMenu();

            Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(Appodeal.initialized);
            Assert.Equal(Appodeal.REWARDED_VIDEO, Appodeal.initializedAdTypes);
            AssertNoErrors();
        }

        [Fact]
        public void WithoutAStoredResultTheLegacyLoaderOpensTheConsentScene()
        {
            Scenes.RegisterAll();

            // Without BootToMenu, the scenes are registered first and the loading component is
            // added to a bare object, then two steps let it pick a scene.
            new GameObject("loading").AddComponent<loading>();
            Engine.Step(2);

            Assert.Equal(Scenes.GDPR, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WithAStoredResultTheLegacyLoaderGoesThroughTheAdsSceneToTheMenu()
        {
            PlayerPrefs.SetInt("result_gdpr", 1);
            Scenes.RegisterAll();

            new GameObject("loading").AddComponent<loading>();
            Engine.Step(2);
            Assert.Equal(Scenes.AppodealDemo, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Bounded at 500 steps so a transition that never reaches MenuMainUI ends in the
            // assert below instead of a hang; 50 further steps follow.
            for (int i = 0; i < 500 && ActiveScreen() != UIScreen.UIScreenType.MenuMainUI; i++)
                Engine.Step();
            Engine.Step(50);

            Assert.Equal(Scenes.Menu, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(Appodeal.initialized);
        }

        [Fact]
        public void ANewPlayerIsAskedOnGetCrystalsTheAnswerIsStoredAndTheNextBootStartsTheAdsWithIt()
        {
            BootToMenu();
            Press("GetCrystalsButton", 20);
            GDPRmanager gdpr = GDPRmanager.instance;
            Assert.True(gdpr.GDPRconsentMain.ScreenActivated);

            Press("GDPRAcceptButton", 20);
            Assert.False(gdpr.GDPRconsentMain.gameObject.activeSelf);
            Assert.True(gdpr.GDPRconsentYes.ScreenActivated);
            // Accepting stores 2, and declining stores 1 under the same key.
            Assert.Equal(2, PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey));
            Press("GDPRconsentYesOkButton", 20);
            Assert.False(gdpr.GDPRconsentYes.gameObject.activeSelf);

            // The second boot after Engine.Reset must find the accepted answer and start the ads
            // with consent.
            Engine.Reset();
            BootToMenu();
            Assert.True(Appodeal.initializedWithConsent);
            AssertNoErrors();
        }

        [Fact]
        public void AnAnsweredPlayerIsNotAskedAgainButTheSettingsAsk()
        {
            BootToMenu();
            Press("GetCrystalsButton", 20);
            GDPRmanager gdpr = GDPRmanager.instance;

            // LogOf captures the log written while the privacy policy button is pressed, which is
            // where the opened URL appears.
            string log = LogOf(() => Press("PrivacyPolicyButton", 20));
            Press("GDPRDeclineButton", 20);

            Assert.Contains("Application.OpenURL: https://privacy.example/privacy-policy", log);
            Assert.False(gdpr.GDPRconsentMain.gameObject.activeSelf);
            Assert.False(gdpr.GDPRconsentYes.ScreenActivated);
            Assert.Equal(1, PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey));
            Press("GetCrystalsCloseButton", 20);
            Press("GetCrystalsButton", 20);
            // Once answered, GetCrystals opens no consent dialog; only the GDPR button in the
            // settings brings it back.
            Assert.False(gdpr.GDPRconsentMain.ScreenActivated);
            Press("GetCrystalsCloseButton", 20);
            Press("SettingsButton", 20);
            Press("GDPRSettingsButton", 20);
            Assert.True(gdpr.GDPRconsentMain.ScreenActivated);
        }
    }
}
