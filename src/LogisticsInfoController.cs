/*
 * Fills the shipment tracking panel from one LogisticsInfoResult. The header texts are set first.
 * Then every existing row under infoParent is destroyed and one copy of the row template is made
 * for each entry of result.list, so calling it again replaces the rows instead of adding to them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shipment tracking (LogisticsInfoCanvas): courier, tracking number, state and one row per
/// tracking step.
/// </summary>
public class LogisticsInfoController : MonoBehaviour
{
    [SerializeField] private Text expNameText;   //快递公司和电话
    [SerializeField] private Text numberText;    //运单号
    [SerializeField] private Text stateText;     //物流状态
    [SerializeField] private Text infoItemPre;   //一条物流信息的预设体
    [SerializeField] private Transform infoParent;

    public void CreateLogisticsInfo(LogisticsInfoResult result)
    {
        expNameText.text = string.Format("{0}  {1}", result.expName, result.expPhone);
        numberText.text = "运单号：" + result.number;
        stateText.text = GetStateText(result);

        foreach (Transform old in infoParent)
        {
            // Unity's Destroy only takes effect at the end of the frame, so the old rows are still
            // children of infoParent while the new ones are added.
            Destroy(old.gameObject);
        }
        // A null list still leaves the header filled in and the row area empty.
        if (result.list == null)
        {
            return;
        }
        foreach (LogisticsResultList item in result.list)
        {
            Text row = Instantiate(infoItemPre);
            row.transform.SetParent(infoParent, false);
            row.transform.localScale = Vector3.one;
            row.text = string.Format("{0}\n{1}", item.time, item.status);
            // Each copy is switched on here, so the template itself can stay inactive and out of
            // view.
            row.gameObject.SetActive(true);
        }
    }

    // deliverystatus: 0 揽件, 1 在途, 2 派件, 3 签收, 4 派送失败; issign 1 = signed.
    private string GetStateText(LogisticsInfoResult result)
    {
        // A signed result wins over deliverystatus: issign "1" with deliverystatus "4" still shows
        // 已签收. Any code outside "0"–"4", null included, falls to the default text.
        if (result.issign == "1")
        {
            return "已签收";
        }
        switch (result.deliverystatus)
        {
            case "0":
                return "已揽件";
            case "1":
                return "运输中";
            case "2":
                return "派件中";
            case "3":
                return "已签收";
            case "4":
                return "派送失败";
            default:
                return "暂无物流信息";
        }
    }
}
