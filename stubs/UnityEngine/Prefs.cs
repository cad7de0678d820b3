// Stand-in for the Unity engine's PlayerPrefs (a JSON file in persistentDataPath, written at each
// Set), JsonUtility (Unity's field rules handed to Newtonsoft.Json) and the Android Java bridge
// (keeps what is called on it; startActivity prints the intent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loaded;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (loaded != FilePath)
                {
                    loaded = FilePath;
                    data = File.Exists(loaded) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loaded)) : new Dictionary<string, object>();
                }
                return data;
            }
        }

        static void Set(string key, object value)
        {
            Data[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(loaded, JsonConvert.SerializeObject(data));
        }

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? (string)v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityFields() };

        // Public and [SerializeField] fields of [Serializable] types, no properties.
        class UnityFields : DefaultContractResolver
        {
            static bool Serializable(Type t) => t.IsArray ? Serializable(t.GetElementType()) : t.IsSerializable;

            protected override List<MemberInfo> GetSerializableMembers(Type t) => t
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    public class AndroidJavaObject
    {
        readonly string name;
        string action, type;
        readonly List<string> extras = new List<string>();

        public AndroidJavaObject(string className, params object[] args) { name = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "setAction") action = (string)args[0];
            if (methodName == "setType") type = (string)args[0];
            if (methodName == "putExtra") extras.Add(args[0] + "=" + args[1]);
            // Every method returns this same object cast to T, so asking for a string or a number
            // throws InvalidCastException. Unlike Unity, no Java code runs.
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args)
        {
            // Every other method is ignored.
            if (name == "currentActivity" && methodName == "startActivity")
            {
                var intent = (AndroidJavaObject)args[0];
                Debug.Log("startActivity " + intent.action + " " + intent.type + " " + string.Join(" ", intent.extras));
            }
        }

        public override string ToString() => name;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        /// <summary>
        /// No Java method runs. The result is a new object named by the arguments joined with
        /// commas.
        /// </summary>
        public T CallStatic<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject(string.Join(",", args));

        /// <summary>Gives the field's name.</summary>
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(string) ? (T)(object)fieldName : (T)(object)new AndroidJavaObject(fieldName);
    }
}
