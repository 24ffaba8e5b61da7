/*
 * Drives the booted main menu through simulated presses, the Escape key and host messages. Each
 * test checks which UIScreen is active, whether pop-ups and the back button are shown, what
 * PlayerPrefs and the crystal count hold afterwards, and what gets logged for host, ad and store
 * calls. Most presses are followed by about 20 frames so a screen's fade finishes before the next
 * input, and AssertNoErrors ends most tests to catch errors logged along the way.
 */
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Main menu and screen navigation, ads and rewarded video, rate/more games/quit,
    // leaderboard without sign-in.
    public class MenuTests : GameTest
    {
        // ------------------------------------------------------------------ main menu and screen navigation

        [Fact]
        public void MainMenuButtonsOpenTheirScreensAndBackOrEscapeReturns()
        {
            MenuManager menu = BootToMenu();
            GameObject back = menu.backButton;
            // The back button starts hidden on the main menu; it is expected shown on level select
            // and hidden again once back on the main screen.
            Assert.False(back.activeSelf);

            // Entering level select also calls the Android host (ADManager.ShowYS): off Android
            // that is swallowed, so the press goes through.
            Press("PlayButton");
            Assert.Equal(UIScreen.UIScreenType.MenuLevelSelectUI, ActiveScreen());
            Assert.True(back.activeSelf);
            Engine.Step(20);
            Press("BackButton");
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            Assert.False(back.activeSelf);

            Engine.Step(20);
            Press("SettingsButton");
            Assert.Equal(UIScreen.UIScreenType.MenuSettingsUI, ActiveScreen());
            Engine.Step(20);
            Input.SimulateKeyDown(KeyCode.Escape);
            // The key press only takes effect once a frame has run, hence the single Step before
            // the check.
            Engine.Step();
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());

            Engine.Step(20);
            Press("SupportButton");
            Assert.Equal(UIScreen.UIScreenType.MenuSupportUI, ActiveScreen());
            Engine.Step(20);
            Press("BackButton");
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            Engine.Step(20);
            // After the fade back, Play must be active and enabled again, so the main screen is
            // usable rather than left mid-transition.
            Assert.True(Find<Button>("PlayButton").isActiveAndEnabled);
            AssertNoErrors();
        }

        [Fact]
        public void AScreenOrPopUpReopenedWithinItsFadeOutStaysShown()
        {
            MenuManager menu = BootToMenu();

            Press("PlayButton");
            // Back comes straight after Play with no wait, so the main screen returns while level
            // select is still fading out; Play must still end up active.
            Press("BackButton", 20);
            Assert.True(Find<Button>("PlayButton").isActiveAndEnabled);

            Press("PlayerStatsButton", 20);
            // Back and the next open come with no frames between them, so the pop-up is reopened
            // inside its own fade-out and must stay active.
            Press("BackButton");
            Press("PlayerStatsButton", 20);
            Assert.True(menu.playerStatsScreen.gameObject.activeSelf);
            AssertNoErrors();
        }

        [Fact]
        public void PlayerStatsPopUpOpensOverTheMenuAndBackClosesIt()
        {
            MenuManager menu = BootToMenu();

            Press("PlayerStatsButton");
            Engine.Step(20);
            Assert.True(menu.playerStatsScreen.ScreenActivated);
            Assert.True(menu.playerStatsScreen.gameObject.activeSelf);
            Assert.True(menu.backButton.activeSelf);

            Press("BackButton");
            Engine.Step(20);
            Assert.False(menu.playerStatsScreen.gameObject.activeSelf);
            Assert.False(menu.backButton.activeSelf);
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
        }

        /// <summary>
        /// Message 1 stands for the plain disconnect notice and 2 for the ping notice; each case
        /// also checks that the other notice stays off.
        /// </summary>
        [Theory]
        [InlineData(1, "DisconnectedOkButton")]
        [InlineData(2, "DisconnectedPingOkButton")]
        public void AStoredDisconnectShowsItsNoticeOnceAtMenuStart(int message, string okButton)
        {
            PlayerPrefs.SetInt("DisconnectedMsg", message);

            MenuManager menu = BootToMenu();

            UISingleScreenBase shown = message == 1 ? menu.disconnectedNotificationScreen : menu.disconnectedPingNotificationScreen;
            UISingleScreenBase other = message == 1 ? menu.disconnectedPingNotificationScreen : menu.disconnectedNotificationScreen;
            Assert.True(shown.ScreenActivated);
            Assert.False(other.ScreenActivated);
            // Reading 0 rather than the -1 default shows the key was rewritten to 0 once the
            // notice showed, so the next menu start shows nothing.
            Assert.Equal(0, PlayerPrefs.GetInt("DisconnectedMsg", -1));

            Press(okButton);
            Engine.Step(20);
            Assert.False(shown.gameObject.activeSelf);
            AssertNoErrors();
        }

        // ------------------------------------------------------------------ ads and rewarded video

        [Fact]
        public void GetCrystalsAsksTheHostForAVideoAndItsAnswerToMainMenuUIAddsACrystal()
        {
            BootToMenu();

            // Off Android the host call has no Java VM to reach; ADManager swallows that.
            Assert.Contains("AddCount", LogOf(() => Press("GetCrystalsButton")));
            // The host's answer once the video has played: UnitySendMessage("MainMenuUI", "GetCount", msg).
            Engine.SendMessage(GameObject.Find("MainMenuUI"), "GetCount", "");

            // One GetCount message adds exactly one crystal, and the counter label shows the new
            // total.
            Assert.Equal(1, CurrencyExpManager.GetCurrencyCount());
            Assert.Equal("1", Find<Text>("CrystalCountText").text);
            AssertNoErrors();
        }

        [Fact]
        public void GetCrystalsOpensTheVideoScreenWhoseWatchVideoShowsNoAdWithoutAVideoAndPaysAFinishedOne()
        {
            BootToMenu();
            Press("GetCrystalsButton");
            Engine.Step(20);
            Assert.Equal(UIScreen.UIScreenType.GameGetCrystalsAdUI, ActiveScreen());

            Press("WatchVideoButton");
            // With no rewarded video loaded, Watch Video switches at once to the no-ad screen,
            // whose OK leads back to the crystals screen.
            Assert.Equal(UIScreen.UIScreenType.GameNoAdUI, ActiveScreen());
            Engine.Step(20);
            Press("NoAdOkButton");
            Assert.Equal(UIScreen.UIScreenType.GameGetCrystalsAdUI, ActiveScreen());

            // A loaded video is shown; it pays only when the SDK reports it finished.
            Appodeal.loadedAdTypes = Appodeal.REWARDED_VIDEO;
            Press("WatchVideoButton");
            // Showing the video pays nothing; the crystal arrives only through the listener's
            // finished callback.
            Assert.Equal(0, CurrencyExpManager.GetCurrencyCount());
            Appodeal.rewardedVideoListener.onRewardedVideoFinished(1, "crystal");
            Assert.Equal(1, CurrencyExpManager.GetCurrencyCount());

            Press("GetCrystalsCloseButton");
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            AssertNoErrors();
        }

        [Fact]
        public void ASkippedVideoPaysNothing()
        {
            BootToMenu();
            Press("GetCrystalsButton");
            Appodeal.loadedAdTypes = Appodeal.REWARDED_VIDEO;

            Press("WatchVideoButton");
            // Closing with false, meaning the video was not finished, returns to the main menu and
            // adds no crystal.
            Appodeal.rewardedVideoListener.onRewardedVideoClosed(false);

            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            Assert.Equal(0, CurrencyExpManager.GetCurrencyCount());
            AssertNoErrors();
        }

        // ------------------------------------------------------------------ rate, more games, quit

        [Fact]
        public void ExitStoresTheSplashFlagAndQuits()
        {
            BootToMenu();

            // The quit can only be observed through the captured log, so the press is wrapped in
            // LogOf.
            string log = LogOf(() => Press("ExitButton"));

            Assert.Equal(1, PlayerPrefs.GetInt("GetSplash"));
            Assert.Contains("Application.Quit", log);
        }

        [Fact]
        public void RateAndMoreGamesOpenTheStorePagesAndShareNeedsAndroid()
        {
            BootToMenu();

            string rate = LogOf(() => Press("RateButton"));
            string more = LogOf(() => Press("MoreGamesButton"));
            string share = LogOf(() => Press("ShareButton"));

            // Only the store URL prefixes are checked, not the ids that follow them; Share opens
            // no URL off Android.
            Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=", rate);
            Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/dev?id=", more);
            Assert.DoesNotContain("OpenURL", share);
            AssertNoErrors();
        }

        // ------------------------------------------------------------------ leaderboard without sign-in

        [Fact]
        public void LeaderboardWithoutSignInShowsTheLoginScreenUntilClosed()
        {
            MenuManager menu = BootToMenu();

            Press("LeaderboardButton");
            Engine.Step(20);
            // Without a Google Play sign-in, Leaderboard opens the login pop-up, which its close
            // button hides.
            Assert.True(menu.loginGooglePlayScreen.ScreenActivated);

            Press("LoginGooglePlayCloseButton");
            Engine.Step(20);
            Assert.False(menu.loginGooglePlayScreen.gameObject.activeSelf);
            AssertNoErrors();
        }
    }
}
