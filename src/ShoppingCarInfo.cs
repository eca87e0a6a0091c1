/*
 * Response envelope for the shopping cart. The result is a list of cart entries, each with sticker
 * and signature options, a fabric id, size, quantity, screenshots, style JSON and the related
 * model data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShoppingCarData  {
	public string action;
	public string e_msg;
	public string msg;
	public List<ShoppingCarInfoData> result;
	public int status;
}

[Serializable]
public class ShoppingCarInfoData  {
	public int id;
	public int ifChartlet;
	public int chartletId;
	public int chartletSeat;
    public int chartletWay;
	public int ifSignature;
	public int modelId;
	public int quantity;
	public string screenshotFront;
	public string screenshotVerso;
	public int shellFabricId;
	public string signatureLocation;
	public string signatureName;
	public string signatureStyle;
	public string size;	
	public int status;
	public string styleJson;
	public ModelServerInfoData model3dModel;
}
