/*
 * Shows one reply in the reply list, bound by SetInfo, and handles liking it and starting a reply
 * to it. Likes use the same delayed send as the comment above, and the reply button posts
 * OnClickPlayerCommentComment with this reply's data for the canvas that owns the input.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnesCommentCommentController : MonoBehaviour {
  [SerializeField] private RawImage headImg;
  [SerializeField] private Text TimeText;
  [SerializeField] private Text NameText;
  [SerializeField] private Text content;
  [SerializeField] private Text praiseCountText;
  [SerializeField] private GameObject NoPraise;
  private float timerCtrl = 0.8f;
  private CommentCommentData commentData;
  private bool IsClick;
  private float timer;
  private int clickCount;

  private void Start() {

  }
  private void OnDestroy() {
  }
  private void Update() {
    if (IsClick) {
      timer += Time.deltaTime;
      if (timer >= timerCtrl) {
        IsClick = false;
        timer = 0f;
        // An odd tap count means the like state changed during the last 0.8 s of taps.
        if (clickCount % 2 != 0) {
          // The like is credited to the reply's author.
          Player.Instance.ClickPraiseBtn(commentData.id, PraiseType.CommentaryComments, commentData.userId);
        }

        clickCount = 0;
      }
    }
  }
  public void SetInfo(CommentCommentData data) {
    commentData = data;
    var postTime = Player.Instance.GetDateTime(data.createTime);
    TimeText.text = postTime.ToString("yyyy-MM-dd HH:mm:ss");

    NameText.text = data.userModel.nickname;
    Player.Instance.SetUrlPicture(data.userModel.headPhoto, headImg);
    var commentStr = string.Format("{0}", commentData.comment);
    // A non-zero type is a reply to a reply, shown as 回复 @name：text, so toUserModel must then be
    // set.
    if (commentData.type != 0) {
      commentStr = string.Format("回复 @{0}：{1}", commentData.toUserModel.nickname, commentData.comment);
    }

    content.text = commentStr;
    content.gameObject.SetActive(true);

    praiseCountText.text = data.praise.ToString();
    NoPraise.SetActive(data.thumbUp == 0);
  }
  /// <summary>
  /// Flips the like display at once, e.g. an unliked count of 3 becomes 4; Update sends the request
  /// after the taps stop.
  /// </summary>
  public void OnClickPraiseBtn() {
    IsClick = true;
    timer = 0f;
    clickCount++;
    NoPraise.SetActive(!NoPraise.activeSelf);
    int count = int.Parse(praiseCountText.text);
    count = NoPraise.activeSelf ? count -1 : count + 1;
    praiseCountText.text = count.ToString();
  }
  public void OnClickReplyBtn() {
    ObserverNotificationCenter.Instance.PostNotify("OnClickPlayerCommentComment", commentData);
  }
}
