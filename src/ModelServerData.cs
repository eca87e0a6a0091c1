/*
 * Response envelope whose result describes one model with its price and status.
 */
using System;
using UnityEngine;

[Serializable]
public class ModelServerData {
	public string action;
	public string e_msg;
	public string msg;
	public ModelServerInfoData result;
	public int status;
}

[Serializable]
public class ModelServerInfoData {
    public int createTime;
	public string describe;
	public int id;
	public string model;
	public string name;
	public string preview;
	public float price;
	public int status;

    /// <summary>
    /// Truncates price divided by 0.8 to an int; for a price of 10.5 it computes 13.125 and returns
    /// 13.
    /// </summary>
    public int orgPrice
    {
        get
        {
            return (int)(price / 0.8f);
        }
    }
}
