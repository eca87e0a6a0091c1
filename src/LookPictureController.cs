using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen photo viewer (LookPictureCanvas): one page per picture in the ScrollViewListener's
/// list, opened at index. A tap closes it (ScrollViewListener).
/// </summary>
public class LookPictureController : MonoBehaviour
{
    [SerializeField] private RawImage picturePre; //一页图片的预设体
    public List<Texture> picList;
    public int index;

    // Runs after the opener has set picList and index, before the pager counts its pages.
    private void Start()
    {
        ScrollViewListener listener = GetComponentInChildren<ScrollViewListener>();
        foreach (Texture t in picList)
        {
            RawImage page = Instantiate(picturePre);
            page.transform.SetParent(listener.listItem.transform, false);
            page.transform.localScale = Vector3.one;
            page.texture = t;
            page.gameObject.SetActive(true);
        }
        listener.nowindex = index;
    }
}
