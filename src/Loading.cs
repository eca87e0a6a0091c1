/*
 * Shows loading progress from "SetLoadingText" notifications and destroys itself half a second
 * after the count reaches the total. On Start it also opens the menu canvas and triggers its main
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Loading : MonoBehaviour
{
    public Text text;
    public Slider slider;

    void Start()
    {
        ObserverNotificationCenter.Instance.AddObserver(this, "SetLoadingText", SetText);
        GameObject go = UIManager.Instance.OpenUI(GlobalConstant.UIName.MenuCanvas);
        MenuCanvasController mc = go.GetComponent<MenuCanvasController>();
        mc.OnClickMainBtn();
    }

    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "SetLoadingText");
    }

    private void SetText(object[] obj)
    {
        int count = (int)obj[0];
        int all = (int)obj[1];

        text.text = string.Format("加载中...{0}/{1}", count, all);

        // obj[0] and obj[1] must be boxed ints; for example, 3 of 12 gives 0.25.
        slider.value = count * 1.0f / all;

        if (count >= all)
        {
            StartCoroutine(WaitForDestroyTips());
        }
    }

    private IEnumerator WaitForDestroyTips()
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);
    }
}
