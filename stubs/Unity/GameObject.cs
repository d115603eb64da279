// Stand-in for the Unity engine: UnityEngine.GameObject (components, activation, hierarchy lookups).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad, registered;
        bool selfActive = true;

        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.go = this;
            components.Add(transform);
            if (register)
            {
                Register();
                Refresh();
            }
        }

        #region Activation
        public bool activeSelf { get => selfActive; internal set => selfActive = value; }
        public bool activeInHierarchy => registered && !destroyed && ActiveChain();
        internal bool ActiveChain() => selfActive && (transform.parentT == null || transform.parentT.go.ActiveChain());

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Refresh();
        }

        internal void Register()
        {
            registered = true;
            Engine.Objects.Add(this);
            foreach (var c in transform.children) c.go.Register();
        }

        /// <summary>Brings every behaviour of this subtree in line with its active state (Awake, OnEnable, OnDisable).</summary>
        internal void Refresh()
        {
            if (!registered || destroyed || Engine.deferring) return;
            foreach (var c in components.ToArray())
                if (c is Behaviour b) b.Refresh();
            foreach (var child in transform.children.ToArray()) child.go.Refresh();
        }
        #endregion

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || (type == typeof(RectTransform) && transform is RectTransform)) return transform;
            if (type == typeof(RectTransform))
            {
                var r = new RectTransform { go = this };
                r.TakeOver(transform);
                transform = r;
                components[0] = r;
                return r;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b) b.Refresh();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).ToArray();

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain()) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var child in transform.children.ToArray())
                foreach (var c in child.go.InChildren(type, includeInactive)) yield return c;
        }

        /// <summary>
        /// Inactive parents are searched here too, and there is no includeInactive overload, unlike
        /// Unity, whose GetComponentInParent by default returns components only from active
        /// GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
                if (t.go.GetComponent(typeof(T)) is Component c) return (T)(object)c;
            return default;
        }
        #endregion
    }
}
