// Stand-in for the Unity engine: Resources, ScriptableObject and JsonUtility. ScriptableObjects are read from
// Resources/<path>.json beside the program; prefabs and art come from what the host registered; art with
// nothing registered is a blank placeholder named after its path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { var so = (ScriptableObject)Activator.CreateInstance(type, true); so.name = type.Name; return so; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly List<(string prefix, Func<string, Type, Object> make)> providers = new List<(string, Func<string, Type, Object>)>();

        static Resources() { Engine.Resetting += () => { loaded.Clear(); providers.Clear(); }; }

        /// <summary>The folder that holds Resources/*.json; the program's own folder by default.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Registers an asset (a prefab, a sprite) at a path, as a Resources folder would hold it.</summary>
        public static void Register(string path, Object asset) { loaded[path] = asset; }

        /// <summary>Registers a maker for every path under a prefix (the longest prefix wins).</summary>
        public static void Register(string prefix, Func<string, Type, Object> make) { providers.Add((prefix, make)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            var provider = providers.Where(p => path.StartsWith(p.prefix)).OrderByDescending(p => p.prefix.Length).Select(p => p.make).FirstOrDefault();
            asset = provider?.Invoke(path, type);
            string file = Path.Combine(Folder, path + ".json");
            if (asset == null && File.Exists(file))
            {
                var json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
                var soType = typeof(ScriptableObject).IsAssignableFrom(type) ? type : FindType(json);
                if (soType == null || !type.IsAssignableFrom(soType)) return null;
                var so = ScriptableObject.CreateInstance(soType);
                loaded[path] = so;
                so.name = Path.GetFileName(path);
                JsonUtility.Fill(so, json);
                return so;
            }
            // Unity returns null when nothing is at the path. Here a type with a public
            // parameterless constructor gets a blank instance instead, and it is cached under that
            // path.
            if (asset == null && type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                asset = (Object)Activator.CreateInstance(type);
                asset.name = path;
            }
            if (asset == null) { Debug.LogWarning("Resources.Load: nothing at '" + path + "'"); return null; }
            loaded[path] = asset;
            return asset;
        }

        static Type FindType(JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("$type", out var t)) return null;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(t.GetString())).FirstOrDefault(x => x != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var prefix = path.TrimEnd('/') + "/";
            // Only assets already loaded or registered are listed, so json files in the folder
            // that have not been loaded yet are missed. Unity loads every asset in the folder.
            return loaded.Where(p => p.Key.StartsWith(prefix) && p.Value is T).OrderBy(p => p.Key).Select(p => (T)p.Value).ToArray();
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            var value = (T)Activator.CreateInstance(typeof(T), true);
            object boxed = value;
            Fill(boxed, JsonDocument.Parse(json).RootElement);
            return (T)boxed;
        }

        /// <summary>Fills the serialized fields (public, or [SerializeField]) that the JSON names.</summary>
        internal static void Fill(object target, JsonElement json)
        {
            for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && json.TryGetProperty(f.Name, out var value))
                        f.SetValue(target, Convert(value, f.FieldType));
        }

        static object Convert(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(json.GetDouble(), type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (json.ValueKind == JsonValueKind.String) return Resources.Load(json.GetString(), type);
                var so = ScriptableObject.CreateInstance(type);
                Fill(so, json);
                return so;
            }
            if (type.IsArray)
            {
                var items = json.EnumerateArray().ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in json.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            object value = Activator.CreateInstance(type, true);
            Fill(value, json);
            return value;
        }
    }
}
