// Stand-in for UnityEngine.Component (a part of a GameObject; lookups forward to the GameObject).
namespace UnityEngine
{
    public class Component : Object
    {
        [System.NonSerialized] internal GameObject m_GameObject;
        // Lifecycle bookkeeping of the frame loop.
        [System.NonSerialized] internal bool awoken;
        [System.NonSerialized] internal bool started;
        [System.NonSerialized] internal bool enabledState;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }


        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        /// <summary>Whether the frame loop treats this component as enabled (Behaviours can be switched off).</summary>
        internal virtual bool IsEnabledForMessages { get { return true; } }
    }
}
