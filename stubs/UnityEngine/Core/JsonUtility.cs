// Stand-in for UnityEngine.JsonUtility (serialized fields to and from JSON, through System.Text.Json).
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>Writes the serialized fields; null arrays and lists come out as [].</summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream))
                    FieldSerializer.WriteObject(w, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>Reads an object; fields missing from the JSON keep their defaults.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                object instance = Activator.CreateInstance(typeof(T), true);
                FieldSerializer.FillFields(instance, doc.RootElement, null);
                return (T)instance;
            }
        }
    }
}
