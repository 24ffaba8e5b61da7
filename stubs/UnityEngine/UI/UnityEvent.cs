// Stand-in for UnityEngine.Events' UnityEvent family (persistent calls set in a prefab, then run-time listeners).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// A call bound in the scene or prefab (the inspector's On Click list): a public method of a
    /// component on the target GameObject, with no argument, one given as text, or the event's own
    /// (dynamic) argument. Without a text argument a method that takes none is called as is, one
    /// that takes the event's arguments gets them.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string methodName;
        public string argument;

        internal void Invoke(object[] dynamicArgs)
        {
            if (target == null)
                return;
            foreach (Component component in target.GetComponents<Component>())
            {
                foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name != methodName || (argument != null ? parameters.Length != 1 : parameters.Length != dynamicArgs.Length && parameters.Length != 0))
                        continue;
                    object[] args = argument != null ? new object[1] : parameters.Length == 0 ? new object[0] : dynamicArgs;
                    if (argument != null)
                    {
                        Type type = parameters[0].ParameterType;
                        args[0] = type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    method.Invoke(component, args);
                    return;
                }
            }
            Debug.LogError("No method " + methodName + " on " + target.name);
        }
    }

    /// <summary>
    /// Keeps the listeners added at run time. They are not serialized, so a cloned object gets an
    /// event without them, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_Calls;

        protected void InvokePersistent(params object[] dynamicArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls)
                call.Invoke(dynamicArgs);
        }

        protected void AddCall(Delegate call)
        {
            if (call == null)
                return;
            if (m_Calls == null)
                m_Calls = new List<Delegate>();
            m_Calls.Add(call);
        }

        /// <summary>A copy, so a listener may add listeners while the event runs.</summary>
        protected Delegate[] GetCalls()
        {
            return m_Calls == null ? new Delegate[0] : m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate call in GetCalls())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate call in GetCalls())
                ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
    }
}
