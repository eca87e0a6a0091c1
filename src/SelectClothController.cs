/*
 * Fills one template-choice entry from a sprite and wires its button to announce the chosen model
 * and hide the selection canvas.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 选择版型脚本
/// </summary>
public class SelectClothController : MonoBehaviour
{
    [SerializeField]
    private Image modelImg;
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Text titleText;
    private Sprite Cursprite;

    public void SetInfo(Sprite sprite,int pinlei)
    {
        
        Cursprite = sprite;
        modelImg.sprite = Cursprite;
        
        // Clearing listeners first keeps repeated SetInfo calls from stacking click handlers.
        btn.onClick.RemoveAllListeners();
        int index = int.Parse(sprite.name);
        string modelName = AppLocalData.modelsData[index].ModelName;
        // The sprite name must parse as an index into modelsData, and the first four characters of
        // that model's name as a key into modelInfoDic. For example, a name starting 1203 looks up
        // key 1203.
        int modelKey = int.Parse(modelName.Substring(0, 4));
        ModelServerInfoData infodata = AppLocalData.modelInfoDic[modelKey].result;
        titleText.text = infodata.name;
        btn.onClick.AddListener(() =>
        {
            
            ObserverNotificationCenter.Instance.PostNotify("OnLoadPatternView2", index, pinlei);
            UIManager.Instance.GetUI(GlobalConstant.UIName.SelectCanvas).SetActive(false);

        });
    }
}
