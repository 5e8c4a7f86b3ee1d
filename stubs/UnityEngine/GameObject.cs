// Plain stand-in for the Unity engine: GameObject (components, activation, lookups, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // Assets (made while a registered prefab is built) get no life cycle and are in no scene.
        internal readonly bool isAsset;
        internal bool dontDestroyOnLoad, dying;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.buildingPrefab;
            var t = new Transform();
            t.owner = this;
            this.components.Add(t);
            transform = t;
            if (!isAsset) Engine.roots.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal void SetActiveField(bool value) { active = value; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = Attach(type);
            if (c is MonoBehaviour b) Engine.RefreshBehaviour(b);
            return c;
        }

        // Adds a component without life cycle. UI components (their classes carry
        // [RequireComponent(typeof(RectTransform))]) and RectTransform itself turn the transform into a RectTransform.
        internal Component Attach(Type type)
        {
            bool rect = type == typeof(RectTransform);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                rect |= r.m_Type0 == typeof(RectTransform);
            if (rect && !(transform is RectTransform)) MakeRect();
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        void MakeRect()
        {
            var old = transform;
            var rt = new RectTransform { owner = this };
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentTransform = old.parentTransform;
            rt.children.AddRange(old.children);
            foreach (var c in rt.children) c.parentTransform = rt;
            if (old.parentTransform is not null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
            components[0] = rt;
            transform = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            if (!Engine.SendAll(this, methodName, value)) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // "/Root/Child" starts at a scene root; "A/B" starts at any object named A; a plain name matches anywhere.
        public static GameObject Find(string name)
        {
            bool anchored = name.StartsWith("/");
            var parts = (anchored ? name.Substring(1) : name).Split('/', 2);
            foreach (var go in anchored ? new List<GameObject>(Engine.roots) : Engine.All())
            {
                if (go.name != parts[0]) continue;
                var t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                if (t is not null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub; Unity throws a UnityException for
            // an undefined tag.
            foreach (var go in Engine.All()) if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            // An undefined tag gives an empty array here, while Unity throws a UnityException.
            foreach (var go in Engine.All()) if (go.tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }
    }
}
