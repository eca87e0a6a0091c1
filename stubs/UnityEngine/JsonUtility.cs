// Stand-in for UnityEngine.JsonUtility on Newtonsoft.Json, with Unity's rules: fields only, missing keys keep values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Reuse,
            // A value of the wrong kind leaves the field as it was.
            Error = (sender, e) => { e.ErrorContext.Handled = true; },
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw))
            {
                w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                w.Indentation = 4;
                JsonSerializer.Create(s_Settings).Serialize(w, obj);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            object obj = Cloner.Create(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            if (string.IsNullOrEmpty(json)) return;
            try { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        /// <summary>Serialized fields only (public or [SerializeField]); no properties; nested objects filled in place, lists replaced.</summary>
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Cloner.IsSerializedField(f) && Supported(f.FieldType)) members.Add(f);
                return members;
            }

            static bool Supported(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                // Fields holding engine objects are left out entirely here, where Unity's
                // JsonUtility writes them as instance IDs.
                if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType());
                if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Supported(t.GetGenericArguments()[0]);
                if (t.IsValueType) return Cloner.IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
                return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsValueType) c.DefaultCreator = () => Cloner.Create(objectType);
                return c;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                var f = (FieldInfo)member;
                p.PropertyName = f.Name;
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                Type t = f.FieldType;
                bool collection = t.IsArray || typeof(IList).IsAssignableFrom(t);
                p.ObjectCreationHandling = collection ? ObjectCreationHandling.Replace : ObjectCreationHandling.Reuse;
                p.ValueProvider = new UnityValueProvider(f);
                return p;
            }
        }

        // Unity writes no nulls: "" for strings, an empty object or list for the rest.
        sealed class UnityValueProvider : IValueProvider
        {
            readonly FieldInfo m_Field;

            public UnityValueProvider(FieldInfo field) { m_Field = field; }

            public void SetValue(object target, object value) { m_Field.SetValue(target, value); }

            public object GetValue(object target)
            {
                object v = m_Field.GetValue(target);
                if (v != null) return v;
                Type t = m_Field.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                v = Cloner.Create(t);
                // Reused objects are filled in place, so the new one must sit in the field.
                if (!t.IsValueType) m_Field.SetValue(target, v);
                return v;
            }
        }
    }
}
