/*
 * Fills one notice row and handles replies to a comment notice. SetInfo shows the sender and the
 * time; a like gets its text at once, while a comment chains two requests: GetNoticeInfoData loads
 * the comment, whose buyersShowId then lets GetShowInfoData load the show for SetShowInfo to
 * display. Replying needs that chain to have finished, since OnEndReply and
 * SendBuyShowCommentComment read showInfoData and commentData. isclickSend lets only one reply
 * request run at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

//通知信息
public class NoticeInfoController : MonoBehaviour
{
    [SerializeField] private GameObject replyBtn;
    [SerializeField] private InputField replyInput;
    [SerializeField] private InputField replyEndInput;
    [SerializeField] private GameObject bottom;
    [SerializeField] private RawImage replyHeadImg;
    [SerializeField] private Button showBtn;
    [SerializeField] private RawImage showFirstPhoto;
    [SerializeField] private Text showContentText;

    [SerializeField] private RawImage headImg;
    [SerializeField] private Text TimeText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text connetText;
    [SerializeField] private GameObject ShowObj;
    [SerializeField] private Button sendBtn;
    private NoticeData noticeData;//赞或评论信息
    private CommentData commentData;
    private ShowInfoData showInfoData;//秀场信息
    /// <summary>
    /// True when no reply request is running; it is cleared on send and set again when the request
    /// coroutine ends, whatever the result.
    /// </summary>
    private bool isclickSend = true;

    public void SetInfo(NoticeData data)
    {//赞或评论信息赋值
        noticeData = data;
        replyBtn.gameObject.SetActive(false);
        Player.Instance.SetUrlPicture(noticeData.operatorUserModel.headPhoto, headImg, false);//头像
        System.DateTime dt = Player.Instance.GetDateTime(noticeData.createTime);
        TimeText.text = dt.ToString("yyyy-MM-dd HH:mm:ss");
        nameText.text = noticeData.operatorUserModel.nickname;//名字
        // Only comment notices show the show preview and the reply button.
        ShowObj.SetActive(noticeData.type == (int)NoticeType.Comment);//点击展示秀场跳转是否可见
        
        if (noticeData.type == (int)NoticeType.Comment)
        {//评论通知
            StartCoroutine(GetNoticeInfoData());
            replyBtn.gameObject.SetActive(true);
        }
        else
        {//赞通知
            // A like's text is the sender's nickname followed directly by the notice content.
            connetText.text = noticeData.operatorUserModel.nickname + noticeData.content;
        }
        connetText.gameObject.SetActive(true);//评论内容
    }

    //秀场信息赋值
    private void SetShowInfo()
    {
        Player.Instance.SetUrlPicture(showInfoData.screenshotFront, showFirstPhoto, false);//显示图片

        string showContent = showInfoData.comment;

        // Captions of 36 characters or more are cut to 36 plus an ellipsis, so 40 characters show
        // as 36 plus '...', and exactly 36 is cut too. A null or empty caption gets a fixed
        // share-picture text, and the owner's nickname and a colon go in front.
        if (showContent != null && showInfoData.comment.Length >= 36)
        {//展示秀场：评论不为空就超出36字符 评论加上...  
            showContent = showInfoData.comment.Substring(0, 36) + "...";
        }
        else if (showContent == null || showContent == string.Empty)
        {//展示秀场：评论为空或没有评论 就显示为：分享图片
            showContent = "分享图片";
        }
        showContent = showInfoData.userModel.nickname + ":" + showContent;
        showContentText.text = showContent;//显示评论内容
        // Clearing listeners first keeps a single handler if the show info is loaded again.
        showBtn.onClick.RemoveAllListeners();
        showBtn.onClick.AddListener(OnClickShowBtn);//查看大图
    }

    public void OnEndReply()
    {
        // The typed text is copied into the panel's second input, and that second input is what
        // gets checked and sent.
        replyEndInput.text = replyInput.text;
        bottom.SetActive(true);
        // Shows the show owner's head photo in the reply panel.
        Player.Instance.SetUrlPicture(showInfoData.userModel.headPhoto, replyHeadImg, false);
        sendBtn.onClick.RemoveAllListeners();
        sendBtn.onClick.AddListener(OnClickReplyBtn);//发送评论按钮：调用发送赞评论服务
    }

    public void OnClickReplyBtn()
    {
        // Only an exactly empty string is refused; text made of spaces passes.
        if (replyEndInput.text == string.Empty)
        {//评论为空不让提交
            UIManager.Instance.OpenTipsUI("评论不能为空");
            return;
        }
        if (isclickSend)
        {//防止重复提交
            isclickSend = false;
            StartCoroutine(SendBuyShowCommentComment());//发送评论秀场请求
        }
    }

    public void OnClickShowBtn()
    {
        UIManager.Instance.OpenOnesShowCanvas(showInfoData,false);//展示秀场大图界面
    }

    //请求展示秀场信息服务
    private IEnumerator GetShowInfoData()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);//令牌
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);//用户Id
        formData.AddField("id", commentData.buyersShowId);//秀场Id
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.ShowInfo, formData);
        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {//网络错误或者http错误
            Debug.Log(webRequest.error);
            // On network or HTTP errors the retry prompt restarts the same request; a status other
            // than 0 leaves the row without a show preview.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(GetShowInfoData()); },false);
        }
        else if (webRequest.responseCode == 200)
        {//请求成功请求
            string dataJson = webRequest.downloadHandler.text;//获取服务器返回的结果
            ShowInfoResultData data = new ShowInfoResultData();
            JsonUtility.FromJsonOverwrite(dataJson, data);//将结果转成对象
            if (data.status == 0)
            {//逻辑：0成功 -1登录失败或已过期 1无法请求
                showInfoData = data.result;
                SetShowInfo();//赋值秀场信息 --主要是显示秀场图片和评论
            }
        }
    }

    //请求获取赞或评论服务
    private IEnumerator GetNoticeInfoData()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("id", noticeData.id);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.NoticeInfo, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {//网络错误或者http错误
            Debug.Log(webRequest.error);
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(GetNoticeInfoData()); },false);
        }
        else if (webRequest.responseCode == 200)
        {//请求成功请求
            string dataJson = webRequest.downloadHandler.text;//获取服务器返回的结果
            ReplyCommentData data = new ReplyCommentData();
            JsonUtility.FromJsonOverwrite(dataJson, data); //将结果转成对象
            if (data.status == 0)
            {//逻辑：0成功 -1登录失败或已过期 1无法请求
                commentData = data.result;
                connetText.text = commentData.comment; //评论内容
                // The show request starts only after the comment is stored, since it reads
                // commentData.buyersShowId.
                StartCoroutine(GetShowInfoData());//请求展示秀场服务 --主要是显示秀场图片和评论
            }
        }
    }

    //发送秀场评论服务
    private IEnumerator SendBuyShowCommentComment()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);//令牌
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);//用户Id --请求用户Id
        formData.AddField("buyersShowId", showInfoData.id);//秀场Id
        formData.AddField("buyersShowCommentId", commentData.id);//秀场评论Id
        formData.AddField("type", 0);
        // toUserId comes from the comment record and showUserId from the show record, so both
        // loads must have succeeded.
        formData.AddField("toUserId", commentData.showUserId);//评论的发布者的用户Id
        formData.AddField("showUserId", showInfoData.userId);//秀场的发布者的用户的Id
        formData.AddField("comment", replyEndInput.text);//评论的评论内容
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.SendCommentCommentBuyShow, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {//网络错误或者http错误
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(SendBuyShowCommentComment()); },false);
        }
        else if (webRequest.responseCode == 200)
        {//请求成功请求 --编辑评论的评论输入框文本无，提示【回复成功】
            string dataJson = webRequest.downloadHandler.text;
            replyInput.text = string.Empty;
            replyEndInput.text = string.Empty;
            UIManager.Instance.OpenTipsUI("回复成功");
            bottom.SetActive(false);//关闭回复面板
        }
        // Reached after either branch, so the send button works again after an error; the retry
        // prompt's restart runs as its own coroutine.
        isclickSend = true;
    }

    //取消编辑评论的评论
    public void OnClickBottombtn()
    {
        // Cancelling only hides the panel; replyInput keeps its text for the next OnEndReply.
        bottom.SetActive(false);
    }
}
