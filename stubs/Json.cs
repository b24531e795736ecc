// Stand-in for the engine's JsonUtility and PlayerPrefs. JSON goes through the framework's
// System.Text.Json with the engine's rules: fields only (public or [SerializeField]), nested
// serializable classes, arrays and lists, and the serialization callbacks. Prefs live in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } },
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        static void UseFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unlike the engine, which leaves out fields whose custom class type lacks
                    // [Serializable], this stub keeps such a field as long as IsSerialized accepts
                    // the field itself.
                    if (!Serialization.IsSerialized(field)) continue;
                    JsonPropertyInfo property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                    property.Get = field.GetValue;
                    property.Set = field.SetValue;
                    info.Properties.Add(property);
                }
            }
            if (info.CreateObject == null && !info.Type.IsValueType && info.Type.GetConstructor(Type.EmptyTypes) == null)
            {
                // The engine loads a class with no parameterless constructor without running one.
                info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
            }
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(info.Type))
            {
                info.OnSerializing = obj => ((ISerializationCallbackReceiver)obj).OnBeforeSerialize();
                info.OnDeserialized = obj => ((ISerializationCallbackReceiver)obj).OnAfterDeserialize();
            }
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public static class PlayerPrefs
    {
        static string path = "prefs.json";
        static Dictionary<string, string> values;

        /// <summary>
        /// Host call: the file the prefs are kept in.
        /// </summary>
        public static string FilePath
        {
            get { return path; }
            set
            {
                path = value;
                values = null;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each call rewrites the whole file at once, unlike the engine, which keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            File.WriteAllText(path, JsonSerializer.Serialize(Values, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }
}
