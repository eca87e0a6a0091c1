using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// One sticker in the sticker manager list (stickerPicturePrefab, next to StickerAction): shows
/// the picture and hands the sticker id to StickerAction.
/// </summary>
public class StickRawImageController : MonoBehaviour
{
    /// <summary>
    /// The object is switched off and on so StickerAction.OnEnable reads the new id and state.
    /// </summary>
    public void Create(int stickerId, Texture2D tex, bool isSavedLocally)
    {
        RawImage image = GetComponentInChildren<RawImage>();
        image.texture = tex;
        image.SizeToParent();
        StickerAction action = GetComponentInChildren<StickerAction>();
        gameObject.SetActive(false);
        action.StickerId = stickerId;
        action.IsSavedLocally = isSavedLocally;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Downloads a server sticker (http switched to https), keeps it in
    /// AppStickers.StickersImageFromServer and shows it as not saved.
    /// </summary>
    public void Create(string pictureUrl, int stickerId)
    {
        StartCoroutine(DownLoadSticker(pictureUrl.Replace("http:", "https:"), stickerId));
    }

    private IEnumerator DownLoadSticker(string url, int stickerId)
    {
        UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => Create(url, stickerId), false);
            yield break;
        }
        Texture2D tex = ((DownloadHandlerTexture)webRequest.downloadHandler).texture;
        // The id names the file when the sticker is saved.
        tex.name = stickerId.ToString();
        AppStickers.instance.StickersImageFromServer[stickerId] = tex;
        Create(stickerId, tex, false);
    }

    /// <summary>
    /// Shows a sticker saved on disk; its file name is the sticker id.
    /// </summary>
    public void CreateLocal(string pngPath, bool isSavedLocally)
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(pngPath));
        tex.name = Path.GetFileNameWithoutExtension(pngPath);
        Create(int.Parse(tex.name), tex, isSavedLocally);
    }
}
