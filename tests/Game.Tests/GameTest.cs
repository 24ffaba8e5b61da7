using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Shared fixture: every test starts as a fresh run of the program: an empty stand-in world, the
    // static fields of the game and the stand-ins as they were at start, a fresh PlayerPrefs folder.
    public abstract class GameTest : IDisposable
    {
        readonly string prefsDir;
        static readonly List<KeyValuePair<FieldInfo, object>> startStatics = new List<KeyValuePair<FieldInfo, object>>();

        static GameTest()
        {
            foreach (Type type in typeof(Engine).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                    continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsLiteral)
                        continue;
                    try { startStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null))); }
                    catch (TypeInitializationException) { }
                }
            }
        }

        protected GameTest()
        {
            Engine.Reset();
            RestoreStatics();
            prefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(prefsDir);
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
            Engine.Reset();
        }

        /// <summary>Static fields back to their start values; collections that were empty at start are emptied.</summary>
        static void RestoreStatics()
        {
            foreach (KeyValuePair<FieldInfo, object> start in startStatics)
            {
                object value = start.Value;
                bool emptyCollection = value is ICollection collection && collection.Count == 0;
                if (start.Key.IsInitOnly)
                {
                    if (emptyCollection && start.Key.GetValue(null) is IList list) list.Clear();
                    else if (emptyCollection && start.Key.GetValue(null) is IDictionary dictionary) dictionary.Clear();
                    continue;
                }
                if (emptyCollection && !(value is Array))
                    value = Activator.CreateInstance(value.GetType());
                start.Key.SetValue(null, value);
            }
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

        /// <summary>Runs frames until the scene is active; SceneLoader lets the next load in a frame after the switch.</summary>
        protected static void RunUntilScene(string sceneName)
        {
            for (int i = 0; i < 400 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != sceneName; i++)
                Engine.Step();
            Assert.Equal(sceneName, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Engine.Step(2);
        }

        /// <summary>
        /// Starts a mission from the mission map as a player does (0: Survive on game_level0). The
        /// player spawns two frames after GameManager's Start; its abilities bind their buttons a frame later.
        /// </summary>
        protected static void StartMission(int mission = 0)
        {
            BootToMenu();
            Press("PlayButton", 20);
            Press("LevelButton" + mission);
            Press("StartMissionButton");
            RunUntilScene(MissionDataContainer.GetMissionData().sceneData.sceneName);
            Engine.Step(10);
        }

        /// <summary>Starts the Training mission (mission 3: still targets, nothing shoots back).</summary>
        protected static GameObject StartTraining()
        {
            PlayerPrefs.SetInt("m0", 1);
            StartMission(3);
            return PlayerSpawner.myActivePlayer;
        }

        /// <summary>The wave's enemies: AI characters of the -777 team.</summary>
        protected static List<SearchableCharacter> Enemies()
        {
            return CharacterStats.searhableCharacters.FindAll(sc => sc.scTeamId == -777 && !sc.scIsPlayer);
        }

        /// <summary>The wave's first enemy once there is one, its AI off, held still at the given place.</summary>
        protected static CharacterStats EnemyAt(Vector3 position)
        {
            for (int i = 0; i < 300 && Enemies().Count == 0; i++)
                Engine.Step();
            SearchableCharacter enemy = Enemies()[0];
            enemy.GetComponent<Ai>().enabled = false;
            enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
            enemy.transform.position = position;
            return enemy.csCharacterStats;
        }

        /// <summary>The first enemy under AI to come within 10 m of the player, 100 frames after it does.</summary>
        protected static SearchableCharacter FirstEnemyNear(GameObject player)
        {
            SearchableCharacter enemy = null;
            for (int i = 0; i < 1500 && enemy == null; i++)
            {
                Engine.Step();
                enemy = Enemies().Find(e => Vector3.Distance(e.scTransform.position, player.transform.position) < 10f);
            }
            Engine.Step(100);
            return enemy;
        }

        /// <summary>Turns the aim toward the position with the look pad (5.33 px a degree of yaw).</summary>
        protected static void TurnToward(Transform aim, Vector3 position)
        {
            Vector3 to = position - aim.position;
            to.y = 0f;
            DragLookPad(new Vector2(Vector3.Angle(aim.forward, to) * Math.Sign(Vector3.Cross(aim.forward, to).y) * 16f / 3f, 0f));
        }

        /// <summary>The player kills the character with one hit; then the frames run.</summary>
        protected static void Kill(CharacterStats target, int frames = 0)
        {
            target.TakeDamage(Bullet.DamageType.Ballistic, 100000f, 1f, Vector3.zero, Vector3.zero, 0f, 0f, PlayerSpawner.PlayerId);
            Engine.Step(frames);
        }

        /// <summary>Until the condition holds: the player kills the wave's enemies, then the frames run.</summary>
        protected static void KillEnemiesUntil(Func<bool> done, int frames)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                foreach (SearchableCharacter enemy in Enemies())
                    Kill(enemy.csCharacterStats);
                Engine.Step(frames);
            }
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

        /// <summary>Drags a finger across the look pad by the given pixels: right turns the aim right, down pitches it down.</summary>
        protected static void DragLookPad(Vector2 delta)
        {
            MyTouchPad lookPad = Find<MyTouchPad>("TouchPadLook");
            Vector2 press = Input.mousePosition;
            lookPad.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = press });
            lookPad.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = press + delta });
            Engine.Step(50);
            lookPad.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null) { position = press + delta });
        }

        /// <summary>Holds a finger on the fire area of the look pad for the given frames.</summary>
        protected static void HoldFire(int frames)
        {
            MyTouchPad touchPad = Find<MyTouchPad>("TouchPadLook");
            Vector2 fireArea = Find<RectTransform>("FireButton").position;
            touchPad.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = fireArea });
            Engine.Step(frames);
            touchPad.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null) { position = fireArea });
        }

        /// <summary>
        /// Boots with crystals and experience to spare, opens the armory and presses the buttons in
        /// turn (a category, an item, Buy: bought and equipped). Later boots keep what was bought.
        /// </summary>
        protected static void BuyInArmory(params string[] buttons)
        {
            BootToMenu();
            CurrencyExpManager.ChangeCurrencyCount(5000);
            CurrencyExpManager.ChangeExperienceCount(100000);
            Press("ArmoryButton", 20);
            foreach (string button in buttons)
                Press(button, 1);
            Engine.Reset();
        }

        /// <summary>Presses the button as the EventSystem would (its onClick), then runs the frames.</summary>
        protected static void Press(string button, int frames = 0)
        {
            Find<UnityEngine.UI.Button>(button).onClick.Invoke();
            Engine.Step(frames);
        }

        protected static T Find<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        /// <summary>Runs the action and returns what it logged (Debug writes to standard error).</summary>
        protected static string LogOf(Action action)
        {
            TextWriter old = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try { action(); }
            finally { Console.SetError(old); }
            return log.ToString();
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
