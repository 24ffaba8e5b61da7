/*
 * Checks SceneLoader in three ways. A map load shows that map's title, mode and background on the
 * loading screen and then opens the map. A load asked while the menu is loading is dropped. The
 * static lookups map scene IDs to scene data, with fallbacks for unknown IDs and names.
 * RunUntilLoaded steps up to 300 frames until the scene is active, then 60 more frames for the
 * loading screen to fade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The scene loading service.
    public class SceneLoaderTests : GameTest
    {
        /// <summary>Runs frames until the scene is open and the loading screen has faded out.</summary>
        static void RunUntilLoaded(string sceneName)
        {
            for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != sceneName; i++)
                Engine.Step();
            Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
            Engine.Step(60);
        }

        [Fact]
        public void LoadingAMapShowsItsTitleAndModeOnTheLoadingScreenThenOpensIt()
        {
            BootToMenu();

            // The mode is passed as the enum's number written as a string.
            SceneLoader.LoadLevel("game_level2", ((int)PlayerSpawner.GameMode.CoopAssault).ToString());

            GameObject loadingScreen = GameObject.Find("LoadingScreen");
            Assert.NotNull(loadingScreen);
            // game_level2 is titled "MAP 3".
            Assert.Equal("MAP 3", Find<Text>("SceneNameText").text);
            Assert.Equal("COOP ASSAULT", Find<Text>("GameModeText").text);
            Assert.Equal("game_level2_loading_bg", Find<Image>("Background").sprite.name);
            // The menu-only image and the game title stay hidden for a map load.
            Assert.False(Find<Image>("MenuLoadingImage").enabled);
            Assert.False(Find<Text>("GameTitleText").enabled);

            RunUntilLoaded("game_level2");
            // The true argument includes inactive children, because the loading screen is hidden
            // by now.
            Assert.Equal(100f, SceneLoader.Instance.GetComponentsInChildren<Slider>(true)[0].value);
            Assert.False(loadingScreen.activeSelf);
            AssertNoErrors();
        }

        [Fact]
        public void TheMenuLoadShowsTheGameTitleAndALoadAskedMeanwhileIsDropped()
        {
            Scenes.RegisterAll();
            // The start scene is loaded directly instead of through BootToMenu, so the menu load
            // itself is what is on screen.
            SceneManager.LoadScene(Scenes.StartScene);
            Engine.Step(2);
            // A menu load shows no scene name, only the game title.
            Assert.Equal("", Find<Text>("SceneNameText").text);
            Assert.True(Find<Text>("GameTitleText").enabled);

            // This load arrives while the menu is still loading, so it is ignored and the menu
            // opens.
            SceneLoader.LoadLevel("game_level0", "0");

            RunUntilLoaded("menu");
            Assert.Equal("menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SceneIdsIndexTheSceneDataAndUnknownIdsFallBack()
        {
            SceneData map2 = SceneLoader.GetSceneData("2");

            Assert.Equal("game_level1", map2.sceneName);
            Assert.Equal("2", SceneLoader.GetSceneId(map2));
            Assert.Equal("MAP 2", SceneLoader.GetSceneTitle("2"));
            // An ID that is not a number falls back to the menu's data.
            Assert.Equal("menu", SceneLoader.GetSceneData("not a number").sceneName);
            // A numeric ID with no entry returns null instead of the menu.
            Assert.Null(SceneLoader.GetSceneData("11"));
            // An unknown name also falls back to the menu.
            Assert.Equal("menu", SceneLoader.Instance.GetSceneDataByName("no such scene").sceneName);
        }
    }
}
