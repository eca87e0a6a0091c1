/*
 * Shows the size chart for the current clothing type, choosing the view and image slot by the
 * integer value of AppLocalData.currClothType. SetSizePhoto uses cached model info from
 * AppLocalData.modelInfoDic when present and otherwise fetches it with the SendModelId coroutine.
 * Both paths treat the model's describe field as an image URL and hide the image slot when it is
 * empty. CurmodelID remembers the last requested id so the network-failure dialog can retry it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DetailsCanvasController : MonoBehaviour
{

    #region Private Parameter

    // 衣服尺寸图
    [SerializeField] List<RawImage> sizeImg;

    ModelServerInfoData modelInfo;
    int CurmodelID;

    // 不同的视图
    [SerializeField]
    private List<GameObject> viewList;
    #endregion

    /// <summary>
    /// 点击关闭
    /// </summary>
    public void OnClickCloseBtn() {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.DetailsCanva);
    }

    /// <summary>
    /// 显示当前衣服尺寸图片
    /// </summary>
    /// <param name="modelId"></param>
    public void SetSizePhoto(int modelId) {
        // A cloth type outside the view list, such as type 3 with three views, leaves the panel
        // unchanged.
        if ((int)AppLocalData.currClothType >= viewList.Count) {
            return;
        }
        viewList[(int)AppLocalData.currClothType].SetActive(true);
        if (!AppLocalData.modelInfoDic.ContainsKey(modelId)) {
            // The fetched result is shown but this class does not add it to modelInfoDic.
            StartCoroutine(SendModelId(modelId));
        } else {
            modelInfo = AppLocalData.modelInfoDic[modelId].result;
            //modelInfo.describe 为图片
            if (modelInfo.describe == string.Empty) {
                sizeImg[(int)AppLocalData.currClothType].gameObject.SetActive(false);
            } else {
                Player.Instance.SetUrlPicture(modelInfo.describe, sizeImg[(int)AppLocalData.currClothType], true);
            }
        }
    }

    #region 请求Model信息接口

    /// <summary>
    /// 再次请求连接
    /// </summary>
    private void AgainSendModelId() {
        StartCoroutine(SendModelId(CurmodelID));
    }
    /// <summary>
    /// 获取模型数据接口
    /// </summary>
    /// <param name="modelID">模型ID</param>
    /// <returns></returns>
    private IEnumerator SendModelId(int modelID) {
        // Saved before the request so AgainSendModelId can resend the same id.
        CurmodelID = modelID;
        WWWForm formData = new WWWForm();
        formData.AddField("customizationAppModel3dSyrevikId", modelID);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.modelInfoUrl, formData);
        yield return webRequest.SendWebRequest();

        // Network or HTTP errors open a dialog whose button reruns the request for CurmodelID.
        if (webRequest.isNetworkError || webRequest.isHttpError) {
            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainSendModelId, false);
        } else if (webRequest.responseCode == 200) {
            string urlStr = webRequest.downloadHandler.text;
            ModelServerData tempData = new ModelServerData();
            JsonUtility.FromJsonOverwrite(urlStr, tempData);

            // A status of 0 in the response body marks success.
            if (tempData.status == 0) {
                modelInfo = tempData.result;
                //modelInfo.describe 为图片
                if (modelInfo.describe == string.Empty) {
                    sizeImg[(int)AppLocalData.currClothType].gameObject.SetActive(false);
                } else {
                    Player.Instance.SetUrlPicture(modelInfo.describe, sizeImg[(int)AppLocalData.currClothType], true);
                }
            } else {
                Debug.LogError("cuowu");
            }
        }
        // Reached on every branch, so the request is released whatever the outcome.
        webRequest.Dispose();
    }
    #endregion
}
