using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Bottom tab bar (MenuCanvas): 首页, 精彩, 消息, 购物车, 我的. Each tab opens its screen and
/// closes the screen of the tab it leaves. "CallBackAgain" (a tab's screen was closed, or login
/// was cancelled) goes back to the tab before.
/// </summary>
public class MenuCanvasController : MonoBehaviour
{
    // On for the current tab.
    [SerializeField] private Toggle mainToggle;
    [SerializeField] private Toggle showToggle;
    [SerializeField] private Toggle messageToggle;
    [SerializeField] private Toggle buyToggle;
    [SerializeField] private Toggle myToggle;

    private BtnType currentBtn = BtnType.None;
    private BtnType lastBtn = BtnType.None;

    private void Start()
    {
        ObserverNotificationCenter.Instance.AddObserver(this, "CallBackAgain", CallBackAgain);
        // Tabs that need a login ask for it with their own name, posted again after login.
        ObserverNotificationCenter.Instance.AddObserver(this, "OnClickShowBtn", OnClickShowBtn);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnClickMessageBtn", OnClickMessageBtn);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnClickBuyBtn", OnClickBuyBtn);
    }

    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "CallBackAgain");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnClickShowBtn");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnClickMessageBtn");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnClickBuyBtn");
    }

    //首页
    public void OnClickMainBtn()
    {
        SetCurrentBtn(BtnType.Main);
        ObserverNotificationCenter.Instance.PostNotify("OpenMainCanvas", true);
        // The Loading screen follows this as "SetLoadingText"(loaded, total).
        ObserverNotificationCenter.Instance.PostNotify("SetLoadingText", 0, 1);
        Player.Instance.GetFabricInfo(() => ObserverNotificationCenter.Instance.PostNotify("SetLoadingText", 1, 1));
    }

    //精彩
    public void OnClickShowBtn()
    {
        SetCurrentBtn(BtnType.Show);
        if (IsLogin("OnClickShowBtn"))
        {
            UIManager.Instance.OpenUI(GlobalConstant.UIName.BuyShowCanvas);
        }
    }

    //消息
    public void OnClickMessageBtn()
    {
        SetCurrentBtn(BtnType.Message);
        if (IsLogin("OnClickMessageBtn"))
        {
            UIManager.Instance.OpenUI(GlobalConstant.UIName.NoticeCanvas);
        }
    }

    //购物车
    public void OnClickBuyBtn()
    {
        SetCurrentBtn(BtnType.Buy);
        // A cart already on screen is kept, with its unsent changes.
        if (IsLogin("OnClickBuyBtn") && UIManager.Instance.GetUI(GlobalConstant.UIName.ShoppingCarCanvas) == null)
        {
            StartCoroutine(GetShoppingCarInfo());
        }
    }

    //我的: SceneController asks for a login if needed and opens MyCenterCanvas, under my designs when they are open.
    public void OnClickMyBtn()
    {
        SetCurrentBtn(BtnType.My);
        ObserverNotificationCenter.Instance.PostNotify("OnclickCenterBtn");
        GameObject designs = UIManager.Instance.GetUI(GlobalConstant.UIName.DesignManagerCanvas);
        if (designs != null)
        {
            designs.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Goes back to the tab before the current one (首页 when there is none).
    /// </summary>
    private void CallBackAgain()
    {
        // The show feed also opens outside its tab (after posting a show); its back button closes it.
        UIManager.Instance.CloseUI(GlobalConstant.UIName.BuyShowCanvas);
        BtnType back = lastBtn == BtnType.None ? BtnType.Main : lastBtn;
        lastBtn = BtnType.Main;
        switch (back)
        {
            case BtnType.Show:
                OnClickShowBtn();
                break;
            case BtnType.Message:
                OnClickMessageBtn();
                break;
            case BtnType.Buy:
                OnClickBuyBtn();
                break;
            case BtnType.My:
                OnClickMyBtn();
                break;
            default:
                OnClickMainBtn();
                break;
        }
    }

    /// <summary>
    /// Marks the tab and closes the screen of the tab left behind.
    /// </summary>
    private void SetCurrentBtn(BtnType type)
    {
        if (type != currentBtn)
        {
            switch (currentBtn)
            {
                case BtnType.Show:
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.BuyShowCanvas);
                    break;
                case BtnType.Message:
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.NoticeContentCanvas);
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.NoticeCanvas);
                    break;
                case BtnType.Buy:
                    // The cart sends its pending changes, then closes itself.
                    ObserverNotificationCenter.Instance.PostNotify("OnClickCloseBtn");
                    break;
                case BtnType.My:
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.MyCenterCanvas);
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.DesignManagerCanvas);
                    break;
            }
            if (currentBtn != BtnType.None)
            {
                lastBtn = currentBtn;
            }
            currentBtn = type;
        }
        mainToggle.isOn = type == BtnType.Main;
        showToggle.isOn = type == BtnType.Show;
        messageToggle.isOn = type == BtnType.Message;
        buyToggle.isOn = type == BtnType.Buy;
        myToggle.isOn = type == BtnType.My;
    }

    /// <summary>
    /// False (and the login panel shown) when nobody is logged in; actionName is posted after login.
    /// </summary>
    private bool IsLogin(string actionName)
    {
        if (LoginController.userServerLoginData == null)
        {
            LoginController.Instance.SetLoginPanelActive(actionName);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads the cart into Player.shoppingCarList, then shows it.
    /// </summary>
    IEnumerator GetShoppingCarInfo()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.ShopingCarInfo, formData);
        yield return webRequest.SendWebRequest();
        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(GetShoppingCarInfo()), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            ShoppingCarData data = new ShoppingCarData();
            JsonUtility.FromJsonOverwrite(webRequest.downloadHandler.text, data);
            if (data.status != 0)
            {
                UIManager.Instance.OpenTipsUI("获取信息失败，请重新登录");
                yield break;
            }
            Player.Instance.shoppingCarList = data.result ?? new List<ShoppingCarInfoData>();
            // The user may have moved to another tab while the list was loading.
            if (currentBtn == BtnType.Buy)
            {
                GameObject go = UIManager.Instance.OpenUI(GlobalConstant.UIName.ShoppingCarCanvas);
                go.GetComponent<ShoppingCarController>().CreateGoodInfo();
            }
        }
    }
}
