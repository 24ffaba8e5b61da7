using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J12: currency, experience, level.
    public class CurrencyTests : GameTest
    {
        [Fact]
        public void CrystalsAreEarnedSpentAndKeptEncrypted()
        {
            BootToMenu();
            CurrencyExpManager.ChangeCurrencyCount(5);
            CurrencyExpManager.ChangeCurrencyCount(-3);

            Assert.Equal(2, CurrencyExpManager.GetCurrencyCount());
            Assert.NotEqual("2", PlayerPrefs.GetString("networkPingStats"));
            Assert.Equal("2", Find<UnityEngine.UI.Text>("CrystalCountText").text);
        }

        [Fact]
        public void SpendingMoreThanOwnedIsDropped()
        {
            BootToMenu();
            CurrencyExpManager.ChangeCurrencyCount(2);
            CurrencyExpManager.ChangeCurrencyCount(-3);

            Assert.Equal(2, CurrencyExpManager.GetCurrencyCount());
        }
    }
}
