// Stand-in for UnityEngine.SceneManagement.SceneManager (scenes are built by registered builders).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        private static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        private static string pendingLoad;
        private static Scene activeScene = new Scene("", 0);

        /// <summary>Raised after a scene is built.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Registering a name again replaces its builder but keeps its place, so its buildIndex
        /// stays the same; Unity takes scenes from the build settings instead.
        /// </summary>
        internal static void Register(string name, Action build)
        {
            for (int i = 0; i < builders.Count; i++)
                if (builders[i].Key == name) { builders[i] = new KeyValuePair<string, Action>(name, build); return; }
            builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        private static int IndexOf(string name)
        {
            for (int i = 0; i < builders.Count; i++)
                if (builders[i].Key == name) return i;
            return -1;
        }

        /// <summary>Loads the scene at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (IndexOf(sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLoad = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (IndexOf(sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { sceneName = sceneName };
            asyncOps.Add(op);
            return op;
        }

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        public static Scene GetSceneByName(string name)
        {
            // Only the active scene can be found, because LoadNow always replaces the scene as in
            // Single mode; Unity can also find other loaded scenes.
            if (name != null && name == activeScene.name) return activeScene;
            return new Scene(null, -1);
        }

        public static bool SetActiveScene(Scene scene)
        {
            return scene.name.Length > 0 && scene.name == activeScene.name;
        }

        internal static void RunPendingLoad()
        {
            if (pendingLoad == null) return;
            string name = pendingLoad;
            pendingLoad = null;
            LoadNow(name);
        }

        /// <summary>Progress of the asynchronous loads; a finished one with activation allowed loads at once.</summary>
        internal static void RunAsyncSteps()
        {
            foreach (AsyncOperation op in asyncOps.ToArray())
            {
                if (op.progress < 0.9f)
                {
                    // Progress goes 0, 0.3, 0.6, 0.9 over three runs, and the scene loads on a
                    // later run once allowSceneActivation is true; Unity's progress follows the
                    // real loading instead.
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                    continue;
                }
                if (!op.allowSceneActivation) continue;
                asyncOps.Remove(op);
                LoadNow(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        /// <summary>Unloads every object that is not DontDestroyOnLoad, runs the builder, raises sceneLoaded.</summary>
        private static void LoadNow(string name)
        {
            int index = IndexOf(name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' is not registered."); return; }
            Engine.UnloadSceneObjects();
            activeScene = new Scene(name, index);
            Time.SceneLoaded();
            try
            {
                builders[index].Value?.Invoke();
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
            }
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null) return;
            foreach (Delegate d in handler.GetInvocationList())
            {
                try { ((UnityAction<Scene, LoadSceneMode>)d)(activeScene, LoadSceneMode.Single); }
                catch (Exception e) { Engine.ReportException(e); }
            }
        }

        internal static void Reset()
        {
            asyncOps.Clear();
            pendingLoad = null;
            activeScene = new Scene("", 0);
            sceneLoaded = null;
        }
    }
}
