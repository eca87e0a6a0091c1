/*
 * Runs the shopping-cart screen. It lists cart items in batches of six as the user scrolls and
 * keeps a running total for the ticked items. It also holds back closing or paying until edited
 * items have been sent to the server. Rows talk to it only through ObserverNotificationCenter:
 * they post OpenBottomPay, ChangeBuyList, RemoveBuyList and RemoveChangeList. This class posts
 * OnClickDeleteBtn and UpdateShopCar with its dictionaries, so rows whose ids are listed act on
 * them. Observers are added in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class ShoppingCarController : MonoBehaviour
{
    [SerializeField]
    private GameObject goodInfoPre;
    [SerializeField]
    private Transform goodInfoParent;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private GameObject tips;
    [SerializeField]
    private GameObject bottom;
    [SerializeField]
    private Text AmountText;
    private Action CallBack = null;

    /// <summary>
    /// Holds the items ticked for purchase, keyed by item id. It drives the total, deletion and the
    /// order.
    /// </summary>
    private Dictionary<int, ShoppingCarInfoData> Buylist;
    /// <summary>
    /// Holds the items whose quantity, size or print choice changed but which the server has not
    /// yet confirmed, keyed by item id.
    /// </summary>
    private Dictionary<int, ShoppingCarInfoData> Changelist;
    /// <summary>
    /// Counts the cart entries already instantiated, which is also where the next batch starts.
    /// </summary>
    private int Infoindex;
    private float amount;
    private void Start()
    {
        Buylist = new Dictionary<int, ShoppingCarInfoData>();
        Changelist = new Dictionary<int, ShoppingCarInfoData>();

        ObserverNotificationCenter.Instance.AddObserver(this, "OpenBottomPay", OpenBottomPay);
        ObserverNotificationCenter.Instance.AddObserver(this, "RemoveBuyList", RemoveBuyList);
        ObserverNotificationCenter.Instance.AddObserver(this, "ChangeBuyList", ChangeBuyList);
        ObserverNotificationCenter.Instance.AddObserver(this, "RemoveChangeList", RemoveChangeList);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnClickCloseBtn", OnClickCloseBtn);

    }
    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OpenBottomPay");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "RemoveBuyList");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "ChangeBuyList");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "RemoveChangeList");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnClickCloseBtn");
    }

    /// <summary>
    /// 滑动控制条改变触发
    /// </summary>
    /// <param name="pos"></param>
    public void ScrollViewValueChange(Vector2 pos)
    {
        // Reaching the bottom of the list loads the next batch, until every entry in
        // shoppingCarList has a row.
        if (scrollRect.verticalNormalizedPosition <= 0f && Infoindex < Player.Instance.shoppingCarList.Count)
        {
            CreateGoodInfo();
        }
    }

    public void CreateGoodInfo()
    {
        int startindex = Infoindex;
        Infoindex += 6;
        tips.SetActive(false);
        // The batch end is clamped to the list size. With 14 entries and 12 shown, the end becomes
        // 14, so only entries 12 and 13 are created.
        Infoindex = Infoindex < Player.Instance.shoppingCarList.Count ? Infoindex : Player.Instance.shoppingCarList.Count;
        for (int i = startindex; i < Infoindex; i++)
        {
            var obj = Instantiate(goodInfoPre);
            obj.transform.SetParent(goodInfoParent);
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);
            ShoppingItemController controller = obj.GetComponent<ShoppingItemController>();
            controller.SetItemInfo(Player.Instance.shoppingCarList[i]);
        }
    }

    /// <summary>
    /// 关闭按钮按下
    /// </summary>
    public void OnClickClose()
    {
        ObserverNotificationCenter.Instance.PostNotify("CallBackAgain");
    }

    //关闭当前的obj
    public void OnClickCloseBtn()
    {
        // Closing waits until every pending change has been sent; RemoveChangeList calls CallBack
        // once Changelist is empty.
        CallBack = CloseShopcarCanvas;
        if (Changelist.Count == 0)
            CloseShopcarCanvas();
        else
            ObserverNotificationCenter.Instance.PostNotify("UpdateShopCar", Changelist);
    }
    
    private void CloseShopcarCanvas()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.ShoppingCarCanvas);
    }
    

    /// <summary>
    /// 选中的商品
    /// </summary>
    /// <param name="obj"></param>
    private void OpenBottomPay(object[] obj)
    {
        // The payload comes from ShoppingItemController.OnClickToggle: first whether the item is
        // ticked, then its data.
        bool value = (bool)obj[0];
        ShoppingCarInfoData data = obj[1] as ShoppingCarInfoData;


        if (value)
        {
            if (Buylist.ContainsKey(data.id))
            {
                Buylist[data.id] = data;
            }
            else
            {
                Buylist.Add(data.id, data);
            }
        }
        else
        {
            if (Buylist.ContainsKey(data.id))
            {
                Buylist.Remove(data.id);
            }
        }

        SettleAccounts();

    }

    /// <summary>
    /// 预结算
    /// </summary>
    private void SettleAccounts()
    {
        // The pay bar is shown only while at least one item is ticked.
        if (Buylist.Count > 0)
        {
            bottom.SetActive(true);
            amount = 0;
            foreach (var buybean in Buylist)
            {
                float price = buybean.Value.model3dModel.price;
                //选择了印花
                if (buybean.Value.ifChartlet == 1)
                {
                    price += AppLocalData.YinHuaPrice;
                }

                // Each line adds the unit price, plus YinHuaPrice when ifChartlet is 1, times
                // quantity. Price 100, YinHuaPrice 20 and quantity 2 add 240, shown as ¥240.00.
                amount += price * buybean.Value.quantity;
            }
            AmountText.text = $"¥{amount:N2}";
        }
        else
            bottom.SetActive(false);
    }
   
    
    /// <summary>
    /// 删除按钮按下
    /// </summary>
    public void OnClickDeleteBtn()
    {
        // The wait canvas stays up until RemoveBuyList sees Buylist become empty.
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        ObserverNotificationCenter.Instance.PostNotify("OnClickDeleteBtn", Buylist);
    }

    /// <summary>
    /// 接收到删除请求
    /// </summary>
    /// <param name="obj"></param>
    public void RemoveBuyList(object[] obj)
    {
        // A row posts this after the server confirms its deletion. The item also leaves
        // Changelist, so no update is sent for it.
        int id = (int)obj[0];
        if (Buylist.ContainsKey(id))
        {
            Buylist.Remove(id);
        }
        if (Changelist.ContainsKey(id))
        {
            Changelist.Remove(id);
        }
        // Only the last confirmed deletion closes the wait canvas and shows the success tip.
        if (Buylist.Count == 0)
        {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            UIManager.Instance.OpenTipsUI("删除成功！");
            bottom.SetActive(false);
        }
    }

    public void RemoveChangeList(object[] obj)
    {
        int id = (int)obj[0];

        
        if (Changelist.ContainsKey(id))
        {
            Changelist.Remove(id);
        }
        if(Changelist.Count == 0)
        {
            // CallBack is set only by the close and pay handlers, so updates confirmed outside
            // those flows just empty the list.
            if(CallBack != null)
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                CallBack();
            }
            CallBack = null;
        }
    }

    /// <summary>
    /// 接收到改变请求
    /// </summary>
    /// <param name="obj"></param>
    public void ChangeBuyList(object[] obj)
    {
        ShoppingCarInfoData data = obj[0] as ShoppingCarInfoData;
        // A newer edit of the same item replaces the older one, so only the latest values are
        // sent.
        if (Changelist.ContainsKey(data.id))
        {
            Changelist[data.id] = data;
        }
        else
        {
            Changelist.Add(data.id, data);
        }
        // The total is recalculated only when the edited item is ticked.
        if (Buylist.ContainsKey(data.id))
        {
            Buylist[data.id] = data;
            SettleAccounts();
        }
           
    }
    /// <summary>
    /// 去结算按下
    /// </summary>
    public void OnClickPayBtn()
    {
        CallBack = PayAction;
        // With nothing pending, the order opens at once. Otherwise rows upload their changes, and
        // RemoveChangeList runs PayAction after the last one succeeds.
        if (Changelist.Count == 0)
        {
            CallBack();
            CallBack = null;
        }
        else
            ObserverNotificationCenter.Instance.PostNotify("UpdateShopCar", Changelist);
    }

    /// <summary>
    /// 发起订单操作
    /// </summary>
    private void PayAction()
    {
        // The pay canvas opens in BuyCar mode and receives the ticked items as a list.
        PayController controller = UIManager.Instance.OpenPayCanvas(OpenPayPath.BuyCar);
        List<ShoppingCarInfoData> list = new List<ShoppingCarInfoData>();
        foreach (var item in Buylist)
        {
            list.Add(item.Value);
        }
        controller.OpenWithShopCarPlaceOrder(list);
    }
}
