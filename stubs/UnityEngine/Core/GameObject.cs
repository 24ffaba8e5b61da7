// Stand-in for UnityEngine.GameObject (components, activation, tags, layers, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        /// <summary>A Resources prefab: gets no messages and is not found by the Find functions.</summary>
        internal bool isAsset;
        /// <summary>Belongs to the DontDestroyOnLoad scene.</summary>
        internal bool dontDestroyOnLoad;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            components.Add(m_Transform);
            if (!asset) Engine.Register(this);
        }

        /// <summary>Swaps the Transform for one of another type (RectTransform) while building.</summary>
        internal Transform ReplaceTransform(Type type)
        {
            if (m_Transform.GetType() == type) return m_Transform;
            Transform old = m_Transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.CopyPlacementFrom(old);
            components[components.IndexOf(old)] = t;
            m_Transform = t;
            old.destroyed = true;
            return t;
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted and null becomes Untagged; Unity throws when the tag is not
            // defined in the Tag Manager.
            set { m_Tag = value ?? "Untagged"; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored; Unity accepts only layers 0 to 31 and reports an error for other
            // values.
            set { m_Layer = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        /// <summary>Alive scene object active in the hierarchy: its components get messages.</summary>
        internal bool IsLive { get { return !isAsset && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (isAsset || was == now) return;
            if (now) Engine.Activate(this);
            else Engine.Deactivate(this);
        }

        internal void SetSceneFlag(bool ddol)
        {
            dontDestroyOnLoad = ddol;
            foreach (Transform c in m_Transform.m_Children) c.m_GameObject.SetSceneFlag(ddol);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform))
                return ReplaceTransform(componentType);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            components.Add(c);
            if (IsLive) Engine.AwakeAndEnable(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                GameObject g = child.m_GameObject;
                if (!includeInactive && !g.m_ActiveSelf) continue;
                T found = g.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive, true);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive, bool top)
        {
            if (!includeInactive && (top ? (!activeInHierarchy && !isAsset) : !m_ActiveSelf)) return;
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.CollectInChildren(list, includeInactive, false);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!g.activeInHierarchy && !g.isAsset) continue;
                T found = g.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // ---- lookup ----

        /// <summary>The first active scene object with that name; "A/B" is a path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = path.Substring(0, slash);
                string rest = path.Substring(slash + 1);
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    Transform t = go.m_Transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
