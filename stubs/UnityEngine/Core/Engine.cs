// Stand-in for the Unity player loop: the frame loop, messages, coroutines, deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stand-in world. Each Step runs one frame: pending scene load, time, Start,
    /// FixedUpdate and physics, Update, coroutines, LateUpdate, end-of-frame coroutines,
    /// deferred Destroy, asynchronous scene loading.
    /// </summary>
    public static class Engine
    {
        /// <summary>Fixed length of one frame in seconds (unscaled).</summary>
        public static float FrameTime = 0.02f;

        /// <summary>Exceptions thrown by messages and coroutines (they are logged and the loop goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Raised by Reset so that other stand-ins clear their static state.</summary>
        public static event Action OnReset;

        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static float fixedAccumulator;
        private static bool inStep;

        // ---- scene registry of live objects ----

        internal static void Register(GameObject go)
        {
            sceneObjects.Add(go);
        }

        /// <summary>Alive scene GameObjects (active or not), in creation order.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            GameObject[] snapshot = sceneObjects.ToArray();
            foreach (GameObject go in snapshot)
                if (!go.destroyed) yield return go;
        }

        /// <summary>Scene objects of the type (GameObjects or components) that are active in the hierarchy.</summary>
        internal static IEnumerable<Object> FindLive(Type type)
        {
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            bool wantComp = typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object);
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                // GameObjects are yielded only when the type is exactly GameObject, so a query for
                // Object yields just components; Unity's FindObjectsOfType for Object includes
                // GameObjects too.
                if (wantGo && type == typeof(GameObject)) { yield return go; continue; }
                if (!wantComp) continue;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- messages ----

        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly object[] noArgs = new object[0];

        /// <summary>The most-derived declaration of the message (private included), or null.</summary>
        internal static MethodInfo FindMessage(Type type, string message)
        {
            var key = (type, message);
            if (messageCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != message || m.IsGenericMethodDefinition) continue;
                    if (best == null || m.GetParameters().Length > best.GetParameters().Length) best = m;
                }
                if (best != null) { found = best; break; }
            }
            messageCache[key] = found;
            return found;
        }

        /// <summary>Calls the message on the component if its type declares it; exceptions are collected.</summary>
        internal static void Send(Component c, string message, object[] args = null)
        {
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            Invoke(c, m, args);
        }

        private static void Invoke(Component c, MethodInfo m, object[] args)
        {
            int n = m.GetParameters().Length;
            object[] callArgs;
            if (n == 0) callArgs = noArgs;
            else if (args != null && args.Length == n) callArgs = args;
            else return;
            object result;
            try
            {
                result = m.Invoke(c, callArgs);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return;
            }
            catch (Exception e)
            {
                ReportException(e);
                return;
            }
            if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.IsLive)
                StartCoroutine(mb, routine);
        }

        internal static void ReportException(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Calls the message on every component of the GameObject (used for trigger and collision messages).</summary>
        public static void SendMessage(GameObject go, string message, params object[] args)
        {
            if (!Object.IsAlive(go)) return;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && c.m_GameObject == go) Send(c, message, args);
        }

        // ---- activation ----

        /// <summary>The GameObject became active in the hierarchy: Awake/OnEnable down its active part.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.IsLive) return;
                if (c.destroyed || c.m_GameObject != go) continue;
                AwakeAndEnable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (!go.IsLive) return;
                if (child.m_GameObject.m_ActiveSelf && child.m_Parent == go.m_Transform) Activate(child.m_GameObject);
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.destroyed && c.m_GameObject.IsLive && c.IsEnabledForMessages && !c.enabledState) Enable(c);
        }

        internal static void Enable(Component c)
        {
            c.enabledState = true;
            Send(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            c.enabledState = false;
            Send(c, "OnDisable");
        }

        /// <summary>The GameObject stopped being active in the hierarchy: OnDisable and stopped coroutines down the tree.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (c.enabledState) Disable(c);
                if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner) co.done = true;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine co)
        {
            co.waitEndOfFrame = false;
            co.waitFor = null;
            co.resumeAtTime = float.NegativeInfinity;
            co.resumeAfterFrame = Time.frameCount;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                co.done = true;
                ReportException(e);
                return;
            }
            if (!more) { co.done = true; return; }
            object y = co.routine.Current;
            if (y is WaitForSeconds w) co.resumeAtTime = Time.time + w.seconds;
            else if (y is WaitForEndOfFrame) co.waitEndOfFrame = true;
            else if (y is Coroutine inner) co.waitFor = inner;
            else if (y is IEnumerator nested && !co.owner.destroyed && co.owner.gameObject.IsLive) co.waitFor = StartCoroutine(co.owner, nested);
        }

        /// <summary>A finished routine lets the routines that yielded it go on in the same frame.</summary>
        private static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.waitFor != finished) continue;
                if (!OwnerAlive(co)) { co.done = true; continue; }
                Advance(co);
                if (co.done) ResumeWaiters(co);
            }
        }

        private static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour o = co.owner;
            return !o.destroyed && o.m_GameObject != null && o.m_GameObject.IsLive;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            Coroutine[] snapshot = coroutines.ToArray();
            foreach (Coroutine co in snapshot)
            {
                if (co.done) continue;
                if (!OwnerAlive(co)) { co.done = true; continue; }
                if (co.waitEndOfFrame != endOfFrame) continue;
                if (!endOfFrame)
                {
                    if (co.resumeAfterFrame >= Time.frameCount) continue;
                    if (co.waitFor != null && !co.waitFor.done) continue;
                    if (Time.time < co.resumeAtTime - 1e-5f) continue;
                }
                Advance(co);
                if (co.done) ResumeWaiters(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is GameObject g && g.isAsset)
            {
                Debug.LogError("Destroying assets is not permitted: " + g.name);
                return;
            }
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        private static void RunPendingDestroys()
        {
            if (pendingDestroy.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                if (pendingDestroy[i].Value <= Time.time + 1e-5f)
                {
                    due.Add(pendingDestroy[i].Key);
                    pendingDestroy.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object o in due)
                if (Object.IsAlive(o)) DestroyNow(o);
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy run, then the object compares equal to null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) DestroyGameObject(go, true);
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go, bool messages)
        {
            if (go.destroyed) return;
            if (messages && !go.isAsset)
            {
                if (go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            MarkDestroyed(go);
        }

        private static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && c.awoken) Send(c, "OnDestroy");
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                CallOnDestroy(child.m_GameObject);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                MarkDestroyed(child.m_GameObject);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'; destroy the GameObject instead.");
                return;
            }
            GameObject go = c.m_GameObject;
            if (go != null && !go.isAsset)
            {
                if (c.enabledState) Disable(c);
                if (c.awoken) Send(c, "OnDestroy");
            }
            if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            if (go != null) go.components.Remove(c);
            c.destroyed = true;
        }

        // ---- frame loop ----

        /// <summary>Advances the world by the given number of frames of FrameTime seconds each.</summary>
        public static void Step(int frames = 1)
        {
            if (inStep) throw new InvalidOperationException("Engine.Step called from inside a frame");
            inStep = true;
            try
            {
                // What was destroyed between frames (a test's press) belongs to the last frame's end.
                RunPendingDestroys();
                for (int i = 0; i < frames; i++) Frame();
            }
            finally
            {
                inStep = false;
            }
        }

        private static void Frame()
        {
            SceneManager.RunPendingLoad();

            Time.BeginFrame(FrameTime);
            Input.BeginFrame();

            RunStarts();

            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // Every fixed step owed runs, with no cap on catch-up; Unity bounds the catch-up
            // through Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunMessage("FixedUpdate");
                try { Physics.Simulate(Time.fixedDeltaTime); }
                catch (Exception e) { ReportException(e); }
            }
            if (fixedAccumulator < 0f) fixedAccumulator = 0f;
            Time.deltaTime = frameDelta;

            RunMessage("Update");
            RunCoroutines(false);
            RunMessage("LateUpdate");
            RunCoroutines(true);
            RunPendingDestroys();
            SceneManager.RunAsyncSteps();

            sceneObjects.RemoveAll(g => g.destroyed);
        }

        /// <summary>Start for every live, enabled component that has not started yet.</summary>
        private static void RunStarts()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.IsLive) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c.started || !c.awoken || !c.enabledState || c.destroyed || !go.IsLive) continue;
                    c.started = true;
                    Send(c, "Start");
                }
            }
        }

        private static void RunMessage(string message)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.IsLive) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.started || !c.enabledState || c.destroyed || c.m_GameObject != go) continue;
                    MethodInfo m = FindMessage(c.GetType(), message);
                    if (m == null) continue;
                    if (!go.IsLive) break;
                    Invoke(c, m, null);
                }
            }
        }

        // ---- scene loading support ----

        /// <summary>Destroys every scene object that is not DontDestroyOnLoad (scene unload).</summary>
        internal static void UnloadSceneObjects()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go.destroyed || go.m_Transform.m_Parent != null || go.dontDestroyOnLoad) continue;
                DestroyGameObject(go, true);
            }
            sceneObjects.RemoveAll(g => g.destroyed);
        }

        /// <summary>Registers the builder that creates a scene's root objects when the scene is loaded.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Register(name, build);
        }

        // ---- reset ----

        /// <summary>
        /// Destroys every object at once (DontDestroyOnLoad ones too; as when the player quits, live
        /// objects get only OnDisable, so static event subscriptions made in OnEnable end), clears
        /// coroutines, pending work and time, re-reads PlayerPrefs, then raises OnReset.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToArray())
                if (!go.destroyed && go.m_Transform.m_Parent == null && go.IsLive) Deactivate(go);
            foreach (GameObject go in sceneObjects.ToArray())
                if (!go.destroyed) DestroyGameObject(go, false);
            sceneObjects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            fixedAccumulator = 0f;
            Errors.Clear();
            Time.Reset();
            Random.Reset();
            Input.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            OnReset?.Invoke();
        }
    }
}
