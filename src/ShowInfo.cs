/*
 * Buyer-show records. ShowInfoData holds one post with seven picture fields, two screenshots,
 * counts and the posting user, and ShowPageInfoData wraps a page of posts with paging flags. Two
 * slim envelopes carry only a status with either a page or a single post.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ShowInfoData  {
	public string comment;
	public int comments;
	public string createTime;
	public int id;
	public int ifShow;
	public int indentSubsidiaryId;
	public int model3dId;
	public string picture1;
	public string picture2;
	public string picture3;
	public string picture4;
	public string picture5;
	public string picture6;
	public string picture7;
	public string screenshotFront;
	public string screenshotVerso;
	public int status;
	public int userId;
	public ServerUserData userModel;
    public int praise;
    public int thumbUp;
}

[Serializable]
public class ShowPageInfoData {
	public int endRow;
	public int firstPage;
	public bool hasNextPage;
	public bool hasPreviousPage;
	public int lastPage;
	public List<ShowInfoData> list;
}

[Serializable]
public class ShowInfoListData
{
	public int status;
	public ShowPageInfoData result;
}

[Serializable]
public class ShowInfoResultData{
	public int status;
	public ShowInfoData result;
}
