using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J1: boot and open the main menu; J5: the GDPR consent dialog.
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

        /// <summary>The consent scene with its dialog asked, as the scene does while no answer is stored.</summary>
        static GDPRmanager AskConsent()
        {
            Scenes.RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.GDPR);
            Engine.Step();
            GDPRmanager.instance.ShowGDPRconsentDialogInstance();
            Engine.Step(20);
            Assert.True(GDPRmanager.instance.GDPRconsentMain.ScreenActivated);
            return GDPRmanager.instance;
        }

        [Fact]
        public void AcceptedConsentIsStoredAndTheNextBootStartsTheAdsWithIt()
        {
            GDPRmanager gdpr = AskConsent();

            Find<Button>("GDPRAcceptButton").onClick.Invoke();
            Engine.Step(20);

            Assert.False(gdpr.GDPRconsentMain.gameObject.activeSelf);
            Assert.True(gdpr.GDPRconsentYes.ScreenActivated);
            Assert.Equal(2, PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey));

            Engine.Reset();
            BootToMenu();
            Assert.True(Appodeal.initializedWithConsent);
        }

        [Fact]
        public void DeclinedConsentIsStoredAndOnlyAForcedDialogAsksAgain()
        {
            GDPRmanager gdpr = AskConsent();

            string log = LogOf(() => Find<Button>("PrivacyPolicyButton").onClick.Invoke());
            Find<Button>("GDPRDeclineButton").onClick.Invoke();
            Engine.Step(20);

            Assert.Contains("Application.OpenURL: https://privacy.example/privacy-policy", log);
            Assert.False(gdpr.GDPRconsentMain.gameObject.activeSelf);
            Assert.False(gdpr.GDPRconsentYes.ScreenActivated);
            Assert.Equal(1, PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey));
            gdpr.ShowGDPRconsentDialogInstance();
            Assert.False(gdpr.GDPRconsentMain.ScreenActivated);
            GDPRmanager.ShowGDPRConcentDialog();
            Assert.True(gdpr.GDPRconsentMain.ScreenActivated);
        }
    }
}
