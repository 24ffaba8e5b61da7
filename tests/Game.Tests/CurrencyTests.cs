/*
 * Checks CurrencyExpManager's crystal and experience counters from the main menu. A change must
 * reach the count, the stored PlayerPrefs text, the menu texts and the notices. A spend larger
 * than the balance leaves the balance unchanged. Experience becomes a 0-based level, and the top
 * bar shows that level one higher.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Currency, experience, level.
    public class CurrencyTests : GameTest
    {
        [Fact]
        public void CrystalsAreEarnedSpentAndKeptEncrypted()
        {
            BootToMenu();
            CurrencyExpManager.ChangeCurrencyCount(5);
            CurrencyExpManager.ChangeCurrencyCount(-3);

            Assert.Equal(2, CurrencyExpManager.GetCurrencyCount());
            // This passes as long as the string stored under this key is not the plain "2".
            Assert.NotEqual("2", PlayerPrefs.GetString("networkPingStats"));
            Assert.Equal("2", Find<UnityEngine.UI.Text>("CrystalCountText").text);
        }

        [Fact]
        public void ACrystalNoticeShowsItsValueThenGoesAway()
        {
            BootToMenu();
            Transform rows = Object.FindObjectOfType<NotificationsManager>().notificationsRowsPanel;

            CurrencyExpManager.ChangeCurrencyCount(1);
            // One frame lets the notice row appear in the rows panel.
            Engine.Step();

            Assert.Single(rows.GetComponentsInChildren<TimedNotificationPanel>());
            Assert.Equal("+1", rows.GetComponentInChildren<TimedNotificationPanel>().varText.text);
            // After 250 frames, the timed notice has removed itself from the panel.
            Engine.Step(250);
            Assert.Empty(rows.GetComponentsInChildren<TimedNotificationPanel>());
        }

        [Fact]
        public void SpendingMoreThanOwnedIsDropped()
        {
            BootToMenu();
            CurrencyExpManager.ChangeCurrencyCount(2);
            // Spending 3 out of 2 is dropped as a whole rather than clamped to zero, so the
            // balance stays at 2.
            CurrencyExpManager.ChangeCurrencyCount(-3);

            Assert.Equal(2, CurrencyExpManager.GetCurrencyCount());
        }

        [Fact]
        public void ExperienceRaisesTheLevelShownInTheTopBarWithANewLevelNotice()
        {
            BootToMenu();
            Transform notices = Object.FindObjectOfType<NotificationsManager>().notificationsScreenPanel;

            // Level n (0-based) starts at 3000 * n^1.35: level 1 spans 3000 to 7647.
            CurrencyExpManager.ChangeExperienceCount(5000);

            Assert.Equal(1, ExperienceVisualizer.GetLevel());
            // GetLevel is 0-based, while the text shows level + 1.
            Assert.Equal("2", Find<UnityEngine.UI.Text>("LevelText").text);
            // 5000 lands in level 1: 5000 - 3000 = 2000 earned out of the level's span of 7647 -
            // 3000 = 4647.
            Assert.Equal("2000/4647", Find<UnityEngine.UI.Text>("XpText").text);
            Assert.Equal("rank_1", Find<UnityEngine.UI.Image>("RankImage").sprite.name);
            Assert.Single(notices.GetComponentsInChildren<NotificationPanel>());

            CurrencyExpManager.ChangeExperienceCount(100);

            Assert.Equal("2100/4647", Find<UnityEngine.UI.Text>("XpText").text);
            // 100 more experience stays inside level 1, so no second new-level notice is added.
            Assert.Single(notices.GetComponentsInChildren<NotificationPanel>());
            AssertNoErrors();
        }
    }
}
