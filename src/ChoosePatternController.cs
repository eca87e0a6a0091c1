/*
 * Drives the pattern-editing view: on scene load it opens the fabric tab, puts the current design
 * on the model, and lets the user change fabrics, cloth-item details and stickers on that model.
 * Three tabs share one list reference, ListContent, which each tab method points at a content
 * panel before filling it. The fabric list and the sticker positions use patternContent1 and the
 * details use patternContent2, while sticker pictures always go to patternContent3. Selection is
 * tracked in shared fields: m_currMenuSelectedBttn for the left menu, m_currListBttn for the
 * framed picture, and CurSelect for the tab highlight. Sticker pictures come from the in-memory
 * cache in ResourcesHelper, from disk, or from the server. Server results arrive through the
 * "GetfirstStickers" notification and are saved to disk.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


/// <summary>
/// Uses sceneController and modelsManager without declaring them, so they come from ViewController,
/// which also calls the overridden AfterSceneLoad and BeforeSceneUnload hooks.
/// </summary>
public class ChoosePatternController : ViewController
{
    /// <summary>
    /// 图案菜单预制
    /// </summary>
    #region draw_serializeField
    [SerializeField]
    private GameObject menuContent;
    [SerializeField]
    private GameObject stickerMenuContent;
    [SerializeField]
    private Button clothItemMenuBttnPrefab;
    [SerializeField]
    private GameObject patternContent1;
    [SerializeField]
    private GameObject patternContent2;
    [SerializeField]
    private GameObject patternContent3;
    /// <summary>
    /// Points at whichever content panel the active tab fills; it must be set before LoadMenu,
    /// LoadDetailsClothItems, LoadfabricMaterial or LoadStickerPosition run.
    /// </summary>
    private GameObject ListContent;
    //图案细节预制
    [SerializeField]
    private Button clothItemPictureBttnPrefab;
    [SerializeField]
    private Button userFabricBttnPrefab;
    [SerializeField]
    private Button stickerItemPictureBttnPrefab;
    [SerializeField]
    private Camera screenShotCamera;
    [SerializeField]
    private GameObject UpMenuPanel;
    [SerializeField]
    private GameObject panelBG;
    [SerializeField]
    private GameObject ClothItemShow;
    [SerializeField]
    private GameObject FabricMaterialShow;
    [SerializeField]
    private GameObject StickerShow;
    [SerializeField]
    private GameObject NoStickerPosition;
    #endregion
    [SerializeField]
    private List<GameObject> selectList;
    [SerializeField]
    private Sprite selectedEdge;
    [SerializeField]
    private Sprite unSelectedEdge;
    /// <summary>
    /// Index into AppLocalData.fmlMaterialData chosen by SetCurrentMenuId; it also builds the
    /// fabric key and the file name prefix.
    /// </summary>
    private int currMenuID;
    /// <summary>
    /// Picture button currently framed with selectedEdge; GetStickersFromUserFolder resets it to
    /// null when the sticker list is rebuilt.
    /// </summary>
    private Button m_currListBttn;
    private GameObject FabricInfShow;
    /// <summary>
    /// Holds the chosen button of either the cloth-item menu or the sticker category menu,
    /// whichever was built last.
    /// </summary>
    private Button m_currMenuSelectedBttn;
    private bool isClick = true;
    /// <summary>
    /// Starts at 0, so the first SetSelectMenuActive call hides selectList[0] before showing the
    /// new index.
    /// </summary>
    private int CurSelect;
    /// <summary>
    /// Text colour of the chosen menu button; m_unSelectedColor is used for the rest.
    /// </summary>
    private Color m_SelectedColor = new Color(0.171875f, 0.1796875f, 0.1875f);
    private Color m_unSelectedColor = new Color(0.6953125f, 0.6953125f, 0.6953125f);

    protected override void AfterSceneLoad()
    {
        // The view is registered with the scene controller before InitView builds it.
        sceneController.SetCurrentView(ViewScenes.ChoosePatternView);
        InitView();
    }

    void Start()
    {
        // Each callback receives the notification's object[] payload; OnDestroy removes the same
        // three names.
        ObserverNotificationCenter.Instance.AddObserver(this, "RefreshStickerList", RefreshStickerList);
        ObserverNotificationCenter.Instance.AddObserver(this, "GetfirstStickers", StickerByPageCallback);
        ObserverNotificationCenter.Instance.AddObserver(this, "ChangeCurrentModel", ChangeCurrentModel);
    }

    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "RefreshStickerList");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "GetfirstStickers");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "ChangeCurrentModel");
    }

    protected override void BeforeSceneUnload()
    {
        // Restores the model's position, hides it, resets the zoom and records this view as the
        // last active one before leaving.
        modelsManager.ResetModelPosition();
        modelsManager.SetActiveModel(false);
        sceneController.ResetCameraZoom();
        sceneController.SetLastActiveView(ViewScenes.ChoosePatternView);
    }

    /// <summary>
    /// 根据Id加载菜单图案
    /// //初始化，按条件查找数据库生成图案菜单
    /// </summary>
    private void InitView()
    {
        // The fabric tab is built first, then the design stored under currDesignId is loaded and
        // shown with a reset camera and position.
        OnClickFabricMaterialBtn();
        modelsManager.LoadDesign(AppLocalData.currDesignId);
        modelsManager.SetActiveModel(true);
        sceneController.ResetCameraZoom();
        modelsManager.ResetModelPosition();
    }

    public void CloseView()
    {
        sceneController.LoadMainMenu(false);
    }

    /// <summary>
    /// 加载菜单图案
    /// </summary>
    private void LoadMenu()
    {
        // Both the prefab and the container must be assigned; otherwise the menu is left
        // unchanged.
        if (clothItemMenuBttnPrefab != null && menuContent != null)
        {
            ClearContentObjects(menuContent);
            if (AppLocalData.currCategoryId >= 0)//获取衣服类别
            {
                // The loop starts at index 1, so element 0 of clothItemsId is never listed; ids of
                // -1 and ids missing from clothItemsData are skipped.
                int n = AppLocalData.modelsData[AppLocalData.currModelId].clothItemsId.Length;
                if (n > 0)
                {
                    // activate stays true only while every listed item so far is a sticker, so the
                    // first non-sticker item becomes the chosen one; e.g. for [sticker, A, B] the
                    // sticker is skipped by InstantiateMenuButton with activate still true, A is
                    // chosen, and activate then turns false for B.
                    bool activate = true;
                    for (int i = 1; i < n; i++)
                    {
                        int itemId = AppLocalData.modelsData[AppLocalData.currModelId].clothItemsId[i];
                        if (itemId != -1)
                        {
                            if (AppLocalData.clothItemsData.ContainsKey(itemId) == true)
                            {
                                InstantiateMenuButton(itemId, activate);
                                activate = activate && AppLocalData.clothItemsData[itemId].isSticker;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 通过Id实例化菜单Id
    /// </summary>
    /// <param name="menuItemId"></param>
    private void InstantiateMenuButton(int menuItemId, bool activate)
    {
        // Sticker items get no button here; they are listed by LoadStickerPosition instead.
        if (AppLocalData.clothItemsData[menuItemId].isSticker == false)
        {
            Button newBttn = Instantiate(clothItemMenuBttnPrefab);
            newBttn.transform.SetParent(menuContent.transform);
            newBttn.transform.localScale = Vector3.one;
            newBttn.GetComponentInChildren<Text>().text = LanguageHelper.Traslate(AppLocalData.clothItemsData[menuItemId].title);
            newBttn.onClick.AddListener(() =>
            {
                // The lambda captures this call's menuItemId and newBttn, so each button reports
                // its own item.
                OnDetailsMenuBttnClick(menuItemId, newBttn);
            });
            Transform fuxuan = newBttn.transform.GetChild(1);
            if (activate)
            {
                fuxuan.gameObject.SetActive(true);
                newBttn.GetComponentInChildren<Text>().color = m_SelectedColor;
                // The chosen button also becomes the current cloth item for later detail clicks.
                m_currMenuSelectedBttn = newBttn;
                AppLocalData.currClothItemId = menuItemId;
            }
            else
            {
                fuxuan.gameObject.SetActive(false);
                newBttn.GetComponentInChildren<Text>().color = m_unSelectedColor;
            }
        }
    }

    /// <summary>
    /// 通过menu Id 加载背景图案
    /// </summary>
    /// <param name="clothItemId"></param>
    private void LoadDetailsClothItems(int clothItemId)
    {
        if (clothItemPictureBttnPrefab != null && ListContent != null)
        {
            try
            {
                // The folder key is built as buwei{category}/{fname}/{model}; e.g. category 2,
                // fname "x", model 5 gives "buwei2/x/5", and that key is then read from
                // ResourcesHelper.userTexturesList.
                string path = $"buwei{AppLocalData.currCategoryId}/{AppLocalData.clothItemsData[clothItemId].fname}/{AppLocalData.currModelId}";
                ResourcesHelper.LoadAllResourseTexture(path);
                ClearContentObjects(ListContent);
                // The name returned here is compared with each texture's name to decide which
                // picture starts framed and becomes m_currListBttn.
                string strSelected = modelsManager.GetXIjie(clothItemId);
                if (ResourcesHelper.userTexturesList[path].textures.Count > 0)
                {
                    foreach (Texture2D t in ResourcesHelper.userTexturesList[path].textures.Values)
                    {
                        Button newBttn = Instantiate(clothItemPictureBttnPrefab);
                        newBttn.transform.SetParent(ListContent.transform);
                        newBttn.transform.localScale = Vector3.one;
                        Image[] images = newBttn.GetComponentsInChildren<Image>();
                        if (images != null)
                        {
                            if (strSelected == t.name)
                            {
                                images[0].sprite = selectedEdge;
                                m_currListBttn = newBttn;
                            }
                            else
                            {
                                images[0].sprite = unSelectedEdge;
                            }
                            // The sprite covers the whole texture with a centred pivot.
                            images[1].sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
                        }
                        newBttn.onClick.AddListener(() =>
                        {
                            OnClothItemBttnClick(clothItemId, t.name, newBttn);
                        });
                    }
                }
                else
                {
                    // ignoreLayout keeps the layout group from placing the placeholder, so its
                    // position is set by hand below.
                    GameObject NoStickPlace = Instantiate(NoStickerPosition);
                    NoStickPlace.transform.SetParent(ListContent.transform);
                    NoStickPlace.transform.localScale = Vector3.one;
                    NoStickPlace.AddComponent<LayoutElement>();
                    NoStickPlace.GetComponent<LayoutElement>().ignoreLayout = true;
                    NoStickPlace.GetComponent<Text>().fontSize = 70;
                    NoStickPlace.GetComponent<Text>().text = "该款式没有细节";
                    NoStickPlace.transform.localPosition = new Vector3(850f, -160f, 0f);
                }
            }
            catch (Exception) {
                // Any exception while loading or building clears the panel, including buttons
                // already made, and shows the same placeholder as the empty case.
                ClearContentObjects(ListContent);
                GameObject NoStickPlace = Instantiate(NoStickerPosition);
                NoStickPlace.transform.SetParent(ListContent.transform);
                NoStickPlace.transform.localScale = Vector3.one;
                NoStickPlace.AddComponent<LayoutElement>();
                NoStickPlace.GetComponent<LayoutElement>().ignoreLayout = true;
                NoStickPlace.GetComponent<Text>().fontSize = 70;
                NoStickPlace.GetComponent<Text>().text = "该款式没有细节";
                NoStickPlace.transform.localPosition = new Vector3(850f, -160f, 0f);
            }
        }
    }

    /// <summary>
    /// 清除当前菜单按钮的选中状态
    /// </summary>
    private void ClearDetailsMenuSelectedBttn()
    {
        // Only resets the look of the old button; callers assign the new one themselves.
        if (m_currMenuSelectedBttn != null)
        {
            m_currMenuSelectedBttn.transform.GetChild(1).gameObject.SetActive(false);
            m_currMenuSelectedBttn.GetComponentInChildren<Text>().color = m_unSelectedColor;
        }
    }

    //点击细节按钮，加载第一个布片的细节
    public void OnClickShowDetailsBttn()
    {
        int firstElementId = -1;
        // Takes the first entry from index 1 that is not -1; if there is none, -1 is passed on to
        // LoadClothItemMenu.
        for(int i = 1; i < AppLocalData.modelsData[AppLocalData.currModelId].clothItemsId.Length; i++)
        {
            firstElementId = AppLocalData.modelsData[AppLocalData.currModelId].clothItemsId[i];
            if(firstElementId != -1)
                break;
        }
        LoadClothItemMenu(firstElementId);
        // Asks Unity to free assets that are no longer referenced once the lists have been
        // rebuilt.
        Resources.UnloadUnusedAssets();

    }

    public void LoadClothItemMenu(int index)
    {
        // ListContent is set first because LoadDetailsClothItems fills it; LoadMenu may also reset
        // currClothItemId to the first non-sticker item, whatever index is.
        ListContent = patternContent2;
        LoadMenu();
        LoadDetailsClothItems(index);
        ClothItemShow.SetActive(true);
        FabricMaterialShow.SetActive(false);
        StickerShow.SetActive(false);
        SetSelectMenuActive(1);
    }

    /// <summary>
    /// 获取右键列表
    /// </summary>
    private void LoadfabricMaterial(int menuId)
    {
        // Clearing happens here, but the new buttons are added by a coroutine a frame later.
        ClearContentObjects(ListContent);
        LoadDefaultFabric(menuId);
    }

    /// <summary>
    /// 加载默认面料(生成右键列表)
    /// </summary>
    /// 使用协程来提高生成列表的速度
    /// <param name="menuId"></param>
    private void LoadDefaultFabric(int menuId)
    {
        if (userFabricBttnPrefab != null && ListContent != null)
        {
            // The fabric key is "fml" plus the index, e.g. currMenuID 3 gives "fml3", filtered by
            // the current cloth type's name.
            StartCoroutine(CreateFabricBtn(Player.Instance.GetModeFabric("fml" + menuId, AppLocalData.currClothType.ToString())));
        }
    }

    private IEnumerator CreateFabricBtn(List<FabricInfoList> list)
    {
        // Waiting one frame lets the Destroy calls from ClearContentObjects take effect before the
        // new buttons are added.
        yield return null;
        foreach (FabricInfoList fabric in list)
        {
            Button newBttn = Instantiate(userFabricBttnPrefab);
            newBttn.transform.SetParent(ListContent.transform);
            newBttn.transform.localScale = Vector3.one;
            var userFabric = newBttn.GetComponent<UserFabricController>();
            userFabric.t = fabric;
        }
    }

    /// <summary>
    /// After one frame, if this button's name matches the model's current fabric, child 3 is shown
    /// and the button is turned 180 degrees about Y.
    /// </summary>
    private IEnumerator SetFabricInfo(Button newBttn, string str)
    {
        yield return null;
        if (sceneController.modelsManager.FabricName.Equals(str))
        {
            FabricInfShow = newBttn.transform.GetChild(3).gameObject;
            FabricInfShow.SetActive(true);
            newBttn.transform.Rotate(Vector3.up * 180);
        }
    }

    /// <summary>
    /// 主菜单点击面料设置对应右键菜单id
    /// </summary>
    private void SetCurrentMenuId()
    {
        // Picks the first index whose fname yields a non-empty fabric list; e.g. counts [0, 4, 2]
        // give 1. If every list is empty, currMenuID keeps its previous value.
        bool IsFirst = true;
        for (int i = 0; i < AppLocalData.fmlMaterialData.Count; i++)
        {
            if (Player.Instance.GetModeFabric(AppLocalData.fmlMaterialData[i].fname, AppLocalData.currClothType.ToString()).Count != 0)
            {
                if (IsFirst)
                {
                    currMenuID = i;
                    IsFirst = false;
                }
            }
        }
    }

    /// <summary>
    /// 清空内容上所有的button
    /// </summary>
    /// <param name="content"></param>
    private void ClearContentObjects(GameObject content)
    {
        // Unity's Destroy takes effect at the end of the frame, so the old children remain until
        // then.
        foreach (Transform t in content.transform)
        {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// 更换菜单面板中间的情况
    /// </summary>
    public void OnClickFabricMaterialBtn()
    {
        // ListContent is set before LoadfabricMaterial, which clears and fills it.
        ListContent = patternContent1;
        SetCurrentMenuId();
        LoadfabricMaterial(currMenuID);
        ClothItemShow.SetActive(false);
        FabricMaterialShow.SetActive(true);
        StickerShow.SetActive(false);
        SetSelectMenuActive(0);
        Resources.UnloadUnusedAssets();
    }




    /// <summary>
    /// 改变纹理
    /// </summary>
    /// <param name="t"></param>
    /// <param name="t2"></param>
    public void ChangeCurrentModelTexture(Texture2D t, Texture2D t2)
    {
        // The second texture is applied through SetLuoKou before the main texture is changed.
        modelsManager.SetLuoKou(t2);
        modelsManager.ChangeCurrentModelTexture(t);
    }

    private void ChangeCurrentModel(object[] obj)
    {
        // Payload order is main texture, then second texture; as yields null for anything that is
        // not a Texture2D.
        Texture2D t = obj[0] as Texture2D;
        Texture2D t2 = obj[1] as Texture2D;
        ChangeCurrentModelTexture(t,t2);
    }

    /// <summary>
    /// 改变纹理的平铺值
    /// </summary>
    /// <param name="value"></param>
    public void ChangeTextureTiling(float value)
    {
        modelsManager.ChangeTextureTiling(value);
    }

    public void RestoreDesign()
    {
        // Reloads the design stored under currDesignId onto the model.
        modelsManager.LoadDesign(AppLocalData.currDesignId);
    }

    /// <summary>
    /// 截屏
    /// </summary>
    /// <param name="path"></param>
    /// <param name="filename"></param>
    private void TakeScreenShot(string path, string filename)
    {
        // The first overload captures at the camera's default size; the overload below takes an
        // explicit width and height.
        if (screenShotCamera != null)
        {
            ScreenShot.TakeScreenShot(path, filename, screenShotCamera);
        }
    }

    private void TakeScreenShot(string path, string filename, int width, int height)
    {
        if (screenShotCamera != null)
        {
            ScreenShot.TakeScreenShot(path, filename, width, height, screenShotCamera);
        }
    }

    /// <summary>
    /// 协程保存图片
    /// </summary>
    /// <param name="input"></param>
    /// <param name="afilename"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    private IEnumerator SaveImage(RawImage input, string afilename, string path)
    {
        // Nothing happens when the RawImage is inactive; the PNG bytes are taken before waiting
        // for the frame end.
        if (input.gameObject.activeSelf)
        {
            Texture2D screenShot = (Texture2D)input.texture;
            screenShot.name = afilename;
            byte[] bytes = screenShot.EncodeToPNG();
            yield return new WaitForEndOfFrame();
            // The file goes to path/afilename.png and the folder is created if needed; after
            // writing, the texture is cached under path and the fabric list is rebuilt.
            string filename = Path.Combine(path, afilename + ".png");
            try
            {
                //判断文件是否存在
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                File.WriteAllBytes(filename, bytes);
                ResourcesHelper.AddUserTexture(path, screenShot);
                LoadfabricMaterial(currMenuID);
            }
            catch (System.Exception e)
            {
                Debug.LogError("IEnumerator SaveImage: " + e.ToString());
            }
        }
    }

    /// <summary>
    /// 加载图片后设置图片名字
    /// </summary>
    /// <returns></returns>
    private string SetFabricFilename()
    {
        // The first two characters of the menu title plus the time, e.g. "AB" at 14:05:09 gives
        // "AB140509"; a title shorter than two characters makes Substring throw.
        return AppLocalData.fmlMaterialData[currMenuID].title.Substring(0, 2) + DateTime.Now.ToString("HHmmss");
    }

    /// <summary>
    /// 保存设计
    /// </summary>
    public void OnSaveDesign()
    {
        sceneController.ResetCameraZoom();
        // The model is placed at z 160 before saving; SaveDesign then resets its position again
        // before the capture.
        sceneController.modelsManager.modelPosition.localPosition = new Vector3(0, 0, 160f);
        SaveDesign();
    }

    /// <summary>
    /// 保存设计
    /// </summary>
    private void SaveDesign()
    {
        modelsManager.ResetModelPosition();
        // An existing design reuses its preview name so its preview is replaced; a new design gets
        // a name from ScreenShot.ScreenShotName.
        string screenShotName = AppLocalData.designData.ContainsKey(AppLocalData.currDesignId) ? AppLocalData.designData[AppLocalData.currDesignId].previewName : ScreenShot.ScreenShotName(1024, 1024);
        this.TakeScreenShot("designSreenShot", screenShotName, 1024, 1024);
        // Reads the capture straight after TakeScreenShot, so it relies on that call having
        // finished the capture.
        Texture2D t = ScreenShot.LastScreenShot;
        t.name = screenShotName;
        t.Apply();
        // The preview is cached under designPreviewSavePath before the design is saved under the
        // same name, then a tip is shown.
        ResourcesHelper.AddUserTexture(AppLocalData.designPreviewSavePath, t);
        modelsManager.SaveDesign(screenShotName);
        UIManager.Instance.OpenTipsUI("保存成功");
    }

    /// <summary>
    /// 点击列表中的图片执行的方法
    /// </summary>
    /// <param name="clothItemId"></param>
    /// <param name="clothItemName"></param>
    private void OnClothItemBttnClick(int clothItemId, string clothItemName, Button newSelectedBttn)
    {
        if (m_currListBttn != null)
        {
            // GetComponentInChildren<Image> returns the first Image, the frame, so only the frame
            // sprite changes.
            m_currListBttn.GetComponentInChildren<Image>().sprite = unSelectedEdge;
        }
        newSelectedBttn.GetComponentInChildren<Image>().sprite = selectedEdge;
        m_currListBttn = newSelectedBttn;
        //切换布片
        modelsManager.SwapClothItem(clothItemId, clothItemName);
        //布片旋转
        float trunAngle = AppLocalData.clothItemsData[clothItemId].trunAngle;
        modelsManager.RotateModel(trunAngle, clothItemName);
        //设置镜头移动
        float v = AppLocalData.clothItemsData[clothItemId].move;

        modelsManager.MoveModelAxis(v, clothItemId);

        Camera.main.orthographicSize = AppLocalData.clothItemsData[clothItemId].enlarge;

    }

    //点击左侧款式菜单列表方法
    private void OnDetailsMenuBttnClick(int menuItemId, Button aBttn)
    {
        // The old button is reset before the new one is stored, then the detail pictures for this
        // item are rebuilt.
        ClearDetailsMenuSelectedBttn();
        m_currMenuSelectedBttn = aBttn;
        LoadDetailsClothItems(menuItemId);
        //设置款式按钮
        aBttn.transform.GetChild(1).gameObject.SetActive(true);
        aBttn.GetComponentInChildren<Text>().color = m_SelectedColor;
        AppLocalData.currClothItemId = menuItemId;
    }

    /// <summary>
    /// Unlike the other tabs, the highlight is switched inside LoadStickerPosition after the list
    /// is built.
    /// </summary>
    public void OnShowStickerPositionMenu()
    {
        // Sticker positions reuse the first content panel and the fabric panel's visibility; the
        // panel is shown first, as the buttons' pictures are found among active children.
        ListContent = patternContent1;
        ClothItemShow.SetActive(false);
        FabricMaterialShow.SetActive(true);
        StickerShow.SetActive(false);
        LoadStickerPosition();
        Resources.UnloadUnusedAssets();
    }

    private void LoadStickerPosition()
    {
        if (clothItemPictureBttnPrefab != null && ListContent != null)
        {
            ClearContentObjects(ListContent);
            bool first = true;

            // The same index-1 scan as LoadMenu, but only sticker items get a button; first stays
            // true when none is found.
            if (AppLocalData.currCategoryId >= 0)
            {
                int n = AppLocalData.modelsData[AppLocalData.currModelId].clothItemsId.Length;
                if (n > 0)
                {
                    for (int i = 1; i < n; i++)
                    {
                        int itemId = AppLocalData.modelsData[AppLocalData.currModelId].clothItemsId[i];
                        if (itemId != -1)
                        {
                            if (AppLocalData.clothItemsData.ContainsKey(itemId) == true && AppLocalData.clothItemsData[itemId].isSticker == true)
                            {
                                first = false;
                                Button newBttn = Instantiate(clothItemPictureBttnPrefab);
                                newBttn.transform.SetParent(ListContent.transform);
                                newBttn.transform.localScale = Vector3.one;
                                // Resources.Load yields null when no sprite exists under
                                // stickerPosition/ with that name, leaving the picture empty.
                                Sprite t = Resources.Load<Sprite>("stickerPosition/" + AppLocalData.clothItemsData[itemId].stickerPosImage);
                                Image[] images = newBttn.GetComponentsInChildren<Image>();
                                if (images != null)
                                {
                                    images[0].sprite = unSelectedEdge;
                                    images[1].sprite = t;
                                    images[1].rectTransform.localScale = new Vector2(0.7f, 0.7f);
                                }
                                newBttn.onClick.AddListener(() =>
                                {
                                    OnStickerPositionClick(itemId);
                                });
                            }
                        }
                    }
                    // The placeholder here keeps its prefab text, unlike the details placeholder.
                    if (first)
                    {
                        GameObject NoStickPlace = Instantiate(NoStickerPosition);
                        NoStickPlace.transform.SetParent(ListContent.transform);
                        NoStickPlace.transform.localScale = Vector3.one;
                        NoStickPlace.AddComponent<LayoutElement>();
                        NoStickPlace.GetComponent<LayoutElement>().ignoreLayout = true;
                        NoStickPlace.GetComponent<Text>().fontSize = 70;
                        NoStickPlace.transform.localPosition = new Vector3(850f, -160f, 0f);
                    }
                }
            }
        }
        // Runs even when the prefab or ListContent is missing, so the highlight still moves to tab
        // 2.
        SetSelectMenuActive(2);
    }

    private void OnStickerPositionClick(int itemId)
    {
        // Sets the current item, loads the recent-sticker records and builds the sticker panel
        // before the prints are changed.
        AppLocalData.currClothItemId = itemId;
        SaveLoadRecentlyStickers.Load();
        loadStickerImages();
        // t stays null, so every sticker item sharing this item's turnBack value gets a null print
        // with the flag false.
        Texture2D t = null;
        foreach (var v in AppLocalData.clothItemsData)
        {
            if (v.Value.isSticker == true)
            {
                if (v.Value.turnBack == AppLocalData.clothItemsData[itemId].turnBack)
                {
                    modelsManager.SetYinHua(v.Value.elementid, t, false);
                }
            }
        }
    }

    private void loadStickerImages()
    {
        //默认是打开左侧的画板
        FabricMaterialShow.SetActive(false);
        ClothItemShow.SetActive(false);
        StickerShow.SetActive(true);
        SetStickerCateg();
        GetStickersFromUserFolder(StickerCateg.最近);
    }

    //设置Image菜单
    private void SetStickerCateg()
    {
        if (clothItemMenuBttnPrefab != null && stickerMenuContent != null)
        {
            ClearContentObjects(stickerMenuContent);
            // Items 22 and 23 get the three categories of SetOnlyTextCatg; every other item gets
            // the full enum.
            if (AppLocalData.currClothItemId == 22)
            {
                SetOnlyTextCatg();
            }
            else if (AppLocalData.currClothItemId == 23)
            {
                SetOnlyTextCatg();
            }
            else
            {
                SetAllStickerCatg();
            }
        }
    }

    private void SetOnlyTextCatg()
    {
        // Only the first button is created as chosen.
        CreateCategBttn(StickerCateg.最近, true);
        CreateCategBttn(StickerCateg.我的);
        CreateCategBttn(StickerCateg.文字);
    }

    private void SetAllStickerCatg()
    {
        bool first = true;
        // Buttons follow the enum's declaration order, and only the first is chosen.
        foreach (StickerCateg item in System.Enum.GetValues(typeof(StickerCateg)))
        {
            CreateCategBttn(item, first);
            first = false;
        }
    }

    private void CreateCategBttn(StickerCateg aStickerCatg, bool isFirst = false)
    {
        Button newBttn = Instantiate(clothItemMenuBttnPrefab);
        newBttn.transform.SetParent(stickerMenuContent.transform);
        newBttn.transform.localScale = Vector3.one;

        Transform fuxuan = newBttn.transform.GetChild(1);
        fuxuan.gameObject.SetActive(isFirst);
        newBttn.GetComponentInChildren<Text>().color = isFirst ? m_SelectedColor : m_unSelectedColor;
        // The first button becomes m_currMenuSelectedBttn and sets currStickerCateg, so the list
        // GetStickersFromUserFolder then builds matches it.
        if (isFirst == true)
        {
            m_currMenuSelectedBttn = newBttn;
            AppLocalData.currStickerCateg = aStickerCatg;
        }

        newBttn.GetComponentInChildren<Text>().text = aStickerCatg.ToString();
        // The stored category lets RefreshStickerList find this button again.
        newBttn.GetComponent<StickerMenuData>().StickerMenuId = aStickerCatg;
        newBttn.onClick.AddListener(() =>
        {
            OnStickerMenuBttnClick(aStickerCatg, newBttn);
        });
    }

    private void OnStickerMenuBttnClick(StickerCateg item, Button aBttn)
    {
        // The same reset-store-mark order as OnDetailsMenuBttnClick, but it rebuilds the sticker
        // pictures.
        ClearDetailsMenuSelectedBttn();
        m_currMenuSelectedBttn = aBttn;
        GetStickersFromUserFolder(item);
        Transform fuxuan = aBttn.transform.GetChild(1);
        fuxuan.gameObject.SetActive(true);
        aBttn.GetComponentInChildren<Text>().color = m_SelectedColor;
    }

    private void GetStickersFromUserFolder(StickerCateg astickerCateg)
    {
        AppLocalData.currStickerCateg = astickerCateg;
        m_currListBttn = null;
        // The folder is stickerSavedPath/item/category number; e.g. item 22 with a category whose
        // value is 2 gives stickerSavedPath/22/2.
        string path = Path.Combine(AppLocalData.stickerSavedPath, Path.Combine(AppLocalData.currClothItemId.ToString(), ((int)astickerCateg).ToString()));
        ClearContentObjects(patternContent3);
        // The panel is cleared and the no-sticker button is added before any picture buttons.
        SetNoStickerBttn();
        if (astickerCateg == StickerCateg.最近)
        {
            GetRecentlyStickers();
        }
        else
        {
            GetStickersInFolder(path);
        }
    }

    private void GetRecentlyStickers()
    {
        // Recent records are kept per cloth item; each record builds its own path from the
        // position and category it was saved with.
        if (SaveLoadRecentlyStickers.stickers.ContainsKey(AppLocalData.currClothItemId))
        {
            StickerRecentlyList stickerRecentlyList = SaveLoadRecentlyStickers.stickers[AppLocalData.currClothItemId];
            foreach (var item in stickerRecentlyList.stickersList)
            {
                string path = Path.Combine(AppLocalData.stickerSavedPath, Path.Combine(item.stickerPosicion.ToString(), ((int)item.stickerCateg).ToString()));
                Button newBttn = Instantiate(stickerItemPictureBttnPrefab);
                newBttn.transform.SetParent(patternContent3.transform);
                newBttn.transform.localScale = Vector3.one;

                if (ResourcesHelper.userTexturesList.ContainsKey(path) && ResourcesHelper.userTexturesList[path].textures.Count > 0)
                {
                    // If the folder is cached but lacks this name, the button is left with no
                    // picture and no listener.
                    Texture2D t = ResourcesHelper.GetUserTexture(path, item.stickerNameId);
                    if (t != null)
                    {
                        RawImage rawImage = newBttn.GetComponentInChildren<RawImage>();
                        rawImage.texture = t;
                        rawImage.SizeToParent();

                        newBttn.onClick.AddListener(() =>
                        {
                            OnStickerBttnClick(AppLocalData.currClothItemId, t, newBttn);
                        });
                    }
                }
                else
                {
                    // An uncached folder is read from disk without adding the texture to the
                    // cache.
                    StartCoroutine(CreateStickerBttn(Path.Combine(path, item.stickerNameId + ".png"), newBttn, false));
                }
            }
        }
    }

    private void GetStickersInFolder(string path)
    {
        // A cached folder builds its buttons at once; otherwise the folder is read by a coroutine
        // over several frames.
        if (ResourcesHelper.userTexturesList.ContainsKey(path) && ResourcesHelper.userTexturesList[path].textures.Count > 0)
        {
            foreach (Texture2D t in ResourcesHelper.userTexturesList[path].textures.Values)
            {
                Button newBttn = Instantiate(stickerItemPictureBttnPrefab);
                newBttn.transform.SetParent(patternContent3.transform);
                newBttn.transform.localScale = Vector3.one;

                RawImage rawImage = newBttn.GetComponentInChildren<RawImage>();
                rawImage.texture = t;
                rawImage.SizeToParent();

                newBttn.onClick.AddListener(() =>
                {
                    OnStickerBttnClick(AppLocalData.currClothItemId, t, newBttn);
                });
            }
        }
        else
        {
            StartCoroutine(SetStickerBttnFromFolder(path));
        }
    }

    private void SetNoStickerBttn()
    {
        Button newBttn = Instantiate(stickerItemPictureBttnPrefab);
        newBttn.transform.SetParent(patternContent3.transform);
        newBttn.transform.localScale = Vector3.one;

        RawImage rawImage = newBttn.GetComponentInChildren<RawImage>();
        rawImage.texture = null;
        // The true argument finds the Text even while inactive so it can be shown; clicking passes
        // a null texture, which removes the print.
        newBttn.GetComponentInChildren<Text>(true).gameObject.SetActive(true);

        newBttn.onClick.AddListener(() =>
        {
            OnStickerBttnClick(AppLocalData.currClothItemId, null, newBttn);
        });
    }

    private IEnumerator SetStickerBttnFromFolder(string path)
    {
        // Yields one frame at the start and one between files, so buttons are created across
        // frames and each image loads in its own coroutine.
        yield return null;
        string[] files = ResourcesHelper.GetUserTexturesName(path);
        if (files != null && files.Length > 0)
        {
            foreach (string file in files)
            {
                Button newBttn = Instantiate(stickerItemPictureBttnPrefab);
                newBttn.transform.SetParent(patternContent3.transform);
                newBttn.transform.localScale = Vector3.one;

                yield return null;

                StartCoroutine(CreateStickerBttn(file, newBttn,true));
            }
        }
        else
        {
            // An empty folder asks the server only for categories other than 我的 and 最近, naming
            // "GetfirstStickers", which Start maps to StickerByPageCallback.
            if (AppLocalData.currStickerCateg != StickerCateg.我的 && AppLocalData.currStickerCateg != StickerCateg.最近)
            {
                AppStickers.instance.GetStickersInfoByPage(AppLocalData.currStickerCateg, 1, 5, "GetfirstStickers");
            }
        }
    }

    private IEnumerator CreateStickerBttn(string path, Button newBttn, bool addToUserTextures = true)
    {
        string url = "file://" + path;
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        www.Dispose();
        if (texture == null)
        {
            Debug.LogError("Failed to load texture url:" + url);
        }
        else
        {
            string folderPath = Path.GetDirectoryName(path);
            // E.g. ".../22/2/15.png" names the texture "15" and caches it under ".../22/2".
            texture.name = Path.GetFileNameWithoutExtension(path);
            texture.Compress(true);
            if (addToUserTextures == true)
            {
                ResourcesHelper.AddUserTexture(folderPath, texture);
            }
            // Unity's null check skips buttons destroyed while the file was loading.
            if (newBttn != null)
            {
                RawImage rawImage = newBttn.GetComponentInChildren<RawImage>();
                rawImage.texture = texture;
                rawImage.SizeToParent();
                newBttn.onClick.AddListener(() =>
                {
                    OnStickerBttnClick(AppLocalData.currClothItemId, texture, newBttn);
                });
            }
        }
    }

    private void OnStickerBttnClick(int clothItemId, Texture2D t, Button newBttn)
    {
        if (m_currListBttn != null)
        {
            m_currListBttn.GetComponentInChildren<Image>().sprite = unSelectedEdge;
        }
        newBttn.GetComponentInChildren<Image>().sprite = selectedEdge;
        m_currListBttn = newBttn;

        // The flag is false for the no-sticker button, whose texture is null.
        modelsManager.SetYinHua(clothItemId, t, t != null);

        float trunAngle = AppLocalData.clothItemsData[clothItemId].trunAngle;
        if (t != null)
        {
            //布片旋转
            modelsManager.RotateModel(trunAngle, t.name);
            // Picks made from the 最近 list are not recorded again; others are saved as recent under
            // this item and category.
            if (AppLocalData.currStickerCateg != StickerCateg.最近)
            {
                StickerRecently aStickerRecently = new StickerRecently(t.name, clothItemId, AppLocalData.currStickerCateg);
                SaveLoadRecentlyStickers.Save(aStickerRecently);
            }
        }
        //设置镜头移动
        float v = AppLocalData.clothItemsData[clothItemId].move;
        // Camera movement and zoom apply even when the print is removed.
        modelsManager.MoveModelAxis(v, clothItemId);
        Camera.main.orthographicSize = AppLocalData.clothItemsData[clothItemId].enlarge;
    }

    public void OnShowStickermanager()
    {
        UIManager.Instance.OpenUI(GlobalConstant.UIName.StickerManagerCanvas);
    }

    private void StickerByPageCallback(object[] obj)
    {
        // obj[0] is both the key into ServerPageResultList and the folder SaveStickerToDisk writes
        // to.
        string pathKey = (string)obj[0];
        SetStickersByPage(pathKey);
    }

    private void SetStickersByPage(string pathKey)
    {
        // Each result gets a button at once, and its picture is filled in by a separate download
        // coroutine.
        if (AppStickers.instance.ServerPageResultList[pathKey].list.Count > 0)
        {
            foreach (var item in AppStickers.instance.ServerPageResultList[pathKey].list)
            {
                Button newBttn = Instantiate(stickerItemPictureBttnPrefab);
                newBttn.transform.SetParent(patternContent3.transform);
                newBttn.transform.localScale = Vector3.one;
                StartCoroutine(CreateStickerObjFromServer(item.picture, newBttn, item.id, pathKey));
            }
        }
    }

    IEnumerator CreateStickerObjFromServer(string pictureUrl, Button newObj, int stickerId, string pathKey)
    {
        // Every http: in the address is changed to https: before the request.
        pictureUrl = pictureUrl.Replace("http:", "https:");
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(pictureUrl);
        yield return www.SendWebRequest();
        try
        {
            if (www.isNetworkError || www.isHttpError)
            {
                // On a network or HTTP error a tip offers a retry that restarts this coroutine
                // with the same button and key.
                UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(CreateStickerObjFromServer(pictureUrl, newObj, stickerId, pathKey)), false);
            }
            else if (www.downloadHandler.isDone)
            {
                Texture2D t = ((DownloadHandlerTexture)www.downloadHandler).texture;
                if (t != null)
                {
                    // The texture is named by the sticker id, so it is saved as id.png under
                    // pathKey and shown on the button.
                    t.name = stickerId.ToString();
                    StartCoroutine(SaveStickerToDisk(t, pathKey));
                    if (newObj != null)
                    {
                        RawImage rawImage = newObj.GetComponentInChildren<RawImage>();
                        rawImage.texture = t;
                        rawImage.SizeToParent();
                        newObj.onClick.AddListener(() =>
                        {
                            OnStickerBttnClick(AppLocalData.currClothItemId, t, newObj);
                        });
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("CreateStickerObjFromServer: " + e.Message + " stickerId: " + stickerId + " pictureUrl: " + pictureUrl);
        }
        www.Dispose();
    }



    private IEnumerator SaveStickerToDisk(Texture2D t, string path)
    {
        // The PNG bytes are taken before waiting for the frame end; the file is then written and
        // the texture cached, so later GetStickersInFolder calls for this path find it in memory.
        byte[] bytes = t.EncodeToPNG();
        yield return new WaitForEndOfFrame();
        string filename = Path.Combine(path, t.name + ".png");
        try
        {
            //判断文件是否存在
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            File.WriteAllBytes(filename, bytes);
            ResourcesHelper.AddUserTexture(path, t);
        }
        catch (System.Exception e1)
        {
            Debug.LogError("IEnumerator SaveImage: " + e1.ToString());
        }
    }


    //定位到某个menu的细节
    private void SetSelectMenuActive(int index)
    {
        // index must be a valid position in selectList; the old highlight is hidden before the new
        // one is shown.
        selectList[CurSelect].SetActive(false);
        CurSelect = index;
        selectList[CurSelect].SetActive(true);
    }

 
    /// <summary>
    /// 在线支付
    /// </summary>
    public void OnClickAddShopCar()
    {
        // Opens the pay canvas on its add-to-cart path; OnClickPlaceAnOrder below opens it on the
        // order path.
        UIManager.Instance.OpenPayCanvas(OpenPayPath.Addcar);
    }

    /// <summary>
    /// 打开下单页面
    /// </summary>
    public void OnClickPlaceAnOrder()
    {
        UIManager.Instance.OpenPayCanvas(OpenPayPath.PlaceOrder);
    }

    //详情页面按钮
    public void OnClickDetailBtn()
    {
        GameObject g = UIManager.Instance.OpenUI(GlobalConstant.UIName.DetailsCanva);
        DetailsCanvasController t = g.GetComponent<DetailsCanvasController>();
        string modelName = AppLocalData.modelsData[AppLocalData.currModelId].ModelName;
        // The first four characters of the model name must be digits, e.g. "1650abc" gives 1650; a
        // shorter or non-numeric name makes this throw.
        int size = int.Parse(modelName.Substring(0, 4));
        t.SetSizePhoto(size);
    }

    private void RefreshStickerList(object[] obj)
    {
        // obj[0] must be a StickerCateg; the matching category button is clicked in code, and if
        // none matches nothing changes.
        StickerCateg showCateg = (StickerCateg)obj[0];
        Button[] menus = stickerMenuContent.GetComponentsInChildren<Button>();
        foreach (Button t in menus)
        {
            if (t.GetComponent<StickerMenuData>().StickerMenuId == showCateg)
            {
                OnStickerMenuBttnClick(showCateg, t);
                return;
            }
        }
    }
}
