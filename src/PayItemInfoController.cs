/*
 * Fills one cart row's labels and image from a ShoppingCarInfoData: the picture comes from
 * Player.Instance.OrderModelDic by the front screenshot key, and the price adds a surcharge when a
 * chartlet is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayItemInfoController : MonoBehaviour {
	[SerializeField] private Text modelNameText;
	[SerializeField] private Text sizeText;
	[SerializeField] private Text yihuaText;
	[SerializeField] private RawImage modelImg;
	[SerializeField] private Text priceText;
	[SerializeField] private Text qualityText;

	public void SetInfo(ShoppingCarInfoData data) {
		Texture2D tex = Player.Instance.OrderModelDic[data.screenshotFront];

		this.modelImg.texture = tex;

		this.sizeText.text = data.size;
		this.modelNameText.text = data.model3dModel.name;

		float price = data.model3dModel.price;
		// For example, model price 100 and YinHuaPrice 20 show 120. A chartletWay of 2 picks the
		// first label, and any other value picks the second.
		if (data.ifChartlet == 1) {
			price += AppLocalData.YinHuaPrice;
			string yinhuaType = data.chartletWay == 2 ? "数码印花" : "胶板印刷";
			this.yihuaText.text = yinhuaType;
		}
		this.priceText.text = price.ToString();
		this.qualityText.text = string.Format("X{0}", data.quantity);
	}
}
