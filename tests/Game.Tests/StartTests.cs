using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J1: boot and open the main menu; J5: the GDPR consent dialog (in the menu).
    public class StartTests : GameTest
    {
        [Fact]
        public void BootLoadsTheMenuAndInitialisesAdsWithTheStoredConsent()
        {
            PlayerPrefs.SetInt(GDPRmanager.GDPRConsentKey, (int)GDPRmanager.ConsentStatus.accepted);

            BootToMenu();

            Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(Appodeal.initialized);
            Assert.True(Appodeal.initializedWithConsent);
            Assert.Equal(Appodeal.REWARDED_VIDEO, Appodeal.initializedAdTypes);
            AssertNoErrors();
        }

        [Fact]
        public void WithoutAnAnswerTheAdsStartWithoutConsent()
        {
            BootToMenu();

            Assert.False(Appodeal.initializedWithConsent);
        }

        [Fact]
        public void WithoutAStoredResultTheLegacyLoaderOpensTheConsentScene()
        {
            Scenes.RegisterAll();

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
            for (int i = 0; i < 500 && ActiveScreen() != UIScreen.UIScreenType.MenuMainUI; i++)
                Engine.Step();
            Engine.Step(50);

            Assert.Equal(Scenes.Menu, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(Appodeal.initialized);
        }

        static void Press(string buttonName)
        {
            Find<Button>(buttonName).onClick.Invoke();
            Engine.Step(20);
        }

        [Fact]
        public void ANewPlayerIsAskedOnGetCrystalsTheAnswerIsStoredAndTheNextBootStartsTheAdsWithIt()
        {
            BootToMenu();
            Press("GetCrystalsButton");
            GDPRmanager gdpr = GDPRmanager.instance;
            Assert.True(gdpr.GDPRconsentMain.ScreenActivated);

            Press("GDPRAcceptButton");
            Assert.False(gdpr.GDPRconsentMain.gameObject.activeSelf);
            Assert.True(gdpr.GDPRconsentYes.ScreenActivated);
            Assert.Equal(2, PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey));
            Press("GDPRconsentYesOkButton");
            Assert.False(gdpr.GDPRconsentYes.gameObject.activeSelf);

            Engine.Reset();
            BootToMenu();
            Assert.True(Appodeal.initializedWithConsent);
            AssertNoErrors();
        }

        [Fact]
        public void AnAnsweredPlayerIsNotAskedAgainButTheSettingsAsk()
        {
            BootToMenu();
            Press("GetCrystalsButton");
            GDPRmanager gdpr = GDPRmanager.instance;

            string log = LogOf(() => Press("PrivacyPolicyButton"));
            Press("GDPRDeclineButton");

            Assert.Contains("Application.OpenURL: https://privacy.example/privacy-policy", log);
            Assert.False(gdpr.GDPRconsentMain.gameObject.activeSelf);
            Assert.False(gdpr.GDPRconsentYes.ScreenActivated);
            Assert.Equal(1, PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey));
            Press("GetCrystalsCloseButton");
            Press("GetCrystalsButton");
            Assert.False(gdpr.GDPRconsentMain.ScreenActivated);
            Press("GetCrystalsCloseButton");
            Press("SettingsButton");
            Press("GDPRSettingsButton");
            Assert.True(gdpr.GDPRconsentMain.ScreenActivated);
        }
    }
}
