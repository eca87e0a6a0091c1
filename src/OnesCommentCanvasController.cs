/*
 * Shows one comment on a show together with its replies, loads the replies ten per page from the
 * server, and sends new replies and likes. Start asks for the first page, and reaching the bottom
 * of the scroll view asks for the next one, with isWait keeping a single page request in flight.
 * Each page is merged into list by id and bound to row objects kept in CommentObjList. The reply
 * input opens either for the comment itself or, through the OnClickPlayerCommentComment
 * notification posted by a reply row, for a chosen reply, and iscommentComment and replyData carry
 * that choice to the send request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class OnesCommentCanvasController : MonoBehaviour {
  [SerializeField] private Text CommentCountText;
  [SerializeField] private GameObject OnesInfoCommentPre;
  [SerializeField] private Transform InfoCommentParent;
  [SerializeField] private ScrollRect scrollRect;
  [SerializeField] private Text moreBtnText;
  [SerializeField] private InputField commetnInput;
  [SerializeField] private Text CommentPlaceholder;
  [SerializeField] private GameObject commentPannel;
  [SerializeField] private RawImage commentHeadImg;
  [SerializeField] private RawImage headImg;
  [SerializeField] private Text TimeText;
  [SerializeField] private Text NameText;
  [SerializeField] private Text content;
  [SerializeField] private Text praiseCountText;
  [SerializeField] private GameObject NoPraise;
  [SerializeField] private Text PraiseCountText;
  public CommentData playerCommentData;
  public ShowInfoData infoData;
  private List<GameObject> CommentObjList = new List<GameObject>();
  private CommentCommentData replyData;
  /// <summary>
  /// Seconds without a like tap before Update sends the like state.
  /// </summary>
  private float timerCtrl = 0.8f;
  private bool IsClick;
  private float timer;
  /// <summary>
  /// Taps since the last sent like; only an odd count leaves the state changed, so only an odd
  /// count sends a request.
  /// </summary>
  private int clickCount;
  /// <summary>
  /// Cleared while a reply is being sent, so repeated taps on send post only once.
  /// </summary>
  private bool isclickSend = true;
  private bool hasNextPage = true;
  private int total;
  /// <summary>
  /// True sends a reply to the comment itself (type 0), false a reply to replyData (type 1).
  /// </summary>
  private bool iscommentComment;

  /// <summary>
  /// Number of entries in list already bound to rows; it chooses the next page to ask for and where
  /// binding resumes.
  /// </summary>
  private int Infoindex;
  private int lastIndex;
  /// <summary>
  /// Set while a scroll-triggered page request is pending, so further scroll events ask for
  /// nothing.
  /// </summary>
  private bool isWait;
  private List<CommentCommentData> list = new List<CommentCommentData>();
  private void Start() {
    // Infoindex is 0 here, so this fetches page 1; isWait is not set for this request.
    StartCoroutine(GetOnesShowInfo(Infoindex / 10 + 1));
    ObserverNotificationCenter.Instance.AddObserver(this, "OnClickPlayerCommentComment", OnClickPlayerCommentComment);
    // The input area shows the logged-in user's photo, while SetInfo fills the header with the
    // comment author's.
    Player.Instance.SetUrlPicture(LoginController.userServerLoginData.result.user.headPhoto, commentHeadImg);
    SetInfo();
  }



  /// <summary>
  /// Each tap resets timer, so the like is sent once taps have stopped for timerCtrl seconds. An
  /// even number of taps, such as like then unlike, returns to the starting state and sends
  /// nothing. The FreshPraise post lets the list row for this comment flip its own display to
  /// match.
  /// </summary>
  private void Update() {
    if (IsClick) {
      timer += Time.deltaTime;
      if (timer >= timerCtrl) {
        IsClick = false;
        timer = 0f;
        if (clickCount % 2 != 0) {
          Player.Instance.ClickPraiseBtn(playerCommentData.id, PraiseType.Comment, playerCommentData.userId);
          ObserverNotificationCenter.Instance.PostNotify("FreshPraise", playerCommentData.id);
        }
  
        clickCount = 0;
      }
    }
  }
  private void OnDestroy() {
    ObserverNotificationCenter.Instance.RemoveObserver(this, "OnClickPlayerCommentComment");
  }
  public void ScrollViewValueChange(Vector2 pos) {
    // A verticalNormalizedPosition of 0 is the bottom of the content. The page follows from the
    // rows held: with 10 rows it is 10 / 10 + 1 = 2, and with 13 (10 paged plus 3 own replies) it
    // is still 2, and SetCommentInfo drops that page's repeated rows by id.
    if (scrollRect.verticalNormalizedPosition <= 0 && hasNextPage && !isWait) {
      isWait = true;
      StartCoroutine(GetOnesShowInfo((Infoindex / 10 + 1)));
    }
    // Any scroll hides the reply input panel.
    commentPannel.SetActive(false);
  }
  public void SetInfo() {
    var postTime = Player.Instance.GetDateTime(playerCommentData.createTime);
    TimeText.text =postTime.ToString("yyyy-MM-dd HH:mm:ss");

    NameText.text = playerCommentData.userModel.nickname;
    Player.Instance.SetUrlPicture(playerCommentData.userModel.headPhoto, headImg);
    content.text = playerCommentData.comment;
    content.gameObject.SetActive(true);

    praiseCountText.text = playerCommentData.praise.ToString();
    // NoPraise shown means this user has not liked the comment; OnClickPraiseBtn reads its
    // visibility as the current state.
    NoPraise.SetActive(playerCommentData.thumbUp == 0);
  }
  /// <summary>
  /// Merges a page of replies into list and binds rows for the entries past Infoindex. With isFresh
  /// the page replaces list and every row is destroyed; otherwise an item whose id is already in
  /// list is skipped, so overlapping pages add nothing twice.
  /// </summary>
  public void SetCommentInfo(CommentCommentDataList data,bool isFresh = true) {
    var commentCountText = data.total == 0 ? "未评论" : string.Format("共{0}条评论", data.total);
    total = data.total;
    CommentCountText.text = commentCountText;
    hasNextPage = data.hasNextPage;
    // Once the server reports no next page, the end text shows and scrolling stops requesting.
    if (!hasNextPage) {
      moreBtnText.gameObject.SetActive(true);
      moreBtnText.text = "没有了";
    }
    if (isFresh) {
      list.Clear();
      list = data.list;
      ClearCommentObjList();

    } else {
      foreach (var item in data.list) {
      var t =  list.Find(d => d.id == item.id);
        if (t == null) {
          list.Add(item);
        }
      }
    }
    // Example: with 10 entries bound and a page adding 10 new ids, lastIndex is 10, Infoindex
    // becomes 20, and rows 10 to 19 are bound.
    lastIndex = Infoindex;
    Infoindex = list.Count;
    for (int i = lastIndex; i < Infoindex; i++) {
      GameObject Obj;
      // An index that already has a row reuses it and rebinds it to the entry at that index.
      if (i < CommentObjList.Count) {
        Obj = CommentObjList[i];
      } else {
        Obj = Instantiate(OnesInfoCommentPre);
        Obj.transform.SetParent(InfoCommentParent);
        Obj.transform.localScale = Vector3.one;
        // After SetParent the new row is the last child, so childCount - 2 moves it just ahead of
        // the parent's previous last child, keeping that child at the bottom.
        Obj.transform.SetSiblingIndex(InfoCommentParent.childCount - 2);
        Obj.SetActive(true);
        CommentObjList.Add(Obj);
      }
      var comment = Obj.GetComponent<OnesCommentCommentController>();
      comment.SetInfo(list[i]);
    }
  }
  /// <summary>
  /// Requests one page of replies to this comment. On a network or HTTP error the tip's button
  /// retries the same page, and isWait stays set until then. On HTTP 200 with status 0 the page is
  /// appended.
  /// </summary>
  private IEnumerator GetOnesShowInfo(int index) {
    var formData = new WWWForm();
    formData.AddField("pageSize", 10);
    formData.AddField("page", index);
    formData.AddField("myUserId", LoginController.userServerLoginData.result.user.id);
    formData.AddField("token", LoginController.userServerLoginData.result.token);
    formData.AddField("buyersShowCommentId", playerCommentData.id);
    var webRequest = UnityWebRequest.Post(GlobalConstant.URL.GetCommentCommentInfo, formData);
    yield return webRequest.SendWebRequest();
    if (webRequest.isNetworkError || webRequest.isHttpError) {
      Debug.Log(webRequest.error);
      UIManager.Instance.OpenBtnTips("网络断开连接！", () => {
        StartCoroutine(GetOnesShowInfo(index));
      });
    } else if (webRequest.responseCode == 200) {
      var dataJson = webRequest.downloadHandler.text;
      var Commentdata = new CommentCommentInfoData();
      JsonUtility.FromJsonOverwrite(dataJson, Commentdata);
      if (Commentdata.status == 0)  {
        SetCommentInfo(Commentdata.result, false);
        // isWait stays set for 0.2 s after the rows are bound, so scroll events during that time
        // ask for nothing.
        yield return new WaitForSeconds(0.2f);
        isWait = false;
      }
    }
    // A refused page (non-zero status or a code other than 200) leaves the next scroll free to ask
    // again; a lost connection keeps it for the tip's retry.
    if (!webRequest.isNetworkError && !webRequest.isHttpError) {
      isWait = false;
    }
  }
  private void ClearCommentObjList() {
    for (int i = 0; i < CommentObjList.Count; i++) {
      Destroy(CommentObjList[i]);
    }
    CommentObjList.Clear();
  }
  public void OnClickCloseBtn() {
    UIManager.Instance.CloseUI(GlobalConstant.UIName.OnesCommentCanvas);
  }
  private void OpenCommentUI(string str) {
    commentPannel.SetActive(true);
    commetnInput.text = string.Empty;
    CommentPlaceholder.text = str;
  }
  public void OnClickCommentBtn() {
    OpenCommentUI("说点什么吧");
    iscommentComment = true;
  }
  /// <summary>
  /// A reply row's reply button sends its own data as obj[0]; the input then opens addressed to
  /// that reply's author.
  /// </summary>
  private void OnClickPlayerCommentComment(params object[] obj) {

    replyData = obj[0] as CommentCommentData;
    string placeholder = string.Format("回复  {0}", replyData.userModel.nickname);
    iscommentComment = false;
    OpenCommentUI(placeholder);
  }
  /// <summary>
  /// Empty input only shows a tip, and isclickSend blocks a second send until the response to the
  /// first arrives.
  /// </summary>
  public void OnClickSendBtn() {

    if (commetnInput.text == string.Empty) {
      UIManager.Instance.OpenTipsUI("评论不能为空");
      return;
    }
    if (isclickSend) {
      isclickSend = false;
      if (iscommentComment) {
        StartCoroutine(SendBuyShowCommentComment(0));
      } else {
        StartCoroutine(SendBuyShowCommentComment(1));
      }
    }
  }
  /// <summary>
  /// Type 0 answers the comment, and type 1 answers replyData, adding that reply's id and author as
  /// the target. isclickSend is freed as soon as any response arrives. The retry after an error
  /// reads the input text again when it runs.
  /// </summary>
  private IEnumerator SendBuyShowCommentComment(int type) {
    var formData = new WWWForm();
    formData.AddField("token", LoginController.userServerLoginData.result.token);
    formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
    formData.AddField("buyersShowId", infoData.id);
    formData.AddField("buyersShowCommentId", playerCommentData.id);
    formData.AddField("type", type);
    if (type == 1) {
      formData.AddField("buyersShowCommentCommentId", replyData.id);
      formData.AddField("toUserId", replyData.userId);
    }
    formData.AddField("showUserId", infoData.userId);
    formData.AddField("comment", commetnInput.text);
    var webRequest = UnityWebRequest.Post(GlobalConstant.URL.SendCommentCommentBuyShow, formData);
    yield return webRequest.SendWebRequest();
    isclickSend = true;
    if (webRequest.isNetworkError || webRequest.isHttpError) {
      UIManager.Instance.OpenBtnTips("网络断开连接！", () => {
        StartCoroutine(SendBuyShowCommentComment(type));
      });
    } else if (webRequest.responseCode == 200) {
      var dataJson = webRequest.downloadHandler.text;
      Debug.LogError(dataJson);

      var data = new ReplyCommentCommentData();
      JsonUtility.FromJsonOverwrite(dataJson, data);
      // A refused reply keeps the input open and adds no row.
      if (data.status != 0) yield break;

      // The total is raised locally without reloading a page.
      total++;
      var commentCountText = total == 0 ? "未评论" : string.Format("共{0}条评论", total);
      CommentCountText.text = commentCountText;
      var Obj = Instantiate(OnesInfoCommentPre);
      Obj.transform.SetParent(InfoCommentParent);
      Obj.transform.localScale = Vector3.one;
      // New rows go near the top, while paged rows are inserted toward the end. The row is added
      // to CommentObjList and list at the same place and counted in Infoindex, so paged binds start
      // after it and its copy in a later page is dropped by id.
      Obj.transform.SetSiblingIndex(1);
      CommentObjList.Add(Obj);
      Obj.SetActive(true);
      var comment = Obj.GetComponent<OnesCommentCommentController>();
      var commentCommentData = new CommentCommentData();
      commentCommentData = data.result;
      // The new reply's author is filled in locally with the logged-in user.
      commentCommentData.userModel = LoginController.userServerLoginData.result.user;
      // Only a reply to a reply names its target: the author of the reply answered.
      commentCommentData.toUserModel = type == 1 ? replyData.userModel : null;
      list.Add(commentCommentData);
      Infoindex = list.Count;
      comment.SetInfo(commentCommentData);
      commetnInput.text = string.Empty;
      // Lets the list row for this comment raise its reply count.
      ObserverNotificationCenter.Instance.PostNotify("FreshCommentCommentCount", playerCommentData.id);
    }

  }
  /// <summary>
  /// Flips the like display at once and leaves the request to Update. With a count of 5 and
  /// NoPraise shown, a tap hides NoPraise and shows 6; a second tap shows it again and returns 5.
  /// </summary>
  public void OnClickPraiseBtn() {
    IsClick = true;
    timer = 0f;
    clickCount++;
    NoPraise.SetActive(!NoPraise.activeSelf);
    int count = int.Parse(PraiseCountText.text);
    count = NoPraise.activeSelf ? count -1 : count + 1;
    PraiseCountText.text = count.ToString();
  }
}
