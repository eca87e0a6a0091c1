/*
 * Shows a tip with an OK button and an optional close button; OK runs the queued actions and then
 * closes the canvas through UIManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BtnTipsController : MonoBehaviour
{
    [SerializeField] Text tipText;
    [SerializeField] GameObject closeBtn;
    [SerializeField] Button okBtn;
    List<UnityEngine.Events.UnityAction> act = new List<UnityEngine.Events.UnityAction>();


    public void CloseUI()
    {
        act.Clear();
        UIManager.Instance.CloseUI(GlobalConstant.UIName.BtnTipsCanvas);
    }

    public void SetInfo(string tips,UnityEngine.Events.UnityAction action, bool isTwoBtm)
    {
        tipText.text = tips;
        // Clearing first keeps OnClickOkBtn registered only once, even when SetInfo is called
        // repeatedly.
        okBtn.onClick.RemoveAllListeners();
        // Actions pile up across SetInfo calls until CloseUI clears them, so OK runs every action
        // added since the last close.
        act.Add(action);
        okBtn.onClick.AddListener(OnClickOkBtn);
        closeBtn.SetActive(isTwoBtm);
    }

    void OnClickOkBtn()
    {
        for (int i = 0; i < act.Count; i++)
        {
            act[i]();
        }
        CloseUI();
    }
}
