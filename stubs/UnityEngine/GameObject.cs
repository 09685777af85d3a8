// Stand-in for the Unity engine (UnityEngine): GameObject, a named node of the scene hierarchy that
// carries components. A placeholder prefab (missing art) answers GetComponent<T> with a new T.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool isAsset;
        internal bool placeholder;
        internal bool keptOnLoad;
        private Transform transform_;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.buildingAsset;
            transform_ = new Transform();
            Attach(transform_);
            Engine.Register(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get { return transform_; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy { get { return activeSelf_ && (transform_.parent == null || transform_.parent.gameObject.activeInHierarchy); } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void Attach(Component c)
        {
            c.gameObject_ = this;
            components.Add(c);
        }

        internal void ReplaceTransform(RectTransform rect)
        {
            var old = transform_;
            rect.CopyFrom(old);
            components[components.IndexOf(old)] = rect;
            rect.gameObject_ = this;
            transform_ = rect;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform_ is RectTransform)) ReplaceTransform(new RectTransform());
                return transform_;
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
            // A placeholder object with no matching component gets a new one added and returned,
            // where Unity would give null; an interface or abstract type still gives null.
            if (found == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                found = AddComponent(type);
            return found;
        }

        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
            return found == null && placeholder ? GetComponent<T>() : found;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.components.FirstOrDefault(x => !x.destroyed && x is T);
                if (c != null) return (T)(object)c;
            }
            return placeholder ? GetComponent<T>() : default(T);
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, activeInHierarchy);
        }

        /// <summary>
        /// The options argument is ignored, so a message that no component handles passes silently,
        /// whereas Unity logs an error under RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) Engine.CallMessage(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split(new[] { '/' }, 2);
                var root = Engine.Objects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                var t = root != null ? root.transform.Find(parts[1]) : null;
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return Engine.Objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined gives null here, and an empty array in the plural form below,
        /// unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.Objects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
