// Stand-in for UnityEngine.Object: names, "fake null" after Destroy, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        internal string m_Name = "";
        int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
        // Destruction has taken effect: the object compares equal to null from now on.
        internal bool m_Destroyed;
        // Destroy was called; it takes effect at the end of the frame.
        internal bool m_DestroyPending;
        // OnDisable/OnDestroy are being delivered: no more Awake/OnEnable.
        internal bool m_Dying;

        /// <summary>
        /// A destroyed object still returns its last name here, and setting the name still works.
        /// Unity throws MissingReferenceException when name is read or set on a destroyed object.
        /// </summary>
        public string name
        {
            get
            {
                var c = this as Component;
                if (!ReferenceEquals(c, null) && !ReferenceEquals(c.m_GameObject, null)) return c.m_GameObject.m_Name;
                return m_Name;
            }
            set
            {
                var c = this as Component;
                if (!ReferenceEquals(c, null) && !ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Name = value;
                else m_Name = value;
            }
        }


        public int GetInstanceID() { return m_InstanceId; }

        internal Object ShallowClone()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = copy.m_DestroyPending = copy.m_Dying = false;
            return copy;
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (ReferenceEquals(other, null) || !ReferenceEquals(o, null)) return this == o;
            return false;
        }

        /// <summary>
        /// This returns the runtime's identity hash, not the instance ID that Unity's GetHashCode
        /// returns. Equal objects still hash alike, because equality here is reference identity.
        /// </summary>
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Runtime.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so prefabs from the builders and other
        /// assets are destroyed like scene objects. Unity refuses to destroy an asset unless that
        /// argument is true, and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Runtime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component c) go = c.gameObject;
            if (!IsNull(go)) Runtime.MoveToDontDestroy(go);
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false); }

        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false); }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Cloner.Instantiate(original, null, false);
            Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (!ReferenceEquals(t, null)) { t.position = position; t.rotation = rotation; }
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Runtime.FindObjects(type, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Runtime.FindObjects(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Runtime.FindObjects(type, false)).ToArray(); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }
}
