/*
 * Serializable info entries with an id, texture name, title and content, gathered in
 * PersonalInfoList.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class  personalInfoData{
	public string id;
	public string textureName;
	public string title;
	public string content;
}

[System.Serializable]
public class  PersonalInfoList{
	public List<personalInfoData> infoList = new List<personalInfoData>();
}
