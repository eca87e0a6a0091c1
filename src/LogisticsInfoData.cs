/*
 * Response envelope for a logistics query. The result carries a tracking number, a courier name
 * and phone, sign and delivery status strings, and a list of time and status entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LogisticsInfoData {
	public string action;
	public string e_msg;
	public string msg;
	public LogisticsInfoResult result;
	public int status;
}

[Serializable]
public class LogisticsInfoResult {
	public string number;
	public List<LogisticsResultList> list;
	public string expName;
	public string expPhone;
	public string issign;
	public string deliverystatus;
}

[Serializable]
public class LogisticsResultList {
	public string time;
	public string status;
}
