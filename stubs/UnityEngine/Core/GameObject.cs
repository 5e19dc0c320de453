// Stand-in for the Unity engine: UnityEngine.GameObject (components, tags, activation, Find).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool keptOnLoad;
        internal bool isPrefabAsset;
        internal bool inScene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, true) { }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), false)
        {
            using (Engine.Suspend())
            {
                foreach (var type in components)
                    if (type != typeof(Transform) && type != typeof(RectTransform)) AddComponent(type);
                Engine.AddToScene(this);
            }
        }

        internal GameObject(string name, bool rect, bool addToScene)
        {
            this.name = name;
            var t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            if (addToScene) Engine.AddToScene(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag is set that is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy => !destroyed && activeSelf_ && !isPrefabAsset && (transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            Engine.ActivationChanged(this, was);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 == typeof(RectTransform)) MakeRectTransform();
                else if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (type == typeof(RectTransform)) { MakeRectTransform(); return transform; }
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.gameObject = this;
            components.Add(comp);
            Engine.ComponentAdded(comp);
            return comp;
        }

        void MakeRectTransform()
        {
            if (transform is RectTransform) return;
            var rect = new RectTransform { gameObject = this };
            rect.TakeOver(transform);
            components[0] = rect;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeSelf_) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // ---- messages ----

        /// <summary>Calls the method on every component that has it; a missing receiver is no error here.</summary>
        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        /// <summary>
        /// The options argument is ignored, so RequireReceiver acts like DontRequireReceiver. Unity
        /// logs an error when no component receives the message.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            foreach (var comp in components.ToList())
            {
                var m = comp.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) continue;
                m.Invoke(comp, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    if (go.transform.parent == null && name.StartsWith(go.name + "/")) { var t = go.transform.Find(name.Substring(go.name.Length + 1)); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                }
                else if (go.name == name) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from
        /// FindGameObjectWithTag. Unity throws for such a tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
    }
}
