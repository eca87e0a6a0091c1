/*
 * Lets the user pick a photo, either through the Unimgpicker plugin or a Windows open-file dialog,
 * then loads the chosen file as a texture. It broadcasts the texture as a Completed notification
 * and closes the photo-selection canvas. The picker's Completed event is subscribed in Start and
 * removed in OnDestroy, so it does not call into a destroyed component.
 */
using UnityEngine;
using Kakera;
using System.Collections;
using System.Runtime.InteropServices;

public class SelcetPhotoController : MonoBehaviour
{
    private void Start()
    {
        Unimgpicker.Instance.Completed += Completed;
    }

    private void OnDestroy()
    {
        Unimgpicker.Instance.Completed -= Completed;
    }
    
    private void Completed(string path)
    {
        StartCoroutine(LoadImage(path));
    }

    public void OnPressShowPicker()
    {
            // Opens the plugin picker. Its result arrives later through the Completed handler.
            Unimgpicker.Instance.Show("Select Image", "unimgpicker", 1024);
    }

    private void EnterImage()
    {
        OpenFileName ofn = new OpenFileName();

        // The dialog structure must carry its own marshalled size before it is passed to
        // GetOpenFileName.
        ofn.structSize = Marshal.SizeOf(ofn);

        ofn.filter = "All Files\0*.*\0\0";

        // The 256-character buffer receives the chosen path, and maxFile tells the dialog its
        // capacity.
        ofn.file = new string(new char[256]);

        ofn.maxFile = ofn.file.Length;

        ofn.fileTitle = new string(new char[64]);

        ofn.maxFileTitle = ofn.fileTitle.Length;

        ofn.initialDir = Application.dataPath; //默认路径

        ofn.title = "Open Project";

        ofn.defExt = "JPG";//默认扩展名

        //注意 一下项目不一定要全选 但是0x00000008项不要缺少
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;//OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST| OFN_ALLOWMULTISELECT|OFN_NOCHANGEDIR

        if (WindowDll.GetOpenFileName(ofn))
        {
            StartCoroutine(LoadImage(ofn.file));
        }
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    IEnumerator LoadImage(string path)
    {
        string url = "file://" + path;
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        // A null texture is only logged. The notification and the canvas close still happen.
        if (texture == null)
        {
            Debug.LogError("Failed to load texture url:" + url);
        }
       
        ObserverNotificationCenter.Instance.PostNotify("Completed",texture);
        OnClickCloseBtn();
    }
    public void OnClickCloseBtn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.SelectPhotoCanvas);
    }
}
