// Stand-in for the Unity engine: Component, Behaviour (enabled) and MonoBehaviour (messages, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true, awoken, started, live;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Refresh();
            }
        }

        public bool isActiveAndEnabled => live;

        /// <summary>Awake once the object is active; OnEnable/OnDisable when the live state changes; coroutines die when the object goes inactive.</summary>
        internal void Refresh()
        {
            if (destroyed || go == null || !go.registered || Engine.deferring) return;
            if (!awoken && go.activeInHierarchy)
            {
                awoken = true;
                Engine.behaviours.Add(this);
                Engine.Send(this, "Awake");
            }
            bool want = awoken && !destroyed && enabledField && go.activeInHierarchy;
            if (want && !live)
            {
                live = true;
                Engine.Send(this, "OnEnable");
            }
            else if (!want && live)
            {
                live = false;
                Engine.Send(this, "OnDisable");
            }
            if (!go.activeInHierarchy) Engine.StopCoroutines(this, null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy)
            {
                Console.Error.WriteLine($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

        /// <summary>
        /// This stub writes to the standard output, whereas Unity's print goes through Debug.Log to
        /// the engine's log.
        /// </summary>
        public static void print(object message) => Console.WriteLine(message);
    }
}
