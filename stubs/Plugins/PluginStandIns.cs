// Stand-in for the Android plugin set-up: registers the Java plugin stand-ins with the engine stand-in.
using UnityEngine;

public static class PluginStandIns
{
    public static void RegisterAll()
    {
        EngineHost.RegisterPlugin("cn.zalrilix.nuRenYi.WechatClass", new PaymentPlugin());
        EngineHost.RegisterPlugin("cn.zalrilix.nuRenYi.AlipayClass", new PaymentPlugin());
        EngineHost.RegisterPlugin("com.kakeragames.unimgpicker.Picker", new PickerPlugin());
    }
}
