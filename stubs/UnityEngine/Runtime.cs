// Stand-in for Unity's player loop: object registry, life-cycle messages, destroy queue, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
        internal int handle;
        internal bool isLoaded = true;
    }

    internal static class Runtime
    {
        internal static int s_FrameCount;
        internal static bool s_InFrame;
        // >0 while a prefab builder runs: new objects are assets, outside the scene.
        internal static int s_BuildingPrefab;
        // >0 while Instantiate copies a tree: no messages until it is complete.
        internal static int s_Suspend;
        internal static SceneData s_BuildingScene;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<GameObject> s_Assets = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();

        internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
        internal static SceneData s_ActiveScene;
        static readonly SceneData s_DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, handle = -1 };
        static int s_NextHandle = 1;

        internal static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>(StringComparer.Ordinal);
        internal static readonly List<string> s_SceneOrder = new List<string> { "MainView" };
        static readonly List<Action> s_SceneOps = new List<Action>();

        static Runtime()
        {
            s_ActiveScene = new SceneData { name = "MainView", buildIndex = 0, handle = s_NextHandle++ };
            s_Scenes.Add(s_ActiveScene);
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            if (s_BuildingPrefab > 0) { go.m_IsAsset = true; s_Assets.Add(go); }
            else { go.m_Scene = s_BuildingScene ?? s_ActiveScene; s_Objects.Add(go); }
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (ReferenceEquals(mb, null) || c.m_GameObject.m_IsAsset) return;
            if (!mb.m_Registered) { mb.m_Registered = true; s_Behaviours.Add(mb); }
            RefreshComponent(c);
        }

        // The child takes the parent's kind (asset or scene object) and scene.
        internal static void Reparented(GameObject child, GameObject parent)
        {
            if (child.m_IsAsset == parent.m_IsAsset && child.m_Scene == parent.m_Scene) return;
            foreach (GameObject g in Tree(child))
            {
                if (g.m_IsAsset != parent.m_IsAsset)
                {
                    if (parent.m_IsAsset) { s_Objects.Remove(g); s_Assets.Add(g); }
                    else { s_Assets.Remove(g); s_Objects.Add(g); }
                    g.m_IsAsset = parent.m_IsAsset;
                    foreach (Component c in g.m_Components)
                    {
                        var mb = c as MonoBehaviour;
                        if (ReferenceEquals(mb, null)) continue;
                        if (g.m_IsAsset) s_Behaviours.Remove(mb);
                        else if (!mb.m_Registered) { mb.m_Registered = true; s_Behaviours.Add(mb); }
                    }
                }
                g.m_Scene = parent.m_Scene;
            }
        }

        internal static void MoveToDontDestroy(GameObject go)
        {
            GameObject root = go.transform.root.m_GameObject;
            if (root.m_IsAsset) return;
            foreach (GameObject g in Tree(root)) g.m_Scene = s_DontDestroyScene;
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject>();
            AddTree(root, list);
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.transform.m_Children) AddTree(c.m_GameObject, list);
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (GameObject g in s_Objects.ToArray())
                if (!g.m_Destroyed) yield return g;
        }

        internal static List<GameObject> SceneRootList()
        {
            var roots = new List<GameObject>();
            foreach (GameObject g in s_Objects)
                if (!g.m_Destroyed && ReferenceEquals(g.transform.m_Parent, null)) roots.Add(g);
            return roots;
        }

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject g in SceneRootList())
            {
                if (ReferenceEquals(g, go)) return i;
                if (g.m_Scene == go.m_Scene) i++;
            }
            return 0;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactiveAndAssets)
        {
            var sources = new List<GameObject>(s_Objects);
            if (includeInactiveAndAssets) sources.AddRange(s_Assets);
            foreach (GameObject g in sources)
            {
                if (g.m_Destroyed || (!includeInactiveAndAssets && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- life cycle ----

        /// <summary>Delivers Awake / OnEnable / OnDisable as the component's state now asks.</summary>
        internal static void RefreshComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (ReferenceEquals(mb, null) || s_Suspend > 0 || mb.m_Destroyed) return;
            GameObject go = mb.m_GameObject;
            if (go.m_IsAsset || go.m_Dying || mb.m_Dying) return;
            if (!mb.m_Awoken && go.activeInHierarchy)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed) return;
            }
            bool shouldEnable = mb.m_Enabled && go.activeInHierarchy && mb.m_Awoken;
            if (shouldEnable && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!shouldEnable && mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
            if (!go.activeInHierarchy) Coroutines.StopAll(mb);
        }

        internal static void RefreshTree(GameObject root)
        {
            if (s_Suspend > 0 || root.m_IsAsset || root.m_Destroyed) return;
            foreach (GameObject g in Tree(root))
                foreach (Component c in g.m_Components.ToArray())
                    RefreshComponent(c);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            obj.m_DestroyPending = true;
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            var go = o as GameObject;
            if (!ReferenceEquals(go, null))
            {
                List<GameObject> tree = Tree(go);
                foreach (GameObject g in tree) g.m_Dying = true;
                if (!go.m_IsAsset)
                {
                    foreach (GameObject g in tree)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb && mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Messages.Send(mb, "OnDisable"); }
                    foreach (GameObject g in tree)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
                }
                Transform t = go.transform;
                if (!ReferenceEquals(t.m_Parent, null)) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
                foreach (GameObject g in tree)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
                Purge();
                return;
            }
            var comp = o as Component;
            if (!ReferenceEquals(comp, null))
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                comp.m_Dying = true;
                if (comp is MonoBehaviour mb && !comp.m_GameObject.m_IsAsset)
                {
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Messages.Send(mb, "OnDisable"); }
                    if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                    Coroutines.StopAll(mb);
                }
                comp.m_GameObject.m_Components.Remove(comp);
                comp.m_Destroyed = true;
                Purge();
                return;
            }
            o.m_Destroyed = true;
        }

        static void Purge()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Assets.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        static void ProcessDestroyQueue()
        {
            var due = new List<Object>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value <= Time.s_Time + 1e-6)
                {
                    due.Add(s_DestroyQueue[i].Key);
                    s_DestroyQueue.RemoveAt(i--);
                }
            }
            foreach (Object o in due) DestroyNow(o);
        }

        // ---- scenes ----

        internal static int BuildIndexOf(string sceneName)
        {
            int i = s_SceneOrder.IndexOf(sceneName);
            return i;
        }

        internal static AsyncOperation QueueLoad(string sceneName, bool single)
        {
            Action build;
            if (!s_SceneBuilders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            s_SceneOps.Add(() =>
            {
                if (single)
                    foreach (SceneData s in s_Scenes.ToArray()) UnloadNow(s);
                var scene = new SceneData { name = sceneName, buildIndex = BuildIndexOf(sceneName), handle = s_NextHandle++ };
                s_Scenes.Add(scene);
                if (single || s_ActiveScene == null) s_ActiveScene = scene;
                SceneData previous = s_BuildingScene;
                s_BuildingScene = scene;
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { s_BuildingScene = previous; }
                op.SetDone();
            });
            return op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            if (scene == null || !s_Scenes.Contains(scene)) { Debug.LogError("Scene to unload is invalid"); return null; }
            if (s_Scenes.Count <= 1) { Debug.LogError("Unloading the last loaded scene is not supported"); return null; }
            var op = new AsyncOperation();
            s_SceneOps.Add(() =>
            {
                UnloadNow(scene);
                op.SetDone();
            });
            return op;
        }

        static void UnloadNow(SceneData scene)
        {
            if (!s_Scenes.Contains(scene)) return;
            foreach (GameObject root in SceneRootList())
                if (root.m_Scene == scene) DestroyNow(root);
            scene.isLoaded = false;
            s_Scenes.Remove(scene);
            if (s_ActiveScene == scene) s_ActiveScene = s_Scenes.Count > 0 ? s_Scenes[0] : null;
        }

        // ---- frame ----

        internal static void Frame()
        {
            s_InFrame = true;
            s_FrameCount++;
            try
            {
                Input.BeginFrame();
                if (s_SceneOps.Count > 0)
                {
                    Action[] ops = s_SceneOps.ToArray();
                    s_SceneOps.Clear();
                    foreach (Action op in ops) op();
                }
                StartPhase();
                // No FixedUpdate phase runs in this frame, so FixedUpdate methods are never
                // called. Unity's player loop calls them at the fixed timestep before Update.
                UpdatePhase("Update");
                Coroutines.Run(false);
                UpdatePhase("LateUpdate");
                // OnGUI is sent once per frame, like an update. Unity calls it several times per
                // frame, once for each GUI event such as layout and repaint.
                UpdatePhase("OnGUI");
                Coroutines.Run(true);
                ProcessDestroyQueue();
            }
            finally
            {
                Time.s_Time += EngineHost.FrameTime;
                s_InFrame = false;
            }
        }

        static void StartPhase()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    object r = Messages.Send(mb, "Start");
                    if (r is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                }
                if (!any) return;
            }
        }

        static void UpdatePhase(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                if (Messages.Find(mb.GetType(), message) == null) continue;
                Messages.Send(mb, message);
            }
        }

        internal static bool Busy()
        {
            return s_SceneOps.Count > 0 || EngineHost.PendingRequests > 0 || Coroutines.AnyBusy();
        }
    }

    /// <summary>Finds and calls messages (private parameterless methods) by reflection.</summary>
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            byName[name] = m;
            return m;
        }

        internal static MethodInfo FindWithArgument(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            }
            return null;
        }

        internal static object Send(Component target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            return m == null ? null : Invoke(target, m, null);
        }

        /// <summary>Calls the method; an exception is logged and does not stop the caller, as in Unity.</summary>
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }
}
