// Stand-in for AndroidJavaClass / AndroidJavaObject: calls go to the plugin registered for the Java class.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static readonly Dictionary<string, IAndroidPlugin> s_Plugins = new Dictionary<string, IAndroidPlugin>();

        internal readonly IAndroidPlugin m_Plugin;
        internal readonly object m_Instance;
        readonly string m_ClassName;

        internal AndroidJavaObject(string className, IAndroidPlugin plugin, object instance)
        {
            m_ClassName = className;
            m_Plugin = plugin;
            m_Instance = instance;
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Plugin = Plugin(className);
            m_Instance = m_Plugin.CallStatic("<init>", args ?? new object[0]);
        }

        internal static IAndroidPlugin Plugin(string className)
        {
            IAndroidPlugin p;
            // An unregistered class name raises a plain Exception in this stub, where Unity raises
            // AndroidJavaException for a missing Java class.
            if (!s_Plugins.TryGetValue(className, out p)) throw new Exception("java.lang.ClassNotFoundException: " + className);
            return p;
        }

        public void Call(string methodName, params object[] args) { m_Plugin.Call(m_Instance, methodName, args ?? new object[0]); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Convert<ReturnType>(m_Plugin.Call(m_Instance, methodName, args ?? new object[0]));
        }

        public void CallStatic(string methodName, params object[] args) { m_Plugin.CallStatic(methodName, args ?? new object[0]); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Convert<ReturnType>(m_Plugin.CallStatic(methodName, args ?? new object[0]));
        }

        // An object the plugin answers is handed back wrapped, as Java objects are.
        ReturnType Convert<ReturnType>(object value)
        {
            if (value == null) return default(ReturnType);
            if (typeof(ReturnType) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject))
                return (ReturnType)(object)new AndroidJavaObject(m_ClassName, m_Plugin, value);
            return (ReturnType)value;
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, where Dispose releases the Java object reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, Plugin(className), null) { }
    }
}
