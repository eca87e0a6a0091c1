/*
 * Bridges payment requests from the game to Android Java plugins. The constructor fetches one
 * plugin instance for WeChat Pay and one for Alipay through static GetInstance calls. The public
 * alipay and wxpay methods pass their string arguments unchanged, through private helpers, to the
 * matching Java method on the stored instance. Construction must succeed before either payment
 * method is called, because both methods use the stored instances.
 */
using UnityEngine;

public class AndroidPay : IChannel {
	private AndroidJavaObject pluginObject;
	private AndroidJavaObject pluginWXObject;

	public AndroidPay()
	{
		AndroidJavaClass pluginClass = new AndroidJavaClass("cn.zalrilix.nuRenYi.WechatClass");
		pluginWXObject = pluginClass.CallStatic<AndroidJavaObject>("GetInstance", "SceneController", "WECHAT_APP_ID"); 
        AndroidJavaClass pluginClass2 = new AndroidJavaClass("cn.zalrilix.nuRenYi.AlipayClass");
        pluginObject = pluginClass2.CallStatic<AndroidJavaObject>("GetInstance", "SceneController");
	}

	/// <summary>
	/// Call plugin
	/// </summary>
	/// <param name="alipayInfo">Order info.</param>
	public  void alipay(string alipayInfo) 
	{
		StartAlipay(alipayInfo);
	}
    

	public void wxpay(string partnerid, string prepayid, string noncster , string time , string sign , string messageName)
	{
		StartWXpay(partnerid, prepayid, noncster, time, sign, messageName);
	}

	private void StartAlipay(string orderInfo)
	{
        pluginObject.Call("Alipay", orderInfo);
	}

	private void StartWXpay( string partnerid, string prepayid, string noncster , string time , string sign , string messageName ) 
	{
		pluginWXObject.Call("WXPay", partnerid, prepayid, noncster, time, sign, messageName);
	}
}
