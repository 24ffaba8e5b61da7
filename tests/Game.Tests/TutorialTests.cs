/*
 * Walks the tutorial prompts of the match HUD in their fixed order and checks that each OK stores
 * that prompt as done. ShownPrompt reads the four panels and fails if more than one is active, so
 * every check also enforces a single prompt. Whether the orbital support prompt is due depends on
 * the current crystal count.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Tutorial prompts in the match HUD.
    public class TutorialTests : GameTest
    {
        /// <summary>
        /// The order the prompts appear in; each name is also its panel's name, its PlayerPrefs key
        /// and, with OkButton added, its button's name.
        /// </summary>
        static readonly string[] Prompts = { "OrbitalSupportTutorial", "SupportDroneTutorial", "SpecialAbilityTutorial", "WeaponSelectTutorial" };

        /// <summary>The one prompt on show (null while none is).</summary>
        static string ShownPrompt(TutorialUIManager tutorial)
        {
            GameObject[] panels = { tutorial.orbitalSupportTutorial, tutorial.supportDroneTutorial, tutorial.specialAbilityTutorial, tutorial.weaponSelectTutorial };
            string shown = null;
            foreach (GameObject panel in panels)
            {
                if (panel.activeSelf)
                {
                    // A second active panel fails here, so the helper never silently picks one of
                    // two.
                    Assert.Null(shown);
                    shown = panel.name;
                }
            }
            return shown;
        }

        [Fact]
        public void TheHelpButtonShowsEachPromptInOrderThenTheMainScreenAndFinishedOnesStayDone()
        {
            StartMission();
            // One crystal, so the orbital support prompt is not skipped.
            CurrencyExpManager.ChangeCurrencyCount(1);

            Press("TutorialButton", 20);
            Assert.Equal(UIScreen.UIScreenType.GameTutorialUI, ActiveScreen());
            TutorialUIManager tutorial = Object.FindObjectOfType<TutorialUIManager>();
            foreach (string prompt in Prompts)
            {
                Assert.Equal(prompt, ShownPrompt(tutorial));
                Assert.False(tutorial.AllTutorialsShown());
                Press(prompt + "OkButton");
                Assert.Equal(1, PlayerPrefs.GetInt(prompt));
            }
            Assert.Null(ShownPrompt(tutorial));
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Assert.True(tutorial.AllTutorialsShown());

            // Nothing is left to show: straight back to the game.
            Press("TutorialButton", 20);
            Assert.Null(ShownPrompt(tutorial));
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            AssertNoErrors();
        }

        [Fact]
        public void WithoutCrystalsTheOrbitalSupportPromptIsSkippedUntilThereAreSome()
        {
            StartMission();
            Assert.Equal(0, CurrencyExpManager.GetCurrencyCount());

            Press("TutorialButton", 20);
            TutorialUIManager tutorial = Object.FindObjectOfType<TutorialUIManager>();
            Assert.Equal("SupportDroneTutorial", ShownPrompt(tutorial));
            Press("SupportDroneTutorialOkButton", 20);
            Press("SpecialAbilityTutorialOkButton", 20);
            Press("WeaponSelectTutorialOkButton", 20);
            Assert.Equal(UIScreen.UIScreenType.GameMainUI, ActiveScreen());
            Assert.True(tutorial.AllTutorialsShown());

            // With a crystal the orbital support prompt is due.
            CurrencyExpManager.ChangeCurrencyCount(1);
            // A crystal gained after every prompt was done makes the orbital prompt due again, so
            // AllTutorialsShown is judged against the current count.
            Assert.False(tutorial.AllTutorialsShown());
            Press("TutorialButton", 20);
            Assert.Equal("OrbitalSupportTutorial", ShownPrompt(tutorial));
            AssertNoErrors();
        }
    }
}
