// Stand-in for Unity's serializer rules (which fields are serialized; copying and JSON reading/writing of them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Serialized fields: public instance fields without [NonSerialized] and non-public ones with
    /// [SerializeField], base classes included, of a type the serializer handles (primitives, string,
    /// enums, Object references, structs, [Serializable] classes, arrays and List&lt;T&gt; of these).
    /// </summary>
    internal static class FieldSerializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> typeCache = new Dictionary<Type, bool>();
        private const int MaxDepth = 10;

        internal static FieldInfo[] GetFields(Type type)
        {
            lock (fieldCache)
            {
                FieldInfo[] cached;
                if (fieldCache.TryGetValue(type, out cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType)
                    chain.Insert(0, t);
                var list = new List<FieldInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                cached = list.ToArray();
                fieldCache[type] = cached;
                return cached;
            }
        }

        internal static bool IsSerializableType(Type t)
        {
            lock (typeCache)
            {
                bool ok;
                if (typeCache.TryGetValue(t, out ok)) return ok;
                typeCache[t] = false; // guards recursion
                ok = ComputeSerializable(t);
                typeCache[t] = ok;
                return ok;
            }
        }

        private static bool ComputeSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly) return false;
            if (t.IsGenericTypeDefinition || t.IsPointer || t.IsInterface || t.IsAbstract) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Any value type that is not from the core library passes here, with or without
            // [Serializable]; Unity serializes its own built-in structs such as Vector3 without
            // the attribute but requires [Serializable] on other structs.
            if (t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsElementType(Type e)
        {
            if (e.IsArray) return false;
            if (e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return IsSerializableType(e);
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Like Unity's serializer, builds a [Serializable] class even without a parameterless constructor.</summary>
        private static object NewObject(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- copying (Instantiate) ----

        /// <summary>Copies the serialized fields of src into dst; Object references found in map are remapped.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in GetFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        /// <summary>
        /// The declared type is never read, because the copy is built from the runtime type of v. A
        /// subclass instance therefore stays a subclass with its extra fields, whereas Unity's
        /// serializer copies a [Serializable] class field as an instance of the declared field
        /// type.
        /// </summary>
        private static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null array, list or [Serializable] class stays null in the copy. Unity's
            // Instantiate goes through its serializer, which stores such a null as an empty array
            // or list or as a new default instance.
            if (v == null) return null;
            if (v is Object o)
            {
                Object mapped;
                if (map != null && map.TryGetValue(o, out mapped)) return mapped;
                return o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (depth > MaxDepth) return null;
            if (t.IsArray)
            {
                Array src = (Array)v;
                Type et = t.GetElementType();
                Array arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), et, map, depth + 1), i);
                return arr;
            }
            if (IsList(t))
            {
                IList src = (IList)v;
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in src) list.Add(CopyValue(item, et, map, depth + 1));
                return list;
            }
            if (!IsSerializableType(t)) return v;
            object copy = t.IsValueType ? System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(v) : NewObject(t);
            foreach (FieldInfo f in GetFields(t))
                f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }

        // ---- reading JSON ----

        /// <summary>Resolves a JSON value into a UnityEngine.Object of the given type (prefab references).</summary>
        internal delegate Object ObjectResolver(JsonElement e, Type type);

        /// <summary>Sets the fields named in the JSON object on target (boxed structs are changed in place).</summary>
        internal static void FillFields(object target, JsonElement obj, ObjectResolver resolver, int depth = 0)
        {
            if (obj.ValueKind != JsonValueKind.Object) return;
            FieldInfo[] fields = GetFields(target.GetType());
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                FieldInfo f = null;
                foreach (FieldInfo cand in fields)
                    if (cand.Name == p.Name) { f = cand; break; }
                // Unity's JsonUtility matches field names exactly. This stub falls back to a
                // case-insensitive match and then to the m_ form, so JSON keys that Unity would
                // ignore can fill fields here.
                if (f == null)
                    foreach (FieldInfo cand in fields)
                        if (string.Equals(cand.Name, p.Name, StringComparison.OrdinalIgnoreCase)) { f = cand; break; }
                if (f == null && p.Name.Length > 0)
                {
                    // Unity's own components name their fields m_X (localPosition -> m_LocalPosition).
                    string alias = "m_" + char.ToUpperInvariant(p.Name[0]) + p.Name.Substring(1);
                    foreach (FieldInfo cand in fields)
                        if (cand.Name == alias) { f = cand; break; }
                }
                if (f == null) continue;
                f.SetValue(target, ReadValue(p.Value, f.FieldType, resolver, depth + 1));
            }
        }

        internal static object ReadValue(JsonElement e, Type t, ObjectResolver resolver, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
                return resolver != null ? resolver(e, t) : null;
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive)
            {
                double d = e.ValueKind == JsonValueKind.String
                    ? double.Parse(e.GetString(), CultureInfo.InvariantCulture)
                    : e.GetDouble();
                if (t == typeof(float)) return (float)d;
                if (t == typeof(double)) return d;
                return Convert.ChangeType(Math.Round(d), t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                if (e.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
                Array arr = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray()) arr.SetValue(ReadValue(item, et, resolver, depth + 1), i++);
                return arr;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ReadValue(item, et, resolver, depth + 1));
                return list;
            }
            if (depth > MaxDepth || e.ValueKind != JsonValueKind.Object) return t.IsValueType ? Activator.CreateInstance(t) : null;
            object instance = NewObject(t);
            FillFields(instance, e, resolver, depth);
            return instance;
        }

        // ---- writing JSON ----

        internal static void WriteObject(Utf8JsonWriter w, object v, int depth = 0)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in GetFields(v.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(v), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                // This stub writes the runtime hash code from Object.GetHashCode as instanceID,
                // and 0 for null or destroyed; Unity writes the referenced object's instance ID.
                w.WriteNumber("instanceID", Object.IsAlive(v as Object) ? v.GetHashCode() : 0);
                w.WriteEndObject();
                return;
            }
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t.IsPrimitive)
            {
                if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
                else if (t == typeof(char)) w.WriteNumberValue((int)(char)v);
                else w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                return;
            }
            if (t.IsArray || IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null)
                    foreach (object item in (IEnumerable)v) WriteValue(w, item, et, depth + 1);
                w.WriteEndArray();
                return;
            }
            if (depth > MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); return; }
            if (v == null) v = Activator.CreateInstance(t, true);
            WriteObject(w, v, depth);
        }
    }
}
