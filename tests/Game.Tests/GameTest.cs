using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Shared fixture: every test starts in an empty stand-in world with a fresh PlayerPrefs folder
    // and the example's scene builders registered.
    public abstract class GameTest : IDisposable
    {
        readonly string prefsDir;

        protected GameTest()
        {
            prefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(prefsDir);
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
            Engine.Reset();
        }

        /// <summary>Boots as the host does (start scene, AutoSceneLoader) and runs frames until the main menu is up.</summary>
        protected static MenuManager BootToMenu()
        {
            Scenes.RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.StartScene);
            for (int i = 0; i < 500 && ActiveScreen() != UIScreen.UIScreenType.MenuMainUI; i++)
                Engine.Step();
            Assert.Equal(UIScreen.UIScreenType.MenuMainUI, ActiveScreen());
            Engine.Step(50);
            return UnityEngine.Object.FindObjectOfType<MenuManager>();
        }

        /// <summary>The one full-screen UIScreen that is on (Empty while none or several are).</summary>
        protected static UIScreen.UIScreenType ActiveScreen()
        {
            UIScreen.UIScreenType active = UIScreen.UIScreenType.Empty;
            int count = 0;
            foreach (UIScreen screen in UnityEngine.Object.FindObjectsOfType<UIScreen>())
            {
                if (screen.ScreenActivated && !screen.overlayScreen)
                {
                    active = screen.screenType;
                    count++;
                }
            }
            return count == 1 ? active : UIScreen.UIScreenType.Empty;
        }

        protected static T Find<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        protected static void AssertNoErrors()
        {
            Assert.Empty(Engine.Errors);
        }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(prefsDir, true); } catch (IOException) { }
        }
    }
}
