/*
 * Runs the sticker picker for the clothing item in AppLocalData.currClothItemId. It shows a row of
 * category tabs and a scrolling list of sticker buttons for the selected category, and that
 * category, kept in AppLocalData.currStickerCateg, decides every folder path and server request.
 * The 我的 category is listed from local files under stickerSavedPath/<item id>/<category value>,
 * reusing textures cached in ResourcesHelper when present and otherwise reading the folder in a
 * coroutine. Other categories are fetched from the server through AppStickers seven at a time, and
 * the results arrive as notifications that carry a result key. Adding a sticker uploads the PNG,
 * registers the returned picture as a sticker record, then saves the file under the returned id
 * and rebuilds the local list.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StickerManagerController : MonoBehaviour
{
    #region 定义变量
    //  在显示贴图选择界面
    //  显示不同种类贴图的按钮
    [Header("贴图 content")]
    [SerializeField]
    private GameObject stickerListContent;

    [SerializeField]
    private GameObject stickerMenuContent;
    // 按种类贴图按钮的设计模型
    [Header("prefabs")]
    [SerializeField]
    private Button stickerItemMenuBttnPrefab;
    //  贴图设计模型
    [SerializeField]
    private GameObject stickerPicturePrefab;
    /// 空行
    [SerializeField]
    private GameObject NotStickersText;
    [SerializeField]
    private Button LoadMoreStickersBttn;

    //  选项卡颜色
    private Color m_SelectedColor = new Color(0.171875f, 0.1796875f, 0.1875f);
    private Color m_unSelectedColor = new Color(0.6953125f, 0.6953125f, 0.6953125f);
    //  当前选项卡按钮的状态
    private Button m_currMenuSelectedBttn;

    /// <summary>
    /// 部位按钮
    /// </summary>
    [Header("部位标题")]
    [SerializeField]
    private Image positionImage;

    #region  获取后台 贴图数量设置

    //定义scrollrect滚动组件
    [Header("stickers scroll view")]
    [SerializeField]
    private ScrollRect stickerScrollRect;
    #endregion

    //上传按钮
    [Header("上传按钮")]
    [SerializeField]
    GameObject UploadBttn;
    #endregion

    #region 初始化       
    private void Start()
    {
        stickerScrollRect.onValueChanged.AddListener(ScrollRecValueChange);
        AppStickers.instance.GetStickersInfo();
        // The panel opens on the 我的 tab with its local list.
        InitStickerManager();
        SetPositionIcon();
        // Each handler gets an object array; OnDestroy removes the same seven names. OpenLogin and
        // LoadStickerFromServer are also the names handed to the login panel, so a notification
        // under them resumes the action that was waiting for a login.
        ObserverNotificationCenter.Instance.AddObserver(this, GlobalConstant.NtName.DownLoadSticker, DownLoadSticker);
        ObserverNotificationCenter.Instance.AddObserver(this, "Completed", UpLoadHearImg);
        ObserverNotificationCenter.Instance.AddObserver(this, GlobalConstant.NtName.OpenLogin, OpenAddSticker);
        ObserverNotificationCenter.Instance.AddObserver(this, GlobalConstant.NtName.LoadStickerFromServer, LoadStickerFromServer);
        ObserverNotificationCenter.Instance.AddObserver(this, GlobalConstant.NtName.StickerFromServerCallback, StickerFromServerCallback);
        ObserverNotificationCenter.Instance.AddObserver(this, GlobalConstant.NtName.StickerByPageCallback, StickerByPageCallback);
        ObserverNotificationCenter.Instance.AddObserver(this, "DeleteSticker", DeleteSticker);
    }

    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, GlobalConstant.NtName.DownLoadSticker);
        ObserverNotificationCenter.Instance.RemoveObserver(this, "Completed");
        ObserverNotificationCenter.Instance.RemoveObserver(this, GlobalConstant.NtName.OpenLogin);
        ObserverNotificationCenter.Instance.RemoveObserver(this, GlobalConstant.NtName.LoadStickerFromServer);
        ObserverNotificationCenter.Instance.RemoveObserver(this, GlobalConstant.NtName.StickerFromServerCallback);
        ObserverNotificationCenter.Instance.RemoveObserver(this, GlobalConstant.NtName.StickerByPageCallback);
        ObserverNotificationCenter.Instance.RemoveObserver(this, "DeleteSticker");
    }

    void SetPositionIcon()
    {
        // The sprite name comes from the current clothing item's data under
        // Resources/stickerPosition; when no sprite loads, the image keeps its previous one.
        Sprite positionSprite = Resources.Load<Sprite>("stickerPosition/" + AppLocalData.clothItemsData[AppLocalData.currClothItemId].stickerPosImage);
        if (positionSprite != null)
        {
            positionImage.sprite = positionSprite;
        }
    }

    void InitStickerManager()
    {
        //设置菜单栏按钮
        SetStickerCateg(StickerCateg.我的);
        //创建贴图按钮
        GetStickersFromUserFolder(StickerCateg.我的);
    }

    /// <summary>
    /// 生成贴图分类按钮，默认是我的 ，并返回显示我的分类图片
    /// </summary>
    /// <param name="activeCatg"></param>
    void SetStickerCateg(StickerCateg activeCatg)
    {
        // Tabs are rebuilt from scratch on each call; if either the prefab or the menu content is
        // missing, nothing is built and the upload button is left as it was.
        if (stickerItemMenuBttnPrefab != null && stickerMenuContent != null)
        {
            ClearContentObjects(stickerMenuContent);
            if (AppLocalData.currClothItemId == 22 || AppLocalData.currClothItemId == 23)
            {
                //鞋子和背包的贴图种类只能添加和编辑文字
                SetOnlyTextCatg(activeCatg);
            }
            else
            {
                //生成所有种类的贴图按钮
                SetAllStickerCatg(activeCatg);
            }
            //当种类为“我的”时可以添加贴图
            UploadBttn.SetActive(AppLocalData.currStickerCateg == StickerCateg.我的);
        }
    }

    void SetOnlyTextCatg(StickerCateg activeCatg)
    {
        CreateCategBttn(StickerCateg.我的, activeCatg);
        CreateCategBttn(StickerCateg.文字, activeCatg);
    }

    void SetAllStickerCatg(StickerCateg activeCatg)
    {
        // Enum.GetValues returns the categories in ascending order of their underlying values,
        // which sets the tab order.
        foreach (StickerCateg value in System.Enum.GetValues(typeof(StickerCateg)))
        {
            // The 最近 category never gets a tab.
            if (value != StickerCateg.最近)
            {   
                CreateCategBttn(value, activeCatg);
            }
        }
    }

    void CreateCategBttn(StickerCateg aStickerCatg, StickerCateg activeCatg)
    {
        // Each call makes one tab. The tab that matches activeCatg is highlighted and also sets
        // currStickerCateg, so if no created tab matches, the category keeps its previous value.
        Button newBttn = Instantiate(stickerItemMenuBttnPrefab);
        newBttn.transform.SetParent(stickerMenuContent.transform);
        newBttn.transform.localScale = Vector3.one;
        // Child 1 of the tab prefab is the selection marker; ClearMenuSelectedBttn and
        // OnStickerMenuBttnClick use the same index.
        Transform selectedImage = newBttn.transform.GetChild(1);
        //设置被选中未被选中的 状态
        if (activeCatg == aStickerCatg)
        {
            selectedImage.gameObject.SetActive(true);
            newBttn.GetComponentInChildren<Text>().color = m_SelectedColor;
            m_currMenuSelectedBttn = newBttn;
            AppLocalData.currStickerCateg = aStickerCatg;
        }
        else
        {
            selectedImage.gameObject.SetActive(false);
            newBttn.GetComponentInChildren<Text>().color = m_unSelectedColor;
        }

        // The tab label is the enum name itself.
        newBttn.GetComponentInChildren<Text>().text = aStickerCatg.ToString();
        //添加Listener
        newBttn.onClick.AddListener(() => OnStickerMenuBttnClick(aStickerCatg, newBttn));
    }
    #endregion

    #region 设置 贴图界面显示的内容 menu
    /// <summary>
    /// Only the previously highlighted tab is reset, found through m_currMenuSelectedBttn rather
    /// than by scanning all tabs.
    /// </summary>
    void ClearMenuSelectedBttn()
    {
        if (m_currMenuSelectedBttn != null)
        {
            m_currMenuSelectedBttn.transform.GetChild(1).gameObject.SetActive(false);
            m_currMenuSelectedBttn.GetComponentInChildren<Text>().color = m_unSelectedColor;
        }
    }

    /// <summary>
    /// 获取用户贴图文件夹下的贴图
    //  astickerCateg贴图种类  
    /// </summary>
    void GetStickersFromUserFolder(StickerCateg astickerCateg)
    {
        //都是最终的贴图储存路径
        string stickerPath = Path.Combine(AppLocalData.stickerSavedPath, Path.Combine(AppLocalData.currClothItemId.ToString(), ((int)astickerCateg).ToString()));
        //每回点击刷新按钮先清空内容框里的按钮
        StopFolderLoading();
        // The running folder load is stopped before the list is cleared, so an older load cannot
        // add buttons to the new list. For item 5 and a category whose value is 2, the folder is
        // stickerSavedPath/5/2.
        ClearContentObjects(stickerListContent);
        //如果储存路径存在 并且ResourcesHelper中的userTexturesList不为空
        if (ResourcesHelper.userTexturesList.ContainsKey(stickerPath) && ResourcesHelper.userTexturesList[stickerPath].textures.Count > 0)
        {
            //调用之前转化成图片贴图的值
            foreach (var item in ResourcesHelper.userTexturesList[stickerPath].textures.Values)
            {
                // Cached textures are used only when the cache has an entry for this exact path
                // with at least one texture; otherwise the folder is read from disk.
                GameObject newObj = Instantiate(stickerPicturePrefab);
                newObj.transform.SetParent(stickerListContent.transform);
                newObj.transform.localScale = Vector3.one;
                // Texture names are sticker ids, because AddStickerToServer names the file after
                // the id the server returns. A name such as "12" gives id 12. A name that is not
                // an integer throws FormatException, which is caught, and that prefab then stays
                // in the list without Create being called.
                try
                {
                    //将图片名字转换成int
                    int imageName = int.Parse(item.name);
                    StickRawImageController stickController = newObj.GetComponent<StickRawImageController>();
                    stickController.Create(imageName, item, true);
                }
                catch (System.FormatException e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }
        }
        else
        {
            //从贴图储存路径读取贴图
            folderLoading = StartCoroutine(SetStickerBttnFromFolder(stickerPath));
        }
    }

    // The folder list still being built; a new list or another category stops it.
    Coroutine folderLoading;

    void StopFolderLoading()
    {
        // The handle is stopped only if one was started, and it is not cleared afterwards.
        if (folderLoading != null)
        {
            StopCoroutine(folderLoading);
        }
    }

    IEnumerator SetStickerBttnFromFolder(string path)
    {
        // The first yield lets the current frame end, so the buttons destroyed by
        // ClearContentObjects are gone before new ones are added.
        yield return null;
        string[] files = ResourcesHelper.GetUserTexturesName(path);
        if (files != null && files.Length > 0)
        {
            foreach (string file in files)
            {
                GameObject newObj = Instantiate(stickerPicturePrefab);
                newObj.transform.SetParent(stickerListContent.transform);
                newObj.transform.localScale = Vector3.one;
                // Yielding once per file spreads the loading over frames, one sticker per frame,
                // and lets a category switch stop the loop between files.
                yield return null;
                StickRawImageController ctrl = newObj.GetComponent<StickRawImageController>();
                ctrl.CreateLocal(file, true);
            }
        }
        else
        {
            // A missing or empty folder shows the no-stickers prefab instead.
            SetNoStickerText();
        }
    }

    void SetNewObjectValues(GameObject newObj, int stickerId, Texture2D texture, bool isSavedLocally = true)
    {
        if (newObj != null)
        {
            RawImage newImage = newObj.GetComponentInChildren<RawImage>();
            newImage.texture = texture;
            //设置控件与父控件相对大小
            newImage.SizeToParent();
            newObj.SetActive(false);
            newObj.GetComponentInChildren<StickerAction>().StickerId = stickerId;
            newObj.GetComponentInChildren<StickerAction>().IsSavedLocally = isSavedLocally;
            newObj.SetActive(true);
        }
    }

    void ClearContentObjects(GameObject content)
    {
        foreach (Transform contentObject in content.transform)
        {
            // Destroy takes effect at the end of the frame, so destroying children while iterating
            // the transform does not disturb the loop, but the old children stay in the hierarchy
            // until then.
            Destroy(contentObject.gameObject);
        }
    }

    //按照左边的菜单选择显示贴图的种类
    void OnStickerMenuBttnClick(StickerCateg item, Button aBttn)
    {
        // The order matters here: the old tab is reset before m_currMenuSelectedBttn is replaced,
        // and the running folder load is stopped before the list is cleared.
        ClearMenuSelectedBttn();
        StopFolderLoading();
        ClearContentObjects(stickerListContent);
        AppLocalData.currStickerCateg = item;
        m_currMenuSelectedBttn = aBttn;
        UploadBttn.SetActive(AppLocalData.currStickerCateg == StickerCateg.我的);
        aBttn.transform.GetChild(1).gameObject.SetActive(true);
        aBttn.GetComponentInChildren<Text>().color = m_SelectedColor;
        //帮助释放回收stickerListContent改变为未选中样式的位图
        Resources.UnloadUnusedAssets();

        //根据不同的 贴图的种类得到服务器上的贴图
        if (item == StickerCateg.我的)
        {
            GetStickersFromUserFolder(item);
        }
        else
        {
            // Server categories need a login. The login panel receives the LoadStickerFromServer
            // name, which Start registers to this class's LoadStickerFromServer.
            if (LoginController.userServerLoginData == null)
            {
                LoginController.Instance.SetLoginPanelActive(GlobalConstant.NtName.LoadStickerFromServer);
                return;
            }
            LoadStickerFromServer();
        }
    }
    #endregion

    #region 按钮点击方法

    #region 关闭按钮
    public void OnCloseBttn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.StickerManagerCanvas);
        // Other listeners are told which category was shown last, passed as the notification's
        // argument.
        ObserverNotificationCenter.Instance.PostNotify(GlobalConstant.NtName.RefreshStickerList, AppLocalData.currStickerCateg);
    }
    #endregion
    #region 添加贴图按钮
    public void OnAddSticker()
    {
        // Adding a sticker also needs a login, and it is resumed through the OpenLogin name, which
        // Start registers to OpenAddSticker.
        if (LoginController.userServerLoginData == null)
        {
            LoginController.Instance.SetLoginPanelActive(GlobalConstant.NtName.OpenLogin);
            return;
        }
        OpenAddSticker();
    }
    #endregion
    #endregion

    #region 贴图加载、删除类型处理方法

    void DeleteSticker(object[] obj)
    {
        // The id is removed from the texture cache for the current item and category and from the
        // recent list. The visible list is then rebuilt from the same source it came from.
        int id = (int)obj[0];
        Debug.Log("DeleteSticker: " + id);
        string path = Path.Combine(Path.Combine(AppLocalData.stickerSavedPath, AppLocalData.currClothItemId.ToString()), ((int)AppLocalData.currStickerCateg).ToString());
        ResourcesHelper.RemoveUserTexture(path, id.ToString());
        SaveLoadRecentlyStickers.Remove(id.ToString());

        if (AppLocalData.currStickerCateg == StickerCateg.我的)
        {
            GetStickersFromUserFolder(AppLocalData.currStickerCateg);
        }
        else
        {
            LoadStickerFromServer();
        }
    }

    /// <summary>
    /// 下载贴图
    /// </summary>
    /// <param name="obj"></param>
    void DownLoadSticker(object[] obj)
    {
        // obj[0] is read, but the file name comes from the texture's own name. The file goes into
        // the current category's folder, and the list is not reloaded.
        int id = (int)obj[0];
        Texture2D tex = (Texture2D)obj[1];
        byte[] pngData = tex.EncodeToPNG();
        StartCoroutine(SaveStickerToDisk(pngData, tex, false));
    }

    void UpLoadHearImg(object[] obj)
    {
        // This handler is registered under "Completed"; a null texture is ignored.
        Texture2D tex = (Texture2D)obj[0];
        if (tex != null)
        {
            StartCoroutine(UpLoadUserSticker(tex));
        }
    }

    void OpenAddSticker()
    {
        UIManager.Instance.OpenUI(GlobalConstant.UIName.SelectPhotoCanvas);
    }

    /// <summary>
    /// 从服务器加载贴图
    /// </summary>
    void LoadStickerFromServer()
    {
        // GetStickersInfo is refreshed each time, then the list is cleared and the first page is
        // requested.
        AppStickers.instance.GetStickersInfo();
        ClearContentObjects(stickerListContent);
        LoadStickerByPage();
    }

    /// <summary>
    /// 获取到服务器上的贴图
    /// </summary>
    /// <param name="loadFirstPage"></param>
    void LoadStickerByPage(bool loadFirstPage = true)
    {
        ClearContentObjects(stickerListContent);
        // A value of 1 scrolls the list to its top.
        stickerScrollRect.verticalNormalizedPosition = 1;
        // A first-page request, or a category with no cached page result for its path, asks for
        // page 1 with size 7. Otherwise the cached result's nextPage is requested, unless
        // isLastPage is set. Because this method and SetStickersByPage both clear the list,
        // load-more replaces the shown page with the next one instead of appending it. For
        // example, with a cached nextPage of 2, LoadStickerByPage(false) asks for page 2.
        if (loadFirstPage || !AppStickers.instance.ServerPageResultList.ContainsKey(AppLocalData.GetStickerPath()))
        {
            AppStickers.instance.GetStickersInfoByPage(AppLocalData.currStickerCateg, 1, 7, GlobalConstant.NtName.StickerByPageCallback);
        }
        else if (!AppStickers.instance.ServerPageResultList[AppLocalData.GetStickerPath()].isLastPage)
        {
            AppStickers.instance.GetStickersInfoByPage(AppLocalData.currStickerCateg, AppStickers.instance.ServerPageResultList[AppLocalData.GetStickerPath()].nextPage, 7, GlobalConstant.NtName.StickerByPageCallback);
        }
    }



    /// <summary>
    /// 调用服务器上的贴图方法
    /// </summary>
    /// <param name="obj"></param>
    void StickerFromServerCallback(object[] obj)
    {
        // obj[0] is the key into AppStickers.instance.ServerResultList for this response.
        string resultKey = (string)obj[0];
        SetStickersFromServer(resultKey);
    }

    /// <summary>
    /// 显示服务器上的贴图
    /// </summary>
    /// <param name="resultKey"></param>
    void SetStickersFromServer(string resultKey)
    {
        // The list is not cleared here and there is no paging. An item is kept only when its type
        // string equals the current category's number, for example "3" for a category whose value
        // is 3.
        if (AppStickers.instance.ServerResultList[resultKey].Count > 0)
        {
            Debug.Log(AppStickers.instance.ServerResultList[resultKey].Count);
            foreach (ServerStickerResult item in AppStickers.instance.ServerResultList[resultKey])
            {
                if (item.type == ((int)AppLocalData.currStickerCateg).ToString())
                {
                    GameObject newObj = Instantiate(stickerPicturePrefab);
                    newObj.transform.SetParent(stickerListContent.transform);
                    newObj.transform.localScale = Vector3.one;
                    // Three sources are tried in order. First a texture held in
                    // StickersImageFromServer, then a download from the picture URL when the file
                    // is not in the local folder, then the local file at LocalStickerPath/<id>.png
                    // when its info entry exists. If the file is local but no info entry exists,
                    // the prefab stays in the list without Create.
                    if (AppStickers.instance.StickersImageFromServer.ContainsKey(item.id))
                    {
                        StickRawImageController stickController = newObj.GetComponent<StickRawImageController>();
                        stickController.Create(item.id, AppStickers.instance.StickersImageFromServer[item.id], false);
                    }
                    else if (!StickerIsInFolder(item.id))
                    {
                        StickRawImageController stickController = newObj.GetComponent<StickRawImageController>();
                        stickController.Create(item.picture, item.id);
                    }
                    else if (AppStickers.instance.StickersInfoById.ContainsKey(item.id.ToString()))
                    {
                        string path = Path.Combine(AppStickers.instance.StickersInfoById[item.id.ToString()].LocalStickerPath, item.id.ToString() + ".png");
                        StickRawImageController stickController = newObj.GetComponent<StickRawImageController>();
                        stickController.CreateLocal(path, true);
                    }

                }
            }
        }
    }

    //检查服务器上的贴图是否在本地贴图文件夹下
    bool StickerIsInFolder(int stickerId)
    {
        bool isInFolder = false;
        // The folder is listed again on every call, once per server item. Names are compared
        // without their extension, so a file named 12.png matches sticker id 12.
        string[] stickerTextureName = ResourcesHelper.GetUserTexturesName(AppLocalData.GetStickerPath());
        if (stickerTextureName != null && stickerTextureName.Length > 0)
        {
            foreach (string item in stickerTextureName)
            {
                string texName = Path.GetFileNameWithoutExtension(item);
                if (texName == stickerId.ToString())
                {
                    isInFolder = true;
                    break;
                }
            }
        }
        return isInFolder;
    }

    void StickerByPageCallback(object[] obj)
    {
        string resultKey = (string)obj[0];
        SetStickersByPage(resultKey);
    }

    /// <summary>
    /// 根据服务器返回key设置贴图
    /// </summary>
    /// <param name="resultKey"></param>
    void SetStickersByPage(string resultKey)
    {
        // A total of zero shows the no-stickers prefab and returns without building any buttons.
        if (AppStickers.instance.ServerPageResultList[resultKey].total == 0)
        {
            SetNoStickerText();
            return;
        }
        // An empty list with a non-zero total leaves the current list untouched.
        if (AppStickers.instance.ServerPageResultList[resultKey].list.Count > 0)
        {
            ClearContentObjects(stickerListContent);
            foreach (ServerStickerResult item in AppStickers.instance.ServerPageResultList[resultKey].list)
            {
                GameObject newObj = Instantiate(stickerPicturePrefab);
                newObj.transform.SetParent(stickerListContent.transform);
                newObj.transform.localScale = Vector3.one;

                // This is the same three-way source choice as in SetStickersFromServer, without
                // the category filter.
                if (AppStickers.instance.StickersImageFromServer.ContainsKey(item.id))
                {
                    StickRawImageController stickController = newObj.GetComponent<StickRawImageController>();
                    stickController.Create(item.id, AppStickers.instance.StickersImageFromServer[item.id], false);
                }
                else if (!StickerIsInFolder(item.id))
                {
                    StickRawImageController stickController = newObj.GetComponent<StickRawImageController>();
                    stickController.Create(item.picture, item.id);
                }
                else if (AppStickers.instance.StickersInfoById.ContainsKey(item.id.ToString()))
                {
                    string path = Path.Combine(AppStickers.instance.StickersInfoById[item.id.ToString()].LocalStickerPath, item.id.ToString() + ".png");
                    StickRawImageController stickController = newObj.GetComponent<StickRawImageController>();
                    stickController.CreateLocal(path, true);
                }
            }

            // The load-more button is added after the stickers, so it sits at the end of the list
            // and asks for the next page.
            if (!AppStickers.instance.ServerPageResultList[resultKey].isLastPage)
            {
                Button newObj = Instantiate(LoadMoreStickersBttn);
                newObj.transform.SetParent(stickerListContent.transform);
                newObj.transform.localScale = Vector3.one;
                newObj.onClick.AddListener(() => LoadStickerByPage(false));
            }
        }
    }
    #endregion

    #region 保存贴图到指定储存文件夹
    /// <summary>
    /// 保存贴图到指定储存文件夹
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    IEnumerator SaveStickerToDisk(byte[] bytes, Texture2D t, bool reloadLocalStickers = true)
    {
        // The folder is taken from the current item and category before the frame wait, so a
        // category change during the wait does not move the file; the texture name is read after
        // the wait.
        string path = Path.Combine(Path.Combine(AppLocalData.stickerSavedPath, AppLocalData.currClothItemId.ToString()), ((int)AppLocalData.currStickerCateg).ToString());
        yield return new WaitForEndOfFrame();
        // The file is saved as <texture name>.png. AddStickerToServer first sets that name to the
        // server id, which is the name GetStickersFromUserFolder parses and StickerIsInFolder
        // matches.
        string filename = Path.Combine(path, t.name + ".png");
        try
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            File.WriteAllBytes(filename, bytes);
            // The texture is also added to ResourcesHelper's cache for this path, which
            // GetStickersFromUserFolder checks before it reads the disk.
            ResourcesHelper.AddUserTexture(path, t);
            if (reloadLocalStickers)
            {
                GetStickersFromUserFolder(AppLocalData.currStickerCateg);
            }
            // This closes the WaitCanvas that UpLoadUserSticker opened at the start of the upload
            // chain.
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        }
        catch (System.Exception e)
        {
            Debug.LogError("IEnumerator SaveImage: " + e.ToString());
        }
    }
    #endregion

    #region 将贴图图片传到 服务器上
    /// <summary>
    /// 将贴图图片传到 服务器上
    /// </summary>
    void AgainUpLoadUserSticker()
    {
        // The retry uses the texture that the last UpLoadUserSticker call stored in tex.
        StartCoroutine(UpLoadUserSticker(tex));
    }

    Texture2D tex;

    IEnumerator UpLoadUserSticker(Texture2D t)
    {
        // The texture is kept so the retry button in the network-error tip can resend it.
        tex = t;
        byte[] bytes = t.EncodeToPNG();
        WWWForm formData = new WWWForm();
        // The PNG bytes are sent as the form field "file". The same bytes are later written to
        // disk, so the saved file matches what was uploaded.
        formData.AddBinaryData("file", bytes);
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        var webRequest = UnityEngine.Networking.UnityWebRequest.Post(GlobalConstant.URL.UpLoadPhoto, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            UIManager.Instance.OpenBtnTips("网络断开连接！", AgainUpLoadUserSticker, false);
        }
        else
        {
            if (webRequest.responseCode == 200)  //如果获得了服务器返回的值，运行以下代码
            {
                string str = webRequest.downloadHandler.text;
                ScreenShotData returnData = new ScreenShotData();
                JsonUtility.FromJsonOverwrite(str, returnData);
                // Status 0 means success, and the returned result is passed on as the picture
                // field of the new sticker record.
                if (returnData.status == 0)
                {
                    StartCoroutine(AddStickerToServer(returnData.result, bytes, t));
                }
                else
                {
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                    // The server's e_msg is shown as the tip.
                    UIManager.Instance.OpenTipsUI(returnData.e_msg);
                }
            }
            else
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            }
        }
    }
    #endregion

    #region 贴图图片路径提交到服务器
    /// <summary>
    /// 贴图图片路径提交到服务器
    /// </summary>
    /// <param name="result"></param>
    /// <param name="bytes"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    IEnumerator AddStickerToServer(string result, byte[] bytes, Texture2D t)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        // position is the clothing item id and type is the category's number, the same two values
        // that make up the local folder path; userOrSystem is always 1 here.
        formData.AddField("position", AppLocalData.currClothItemId);
        formData.AddField("type", ((int)AppLocalData.currStickerCateg).ToString());
        formData.AddField("userOrSystem", 1);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("picture", result);
        var webRequest = UnityEngine.Networking.UnityWebRequest.Post(GlobalConstant.URL.AddStickerUrl, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            // The retry repeats only this second request, reusing the uploaded result, bytes and
            // texture.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(AddStickerToServer(result, bytes, t)); }, false);
        }
        else
        {
            if (webRequest.responseCode == 200)  //如果获得了服务器返回的值，运行以下代码
            {
                string str = webRequest.downloadHandler.text;
                Debug.Log(str);
                ServerStickerData returnData = new ServerStickerData();
                JsonUtility.FromJsonOverwrite(str, returnData);
                if (returnData.status == 0)
                {
                    // Naming the texture after the new sticker id makes SaveStickerToDisk write
                    // <id>.png, and its reload then rebuilds the current category's list.
                    t.name = returnData.result.id.ToString();
                    StartCoroutine(SaveStickerToDisk(bytes, t));
                }
                else
                {
                    UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                    UIManager.Instance.OpenTipsUI(returnData.e_msg);
                }
            }
            else
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            }
        }
    }
    #endregion

    #region 没有贴图时的提示
    /// <summary>
    /// 显示没有贴图的提示
    /// </summary>
    void SetNoStickerText()
    {
        // The prompt is added to the list like a sticker, so ClearContentObjects removes it along
        // with the rest.
        GameObject newObj = Instantiate(NotStickersText);
        newObj.transform.SetParent(stickerListContent.transform);
        newObj.transform.localScale = Vector3.one;
    }
    #endregion

    #region 滚动事件
    private void ScrollRecValueChange(Vector2 arg0)
    {
    }
    #endregion
}
