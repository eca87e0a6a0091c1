/*
 * Shows one ordered model line: unit price, quantity, name, size and a preview image. The image
 * comes from Resources, from Player's texture cache, or from a download that fills that cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class OrdreItemController : MonoBehaviour
{
    private OrderModelInfo info;
    [SerializeField] Text singlePrice;

    [SerializeField] Text sizeText;
    [SerializeField] Text qualityText;
    [SerializeField] RawImage modelImg;
    [SerializeField] Text modelInfo;
    //控件

    public void SetInfo(OrderModelInfo orderModelInfo)
    {
        info = orderModelInfo;
        StartCoroutine(SetOrderInfoAction());
    }
    IEnumerator SetOrderInfoAction()
    {
        yield return null;
        // Unit price is total / quantity, e.g. 120 / 3 gives "¥40.00".
        float price = Convert.ToSingle(info.aggregateAmount) / info.quantity;
        singlePrice.text = String.Format("¥{0:N2}", price);
        qualityText.text = String.Format("X{0}", info.quantity);
        modelInfo.text = info.name;
        if (info.screenshotFront == string.Empty)
        {
            // An empty screenshot falls back to a bundled texture named by modelId under ModelImg.
            modelImg.texture = Resources.Load<Texture2D>(string.Format(@"ModelImg/" + info.modelId));
        }
        else if (Player.Instance.OrderModelDic.ContainsKey(info.screenshotFront))
        {
            modelImg.texture = Player.Instance.OrderModelDic[info.screenshotFront];
        }
        else
        {
            StartCoroutine(SetModelImg());
        }
        sizeText.text = String.Format("{0}号  数码印花",info.size);
    }
    IEnumerator SetModelImg()
    {
        // The rewritten URL is stored back into info and used as the cache key.
        info.screenshotFront = info.screenshotFront.Replace("http:", "https:");
        WWW www = new WWW(info.screenshotFront);
        yield return www;
        // A failed download is neither cached nor shown, so a later call fetches it again.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }
        Texture2D texture2D = www.texture;
        www.Dispose();
        modelImg.texture = texture2D;
        Player.Instance.OrderModelDic[info.screenshotFront] = texture2D;

    }

}
