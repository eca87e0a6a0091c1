/*
 * Response envelope for paged notices. The result holds page bounds, next and previous flags and a
 * list of notices, each with content, type ids, a target id and the operating user's data.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NoticeInfoData
{
	public string action;
	public string e_msg;
	public string msg;
	public NoticeResultData result;
	public int status;
}

[System.Serializable]
public class NoticeResultData
{
	public int endRow;
	public int firstPage;
	public bool hasNextPage;
	public bool hasPreviousPage;
	public int lastPage;
	public List<NoticeData> list;
}

[System.Serializable]
public class NoticeData
{
	public int appType;
	public string content;
	public string createTime;
	public int id;
	public int operatorUserId;
	public ServerUserData operatorUserModel;
	public int status;
	public int sys;
	public int targetId;
	public int type;
	public int userId;
}
