// Stand-in for the Unity engine: UnityEvent with persistent calls (from prefab data) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;   // JSON text of the argument, null = none
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> listeners;

        /// <summary>Host side (prefab loader): a call set up in data, run by name on the target's components (then the GameObject) before runtime listeners.</summary>
        public void AddPersistentCall(Object target, string method, object arg)
        {
            string json = arg == null ? null : arg is JToken j ? j.ToString(Newtonsoft.Json.Formatting.None) : Newtonsoft.Json.JsonConvert.SerializeObject(arg);
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = method, argument = json });
        }

        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        protected void Add(Delegate d) => (listeners ??= new List<Delegate>()).Add(d);
        protected void Remove(Delegate d) => listeners?.Remove(d);
        public void RemoveAllListeners() => listeners?.Clear();

        protected void InvokeAll(bool hasValue, object value, Action<Delegate> run)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToList())
                InvokePersistent(call, hasValue, value);
            if (listeners != null)
                foreach (Delegate d in listeners.ToList())
                    run(d);
        }

        static void InvokePersistent(PersistentCall call, bool hasValue, object value)
        {
            if (call.target == null) return;
            var targets = new List<object>();
            GameObject go = call.target as GameObject ?? (call.target as Component)?.gameObject;
            // Unity binds each persistent call to the exact object and method chosen in the
            // editor, while this stub searches by method name across the component, its
            // GameObject's components and the GameObject.
            if (call.target is Component) targets.Add(call.target);
            if (go != null) { targets.AddRange(go.GetComponents<Component>()); targets.Add(go); }
            else targets.Add(call.target);
            int wanted = call.argument != null || hasValue ? 1 : 0;
            foreach (object t in targets)
            {
                MethodInfo[] ms = t.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == call.methodName && !m.IsGenericMethod && m.GetParameters().Length <= 1).OrderBy(m => Math.Abs(m.GetParameters().Length - wanted)).ToArray();
                if (ms.Length == 0) continue;
                ParameterInfo[] ps = ms[0].GetParameters();
                object[] args = ps.Length == 0 ? new object[0] : new[] { call.argument != null ? JToken.Parse(call.argument).ToObject(ps[0].ParameterType) : hasValue ? Convert(value, ps[0].ParameterType) : null };
                if (ps.Length == 1 && args[0] == null && ps[0].ParameterType.IsValueType) args[0] = Activator.CreateInstance(ps[0].ParameterType);
                ms[0].Invoke(t, args);
                return;
            }
            Debug.LogWarning("UnityEvent: no method " + call.methodName + " on " + call.target.name);
        }

        static object Convert(object arg, Type t)
        {
            if (arg == null || t.IsInstanceOfType(arg)) return arg;
            return System.Convert.ChangeType(arg, t, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => InvokeAll(false, null, d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(true, arg0, d => ((UnityAction<T0>)d)(arg0));
    }
}
