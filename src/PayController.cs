/*
 * Drives the purchase panel for a customised 3D model: a size panel where the buyer picks size,
 * printing way and quantity, and a pay panel that shows the address and totals and submits the
 * order. It opens in one of four ways: ShowOpen for an existing sub-order,
 * OnClickImmediatelyOrderBtn for the model in the current scene, OpenWithShopping to edit a cart
 * entry, and OpenWithShopCarPlaceOrder to check out several cart entries. Each entry rewires OkBtn
 * or sets fields that later steps read. Model data lands in modelInfo, taken from
 * AppLocalData.modelInfoDic or fetched by SendModelId, and it must be set before any price is
 * shown. Orders go out as form posts in coroutines, and a successful reply hands the server's
 * payment data to the Alipay or WeChat Pay channel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PayController : MonoBehaviour
{


    // 支付链接
    string payURL = AppLocalData.RealmName + "/customizationAppIndentSyrevik/payment";
    /// <summary>
    /// Endpoint for SendModelId, which fetches model details when AppLocalData.modelInfoDic has no
    /// entry for the id.
    /// </summary>
    string modelInfoUrl = GlobalConstant.URL.modelInfoUrl;
    //创建新订单
    string placeAndOrder = AppLocalData.RealmName + "/customizationAppIndentSyrevik/placeAnOrder";

    //是否显示打开的界面
    bool isShow;

    /// <summary>
    /// Set only by ShowOpen; PlaceOrderOrAddCar reads its screenshots, style JSON, fabric id and
    /// chartlet id instead of taking them from the scene.
    /// </summary>
    SubOrderData subOrderData;
    //购买数量
    int count = 1;
    // 支付类型
    int payType = 0;
    /// <summary>
    /// Reply of SendPay; its result carries either an Alipay string or WeChat Pay parameters.
    /// </summary>
    PayData payData;

    /// <summary>
    /// Price, original price, name and size-chart image of the model being bought. Null means not
    /// yet loaded, and ShowOpen and OnClickImmediatelyOrderBtn use that to decide whether to
    /// request it.
    /// </summary>
    ModelServerInfoData modelInfo;
    OrderInfoData orderInfo;
    ShoppingOrderInfoData shopOrderInfo;

    int modelId;

    /// <summary>
    /// Name of the selected size toggle, filled by SetSizeAndYinhuaValue; empty means no size is
    /// chosen, and every confirm path stops on it.
    /// </summary>
    string size;
    /// <summary>
    /// Set by SetAddressInfo; OnClickBuyBtn refuses to order while it is false.
    /// </summary>
    bool isAddress;   //是否存在地址
    bool isSave;
    List<GameObject> addressInfoBtnList = new List<GameObject>();
    List<GameObject> cityInfoList = new List<GameObject>();


    #region  尺码界面
    [SerializeField] Text CountText;
    [SerializeField] ToggleGroup sizeToggle;
    [SerializeField] Text tishi;
    //尺码关键代码
    [SerializeField] GameObject payGame;
    [SerializeField] GameObject sizeGame;
    [SerializeField] RawImage sizeModelImg;
    [SerializeField] Text sizeModelName;
    [SerializeField] Text sizeModelPrice;
    [SerializeField] ToggleGroup yinshuaToggle;


    [SerializeField] Button OkBtn;
    [SerializeField] Text ShowCountText;  //底部计数器数量
    [SerializeField] Text ShowCountText2;  //底部计数器数量
    [SerializeField] Text ShowSizeText;
    [SerializeField] Text Singleprice;
    [SerializeField] Text modelName;

    [SerializeField] ToggleGroup payToggle;
    [SerializeField] Text InfoText;
    [SerializeField] Text FinallyText;
    [SerializeField] RawImage modelImg;
    #endregion

    #region 购物车显示清单

    [SerializeField] GameObject BuyCount;
    [SerializeField] GameObject payInfoPre;
    [SerializeField] Transform payInfoParent;
    [SerializeField] RectTransform contentHeight;
    /// <summary>
    /// Cart entries being checked out, set by OpenWithShopCarPlaceOrder; only its first item is
    /// assumed to exist.
    /// </summary>
    List<ShoppingCarInfoData> BuyList=new List<ShoppingCarInfoData>();
    #endregion
    [SerializeField] InputField remarkInput;
    #region 温馨提醒
    [SerializeField] Text yihuaText;
    [SerializeField] GameObject yinhuaObj;
    /// <summary>
    /// True when the model carries stickers. It adds AppLocalData.YinHuaPrice to every unit price
    /// and makes a printing-way choice mandatory.
    /// </summary>
    bool ifChartlet;
    [SerializeField] Text deteleText;
    [SerializeField] Text OrgSinglePicreText;
    [SerializeField] RawImage sizeRawImg;
    [SerializeField] Text orgPriceText;
    #endregion
    /// <summary>
    /// Name of the selected printing toggle, where "0" means none. It is sent as an int in the
    /// chartletWay field, so toggle names must parse as integers.
    /// </summary>
    string yinhua="0";
    //实际支付金额
    private float theAmountActuallyPaid;

    /// <summary>
    /// Taken from the SceneController; PlaceOrder reads the style JSON and fabric name of the
    /// current model from it.
    /// </summary>
    private ModelsManager modelsManager;
    private SceneController sceneController;
    private string styleJson;
    private int shellFabricId;
    private int chartletId;
    private int shoppingCarId;
    /// <summary>
    /// Holds the index given to ShowOpen or OnClickImmediatelyOrderBtn. OnClickBuyBtn and
    /// PlaceOrder treat 1 as a direct order and any other value as the cart path.
    /// </summary>
    private int isShopping;//是否为购物车界面



    #region 地址
    /// <summary>
    /// Notification handler; obj[0] must be a boxed int address id. The actual lookup and display
    /// are left to SetAddressInfo.
    /// </summary>
    public void SetDefaultAddress(object[] obj)
    {
        int addressId = (int)obj[0];
        AddressData data = AppLocalData.addressInfoDic[addressId];
        if (data == null) return;
        SetAddressInfo(addressId);

    }

    int EditId;
    /// <summary>
    /// Copies a saved address into the fields that PlaceAndOrder and ShoppingCarBuy send, then
    /// shows it. An id missing from addressInfoDic returns early and leaves the previous address
    /// and isAddress untouched.
    /// </summary>
    public void SetAddressInfo(int addressId)
    {
        if (!AppLocalData.addressInfoDic.ContainsKey(addressId))
        {
            return;
        }
        AddressData data = AppLocalData.addressInfoDic[addressId];
        addressinfo = data.address;
        addressName = data.addressName;
        addressPhone = data.addressPhone;
        // Province is an index into provinceList; its name then keys cityDic, whose list is
        // indexed by the city number. Both indices must be in range.
        proStr = AppLocalData.provinceList[data.provinces];
        cityStr = AppLocalData.cityDic[proStr][data.city];
        // Only a non-empty detailed address counts as a usable address; name and phone are not
        // checked.
        if (addressinfo == null || addressinfo == "")
        {
            isAddress = false;
        }
        else
        {
            isAddress = true;
        }
        // Rich text shows name and phone on one line and, in smaller type, province, city and
        // detail joined without separators.
        InfoText.text = string.Format("{0}  <color=#696d71>{1}</color><size=32>\n{2}{3}{4}</size>",
                            addressName, addressPhone, proStr, cityStr, addressinfo);
    }
    string addressName;
    string addressPhone;
    string addressinfo;
    string cityStr;
    string proStr;
    int provinceIndex;
    int tempProvinceIndex;
    int cityIndex;
    #endregion
    /// <summary>
    /// SceneController must be found before modelsManager is read from it. The two observers
    /// registered here stay until OnDestroy removes them.
    /// </summary>
    private void Start()
    {
        if (sceneController == null)
        {
            sceneController = FindObjectOfType<SceneController>();
        }

        SetSizeRawImage();
        modelsManager = sceneController.modelsManager;
        yinhuaObj.SetActive(ifChartlet);

        ObserverNotificationCenter.Instance.AddObserver(this,
                      "PlaceOrder", PlaceOrder);
        ObserverNotificationCenter.Instance.AddObserver(this,
                      "SetDefaultAddress", SetDefaultAddress);




    }
    /// <summary>
    /// Unregisters both notifications so no message reaches a destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this,
                           "PlaceOrder");
        ObserverNotificationCenter.Instance.RemoveObserver(this,
                "SetDefaultAddress");
    }

    /// <summary>
    /// Shows the size-chart picture named by modelInfo.describe. If the model is not cached, it
    /// requests it instead, and SendModelId then fills the size panel rather than this image.
    /// </summary>
    private void SetSizeRawImage()
    {
        if (!AppLocalData.modelInfoDic.ContainsKey(modelId))
        {
            StartCoroutine(SendModelId(modelId));

        }
        else {
            modelInfo = AppLocalData.modelInfoDic[modelId].result;
            sizeRawImg.gameObject.SetActive(true);
            // A model without a size-chart description hides both the chart and the size toggles.
            if (modelInfo.describe == string.Empty)
            {
                sizeRawImg.gameObject.SetActive(false);
                sizeToggle.gameObject.SetActive(false);
            }
            else {
                Player.Instance.SetUrlPicture(modelInfo.describe, sizeRawImg, true);
            }
        }
    }

    /// <summary>
    /// 设置尺码界面信息
    /// </summary>
    private void SetSizeInfo()
    {

        // Fills the size panel from modelInfo, which must be non-null. With a chartlet, the
        // surcharge goes onto both list and sale price; for example a price of 99 and a surcharge
        // of 10 show ¥109.
        sizeModelName.text = modelInfo.name;
        Debug.LogError(AppLocalData.YinHuaPrice);
        if (ifChartlet)
        {
            deteleText.text = "价格 ¥" + (modelInfo.orgPrice + AppLocalData.YinHuaPrice) + " ";
            sizeModelPrice.text = "¥" + (modelInfo.price + AppLocalData.YinHuaPrice);
        }
        else
        {
            deteleText.text = "价格 ¥" + modelInfo.orgPrice + " ";
            sizeModelPrice.text = "¥" + modelInfo.price;
        }

    }
    /// <summary>
    /// 设置购物车尺码信息
    /// </summary>
    /// <param name="sizeStr"></param>
    /// <param name="yinshuaStr"></param>
    public void SetSizeInfo(string sizeStr, string yinshuaStr)
    {

        sizeModelName.text = modelInfo.name;

        if (ifChartlet)
        {
            deteleText.text = "价格 ¥" + (modelInfo.orgPrice + AppLocalData.YinHuaPrice) + " ";
            sizeModelPrice.text = "¥" + (modelInfo.price + AppLocalData.YinHuaPrice);
        }
        else
        {
            deteleText.text = "价格 ¥" + modelInfo.orgPrice + " ";
            sizeModelPrice.text = "¥" + modelInfo.price;
        }
        // Restores the cart entry's earlier choices by toggle name. The printing way arrives as
        // its number turned into a string.
        SetToggle(sizeStr, sizeToggle);
        SetToggle(yinshuaStr, yinshuaToggle);

    }
    /// <summary>
    /// The same picture feeds both the size panel and the pay panel.
    /// </summary>
    private void SetModelImage(Texture2D texture)
    {
        sizeModelImg.texture = texture;
        modelImg.texture = texture;
    }
    /// <summary>
    /// Turns on the first toggle whose GameObject name equals the value. If no name matches, the
    /// group is left as it was.
    /// </summary>
    private void SetToggle(string index, ToggleGroup group)
    {
        Toggle[] toggles = group.GetComponentsInChildren<Toggle>();
        foreach (var toggle in toggles)
        {
            if (toggle.name == index)
            {
                toggle.isOn = true;
                break;
            }
        }
    }
    #region 按钮
    /// <summary>
    /// 添加数量
    /// </summary>
    public void OnclickAddBtn()
    {
        // Count is re-read from the label each time, so the label and not the field holds the
        // current quantity.
        count = int.Parse(CountText.text);
        count++;
        CountText.text = count.ToString();

        float price = modelInfo.price;
        if (ifChartlet)
        {
            price = price + AppLocalData.YinHuaPrice;
        }
        // Only placeholder {1} is used, so the text shows the total alone; a unit price of 99 and
        // a count of 3 show ￥297.
        FinallyText.text = string.Format("￥{1}", count, price * count);
        ShowCountText.text = "X" + count.ToString();
        ShowCountText2.text = count.ToString();
    }
    /// <summary>
    /// 减少数量
    /// </summary>
    public void OnClickReduceBtn()
    {
        // Quantity never drops below 1; at 1 the click changes nothing, not even the labels.
        count = int.Parse(CountText.text);
        if (count > 1)
        {
            count--;
            CountText.text = count.ToString();
            ShowCountText2.text = count.ToString();
            ShowCountText.text = "X" + count.ToString();
            float price = modelInfo.price;
            if (ifChartlet)
            {
                price = price + AppLocalData.YinHuaPrice;
            }
            FinallyText.text = string.Format("￥{1}", count, price * count);
        }
    }

    /// <summary>
    ///设置选项信息
    /// </summary>
    public void OnClickOkBtn()
    {

        // Validates the choices, then switches from the size panel to the pay panel with the
        // address, unit prices and subtotal filled in. Without a size, or without a printing way
        // on a chartlet model, it shows a hint and stays on the size panel.
        SetSizeAndYinhuaValue();
        if (size == string.Empty || size == null)
        {
            tishi.text = "请选择尺码";
            return;
        }
        if (ifChartlet)
        {
            if (yinhua == "0")
            {
                tishi.text = "请选择印刷工艺";
                return;
            }
            else
            {
                // Printing toggle "2" is labelled 数码印花; any other non-zero choice is labelled
                // 胶板印刷.
                yihuaText.text = yinhua == "2" ? "数码印花" : "胶板印刷";


            }
        }
        else
        {
            yihuaText.text = string.Empty;
        }
        // The last chosen address id is kept in PlayerPrefs, and GetInt yields 0 when the key is
        // absent. SetAddressInfo then ignores an id it does not know.
        int addressInfoId = PlayerPrefs.GetInt("addressID");
        SetAddressInfo(addressInfoId);
        ShowCountText.text = "X" + count.ToString();
        ShowCountText2.text = count.ToString();
        ShowSizeText.text = "尺码：" + size;

        float price = modelInfo.price;
        // The original price is an int, so the surcharge is truncated when added here; 9.5 adds 9.
        int  orgPrice = modelInfo.orgPrice;
        if (ifChartlet)
        {
            price = price + AppLocalData.YinHuaPrice;
            orgPrice = orgPrice + (int)AppLocalData.YinHuaPrice;
        }
        Singleprice.text = string.Format("￥{0}", price);
        OrgSinglePicreText.text = string.Format("￥{0}", orgPrice);
        modelName.text = modelInfo.name;
        FinallyText.text = string.Format("共{0}件商品，小计：<color=#d44932>{1}</color>", count, price * count); ;
        // Both panels share one canvas; only one is shown at a time.
        payGame.SetActive(true);
        sizeGame.SetActive(false);
    }

    #endregion

    #region 支付
    /// <summary>
    /// 调用微信支付
    /// </summary>
    /// <param name="payreuslt"></param>
    public void Buy(WXPayResult payreuslt)
    {
        // Passes the server-signed WeChat Pay parameters straight to the platform channel; nothing
        // is checked here.
        Debug.LogError(payreuslt.partnerid + "  " +
            payreuslt.prepayid + "  " +
            payreuslt.noncestr + "  " +
            payreuslt.timestamp + "  " +
            payreuslt.sign + "  " + payreuslt.ToString());

        AppLocalData.Channel.wxpay(payreuslt.partnerid, payreuslt.prepayid, payreuslt.noncestr,
            payreuslt.timestamp, payreuslt.sign, payreuslt.ToString());
    }
    /// <summary>
    /// 调用支付宝
    /// </summary>
    /// <param name="payinfo"></param>
    public void Buy(string payinfo)
    {
        // The Alipay order string comes from the server and is handed on unchanged.
        AppLocalData.Channel.alipay(payinfo);
    }
    #endregion

    /// <summary>
    /// 确认下单
    /// </summary>
    public void OnClickBuyBtn()
    {
        // Gates ordering on login, on a known address and on a chosen payment toggle. It then
        // branches between a direct order and the cart checkout.
        if (LoginController.userServerLoginData == null)
        {
            LoginController.Instance.SetLoginPanelActive(string.Empty);
            return;
        }
        if (isAddress == false)
        {
            UIManager.Instance.OpenTipsUI("请填写地址信息");
            return;
        }
        //判断支付方式
        IEnumerable<Toggle> toggles = payToggle.GetComponentsInChildren<Toggle>();
        foreach (var toggle in toggles)
        {
            if (toggle.isOn == true)
            {
                // Toggle names are the payment codes: 1 goes to Alipay and 2 to WeChat Pay in the
                // order coroutines. If no toggle is on, payType keeps its last value, which starts
                // at 0.
                payType = int.Parse(toggle.name);
                break;
            }
        }
        if (payType == 0)
        {
            UIManager.Instance.OpenTipsUI("请选择正确的支付方式");
            return;
        }

        // A direct order from an existing sub-order already has its screenshots. Otherwise
        // "UpLoadPhoto" is posted, and the order continues when PlaceOrder receives the photo
        // list.
        if (isShopping == 1)
        {
            if (isShow)
            {
                PlaceOrderOrAddCar();
            }
            else
            {
                UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
                ObserverNotificationCenter.Instance.PostNotify("UpLoadPhoto");
            }
        }
        else
        {
            StartCoroutine(ShoppingCarBuy());
        }
    }

    /// <summary>
    /// Comma-separated cart ids for ShoppingCarBuy, for example "12,15,20".
    /// </summary>
    string buyShopcarStr;

    /// <summary>
    /// 购物车下单
    /// </summary>
    public void OpenWithShopCarPlaceOrder(List<ShoppingCarInfoData> list)
    {
        // Builds the checkout list and total for several cart entries. The list must hold at least
        // one item: the first fills the existing payInfoPre row, and each further item clones it
        // under payInfoParent.
        sizeGame.gameObject.SetActive(false);
        payGame.gameObject.SetActive(true);
        int addressInfoId = PlayerPrefs.GetInt("addressID");
        SetAddressInfo(addressInfoId);
        BuyList = list;
        buyShopcarStr = BuyList[0].id.ToString();
        // Each item adds quantity times price, plus quantity times the surcharge when ifChartlet
        // is 1; two units at 99 with a surcharge of 10 give 218.
        theAmountActuallyPaid = BuyList[0].quantity * BuyList[0].model3dModel.price;
        if (BuyList[0].ifChartlet == 1)
        {
            theAmountActuallyPaid = theAmountActuallyPaid + (BuyList[0].quantity * AppLocalData.YinHuaPrice);
        }
        PayItemInfoController controller = payInfoPre.GetComponent<PayItemInfoController>();
        controller.SetInfo(list[0]);
        // Each extra row adds 360 to the content height, starting from -130. Three items add 590,
        // and a single item shrinks the content by 130.
        float height = -130f;
        int count = BuyList[0].quantity;

        for (int i = 1; i < BuyList.Count; i++)
        {
            buyShopcarStr += string.Format(",{0}", BuyList[i].id);
            GameObject go = Instantiate(payInfoPre);
            go.transform.SetParent(payInfoParent);
            go.transform.localScale = Vector3.one;
            height = height + 360;

            if (BuyList[i].ifChartlet == 1)
            {
                theAmountActuallyPaid = theAmountActuallyPaid + (BuyList[i].quantity * AppLocalData.YinHuaPrice);
            }
            theAmountActuallyPaid = theAmountActuallyPaid + BuyList[i].quantity * BuyList[i].model3dModel.price;
            PayItemInfoController payitem = go.GetComponent<PayItemInfoController>();
            payitem.SetInfo(list[i]);
            count = count + BuyList[i].quantity;
        }
        BuyCount.SetActive(false);
        // The quantity counter is hidden because cart quantities are fixed here; the subtotal
        // counts every unit across entries.
        contentHeight.sizeDelta = contentHeight.sizeDelta + new Vector2(0, height);
        FinallyText.text = string.Format("共{0}件商品，小计：<color=#d44932>{1}</color>", count, theAmountActuallyPaid);
    }

    /// <summary>
    /// Opens the size panel to edit one cart entry. OkBtn is rewired to UpdataShoppingCarSize, and
    /// the picture must already be in Player.Instance.OrderModelDic under the entry's front
    /// screenshot key.
    /// </summary>
    public void OpenWithShopping(ShoppingCarInfoData data)
    {

        modelInfo = data.model3dModel;
        ifChartlet = data.ifChartlet == 1 ? true : false;
        shoppingCarId = data.id;
        OkBtn.onClick.RemoveAllListeners();
        OkBtn.onClick.AddListener(UpdataShoppingCarSize);
        SetSizeInfo(data.size, data.chartletWay.ToString());
        CountText.text = data.quantity.ToString();
        count = data.quantity;
        Texture2D texture = Player.Instance.OrderModelDic[data.screenshotFront];
        SetModelImage(texture);
    }

    /// <summary>
    /// 由其他打开
    /// </summary>
    public void ShowOpen(int index, SubOrderData showdata)
    {
        // Opens the size panel for an existing sub-order and sets isShow so later steps reuse its
        // data rather than uploading new screenshots.
        subOrderData = showdata;
        isShow = true;
        ifChartlet = showdata.ifChartlet == 1 ? true : false;
        modelId = showdata.modelId;
        sizeGame.SetActive(true);
        if (AppLocalData.modelInfoDic.ContainsKey(modelId))
        {
            modelInfo = AppLocalData.modelInfoDic[modelId].result;
        }

        // modelInfo is not cleared here, so a model left from an earlier opening suppresses the
        // request when the cache lacks this id.
        if (modelInfo == null)
        {
            StartCoroutine(SendModelId(modelId));
        }
        else
        {
            sizeGame.SetActive(true);
            SetSizeInfo();
        }

        Player.Instance.SetUrlPicture(showdata.screenshotFront, sizeModelImg, false);
        Player.Instance.SetUrlPicture(showdata.screenshotFront, modelImg, false);
        // OkBtn listeners are replaced, not added, so only the action chosen by the index runs; 0
        // adds to the cart and 1 goes to the pay panel.
        isShopping = index;
        switch (index)
        {
            //添加购物车
            case 0:
                OkBtn.onClick.RemoveAllListeners();
                OkBtn.onClick.AddListener(AddShoppingCard);
                break;
            //直接点击打开事件
            case 1:

                OkBtn.onClick.RemoveAllListeners();
                OkBtn.onClick.AddListener(OnClickOkBtn);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 直接点击购买
    /// </summary>
    /// <param name="index"></param>
    public void OnClickImmediatelyOrderBtn(int index)
    {
        // Opens the size panel for the model currently in the scene. Here modelInfo is cleared
        // first, so an uncached id always triggers SendModelId.
        if (sceneController == null)
        {
            sceneController = FindObjectOfType<SceneController>();
        }
        modelsManager = sceneController.modelsManager;
        // Any sticker on the model makes it a chartlet order.
        ifChartlet = modelsManager.StickerCount > 0 ? true : false;
        modelInfo = null;
        string id = AppLocalData.modelsData[AppLocalData.currModelId].ModelName;
        // The model id is the first four characters of the model name parsed as an int; a name
        // starting "1023" gives 1023.
        modelId = int.Parse(id.Substring(0, 4));
        if (AppLocalData.modelInfoDic.ContainsKey(modelId))
        {
            modelInfo = AppLocalData.modelInfoDic[modelId].result;
        }

        if (modelInfo == null)
        {
            StartCoroutine(SendModelId(modelId));
        }
        else
        {
            sizeGame.SetActive(true);
            SetSizeInfo();

        }


        if (sceneController == null)
        {
            sceneController = FindObjectOfType<SceneController>();
        }
        // A screen capture of the scene stands as the product picture on both panels.
        Texture2D modelTex = sceneController.GetCaptureScreen();

        SetModelImage(modelTex);
        isShopping = index;
        Debug.LogError(ifChartlet);
        switch (index)
        {
            case 0:
                OkBtn.onClick.RemoveAllListeners();
                OkBtn.onClick.AddListener(AddShoppingCard);
                break;
            case 1:
                OkBtn.onClick.RemoveAllListeners();
                OkBtn.onClick.AddListener(OnClickOkBtn);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Same checks as the other confirm paths, then posts "ChangeSizeAndYinHua" with the cart id,
    /// size, printing way and count so the cart can update the entry, and closes the pay canvas.
    /// </summary>
    private void UpdataShoppingCarSize()
    {

        SetSizeAndYinhuaValue();
        if (size == string.Empty || size == null)
        {
            tishi.text = "请选择尺码";
            return;
        }
        if (ifChartlet)
        {
            if (yinhua == "0")
            {
                tishi.text = "请选择印刷工艺";
                return;
            }
        }


        //刷新购物车内部
        ObserverNotificationCenter.Instance.PostNotify("ChangeSizeAndYinHua", shoppingCarId, size, yinhua, count);
        UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
    }

    /// <summary>
    /// 确定购物车尺码、印刷方式
    /// </summary>
    private void SetSizeAndYinhuaValue()
    {
        // Both values are reset before scanning, so a choice from an earlier opening never
        // survives when no toggle is on.
        IEnumerable<Toggle> toggles = sizeToggle.GetComponentsInChildren<Toggle>();
        size = string.Empty;
        foreach (var toggle in toggles)
        {
            if (toggle.isOn == true)
            {
                size = toggle.name;
                break;
            }
        }

        IEnumerable<Toggle> yinshuaToggles = yinshuaToggle.GetComponentsInChildren<Toggle>();
        yinhua = "0";
        foreach (var toggle in yinshuaToggles)
        {
            if (toggle.isOn == true)
            {
                yinhua = toggle.name;
                break;
            }
        }

    }
    /// <summary>
    /// 添加购物车
    /// </summary>
    void AddShoppingCard()
    {
        // Requires login and a valid size and printing choice. It reuses the sub-order data when
        // opened by ShowOpen, and otherwise asks for a screenshot upload first.
        if (LoginController.userServerLoginData == null)
        {
            LoginController.Instance.SetLoginPanelActive(string.Empty);
            return;
        }
        SetSizeAndYinhuaValue();
        if (size == string.Empty || size == null)
        {
            tishi.text = "请选择尺码";
            return;
        }
        if (ifChartlet)
        {
            if (yinhua == "0")
            {
                tishi.text = "请选择印刷工艺";
                return;
            }
        }

        if (isShow)
        {
            PlaceOrderOrAddCar();
        }
        else
        {
            ObserverNotificationCenter.Instance.PostNotify("UpLoadPhoto");
        }
    }

    /// <summary>
    /// 创建新订单 
    /// </summary>
    /// <param name="list"></param>
    public void PlaceOrder(object[] list)
    {

        // list[0] must be a List<string> of at least two screenshot URLs, front then back, as the
        // request coroutines index them.
        List<string> photoList = list[0] as List<string>;

        // Style and fabric come from the live scene, and chartletId is always 0 on this path.
        styleJson = modelsManager.GetModelInfo(modelId.ToString());
        shellFabricId = Player.Instance.GetshellFabricId(modelsManager.FabricName);
        chartletId = 0;

        if (isShopping == 1)
        {
            StartCoroutine(PlaceAndOrder(photoList));
        }
        else
        {

            StartCoroutine(SendAddShopingCard(photoList));

        }
    }

    public void PlaceOrderOrAddCar()
    {
        // Uses the stored sub-order instead of the scene, so subOrderData must have been set by
        // ShowOpen.
        List<string> photoList = new List<string>();
        photoList.Add(subOrderData.screenshotFront);
        photoList.Add(subOrderData.screenshotVerso);

        styleJson = subOrderData.styleJson;
        shellFabricId = subOrderData.shellFabricId;
        chartletId = subOrderData.chartletId;

        if (isShopping == 1)
        {
            StartCoroutine(PlaceAndOrder(photoList));
        }
        else
        {

            StartCoroutine(SendAddShopingCard(photoList));

        }
    }

    /// <summary>
    /// 请求添加过的card
    /// </summary>
    IEnumerator SendAddShopingCard(List<string> list)
    {
        // Posts the current choices as a new cart entry. On success it shows a confirmation and
        // closes the pay canvas; the reply body is not parsed.
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("modelId", modelId);
        formData.AddField("shellFabricId", shellFabricId);
        formData.AddField("styleJson", styleJson);
        formData.AddField("quantity", count);
        formData.AddField("size", size);
        formData.AddField("screenshotFront", list[0]);
        formData.AddField("screenshotVerso", list[1]);
        // The server expects 1 or 0 rather than a bool.
        int chartlet = ifChartlet == true ? 1 : 0;
        formData.AddField("ifChartlet", chartlet);
        formData.AddField("chartletId", chartletId);
        formData.AddField("chartletWay", int.Parse(yinhua));
        formData.AddField("ifSignature", 0);
        formData.AddField("signatureName", "没做");
        formData.AddField("signatureStyle", "没做");
        formData.AddField("signatureLocation", "没做");


        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.AddShoppingCard, formData);
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        yield return webRequest.SendWebRequest();
        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        // A network or HTTP error offers a retry that posts the same photo list again.
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () =>
            {
                StartCoroutine(SendAddShopingCard(list));
            }, false);
        }
        else
        {
            // Non-200 responses that are not errors are silently ignored.
            if (webRequest.responseCode == 200)
            {
                string jsonStr = webRequest.downloadHandler.text;

                UIManager.Instance.OpenTipsUI("加入购物车成功！");
              UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
            }
        }
    }

    IEnumerator PlaceAndOrder(List<string> list)
    {
        // Posts a single-model order with the current address, quantity, options and payment type.
        // On a zero status it starts the matching payment channel.
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("consignee", addressName);
        formData.AddField("sex", 0);
        formData.AddField("phone", addressPhone);
        formData.AddField("provinces", proStr);
        formData.AddField("cities", cityStr);

        formData.AddField("areas", "1");
        formData.AddField("detailedAddress", addressinfo);
        formData.AddField("quantity", count);


        // The paid amount is recomputed from modelInfo rather than read from the labels; a price
        // of 99, a surcharge of 10 and 2 units send 218.
        float price = modelInfo.price;
        if (ifChartlet)
        {
            price = price + AppLocalData.YinHuaPrice;
        }

        formData.AddField("theAmountActuallyPaid", (price * count).ToString());
        formData.AddField("modelId", modelId);
        formData.AddField("shellFabricId", shellFabricId);
        formData.AddField("size", size);
        formData.AddField("screenshotFront", list[0]);
        formData.AddField("screenshotVerso", list[1]);
        formData.AddField("modeOfPayment", payType);
        formData.AddField("styleJson", styleJson);
        formData.AddField("remark", remarkInput.text);
        int chartlet = ifChartlet == true ? 1 : 0;
        formData.AddField("ifChartlet", chartlet);
        formData.AddField("chartletId", chartletId);
        formData.AddField("chartletWay", int.Parse(yinhua));
        formData.AddField("chartletSeat", "没做");
        formData.AddField("ifSignature", 0);
        formData.AddField("signatureName", "没做");
        formData.AddField("signatureStyle", "没做");
        formData.AddField("signatureLocation", "没做");
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.PlaceOrderDirectly, formData);
        yield return webRequest.SendWebRequest();
        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            // The retry re-runs the whole request with the same screenshots and the current field
            // values.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () =>
            {
                StartCoroutine(PlaceAndOrder(list));
            }, false);
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        }
        else
        {
            if (webRequest.responseCode == 200)
            {
                string jsonStr = webRequest.downloadHandler.text;
                Debug.LogError(jsonStr);
                shopOrderInfo = new ShoppingOrderInfoData();
                // The reply is parsed into a fresh object, so nothing from an earlier order leaks
                // into it.
                JsonUtility.FromJsonOverwrite(jsonStr, shopOrderInfo);

                // A non-zero status ends the flow with a hint to log in again, and no payment
                // starts.
                if (shopOrderInfo.status != 0)
                {
                    UIManager.Instance.OpenTipsUI("获取信息失败，请重新登录");
                    yield break;
                }
                // The callback is stored on UIManager so that whoever invokes it closes the pay
                // and wait canvases after the payment call.
                switch (payType)
                {
                    case 1:
                        Buy(shopOrderInfo.result.aliPay);
                        UIManager.Instance.myCallBack = delegate
                        {
                            UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
                            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                        };
                        break;
                    case 2:
                        Buy(shopOrderInfo.result.wxPay);
                        UIManager.Instance.myCallBack = delegate
                        {
                            UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
                            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                        };
                        break;
                    default:
                        break;
                }
            }
            else
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            }
        }
    }

    #region 获取信息


    /// <summary>
    /// Retries with the current modelId field, not the id the failed request used.
    /// </summary>
    private void AgainSendModelId()
    {
        StartCoroutine(SendModelId(modelId));
    }
    /// <summary>
    /// Fetches model details by id. On status 0 it stores them in modelInfo and fills and shows the
    /// size panel; any other status is only logged.
    /// </summary>
    IEnumerator SendModelId(int modelID)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("customizationAppModel3dSyrevikId", modelID);
        UnityWebRequest webRequest = UnityWebRequest.Post(modelInfoUrl, formData);



        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {

            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainSendModelId, false);

        }
        else
        {
            if (webRequest.responseCode == 200)
            {
                string jsonStr = webRequest.downloadHandler.text;

                ModelServerData serverData = new ModelServerData();
                JsonUtility.FromJsonOverwrite(jsonStr, serverData);
                if (serverData.status == 0)
                {
                    modelInfo = serverData.result;
                    sizeGame.SetActive(true);
                    SetSizeInfo();

                }
                else
                {
                    Debug.LogError("cuowu");
                }
            }
        }
    }



    #endregion

    /// <summary>
    /// Closes the whole pay canvas, whichever panel is showing.
    /// </summary>
    public void OnClickCloseBtn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
    }

    #region 编辑修改
    /// <summary>
    /// Editing happens in a separate UI, which reports back through the "SetDefaultAddress"
    /// notification.
    /// </summary>
    public void OnClickEditAddressBtn()
    {
        UIManager.Instance.OpenUI(GlobalConstant.UIName.EditAddressUI);
    }

    #endregion

    /// <summary>
    /// 购物车下单
    /// </summary>
    IEnumerator ShoppingCarBuy()
    {
        // Submits a cart checkout with the ids and total prepared by OpenWithShopCarPlaceOrder,
        // then starts the chosen payment channel the same way PlaceAndOrder does.
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("consignee", addressName);
        formData.AddField("sex", 0);
        formData.AddField("phone", addressPhone);
        formData.AddField("provinces", proStr);
        formData.AddField("cities", cityStr);

        formData.AddField("areas", "1");
        formData.AddField("detailedAddress", addressinfo);
        // The server receives every selected cart id in one comma-separated field.
        formData.AddField("shoppingCart", buyShopcarStr);
        // The total computed on the client is sent as text.
        formData.AddField("theAmountActuallyPaid", theAmountActuallyPaid.ToString());
        formData.AddField("remark", remarkInput.text);
        formData.AddField("modeOfPayment", payType);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.BuyShoppingCar, formData);

        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () =>
            {
                StartCoroutine(ShoppingCarBuy());
            }, false);
        }
        else
        {
            if (webRequest.responseCode == 200)
            {
                string jsonStr = webRequest.downloadHandler.text;

                shopOrderInfo = new ShoppingOrderInfoData();
                JsonUtility.FromJsonOverwrite(jsonStr, shopOrderInfo);

                if (shopOrderInfo.status != 0)
                {
                    UIManager.Instance.OpenTipsUI("获取信息失败，请重新登录");
                    yield break;
                }

                // Same dispatch as in PlaceAndOrder: 1 for Alipay and 2 for WeChat Pay. Here the
                // callback closes only the pay canvas.
                switch (payType)
                {
                    case 1:
                        Buy(shopOrderInfo.result.aliPay);
                        UIManager.Instance.myCallBack = delegate
                        {
                            UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
                        };
                        break;
                    case 2:
                        Buy(shopOrderInfo.result.wxPay);
                        UIManager.Instance.myCallBack = delegate
                        {
                            UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
                        };
                        break;
                    default:
                        break;
                }
            }
            else
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            }
        }
    }

    /// <summary>
    /// 未付款订单付款
    /// </summary>
    public void RePay()
    {
        // Pays an order already placed, whose id is held in Player.Instance.payId.
        StartCoroutine(SendPay());
    }

    /// <summary>
    /// Requests fresh payment data for an unpaid order. A network error offers RePay as the retry.
    /// </summary>
    IEnumerator SendPay()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("id", Player.Instance.payId);
        UnityWebRequest webRequest = UnityWebRequest.Post(payURL, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", RePay, false);
        }
        else if (webRequest.responseCode == 200)
        {
            payData = new PayData();
            JsonUtility.FromJsonOverwrite(webRequest.downloadHandler.text, payData);
            if (payData.status != 0)
            {
                UIManager.Instance.OpenTipsUI("获取信息失败，请重新登录");
                yield break;
            }
            UIManager.Instance.myCallBack = delegate
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.PayCanvas);
            };
            // The channel is inferred from the reply: an empty Alipay string means the order is
            // paid by WeChat Pay.
            if (string.IsNullOrEmpty(payData.result.aliPay))
            {
                Buy(payData.result.wxPay);
            }
            else
            {
                Buy(payData.result.aliPay);
            }
        }
    }

    /// <summary>
    /// Opens the details canvas and passes it the current modelId to show the size photo.
    /// </summary>
    public void OnClickDetailsBtn()
    {
        GameObject go = UIManager.Instance.OpenUI(GlobalConstant.UIName.DetailsCanva);

        DetailsCanvasController controller = go.GetComponent<DetailsCanvasController>();
        controller.SetSizePhoto(modelId);
    }
}
