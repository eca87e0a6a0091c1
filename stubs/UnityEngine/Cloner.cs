// Stand-in for Unity's Instantiate: deep copy of a GameObject tree with references inside the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static bool IsEngineType(Type t) { return t.Assembly == s_Engine; }

        /// <summary>A field Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            if (IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        static bool IsBookkeeping(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject;
            if (ReferenceEquals(srcRoot, null) && original is Component oc) srcRoot = oc.m_GameObject;
            if (ReferenceEquals(srcRoot, null))
            {
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject dstRoot;
            Runtime.s_Suspend++;
            try
            {
                dstRoot = CloneTree(srcRoot, map, pairs);
                dstRoot.m_Name = srcRoot.m_Name + "(Clone)";
                foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
                if (!ReferenceEquals(parent, null)) dstRoot.transform.SetParent(parent, worldPositionStays);
            }
            finally { Runtime.s_Suspend--; }
            Runtime.RefreshTree(dstRoot);
            if (original is GameObject) return dstRoot;
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.m_Name, src.transform is RectTransform);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.transform.CopyFrom(src.transform);
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                Component c = src.m_Components[i];
                if (c.m_Destroyed) continue;
                Component nc = (Component)Create(c.GetType());
                nc.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                Runtime.ComponentAdded(nc);
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject dc = CloneTree(child.m_GameObject, map, pairs);
                dc.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(dc.transform);
            }
            return dst;
        }

        internal static object Create(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // Engine components: every field; project scripts: the fields Unity serializes.
        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            CopyFields(src, dst, map);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !IsBookkeeping(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(DeclaredFields))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (!engine && (!IsSerializedField(f) || !IsSerializableType(f.FieldType))) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            // A null reference stays null in the copy, while Unity's serializer gives a null field
            // of a plain [Serializable] class a new default instance when it copies a script.
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Type || v is MemberInfo) return v;
            object mapped;
            // Through this map, an array, list or serializable instance reached twice gets one
            // shared copy, whereas Unity's serializer gives each field its own separate copy
            // except in [SerializeReference] fields.
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (v is Delegate d) return RemapDelegate(d, map);
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(CloneValue(e, map));
                return nl;
            }
            if (IsEngineType(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly))
            {
                object copy = Create(t);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate inv in d.GetInvocationList())
            {
                Delegate n = inv;
                object target;
                if (inv.Target != null && map.TryGetValue(inv.Target, out target))
                {
                    try { n = Delegate.CreateDelegate(d.GetType(), target, inv.Method); }
                    catch (ArgumentException) { n = inv; }
                }
                result = Delegate.Combine(result, n);
            }
            return result;
        }
    }

    internal static class Placeholders
    {
        [ThreadStatic] static int s_Depth;

        /// <summary>Gives each null serialized field of an engine type a placeholder, as a scene file would fill it.</summary>
        internal static void Fill(Component c)
        {
            if (!EngineHost.Placeholders || s_Depth > 2) return;
            s_Depth++;
            try
            {
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Cloner.DeclaredFields))
                    {
                        if (!Cloner.IsSerializedField(f)) continue;
                        Type ft = f.FieldType;
                        if (!typeof(Object).IsAssignableFrom(ft) || !Cloner.IsEngineType(ft) || ft.IsAbstract) continue;
                        if (ft == typeof(Object) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) continue;
                        if (!ReferenceEquals(f.GetValue(c), null)) continue;
                        object value = Make(c, f.Name, ft);
                        if (value != null) f.SetValue(c, value);
                    }
                }
            }
            finally { s_Depth--; }
        }

        static object Make(Component owner, string name, Type ft)
        {
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                bool rect = owner.transform is RectTransform || ft == typeof(RectTransform);
                var child = new GameObject(name, rect);
                child.transform.SetParent(owner.transform, false);
                if (ft == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(ft)) return child.transform;
                return child.AddComponent(ft);
            }
            try
            {
                Object o = null;
                ConstructorInfo ints = null;
                foreach (ConstructorInfo ci in ft.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] ps = ci.GetParameters();
                    if (ps.Length == 0) { o = (Object)ci.Invoke(null); break; }
                    if (ints == null && Array.TrueForAll(ps, p => p.ParameterType == typeof(int))) ints = ci;
                }
                if (o == null && ints != null)
                {
                    var args = new object[ints.GetParameters().Length];
                    for (int i = 0; i < args.Length; i++) args[i] = 2;
                    o = (Object)ints.Invoke(args);
                }
                if (o == null) o = (Object)RuntimeHelpers.GetUninitializedObject(ft);
                o.name = name;
                return o;
            }
            catch (Exception e)
            {
                Debug.LogWarning("No placeholder for " + ft.Name + " " + name + ": " + e.Message);
                return null;
            }
        }
    }
}
