/*
 * Checks that unlock data survives a SaveData followed by a LoadData on the mission's
 * ButtonsListener. Each kind of item must come back into its own kind, and a stored grenade list
 * with more entries than the game knows must still load. Both tests start a mission first, because
 * the ButtonsListener is looked up in the mission scene.
 */
using Xunit;

namespace Game.Tests
{
    // The unlock data kept for the cloud save (ButtonsListener.SaveData / LoadData).
    public class CloudSaveTests : GameTest
    {
        [Fact]
        public void SavedUnlocksLoadBackIntoTheirOwnKinds()
        {
            StartMission();
            ButtonsListener buttons = UnityEngine.Object.FindObjectOfType<ButtonsListener>();
            ItemUnlocksData.UnlockItem(ItemUnlocksData.ItemType.Grenade, 1);
            // The abilities are read here but never changed, so after the round trip they must
            // still hold these same values.
            int[] abilities = { ItemUnlocksData.GetAbilityData(1).unl, ItemUnlocksData.GetAbilityData(2).unl };

            buttons.SaveData();
            buttons.LoadData();

            Assert.Equal(2, ItemUnlocksData.GetGrenadeData(1).unl);
            Assert.Equal(abilities, new[] { ItemUnlocksData.GetAbilityData(1).unl, ItemUnlocksData.GetAbilityData(2).unl });
            Assert.Equal(2, ItemUnlocksData.GetWeaponData(10).unl);
            AssertNoErrors();
        }

        [Fact]
        public void CloudDataOfANewerVersionWithMoreItemsLoadsTheKnownOnes()
        {
            StartMission();
            ButtonsListener buttons = UnityEngine.Object.FindObjectOfType<ButtonsListener>();
            // Three grenade entries, ids 0 to 2, each with unl 2, are written as JSON under the
            // grenade key before the save.
            UnityEngine.PlayerPrefs.SetString(ItemUnlocksData.grPPKey, "{\"dataList\":[{\"id\":0,\"unl\":2},{\"id\":1,\"unl\":2},{\"id\":2,\"unl\":2}]}");

            buttons.SaveData();
            buttons.LoadData();

            Assert.Equal(2, ItemUnlocksData.GetGrenadeData(1).unl);
            AssertNoErrors();
        }
    }
}
