/*
 * Shows one top-level comment in a show's comment list with a preview of its first reply, its
 * reply count and its likes. Start subscribes to three notifications that carry a comment id as
 * their first item. Each handler acts only when that id matches commentData.id, so every row in
 * the list can share them, and OnDestroy removes them. OnesCommentCanvasController posts
 * FreshPraise and FreshCommentCommentCount after its own like or reply, which keeps this row in
 * step without another request. SetInfo must run before any notification arrives, since every
 * handler reads commentData.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OnesCommentController : MonoBehaviour {
  [SerializeField] private RawImage headImg;
  [SerializeField] private Text TimeText;
  [SerializeField] private Text NameText;
  [SerializeField] private Text content;
  [SerializeField] private Text commentCountText;
  [SerializeField] private Text praiseCountText;
  [SerializeField] private GameObject NoPraise;
  [SerializeField] private Text PraiseCountText;
  [SerializeField] private Text OnesCommentContent;

  private bool IsClick;
  private float timer;
  private int clickCount;
  private CommentData commentData;
  private ShowInfoData showData;
  private float timerCtrl = 0.8f;
  private void Start() {
    ObserverNotificationCenter.Instance.AddObserver(this, "Commentfresh", Commentfresh);
    ObserverNotificationCenter.Instance.AddObserver(this,"FreshPraise",FreshPraise);
    ObserverNotificationCenter.Instance.AddObserver(this,"FreshCommentCommentCount",FreshCommentCommentCount);
  }

  private void OnDestroy() {
    ObserverNotificationCenter.Instance.RemoveObserver(this, "FreshPraise");
    ObserverNotificationCenter.Instance.RemoveObserver(this, "Commentfresh");
    ObserverNotificationCenter.Instance.RemoveObserver(this, "FreshCommentCommentCount");
  }

  private void Update() {
    if (IsClick) {
      timer += Time.deltaTime;
      if (timer >= timerCtrl) {
        IsClick = false;
        timer = 0f;
        // The like is sent only when the taps leave the state changed, 0.8 s after the last tap.
        if (clickCount % 2 != 0) {
          Player.Instance.ClickPraiseBtn(commentData.id, PraiseType.Comment, commentData.userId);
        }

        clickCount = 0;
      }
    }
  }
  /// <summary>
  /// Besides filling the texts, this makes the whole row a button that posts OnClickPlayerComment
  /// with this comment's data, reusing a Button already on the object.
  /// </summary>
  public void SetInfo(CommentData data, ShowInfoData showInfoData) {
    commentData = data;
    showData = showInfoData;
    var postTime = Player.Instance.GetDateTime(data.createTime);
    TimeText.text = postTime.ToString("yyyy-MM-dd HH:mm:ss");

    NameText.text = data.userModel.nickname;
    Player.Instance.SetUrlPicture(data.userModel.headPhoto, headImg);
    content.text = data.comment;
    content.gameObject.SetActive(true);
    praiseCountText.text = data.praise.ToString();
    SetCommentCommentInfo();
    NoPraise.SetActive(data.thumbUp == 0);
    var btn = gameObject.GetComponent<Button>();
    if (btn == null) {
      btn = gameObject.AddComponent<Button>();
    }
    btn.onClick.AddListener(()=> {
      ObserverNotificationCenter.Instance.PostNotify("OnClickPlayerComment", data);
    });

  }
  /// <summary>
  /// With no replies, the block holding the count and preview is hidden. Otherwise the first reply
  /// is shown as name回复@target：text when toUserId is non-zero and as name:text when not. A first
  /// reply whose user id is 0 hides only the preview line and keeps the count.
  /// </summary>
  private void SetCommentCommentInfo() {
    if (commentData.comments == 0) {
       commentCountText.transform.parent.gameObject.SetActive(false);
    } else {
      string Comment = string.Empty;
      if (commentData.firstCustomizationAppBuyersShowCommentComment.toUserId != 0) {
        Comment = string.Format("{0}回复@{1}：{2}",commentData.firstCustomizationAppBuyersShowCommentComment.userModel.nickname, 
                                                    commentData.firstCustomizationAppBuyersShowCommentComment.toUserModel.nickname,
                                                    commentData.firstCustomizationAppBuyersShowCommentComment.comment);
      } else {
        Comment = string.Format("{0}:{1}",commentData.firstCustomizationAppBuyersShowCommentComment.userModel.nickname, 
                                              commentData.firstCustomizationAppBuyersShowCommentComment.comment);
      }
      OnesCommentContent.text = Comment;
      OnesCommentContent.gameObject.SetActive(commentData.firstCustomizationAppBuyersShowCommentComment.userModel.id != 0);
      commentCountText.text = string.Format("共{0}条评论", commentData.comments);
    }
  }
  /// <summary>
  /// Flips the like display and count at once; Update sends the request later.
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
  /// <summary>
  /// obj[0] is the comment id and obj[1] the new reply's text. For a first reply the hidden block
  /// is shown and the preview line is reused. Otherwise the preview line is cloned with the
  /// logged-in user's name and the text and placed near the top of the block, so earlier lines
  /// stay.
  /// </summary>
  private void Commentfresh(params object[] obj) {
    var commentId = (int)obj[0];
    if (commentId == commentData.id) {
      var content = obj[1].ToString();
      var cText = OnesCommentContent.text;
      if (commentData.comments == 0) {
        commentCountText.transform.parent.gameObject.SetActive(true);
        OnesCommentContent.gameObject.SetActive(true);
        cText = string.Empty;
      }
      commentData.comments++;
      commentCountText.text = string.Format("共{0}条评论", commentData.comments);
      // An empty preview, including the first-reply case above, is filled in place rather than
      // cloned.
      if (cText == string.Empty) {
        cText = string.Format("{0}:{1}",LoginController.userServerLoginData.result.user.nickname,content);
        OnesCommentContent.text = cText;
      } else {
        cText = string.Format("{0}:{1}",LoginController.userServerLoginData.result.user.nickname, content);
        var textObj = Instantiate(OnesCommentContent);
        textObj.transform.SetParent(OnesCommentContent.transform.parent);
        textObj.transform.localScale = Vector3.one;
        StartCoroutine(TempText(textObj.transform));
        textObj.text = cText;
      }
    }
  }
  /// <summary>
  /// Moves the clone to sibling index 1 one frame after it is created.
  /// </summary>
  private IEnumerator TempText(Transform t) {
    yield return null;
    t.SetSiblingIndex(1);
  }
  /// <summary>
  /// Mirrors a like already sent from the reply view: toggles the display and count without sending
  /// another request.
  /// </summary>
  private void FreshPraise(params object[] obj) {
    var id = (int)obj[0];
    if (id == commentData.id) {
      NoPraise.SetActive(!NoPraise.activeSelf);
      int count = int.Parse(PraiseCountText.text);
      count = NoPraise.activeSelf ? count -1 : count + 1;
      PraiseCountText.text = count.ToString();
    }
  }
  /// <summary>
  /// Raises the reply count after a reply is sent from the reply view; the preview line is left
  /// unchanged.
  /// </summary>
  private void FreshCommentCommentCount(params object[] obj) {
    var id = (int)obj[0];
    if (id == commentData.id) {
      commentData.comments++;
      commentCountText.text = string.Format("共{0}条评论", commentData.comments);
    }
  }

  /// <summary>
  /// Asks UIManager to open the reply view with this comment and its show.
  /// </summary>
  public void OnClickCommentCommentBtn() {
    UIManager.Instance.OpenCommentCommentUI(commentData,showData);
  }
}
