using AppodealAds.Unity.Api;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J1: boot and open the main menu.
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
    }
}
