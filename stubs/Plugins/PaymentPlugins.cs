// Stand-in for the Java payment wrappers cn.zalrilix.nuRenYi.WechatClass and AlipayClass: billing is not rebuilt, every payment stays unpaid.
using UnityEngine;

public class PaymentPlugin : IAndroidPlugin
{
    /// <summary>The text SceneController.PayResult shows: the payment did not go through.</summary>
    public const string NotPaid = "支付未完成";

    /// <summary>What GetInstance hands out: the GameObject that receives the result.</summary>
    class Instance
    {
        public string gameObjectName;
    }

    /// <summary>GetInstance(gameObjectName, ...) returns the payment object.</summary>
    public object CallStatic(string method, object[] args)
    {
        if (method == "GetInstance")
        {
            return new Instance { gameObjectName = (string)args[0] };
        }
        return null;
    }

    /// <summary>WXPay(...) / Alipay(...) answer PayResult with the not-paid text.</summary>
    public object Call(object instance, string method, object[] args)
    {
        if (method == "WXPay" || method == "Alipay")
        {
            PluginReply.Send(((Instance)instance).gameObjectName, "PayResult", NotPaid);
        }
        return null;
    }
}
