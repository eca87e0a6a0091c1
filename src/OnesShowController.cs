/*
 * Shows one user's show post with its photos, like button and paged comments. SetShowInfo must run
 * first: it stores the post, and every later step reads it. SetCommentInfo binds comment pages
 * into reused or new rows. A scroll to the bottom, once LoadMoreComment has armed paging, fetches
 * the next page of ten through GetOnesShowInfo. Like taps are settled in Update, posts and replies
 * go through send coroutines guarded by isclickSend, and reply targets arrive by the
 * "OnClickPlayerComment" notification. Buy and add-to-cart fetch the sub-order and hand it to the
 * pay canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using System;

public class OnesShowController : MonoBehaviour
{
    [SerializeField] Text ThemeShowText;
    [SerializeField] Text showerNameText;
    [SerializeField] RawImage HeadImg;//个人头像
    [SerializeField] Text TimeText;//时间
    [SerializeField] Transform photo;//照片父物体
    [SerializeField] GameObject imagePre;//照片预设体
    /// <summary>
    /// Active while the post is not liked; each tap flips it at once, before any request is sent.
    /// </summary>
    [SerializeField] GameObject NoPraise; //点赞按钮
    [SerializeField] Text content;
    [SerializeField] GameObject CommentPannel;
    [SerializeField] Text CommentPlaceholder;
    [SerializeField] InputField commetnInput;
    [SerializeField] Text CommentCountText;
    [SerializeField] GameObject OnesInfoCommentPre;
    [SerializeField] Transform InfoCommentParent;
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] Text moreBtnText;
    [SerializeField] RawImage commentHeadImg;
    [SerializeField] Text titleText;

    /// <summary>
    /// Set by SetShowInfo; the comment title, paging, sending and ordering all read it.
    /// </summary>
    private ShowInfoData infoData;
    /// <summary>
    /// Comment being replied to, set from the row's notification and read by SetShowInfo's reply
    /// coroutine.
    /// </summary>
    private CommentData playerCommentData;
    private bool IsClick = false;
    private float timer = 0;
    /// <summary>
    /// Quiet window in seconds; each tap restarts it, and Update acts only after it passes with no
    /// tap.
    /// </summary>
    private float timerCtrl = 0.8f;
    private int clickCount = 0;
    /// <summary>
    /// Chooses the send route: true posts a reply to playerCommentData, false a top-level comment.
    /// </summary>
    private bool iscommentComment = false;
    /// <summary>
    /// Count of comments already bound to rows; after each bind it equals list.Count and it sets
    /// the next page to fetch.
    /// </summary>
    private int Infoindex = 0;
    private int lastIndex;
    /// <summary>
    /// Row objects in the same order as list, so index i of both refers to one comment.
    /// </summary>
    private List<GameObject> CommentObjList = new List<GameObject>();
    /// <summary>
    /// True while no comment or reply request is in flight.
    /// </summary>
    private bool isclickSend = true;
    private bool hasNextPage = true;
    /// <summary>
    /// Armed by LoadMoreComment; once set it stays set in this class.
    /// </summary>
    private bool beginNextPage = false;
    private bool isWait = false;
    /// <summary>
    /// Comments in bind order; appended pages skip ids already present.
    /// </summary>
    private List<CommentData> list = new List<CommentData>();
    /// <summary>
    /// Server comment count, raised locally for each comment this user posts.
    /// </summary>
    private int total;
    // Start is called before the first frame update
    void Start()
    {
        // Loads the logged-in user's avatar into the comment bar; the two subscriptions pair with
        // the removals in OnDestroy.
        Player.Instance.SetUrlPicture(LoginController.userServerLoginData.result.user.headPhoto, commentHeadImg, false);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnClickPlayerComment", OnClickPlayerComment);
        ObserverNotificationCenter.Instance.AddObserver(this, "SetCommentRect", SetCommentRect);
    }
    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnClickPlayerComment");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "SetCommentRect");
    }
    // Update is called once per frame
    void Update()
    {
        // Taps are settled by parity: three taps within the window give an odd count, so one
        // praise request and one "DianZanShow" notice are sent. Two taps are even, so nothing is
        // sent, and NoPraise is back where it began.
        if (IsClick)
        {
            timer += Time.deltaTime;
            if (timer >= timerCtrl)
            {
                IsClick = false;
                timer = 0;
                if (clickCount % 2 != 0)
                {
                    Player.Instance.ClickPraiseBtn(infoData.id, PraiseType.Theme, infoData.userId);
                    ObserverNotificationCenter.Instance.PostNotify("DianZanShow", infoData.id);

                }
                clickCount = 0;
            }
        }
    }
    public void ScrollViewValueChange(Vector2 pos)
    {
        // Fires only at the bottom of the scroll, after LoadMoreComment has armed beginNextPage,
        // while the server reports more pages and no fetch is in flight. isWait blocks repeat
        // requests from the many value-change events of one scroll.
        if (scrollRect.verticalNormalizedPosition <= 0 && hasNextPage && beginNextPage && !isWait)
        {
            isWait = true;
            // Page is Infoindex / 10 + 1 with integer division: 23 bound comments ask for page 3,
            // and 20 also ask for page 3. Any overlap with rows already shown is dropped by id in
            // SetCommentInfo.
            StartCoroutine(GetOnesShowInfo((Infoindex / 10) + 1));
        }
    }
    //设置界面信息
    public void SetShowInfo(ShowInfoData data)
    {
        infoData = data;
        string comment = infoData.comment;
        // A thumbUp of 0 means not yet liked, so the like prompt is shown.
        NoPraise.SetActive(data.thumbUp == 0);
        this.content.text = comment;
        showerNameText.text = infoData.userModel.nickname;
        DateTime dataTime = Player.Instance.GetDateTime(infoData.createTime);
        TimeText.text = dataTime.ToString("yyyy-MM-dd HH:mm:ss");
        Player.Instance.SetUrlPicture(data.userModel.headPhoto, HeadImg, false);
        // Adds one image under photo for each non-empty picture URL of the post.
        CreateImage();
    }
    //生成评论列表
    public void SetCommentInfo(CommentDataList data, bool isFresh = true)
    {
        // Zero shows the no-comment label; otherwise the total is shown, e.g. 5 gives "共5条评论".
        string commentCount = data.total == 0 ? "未评论" : string.Format("共{0}条评论", data.total);
        total = data.total;
        CommentCountText.text = commentCount;
        titleText.text = string.Format("{0}的肆衣秀", infoData.userModel.nickname);
        hasNextPage = data.hasNextPage;
        if (!hasNextPage)
        {
            moreBtnText.gameObject.SetActive(true);
            moreBtnText.text = "没有了";
        }
        // A fresh load takes the server page as the whole list, destroys every row and restarts
        // binding from 0. A later page only appends comments whose id is not in list yet.
        if (isFresh)
        {
            list.Clear();
            list = data.list;
            ClearCommentObjList();
            Infoindex = 0;
        }
        else
        {
            foreach (CommentData item in data.list)
            {
                if (list.Find(d => d.id == item.id) == null)
                {
                    list.Add(item);
                }
            }
        }
        // Only new entries are bound. For example, 10 bound plus a page of 10 with 3 repeats gives
        // list 17, so rows 10 to 16 are bound.
        lastIndex = Infoindex;
        Infoindex = list.Count;
        for (int i = lastIndex; i < Infoindex; i++)
        {
            GameObject control;
            // An existing row at this index is rebound in place; otherwise a row is made.
            if (i < CommentObjList.Count)
            {
                control = CommentObjList[i];
            }
            else
            {
                control = GameObject.Instantiate(OnesInfoCommentPre);
                control.transform.SetParent(InfoCommentParent);
                control.transform.localScale = Vector3.one;
                // The new row is the last child after SetParent, so index childCount - 4 leaves
                // three other children after it.
                control.transform.SetSiblingIndex(InfoCommentParent.childCount - 4);
                CommentObjList.Add(control);
                control.SetActive(true);
            }
            OnesCommentController controller = control.GetComponent<OnesCommentController>();
            controller.SetInfo(list[i], infoData);
        }
    }
    //清除评论列表物体
    private void ClearCommentObjList()
    {
        // Destroy takes effect at frame end, but the list is emptied at once, so row indexes
        // restart at 0.
        for (int i = 0; i < CommentObjList.Count; i++)
        {
            Destroy(CommentObjList[i]);
        }
        CommentObjList.Clear();
    }
    IEnumerator GetOnesShowInfo(int index)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("pageSize", 10);
        formData.AddField("page", index);
        formData.AddField("buyersShowId", infoData.id);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.GetOnesShowComment, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.Log(webRequest.error);
            // On failure isWait stays true, so scrolling sends no new page request; the tip's
            // button retries this same page.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(GetOnesShowInfo(index)), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            string dataJson = webRequest.downloadHandler.text;
            CommentInfoData Commentdata = new CommentInfoData();
            JsonUtility.FromJsonOverwrite(dataJson, Commentdata);
            if (Commentdata.status == 0)
            {
                SetCommentInfo(Commentdata.result, false);
                // Further scroll fetches stay blocked for 0.2 s after the page is bound.
                yield return new WaitForSeconds(0.2f);
                isWait = false;
            }
        }
        // A refused page (non-zero status or a code other than 200) leaves the next scroll free to
        // ask again.
        isWait = false;
    }
    //创建图片
    private void CreateImage()
    {
        // Front and back screenshots come first, then picture1 to picture7. Empty ones are
        // skipped, so a post with only a front shot and picture2 shows two images in that order.
        SetImageInfo(infoData.screenshotFront);
        SetImageInfo(infoData.screenshotVerso);
        SetImageInfo(infoData.picture1);
        SetImageInfo(infoData.picture2);
        SetImageInfo(infoData.picture3);
        SetImageInfo(infoData.picture4);
        SetImageInfo(infoData.picture5);
        SetImageInfo(infoData.picture6);
        SetImageInfo(infoData.picture7);
    }
    private void SetImageInfo(string url)
    {
        // A null or empty URL makes no image object.
        if(url == null || url == string.Empty)
        {
            return;
        }
        GameObject obj = GameObject.Instantiate(imagePre);
        obj.transform.SetParent(photo);
        obj.transform.localScale = Vector3.one;
        obj.SetActive(true);
        SetImage controller = obj.transform.GetComponentInChildren<SetImage>();
        controller.SetImageInfo(url, true);
    }
    public void OnClickPraiseBtn()
    {
        // Only the tap count and the timer change here; Update decides later whether a praise
        // request is sent.
        IsClick = true;
        timer = 0;
        clickCount++;
        NoPraise.SetActive(!NoPraise.activeSelf);
    }
    public void CloseCommentUI()
    {
        CommentPannel.SetActive(false);
    }
    private void OpenCommentUI(string str)
    {
        CommentPannel.SetActive(true);//打开评论的UI
        // The input is cleared on each open, so text typed for one target is not sent to another.
        commetnInput.text = string.Empty;
        CommentPlaceholder.text = str;
    }
    public void OnClickCommentBtn()
    {
        OpenCommentUI("说点什么吧");
        iscommentComment = false;
    }
    private void OnClickPlayerComment(params object[] obj)
    {
        // The sender passes the tapped CommentData as obj[0]; its author's nickname fills the
        // placeholder.
        playerCommentData = obj[0] as CommentData;
        string placeholder = string.Format("回复  {0}", playerCommentData.userModel.nickname);
        iscommentComment = true;
        OpenCommentUI(placeholder);
    }
    public void OnClickSendBtn()
    {
        // Only an exactly empty string is refused; text of spaces passes.
        if (commetnInput.text == string.Empty)
        {
            UIManager.Instance.OpenTipsUI("评论不能为空");
            return;
        }
        // A second tap while a send is in flight does nothing.
        if (isclickSend)
        {
            isclickSend = false;
            if (iscommentComment)
            {
                StartCoroutine(SendBuyShowCommentComment());
            }
            else
            {
                StartCoroutine(SendBuyShowComment());
            }
        }
    }
    //发送评论
    IEnumerator SendBuyShowComment()
    {
        WWWForm formData = new WWWForm();
        // Needs the login data; token and user id come from LoginController.
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("buyersShowId", infoData.id);
        formData.AddField("showUserId", infoData.userId);
        formData.AddField("comment", commetnInput.text);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.SendCommentBuyShow, formData);
        yield return webRequest.SendWebRequest();
        // Re-enabled as soon as the request completes, before any status check, so a failed post
        // can be sent again.
        isclickSend = true;
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            // The retry reads commetnInput.text again, so it sends whatever the field holds then.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(SendBuyShowComment()), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            string dataJson = webRequest.downloadHandler.text;
            ReplyCommentData data = new ReplyCommentData();
            JsonUtility.FromJsonOverwrite(dataJson, data);
            // A refused comment keeps the input open and adds no row.
            if (data.status != 0) yield break;
            CloseCommentUI();
            // Lets other listeners raise their count for this show id.
            ObserverNotificationCenter.Instance.PostNotify("AddCommentCount", infoData.id);
            total++;
            // Count after this post, e.g. 4 becomes "共5条评论".
            string commentCount = total == 0 ? "未评论" : string.Format("共{0}条评论", total);
            CommentCountText.text = commentCount;
            GameObject control = GameObject.Instantiate(OnesInfoCommentPre);
            control.transform.SetParent(InfoCommentParent);
            control.transform.localScale = Vector3.one;
            // A newly posted comment is placed at a fixed sibling slot, 8, above the older rows.
            // It is added to CommentObjList and list at the same place and counted in Infoindex,
            // so paged binds start after it and its copy in a later page is dropped by id.
            control.transform.SetSiblingIndex(8);
            CommentObjList.Add(control);
            control.SetActive(true);
            OnesCommentController controller = control.GetComponent<OnesCommentController>();
            CommentData commentdata = new CommentData();
            // The server's comment object is used as is, with the logged-in user set as its author
            // for the row.
            commentdata = data.result;
            commentdata.userModel = LoginController.userServerLoginData.result.user;
            list.Add(commentdata);
            Infoindex = list.Count;
            controller.SetInfo(commentdata, infoData);
            commetnInput.text = string.Empty;
        }
    }
    //发送评论的评论(多加一个说话的人)
    IEnumerator SendBuyShowCommentComment()
    {
        // A reply carries the parent comment id and its author as toUserId, with type 0.
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("buyersShowId", infoData.id);
        formData.AddField("buyersShowCommentId", playerCommentData.id);
        formData.AddField("type", 0);
        formData.AddField("toUserId", playerCommentData.userId);
        formData.AddField("showUserId", infoData.userId); //给哪个爱好者
        formData.AddField("comment", commetnInput.text);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.SendCommentCommentBuyShow, formData);
        yield return webRequest.SendWebRequest();
        isclickSend = true;
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(SendBuyShowCommentComment()), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            string dataJson = webRequest.downloadHandler.text;
            ReplyCommentCommentData data = new ReplyCommentCommentData();
            JsonUtility.FromJsonOverwrite(dataJson, data);
            // A refused reply keeps the input open and refreshes no row.
            if (data.status != 0) yield break;
            CloseCommentUI();
            // The parent id and the reply text go to listeners; this runs before the input is
            // cleared because it reads the text.
            ObserverNotificationCenter.Instance.PostNotify("Commentfresh", playerCommentData.id, commetnInput.text);
            commetnInput.text = string.Empty;
        }
    }
    public void OnClickReturnBtn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.OneShowCanvas);
    }

    //加载更多评论
    public void LoadMoreComment()
    {
        // Only arms paging; the fetch happens on the next scroll to the bottom while a next page
        // exists.
        if (hasNextPage)
        {
            beginNextPage = true;
        }
    }
    private void SetCommentRect(params object[] obj)
    {
        // The sender passes a GameObject. It is hidden now and shown again next frame, and the
        // content position saved here is put back then.
        GameObject summitBtnObj = obj[0] as GameObject;
        Vector3 pos = scrollRect.content.localPosition;
        summitBtnObj.SetActive(false);
        StartCoroutine(SetGameObj(summitBtnObj, pos));

    }
    IEnumerator SetGameObj(GameObject obj, Vector3 pos)
    {
        yield return null;
        obj.SetActive(true);
        scrollRect.content.localPosition = pos;
    }
    //秀加入购物车
    public void OnClickAddShopCar()
    {
        // Index 0 means add to cart and 1 means buy; it is passed on to PayController.ShowOpen.
        StartCoroutine(GetSubOrderInfo(0));
    }
    //秀购买
    public void OnClickBuyBtn()
    {
        StartCoroutine(GetSubOrderInfo(1));
    }
    //获取订单信息
    IEnumerator GetSubOrderInfo(int index)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        // Looks up the order line that this show belongs to.
        formData.AddField("id", infoData.indentSubsidiaryId);


        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.SubOrderInfo, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(GetSubOrderInfo(index)), false);
            yield break;
        }
        // The body is parsed without a 200 check; a status of 0 opens the pay canvas.
        string dataJson = webRequest.downloadHandler.text;
        SubOrderResultData data = new SubOrderResultData();
        JsonUtility.FromJsonOverwrite(dataJson, data);
        if (data.status == 0)
        {
            SubOrderData subOrderData = data.result;
            PayController controller = UIManager.Instance.OpenPayCanvas(OpenPayPath.BuyCar);
            controller.ShowOpen(index, subOrderData);//展示基本信息
        }
    }
}
