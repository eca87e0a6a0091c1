/*
 * Serializable order data. OrderInfo describes a main order with payment, shipping and receipt
 * fields plus its list of OrderModelInfo sub-items. The envelope classes wrap one order, a list of
 * orders, or a payment result that pairs Alipay and WeChat Pay data with the created order. Field
 * names serve as the serialized keys, so renaming a field breaks its match with the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrderInfo {
	public int id;
    /// <summary>
    /// These whether fields are ints, not bools, so the data holds them as numbers.
    /// </summary>
    public int whetherConfirmReceipt;
    public int whetherPayment;
    public int whetherShipments;
	public string aggregateAmount;
	public int quantity;
	public string trackingNumber;
	public string shipmentsTime;
	public string paymentTime;
	public string createTime;
	public string confirmReceiptTime;
	public string orderReference;
	public int modelId;
	public string styleJson;
	public string areas;
	public string cities;
	public string size;
	public string name;
    public int ifShow;
    public int ifComment;
	public string consignee;
	/// <summary>
	/// The long field name is kept because it has to match the serialized key for the sub-order
	/// list.
	/// </summary>
	public List<OrderModelInfo> customizationAppIndentSubsidiarySyrevikModels;
	public string detailedAddress;
	public string remark;
	public string theAmountActuallyPaid;
	public string screenshot1;
}

[Serializable]
public class OrderModelInfo {
	public string aggregateAmount;
	public int chartletId;
	public string chartletPicture;
	public string chartletSeat;
	public int id;
	public int ifChartlet;
	public int ifComment;
	public int ifSignature;
	public int indentMainId;
	public int modelId;
	public string name;
	public string preview;
	public int quantity;
	public string screenshotFront;
	public string screenshotVerso;
	public string shellFabricPicture;
	public int shellFabricId;
	public string signatureLocation;
	public string signatureName;
	public string signatureStyle;
	public string size;
	public int status;
	public string styleJson;
	public string theAmountActuallyPaid;
	/// <summary>
	/// Here trackingNumber is an int, while OrderInfo declares it as a string.
	/// </summary>
	public int trackingNumber;
}

[Serializable]
public class OrderInfoData {
	public string action;
	public string e_msg;
	public string msg;
	public OrderInfo result;
	public int status;
}
	
[Serializable]
public class ShoppingOrderInfoData
{
	public string action;
	public string e_msg;
	public string msg;
	public ShopOrderInfo result;
	public int status;
}

[Serializable]
public class ShopOrderInfo{
    /// <summary>
    /// aliPay is a single string, while wxPay is a structured WXPayResult; both arrive in this one
    /// result.
    /// </summary>
    public string aliPay;
    public WXPayResult wxPay;
    public OrderInfo indentModel;
}


[Serializable]
public class OrderInfoList {
	public string action;
	public string e_msg;
	public string msg;
	public List<OrderInfo> result;
	public int status;
	public int modelId;
}

[Serializable]
public class OrderModelInfoData  { 
	public string previewName;
	public string [] textures;
	public string [] clothItems;
	public List<string> details;
	public bool active;
}
