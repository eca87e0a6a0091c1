using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Stickers from the server: the whole list (for finding where a sticker id is saved) and pages
/// of one position and category. Lists are keyed by the local folder their pictures are saved in,
/// stickerSavedPath/&lt;position&gt;/&lt;category&gt;.
/// </summary>
public class AppStickers : MonoBehaviour
{
    public static AppStickers instance;

    /// <summary>
    /// Where the picture of one sticker is kept on disk.
    /// </summary>
    public class StickerInfo
    {
        public string LocalStickerPath;
    }

    /// <summary>
    /// Reply of a page request: the envelope around a PageInfo.
    /// </summary>
    [Serializable]
    public class StickerPageData
    {
        public string action;
        public string e_msg;
        public string msg;
        public ServerStickerPageResult result;
        public int status;
    }

    public IDictionary<string, ServerStickerPageResult> ServerPageResultList = new Dictionary<string, ServerStickerPageResult>();
    public IDictionary<string, List<ServerStickerResult>> ServerResultList = new Dictionary<string, List<ServerStickerResult>>();
    public IDictionary<int, Texture2D> StickersImageFromServer = new Dictionary<int, Texture2D>();
    // Sticker id (as text) → its folder.
    public IDictionary<string, StickerInfo> StickersInfoById = new Dictionary<string, StickerInfo>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Loads every sticker the user can use (system ones and the user's own) into
    /// ServerResultList[stickerSavedPath] and notes each one's folder in StickersInfoById.
    /// </summary>
    public void GetStickersInfo()
    {
        StartCoroutine(LoadStickersInfo());
    }

    private IEnumerator LoadStickersInfo()
    {
        WWWForm formData = new WWWForm();
        AddUserFields(formData);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.StickerListUrl, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", GetStickersInfo, false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            ServerStickersData data = new ServerStickersData();
            JsonUtility.FromJsonOverwrite(webRequest.downloadHandler.text, data);
            if (data.status == 0 && data.result != null)
            {
                foreach (ServerStickerResult item in data.result)
                {
                    SetStickerPath(item.id, AppLocalData.GetStickerPath(item.position, item.type));
                }
                ServerResultList[AppLocalData.stickerSavedPath] = data.result;
            }
        }
    }

    /// <summary>
    /// Asks for one page of a category at the current position, keeps it in
    /// ServerPageResultList[key] and posts notifyName with key.
    /// </summary>
    public void GetStickersInfoByPage(StickerCateg categ, int page, int pageSize, string notifyName)
    {
        StartCoroutine(LoadStickersByPage(categ, page, pageSize, notifyName));
    }

    private IEnumerator LoadStickersByPage(StickerCateg categ, int page, int pageSize, string notifyName)
    {
        int position = AppLocalData.currClothItemId;
        string key = AppLocalData.GetStickerPath(((int)categ).ToString());
        WWWForm formData = new WWWForm();
        AddUserFields(formData);
        formData.AddField("position", position);
        formData.AddField("type", ((int)categ).ToString());
        formData.AddField("page", page);
        formData.AddField("pageSize", pageSize);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.StickerListUrl, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => GetStickersInfoByPage(categ, page, pageSize, notifyName), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            StickerPageData data = new StickerPageData();
            JsonUtility.FromJsonOverwrite(webRequest.downloadHandler.text, data);
            if (data.status == 0 && data.result != null)
            {
                if (data.result.list == null)
                {
                    data.result.list = new List<ServerStickerResult>();
                }
                foreach (ServerStickerResult item in data.result.list)
                {
                    SetStickerPath(item.id, key);
                }
                ServerPageResultList[key] = data.result;
                ObserverNotificationCenter.Instance.PostNotify(notifyName, key);
            }
        }
    }

    // Token and user id when logged in; system stickers need neither.
    private void AddUserFields(WWWForm formData)
    {
        if (LoginController.userServerLoginData != null)
        {
            formData.AddField("token", LoginController.userServerLoginData.result.token);
            formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        }
    }

    private void SetStickerPath(int id, string path)
    {
        StickersInfoById[id.ToString()] = new StickerInfo { LocalStickerPath = path };
    }

    /// <summary>
    /// True when a design texture name is a sticker id: listed by the server, or saved as
    /// &lt;name&gt;.png in a sticker folder (which is then noted in StickersInfoById).
    /// </summary>
    public bool TextureIsSticker(string textureName)
    {
        if (string.IsNullOrEmpty(textureName))
        {
            return false;
        }
        if (StickersInfoById.ContainsKey(textureName))
        {
            return true;
        }
        if (Directory.Exists(AppLocalData.stickerSavedPath))
        {
            string[] files = Directory.GetFiles(AppLocalData.stickerSavedPath, textureName + ".png", SearchOption.AllDirectories);
            if (files.Length > 0)
            {
                StickersInfoById[textureName] = new StickerInfo { LocalStickerPath = Path.GetDirectoryName(files[0]) };
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Puts the saved sticker picture on one renderer of the current model ("SetmodelRenders").
    /// </summary>
    public void GetStickerTexture(string localStickerPath, string textureName, string rendererName)
    {
        Texture2D t = ResourcesHelper.GetUserTexture(localStickerPath, textureName);
        string file = Path.Combine(localStickerPath, textureName + ".png");
        if (t == null && File.Exists(file))
        {
            t = new Texture2D(2, 2);
            t.LoadImage(File.ReadAllBytes(file));
            t.name = textureName;
            ResourcesHelper.AddUserTexture(localStickerPath, t);
        }
        if (t != null)
        {
            Player.Instance.dic[rendererName] = textureName;
            ObserverNotificationCenter.Instance.PostNotify("SetmodelRenders", rendererName, t);
        }
    }
}
