/*
 * Lets the user attach photos to a comment on one model of an order and submit it.
 * OnClickGotoShowBtn fills the panel for the chosen model and builds one toggle per model. The
 * picker opened by the add button posts "Completed" with a Texture2D, which adds a thumbnail and
 * stores the texture and its PNG bytes in two parallel lists; "AddList" adds to the lists without
 * a thumbnail. OnClickReportBtn uploads every stored PNG through SendPicture, collects the
 * returned URLs, and then CommentReport posts the text, the model's screenshots and ids, and those
 * URLs. imgList and picList must stay index-aligned, because deleting a photo removes the same
 * index from both.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class GotoShowController : MonoBehaviour
{
    private List<GameObject> orderList = new List<GameObject>();

    [SerializeField] private Toggle togglePre;
    [SerializeField] private Transform toggleParent;

    [SerializeField] private RawImage Img;
    [SerializeField] private Transform ImgParent;
    [SerializeField] private Button AddImgeBtn;

    [SerializeField] private InputField ReportText;

    [SerializeField] private GameObject GotoShowPannel;

    [SerializeField] private SetImage screenshotFront;
    [SerializeField] private SetImage screenshotVerso;

    /// <summary>
    /// Position in customizationAppIndentSubsidiarySyrevikModels of the model being commented on;
    /// OnClickGotoShowBtn sets it and CommentReport reads it when it builds the form.
    /// </summary>
    private int Infoindex = 0;

    private int ToggleIndex = 0;

    private List<OrderInfo> list;
    private OrderInfo info;

    /// <summary>
    /// PNG bytes to upload, at the same index as their texture in picList.
    /// </summary>
    private List<byte[]> imgList = new List<byte[]>();
    /// <summary>
    /// The same List instance is handed to LookPictureController, so later additions and deletions
    /// show in the viewer.
    /// </summary>
    private List<Texture> picList = new List<Texture>();

    void Start()
    {
        AddImgeBtn.onClick.AddListener(OnPressShowPicker);


        ObserverNotificationCenter.Instance.AddObserver(this, "Completed", Completed);
        ObserverNotificationCenter.Instance.AddObserver(this, "AddList", AddList);
    }

    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "Completed");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "AddList");
    }

    /// <summary>
    /// Stores a screenshot for upload without creating a thumbnail, so it can't be deleted on its
    /// own; only ClearGotoShowPannel removes it. obj[0] must be a Texture2D.
    /// </summary>
    private void AddList(object[] obj)
    {
        Texture2D texture = obj[0] as Texture2D;
        byte[] bytes = ImageConversion.EncodeToPNG(texture);
        imgList.Add(bytes);
        picList.Add(texture);
        Debug.LogError("aaa");
    }

    /// <summary>
    /// Turns a picked photo into a thumbnail cloned from the Img template, wires its view and
    /// delete buttons, and crops it to a centred square.
    /// </summary>
    public void Completed(object[] obj)
    {
        RawImage rimg = Instantiate(Img);
        rimg.transform.SetParent(ImgParent);
        rimg.transform.localScale = Vector3.one;
        rimg.gameObject.SetActive(true);
        // The panel keeps two fixed children and the add button, so 7 children means 4 thumbnails;
        // at that count the add button is hidden.
        if (ImgParent.childCount == 7)
        {
            AddImgeBtn.gameObject.SetActive(false);
        }
        // The add button is moved back to the last place, behind the new thumbnail, and
        // ClearGotoShowPannel relies on it being last.
        AddImgeBtn.transform.SetSiblingIndex(ImgParent.childCount - 1);

        Texture2D texture = obj[0] as Texture2D;
        rimg.texture = texture;
        byte[] bytes = ImageConversion.EncodeToPNG(texture);
        imgList.Add(bytes);
        picList.Add(texture);
        Button CheckBtn = rimg.gameObject.AddComponent<Button>();
        CheckBtn.onClick.AddListener(() =>
        {
            GameObject LookPicture = UIManager.Instance.OpenUI(GlobalConstant.UIName.LookPicture);
            LookPictureController LPC = LookPicture.GetComponent<LookPictureController>();
            LPC.picList = picList;
            // The viewer opens at this photo's place in picList, read on each click, so it
            // follows earlier deletions (picList also holds the AddList screenshots).
            LPC.index = picList.IndexOf(texture);
        });

        // The template's first child must carry the delete Button; if it has none, the thumbnail
        // simply gets no delete action.
        Button deleteBtn = rimg.transform.GetChild(0).GetComponent<Button>();

        if (deleteBtn != null)
        {
            deleteBtn.onClick.AddListener(() =>
            {
                // The photo's place in picList is its place in imgList too (both lists grow
                // together, AddList screenshots included).
                int i = picList.IndexOf(texture);
                imgList.RemoveAt(i);
                picList.RemoveAt(i);
                Destroy(rimg.gameObject);
                // One photo fewer brings the count back under the limit, so adding is allowed
                // again.
                AddImgeBtn.gameObject.SetActive(true);
            });
        }

        // Crops the middle square through uvRect. For 1600x900, width = 900/1600 = 0.5625 and x =
        // (1 - 0.5625)/2 = 0.21875, which shows the central 56.25% of the width at full height.
        Rect rect;
        if (texture.width > texture.height)
        {
            float width = texture.height * 1.0f / texture.width;
            rect = new Rect((1 - width) / 2, 0, width, 1);
        }
        else
        {
            float height = texture.width * 1.0f / texture.height;
            rect = new Rect(0, (1 - height) / 2, 1, height);
        }
        rimg.uvRect = rect;
    }

    /// <summary>
    /// Rebuilds the panel for one model; index must be valid in the model list. Every call, toggle
    /// switches included, clears the attached photos and the text. Toggle handlers pass isCreate
    /// false so that no extra toggles are built.
    /// </summary>
    public void OnClickGotoShowBtn(OrderInfo orderInfo, int index = 0, bool isCreate = true)
    {
        info = orderInfo;
        ClearGotoShowPannel();

        GotoShowPannel.SetActive(true);

        Infoindex = index;

        screenshotFront.SetImageInfo(orderInfo.customizationAppIndentSubsidiarySyrevikModels[index].screenshotFront, false);
        screenshotVerso.SetImageInfo(orderInfo.customizationAppIndentSubsidiarySyrevikModels[index].screenshotVerso, false);

        if (isCreate)
        {
            for (int i = 0; i < orderInfo.customizationAppIndentSubsidiarySyrevikModels.Count; i++)
            {
                Toggle toggle = Instantiate(togglePre);
                toggle.transform.SetParent(toggleParent);
                toggle.transform.localScale = Vector3.one;
                toggle.gameObject.SetActive(true);
                // The toggle's name stores its index; the handler parses it back.
                toggle.name = i.ToString();
                // This is set before the listener is added, so the first toggle turning on here
                // does not reload the panel.
                toggle.isOn = i == 0;

                toggle.transform.GetChild(1).GetComponent<Text>().text = orderInfo.customizationAppIndentSubsidiarySyrevikModels[i].name;
                toggle.onValueChanged.AddListener((b) =>
                {
                    // Only the toggle that turns on reloads; events with false are ignored.
                    if (b)
                    {
                        int itemIndex = int.Parse(toggle.name);

                        Debug.LogError(itemIndex);

                        OnClickGotoShowBtn(info, itemIndex, false);
                    }
                });
            }
        }
    }

    private void ClearGotoShowPannel()
    {
        // Keeps the first two children and the last one, which is the add button, and destroys
        // only the thumbnails between them, with the photos they stand for.
        for (int i = 2; i < ImgParent.childCount - 1; i++)
        {
            Destroy(ImgParent.GetChild(i).gameObject);
        }
        // Both lists are emptied, AddList screenshots included, so nothing from an earlier model
        // is uploaded.
        imgList.Clear();
        picList.Clear();
        AddImgeBtn.gameObject.SetActive(true);

        ReportText.text = string.Empty;
    }

    public void OnPressShowPicker()
    {
        UIManager.Instance.OpenUI(GlobalConstant.UIName.SelectPhotoCanvas);
    }

    public void OnClickReturnBtn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.GotoShowCanvas);
    }

    /// <summary>
    /// Uploaded URLs in the order the uploads finish; cleared at each report.
    /// </summary>
    List<string> uploadedUrlList = new List<string>();

    /// <summary>
    /// Starts every upload at once. The pictureN fields therefore follow the order in which the
    /// responses arrive. With no photos, only the comment is sent.
    /// </summary>
    public void OnClickReportBtn()
    {
        uploadedUrlList.Clear();
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);


        if (imgList != null && imgList.Count != 0)
        {
            for (int i = 0; i < imgList.Count; i++)
            {
                StartCoroutine(SendPicture(imgList[i]));
            }
        }
        else
        {
            StartCoroutine(CommentReport());
        }
    }

    /// <summary>
    /// Posts one PNG as form field "file". A status of 0 in the ScreenShotData reply means
    /// accepted, and its result is the file's URL.
    /// </summary>
    IEnumerator SendPicture(byte[] bytes)
    {
        string url = AppLocalData.RealmName + "/file/upload";

        WWWForm form = new WWWForm();
        form.AddBinaryData("file", bytes);

        UnityWebRequest webRequest = UnityWebRequest.Post(url, form);
        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            // The retry resends the same bytes.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(SendPicture(bytes)); }, false);
        }
        else if (webRequest.responseCode == 200)
        {
            string contents = webRequest.downloadHandler.text;
            ScreenShotData data = new ScreenShotData();
            JsonUtility.FromJsonOverwrite(contents, data);
            if (data.status == 0)
            {
                uploadedUrlList.Add(data.result);
                // The comment is only sent when every upload has succeeded. A failed upload goes
                // to the retry prompt; a refused one closes the wait screen and shows why.
                if (uploadedUrlList.Count == imgList.Count)
                {
                    StartCoroutine(CommentReport());
                }
            }
            else
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                UIManager.Instance.OpenTipsUI(data.e_msg);
            }
        }
    }

    /// <summary>
    /// Builds the comment form for the model at Infoindex. The token and user id come from
    /// LoginController.userServerLoginData, so a successful login must come first.
    /// </summary>
    IEnumerator CommentReport()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("comment", ReportText.text);
        formData.AddField("ifShow", 1);
        formData.AddField("screenshotFront", info.customizationAppIndentSubsidiarySyrevikModels[Infoindex].screenshotFront);
        formData.AddField("screenshotVerso", info.customizationAppIndentSubsidiarySyrevikModels[Infoindex].screenshotVerso);
        formData.AddField("indentSubsidiaryId", info.customizationAppIndentSubsidiarySyrevikModels[Infoindex].id);
        formData.AddField("model3dId", info.customizationAppIndentSubsidiarySyrevikModels[Infoindex].modelId);
        for (int i = 0; i < uploadedUrlList.Count; i++)
        {
            // Field names are 1-based: picture1, picture2, and so on.
            formData.AddField("picture" + (i + 1), uploadedUrlList[i]);
        }

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.Comment, formData);

        yield return webRequest.SendWebRequest();
        // The wait screen is closed before the result is checked, whatever the outcome.
        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(CommentReport()); }, false);
        }
        else if (webRequest.responseCode == 200)
        {
            string contents = webRequest.downloadHandler.text;
            Debug.LogError(contents);
            // On success it switches to BuyShowCanvas and closes this screen and MyCenterCanvas.
            UIManager.Instance.OpenUI(GlobalConstant.UIName.BuyShowCanvas);
            UIManager.Instance.CloseUI(GlobalConstant.UIName.GotoShowCanvas);
            UIManager.Instance.CloseUI(GlobalConstant.UIName.MyCenterCanvas);
        }
    }
}
