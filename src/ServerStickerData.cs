/*
 * Serializable shapes of the server's sticker replies: a paged list, a reply with a list of
 * stickers, and a reply with a single sticker.
 */
using System.Collections.Generic;

/// <summary>
/// Serializable lets Unity's serializer fill these public fields by name.
/// </summary>
[System.Serializable]
public class ServerStickerPageResult
{
	public int endRow;
	public int firstPage;
	public bool hasNextPage;
	public bool hasPreviousPage;
	public bool isFirstPage;
	public bool isLastPage;
	public int lastPage;
	/// <summary>
	/// Items of the current page; the other fields give its position among all pages.
	/// </summary>
	public List<ServerStickerResult> list;
	public int navigatePages;
	public int[] navigatepageNums;
	public int nextPage;
	public int pageNum;
	public int pageSize;
	public int pages;
	public int prePage;
	public int size;
	public int startRow;
	public int total;
}

[System.Serializable]
public class ServerStickerResult
{
	public int id;
	public string picture;
	public string position;
	public int status;
	public string type;
	public int userId;
	public int userOrSystem;
}

[System.Serializable]
public class ServerStickersData
{
	public string action;
	public string e_msg;
	public string msg;
	/// <summary>
	/// A plain list with no paging data, unlike ServerStickerPageResult.
	/// </summary>
	public List<ServerStickerResult> result ;
	public int status;
}

/// <summary>
/// Reply to the sticker save (URL.AddStickerUrl): one sticker, whose id names the saved PNG.
/// </summary>
[System.Serializable]
public class ServerStickerData
{
	public string action;
	public string e_msg;
	public string msg;
	/// <summary>
	/// One object here, where ServerStickersData holds a list.
	/// </summary>
	public ServerStickerResult result;
	public int status;
}
