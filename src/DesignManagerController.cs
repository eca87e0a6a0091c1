/*
 * Lists the user's active designs as preview tiles and connects each tile's delete and redesign
 * buttons to notifications. Start subscribes to two notifications and builds the list,
 * RefreshDesignList rebuilds it on request, and OnDestroy unsubscribes. A delete click first
 * stores the design id in onDelDesignId. The confirmation dialog, or an OnMaganerDelDesign
 * notification, then posts OnDeleteDesign with that stored id, so the id must be set before either
 * one fires. A redesign click posts OnReDesign and closes three canvases.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 我的设计
/// </summary>
public class DesignManagerController : MonoBehaviour {
    #region field
    [Header("设计 content")]
    [SerializeField] private GameObject designListContent;
    [Header("prefabs")]
    [SerializeField] private GameObject designPicturePrefab;

    /// <summary>
    /// Id of the design waiting for delete confirmation. OnDeleteClick sets it and
    /// OnMaganerDelDesign reads it later; it stays 0 until a delete button is clicked.
    /// </summary>
    private int onDelDesignId = 0;
    #endregion

    #region unity methods
    private void Start() {
        // An OnMaganerDelDesign notification runs the same handler as the confirmation dialog,
        // posting OnDeleteDesign for whatever id OnDeleteClick stored last.
        ObserverNotificationCenter.Instance.AddObserver(this, "OnMaganerDelDesign", OnMaganerDelDesign);
        ObserverNotificationCenter.Instance.AddObserver(this, "RefreshDesignList", RefreshDesignList);

        LoadDesignManager();
    }
    private void OnDestroy() {
        // Both subscriptions are removed so the notification center stops calling handlers on a
        // destroyed object.
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnMaganerDelDesign");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "RefreshDesignList");
    }
    #endregion

    #region public methods
    #endregion
   
    #region private methods
    /// <summary>
    /// 加载所有的设计
    /// </summary>
    private void LoadDesignManager() {
        // 先清空设计列表
        ClearContentObjects(designListContent);

        // Every stored design is visited, but tiles are built only for active ones; an empty
        // dictionary leaves the content empty.
        foreach (DesignData design in AppLocalData.designData.Values) {
            // 可用的情况下才添加到对应的列表
            if (design.active) {
                GameObject designPrefabRef = Instantiate(designPicturePrefab);
                // SetParent keeps the world transform by default, which can change local scale
                // under a scaled canvas; resetting localScale to one keeps tiles at prefab size.
                designPrefabRef.transform.SetParent(designListContent.transform);
                designPrefabRef.transform.localScale = Vector3.one;

                RawImage image = designPrefabRef.GetComponentInChildren<RawImage>();
                // When GetUserTexture returns null for the preview name, the DefaultDesign texture
                // is shown instead.
                Texture2D tex = ResourcesHelper.GetUserTexture(design.previewName);

                if (tex == null) {
                    tex = ResourcesHelper.GetTexture("DefaultDesign");
                }

                image.texture = tex;

                // Relies on the prefab's buttons coming back in hierarchy order, with delete first
                // and redesign second; fewer than two buttons would throw on the indexing below.
                Button[] designPicturebtnArray = designPrefabRef.GetComponentsInChildren<Button>();
                // Copied into a local so each listener captures this tile's id value.
                int designID = design.idDesign;

                if (designPicturebtnArray != null) {
                    // 重新设计绑定
                    designPicturebtnArray[1].onClick.AddListener(() => OnReDesignClick(designID));
                    // 删除设计绑定
                    designPicturebtnArray[0].onClick.AddListener(() => OnDeleteClick(designID));
                }

            }
        }
    }

    /// <summary>
    /// 删除设计
    /// </summary>
    /// <param name="designID">设计ID</param>
    private void OnDeleteClick(int designID) {
        onDelDesignId = designID;
        UIManager.Instance.OpenBtnTips("确定要删除这个设计吗？", OnMaganerDelDesign, true);
    }


    /// <summary>
    /// 管理界面删除设计
    /// </summary>
    private void OnMaganerDelDesign() {
        ObserverNotificationCenter.Instance.PostNotify("OnDeleteDesign", onDelDesignId);
    }

    /// <summary>
    /// 简易操作刷新设计
    /// </summary>
    private void RefreshDesignList() {
        LoadDesignManager();
    }

    /// <summary>
    /// 重新设计
    /// </summary>
    /// <param name="designID"></param>
    private void OnReDesignClick(int designID) {
        ObserverNotificationCenter.Instance.PostNotify("OnReDesign", designID);
        UIManager.Instance.CloseUI(GlobalConstant.UIName.MyCenterCanvas);
        UIManager.Instance.CloseUI(GlobalConstant.UIName.DesignManagerCanvas);
        UIManager.Instance.CloseUI(GlobalConstant.UIName.SelectCanvas);
    }

    /// <summary>
    /// 删除content下孩子
    /// </summary>
    /// <param name="content"></param>
    private void ClearContentObjects(GameObject content) {
        foreach (Transform child in content.transform) {
            // Destroy takes effect at the end of the frame, so old tiles still exist as children
            // while the new ones are added.
            Destroy(child.gameObject);
        }
    }
    #endregion

    #region event handlers
    /// <summary>
    /// 关闭面板
    /// </summary>
    public void OnClose() {
        UIManager.Instance.OpenUI(GlobalConstant.UIName.MyCenterCanvas);
        UIManager.Instance.CloseUI(GlobalConstant.UIName.DesignManagerCanvas);
    }
    #endregion
}
