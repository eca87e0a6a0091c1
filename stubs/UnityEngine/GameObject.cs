// Stand-in for UnityEngine.GameObject: components, tag, activation, Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        // null for prefab assets; otherwise the scene the object belongs to.
        internal SceneData m_Scene;
        internal bool m_IsAsset;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform)
        {
            m_Name = name;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            Runtime.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)m_Components[0]; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity reports an error for a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(m_Scene); } }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Runtime.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            if (componentType == typeof(RectTransform)) { EnsureRectTransform(); return transform; }
            // Of [RequireComponent], only RectTransform is honoured here, while Unity's
            // AddComponent also adds any other required component that is missing.
            if (NeedsRectTransform(componentType)) EnsureRectTransform();
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            // Unity's AddComponent leaves unassigned Object fields null, while here
            // Placeholders.Fill may first give engine-type fields a new child object, component or
            // instance.
            Placeholders.Fill(c);
            Runtime.ComponentAdded(c);
            return c;
        }

        // UI components live on RectTransforms, as Unity's [RequireComponent(typeof(RectTransform))] makes them.
        static bool NeedsRectTransform(Type t)
        {
            if (t.Namespace == "UnityEngine.UI") return true;
            for (; t != null; t = t.BaseType)
            {
                foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), false))
                    if (rc.m_Type0 == typeof(RectTransform) || rc.m_Type1 == typeof(RectTransform) || rc.m_Type2 == typeof(RectTransform)) return true;
                if (t.Name == "Canvas" && t.Namespace == "UnityEngine") return true;
            }
            return false;
        }

        internal void EnsureRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyFrom(old);
            rt.m_Parent = old.m_Parent;
            if (!ReferenceEquals(old.m_Parent, null))
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            old.m_Children.Clear();
            m_Components[0] = rt;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.GetType().Name == type && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            // As Unity: the object it is called on is searched even when inactive; its children only when active.
            T own = GetComponent<T>();
            if (own != null) return own;
            if (!includeInactive && !activeInHierarchy) return default(T);
            foreach (Transform child in transform.m_Children)
            {
                if (!includeInactive && !child.m_GameObject.activeSelf) continue;
                T found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            foreach (Transform child in go.transform.m_Children) CollectInChildren(child.m_GameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Messages.FindWithArgument(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Messages.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject root in Runtime.SceneRootList())
            {
                GameObject g = FindIn(root, parts, rooted);
                if (g != null) return g;
            }
            return null;
        }

        static GameObject FindIn(GameObject go, string[] parts, bool rootOnly)
        {
            if (!go.activeInHierarchy) return null;
            if (go.m_Name == parts[0])
            {
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && !ReferenceEquals(t, null); i++) t = t.FindChild(parts[i], true);
                if (!ReferenceEquals(t, null) && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            if (rootOnly) return null;
            foreach (Transform child in go.transform.m_Children)
            {
                GameObject g = FindIn(child.m_GameObject, parts, false);
                if (g != null) return g;
            }
            return null;
        }

    }
}
