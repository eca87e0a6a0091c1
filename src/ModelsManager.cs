/*
 * Loads garment model prefabs under modelPosition and keeps them in modelPool, keyed by
 * AppLocalData.currModelId. It also changes fabric textures, colours, prints, stickers and the
 * luokou texture on the current model, and saves or restores designs in AppLocalData.designData.
 * Most methods index modelPool with the current id, so LoadDesign has to instantiate that model
 * before they are called. Colour-blocking runs in a fixed order: SetModelBumpColorCompnt stores
 * textures and adds click handling, clicks toggle selection while IsBumpColor is true, then
 * ChangeBumpColorTexture or CancelBumpColor restores the stored state. Two observer notifications,
 * registered in Awake, feed ChangeTexture and SetmodelRenders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 模型管理器
/// </summary>
public class ModelsManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by model id: InstantiateModel reads models[modelID].prefab and LoadDesign reads
    /// models[currModelId].defaultTexture, so a model id is both a list index here and a key in
    /// modelPool.
    /// </summary>
    public List<ModelsEditorData> models;

    /// <summary>
    /// 拼色时加载的模型池
    /// </summary>
    private IDictionary<int, GameObject> modelPool = new Dictionary<int, GameObject>();
    /// <summary>
    /// 拼色模型
    /// </summary>
    private IDictionary<string, Renderer> modelRenders = new Dictionary<string, Renderer>();
    /// <summary>
    /// Keyed by renderer name. SetBumpColorMaterial fills it with each part's texture just before
    /// clearing that texture, and SaveBumpColorSelection and CancelBumpColor read it to put the
    /// texture back.
    /// </summary>
    private IDictionary<string, Texture> modelRenderTextures = new Dictionary<string, Texture>();
    /// <summary>
    /// Texture scales stored next to modelRenderTextures under the same renderer names, and
    /// restored with them.
    /// </summary>
    private IDictionary<string, Vector2> modelRenderMaterialScale = new Dictionary<string, Vector2>();

    /// <summary>
    /// 是否是拼色模式
    /// </summary>
    private static bool isBumpColor;

    /// <summary>
    /// Parent of every instantiated model. ClearCurrDesign destroys all of its children,
    /// RotateModel and MoveModelAxis move it, and ResetModelPosition returns it to the pose
    /// captured in Awake.
    /// </summary>
    public Transform modelPosition;
    [SerializeField]
    private Material defaulMaterial;
    /// <summary>
    /// Selection is detected by material name rather than reference: each assignment of this
    /// material is followed by renaming the renderer's material to "outLined".
    /// </summary>
    [SerializeField]
    private Material outLinedMaterial;

    /// <summary>
    /// 当前模型
    /// </summary>
    public GameObject CurrModel
    {
        get
        {
            // Returns the object made by the last InstantiateModel call, whatever the current
            // model id is now.
            return newModel;
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance. OnPointerClickDelegate only reacts while it is
    /// true, and nothing in this class sets it to true; ChangeBumpColorTexture and CancelBumpColor
    /// set it back to false.
    /// </summary>
    public static bool IsBumpColor
    {
        get
        {
            return isBumpColor;
        }

        set
        {
            isBumpColor = value;
        }
    }

    /// <summary>
    /// Captured once in Awake and used only by ResetModelPosition.
    /// </summary>
    private Vector3 initModelPos;
    private Quaternion initModelRot;

    /// <summary>
    /// Copy of a "yaodai" part's material, taken before colour-blocking clears the part's texture,
    /// so the original can be put back later. With several such parts, only the last one prepared
    /// is kept.
    /// </summary>
    private Material yaodaiMaterial;
    /// <summary>
    /// 被选择进行拼色的模型部分
    /// </summary>
    private int bumpColorCount;

    private GameObject newModel;
    
    /// <summary>
    /// Set to the texture's name each time a fabric texture is applied through either
    /// ChangeCurrentModelTexture overload.
    /// </summary>
    [Header("面料")]
    public string FabricName;
    /// <summary>
    /// Reset to 0 by InstantiateModel. LoadDesign adds one for each saved part whose texture is a
    /// sticker, and SetYinHua(Texture2D) changes it only when a print group's active state actually
    /// flips.
    /// </summary>
    [Header("贴图")]
    public int StickerCount;

    #region Unity Methods

    /// <summary>
    /// modelPosition must be assigned before Awake runs, because its pose is read here.
    /// </summary>
    private void Awake()
    {
        this.initModelPos = this.modelPosition.position;
        this.initModelRot = this.modelPosition.rotation;
        //注册刷新模型通知
        ObserverNotificationCenter.Instance.AddObserver(this, "SetmodelRenders", this.SetmodelRenders);
        //注册改变纹理贴图通知
        ObserverNotificationCenter.Instance.AddObserver(this, "ChangeTexture", this.ChangeTexture);
    }

    /// <summary>
    /// Unregisters both notifications so the observer centre stops calling into a destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "SetmodelRenders");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "ChangeTexture");
    }

    #endregion

    public void SetActiveModel(bool active)
    {
        this.modelPosition.gameObject.SetActive(active);
    }

    /// <summary>
    /// 改变模型纹理
    /// </summary>
    private void ChangeTexture(object[] obj)
    {
        // Expects the first element of the payload to be a Texture2D; any other type becomes null
        // through the as cast.
        this.ChangeCurrentModelTexture(obj[0] as Texture2D);
    }

    /// <summary>
    /// Does nothing unless the current model id is in modelPool. It also starts a download of the
    /// matching luokou texture, and that download's callback later passes the texture to SetLuoKou.
    /// The fabric is then written into every material of each renderer tagged "ChangeTexture",
    /// including inactive ones.
    /// </summary>
    public void ChangeCurrentModelTexture(Texture2D texture)
    {
        if (modelPool.ContainsKey(AppLocalData.currModelId))
        {
            Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>(true);
            //如果需要纹理平铺自动切换那么这个这个方法，反之不用
            modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().texture = texture;
            string luoKouUrl = Player.Instance.GetLuokouTexture(texture.name);
            // An empty URL means the fabric has no luokou texture, so no download is started.
            if (luoKouUrl != string.Empty)
            {
                string luoKouMd5 = CacheImage.GetMD5WithString(ref luoKouUrl);
                // The callback runs when the download finishes, so SetLuoKou applies the texture
                // to whichever model is current at that moment.
                CacheImage.Cache(Player.Instance, (luoKouTexture) =>
                {
                    SetLuoKou(luoKouTexture);
                }, luoKouUrl).DownLoad(luoKouUrl, luoKouMd5);
            }
            this.FabricName = texture.name;
            if (renders != null)
            {
                foreach (Renderer render in renders)
                {
                    // The tag filter matters after colour-blocking: SaveBumpColorSelection tags
                    // selected parts "ChangeTexture" and unselected ones "UnChangeTexture", so
                    // later fabric changes only reach the selected parts.
                    if (render.gameObject.tag == "ChangeTexture" && render.materials.Length > 0)
                    {
                        foreach (Material m in render.materials)
                        {
                            m.mainTexture = texture;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the texture to a single part, looked up by name in modelRenders (which
    /// GetModelRenders fills during LoadDesign), and only to its first material. FabricName and the
    /// tiling controller are updated even when the part name is not found.
    /// </summary>
    public void ChangeCurrentModelTexture(string ClothItemName, Texture2D texture)
    {
        if (modelPool.ContainsKey(AppLocalData.currModelId))
        {
            //如果需要纹理平铺自动切换那么这个这个方法，反之不用
            modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().texture = texture;
            this.FabricName = texture.name;
            if (modelRenders.ContainsKey(ClothItemName))
            {
                modelRenders[ClothItemName].material.mainTexture = texture;
            }
        }
    }

    /// <summary>
    /// textureToMeshZ must be set before RefreshTiling so the refresh uses the new value.
    /// </summary>
    public void ChangeTextureTiling(float value)
    {
        modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().textureToMeshZ = value;
        modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().RefreshTiling();
    }
    /// <summary>
    /// 改变模型的颜色
    /// </summary>
    /// <param name="clothItemId">模型ID</param>
    public void ChangeColorClothItem(int clothItemId, float hue, float Saturation, float value)
    {
        // The branch is chosen by AppLocalData.currClothItemId, not by the clothItemId argument. A
        // non-zero current id recolours the active children of the group named
        // AppLocalData.modelsClothItemInternalName followed by clothItemId; zero recolours every
        // active "ChangeTexture" renderer. hue, Saturation and value go to Color.HSVToRGB, which
        // expects each in 0 to 1.
        if (modelPool[AppLocalData.currModelId].transform.childCount > 0)
        {
            //修改了主体
            if (AppLocalData.currClothItemId != 0)
            {
                Transform compt = modelPool[AppLocalData.currModelId].transform.Find(AppLocalData.modelsClothItemInternalName + clothItemId);
                if (compt != null)
                {
                    int count = compt.childCount;
                    for (int i = 0; i < count; i++)
                    {
                        // Only active variants are recoloured. SwapClothItem deactivates every
                        // child of a group and then reactivates only the chosen one.
                        if (compt.GetChild(i).gameObject.activeSelf)
                        {

                            Renderer rendererCompt = compt.GetChild(i).gameObject.GetComponent<Renderer>();
                            if (rendererCompt != null)
                            {
                                rendererCompt.material.color = Color.HSVToRGB(hue, Saturation, value);
                            }
                        }
                    }
                }
            }
            //修改了附加物
            else
            {
                // Called without the includeInactive flag, so renderers under inactive objects are
                // not returned at all.
                Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>();
                foreach (Renderer render in renders)
                {
                    if (render.tag == "ChangeTexture" && render.gameObject.activeSelf)
                    {
                        foreach (Material m in render.materials)
                        {
                            m.color = Color.HSVToRGB(hue, Saturation, value);
                        }
                    }

                }
            }
        }
    }
    /// <summary>
    /// If the pool already holds this id, the entry is overwritten with the new object without
    /// destroying the old one; LoadDesign removes old objects through ClearCurrDesign instead.
    /// </summary>
    private void InstantiateModel(int modelID)
    {
        newModel = GameObject.Instantiate(models[modelID].prefab, modelPosition);
        newModel.transform.SetParent(modelPosition);
        if (!modelPool.ContainsKey(modelID))
        {
            modelPool.Add(modelID, newModel);
        }
        else
        {
            modelPool[modelID] = newModel;
        }
        this.StickerCount = 0;
    }

    /// <summary>
    /// Flow: destroy the current children, clear the player's cloth dictionary, then instantiate
    /// the current model. A saved design hides every part, then re-enables the listed parts and
    /// restores their colour, scale and texture. An unsaved design applies the model's default
    /// texture and its luokou texture.
    /// </summary>
    public void LoadDesign(int designID)
    {
        // Destroy only takes effect at the end of the frame, so the old objects still exist during
        // the rest of this call. Entries for other model ids stay in modelPool.
        this.ClearCurrDesign();
        Player.Instance.ClearClothDic();

        if (AppLocalData.designData.ContainsKey(designID))
        {
            this.InstantiateModel(AppLocalData.currModelId);
            this.GetModelRenders(false);
            //先加载过款面料
            if (modelRenders.Count > 0)
            {
                string tempTextureUrl = string.Empty;

                #region 加载面料
                // Picks the first texture for which IsLoadFabric is true. If none is, the last
                // entry is used. For example, with ["a","b","c"] and only "b" matching,
                // GetTexture("b") is called; with no match, "c". An empty array leaves the URL
                // empty.
                for (int i = 0; i < AppLocalData.designData[designID].textures.Length; i++)
                {
                    tempTextureUrl = AppLocalData.designData[designID].textures[i];
                    if (Player.Instance.IsLoadFabric(tempTextureUrl))
                    {
                        break;
                    }
                }
                Player.Instance.GetTexture(tempTextureUrl);
                #endregion
                #region 加载模型部件
                // clothItems, colours, textures and textureScale arrays are read at the same index
                // i, because SaveDesign writes them all from the same renderer index.
                for (int i = 0; i < AppLocalData.designData[designID].clothItems.Length; i++)
                {
                    string clothItemName = AppLocalData.designData[designID].clothItems[i];

                    if (modelRenders.ContainsKey(clothItemName))
                    {
                        modelRenders[clothItemName].gameObject.SetActive(true);
                        // The parent is activated too, because GetModelRenders(false) deactivated
                        // the object of every renderer, and a part's parent may itself be one of
                        // them.
                        modelRenders[clothItemName].transform.parent.gameObject.SetActive(true);
                        modelRenders[clothItemName].material.color = new Color(AppLocalData.designData[designID].colorR[i],
                            AppLocalData.designData[designID].colorG[i],
                            AppLocalData.designData[designID].colorB[i],
                            AppLocalData.designData[designID].colorA[i]);

                        modelRenders[clothItemName].material.mainTextureScale = new Vector2(AppLocalData.designData[designID].textureScale_x[i],
                            AppLocalData.designData[designID].textureScale_y[i]);
                        string textureName = AppLocalData.designData[designID].textures[i];
                        // Counts sticker parts whether or not sticker info has been loaded yet.
                        if (AppStickers.instance.TextureIsSticker(textureName))
                        {
                            this.StickerCount++;
                        }

                        // The sticker texture is only fetched when sticker info is loaded.
                        // Otherwise the texture name is loaded as a fabric for this part, even if
                        // it is a sticker.
                        if (AppStickers.instance.StickersInfoById.Count > 0 && AppStickers.instance.TextureIsSticker(textureName))
                        {
                            Transform partParent = modelRenders[clothItemName].transform.parent;
                            // Each sibling under the part's parent is passed to GetStickerTexture
                            // with its own renderer name, so the whole group receives the sticker.
                            foreach (Transform t in partParent)
                            {
                                string childrenName = t.gameObject.GetComponent<Renderer>().name;
                                AppStickers.instance.GetStickerTexture(AppStickers.instance.StickersInfoById[textureName].LocalStickerPath, textureName, childrenName);
                            }
                        }
                        else
                        {
                            Player.Instance.LoadDesginFabric(AppLocalData.designData[designID].textures[i], clothItemName);
                        }

                    }
                }
                #endregion
            }
        }
        else
        {
            InstantiateModel(AppLocalData.currModelId);
            Texture2D texture = models[AppLocalData.currModelId].defaultTexture;
            ChangeCurrentModelTexture(texture);
            // Unlike ChangeCurrentModelTexture, there is no check for an empty URL here.
            string luoKouUrl = Player.Instance.GetLuokouTexture(texture.name);
            string luoKouMd5 = CacheImage.GetMD5WithString(ref luoKouUrl);
            CacheImage.Cache(Player.Instance, (luoKouTexture) =>
            {
                SetLuoKou(luoKouTexture);
            }, luoKouUrl).DownLoad(luoKouUrl, luoKouMd5);
        }
        Debug.LogError("StickerCount=" + StickerCount);
    }

    /// <summary>
    /// Payload is [part name, texture]. Each arrival applies the texture to that part in
    /// modelRenders and adds one to count. The wait canvas closes only when count equals
    /// Player.Instance.dic.Count exactly; later arrivals do not close it again. GetModelRenders
    /// resets count to 0.
    /// </summary>
    public void SetmodelRenders(object[] objs)
    {
        string clothitem = objs[0].ToString();
        Texture2D t2d = objs[1] as Texture2D;
        modelRenders[clothitem].material.mainTexture = t2d;
        count++;
        if (count == Player.Instance.dic.Count)
        {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        }
    }

    /// <summary>
    /// 保存设计方案
    /// </summary>
    public void SaveDesign(string aPreviewName)
    {
        //这个逻辑只有在选择款式时才需要，改变款式时不能增加方案
        if (SceneController.CurrentView == ViewScenes.ChoosePatternView)
        {
            //保存各模型部位信息数据
            Renderer[] clothItemRenders_D = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>();
            // Only active renderers are collected. Arrays are sized to the renderer count, and a
            // slot whose renderer has no materials keeps null or 0. A renderer with no main
            // texture is stored as the literal string "Null".
            if (clothItemRenders_D != null)
            {
                string[] textureNames = new string[clothItemRenders_D.Length];
                string[] clothItems = new string[clothItemRenders_D.Length];
                float[] textureScaleX = new float[clothItemRenders_D.Length];
                float[] textureScaleY = new float[clothItemRenders_D.Length];

                float[] colorR = new float[clothItemRenders_D.Length];
                float[] colorG = new float[clothItemRenders_D.Length];
                float[] colorB = new float[clothItemRenders_D.Length];
                float[] colorA = new float[clothItemRenders_D.Length];
                for (int i = 0; i < clothItemRenders_D.Length; i++)
                {
                    if (clothItemRenders_D[i].materials.Length > 0)
                    {
                        textureNames[i] = (clothItemRenders_D[i].material.mainTexture == null ? "Null" : clothItemRenders_D[i].material.mainTexture.name);
                        clothItems[i] = (clothItemRenders_D[i].name);

                        textureScaleX[i] = (clothItemRenders_D[i].material.mainTextureScale.x);
                        textureScaleY[i] = (clothItemRenders_D[i].material.mainTextureScale.y);

                        colorR[i] = (clothItemRenders_D[i].material.color.r);
                        colorG[i] = (clothItemRenders_D[i].material.color.g);
                        colorB[i] = (clothItemRenders_D[i].material.color.b);
                        colorA[i] = (clothItemRenders_D[i].material.color.a);
                    }
                }
                // An existing design keeps its clothType, category and model id; only the part
                // arrays, preview name and active flag are replaced.
                if (AppLocalData.designData.ContainsKey(AppLocalData.currDesignId))//修改设计
                {
                    AppLocalData.designData[AppLocalData.currDesignId].textures = textureNames;
                    AppLocalData.designData[AppLocalData.currDesignId].clothItems = clothItems;
                    AppLocalData.designData[AppLocalData.currDesignId].colorR = colorR;
                    AppLocalData.designData[AppLocalData.currDesignId].colorG = colorG;
                    AppLocalData.designData[AppLocalData.currDesignId].colorB = colorB;
                    AppLocalData.designData[AppLocalData.currDesignId].colorA = colorA;
                    AppLocalData.designData[AppLocalData.currDesignId].previewName = aPreviewName;
                    AppLocalData.designData[AppLocalData.currDesignId].textureScale_x = textureScaleX;
                    AppLocalData.designData[AppLocalData.currDesignId].textureScale_y = textureScaleY;
                    AppLocalData.designData[AppLocalData.currDesignId].active = true;
                }
                else//添加设计
                {
                    DesignData data = new DesignData
                    {
                        idDesign = AppLocalData.currDesignId,
                        clothType = (int)AppLocalData.currClothType,
                        idCategory = AppLocalData.currCategoryId,
                        idModel = AppLocalData.currModelId,//根据当前服装类型决定模型的id
                        textures = textureNames,
                        clothItems = clothItems,
                        colorR = colorR,
                        colorB = colorB,
                        colorG = colorG,
                        colorA = colorA,
                        previewName = aPreviewName,
                        textureScale_x = textureScaleX,
                        textureScale_y = textureScaleY,
                        active = true
                    };
                    AppLocalData.designData.Add(AppLocalData.currDesignId, data);
                }
            }
            // Persists all designs, but only when the ChoosePatternView check above passed.
            AppLocalData.SaveDesigns();

        }

    }
    /// <summary>
    /// 获取需要进入下单页面的服装信息（裤子，衬衫）
    /// </summary>
    public string GetModelInfo(string aPreviewName)
    {
        // Collects the texture and name of each active part, plus a list of detail names. A part
        // whose parent is tagged "detail" adds its own name; a part whose grandparent is tagged
        // "detail" adds its parent's name. For example, parts A1 and A2 under A, with A under a
        // "detail" object, add "A" once when they are visited one after the other.
        Renderer[] clothItemRenders_D = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>();
        if (clothItemRenders_D == null)
        {
            return null;
        }
        string[] textureNames = new string[clothItemRenders_D.Length];
        string[] clothItems = new string[clothItemRenders_D.Length];

        List<string> details = new List<string>();
        for (int i = 0; i < clothItemRenders_D.Length; i++)
        {
            if (clothItemRenders_D[i].materials.Length > 0)
            {
                textureNames[i] = (clothItemRenders_D[i].material.mainTexture == null ? "Null" : clothItemRenders_D[i].material.mainTexture.name);
                clothItems[i] = (clothItemRenders_D[i].name);
                if (clothItemRenders_D[i].transform.parent.tag == "detail")
                {

                    details.Add(clothItemRenders_D[i].name);
                }
                else if (clothItemRenders_D[i].transform.parent.parent.tag == "detail")
                {
                    // Duplicates are checked only against the last entry, not the whole list.
                    if (details != null && (details.Count == 0 || details[details.Count - 1] != clothItemRenders_D[i].transform.parent.name))
                    {
                        details.Add(clothItemRenders_D[i].transform.parent.name);
                    }
                }

            }
        }

        OrderModelInfoData data = new OrderModelInfoData
        {
            textures = textureNames,
            clothItems = clothItems,
            previewName = aPreviewName,
            details = details,
            active = true
        };

        // Serialised with Unity's JsonUtility, which uses the public or serialisable fields of
        // OrderModelInfoData.
        return JsonUtility.ToJson(data);
    }

    /// <summary>
    /// Pooled references are not removed here, so after the deferred Destroy, modelPool entries for
    /// these objects compare equal to null.
    /// </summary>
    public void ClearCurrDesign()
    {
        foreach (Transform t in modelPosition.transform)
        {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// 获取模型部位子集
    /// </summary>
    private void GetModelRenders(bool active)
    {
        // Rebuilds the name-to-renderer map, including inactive renderers, and sets every part's
        // active state to the argument. Renderer names must be unique within a model, because
        // Dictionary.Add throws on a repeated key. Also resets the count that SetmodelRenders
        // compares against.
        modelRenders.Clear();
        count = 0;
        Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>(true);
        if (renders != null)
        {
            foreach (Renderer render in renders)
            {
                modelRenders.Add(render.name, render);
                render.gameObject.SetActive(active);
            }
        }
    }
    /// <summary>
    /// 改变服装类型时使得其他模型不显示
    /// </summary>
    /// <param name="clothItemId">部位ID</param>
    public void SwapClothItem(int clothItemId, string clothItemName)
    {
        // Swaps the visible variant inside one part group. It keeps the texture of the last active
        // non-"yaodai" child, hides every child, then shows the child named clothItemName. That
        // texture is copied onto the shown child and its children, except "yaodai" and "jinshu"
        // objects. No texture is copied if no active child had one.
        if (modelPool[AppLocalData.currModelId].transform.childCount > 0)
        {
            Transform compt = modelPool[AppLocalData.currModelId].transform.Find(AppLocalData.modelsClothItemInternalName + clothItemId);
            if (compt != null)
            {
                Transform catchCompt = compt.Find(clothItemName);
                int count = compt.childCount;
                Texture temp = null;
                for (int i = 0; i < count; i++)
                {
                    if (compt.GetChild(i).gameObject.activeSelf)
                    {

                        Renderer rendererCompt = compt.GetChild(i).gameObject.GetComponent<Renderer>();
                        if (rendererCompt != null && rendererCompt.gameObject.tag != "yaodai")
                        {
                            temp = rendererCompt.material.mainTexture;
                        }
                    }
                    // The target child is also hidden here; it is reactivated below, after the
                    // texture has been read from the old active variant.
                    compt.GetChild(i).gameObject.SetActive(false);
                }

                if (catchCompt != null)
                {

                    catchCompt.gameObject.SetActive(true);
                    if (catchCompt.gameObject.tag != "yaodai" && catchCompt.gameObject.tag != "jinshu")
                    {

                        Renderer catchRenderer = catchCompt.gameObject.GetComponent<Renderer>();
                        if (catchRenderer != null && temp != null)
                        {
                            catchRenderer.material.mainTexture = temp;
                        }
                    }
                    if (catchCompt.childCount > 0)
                    {

                        foreach (Transform t in catchCompt)
                        {
                            if (t.gameObject.tag != "yaodai" && t.gameObject.tag != "jinshu" && temp != null)
                            {
                                t.gameObject.GetComponent<Renderer>().material.mainTexture = temp;
                            }
                            t.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the name of the first active child in the group, which is the variant SwapClothItem
    /// left visible. Returns an empty string if the group is missing or has no active child.
    /// </summary>
    public string GetXIjie(int clothItemId)
    {
        if (modelPool[AppLocalData.currModelId].transform.childCount > 0)
        {
            Transform compt = modelPool[AppLocalData.currModelId].transform.Find(AppLocalData.modelsClothItemInternalName + clothItemId);
            if (compt != null)
            {
                int count = compt.childCount;
                for (int i = 0; i < count; i++)
                {
                    if (compt.GetChild(i).gameObject.activeSelf)
                    {
                        return compt.GetChild(i).name;
                    }
                }
            }
        }
        return string.Empty;
    }

    public void ResetModelPosition()
    {
        this.modelPosition.position = initModelPos;
        this.modelPosition.rotation = initModelRot;
    }

    /// <summary>
    /// 设定模型为拼色模式的组件
    /// </summary>
    public void SetModelBumpColorCompnt()
    {
        // Must run before any selection. Includes inactive renderers. It clears the stored
        // textures, resets the selection count, and for each eligible part adds click handling and
        // a collider, stores its texture and scale, and replaces them with a random colour.
        // Running it twice before applying or cancelling would store the already-cleared null
        // textures.
        Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>(true);
        if (renders != null)
        {
            modelRenderTextures.Clear();
            modelRenderMaterialScale.Clear();
            bumpColorCount = 0;
            foreach (Renderer render in renders)
            {
                // Parts tagged "zhuangrentai", "jinshu" or "UnTiling" are left out of colour
                // blocking, as applying and cancelling skip them. They get no click handler, no
                // collider, and no stored texture.
                if (render.gameObject.tag != "zhuangrentai" && render.gameObject.tag != "jinshu" && render.gameObject.tag != "UnTiling")//装人台
                {
                    // The click handler only fires if the event system can raycast to the mesh,
                    // which needs the collider added next.
                    SetBumpColorModelEvents(render);
                    SetBumpColorMeshCollider(render);
                    SetBumpColorMaterial(render);
                }
            }
        }
    }
    /// <summary>
    /// 拼色模式下全选模型部位
    /// </summary>
    public void SelectAllModelItemsBumpColor()
    {
        // Only active renderers are selected. The texture scale is read before the material swap
        // and written back afterwards, because the new material brings its own scale.
        Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>();
        if (renders != null)
        {
            bumpColorCount = 0;
            foreach (Renderer render in renders)
            {
                if (render.gameObject.tag != "zhuangrentai" && render.gameObject.tag != "jinshu" && render.gameObject.tag != "UnTiling")
                {
                    var scale = render.material.mainTextureScale;
                    render.material = outLinedMaterial;
                    render.material.name = "outLined";
                    render.material.color = Color.white;
                    bumpColorCount++;
                    render.material.mainTextureScale = scale;
                }
            }
        }
    }
    /// <summary>
    /// 拼色模式下全不选模型部位
    /// </summary>
    public void UnSelectAllModelItemsBumpColor()
    {
        // Returns every eligible active part to the default material with a random colour and sets
        // the selection count to zero.
        Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>();
        if (renders != null)
        {
            this.bumpColorCount = 0;
            foreach (Renderer render in renders)
            {
                if (render.gameObject.tag != "zhuangrentai" && render.gameObject.tag != "jinshu" && render.gameObject.tag != "UnTiling")
                {
                    var scale = render.material.mainTextureScale;
                    render.material = defaulMaterial;
                    render.material.color = AppLocalData.RandomColor(1.0f, 1.0f, false);
                    render.material.mainTextureScale = scale;
                }
            }
        }
    }
    /// <summary>
    /// 服装部位点击事件响应
    /// </summary>
    private void OnPointerClickDelegate(PointerEventData data, Renderer modelItemRender)
    {
        // Toggles one part: a material named "outLined" goes back to the default material with a
        // random colour, and anything else becomes outlined and white. bumpColorCount moves by one
        // in the same direction. The texture scale survives the swap.
        if (isBumpColor)
        {
            var scale = modelItemRender.material.mainTextureScale;
            if (modelItemRender.material.name != "outLined")
            {
                modelItemRender.material = outLinedMaterial;
                modelItemRender.material.name = "outLined";
                modelItemRender.material.color = Color.white;
                bumpColorCount++;
            }
            else
            {
                modelItemRender.material = defaulMaterial;
                modelItemRender.material.color = AppLocalData.RandomColor(1.0f, 1.0f, false);
                bumpColorCount--;
            }
            modelItemRender.material.mainTextureScale = scale;
        }

    }
    /// <summary>
    ///  装载服装部位点击事件
    /// </summary>
    /// <param name="render"></param>
    private void SetBumpColorModelEvents(Renderer render)
    {
        // Adds the trigger only once per object, so preparing colour-blocking again does not add a
        // second click listener.
        if (render.gameObject.GetComponent<EventTrigger>() == null)
        {
            render.gameObject.AddComponent<EventTrigger>();

            // This local is captured by the listener, so each trigger passes its own renderer to
            // OnPointerClickDelegate.
            var renders = render;

            EventTrigger trigger = render.gameObject.GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;

            entry.callback.AddListener((data) =>
            {
                OnPointerClickDelegate((PointerEventData)data, renders);
            });
            trigger.triggers.Add(entry);
        }
    }
    /// <summary>
    /// 添加服装部位碰撞器
    /// </summary>
    /// <param name="render"></param>
    private void SetBumpColorMeshCollider(Renderer render)
    {
        if (render.gameObject.GetComponent<MeshCollider>() == null)
        {
            render.gameObject.AddComponent<MeshCollider>();
        }
    }
    /// <summary>
    /// 改变服装部位材质
    /// </summary>
    private void SetBumpColorMaterial(Renderer render)
    {
        if (render.gameObject.tag == "yaodai")
        {
            // The copy is made before the texture is cleared two lines below, so it still holds
            // the belt's original texture.
            yaodaiMaterial = new Material(render.material);
        }
        // Throws if two eligible parts share a name; SetModelBumpColorCompnt clears both stores
        // before calling this.
        modelRenderTextures.Add(render.name, render.material.mainTexture);
        modelRenderMaterialScale.Add(render.name, render.material.mainTextureScale);
        render.material.color = AppLocalData.RandomColor(1.0f, 1.0f, false);
        render.material.mainTexture = null;
    }
    /// <summary>
    /// 改变拼色模式时纹理贴图
    /// </summary>
    /// <param name="t">贴图</param>
    public void ChangeBumpColorTexture(Texture2D t)
    {
        // With nothing selected, this behaves exactly like CancelBumpColor. Otherwise every
        // eligible part, including inactive ones, is settled by SaveBumpColorSelection, loses its
        // collider, and the mode is switched off.
        if (bumpColorCount > 0)//至少被选择一个部位
        {
            Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>(true);
            if (renders != null)
            {
                foreach (Renderer render in renders)
                {
                    if (render.gameObject.tag != "zhuangrentai" && render.gameObject.tag != "jinshu" && render.gameObject.tag != "UnTiling")//装人台
                    {
                        var scale = render.material.mainTextureScale;
                        // ChangeCurrentModelTexture runs once for each selected part, and each run
                        // starts its own luokou download; with three selected parts it runs three
                        // times. Each part is retagged before that call, so it is included in the
                        // fabric update.
                        SaveBumpColorSelection(render, t);
                        // Restores the scale from before the call. For unselected parts this
                        // overrides the stored scale that SaveBumpColorSelection has just written.
                        render.material.mainTextureScale = scale;
                        RemoveBumpColorMeshCollider(render);
                    }
                }
            }
            isBumpColor = false;
        }
        else
        {
            this.CancelBumpColor();
        }
    }
    /// <summary>
    /// 保存拼色选择
    /// </summary>
    /// <param name="render"></param>
    private void SaveBumpColorSelection(Renderer render, Texture2D t)
    {
        // Selected parts get the default material and the "ChangeTexture" tag, then receive the
        // fabric; a selected belt part loses its "yaodai" tag. Unselected belt parts get the saved
        // belt material back. Other unselected parts are tagged "UnChangeTexture", so later fabric
        // changes skip them, and get their stored texture back.
        if (render.material.name == "outLined")
        {
            render.material = defaulMaterial;
            render.gameObject.tag = "ChangeTexture";
            ChangeCurrentModelTexture(t);
        }
        else
        {
            if (render.gameObject.tag == "yaodai")
            {
                render.material = yaodaiMaterial;
            }
            else
            {
                render.gameObject.tag = "UnChangeTexture";
                render.material = defaulMaterial;
            }
            if (modelRenderTextures.ContainsKey(render.name))
            {
                render.material.mainTexture = modelRenderTextures[render.name];
                render.material.mainTextureScale = modelRenderMaterialScale[render.name];
            }
        }
    }
    /// <summary>
    /// 取消拼色
    /// </summary>
    public void CancelBumpColor()
    {
        // Restores the materials, stored textures and scales of every eligible part, including
        // inactive ones, and removes the colliders. Tags are left as they are. The event triggers
        // stay attached, but clicks are ignored once the mode flag is false.
        Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>(true);
        if (renders != null)
        {
            foreach (Renderer render in renders)
            {
                if (render.gameObject.tag != "zhuangrentai" && render.gameObject.tag != "jinshu" && render.gameObject.tag != "UnTiling")//装人台
                {
                    if (render.gameObject.tag == "yaodai")
                    {
                        render.material = yaodaiMaterial;
                    }
                    else
                    {
                        render.material = defaulMaterial;
                    }
                    if (modelRenderTextures.ContainsKey(render.name))
                    {
                        render.material.mainTexture = modelRenderTextures[render.name];
                        render.material.mainTextureScale = modelRenderMaterialScale[render.name];
                    }
                    RemoveBumpColorMeshCollider(render);
                }
            }
        }
        isBumpColor = false;
    }
    /// <summary>
    /// 移除拼色模式使用的必要组件MeshCollider
    /// </summary>
    private void RemoveBumpColorMeshCollider(Renderer render)
    {
        // Destroy is deferred to the end of the frame, so the collider still exists during the
        // rest of this frame.
        if (render.gameObject.GetComponent<MeshCollider>() != null)
        {
            Destroy(render.gameObject.GetComponent<MeshCollider>());
        }
    }

    /// <summary>
    /// 旋转角度
    /// </summary>
    public void RotateModel(float value, string str)
    {
        // Sets an absolute Y rotation and keeps X and Z. If str matches the name of an object in
        // the tiling controller's list, 180 degrees is added; for example, 30 becomes 210.
        List<GameObject> list = modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().list;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (str == list[i].name)
                {
                    value += 180f;
                    break;
                }
            }
        }
        Vector3 rot = new Vector3(modelPosition.eulerAngles.x, value, modelPosition.eulerAngles.z);
        modelPosition.eulerAngles = rot;
    }
    /// <summary>
    /// 移动轴线
    /// </summary>
    public void MoveModelAxis(float value, int itemId)
    {
        // moveidList and movevalueList are parallel lists: the offset stored at the index of a
        // matching id is added to value. For example, id 5 at index 1 with an offset of 2 turns a
        // value of 10 into 12. The result becomes the absolute Y position, and X and Z are kept.
        List<int> list = modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().moveidList;
        List<int> list2 = modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().movevalueList;
        if (list != null)
        {


            for (int i = 0; i < list.Count; i++)
            {
                if (itemId == list[i])
                {
                    value += list2[i];
                    break;
                }
            }
        }
        this.modelPosition.transform.position = new Vector3(this.modelPosition.transform.position.x, value, this.modelPosition.transform.position.z);
    }

    public IDictionary<string, Texture> GetModelTexturesForMagazine()
    {
        // Only active renderers are read. Each texture name is kept once, using the first renderer
        // found for it, and "yaodai", "jinshu" and "zhuangrentai" parts are excluded.
        Renderer[] renders = modelPool[AppLocalData.currModelId].GetComponentsInChildren<Renderer>();
        IDictionary<string, Texture> dic = new Dictionary<string, Texture>();
        if (renders != null)
        {
            for (int i = 0; i < renders.Length; i++)
            {
                if (renders[i].materials.Length > 0 && renders[i].material != null && renders[i].material.mainTexture != null)
                {
                    if (renders[i].gameObject.tag != "yaodai" && renders[i].gameObject.tag != "jinshu" && renders[i].gameObject.tag != "zhuangrentai")
                    {
                        if (!dic.ContainsKey(renders[i].material.mainTexture.name))
                        {
                            dic.Add(renders[i].material.mainTexture.name, renders[i].material.mainTexture);
                        }
                    }
                }
            }
        }
        return dic;
    }


    #region 改变印花
    /// <summary>
    /// Loads the texture from Resources on every call, even when hiding the group, and writes it to
    /// every child's renderer. Unlike the Texture2D overload, StickerCount is not changed.
    /// </summary>
    public void SetYinHua(int clothItemId, string path, bool isActive)
    {
        if (modelPool[AppLocalData.currModelId].transform.childCount > 0)
        {
            Transform compt = modelPool[AppLocalData.currModelId].transform.Find(AppLocalData.modelsClothItemInternalName + clothItemId);
            if (compt != null)
            {
                compt.gameObject.SetActive(isActive);
                Texture texture = Resources.Load<Texture>(path);
                for (int i = 0; i < compt.childCount; i++)
                {
                    Renderer rendererCompt = compt.GetChild(i).GetComponent<Renderer>();
                    rendererCompt.material.mainTexture = texture;
                }
            }
        }
    }

    /// <summary>
    /// Number of SetmodelRenders arrivals since GetModelRenders last reset it.
    /// </summary>
    int count;

    /// <summary>
    /// StickerCount changes only when the group's active state actually flips. For example, an
    /// active group hidden with false loses one, while an already hidden group given false is
    /// unchanged. A null texture leaves the children's textures as they are.
    /// </summary>
    public void SetYinHua(int clothItemId, Texture2D t, bool isActive)
    {
        if (modelPool[AppLocalData.currModelId].transform.childCount > 0)
        {
            Transform compt = modelPool[AppLocalData.currModelId].transform.Find(AppLocalData.modelsClothItemInternalName + clothItemId);
            if (compt != null)
            {
                if (compt.gameObject.activeSelf && !isActive)
                {

                    this.StickerCount--;
                }
                else if (!compt.gameObject.activeSelf && isActive)
                {
                    this.StickerCount++;
                }
                compt.gameObject.SetActive(isActive);
                if (t != null)
                {
                    int childCount = compt.childCount;
                    for (int i = 0; i < childCount; i++)
                    {
                        Renderer rendererCompt = compt.GetChild(i).GetComponent<Renderer>();
                        rendererCompt.material.mainTexture = t;
                    }
                }
            }
        }
    }
    #endregion


    /// <summary>
    /// Writes the luokou texture to each renderer in the tiling controller's luokouList and skips
    /// null entries. It is called from the download callbacks in ChangeCurrentModelTexture and
    /// LoadDesign.
    /// </summary>
    public void SetLuoKou(Texture2D texture)
    {
        List<Renderer> list = modelPool[AppLocalData.currModelId].GetComponentInChildren<TextureTilingController>().luokouList;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                list[i].material.mainTexture = texture;
            }
        }
    }
}
