// The host's scene building: it fills a component's serialized fields the way a scene file would.
// A UI or engine field gets its own new object; a field of one of the game's controller types gets the
// scene's one instance of it; a prefab field gets a prefab carrying the component its clones are used for.
// What cannot be guessed (which component a panel or prefab carries, array lengths, asset paths) comes
// from the scene's table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class SceneFiller
{
    /// <summary>"Class.field" → what the scene holds there (made on demand from the owner component).</summary>
    public readonly Dictionary<string, Func<Component, object>> Table = new Dictionary<string, Func<Component, object>>();

    readonly Dictionary<Type, Component> controllers = new Dictionary<Type, Component>();
    readonly HashSet<Component> filled = new HashSet<Component>();
    static readonly Assembly game = typeof(SmartFoxConnection).Assembly;

    /// <summary>The filler of the scene built last: tests reach the scene's objects through it.</summary>
    public static SceneFiller Current { get; private set; }

    public SceneFiller() { Current = this; }

    /// <summary>Game types whose object is shown from the start; every other screen or dialog starts hidden, as a scene's panels do.</summary>
    public readonly HashSet<Type> Shown = new HashSet<Type>();

    /// <summary>The scene's one instance of a game controller, created on its own root object and filled once.</summary>
    public T Controller<T>() where T : Component { return (T)Controller(typeof(T)); }

    public Component Controller(Type type)
    {
        if (controllers.TryGetValue(type, out var existing)) return existing;
        var go = new GameObject(type.Name, typeof(RectTransform));
        if (!Shown.Contains(type)) go.SetActive(false);
        return Add(go, type);
    }

    /// <summary>Table entry: the object of the scene's instance of a controller (a panel field that names the screen).</summary>
    public Func<Component, object> ObjectOf<T>() where T : Component { return _ => Controller<T>().gameObject; }

    /// <summary>Adds a game component to an object, makes it the scene's instance of its type and fills it.</summary>
    public Component Add(GameObject go, Type type)
    {
        var c = go.GetComponent(type) ?? go.AddComponent(type);
        if (!controllers.ContainsKey(type)) controllers[type] = c;
        Fill(c);
        return c;
    }

    /// <summary>A child object (inactive, as a scene's panels are until shown) carrying the given game components.</summary>
    public GameObject Panel(Component owner, string name, params Type[] components)
    {
        var go = Child(owner.gameObject, name);
        go.SetActive(false);
        foreach (var type in components) Add(go, type);
        return go;
    }

    /// <summary>A prefab asset carrying the given game components, filled like a scene object.</summary>
    public GameObject Prefab(string name, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        foreach (var type in components) Fill(go.GetComponent(type) ?? go.AddComponent(type));
        return Engine.MakePrefab(go);
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public void Fill(Component c)
    {
        if (filled.Add(c)) FillFields(c, c);
    }

    /// <summary>Fills the serialized fields of a component or of a [Serializable] class it holds (Unity creates those too).</summary>
    void FillFields(object target, Component owner)
    {
        for (var type = target.GetType(); type != null && type.Assembly == game; type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector))) continue;
                if (Table.TryGetValue(type.Name + "." + f.Name, out var make)) { f.SetValue(target, make(owner)); continue; }
                var current = f.GetValue(target);
                if (current is Object o && o != null) continue;
                var value = current ?? Make(owner, f.Name, f.FieldType);
                if (value != null && !(value is Object) && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.Assembly == game)
                    FillFields(value, owner);
                if (value != null && current == null) f.SetValue(target, value);
            }
    }

    object Make(Component owner, string name, Type type)
    {
        if (type == typeof(GameObject))
            return name.Contains("Prefab") ? Engine.MakePrefab(new GameObject(name, typeof(RectTransform))) : Inactive(Child(owner.gameObject, name));
        if (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly == game && !type.IsAbstract) return Controller(type);
        if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner.gameObject, name).transform;
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly != game) return Part(Child(owner.gameObject, name), type);
        if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
        if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        {
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType())) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            return Activator.CreateInstance(type);
        if (type.IsClass && type.Assembly == game && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(type);
        return null;
    }

    static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

    /// <summary>An engine or UI component on its own object, with the inner parts a scene's UI control has.</summary>
    public static Component Part(GameObject go, Type type)
    {
        var c = go.GetComponent(type) ?? go.AddComponent(type);
        if (c is UnityEngine.UI.ScrollRect scroll && scroll.content == null)
            scroll.content = (RectTransform)Child(go, "Content").transform;
        return c;
    }

    /// <summary>Table entry: a list of n objects, each made by the maker.</summary>
    public static T[] Many<T>(int n, Func<int, T> make) { return Enumerable.Range(0, n).Select(make).ToArray(); }
}
