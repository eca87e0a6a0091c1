using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Opens, finds and closes the canvases named in GlobalConstant.UIName. Each canvas is the prefab
/// Resources/UI/&lt;name&gt;, instantiated under this object; one instance per name. Closing destroys
/// it, so its controller registers again in Start the next time.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    // Resources folder of the canvas prefabs and of the order card.
    private const string UIPath = "UI/";
    private const string OrderItemName = "OrderInfoItem";
    // Seconds a tip stays on screen.
    private const float TipsTime = 1.5f;

    /// <summary>
    /// Set by PayController before the pay SDK is called; SceneController.PayResult runs it.
    /// </summary>
    public UnityAction myCallBack;

    private Dictionary<string, GameObject> uiDic = new Dictionary<string, GameObject>();
    private Coroutine tipsCoroutine;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Returns the open canvas (shown again if it was hidden), or a new instance whose Start has
    /// not run yet, so the caller can set it up first.
    /// </summary>
    public GameObject OpenUI(string uiName)
    {
        GameObject go;
        if (!uiDic.TryGetValue(uiName, out go) || go == null)
        {
            GameObject prefab = Resources.Load<GameObject>(UIPath + uiName);
            go = Instantiate(prefab);
            go.name = uiName;
            go.transform.SetParent(transform, false);
            uiDic[uiName] = go;
        }
        go.SetActive(true);
        go.transform.SetAsLastSibling();
        return go;
    }

    /// <summary>
    /// Destroys the canvas; a canvas that is not open is ignored (WaitCanvas is closed often).
    /// </summary>
    public void CloseUI(string uiName)
    {
        GameObject go;
        if (uiDic.TryGetValue(uiName, out go))
        {
            uiDic.Remove(uiName);
            if (go != null)
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// The open canvas, also when hidden; null when it is not open.
    /// </summary>
    public GameObject GetUI(string uiName)
    {
        GameObject go;
        if (uiDic.TryGetValue(uiName, out go) && go != null)
        {
            return go;
        }
        return null;
    }

    /// <summary>
    /// Shows a short message on TipsCanvas, which closes itself after a moment.
    /// </summary>
    public void OpenTipsUI(string message)
    {
        GameObject go = OpenUI(GlobalConstant.UIName.tipsCanvas);
        go.GetComponentInChildren<Text>().text = message;
        if (tipsCoroutine != null)
        {
            StopCoroutine(tipsCoroutine);
        }
        tipsCoroutine = StartCoroutine(CloseTips());
    }

    private IEnumerator CloseTips()
    {
        yield return new WaitForSeconds(TipsTime);
        tipsCoroutine = null;
        CloseUI(GlobalConstant.UIName.tipsCanvas);
    }

    /// <summary>
    /// Message dialog with OK (and Close when isTwoBtn). OK runs onOk; a null action does nothing.
    /// </summary>
    public void OpenBtnTips(string tips, UnityAction onOk, bool isTwoBtn = false)
    {
        if (onOk == null)
        {
            onOk = delegate { };
        }
        GameObject go = OpenUI(GlobalConstant.UIName.BtnTipsCanvas);
        go.GetComponent<BtnTipsController>().SetInfo(tips, onOk, isTwoBtn);
    }

    /// <summary>
    /// Opens the pay/size screen. For a new design (Addcar, PlaceOrder) it also starts the order
    /// step: 0 adds to the cart, 1 buys now. Other paths are set up by the caller.
    /// </summary>
    public PayController OpenPayCanvas(OpenPayPath path)
    {
        GameObject go = OpenUI(GlobalConstant.UIName.PayCanvas);
        PayController controller = go.GetComponent<PayController>();
        switch (path)
        {
            case OpenPayPath.Addcar:
                controller.OnClickImmediatelyOrderBtn(0);
                break;
            case OpenPayPath.PlaceOrder:
                controller.OnClickImmediatelyOrderBtn(1);
                break;
            default:
                break;
        }
        return controller;
    }

    /// <summary>
    /// Opens a buyer show's detail screen and loads its first page of comments. Both callers pass
    /// false for the flag; the first page is always a fresh list.
    /// </summary>
    public void OpenOnesShowCanvas(ShowInfoData data, bool isMyShow)
    {
        GameObject go = OpenUI(GlobalConstant.UIName.OneShowCanvas);
        OnesShowController controller = go.GetComponent<OnesShowController>();
        controller.SetShowInfo(data);
        StartCoroutine(GetShowComment(controller, data.id));
    }

    private IEnumerator GetShowComment(OnesShowController controller, int showId)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("pageSize", 10);
        formData.AddField("page", 1);
        formData.AddField("buyersShowId", showId);
        // With the viewer's id the server can tell which comments this user liked.
        if (LoginController.userServerLoginData != null)
        {
            formData.AddField("myUserId", LoginController.userServerLoginData.result.user.id);
            formData.AddField("token", LoginController.userServerLoginData.result.token);
        }
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.GetOnesShowComment, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.Log(webRequest.error);
            OpenBtnTips("网络断开连接！", () => StartCoroutine(GetShowComment(controller, showId)), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            CommentInfoData data = new CommentInfoData();
            JsonUtility.FromJsonOverwrite(webRequest.downloadHandler.text, data);
            // The screen may have been closed while the list was loading.
            if (data.status == 0 && controller != null)
            {
                controller.SetCommentInfo(data.result, true);
            }
        }
    }

    /// <summary>
    /// Opens the thread of one comment; the controller loads its replies in Start.
    /// </summary>
    public void OpenCommentCommentUI(CommentData comment, ShowInfoData show)
    {
        GameObject go = OpenUI(GlobalConstant.UIName.OnesCommentCanvas);
        OnesCommentCanvasController controller = go.GetComponent<OnesCommentCanvasController>();
        controller.playerCommentData = comment;
        controller.infoData = show;
    }

    /// <summary>
    /// Reloads the user's orders and shows tab index of MyOrderCanvas: 0 all orders, 1 unpaid.
    /// One card (Resources/UI/OrderInfoItem) per order goes into the canvas's ScrollRect content.
    /// </summary>
    public void OpenMyOrderCanvas(int index)
    {
        Player.Instance.OrderIndex = index;
        Player.Instance.GetOrderList(() =>
        {
            GameObject go = OpenUI(GlobalConstant.UIName.MyOrderCanvas);
            Transform content = go.GetComponentInChildren<ScrollRect>().content;
            foreach (Transform old in content)
            {
                Destroy(old.gameObject);
            }
            GameObject itemPre = Resources.Load<GameObject>(UIPath + OrderItemName);
            foreach (OrderInfo info in Player.Instance.orderInfoDic[index])
            {
                GameObject item = Instantiate(itemPre);
                item.transform.SetParent(content, false);
                item.transform.localScale = Vector3.one;
                item.SetActive(true);
                item.GetComponent<OrderInfoShowController>().SetOrderInfo(info);
            }
        });
    }

    /// <summary>
    /// Opens the model carousel for one ClothType value.
    /// </summary>
    public void OpenSelectClothCanvas(int clothType)
    {
        GameObject go = OpenUI(GlobalConstant.UIName.SelectCanvas);
        go.GetComponent<NextController>().SetClothInfo(clothType);
    }
}
