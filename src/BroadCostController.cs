/*
 * Shows the TopBG object once the scroll view has moved down further than the top image's share of
 * the content height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BroadCostController : MonoBehaviour
{
    [SerializeField] RectTransform text;
    [SerializeField] RectTransform parent;
    [SerializeField] List<Transform> list;

    [SerializeField] GameObject TopBG;
    [SerializeField] RectTransform content;
	[SerializeField] RectTransform topImage;
	[SerializeField] ScrollRect scrollRect;

    float timer;
    bool isPause = true;

    // Update is called once per frame
    void Update()
    {

    }

	public void OnChanged(Vector2 pos)
	{
		// pos.y is the normalized scroll position, 1 at the top; with content 1000 high and the
		// image 200 high, TopBG appears once the view is more than 20% down.
		if (1 - pos.y > topImage.rect.height / content.rect.height)
			TopBG.SetActive(true);
		else
			TopBG.SetActive(false);


	}
}
