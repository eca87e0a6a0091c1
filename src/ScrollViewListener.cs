/*
 * Turns a horizontal ScrollRect into a pager that snaps to whole pages. A coroutine started in
 * Awake builds the normalized page positions from listItem's child count and jumps to page
 * nowindex. Update eases toward the target page, or times the drag while one is in progress.
 * OnEndDrag picks the page nearest the biased release point, updates the page label, and closes
 * the picture view on a very short drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Collections;

public class ScrollViewListener : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    float smooting = 0;
    float normalSpeed = 10;
    float highSpeed = 100;
    private int pageCount = 1;//每一页的图标个数  
    public GameObject listItem;//左右滑动的内容  
    ScrollRect sRect;
    private float pageIndex;
    private bool isDrag = false;//是否是正在拖拽的状态  
    private List<float> listPageValue = new List<float> { 0 };//用来存储界面每一页的值  
    float timer;
    private float m_targetPos;//最终的位置，  
    public float nowindex;//获取当前这一帧的位置  
    float beginDragPos;  //保存拖拽开始时的位置  
    float endDragPos;  //保存拖拽结束时的位置  
    private float sensitivity = 0.15f;  //设置滑动区域  
    private int onePageCount = 10;  //每一页显示的item个数  
    [SerializeField]
    private Text text;

    private void Awake()
    {
        sRect = GetComponent<ScrollRect>();
        smooting = normalSpeed;
        ButtonInit();
        StartCoroutine(ListPageValueInit());
    }

    IEnumerator ListPageValueInit()
    {
        // Children are counted one frame after Awake, so items added during the first frame are
        // included.
        yield return null;
        // 假设content下的子节点才是可滑动的节点数  
        if (listItem != null)
            pageIndex = listItem.transform.childCount / pageCount - 1;
        if (text != null)
            text.text = $"{1}/{(pageIndex + 1)}";
        // With pageCount 1 and 4 children, pageIndex is 3 and the list becomes 0, 1/3, 2/3, 1, and
        // the label reads 1/4. With no children the list keeps only 0.
        if (listItem != null && listItem.transform.childCount != 0)
        {
            //初始化界面每一页的值;0--1  
            for (float i = 1; i <= pageIndex; i++)
            {
                listPageValue.Add(i / pageIndex);
            }
        }

        // nowindex is rounded to the nearest whole page and must index into listPageValue.
        m_targetPos = listPageValue[Convert.ToInt32(nowindex)];
        sRect.horizontalNormalizedPosition = m_targetPos;
    }

    private void ButtonInit()
    {
    }


    private void Update()
    {
        // The ease factor is deltaTime times smooting, so at 60 fps with smooting 10 about a sixth
        // of the remaining gap closes each frame.
        if (!isDrag)
        {
            //Time.deltaTime这一帧消耗的时间
            sRect.horizontalNormalizedPosition = Mathf.Lerp(sRect.horizontalNormalizedPosition, m_targetPos, Time.deltaTime * smooting);
        }
        else
        {
            timer += Time.deltaTime;
        }
        
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        timer = 0;
        beginDragPos = sRect.horizontalNormalizedPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        // A drag released within 0.2 seconds counts as a tap and closes the picture view, but the
        // snap below still runs.
        if (timer < 0.2f)
        {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.LookPicture);
        }
        endDragPos = sRect.horizontalNormalizedPosition;
        //判断最后滑动的位置和鼠标长按下来时的距离，小于滑动区域就取上一个值，大于滑动区域，就取下一个值  
        endDragPos = endDragPos > beginDragPos ? endDragPos + sensitivity : endDragPos - sensitivity;
        //得到当前位置或值  
        int tempPageValue = 0;
        // Pushing the release point 0.15 further in the drag direction lets short drags turn the
        // page. With pages 0, 1/3, 2/3, 1, a drag from 0 to 0.1 becomes 0.25, which is nearest
        // 1/3, whereas 0.1 alone would snap back to 0. On a tie the lower page wins.
        float nearestDistance = Mathf.Abs(listPageValue[tempPageValue] - endDragPos);
        for (int j = 1; j < listPageValue.Count; j++)
        {
            float distance = Mathf.Abs(endDragPos - listPageValue[j]);
            if (distance < nearestDistance)
            {
                tempPageValue = j;
                nearestDistance = distance;
            }
        }
        //最终会使用Mathf.Lerp缓冲滑动到这个位置  
        m_targetPos = listPageValue[tempPageValue];
        nowindex = tempPageValue;
        if (text != null)
            text.text = $"{(nowindex + 1)}/{(pageIndex + 1)}";
    }
}
