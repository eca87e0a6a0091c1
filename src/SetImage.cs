/*
 * Shows a remote image on this object's RawImage, using Player.Instance.OrderModelDic as a texture
 * cache keyed by URL. Cache hits are shown at once. Misses are downloaded by a coroutine, stored,
 * and announced with an AddList notification. With isChangeRect set, the image is resized to a
 * fixed height that keeps its aspect ratio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 请求服务器数据 
/// </summary>
public class SetImage : MonoBehaviour
{
    private RawImage rawImage;


    public void SetImageInfo(string url,bool isChangeRect = false)
    {
        rawImage = gameObject.GetComponent<RawImage>();
        // An empty URL leaves the image untouched.
        if (url != string.Empty)
        {
            if (Player.Instance.OrderModelDic.ContainsKey(url))
            {
                if(isChangeRect)
                {
                    // On a cache hit AddList is posted only when resizing is requested, while a
                    // fresh download posts it whether or not resizing is requested.
                    ChangeImageSize(Player.Instance.OrderModelDic[url]);
                    
                    ObserverNotificationCenter.Instance.PostNotify("AddList", Player.Instance.OrderModelDic[url]);
                }

                rawImage.texture = Player.Instance.OrderModelDic[url];
            }
            else
            {
                StartCoroutine(SetModelImg(url, isChangeRect));
            }
        }
       


    }

    private IEnumerator SetModelImg(string url, bool isChangeRect)
    {
        // The texture is cached under this https: form of the URL.
        url = url.Replace("http:", "https:");
        WWW www = new WWW(url);
        yield return www;
        // A failed download is neither cached nor shown, so a later call fetches it again.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }
        Texture2D texture2D = www.texture;
        www.Dispose();
        if (!Player.Instance.OrderModelDic.ContainsKey(url))
        {
            Player.Instance.OrderModelDic.Add(url, texture2D);

            ObserverNotificationCenter.Instance.PostNotify("AddList", texture2D);
        }

        if (isChangeRect)
        {
            ChangeImageSize(texture2D);
        }
        rawImage.texture = texture2D;
    }

    private void ChangeImageSize(Texture2D t)
    {
        float ratio = 1.0f * t.width / t.height;
        // Height is fixed at 618. A 1024 × 768 texture gives a ratio of 1.333 and a width of about
        // 824.
        float width = 618 * ratio;
        rawImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width,618);
    }
}
