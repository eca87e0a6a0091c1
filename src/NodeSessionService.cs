using UnityEngine;

public enum BtnType
{
	//空
	None,
	//首页
	Main,
	//精彩
	Show,
	//消息
	Message,
	//购物车
	Buy,
	//我的
	My
}
	
/// <summary>
/// Numbering starts at 1 here and in NoticeType, so default 0 matches no member.
/// </summary>
public enum PraiseType
{
	//主题
	Theme=1,

	//评论
	Comment=2,

	//评论评论
	CommentaryComments=3
}

public enum NoticeType
{
	//点赞通知
	Praise=1,
	//评论通知
	Comment,
	//评论回复通知
	CommentComment
}

public enum OpenPayPath{
	//加入购物车
	Addcar,
	//下订单
	PlaceOrder,
	//修改购物车
	UpdataCar,
	//立即购买
	BuyCar,
	//精彩-加入购物车
	ShowAddCar,
	//精彩-立即购买
	ShowBuy
}
public enum OrderType{
	//精彩进入订单
	 OrderShow,
	//商品进入订单
	 BuyShow
}

// 图片获取方式 0：从服务器下载  1:从本地加载
public enum GetPicType{
	DownLoad,
	LocalLoad
}
