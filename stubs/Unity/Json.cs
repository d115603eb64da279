// Stand-in for the Unity engine: JsonUtility with Unity's field rules, parsing done by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// For types deriving from UnityEngine.Object this stub lets Newtonsoft.Json try to build a
        /// new instance, whereas Unity's JsonUtility throws ArgumentException and requires
        /// FromJsonOverwrite for such types.
        /// </summary>
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, Settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Settings);

        /// <summary>Unity's rule: public or [SerializeField] instance fields, not [NonSerialized], of a type Unity serializes.</summary>
        internal static bool IsSerializedField(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        internal static bool IsSerializableType(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t) || t == typeof(DateTime) || t == typeof(object)) return false;
            if (!element && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), true);
            if (!element && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], true);
            if (typeof(IEnumerable).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    if (!(t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t)))
                        chain.Insert(0, t);
                return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => IsSerializedField(f) && IsSerializableType(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new NoNullProvider((FieldInfo)member, p.ValueProvider);
                return p;
            }
        }

        /// <summary>Unity never writes null: a null string is "", a null list/array empty, a null class a default one.</summary>
        class NoNullProvider : IValueProvider
        {
            readonly FieldInfo field;
            readonly IValueProvider inner;
            public NoNullProvider(FieldInfo f, IValueProvider i) { field = f; inner = i; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target)
            {
                object v = inner.GetValue(target);
                if (v != null || field.FieldType.IsValueType) return v;
                Type t = field.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                return Activator.CreateInstance(t, true);
            }
        }
    }
}
