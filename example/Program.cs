using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	/// <summary>
	/// The start: registers the scene builders, loads the boot scene, runs frames until the main
	/// menu is up, then prints what it shows.
	/// </summary>
	public static class Program
	{
		// 3000 frames are 60 s of game time at Engine.FrameTime.
		const int MaxFrames = 3000;
		// Frames run after the menu screen is up, so the loading screen has faded out.
		const int SettleFrames = 75;

		public static int Main(string[] args)
		{
			Scenes.RegisterAll();
			SceneManager.LoadScene(Scenes.StartScene);

			int frames = 0;
			while (frames < MaxFrames && ActiveScreens().Count == 0)
			{
				Engine.Step();
				frames++;
			}
			if (ActiveScreens().Count == 0)
			{
				Console.WriteLine("The menu did not come up within " + MaxFrames + " frames (scene: " + SceneManager.GetActiveScene().name + ").");
				PrintErrors();
				return 1;
			}
			Engine.Step(SettleFrames);

			Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + " (menu up after " + frames + " frames)");
			Console.WriteLine("Active screen: " + string.Join(", ", ActiveScreens()));
			Console.WriteLine("Crystals: " + CurrencyExpManager.GetCurrencyCount());
			// GetLevel is 0-based; the menu shows it 1-based.
			Console.WriteLine("Level: " + (ExperienceVisualizer.GetLevel() + 1) + " (experience " + CurrencyExpManager.GetExperienceCount() + ")");
			PrintErrors();
			return Engine.Errors.Count == 0 ? 0 : 2;
		}

		/// <summary>The screen types of the menu screens that are switched on.</summary>
		static List<UIScreen.UIScreenType> ActiveScreens()
		{
			List<UIScreen.UIScreenType> screens = new List<UIScreen.UIScreenType>();
			foreach (UIScreen screen in UnityEngine.Object.FindObjectsOfType<UIScreen>())
			{
				if (screen.ScreenActivated && screen.screenType != UIScreen.UIScreenType.Empty)
				{
					screens.Add(screen.screenType);
				}
			}
			// Right after the menu prefab is made every screen still counts as on (they switch
			// themselves off one frame later), so only a single active screen means a choice.
			if (screens.Count != 1)
			{
				screens.Clear();
			}
			return screens;
		}

		static void PrintErrors()
		{
			if (Engine.Errors.Count > 0)
			{
				Console.WriteLine("Errors: " + Engine.Errors.Count);
				foreach (Exception e in Engine.Errors)
				{
					Console.WriteLine("  " + e.GetType().Name + ": " + e.Message);
				}
			}
		}
	}
}
