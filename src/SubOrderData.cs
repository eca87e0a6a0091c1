/*
 * Envelope with only a status and one sub-order. SubOrderData repeats many OrderModelInfo fields,
 * adds chartletWay, createTime and userId, and keeps trackingNumber as a string.
 */
using System;

[Serializable]
public class SubOrderResultData
{
	public int status;
	public SubOrderData result;
}

[Serializable]
public class SubOrderData
{
	public int id;
	public string aggregateAmount;
	public int quantity;
	public string trackingNumber;
	public int modelId;
	public string styleJson;
	public string size;
	public string name;
    public int ifComment;
    public string theAmountActuallyPaid;
    public int chartletId;
    public string chartletPicture;
    public string chartletSeat;
    public int chartletWay;
    public string createTime;
    public int ifChartlet;
    public int ifSignature;
    public int indentMainId;
    public string preview;
    public string screenshotFront;
    public string screenshotVerso;
    public int shellFabricId;
    public string shellFabricPicture;
    public string signatureLocation;
    public string signatureName;
    public string signatureStyle;
    public int userId;
}
