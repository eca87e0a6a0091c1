/*
 * Displays one shared post as a card: author avatar, name and formatted time, a shortened text,
 * praise and comment counts, and one image object per non-empty picture URL. SetShowInfo fills the
 * card from a ShowInfoData and keeps that data in infoData, which the click handlers, notification
 * callbacks and delete request all read, so it must run before any of them. Praise taps flip the
 * display at once, but a request is sent only after taps stop for timerCtrl seconds, and only if
 * their count is odd. Notifications that carry a post id update the counts when the id matches
 * this card. A confirmed delete posts to the server and destroys the card on a 200 reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowInfoController : MonoBehaviour
{
    [SerializeField]
    private RawImage headImg;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text timeAndInfo;
    [SerializeField]
    private Text content;
    [SerializeField]
    private Transform photo;
    [SerializeField]
    private GameObject imagePre;
    [SerializeField]
    private GameObject NoPraise;
    [SerializeField]
    private Text PraiseCountText;
    [SerializeField]
    private Text CommentsText;
    [SerializeField]
    private GameObject deleteBtn;

    public Button lookBtn;

    float height;
    ShowInfoData infoData;

    void Start()
    {
        // Both handlers receive an object array whose first element is a post id; OnDestroy
        // removes these same two names.
        ObserverNotificationCenter.Instance.AddObserver(this, GlobalConstant.NtName.DianZanShow, DianZanShow);
        ObserverNotificationCenter.Instance.AddObserver(this, GlobalConstant.NtName.AddCommentCount, AddCommentCount);
    }

    void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, GlobalConstant.NtName.DianZanShow);
        ObserverNotificationCenter.Instance.RemoveObserver(this, GlobalConstant.NtName.AddCommentCount);
    }

    #region 点赞双击处理事件

    /// <summary>
    /// IsClick, timer and clickCount together debounce praise taps; timerCtrl is the quiet time in
    /// seconds that must pass after the last tap.
    /// </summary>
    bool IsClick;
    [SerializeField]
    float timerCtrl = 0.8f;
    float timer = 0;
    int clickCount;

    void Update()
    {
        if (IsClick)
        {
            timer += Time.deltaTime;
            if (timer >= timerCtrl)
            {
                IsClick = false;
                timer = 0;
                // An even count means the taps cancelled each other out. With the default 0.8, two
                // taps within 0.8 s give clickCount 2 and no request, while three give 3 and one
                // request, which matches the single net flip shown on screen.
                if (clickCount % 2 != 0)
                {
                    //点赞请求
                    Player.Instance.ClickPraiseBtn(infoData.id, PraiseType.Theme, infoData.userId);
                }
                clickCount = 0;
            }
        }
    }
    #endregion

    #region 外部调用

    public void SetShowInfo(ShowInfoData data, bool isMyShow)
    {
        infoData = data;
        string showText = infoData.comment;
        // Text of 36 or more characters is cut to 36 and gets an ellipsis; a null or empty one
        // shows "分享图片".
        if (showText != null && showText.Length >= 36)
        {
            showText = showText.Substring(0, 36) + "...";
        }
        else if (showText == null || showText == string.Empty)
        {
            showText = "分享图片";
        }

        // NoPraise is shown when thumbUp is 0; the praise handlers later use its active state as
        // the not-liked flag.
        NoPraise.SetActive(data.thumbUp == 0);
        PraiseCountText.text = data.praise.ToString();
        content.text = showText;
        CommentsText.text = data.comments.ToString();

        //设置头像
        nameText.text = infoData.userModel.nickname;
        System.DateTime time = Player.Instance.GetDateTime(infoData.createTime);
        timeAndInfo.text = time.ToString("yyyy-MM-dd HH:mm:ss");
        Player.Instance.SetUrlPicture(data.userModel.headPhoto, headImg, false);
        CreateImage();

        deleteBtn.SetActive(isMyShow);
    }
    #endregion

    #region 设置图片
    void CreateImage()
    {
        // Images are created in a fixed order, the two screenshots and then picture1 to picture7,
        // so at most nine children are added under photo.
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

    void SetImageInfo(string url)
    {
        if (url == null || url == string.Empty)
            return;
        GameObject go = Instantiate(imagePre);
        go.transform.SetParent(photo);
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        SetImage img = go.transform.GetComponentInChildren<SetImage>();
        img.SetImageInfo(url, true);
    }
    #endregion

    #region 按钮点击方法

    public void OnClickPraiseBtn()
    {
        IsClick = true;
        timer = 0;
        clickCount++;
        // The display toggles immediately so each tap is visible; Update later decides whether a
        // request is sent.
        NoPraise.SetActive(!NoPraise.activeSelf);
        // Requires the text to hold an integer, as SetShowInfo writes it. Example: praise 5 with
        // thumbUp 0 shows NoPraise; a tap hides it and the count becomes 6, and a second tap shows
        // it again and returns 5.
        int count = int.Parse(PraiseCountText.text);
        count = NoPraise.activeSelf ? count - 1 : count + 1;
        PraiseCountText.text = count.ToString();
    }

    public void OnClickCommentBtn()
    {
        UIManager.Instance.OpenOnesShowCanvas(infoData, false);
    }

    void AddCommentCount(object[] obj)
    {
        int id = (int)obj[0];
        // Notifications for other posts are ignored, so every card can listen on the same name.
        if (id == infoData.id)
        {
            infoData.comments++;
            CommentsText.text = infoData.comments.ToString();
        }
    }

    private void DianZanShow(object[] obj)
    {
        int id = (int)obj[0];
        if (id == infoData.id)
        {
            // Same toggle as a tap, but thumbUp is also kept in step so infoData matches the
            // display; no request is sent from here.
            NoPraise.SetActive(!NoPraise.activeSelf);
            int count = int.Parse(PraiseCountText.text);
            count = NoPraise.activeSelf ? count - 1 : count + 1;
            PraiseCountText.text = count.ToString();
            infoData.thumbUp = NoPraise.activeSelf ? 0 : 1;
        }
    }

    #region 删除
    public void OnClickDeleteBtn()
    {
        // The delete request starts only from the confirmation callback.
        UIManager.Instance.OpenBtnTips("确定要删除这个肆衣秀吗？", () => { StartCoroutine(DeleteInfo()); }, true);
    }

    IEnumerator DeleteInfo()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("id", infoData.id);
        var webRequest = UnityEngine.Networking.UnityWebRequest.Post(GlobalConstant.URL.DeleteMyShow, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(DeleteInfo()); }, false);
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        }
        else
        {
            // Only a 200 reply removes the card; any other status code leaves it in place with no
            // message.
            if (webRequest.responseCode == 200)  //如果获得了服务器返回的值，运行以下代码
            {
                string str = webRequest.downloadHandler.text;
                Destroy(this.gameObject);
            }
        }
    }
    #endregion
    #endregion
}
