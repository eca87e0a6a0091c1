/*
 * Payment response envelope whose result carries an Alipay string and the WeChat Pay fields, such
 * as partner, prepay, nonce, timestamp and signature.
 */
using System;

[Serializable]
public class PayData
{
	public string action;
	public string e_msg;
	public string msg;
	public PayResultData result;
	public int status;
}
	
[Serializable]
public class PayResultData
{
	public WXPayResult wxPay;
	public string aliPay;
}

[Serializable]
public class WXPayResult
{
	public string package;
	public string appid;
	public string sign;
	public string partnerid;
	public string prepayid;
	public string noncestr;
	public string timestamp;
}
