// Stand-in for Unity's object cloning behind Instantiate (deep copy of a GameObject tree with reference remap).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component comp) srcGo = comp.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                FieldSerializer.CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = BuildTree(srcGo, map, pairs);
            foreach (var pair in pairs)
                FieldSerializer.CopyFields(pair.Key, pair.Value, map);
            root.name = srcGo.name + "(Clone)";

            Transform rt = root.m_Transform, st = srcGo.m_Transform;
            if (IsAliveTransform(parent))
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                root.SetSceneFlag(parent.m_GameObject.dontDestroyOnLoad);
                if (placed)
                {
                    rt.position = position;
                    rt.rotation = rotation;
                }
            }
            else
            {
                rt.localPosition = placed ? position : st.position;
                rt.localRotation = placed ? rotation : st.rotation;
                rt.localScale = st.lossyScale;
            }

            if (root.IsLive) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static bool IsAliveTransform(Transform t)
        {
            return Object.IsAlive(t) && !t.m_GameObject.destroyed;
        }

        private static GameObject BuildTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Tag = src.m_Tag;
            go.m_Layer = src.m_Layer;
            map[src] = go;
            if (src.m_Transform.GetType() != typeof(Transform)) go.ReplaceTransform(src.m_Transform.GetType());
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component nc;
                if (c == src.m_Transform) nc = go.m_Transform;
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.m_GameObject = go;
                    go.components.Add(nc);
                }
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cg = BuildTree(child.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }
    }
}
