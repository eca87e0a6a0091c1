/*
 * Payment contract for the platform: WeChat Pay takes signed order fields, Alipay a single string.
 */
using UnityEngine;

public interface IChannel
{
    //微信支付
    void wxpay(string partnerid, string prepayid, string noncster, string time, string sign,string messageName);
    //支付宝
    void alipay(string alipayInfo);
}
