// Stand-in for PUN classic's PhotonView: network identity of a GameObject and [PunRPC] dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    // Serialized so that clones (PhotonNetwork.Instantiate, pools) carry the identity.
    [SerializeField] private int viewIdField;
    public int ownerId;

    private static readonly Dictionary<string, List<MethodInfo>> rpcCache = new Dictionary<string, List<MethodInfo>>();

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            viewIdField = value;
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            PhotonNetwork.RegisterViewID(value);
        }
    }

    /// <summary>The view belongs to the room rather than to a player (its id came from the scene range).</summary>
    public bool isSceneView { get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS == 0; } }

    public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerId); } }

    /// <summary>Owned by the local player, or ownerless (scene object, owner gone) and this client is master.</summary>
    public bool isMine
    {
        get
        {
            if (ownerId != 0 && ownerId == PhotonNetwork.player.ID)
            {
                return true;
            }
            return owner == null && PhotonNetwork.isMasterClient;
        }
    }

    internal void SetIdentity(int id, int owner)
    {
        viewIdField = id;
        ownerId = owner;
    }

    private void OnDestroy()
    {
        PhotonNetwork.UnAllocateViewID(viewIdField);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPC \"" + methodName + "\" dropped: RPCs can only be sent in rooms.");
            return;
        }
        if (parameters == null)
        {
            parameters = new object[0];
        }
        if (!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.SendRpc(viewIdField, methodName, target, parameters);
        }
        switch (target)
        {
            // In PUN, AllViaServer runs on this client only once the server relays it back; here
            // it runs at once, inside this call, like All.
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
            case PhotonTargets.AllViaServer:
                ExecuteRpc(methodName, parameters);
                break;
            default:
                // Others / OthersBuffered reach the other clients only.
                break;
        }
    }

    /// <summary>Calls the [PunRPC] method of that name on every script of this GameObject; IEnumerator ones start as coroutines.</summary>
    internal void ExecuteRpc(string methodName, object[] parameters)
    {
        bool found = false;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            if (mb == null)
            {
                continue;
            }
            MethodInfo method = FindRpc(mb.GetType(), methodName, parameters);
            if (method == null)
            {
                continue;
            }
            found = true;
            object result;
            try
            {
                result = method.Invoke(mb, parameters);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                mb.StartCoroutine(routine);
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView " + viewIdField + " on \"" + name + "\" has no [PunRPC] method \"" + methodName + "\" taking " + parameters.Length + " matching argument(s).");
        }
    }

    /// <summary>Runs OnPhotonSerializeView of the view's observed scripts; false when it has none.</summary>
    internal bool Serialize(PhotonStream stream)
    {
        bool observed = false;
        // PUN calls only the components in the view's ObservedComponents list; this calls every
        // enabled IPunObservable script on the GameObject.
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            IPunObservable observable = mb as IPunObservable;
            if (observable != null && mb.enabled)
            {
                observed = true;
                observable.OnPhotonSerializeView(stream, new PhotonMessageInfo());
            }
        }
        return observed;
    }

    private static MethodInfo FindRpc(Type type, string methodName, object[] parameters)
    {
        string key = type.FullName + "." + methodName;
        List<MethodInfo> candidates;
        if (!rpcCache.TryGetValue(key, out candidates))
        {
            // Most-derived declarations first.
            candidates = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.IsDefined(typeof(PunRPC), false))
                    {
                        candidates.Add(m);
                    }
                }
            }
            rpcCache[key] = candidates;
        }
        foreach (MethodInfo m in candidates)
        {
            if (ArgumentsMatch(m, parameters))
            {
                return m;
            }
        }
        return null;
    }

    private static bool ArgumentsMatch(MethodInfo method, object[] parameters)
    {
        ParameterInfo[] declared = method.GetParameters();
        // PUN also accepts an RPC method whose last parameter is a PhotonMessageInfo and fills it
        // in; here such a method has one parameter too many and never matches.
        if (declared.Length != parameters.Length)
        {
            return false;
        }
        for (int i = 0; i < declared.Length; i++)
        {
            Type pt = declared[i].ParameterType;
            object arg = parameters[i];
            if (arg == null ? pt.IsValueType : !pt.IsInstanceOfType(arg))
            {
                return false;
            }
        }
        return true;
    }
}
