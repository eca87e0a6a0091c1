/*
 * Central table of string constants: canvas names used to find UI screens, notification names, and
 * server endpoint URLs. Every URL is AppLocalData.RealmName followed by a fixed path, so all
 * endpoints share one base. All fields are public static and not readonly, so any code may
 * overwrite them at run time.
 */
using UnityEngine;

public class GlobalConstant {
	//Menu Name
	public static class UIName{
		/// <summary>
		/// Each value is the canvas name that lookups compare against; where it differs from the
		/// field name, the value is what counts.
		/// </summary>
		public static string EditAddressUI = "EditAddressCanvas";
		public static string MyCenterCanvas = "MyCenterCanvas";
		public static string tipsCanvas = "TipsCanvas";
		public static string MyOrderCanvas = "MyOrderCanvas";
		public static string EditUserInfoCanvas = "EditUserInfoCanvas";
		public static string LogisticsInfoCanvas = "LogisticsInfoCanvas";
		public static string WaitCanvas = "WaitCanvas";
		/// <summary>
		/// The value here, BuyAFamilyShowCanvas, is longer than the field name, so search by the
		/// value when tracing uses.
		/// </summary>
		public static string BuyShowCanvas = "BuyAFamilyShowCanvas";
		public static string GotoShowCanvas = "GotoShowCanvas";
		public static string LookPicture = "LookPictureCanvas";
		public static string MenuCanvas = "MenuCanvas";
		public static string BtnTipsCanvas = "BtnTipsCanvas";
		public static string SelectCanvas = "SelectCanvas";
		public static string FeedbackViewCanvas = "FeedbackViewCanvas";
		public static string SelectPhotoCanvas = "SelectPhotoCanvas";
		public static string PayCanvas = "PayCanvas";

		public static string ShoppingCarCanvas = "ShoppingCarCanvas";
		public static string StickerManagerCanvas = "StickerManagerCanvas";
		/// <summary>
		/// Field OneShowCanvas holds OnesShowCanvas, with an extra s.
		/// </summary>
		public static string OneShowCanvas = "OnesShowCanvas";
		public static string OnesCommentCanvas = "OnesCommentCanvas";
		public static string NoticeCanvas = "NoticeCanvas";
		/// <summary>
		/// Field NoticeContentCanvas holds NoticeConentCanvas; the value, not the field name, is
		/// what has to match the canvas.
		/// </summary>
		public static string NoticeContentCanvas = "NoticeConentCanvas";
		public static string DesignManagerCanvas = "DesignManagerCanvas";
		public static string DetailsCanva = "DetailsCanvas";

	}

	//Notification Name
	public static class NtName{
		/// <summary>
		/// Notification keys: a sender and its listeners must use the same string, so both ends
		/// stay in step only if both refer to these fields.
		/// </summary>
		public static string DownLoadSticker = "DownLoadSticker";
		public static string RefreshStickerList = "RefreshStickerList";
		public static string DianZanShow = "DianZanShow";
		public static string AddCommentCount = "AddCommentCount";
		public static string OpenLogin = "OpenLogin";
		public static string LoadStickerFromServer = "LoadStickerFromServer";
		public static string StickerFromServerCallback = "StickerFromServerCallback";
		public static string StickerByPageCallback = "StickerByPageCallback";
	}

	/// <summary>
	/// The initializers run once, when the URL class is initialized, so they capture RealmName at
	/// that moment; setting RealmName afterwards does not update these strings.
	/// </summary>
	public static class URL{
		/// <summary>
		/// If RealmName is "base", this becomes base/customizationAppModel3dSyrevik/info; a
		/// trailing slash on RealmName would give two slashes, because every path here starts with
		/// one.
		/// </summary>
		public static string modelInfoUrl = AppLocalData.RealmName + "/customizationAppModel3dSyrevik/info";
		public static string orderListURL = AppLocalData.RealmName + "/customizationAppIndentMainSyrevik/list";
		public static string LogisticsURL = AppLocalData.RealmName + "/indentjyg/inquireLogistics";
		public static string UpdateUserURL = AppLocalData.RealmName + "/customizationAppUserSyrevik/appUpdate"; 
		public static string UpLoadPhoto = AppLocalData.RealmName + "/file/upload"; 
		public static string GetUserInfoURL = AppLocalData.RealmName + "/customizationAppUserSyrevik/appInfo";
		public static string ConfirmOrder = AppLocalData.RealmName + "/customizationAppIndentSyrevik/confirmReceipt";
		public static string Comment  = AppLocalData.RealmName + "/customizationAppBuyersShowSyrevik/save";
		public static string BuyerShowList = AppLocalData.RealmName + "/customizationAppBuyersShowSyrevik/list";
		public static string FabricInfoList = AppLocalData.RealmName + "/customizationAppShellFabricSyrevik/list";
		public static string SaveFeedBackUrl = AppLocalData.RealmName + "/feedBack/save";
		/// <summary>
		/// The shopping cart endpoints share one path prefix and differ only in the final save,
		/// list, delete or update segment.
		/// </summary>
		public static string AddShoppingCard = AppLocalData.RealmName + "/customizationAppShoppingCartSyrevik/save";
		public static string ShopingCarInfo = AppLocalData.RealmName + "/customizationAppShoppingCartSyrevik/list";
		public static string DeleteShoppingCarInfo = AppLocalData.RealmName + "/customizationAppShoppingCartSyrevik/delete";
		public static string UpdateShoppingCarInfo = AppLocalData.RealmName + "/customizationAppShoppingCartSyrevik/update";
		public static string BuyShoppingCar = AppLocalData.RealmName + "/customizationAppIndentMainSyrevik/buy";
		public static string PlaceOrderDirectly = AppLocalData.RealmName + "/customizationAppIndentMainSyrevik/placeTheOrderDirectly";
		public static string DeleteMainOrder = AppLocalData.RealmName + "/customizationAppIndentMainSyrevik/delete";
		public static string ClickPraise = AppLocalData.RealmName + "/customizationAppPraiseSyrevik/click";
		public static string GetOnesShowComment = AppLocalData.RealmName + "/customizationAppBuyersShowCommentSyrevik/list";
		public static string SendCommentBuyShow = AppLocalData.RealmName + "/customizationAppBuyersShowCommentSyrevik/save";
		/// <summary>
		/// Replies to comments use a separate path from the top-level buyer-show comments above.
		/// </summary>
		public static string SendCommentCommentBuyShow =AppLocalData.RealmName + "/customizationAppBuyersShowCommentCommentSyrevik/save";
		public static string GetCommentCommentInfo = AppLocalData.RealmName + "/customizationAppBuyersShowCommentCommentSyrevik/list";
		public static string SubOrderInfo = AppLocalData.RealmName + "/customizationAppIndentSubsidiarySyrevik/info";
		public static string StickerListUrl = AppLocalData.RealmName + "/customizationAppChartletSyrevik/list";
		public static string AddStickerUrl = AppLocalData.RealmName + "/customizationAppChartletSyrevik/save";
		public static string DeleteMyShow = AppLocalData.RealmName + "/customizationAppBuyersShowSyrevik/delete";
		public static string NoticeSysList = AppLocalData.RealmName + "/noticeSysSyrevik/list";
		public static string ShowInfo = AppLocalData.RealmName + "/customizationAppBuyersShowSyrevik/info";
		public static string NoticeInfo = AppLocalData.RealmName + "/noticeSysSyrevik/skip";
		/// <summary>
		/// This path ends in config/info and, like a few others, has no Syrevik-suffixed segment.
		/// </summary>
		public static string ConfigValue = AppLocalData.RealmName + "/config/info";
	}
}
