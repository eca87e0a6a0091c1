/*
 * Drives one row of the shopping cart. It shows an item's name, size, print choice, unit price,
 * quantity and picture, and reports every change to ShoppingCarController through
 * ObserverNotificationCenter. The quantity buttons and the ChangeSizeAndYinHua notification edit
 * the item data in place and post ChangeBuyList, while the toggle posts OpenBottomPay. When the
 * controller broadcasts OnClickDeleteBtn or UpdateShopCar with a dictionary containing this row's
 * id, the row sends a delete or update request. On success it posts RemoveBuyList or
 * RemoveChangeList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ShoppingItemController : MonoBehaviour
{
    /// <summary>
    /// This is the cart entry the row shows. It is edited in place and posted to the controller on
    /// each change.
    /// </summary>
    private ShoppingCarInfoData itemInfoData;
    private bool isChange;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text sizeText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private RawImage modelImg;
    [SerializeField]
    private Text countText;
    [SerializeField]
    private Toggle toggle;

      
    private void Start()
    {
        ObserverNotificationCenter.Instance.AddObserver(this, "OnClickDeleteBtn", OnClickDeleteBtn);
        ObserverNotificationCenter.Instance.AddObserver(this, "ChangeSizeAndYinHua", ChangeSizeAndYinHua);
        ObserverNotificationCenter.Instance.AddObserver(this, "UpdateShopCar", UpdateShopCar);

        // Ticking and unticking adds the row to, or removes it from, the cart's purchase list.
        toggle.onValueChanged.AddListener(delegate { OnClickToggle(toggle.isOn); });
    }

    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnClickDeleteBtn");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "ChangeSizeAndYinHua");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "UpdateShopCar");
    }

    public void SetItemInfo(ShoppingCarInfoData data)
    {
        itemInfoData = data;
        StartCoroutine(SetInfo());
    }

    private IEnumerator SetInfo()
    {
        // Fields are filled one frame after SetItemInfo. ChangeSizeAndYinHua reruns this coroutine
        // to refresh them.
        yield return null;
        nameText.text = itemInfoData.model3dModel.name;
        string chartletWay = string.Empty;
        // chartletWay 0 shows no print label, 1 shows the first label, and any other value shows
        // the second.
        if (itemInfoData.chartletWay == 0)
        {
            chartletWay = string.Empty;
        }
        else if (itemInfoData.chartletWay == 1)
        {
            chartletWay = "胶版印刷";
        }
        else
        {
            chartletWay = "数码印花";
        }
        sizeText.text = $"{itemInfoData.size}号  {chartletWay}";


        // The unit price adds YinHuaPrice when ifChartlet is 1, matching how ShoppingCarController
        // totals the line.
        float price = itemInfoData.model3dModel.price;
        Debug.LogError(itemInfoData.ifChartlet);
        if (itemInfoData.ifChartlet == 1)
        {
            price += AppLocalData.YinHuaPrice;
        }
        priceText.text = $"¥{price:N2}";
        countText.text = itemInfoData.quantity.ToString();
        SetUrlPicture(itemInfoData.screenshotFront);
    }

    public void SetUrlPicture(string url)
    {
         
        // The texture is cached under the https: form of the URL, in the same cache SetImage uses.
        if (!Player.Instance.OrderModelDic.ContainsKey(url))
        {
            StartCoroutine(SetModelImg(url));
        }
        else
        {
            modelImg.texture = Player.Instance.OrderModelDic[url];
        }
    }

    private IEnumerator SetModelImg(string url)
    {
        url = url.Replace("http:", "https:");
        WWW www = new WWW(url);
        yield return www;
        // A failed download is neither cached nor shown, so a later call fetches it again.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }
        Texture2D texture2D = www.texture;
        www.Dispose();
        if (!Player.Instance.OrderModelDic.ContainsKey(url))
        {
            Player.Instance.OrderModelDic.Add(url, texture2D);
        }
        modelImg.texture = texture2D;
    }

    public void OnClickAddBtn()
    {
        itemInfoData.quantity++;
        countText.text = itemInfoData.quantity.ToString();
        // The controller records the edit and uploads it only when the cart is closed or paid.
        ObserverNotificationCenter.Instance.PostNotify("ChangeBuyList", itemInfoData);

    }

    public void OnClickReduceBtn()
    {
        // Quantity never drops below 1 here; removing an item goes through deletion.
        if (itemInfoData.quantity > 1)
        {
            itemInfoData.quantity--;
            countText.text = itemInfoData.quantity.ToString();
            ObserverNotificationCenter.Instance.PostNotify("ChangeBuyList", itemInfoData);
        }

    }

    private void ChangeSizeAndYinHua(object[] obj)
    {
        int id = (int)obj[0];
        // Every row receives this notification, and only the one whose id matches applies it.
        if (id != itemInfoData.id)
            return;
        // The payload is id, size, print choice and quantity. The print choice must be a number
        // string, because it is parsed into chartletWay.
        string size = obj[1].ToString();
        string chartletw = obj[2].ToString() == "2" ? "数码印花" : "胶板印刷";
        int count = (int)obj[3];
        itemInfoData.quantity = count;
        itemInfoData.chartletWay = int.Parse(obj[2].ToString());
        itemInfoData.size = size;
        ObserverNotificationCenter.Instance.PostNotify("ChangeBuyList", itemInfoData);
        StartCoroutine(SetInfo());
    }


    public void OnCLickSizeBtn()
    {
        // Opens the pay canvas in UpdataCar mode with this row's item.
        PayController controller = UIManager.Instance.OpenPayCanvas(OpenPayPath.UpdataCar);
        controller.OpenWithShopping(itemInfoData);
    }

    public void OnClickToggle(bool value)
    {
        ObserverNotificationCenter.Instance.PostNotify("OpenBottomPay", value, itemInfoData);
    }

    private void OnClickDeleteBtn(object[] obj)
    {
        // obj[0] is the controller's Buylist, so only ticked rows send a delete request.
        Dictionary<int, ShoppingCarInfoData> list = obj[0] as Dictionary<int, ShoppingCarInfoData>;
        if (list.ContainsKey(itemInfoData.id))
        {
            StartCoroutine(DeleteShoppingCar());
        }
    }

    private void UpdateShopCar(object[] obj)
    {
        Dictionary<int, ShoppingCarInfoData> list = obj[0] as Dictionary<int, ShoppingCarInfoData>;
        if (list.ContainsKey(itemInfoData.id))
        {
            StartCoroutine(UpdateShoppingCar());
        }
    }

    /// <summary>
    /// 删除节点
    /// </summary>
    /// <returns></returns>
    private IEnumerator DeleteShoppingCar()
    {
        WWWForm formData = new WWWForm();
        // The request identifies the user by the login token and user id from LoginController, and
        // the cart entry by its id.
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("id", itemInfoData.id);

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.DeleteShoppingCarInfo, formData);
        yield return webRequest.SendWebRequest();
        // On a network or HTTP error a tip is shown whose button restarts this request.
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () =>
            {
                StartCoroutine(DeleteShoppingCar());
            }, false);
        }
        else
        {
            // Only a 200 response confirms the delete. The controller then drops the id, and the
            // row destroys itself, which unregisters its observers.
            if (webRequest.responseCode == 200)
            {

                string json = webRequest.downloadHandler.text;
                Debug.LogError("json:" + json);
                ObserverNotificationCenter.Instance.PostNotify("RemoveBuyList", itemInfoData.id);
                Destroy(gameObject);
            }
        }
    }

    private IEnumerator UpdateShoppingCar()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("id", itemInfoData.id);
        formData.AddField("quantity", itemInfoData.quantity);
        formData.AddField("size", itemInfoData.size);
        formData.AddField("chartletWay", itemInfoData.chartletWay);

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.UpdateShoppingCarInfo, formData);
        // The wait canvas opened here is closed by ShoppingCarController once its Changelist is
        // empty.
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () =>
            {
                StartCoroutine(UpdateShoppingCar());
            }, false);
        }
        else
        {
            // A 200 response removes the item from the controller's pending changes.
            if (webRequest.responseCode == 200)
            {

                string json = webRequest.downloadHandler.text;
                Debug.LogError("json:" + json);
                ObserverNotificationCenter.Instance.PostNotify("RemoveChangeList", itemInfoData.id);
            }
        }
    }

    /// <summary>
    /// Uses the same check as UpdateShopCar: an update starts only when this row's id is in the
    /// given dictionary.
    /// </summary>
    private void UpdataShopping(object[] obj)
    {
        Dictionary<int, ShoppingCarInfoData> list = obj[0] as Dictionary<int, ShoppingCarInfoData>;
        if (list.ContainsKey(itemInfoData.id))
        {
            StartCoroutine(UpdateShoppingCar());
        }
    }
}
