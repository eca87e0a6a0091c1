/*
 * Scrolls a horizontal ScrollRect back and forth each frame while the JudgeDrag component on its
 * content has isAuto set, and reverses direction whenever the normalized position reaches either
 * end.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewAutomaticController : MonoBehaviour
{
    private ScrollRect scrollRect;
    private JudgeDrag judgeDrag;
    private bool isAuto = true;
    private float speed = 0.02f;

    private void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            Destroy(this);
            return;
        }

        judgeDrag = scrollRect.content.gameObject.GetComponent<JudgeDrag>();
        if (judgeDrag == null)
            judgeDrag = scrollRect.content.gameObject.AddComponent<JudgeDrag>();
    }

    private void Update()
    {
        AutoRolling();
    }

    private void AutoRolling()
    {
        if (judgeDrag.isAuto)
        {
            scrollRect.horizontalNormalizedPosition += speed * Time.deltaTime;
            // At 0.02 per second, a full pass from 0 to 1 takes about 50 seconds. The sign flip
            // sends the next pass the other way.
            if (scrollRect.horizontalNormalizedPosition >= 1f || scrollRect.horizontalNormalizedPosition <= 0f)
            {
                speed = -speed;
            }
        }
    }
}
