/*
 * Shows a paged feed of buyer posts: either the public feed, with or without the newest flag, or
 * only the logged-in user's own posts when isMyShow is set. GetBuyerShowInfo posts a form for one
 * page of five, appends the results to list and calls CreateShowInfo, which builds a row from
 * showInfoPre for each post not yet shown. A fresh request clears the feed and starts at page 1,
 * while scrolling to the bottom asks for the next page and appends it. The last request's
 * arguments are kept so a failed request can be retried from the error tip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


/// <summary>
/// 买家秀UI.
/// </summary>
public class BuyShowController : MonoBehaviour {

    [SerializeField] private GameObject showInfoPre;
    [SerializeField] private Transform showInfoParent;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private GameObject newestObj;
    [SerializeField] private GameObject hotObj;
    [SerializeField] private GameObject topButtons;

    // 存储创建的对象
    private List<GameObject> showInfoList = new List<GameObject>();
    /// <summary>
    /// Every post received since the last fresh request, in arrival order; rows are built from it
    /// by index.
    /// </summary>
    private List<ShowInfoData> list = new List<ShowInfoData>();
    /// <summary>
    /// Holds whichever of newestObj and hotObj is active, so a tab switch can hide it before
    /// showing the other.
    /// </summary>
    private GameObject showGameObj;
    private Vector3 pos;
    private float ParentHeight;
    /// <summary>
    /// Number of posts already turned into rows; the next page number is derived from it.
    /// </summary>
    private int Infoindex;
    private int lastIndex;
    /// <summary>
    /// Set while a next-page request is in flight, so repeated scroll events at the bottom start
    /// only one request; it is cleared 0.2 s after a successful response.
    /// </summary>
    private bool isWait;
    public bool isMyShow;
    // 是否有下一页
    private bool hasNextPage = true;
    /// <summary>
    /// Arguments of the last GetBuyerShowInfo call, reused by AgainGetBuyerShowInfo for a retry and
    /// by paging to keep the same sort order.
    /// </summary>
    private int Aindex;
    private bool AisCreate;
    private bool AisNewest;

    private void Start()
    {
        InitView();
        // Infoindex is still 0 here, so this asks for page 0, but GetBuyerShowInfo forces page 1
        // whenever isCreate is true.
        StartCoroutine(GetBuyerShowInfo(Infoindex / 5));
        showGameObj = newestObj;
        showGameObj.SetActive(true);
    }

    private void OnDestroy()
    {
        
    }

    public void ScrollViewValueChange(Vector2 pos)
    {
        // verticalNormalizedPosition reaches 0 at the bottom of the list.
        if (scrollRect.verticalNormalizedPosition <= 0 && hasNextPage && !isWait)
        {
            isWait = true;
            // Infoindex counts loaded posts in pages of five, so 10 posts gives page 10 / 5 + 1 =
            // 3, in the sort order of the list shown (AisNewest, set by its last request).
            StartCoroutine(GetBuyerShowInfo(Infoindex / 5 + 1, false, AisNewest));

        }
    }

    /// <summary>
    /// 初始化View界面.
    /// </summary>
    void InitView()
    {
        // The top buttons switch the sort order, which the own-posts view does not show; that view
        // also raises its canvas to order 4 so it draws over canvases with a lower sortingOrder.
        topButtons.SetActive(!isMyShow);
        if (isMyShow)
        {
            Canvas canvas = gameObject.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder = 4;
            }
        }
    }

    /// <summary>
    /// 创建模型.
    /// </summary>
    public void CreateShowInfo(bool isCreate = true)
    {
        if (isCreate)
        {
            // 清除历史记录
            ClearList();
        }
        // For an append, rows from the old count up to the new count are built: with 5 posts shown
        // and a page of 5 arriving, lastIndex is 5, Infoindex becomes 10, and rows 5 to 9 are
        // made.
        lastIndex = Infoindex;
        Infoindex = list.Count;
        // 创建新对象
        for (int i = lastIndex; i < Infoindex; i++)
        {
            GameObject obj;
            // A row already present at this position is reused; otherwise a new one is parented
            // under showInfoParent with its scale reset to one.
            if (i < showInfoList.Count)
            {
                obj = showInfoList[i];
            }
            else
            {
                obj = Instantiate(showInfoPre);
                showInfoList.Add(obj);
                obj.transform.SetParent(showInfoParent);
                obj.transform.localScale = Vector3.one;
            }

            // The row's name is its index in list.
            obj.name = i.ToString();
            obj.SetActive(true);
            ShowInfoController controller = obj.GetComponent<ShowInfoController>();
            if (controller != null)
            {
                controller.SetShowInfo(list[i], isMyShow);
            }

        }
    }

    void ClearList()
    {
        for (int i = 0; i < showInfoList.Count; i++)
        {
            // Rows are destroyed rather than pooled, so a fresh request rebuilds every row.
            Destroy(showInfoList[i]);
        }

        showInfoList.Clear();
        pos = Vector3.zero;
        Infoindex = 0;
        ParentHeight = 0;
    }

    void AgainGetBuyerShowInfo()
    {
        StartCoroutine(GetBuyerShowInfo(Aindex, AisCreate, AisNewest));
    }

    IEnumerator GetBuyerShowInfo(int index, bool isCreate = true, bool isNewest = true)
    {
        // A fresh request discards the loaded posts and asks for page 1, whatever index was
        // passed.
        if (isCreate)
        {
            Infoindex = 0;
            list.Clear();
            index = 1;
        }
        Aindex = index;
        AisCreate = isCreate;
        AisNewest = isNewest;

        WWWForm formData = new WWWForm();
        formData.AddField("pageSize", 5);
        formData.AddField("page", index);
        // The token and user id come from the stored login result, so a login must have completed
        // first; own posts are filtered by userId and the public feed by ifShow.
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("myUserId", LoginController.userServerLoginData.result.user.id);
        if (isMyShow)
        {
            formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        }
        else
        {
            formData.AddField("ifShow", 1);
        }
        // When the flag is false no newest field is sent; OnClickHotBtn makes that request.
        if (isNewest)
        {
            formData.AddField("newest", 1);
        }

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.BuyerShowList, formData);
        yield return webRequest.SendWebRequest();

        // On failure a tip offers AgainGetBuyerShowInfo, which repeats this request with the saved
        // arguments.
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainGetBuyerShowInfo, false);
        }
        else
        {
            if (webRequest.responseCode == 200)
            {
                string dataJson = webRequest.downloadHandler.text;
                Debug.Log(dataJson);

                ShowInfoListData showData = new ShowInfoListData();
                JsonUtility.FromJsonOverwrite(dataJson, showData);
                // Once the server reports no next page, scrolling to the bottom stops requesting
                // more.
                hasNextPage = showData.result.hasNextPage;
                for (int i = 0; i < showData.result.list.Count; i++)
                {
                    list.Add(showData.result.list[i]);
                }
                CreateShowInfo(isCreate);

                yield return new WaitForSeconds(0.2f);
                isWait = false;
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// 点击关闭按钮.
    /// </summary>
    public void OnClickCloseBtn()
    {
        // The own-posts view closes its canvas; the public feed instead posts the CallBackAgain
        // notification.
        if (isMyShow)
            UIManager.Instance.CloseUI(GlobalConstant.UIName.BuyShowCanvas);
        else
            ObserverNotificationCenter.Instance.PostNotify("CallBackAgain", new object[0]);
    }

    public void OnClickNewestBtn()
    {
        // A tab switch starts a fresh request, so the list is cleared and page 1 is loaded in the
        // new order.
        StartCoroutine(GetBuyerShowInfo(1));
        showGameObj.SetActive(false);
        showGameObj = newestObj;
        showGameObj.SetActive(true);
    }

    public void OnClickHotBtn()
    {
        StartCoroutine(GetBuyerShowInfo(1, true, false));
        showGameObj.SetActive(false);
        showGameObj = hotObj;
        showGameObj.SetActive(true);
    }
}
