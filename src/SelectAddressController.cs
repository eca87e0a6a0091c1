/*
 * Detects when a ScrollRect that the user has let go of comes to rest. It also works out how many
 * grid cells fit along the scroll axis, using the viewport's width or height depending on whether
 * the rect scrolls horizontally.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectAddressController : MonoBehaviour
{
    [SerializeField]
    private Transform content;
    [SerializeField]
    private GridLayoutGroup layoutGroup;
    public int Type;
    private bool isEnd;
    private ScrollRect scrollRect;
    private float last;
    private float cur;
    private float height;
    private int AddCount;
    
    private void Start()
    {
        scrollRect = this.gameObject.GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            Destroy(this);
            return;
        }

        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
        height = scrollRect.horizontal ? rect.rect.width : rect.rect.height;
        // This is the number of cells visible along the axis plus one. A 600-unit view with
        // 100-unit cells and 20 spacing gives 600 / 120 = 5, so AddCount is 6.
        AddCount = (int)(height / (scrollRect.horizontal ? layoutGroup.cellSize.x + layoutGroup.spacing.x : layoutGroup.cellSize.y + layoutGroup.spacing.y))+1;
    }

    private void OnMouseUp()
    {
        isEnd = true;
        last = scrollRect.horizontal ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition;
    }

    private void Update()
    {
        // After release, the position is compared frame to frame. The first frame with exactly the
        // same value marks the scroll as stopped.
        if (isEnd)
        {
            cur = scrollRect.horizontal ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition;
            if (cur == last)
            {
                isEnd = false;
            }
            last = cur;
        }
    }

    private void SetTogglePositon()
    {
    }
}
