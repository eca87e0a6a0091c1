/*
 * Edits the signed-in user's profile: nickname, password and head photo. Each edit posts a form
 * with the token and user id from LoginController.userServerLoginData to UpdateUserURL. On a 200
 * response it writes the new value back into that cached login data and the on-screen texts. The
 * head photo takes two steps: a Completed notification delivers a texture, which is PNG-encoded
 * and uploaded to UpLoadPhoto, and UpdateUserHeadInfo then sends the returned URL. Network
 * failures open a dialog whose button retries the same step.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 编辑用户信息
/// </summary>
public class EditUserInfoController : MonoBehaviour {
    // 头像
    [SerializeField] private RawImage headImg;
    // 修改昵称的头像
    [SerializeField] private RawImage editHeadImg;
    [SerializeField] private InputField nickNameInput;
    //修改完昵称的name
    [SerializeField] private Text nickNameText;
    //编辑昵称的界面的name
    [SerializeField] private Text editNicknameText;
    // 手机号
    [SerializeField] private Text phoneText;
    [SerializeField] private InputField newPassword;
    [SerializeField] private InputField newPasswordAgain;

    /// <summary>
    /// Last texture received from the Completed notification, kept so a retry can re-encode it and
    /// so it can be shown once the server accepts the URL.
    /// </summary>
    Texture2D headTexture;
    /// <summary>
    /// URL returned by the photo upload, sent as headPhoto by UpdateUserHeadInfo.
    /// </summary>
    string headUrl;
    string password;
    /// <summary>
    /// Overwritten with the input text before every nickname request, so this initial value is
    /// never sent.
    /// </summary>
    string nickName="123";
    private void Start() {
        InitView();

        ObserverNotificationCenter.Instance.AddObserver(this, "Completed", UpLoadHearImg);
    }
    private void OnDestroy() {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "Completed");
    }
    #region Public Method
    public void InitView() {
        nickNameInput.text = LoginController.userServerLoginData.result.user.nickname;
        nickNameText.text = LoginController.userServerLoginData.result.user.nickname;
        editNicknameText.text = LoginController.userServerLoginData.result.user.nickname;
        phoneText.text = LoginController.userServerLoginData.result.user.phone;
        // The saved local head image is loaded only when a non-empty value is stored under the key
        // currently held in Player.Instance.headPhoto.
        if (PlayerPrefs.GetString(Player.Instance.headPhoto) != null && PlayerPrefs.GetString(Player.Instance.headPhoto) != string.Empty) {
            headImg.texture = Player.Instance.GetNativeFile(Player.Instance.HeadPath);
            editHeadImg.texture = Player.Instance.GetNativeFile(Player.Instance.HeadPath);
        }
    }

    /// <summary>
    /// 点击保存昵称
    /// </summary>
    public void OnClickSaveNickname() {
        // Only an empty nickname is rejected here; any other text goes to the server as typed.
        if (nickNameInput.text == string.Empty) {
            UIManager.Instance.OpenTipsUI("昵称不能为空！");
            return;
        }
        StartCoroutine(UpdateUserNicknameInfo());
    }
    /// <summary>
    /// 点击保存密码
    /// </summary>
    public void OnClickSavePassword() {
        // Exactly six characters pass: "abc12" (length 5) is rejected and "abc123" (length 6) is
        // accepted.
        if (newPassword.text.Length < 6) {
            UIManager.Instance.OpenTipsUI("密码要在6个字符以上");
            return;
        }
        if (newPassword.text != newPasswordAgain.text) {
            UIManager.Instance.OpenTipsUI("两次密码不一致");
            return;
        }
        StartCoroutine(UpdateUserPasswordInfo());
        
    }

    /// <summary>
    /// 打开编辑地址界面
    /// </summary>
    public void OpenEditAddress() {
        UIManager.Instance.OpenUI(GlobalConstant.UIName.EditAddressUI);
    }
    /// <summary>
    /// 点击切换账号按钮
    /// </summary>
    public void OnClickChangeLoginBtn() {
        LoginController.Instance.SetLoginPanelActive(string.Empty);
        UIManager.Instance.CloseUI(GlobalConstant.UIName.EditUserInfoCanvas);
    }
    /// <summary>
    /// 退出app
    /// </summary>
    public void OnClickExitBtn() {
        Application.Quit();
    }
    #endregion
    #region 上传头像接口
    /// <summary>
    /// 接收上传图片通知
    /// </summary>
    /// <param name="obj"></param>
    private void UpLoadHearImg(object[] obj) {
        // Expects the first notification argument to be a Texture2D.
        headTexture = obj[0] as Texture2D;
        byte[] bytes = headTexture.EncodeToPNG();
        StartCoroutine(UpLoadUserHead(bytes));
    }
    /// <summary>
    /// 再次发送请求
    /// </summary>
    private void AgainUpLoadUserHead() {
        // Re-encodes the texture kept from the notification, so a retry sends the same image.
        byte[] bytes = headTexture.EncodeToPNG();
        StartCoroutine(UpLoadUserHead(bytes));
    }
    /// <summary>
    /// 上传推送用户头像
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpLoadUserHead(byte[] bytes) {
        WWWForm formData = new WWWForm();
        formData.AddBinaryData("file",bytes);
        // The wait canvas opened here stays up through both requests. It is closed on upload
        // failure, on a non-zero status, or when UpdateUserHeadInfo gets any response.
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.UpLoadPhoto, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError) {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainUpLoadUserHead, false);
        } else if (webRequest.responseCode == 200) {
            string urlStr = webRequest.downloadHandler.text;
            Debug.LogError(urlStr);
            ScreenShotData tempData = new ScreenShotData();
            JsonUtility.FromJsonOverwrite(urlStr, tempData);

            if (tempData.status == 0) {
                headUrl = tempData.result;
                // The coroutine runs immediately up to its first yield, so the URL update is
                // already in flight while the PlayerPrefs entry and local file below are written.
                StartCoroutine(UpdateUserHeadInfo());
                // Stores the URL under the key held before the next line reassigns
                // Player.Instance.headPhoto to a phone-based file name.
                PlayerPrefs.SetString(Player.Instance.headPhoto, headUrl);

                Player.Instance.headPhoto = "picture" + LoginController.userServerLoginData.result.user.phone + ".png";
                // The uploaded PNG bytes go to the Work path, and that path is kept in HeadPath,
                // which InitView reads on later visits.
                string filePath = Player.Instance.PathForFile(Player.Instance.headPhoto, "Work");
                Player.Instance.HeadPath = filePath;
                File.WriteAllBytes(filePath, bytes);
            } else {
                UIManager.Instance.OpenTipsUI(tempData.e_msg);
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            }
        }
        webRequest.Dispose();
    }
    #endregion

    #region 上传服务器用户头像
    /// <summary>
    /// 再次发送请求
    /// </summary>
    private void AgainUpdateUserHeadInfo() {
        StartCoroutine(UpdateUserHeadInfo());
    }
    /// <summary>
    /// 更新推送用户个人信息
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateUserHeadInfo() {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("headPhoto", headUrl);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.UpdateUserURL, formData);
        yield return webRequest.SendWebRequest();
        // Closed before the outcome is checked, so the wait canvas goes away on success and
        // failure alike.
        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        if (webRequest.isNetworkError || webRequest.isHttpError) {
            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainUpdateUserHeadInfo, false);
        } else if (webRequest.responseCode == 200) {
            string urlStr = webRequest.downloadHandler.text;
            Debug.LogError(urlStr);
            //更新本地数据
            LoginController.userServerLoginData.result.user.headPhoto = headUrl;
            UIManager.Instance.OpenTipsUI("修改成功！");
            // The kept texture is shown directly instead of reloading the file just written.
            headImg.texture = headTexture;
            editHeadImg.texture = headTexture;
        }
        webRequest.Dispose();
    }
    #endregion

    #region 上传服务器用户昵称
    /// <summary>
    /// 再次发送请求
    /// </summary>
    private void AgainUpdateUserNicknameInfo() {
        StartCoroutine(UpdateUserNicknameInfo());
    }
    /// <summary>
    /// 更新推送用户个人信息
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateUserNicknameInfo() {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        nickName = nickNameInput.text;
        formData.AddField("nickname", nickName);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.UpdateUserURL, formData);
        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError) {
            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainUpdateUserNicknameInfo, false);
        } else if (webRequest.responseCode == 200) {
            //更新本地数据
            LoginController.userServerLoginData.result.user.nickname = nickName;
            UIManager.Instance.OpenTipsUI("修改成功！");
            // All three nickname displays are refreshed from the cached login data, which now
            // holds the accepted value.
            nickNameInput.text = LoginController.userServerLoginData.result.user.nickname;

            nickNameText.text = LoginController.userServerLoginData.result.user.nickname;
            editNicknameText.text = LoginController.userServerLoginData.result.user.nickname;
            // Hides the input's parent object once the server accepts the nickname.
            nickNameInput.transform.parent.gameObject.SetActive(false);
        }
        webRequest.Dispose();
    }
    #endregion

    #region 上传服务器密码

    private IEnumerator UpdateUserPasswordInfo() {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        // Kept in a field so the same value is written into the cached login data once the server
        // accepts it.
        password = newPassword.text;
        formData.AddField("password", password);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.UpdateUserURL, formData);
        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError) {
            // The retry goes through OnClickSavePassword, so both fields are validated again
            // before the request is resent.
            UIManager.Instance.OpenBtnTips("网络断开连接！", OnClickSavePassword, false);
        } else if (webRequest.responseCode == 200) {
            //更新本地数据
            LoginController.userServerLoginData.result.user.password = password;
            UIManager.Instance.OpenTipsUI("修改成功！");
            newPassword.transform.parent.gameObject.SetActive(false);
        }
        webRequest.Dispose();
    }
    #endregion
    public void CloseUI() {
        // The object returned by OpenUI is used to call SetUersName on the personal-center
        // controller, so a changed nickname shows there.
        GameObject myCenterUI = UIManager.Instance.OpenUI(GlobalConstant.UIName.MyCenterCanvas);
        if (myCenterUI != null) {
            MyCenterController myCenterController = myCenterUI.GetComponent<MyCenterController>();
            if (myCenterController != null)
            {
                myCenterController.SetUersName();
            }
        }
        UIManager.Instance.CloseUI(GlobalConstant.UIName.EditUserInfoCanvas);
    }
    /// <summary>
    /// 点击帮助与反馈按钮
    /// </summary>
    public void OnClickFeedbackViewCanvas() {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.EditUserInfoCanvas);
        UIManager.Instance.OpenUI(GlobalConstant.UIName.FeedbackViewCanvas);
    }
    /// <summary>
    /// 修改头像
    /// </summary>
    public void OnClickHeadBtn() {
        UIManager.Instance.OpenUI(GlobalConstant.UIName.SelectPhotoCanvas);
    }
}
