// Stand-in for UnityEngine.Resources (prefabs read from Resources/<name>.json next to the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static Dictionary<string, Type> componentTypes;

        /// <summary>A prefab asset (GameObject, or a component on its root); null when there is no such file.</summary>
        public static T Load<T>(string path) where T : Object
        {
            GameObject prefab = LoadPrefab(path);
            if (prefab == null) return null;
            if (typeof(T).IsAssignableFrom(typeof(GameObject))) return prefab as T;
            return prefab.GetComponent(typeof(T)) as T;
        }

        internal static void Reset()
        {
            prefabs.Clear();
        }

        private static string FindFile(string name)
        {
            var dirs = new List<string>();
            string asm = typeof(Resources).Assembly.Location;
            if (!string.IsNullOrEmpty(asm)) dirs.Add(Path.GetDirectoryName(asm));
            dirs.Add(AppContext.BaseDirectory);
            foreach (string dir in dirs)
            {
                // Prefabs are read here as JSON files from a Resources folder beside the assembly
                // or the base directory, whereas Unity loads assets built into the player from any
                // Resources folder of the project.
                string file = Path.Combine(dir, "Resources", name + ".json");
                if (File.Exists(file)) return file;
            }
            return null;
        }

        internal static GameObject LoadPrefab(string name)
        {
            GameObject cached;
            if (name == null) return null;
            // A cached prefab is returned only while it is still alive; after it is destroyed, the
            // next call reads and builds it again from its file.
            if (prefabs.TryGetValue(name, out cached) && cached) return cached;
            string file = FindFile(name);
            if (file == null) return null;
            var fills = new List<Fill>();
            GameObject root = BuildNode(ParseFile(file), null, null, fills);
            prefabs[name] = root;
            foreach (Fill fill in fills)
            {
                GameObject scope = fill.scope;
                FieldSerializer.ObjectResolver resolver = null;
                resolver = (e, t) => Resolve(e, t, scope, resolver);
                FieldSerializer.FillFields(fill.component, fill.fields, resolver);
            }
            return root;
        }

        private struct Fill
        {
            public Component component;
            public JsonElement fields;
            public GameObject scope;
        }

        private static JsonElement ParseFile(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file),
                new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                return doc.RootElement.Clone();
        }

        /// <summary>A node may be a nested prefab: {"prefab": "Name", "name": ..., "active": ...}; its paths stay relative to its own root.</summary>
        private static GameObject BuildNode(JsonElement node, Transform parent, GameObject scope, List<Fill> fills)
        {
            JsonElement v;
            if (node.TryGetProperty("prefab", out v) && v.ValueKind == JsonValueKind.String)
            {
                string file = FindFile(v.GetString());
                if (file == null)
                {
                    Debug.LogError("Resources: no nested prefab '" + v.GetString() + "'");
                    return null;
                }
                GameObject nested = BuildNode(ParseFile(file), parent, null, fills);
                if (node.TryGetProperty("name", out v) && v.ValueKind == JsonValueKind.String) nested.name = v.GetString();
                if (node.TryGetProperty("active", out v)) nested.m_ActiveSelf = v.ValueKind != JsonValueKind.False;
                return nested;
            }
            string name = node.TryGetProperty("name", out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "GameObject";
            GameObject go = new GameObject(name, true);
            if (scope == null) scope = go;
            if (node.TryGetProperty("tag", out v) && v.ValueKind == JsonValueKind.String) go.m_Tag = v.GetString();
            if (node.TryGetProperty("layer", out v) && v.ValueKind == JsonValueKind.Number) go.m_Layer = v.GetInt32();
            if (node.TryGetProperty("active", out v) && v.ValueKind == JsonValueKind.False) go.m_ActiveSelf = false;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            if (node.TryGetProperty("components", out v) && v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    JsonElement tv;
                    string typeName = ce.TryGetProperty("type", out tv) ? tv.GetString() : null;
                    Type type = FindComponentType(typeName);
                    if (type == null)
                    {
                        Debug.LogError("Resources: unknown component type '" + typeName + "' in prefab object " + name);
                        continue;
                    }
                    Component c;
                    if (typeof(Transform).IsAssignableFrom(type)) c = go.ReplaceTransform(type);
                    else
                    {
                        c = (Component)Activator.CreateInstance(type, true);
                        c.m_GameObject = go;
                        go.components.Add(c);
                    }
                    if (ce.TryGetProperty("enabled", out tv) && c is Behaviour b) b.enabled = tv.ValueKind != JsonValueKind.False;
                    if (ce.TryGetProperty("fields", out tv)) fills.Add(new Fill { component = c, fields = tv.Clone(), scope = scope });
                }
            }
            if (node.TryGetProperty("children", out v) && v.ValueKind == JsonValueKind.Array)
                foreach (JsonElement child in v.EnumerateArray())
                    BuildNode(child, go.m_Transform, scope, fills);
            return go;
        }

        /// <summary>Object fields: "." the root, "A/B" a child path, "/A/B" from the outermost root, "res:Name" another prefab, "res:Prefab/field[i]" an asset held by another prefab, inline ScriptableObjects, named placeholders.</summary>
        private static Object Resolve(JsonElement e, Type type, GameObject root, FieldSerializer.ObjectResolver resolver)
        {
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined) return null;
            bool sceneRef = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (e.ValueKind == JsonValueKind.String && sceneRef)
            {
                string s = e.GetString();
                GameObject target;
                if (s.StartsWith("res:")) target = LoadPrefab(s.Substring(4));
                else if (s.StartsWith("/"))
                {
                    // From a nested prefab: a path from the outermost prefab's root ("/" is that root).
                    Transform top = root.m_Transform;
                    while (top.m_Parent != null) top = top.m_Parent;
                    Transform t = s.Length == 1 ? top : top.Find(s.Substring(1));
                    target = t != null ? t.m_GameObject : null;
                }
                else if (s == "." || s.Length == 0) target = root;
                else
                {
                    Transform t = root.m_Transform.Find(s);
                    target = t != null ? t.m_GameObject : null;
                }
                if (target == null)
                {
                    Debug.LogError("Resources: reference '" + s + "' not found from prefab " + root.name);
                    return null;
                }
                if (type == typeof(GameObject)) return target;
                Component c = target.GetComponent(type);
                if (c == null) Debug.LogError("Resources: no " + type.Name + " on '" + s + "' in prefab " + root.name);
                return c;
            }
            if (sceneRef || type.IsAbstract) return null;
            if (e.ValueKind == JsonValueKind.String && e.GetString().StartsWith("res:")) return ResolveShared(e.GetString().Substring(4), type, root);
            Object o;
            try
            {
                o = type == typeof(Object) ? new Object() : (Object)Activator.CreateInstance(type, true);
            }
            catch (Exception ex)
            {
                Debug.LogError("Resources: cannot create " + type.Name + ": " + ex.Message);
                return null;
            }
            if (e.ValueKind == JsonValueKind.String) o.name = e.GetString();
            else if (e.ValueKind == JsonValueKind.Object)
            {
                FieldSerializer.FillFields(o, e, resolver);
                JsonElement n;
                if (e.TryGetProperty("name", out n) && n.ValueKind == JsonValueKind.String) o.name = n.GetString();
            }
            return o;
        }

        /// <summary>"Prefab/field[index]": the asset held by a serialized field of another prefab's root (shared, as one asset in Unity).</summary>
        private static Object ResolveShared(string spec, Type type, GameObject root)
        {
            int slash = spec.LastIndexOf('/');
            string field = slash < 0 ? "" : spec.Substring(slash + 1);
            int index = -1;
            int bracket = field.IndexOf('[');
            if (bracket >= 0 && field.EndsWith("]") && int.TryParse(field.Substring(bracket + 1, field.Length - bracket - 2), out index)) field = field.Substring(0, bracket);
            GameObject prefab = slash < 0 ? null : LoadPrefab(spec.Substring(0, slash));
            if (prefab != null)
                foreach (Component c in prefab.components)
                    foreach (System.Reflection.FieldInfo f in FieldSerializer.GetFields(c.GetType()))
                    {
                        if (f.Name != field) continue;
                        object value = f.GetValue(c);
                        if (index >= 0) value = value is System.Collections.IList list && index < list.Count ? list[index] : null;
                        if (type.IsInstanceOfType(value)) return (Object)value;
                    }
            Debug.LogError("Resources: reference 'res:" + spec + "' not found from prefab " + root.name);
            return null;
        }

        private static Type FindComponentType(string name)
        {
            if (name == null) return null;
            if (componentTypes == null)
            {
                var map = new Dictionary<string, Type>();
                Type[] types;
                // Component types named in the JSON are matched by full name, or else by plain
                // name, among the types of the assembly that declares Component, whereas Unity
                // links a prefab's scripts by asset reference.
                try { types = typeof(Component).Assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException ex) { types = Array.FindAll(ex.Types, t => t != null); }
                foreach (Type t in types)
                {
                    if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                    map[t.FullName] = t;
                    if (!map.ContainsKey(t.Name)) map[t.Name] = t;
                }
                componentTypes = map;
            }
            Type found;
            return componentTypes.TryGetValue(name, out found) ? found : null;
        }
    }
}
