// Stand-in for UnitySendMessage's delivery: a Java plugin's answer reaches its GameObject on a later frame.
using UnityEngine;

public class PluginReply : MonoBehaviour
{
    string target;
    string method;
    string arg;

    /// <summary>Sends method(arg) to the GameObject named target at the start of the next frame.</summary>
    public static void Send(string target, string method, string arg)
    {
        PluginReply reply = new GameObject("PluginReply").AddComponent<PluginReply>();
        reply.target = target;
        reply.method = method;
        reply.arg = arg;
    }

    void Start()
    {
        Destroy(gameObject);
        EngineHost.SendMessage(target, method, arg);
    }
}
