/*
 * Response envelope with status and message fields whose result is a list of fabric entries, each
 * with three class strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FabricInfo {
	public string action;
	public string e_msg;
	public string msg;
	public List<FabricInfoList> result;
	public int status;
}

[Serializable]
public class FabricInfoList  {
	public string class1;
	public string class2;
	public string class3;
	public int id;
	public string message;
	public string name;
	public string shellFabric;
}
