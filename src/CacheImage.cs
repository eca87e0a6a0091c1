using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads a picture once and keeps it as persistentDataPath/ImageCache/&lt;md5 of url&gt;.png;
/// later loads read the file. The texture is named after the md5.
/// </summary>
public class CacheImage
{
    private MonoBehaviour host;
    private Action<Texture2D> onLoaded;

    public static CacheImage Cache(MonoBehaviour host, Action<Texture2D> onLoaded, string url)
    {
        CacheImage cache = new CacheImage();
        cache.host = host;
        cache.onLoaded = onLoaded;
        return cache;
    }

    /// <summary>
    /// Switches url to https (as every picture download here does) and returns its MD5 in hex,
    /// the cache file name.
    /// </summary>
    public static string GetMD5WithString(ref string url)
    {
        url = url.Replace("http:", "https:");
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// An empty url (a fabric without LuoKou) loads nothing.
    /// </summary>
    public void DownLoad(string url, string md5)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        host.StartCoroutine(Load(url, md5));
    }

    private IEnumerator Load(string url, string md5)
    {
        string folder = Path.Combine(Application.persistentDataPath, "ImageCache");
        string file = Path.Combine(folder, md5 + ".png");
        Texture2D texture;
        if (File.Exists(file))
        {
            // A cached picture also arrives on a later frame, as a download does, so it lands after the caller's own texture changes.
            yield return null;
            texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(file));
        }
        else
        {
            UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url);
            yield return webRequest.SendWebRequest();
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.LogError("CacheImage: " + webRequest.error + " " + url);
                yield break;
            }
            texture = ((DownloadHandlerTexture)webRequest.downloadHandler).texture;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllBytes(file, texture.EncodeToPNG());
        }
        texture.name = md5;
        onLoaded(texture);
    }
}
