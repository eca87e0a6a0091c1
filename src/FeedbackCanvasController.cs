/*
 * Collects a feedback type from a toggle group, a text and an optional photo, and posts them to
 * the server. A photo arrives through the "Completed" notification, registered in Start and
 * removed in OnDestroy, and is kept as PNG bytes. On commit the photo, if any, is uploaded first,
 * and the returned URL is sent with the feedback form. Without a photo the form goes out with an
 * empty picUrl. The waiting canvas opened for the upload stays up until the feedback request
 * answers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class FeedbackCanvasController : MonoBehaviour
{
    [SerializeField] private ToggleGroup deviceToggle;
    [SerializeField] private InputField deviceContent;
    [SerializeField] private RawImage rawImage;

    private byte[] bytes;
    private int feedbackType;

    /// <summary>
    /// Kept so a retry can resend the feedback without uploading the photo again.
    /// </summary>
    private string AphotoUrl;
    private void Start() {
        OnClickToggleGroup();
        ObserverNotificationCenter.Instance.AddObserver(this, "Completed", Completed);
    }

    public void Completed(object[] obj) {

        Texture2D tex = obj[0] as Texture2D;
        rawImage.texture = tex;
        bytes = tex.EncodeToPNG();
        rawImage.gameObject.SetActive(true);
    }
    private void OnDestroy() {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "Completed");
    }
    public void OnClickPhotoBtn() {

        UIManager.Instance.OpenUI(GlobalConstant.UIName.SelectPhotoCanvas);

    }

    private void OnClickToggleGroup() {

        var toggles = deviceToggle.GetComponentsInChildren<Toggle>();
        // Index 0 is switched on before any listener is attached, so feedbackType stays 0 until
        // the user picks. Each toggle's name must parse as an integer, so a toggle named "2" sets
        // feedbackType to 2.
        toggles[feedbackType].isOn = true;
        foreach (var toggle in toggles) {

            toggle.onValueChanged.AddListener(
                (isOn) => {
                    if (isOn == true) {
                        feedbackType = int.Parse(toggle.name);

                    }
                });
        }

    }

    public void OnClickCommitBtn() {
        if (bytes != null) {
            StartCoroutine(UpLoadPhoto(bytes));
        } else {
            StartCoroutine(SaveFeedBack(string.Empty));
        }
    }

    //Request Photo
    IEnumerator UpLoadPhoto(byte[] bytes) {
        WWWForm formData = new WWWForm();
        formData.AddBinaryData("file", bytes);

        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.UpLoadPhoto, formData);

        yield return webRequest.SendWebRequest();

        // Retrying runs the whole commit again, photo upload included.
        if (webRequest.isNetworkError || webRequest.isHttpError) {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            UIManager.Instance.OpenBtnTips("网络断开连接！", OnClickCommitBtn, false);
        } else {
            if (webRequest.responseCode == 200) {
                string data = webRequest.downloadHandler.text;
                ScreenShotData result = new ScreenShotData();
                JsonUtility.FromJsonOverwrite(data, result);
                // On success the waiting canvas stays open until SaveFeedBack closes it.
                if (result.status == 0) {
                    StartCoroutine(SaveFeedBack(result.result));
                } else {
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                    UIManager.Instance.OpenTipsUI(result.e_msg);
                }

            } else {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            }
        }
        webRequest.Dispose();
    }
    void AgainSaveFeedBack() {
        StartCoroutine(SaveFeedBack(AphotoUrl));
    }
    //Request SaveFeedBack
    IEnumerator SaveFeedBack(string photoUrl) {
        AphotoUrl = photoUrl;
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);

        formData.AddField("appType", 2);
        formData.AddField("feedbackType", feedbackType);
        string content = deviceContent.text;
        formData.AddField("content", content);

        formData.AddField("picUrl", photoUrl);
        formData.AddField("phone", LoginController.userServerLoginData.result.user.phone);
        formData.AddField("name", LoginController.userServerLoginData.result.user.nickname);

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.SaveFeedBackUrl, formData);
        yield return webRequest.SendWebRequest();
        // Closed as soon as any response arrives. A success tip shows only for status 0; any other
        // answer shows nothing.
        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);

        if (webRequest.isNetworkError || webRequest.isHttpError) {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainSaveFeedBack, false);
        } else {
            if (webRequest.responseCode == 200) {
                string data = webRequest.downloadHandler.text;
                ScreenShotData result = new ScreenShotData();
                JsonUtility.FromJsonOverwrite(data, result);
                if (result.status == 0) {

                    UIManager.Instance.OpenTipsUI("提交成功！");
                }

            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// Returns to the user info screen.
    /// </summary>
    public void OnClickCloseBtn() {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.FeedbackViewCanvas);
        UIManager.Instance.OpenUI(GlobalConstant.UIName.EditUserInfoCanvas);

    }
}
