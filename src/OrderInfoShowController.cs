/*
 * Fills one order card and runs its buttons. SetOrderInfo hides every action button. A frame later
 * SetOrderInfoAction shows the status text and the buttons that fit the payment, shipment and
 * receipt state. It then rebuilds one item row per model line. The button handlers use the stored
 * OrderInfo to look up logistics, repay, confirm receipt, open the show screen, or delete an
 * unpaid order. Network failure in any request opens a tip that retries it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class OrderInfoShowController : MonoBehaviour
{
    /// <summary>
    /// Set by SetOrderInfo; every button handler reads it.
    /// </summary>
    private OrderInfo info; //订单数据
    [SerializeField] Text isPayText; //是否付款
    [SerializeField] Text AmounttEXT; //订单总额
    //几个操作按钮
    [SerializeField] GameObject logisticsBtn; //查看物流
    [SerializeField] GameObject urgeBtn; //催促发货
    [SerializeField] GameObject payBtn; //付款
    [SerializeField] GameObject getBtn; //收货
    [SerializeField] GameObject deleteBtn; //删除未付款订单
    [SerializeField] GameObject gotoShowBtn; //去晒
    [SerializeField] GameObject showBtn;
    [SerializeField] GameObject itemShowPre;
    [SerializeField] Transform itemShowParent;
    [SerializeField] RectTransform itemShowRect;
    /// <summary>
    /// Item rows from the last fill; they are destroyed when the card is filled again.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();

    private void SetBtnsInactive()
    {
        logisticsBtn.SetActive(false);
        urgeBtn.SetActive(false);
        payBtn.SetActive(false);
        getBtn.SetActive(false);
        deleteBtn.SetActive(false);
        gotoShowBtn.SetActive(false);
        showBtn.SetActive(false);
    }
    public void SetOrderInfo(OrderInfo orderInfo)
    {
        // All state buttons are hidden first, so a reused card shows only the buttons for the new
        // state; only an unpaid order shows deleteBtn.
        SetBtnsInactive();
        info = orderInfo;
        if (orderInfo != null)
        {
            // A null order shows an error tip and leaves every button hidden.
            StartCoroutine(SetOrderInfoAction());
        }
        else
        {
            UIManager.Instance.OpenTipsUI("数据出错，请重新加载！");
        }

    }
    IEnumerator SetOrderInfoAction()
    {
        yield return null;
        // whetherPayment 0 is unpaid. For 1, whetherShipments 0 is not shipped, then
        // whetherConfirmReceipt 0 is shipped, and otherwise the trade is done. Any other payment
        // value leaves the text as it was and shows no button.
        if (info.whetherPayment == 0)
        {
            isPayText.text = "待付款";
            payBtn.SetActive(true);
            deleteBtn.SetActive(true);
        }
        else if (info.whetherPayment == 1)
        {
            string shipmentsStr;
            if (info.whetherShipments == 0)
            {
                shipmentsStr = "未发货";
                urgeBtn.SetActive(true);
            }
            else if (info.whetherConfirmReceipt == 0)
            {
                shipmentsStr = "已发货";
                logisticsBtn.SetActive(true);
                getBtn.SetActive(true);
            }
            else
            {
                shipmentsStr = "交易成功";
                // ifShow 0 offers the go-show button and 1 the show button; any other value shows
                // neither.
                gotoShowBtn.SetActive(info.ifShow == 0);
                showBtn.SetActive(info.ifShow == 1);
                // A refilled card drops the listener of its last fill, so a tap opens the show
                // screen once.
                gotoShowBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                gotoShowBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    GameObject obj = UIManager.Instance.OpenUI(GlobalConstant.UIName.GotoShowCanvas);
                    GotoShowController controller = obj.GetComponent<GotoShowController>();
                    controller.OnClickGotoShowBtn(info, 0, true);
                });
            }
            isPayText.text = shipmentsStr;
        }
        // For example, 3 items and an amount of 59.9 give "共3件商品，合计：￥59.90".
        AmounttEXT.text = string.Format("共{0}件商品，合计：￥{1:N2}", info.quantity, Convert.ToSingle(info.aggregateAmount));
        //生成列表
        float height = -(itemList.Count - 1) * 333;
        for (int i = 0; i < itemList.Count; i++)
        {
            Destroy(itemList[i]);
        }
        itemList = new List<GameObject>();
        for (int i = 0; i < info.customizationAppIndentSubsidiarySyrevikModels.Count; i++)
        {
            GameObject gameObj = Instantiate(itemShowPre);
            gameObj.transform.SetParent(itemShowParent);
            gameObj.transform.localScale = Vector3.one;
            gameObj.SetActive(true);
            OrdreItemController controller = gameObj.GetComponent<OrdreItemController>();
            controller.SetInfo(info.customizationAppIndentSubsidiarySyrevikModels[i]);
            itemList.Add(gameObj);
        }
        height += (info.customizationAppIndentSubsidiarySyrevikModels.Count - 1) * 333;
        itemShowRect.sizeDelta += new Vector2(0, height);
    }
    /// <summary>
    /// A millisecond timestamp gets four zeros, making 100-ns ticks that are added to the local
    /// epoch; "1000" becomes 10,000,000 ticks, or 1 s.
    /// </summary>
    private DateTime GetDateTime(string timeStamp)
    {
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); // 当地时区
        long lTime = long.Parse(timeStamp + "0000");
        TimeSpan toNow = new TimeSpan(lTime);
        return start.Add(toNow);
    }
    //查看物流
    public void OnClickCheckLogisticsBtn()
    {
        StartCoroutine(GetLogisticsInfo());
    }
    IEnumerator GetLogisticsInfo()
    {
        WWWForm formData = new WWWForm();
        // The tracking number is posted as "no"; a status of 0 opens the logistics canvas with the
        // result.
        formData.AddField("no", info.trackingNumber);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.LogisticsURL, formData);

        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.Log(webRequest.error);
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(GetLogisticsInfo()), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            string dataJson = webRequest.downloadHandler.text;
            LogisticsInfoData data = new LogisticsInfoData();
            JsonUtility.FromJsonOverwrite(dataJson, data);
            if (data.status == 0)
            {
                GameObject obj = UIManager.Instance.OpenUI(GlobalConstant.UIName.LogisticsInfoCanvas);
                LogisticsInfoController controller = obj.GetComponent<LogisticsInfoController>();
                controller.CreateLogisticsInfo(data.result);
            }
        }
    }
    public void OnClickUrgeBtn()
    {
        // Shows a tip only; no request is sent.
        UIManager.Instance.OpenTipsUI("已催促，请耐心等待");
    }
    public void OnClickPayBtn()
    {
        // The order id is stored on Player before RePay runs on the opened pay canvas.
        Player.Instance.payId = info.id;
        UIManager.Instance.OpenPayCanvas(OpenPayPath.BuyCar).RePay();
    }
    public void OnClickGetBtn()
    {
        StartCoroutine(ConfirmOrder());
    }
    IEnumerator ConfirmOrder()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("customizationAppIndentSyrevikId", info.id);

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.ConfirmOrder, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！",() => StartCoroutine(ConfirmOrder()), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            // On 200 a tip is shown and the order canvas reopens at Player.OrderIndex.
            UIManager.Instance.OpenTipsUI("确认收货");
            UIManager.Instance.OpenMyOrderCanvas(Player.Instance.OrderIndex);
        }
    }
    public void OnClickGotoShowBtn()
    {
        GameObject obj = UIManager.Instance.OpenUI(GlobalConstant.UIName.GotoShowCanvas);
        GotoShowController controller = obj.GetComponent<GotoShowController>();
        controller.OnClickGotoShowBtn(info, 0, true);
    }
    //取消订单
    public void OnClickDelete()
    {
        // Deletion runs only from the confirm tip's callback.
        UIManager.Instance.OpenBtnTips("确定要取消订单吗？", () => StartCoroutine(DeleteMainOrder()), true);
    }
    IEnumerator DeleteMainOrder()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("id", info.id);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.DeleteMainOrder, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(DeleteMainOrder()), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            string dataJson = webRequest.downloadHandler.text;
            UIManager.Instance.OpenTipsUI("删除成功");
            // The order is removed from the lists at keys 0 and 1, then this card is destroyed.
            Player.Instance.orderInfoDic[0].Remove(info);
            Player.Instance.orderInfoDic[1].Remove(info);
            GameObject.Destroy(this.gameObject);
        }
    }
}
