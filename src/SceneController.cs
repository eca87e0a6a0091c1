/*
 * Drives the app's top-level navigation from one MonoBehaviour: it swaps additive scenes and a
 * prefab-based pattern view, and it builds the design-center list, the preview, the magazine
 * editor and the photo uploads. Other code reaches it through public methods and through named
 * notifications that Start subscribes to and OnDestroy drops. The current view is held in a static
 * field, and isLoading makes LoadSceneView ignore requests while a switch it started is running.
 * The magazine editor keeps an on-screen copy and a screenshot copy in step: background, model
 * image, position, scale and fabrics. The model, category, design and cloth-type ids live in
 * AppLocalData and are set here before the views that read them open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    /// <summary>
    /// Its GraphicRaycaster is switched off to block clicks while an overlay is open, and
    /// SetMainCanvasActive hides the whole canvas.
    /// </summary>
    [SerializeField]
    private Canvas mainCanvas;
    [SerializeField]
    private GameObject PanelDarkBg;
    [SerializeField]
    private GameObject PanelMenuDarkBg;
    [SerializeField]
    private GameObject menuMainPanel;
    [SerializeField]
    private GameObject menuPanel1;
    [SerializeField]
    private GameObject pCenterCanvas;
    [SerializeField]
    private GameObject dCenterCanvas;
    [SerializeField]
    private GameObject dCenterContent;
    /// <summary>
    /// Cloned once per active design in the chosen category. LoadDcenterContent expects child
    /// objects named "DesignInfo", "price" and "DelBttn", and at least two Buttons.
    /// </summary>
    [SerializeField]
    private GameObject dCenterPreviewPrefab;

    /// <summary>
    /// Parallel to dCenterSelectedMenuImage and indexed by category id: for each index, one array
    /// holds the normal image and the other the selected image.
    /// </summary>
    [SerializeField]
    private Image[] dCenterMenuImage;
    [SerializeField]
    private Image[] dCenterSelectedMenuImage;
    [SerializeField]
    private GameObject previewCanvas;
    [SerializeField]
    private RawImage backgroundImage;

    [SerializeField]
    private GameObject MessagePanel;


    [SerializeField]
    private Light mainLight;
    /// <summary>
    /// Seconds a message stays up; the fade-in takes the same time.
    /// </summary>
    [SerializeField]
    private float messageDelay = 3.5f;

    [SerializeField]
    private GameObject magazineCanvas;
    [SerializeField]
    private GameObject magazineContent;
    [SerializeField]
    private Button magazineBGPrefab;
    [SerializeField]
    private RawImage magazineBG;
    [SerializeField]
    private RawImage magazineModelImage;
    [SerializeField]
    private GameObject magazineModelPos;
    [SerializeField]
    private GameObject magazineTextureContent;
    [SerializeField]
    private GameObject magazineTexturePrefab;



    /// <summary>
    /// Screenshot counterparts of the magazine fields above. Every method here that changes the
    /// on-screen side also changes these.
    /// </summary>
    [SerializeField]
    private RawImage screenshotMagazineBG;
    [SerializeField]
    private RawImage screenshotMagazineModelImage;
    [SerializeField]
    private GameObject screenshotMagazineModelPos;
    [SerializeField]
    private Camera screenShotCamera;
    [SerializeField]
    private GameObject screenshotMagazineTextureContent;

    /// <summary>
    /// UpLoadPhoto takes one upload per camera, and index 0 is treated as the front shot. The
    /// list's count decides how many results complete an order.
    /// </summary>
    [SerializeField]
    private List<Camera> photoCam;
    [SerializeField]
    private Transform CameraGroup;
    [SerializeField]
    private RectTransform tempCanvas;

    public event System.Action BeforeSceneUnload;
    public event System.Action AfterSceneLoad;

    /// <summary>
    /// Instance of the Resources prefab. It is non-null while the pattern view exists, and
    /// SwitchToMainMenu destroys it.
    /// </summary>
    GameObject choosePatternView;

    public GameObject ZhuCanvas;



    /// <summary>
    /// While true, clicks on design items neither reopen nor preview the design.
    /// </summary>
    private bool isDeleting = true;
    /// <summary>
    /// Number of the three quit keys currently held. It is raised on press and lowered on release.
    /// </summary>
    private int keyCount;
    private ViewScenes lastActiveView;
    /// <summary>
    /// Static, so CurrentView can be read without a reference to this component.
    /// </summary>
    private static ViewScenes currentView;
    private bool isLoading;

    /// <summary>
    /// Starting local positions of the two magazine model holders, captured in Awake so they can be
    /// restored.
    /// </summary>
    private Vector3 orgMGModelPos;
    private Vector3 orgScreenshotMgModelPos;

    [HideInInspector]
    public bool isMagazining;
    public VirtualJoystick VirtualJoystick;

    /// <summary>
    /// Server results of the current photo upload. The front camera's result is kept at index 0.
    /// </summary>
    public List<string> screenshotList;
    private Camera mainCamera;
    public static ViewScenes CurrentView
    {
        get { return SceneController.currentView; }
    }

    public ViewScenes LastActiveView
    {
        get { return lastActiveView; }
    }

    public RawImage BackgroundImage
    {
        get { return backgroundImage; }
    }

    public ModelsManager modelsManager;

    /// <summary>
    /// Captures the holders' starting positions before any movement happens. It throws if no
    /// ModelsManager exists, because the preview, design-center and magazine paths all call into
    /// it.
    /// </summary>
    private void Awake()
    {
        mainCamera = Camera.main;
        this.isLoading = false;
        isMagazining = false;
        orgMGModelPos = magazineModelPos.transform.localPosition;
        orgScreenshotMgModelPos = screenshotMagazineModelPos.transform.localPosition;
        modelsManager = FindObjectOfType<ModelsManager>();
        if (!modelsManager)
        {
            throw new UnityException("Scene Controller could not be found, ensure that it exists in the MainView scene.");
        }
    }
    /// <summary>
    /// Units moved per frame at full input.
    /// </summary>
    public float magazineMoveSpeed = 1;

    /// <summary>
    /// The names registered here must match those removed in OnDestroy. Handlers that take object[]
    /// read their arguments by position.
    /// </summary>
    private void Start()
    {
        InitView();
        ObserverNotificationCenter.Instance.AddObserver(this, "UpLoadPhoto", UpLoadPhoto);
        ObserverNotificationCenter.Instance.AddObserver(this, "OpenCenter", OpenCenter);
        ObserverNotificationCenter.Instance.AddObserver(this, "OpenMainCanvas", OpenMainCanvas);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnclickCenterBtn", OnclickCenterBtn);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnLoadPatternView2", OnLoadPatternView2);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnReDesign", OnReDesign);
        ObserverNotificationCenter.Instance.AddObserver(this, "OnDeleteDesign", OnDeleteDesign);
    }

    private void OnDestroy()
    {
        ObserverNotificationCenter.Instance.RemoveObserver(this, "UpLoadPhoto");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OpenCenter");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OpenMainCanvas");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnclickCenterBtn");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnLoadPatternView2");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnReDesign");
        ObserverNotificationCenter.Instance.RemoveObserver(this, "OnDeleteDesign");
    }
    /// <summary>
    /// Runs every frame, so the magazine holders follow input even while the magazine canvas is
    /// hidden.
    /// </summary>
    private void Update()
    {
        MagazineModelMove();
        Quit();
    }

    /// <summary>
    /// Example: press LeftAlt (count 1), then LeftControl (2), then Q (3), and the app quits on the
    /// frame Q goes down. Releasing any key lowers the count again, so all three must be held
    /// together.
    /// </summary>
    public void Quit()
    {
        if (Input.GetKeyDown(KeyCode.LeftAlt))
        {
            keyCount++;
        }
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            keyCount++;
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            keyCount++;
        }
        // Checked after the press counts and before the release counts, so the third press
        // triggers the quit in the same frame.
        if (keyCount == 3)
        {
            Application.Quit();
        }
        if (Input.GetKeyUp(KeyCode.LeftAlt))
        {
            keyCount--;
        }
        if (Input.GetKeyUp(KeyCode.LeftControl))
        {
            keyCount--;
        }
        if (Input.GetKeyUp(KeyCode.Q))
        {
            keyCount--;
        }
    }

    /// <summary>
    /// Leaves delete mode off and highlights the first design-center tab.
    /// </summary>
    private void InitView()
    {
        isDeleting = false;
        SwapDCenterImages(0);
    }

    /// <summary>
    /// obj[0] must be a boxed bool, or the cast throws.
    /// </summary>
    private void OpenMainCanvas(object[] obj)
    {
        bool value = (bool)obj[0];
        ZhuCanvas.SetActive(value);
    }


    /// <summary>
    /// "ChoosePatternView" is loaded from a prefab, and any other name must be a scene in the
    /// build. Requests made while isLoading is set are dropped.
    /// </summary>
    public void LoadSceneView(string sceneName)
    {
        if (!this.isLoading)
        {
            StartCoroutine(SwitchScenes(sceneName));
        }
    }

    /// <summary>
    /// Uses the enum name as the scene name.
    /// </summary>
    public void LoadLastActiveView()
    {
        LoadSceneView(this.lastActiveView.ToString());
    }

    public void SetLastActiveView(ViewScenes aViewScene)
    {
        this.lastActiveView = aViewScene;
    }

    public void SetCurrentView(ViewScenes aViewScene)
    {
        SceneController.currentView = aViewScene;
    }

    /// <summary>
    /// Fires BeforeSceneUnload, unloads the active scene, loads the target, waits one frame, then
    /// fires AfterSceneLoad.
    /// </summary>
    private IEnumerator SwitchScenes(string sceneName)
    {
        this.isLoading = true;

        if (this.BeforeSceneUnload != null)
        {
            this.BeforeSceneUnload();
        }

        // With NoView recorded, no scene is unloaded. Otherwise the active scene is unloaded by
        // its build index.
        if (currentView != ViewScenes.NoView)
        {
            yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        }

        // Not a scene: the view is a Resources prefab instantiated once. A repeat request while it
        // exists only fires the events.
        if (sceneName == "ChoosePatternView")
        {
            if (choosePatternView == null)
            {
                GameObject prefab = Resources.Load<GameObject>(sceneName);
                choosePatternView = Instantiate(prefab);
                UIManager.Instance.CloseUI(GlobalConstant.UIName.MenuCanvas);
            }
        }
        else
        {
            yield return StartCoroutine(LoadSceneAndSetActive(sceneName));
        }

        // One more frame passes before AfterSceneLoad listeners run.
        yield return null;

        if (this.AfterSceneLoad != null)
        {
            this.AfterSceneLoad();
        }

        this.isLoading = false;
    }

    /// <summary>
    /// Loads additively so this controller's scene stays, then makes the new scene active so the
    /// next switch unloads it.
    /// </summary>
    IEnumerator LoadSceneAndSetActive(string sceneName)
    {
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        // Additive loads append, so the last index is the scene just loaded.
        Scene newlyLoadedScene = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
        SceneManager.SetActiveScene(newlyLoadedScene);
        // Clears the flag before SwitchScenes does, so new requests are accepted during the final
        // frame.
        this.isLoading = false;
    }


    /// <summary>
    /// Does nothing when no background image is assigned.
    /// </summary>
    public void ChangeBackgroundImage(Texture aBgImage)
    {
        if (this.BackgroundImage != null)
        {
            this.BackgroundImage.texture = aBgImage;
        }

    }

    public void SetActiveAllMenu(bool active)
    {
        SetActiveMainMenu(active);
        SetActiveSubMenu(active);

    }

    public void SetActiveMainMenu(bool active)
    {
        if (menuMainPanel != null)
        {
            menuMainPanel.SetActive(active);
        }
    }

    public void SetActiveSubMenu(bool value)
    {
    }

    /// <summary>
    /// PanelDarkBg is shown exactly when main-canvas input is disabled.
    /// </summary>
    public void SetActiveMainCanvasEvents(bool enable)
    {
        mainCanvas.GetComponent<GraphicRaycaster>().enabled = enable;

        if (PanelDarkBg != null)
        {
            PanelDarkBg.SetActive(!enable);
        }
    }

    /// <summary>
    /// SwitchToMainMenu starts with a yield, so all of its work happens on the next frame, after
    /// the caller's remaining code.
    /// </summary>
    public void LoadMainMenu(bool isMagazine)
    {
        Resources.UnloadUnusedAssets();
        StartCoroutine(SwitchToMainMenu(isMagazine));
    }

    public void OpenSelectCanvas()
    {
    }

    /// <summary>
    /// Example: after OnLoadPatternView2 with five stored designs, currDesignId is 5.
    /// ContainsKey(5) is false until that design is stored, so the select canvas and main tab open;
    /// otherwise the design manager and "my" tab open.
    /// </summary>
    private IEnumerator SwitchToMainMenu(bool isMagazine)
    {
        yield return null;
        GameObject obj = UIManager.Instance.OpenUI(GlobalConstant.UIName.MenuCanvas);
        MenuCanvasController ctrl = obj.GetComponent<MenuCanvasController>();

        if (AppLocalData.designData.ContainsKey(AppLocalData.currDesignId))
        {
            UIManager.Instance.OpenUI(GlobalConstant.UIName.DesignManagerCanvas);
            ctrl.OnClickMyBtn();
        }
        else
        {
            GameObject SelectCanvas = UIManager.Instance.GetUI(GlobalConstant.UIName.SelectCanvas);
            if (SelectCanvas != null)
            {
                SelectCanvas.SetActive(true);
            }
            ctrl.OnClickMainBtn();
        }


        if (this.BeforeSceneUnload != null)
        {
            this.BeforeSceneUnload();
        }

        // Unloads the active scene only when some view is recorded.
        if (currentView != ViewScenes.NoView)
        {
            yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        }

        // The magazine flow passes true, so the menus stay hidden behind the magazine canvas.
        SetActiveAllMenu(!isMagazine);

        Destroy(choosePatternView);
        choosePatternView = null;
        yield return null;
        // Recorded only after the frame yield, so CurrentView reads the old view until then.
        SetCurrentView(ViewScenes.MainView);

    }

    /// <summary>
    /// isMagazining follows the canvas only when the canvas is assigned. Closing the magazine
    /// returns to the pattern view if that was the last active view.
    /// </summary>
    public void SetActiveMagazineCanvas(bool active)
    {
        if (magazineCanvas != null)
        {
            magazineCanvas.SetActive(active);
            isMagazining = active;
            if (!active && lastActiveView == ViewScenes.ChoosePatternView)
            {
                LoadSceneView(ViewScenes.ChoosePatternView.ToString());
            }
        }
    }

    /// <summary>
    /// Records MainView so LoadLastActiveView returns to the main scene.
    /// </summary>
    public void SetActivePCenterCanvas(bool active)
    {
        if (pCenterCanvas != null)
        {
            pCenterCanvas.SetActive(active);
        }
        SetActiveSubMenu(!active);
        SetActiveMainCanvasEvents(!active);
        SetLastActiveView(ViewScenes.MainView);
    }

    /// <summary>
    /// On open, it selects tab 0 and lists its designs. On both open and close, it hides the model
    /// and the menu dark panel and leaves delete mode.
    /// </summary>
    public void SetActiveDCenterCanvas(bool active)
    {
        if (dCenterCanvas != null)
        {
            dCenterCanvas.SetActive(active);
        }
        SetActiveSubMenu(!active);
        SetActiveMainCanvasEvents(!active);
        if (active)
        {
            SwapDCenterImages(0);
            LoadDcenterContent(0);
        }

        modelsManager.SetActiveModel(false);
        PanelMenuDarkBg.SetActive(false);

        OnActiveDeleteImages(false);
        SetLastActiveView(ViewScenes.MainView);
    }

    /// <summary>
    /// PanelMenuDarkBg follows the preview while PanelDarkBg does the opposite, and the model is
    /// shown only with the preview.
    /// </summary>
    private void SetActivePreviewCanvas(bool active)
    {
        if (previewCanvas != null)
        {
            previewCanvas.SetActive(active);
            PanelMenuDarkBg.SetActive(active);
            SetActiveSubMenu(!active);
            SetActiveMainCanvasEvents(!active);
            PanelMenuDarkBg.SetActive(active);
            PanelDarkBg.SetActive(!active);
            modelsManager.SetActiveModel(active);
        }
    }

    /// <summary>
    /// Skipped when no model is chosen (-1) or the pattern view is already current.
    /// </summary>
    public void OnLoadPatternView()
    {
        if (AppLocalData.currModelId != -1 && currentView != ViewScenes.ChoosePatternView)
        {
            LoadSceneView(ViewScenes.ChoosePatternView.ToString());
        }
    }
    /// <summary>
    /// obj is [model index, cloth type as int]. The new design id is the current count of
    /// designData, so with 5 designs the new one gets id 5.
    /// </summary>
    public void OnLoadPatternView2(object[] obj)
    {
        int index = (int)obj[0];
        int clothtype = (int)obj[1];

        AppLocalData.currModelId = index;
        AppLocalData.currCategoryId = 0;

        AppLocalData.currDesignId = AppLocalData.designData.Count;
        AppLocalData.currClothItemId = 0;
        AppLocalData.currClothType = (ClothType)clothtype;
        if (AppLocalData.currModelId != -1)
        {
            LoadSceneView(ViewScenes.ChoosePatternView.ToString());
        }
        ZhuCanvas.SetActive(false);

    }

    /// <summary>
    /// Index 14 posts cloth type 2, and any other index posts 4.
    /// </summary>
    public void OnLoadChenShan(int index) // 上装
    {
        int clothtype = index == 14 ? 2 : 4;
        ObserverNotificationCenter.Instance.PostNotify("OnLoadPatternView2", index, clothtype);
    }

    public void OnLoadXiFu(int index) // 西服
    {
        ObserverNotificationCenter.Instance.PostNotify("OnLoadPatternView2", index, (int)ClothType.xifu);
    }

    /// <summary>
    /// obj[0] is a design id. Its saved category, model and cloth type become current before the
    /// pattern view loads.
    /// </summary>
    public void OnReDesign(object[] obj)
    {
        int designID = (int)obj[0];
        AppLocalData.currDesignId = designID;
        AppLocalData.currCategoryId = AppLocalData.designData[designID].idCategory;
        AppLocalData.currModelId = AppLocalData.designData[designID].idModel;
        AppLocalData.currClothItemId = 0;
        AppLocalData.currClothType = (ClothType)AppLocalData.designData[designID].clothType;
        SetActiveDCenterCanvas(false);

        ZhuCanvas.SetActive(false);
        LoadSceneView(ViewScenes.ChoosePatternView.ToString());
    }
    /// <summary>
    /// Marks the design inactive instead of removing it, so designData.Count does not shrink and
    /// the next id taken from Count cannot reuse an existing key.
    /// </summary>
    private void OnDeleteDesign(object[] obj)
    {
        int designID = (int)obj[0];
        AppLocalData.designData[designID].active = false;
        ResourcesHelper.RemoveDesignSreenShot(AppLocalData.designData[designID].previewName);
        AppLocalData.SaveDesigns();
        ObserverNotificationCenter.Instance.PostNotify("RefreshDesignList");
    }

    public void OnClickClothBtn(int index)
    {
        UIManager.Instance.OpenSelectClothCanvas(index);
    }

    /// <summary>
    /// Switches the tab highlight and rebuilds the list for that category. The delete mode stays as
    /// it was.
    /// </summary>
    public void OnDesigMenuClick(int CategoryID)
    {
        AppLocalData.currCategoryId = CategoryID;
        SwapDCenterImages(CategoryID);
        LoadDcenterContent(CategoryID);
        OnActiveDeleteImages(isDeleting);
    }
    /// <summary>
    /// Same steps as OnReDesign, but ignored while delete mode is on.
    /// </summary>
    public void OnReDesigClick(int designID)
    {
        if (!isDeleting)
        {
            AppLocalData.currDesignId = designID;
            AppLocalData.currCategoryId = AppLocalData.designData[designID].idCategory;
            AppLocalData.currModelId = AppLocalData.designData[designID].idModel;
            AppLocalData.currClothItemId = 0;
            AppLocalData.currClothType = (ClothType)AppLocalData.designData[designID].clothType;
            SetActiveDCenterCanvas(false);

            ZhuCanvas.SetActive(false);
            LoadSceneView(ViewScenes.ChoosePatternView.ToString());
        }
    }
    /// <summary>
    /// The design loads before the design center closes, which hides the model. The preview opens
    /// afterwards and shows the model again, so the order ends with the model visible.
    /// </summary>
    public void OnPreviewClick(int designID)
    {
        if (!isDeleting)
        {
            AppLocalData.currDesignId = designID;
            AppLocalData.currCategoryId = AppLocalData.designData[designID].idCategory;
            AppLocalData.currModelId = AppLocalData.designData[designID].idModel;
            AppLocalData.currClothItemId = 0;
            AppLocalData.currClothType = (ClothType)AppLocalData.designData[designID].clothType;
            modelsManager.LoadDesign(AppLocalData.currDesignId);
            SetActiveDCenterCanvas(false);
            SetActivePreviewCanvas(true);
            ResetCameraZoom();
            modelsManager.ResetModelPosition();
        }
    }

    /// <summary>
    /// Example: with id 2, every pair is reset to normal, then normal image 2 is hidden and
    /// selected image 2 is shown. The id must be valid in both arrays.
    /// </summary>
    public void SwapDCenterImages(int ImageID)
    {
        UnSelectDesignMenuImage();
        dCenterMenuImage[ImageID].enabled = false;
        dCenterSelectedMenuImage[ImageID].enabled = true;
    }

    private void UnSelectDesignMenuImage()
    {
        if (dCenterMenuImage.Length > 0)
        {
            foreach (var image in dCenterMenuImage)
            {
                image.enabled = true;
            }
        }
        if (dCenterSelectedMenuImage.Length > 0)
        {
            foreach (var selectedImage in dCenterSelectedMenuImage)
            {
                selectedImage.enabled = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the list: one item per active design whose category matches. A design without a
    /// preview texture gets "DefaultmodelStyle".
    /// </summary>
    void LoadDcenterContent(int CategoryID)
    {
        AppLocalData.currCategoryId = CategoryID;
        ClearDCenterContent();
        if (dCenterContent != null && dCenterPreviewPrefab != null)
        {
            for (int i = 0; i < AppLocalData.designData.Count; i++)
            {
                if (AppLocalData.designData[i].active && AppLocalData.designData[i].idCategory == CategoryID)
                {
                    GameObject obj = Instantiate(dCenterPreviewPrefab);
                    obj.transform.SetParent(dCenterContent.transform);
                    obj.transform.localScale = Vector3.one;
                    Texture2D t = ResourcesHelper.GetUserTexture(AppLocalData.designData[i].previewName);
                    if (t == null)
                    {
                        t = ResourcesHelper.GetTexture("DefaultmodelStyle");
                    }
                    obj.GetComponentInChildren<RawImage>().texture = t;
                    Button[] bttn = obj.GetComponentsInChildren<Button>();
                    // Declared inside the loop, so each listener keeps its own design id, taken
                    // from idDesign and not from the loop index.
                    int designID = AppLocalData.designData[i].idDesign;
                    if (bttn != null)
                    {
                        // The first two buttons found in the item both open the design for
                        // editing.
                        bttn[0].onClick.AddListener(() => { OnReDesigClick(designID); });
                        bttn[1].onClick.AddListener(() => { OnReDesigClick(designID); });
                    }
                    Transform DesignInfo = obj.transform.Find("DesignInfo");
                    Transform price = obj.transform.Find("price");

                    // The model's prefab name must start with four digits. For example, a name
                    // beginning "1203" gives key 1203 into modelInfoDic. A shorter or non-numeric
                    // prefix makes int.Parse throw.
                    string key = modelsManager.models[AppLocalData.designData[i].idModel].prefab.name;
                    int keyIndex = int.Parse(key.Substring(0, 4));
                    if (DesignInfo != null)
                    {
                        DesignInfo.GetComponent<Text>().text =
                            AppLocalData.modelInfoDic[keyIndex].result.name;
                    }
                    if (price != null)
                    {
                        price.GetComponent<Text>().text = "¥"+AppLocalData.modelInfoDic[keyIndex].result.price;
                    }
                    Transform DelBttn = obj.transform.Find("DelBttn");
                    if (DelBttn != null)
                    {
                        DelBttn.gameObject.GetComponent<Button>().onClick.AddListener(() => { OnDeleteDesignClick(designID); });
                    }
 
                }
            }
        }
    }

    /// <summary>
    /// Same soft delete as OnDeleteDesign, but it rebuilds this list directly instead of posting
    /// RefreshDesignList.
    /// </summary>
    void OnDeleteDesignClick(int designID)
    {
        AppLocalData.designData[designID].active = false;
        ResourcesHelper.RemoveDesignSreenShot(AppLocalData.designData[designID].previewName);
        AppLocalData.SaveDesigns();
        LoadDcenterContent(AppLocalData.currCategoryId);
        OnActiveDeleteImages(isDeleting);
    }

    public void OnActiveDeleteImages(bool active)
    {
        isDeleting = active;
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so new items are added while the old ones
    /// still exist.
    /// </summary>
    void ClearDCenterContent()
    {
        foreach (Transform oldCategoryItem in dCenterContent.transform)
        {
            GameObject.Destroy(oldCategoryItem.gameObject);
        }
    }

    /// <summary>
    /// Changes zoom only when the main camera is orthographic.
    /// </summary>
    public void ResetCameraZoom()
    {
        mainCamera.orthographicSize = 8;
    }

    public void ChangeLight(float value)
    {
        mainLight.intensity = value;
    }

    public void ShowMessage(string message)
    {
        StartCoroutine(ShowMessage(message, messageDelay));
    }

    /// <summary>
    /// Waits for the end of the frame, fades the panel image in over the delay, then hides the
    /// panel when the delay ends.
    /// </summary>
    IEnumerator ShowMessage(string message, float delay)
    {
        if (MessagePanel != null)
        {
            yield return new WaitForEndOfFrame();
            // Shown first: GetComponentInChildren finds the text only on an active panel.
            MessagePanel.SetActive(true);
            MessagePanel.GetComponentInChildren<Text>().text = message;
            Image img = MessagePanel.GetComponentInChildren<Image>();
            FadeToWhite(img, delay);
            yield return new WaitForSeconds(delay);
            MessagePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Alpha is set on the canvas renderer rather than the colour, and CrossFadeAlpha then tweens
    /// it from 0 to 1. Passing false makes the fade use scaled time.
    /// </summary>
    void FadeToWhite(Image img, float time)
    {
        img.color = Color.white;
        img.canvasRenderer.SetAlpha(0.0f);
        img.CrossFadeAlpha(1f, time, false);
    }

    public void OnQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Works only from the pattern view: it fills the background choices and screenshots the model,
    /// then the menu switch and the magazine loads follow.
    /// </summary>
    public void OnMagazineModel()
    {
        if (currentView == ViewScenes.ChoosePatternView)
        {

            if (magazineCanvas != null)
            {
                isMagazining = true;
                LoadMagazineBackground();
                // The page's model picture: the model shot before LoadMainMenu hides it.
                TakeScreenShot("magazineModel", AppLocalData.modelMagazineImgName);
                ResourcesHelper.AddUserTexture("magazineModel", ScreenShot.LastScreenShot);
                // Because the switch first waits a frame, the two loads below run before the menus
                // change and the scene unloads.
                LoadMainMenu(true);
                LoadMagazineModelImage();
                LoadMagazineModelTextures();
            }
        }
    }
    /// <summary>
    /// Returns both holders to their starting positions. Without a stored texture, the images keep
    /// their previous texture.
    /// </summary>
    private void LoadMagazineModelImage()
    {
        magazineModelPos.transform.localPosition = orgMGModelPos;
        screenshotMagazineModelPos.transform.localPosition = orgScreenshotMgModelPos;
        Texture2D t = ResourcesHelper.GetUserTexture(AppLocalData.modelMagazineImgName);
        if (t != null)
        {
            magazineModelImage.texture = t;
            screenshotMagazineModelImage.texture = t;
        }
    }
    /// <summary>
    /// Fills the "Magazine" entry of userTexturesList, then adds one button per texture to the
    /// background list.
    /// </summary>
    public void LoadMagazineBackground()
    {
        ClearMagazineContent();
        string folder = "Magazine";

        ResourcesHelper.LoadAllResourseTexture(folder);

        foreach (var localT in ResourcesHelper.userTexturesList[folder].textures)
        {
            //循环创建图片并显示
            if (ResourcesHelper.userTexturesList.ContainsKey(folder) && magazineContent != null && magazineBGPrefab != null)
            {
                Button btn = Instantiate(magazineBGPrefab);
                btn.transform.SetParent(magazineContent.transform);
                btn.transform.localScale = Vector3.one;
                // Forces local z to 0 for the new item.
                btn.transform.localPosition = new Vector3(btn.transform.position.x, btn.transform.position.y, 0);
                Texture2D t = localT.Value;
                if (t != null)
                {
                    btn.GetComponentInChildren<RawImage>().texture = t;
                }
                // The click looks the texture up again by folder and name.
                btn.onClick.AddListener(() => { OnMagazineBttnClick(folder, t.name); });
            }
        }

    }

    private void ClearMagazineContent()
    {
        foreach (Transform oldCategoryItem in magazineContent.transform)
        {
            GameObject.Destroy(oldCategoryItem.gameObject);
        }
    }




    /// <summary>
    /// Sets the same texture on both backgrounds so the screenshot matches the screen.
    /// </summary>
    void OnMagazineBttnClick(string path, string textureName)
    {
        Texture2D t = ResourcesHelper.GetUserTexture(path, textureName);
        if (t != null)
        {
            magazineBG.texture = t;
            screenshotMagazineBG.texture = t;
        }
    }

    /// <summary>
    /// Scales x and y together and keeps z at 1.
    /// </summary>
    public void ChangeMagazineModelSize(float value)
    {
        magazineModelPos.transform.localScale = new Vector3(value, value, 1);
        screenshotMagazineModelPos.transform.localScale = new Vector3(value, value, 1);
    }

    /// <summary>
    /// Example: with Horizontal 1, Vertical 1 and speed 1, dir has length 1.414 and is normalised
    /// to (0.707, 0, 0.707), so both holders move 0.707 right and 0.707 up this frame.
    /// </summary>
    public void MagazineModelMove()
    {
        Vector3 dir = Vector3.zero;
        dir.x = Input.GetAxis("Horizontal");
        dir.z = Input.GetAxis("Vertical");
        if (dir.magnitude > 1)
        {
            dir.Normalize();
        }
        // Any non-zero joystick input replaces the keyboard direction.
        if (VirtualJoystick.InputVector != Vector3.zero)
        {
            dir = VirtualJoystick.InputVector;
        }
        Vector3 temp = magazineModelPos.transform.localPosition;
        temp.x = temp.x + dir.x * magazineMoveSpeed;
        temp.y = temp.y + dir.z * magazineMoveSpeed;
        magazineModelPos.transform.localPosition = temp;
        screenshotMagazineModelPos.transform.localPosition = temp;
    }

    /// <summary>
    /// Clears both fabric lists, then adds one item per model texture to each list.
    /// </summary>
    public void LoadMagazineModelTextures()
    {

        ClearMagazineTextures();
        IDictionary<string, Texture> modelTextures = modelsManager.GetModelTexturesForMagazine();

        if (modelTextures.Count > 0)
        {
            foreach (Texture t in modelTextures.Values)
            {
                SetMagazineTextures(t, magazineTexturePrefab, magazineTextureContent);
                SetMagazineTextures(t, magazineTexturePrefab, screenshotMagazineTextureContent);
            }
        }

    }

    /// <summary>
    /// The parameters share the fields' names and hide them, so the passed content decides which
    /// list gets the item.
    /// </summary>
    private void SetMagazineTextures(Texture t, GameObject magazineTexturePrefab, GameObject magazineTextureContent)
    {
        GameObject magazineTexture = Instantiate(magazineTexturePrefab);
        magazineTexture.transform.SetParent(magazineTextureContent.transform);
        magazineTexture.transform.localScale = Vector3.one;
        magazineTexture.transform.localPosition = new Vector3(magazineTexture.transform.position.x, magazineTexture.transform.position.y, 0);
        RawImage[] rimgs = magazineTexture.GetComponentsInChildren<RawImage>();
        if (rimgs.Length > 0)
        {
            foreach (RawImage rimg in rimgs)
            {
                // Only RawImages tagged "MagazineFabric" get the texture; the rest of the prefab
                // is left as it is.
                if (rimg.gameObject.tag == "MagazineFabric")
                    rimg.texture = t;
            }
        }
    }

    private void ClearMagazineTextures()
    {
        foreach (Transform oldTexture in magazineTextureContent.transform)
        {
            GameObject.Destroy(oldTexture.gameObject);
        }
        foreach (Transform oldTexture in screenshotMagazineTextureContent.transform)
        {
            GameObject.Destroy(oldTexture.gameObject);
        }
    }

    /// <summary>
    /// Order matters: the screenshot sets ScreenShot.Path, which both the album save and the open
    /// step read.
    /// </summary>
    public void OnSaveMagazine()
    {
        TakeScreenShot("magazine", ScreenShot.ScreenShotName());

        USavePicToAlbum.SavePictureToAlbum(ScreenShot.Path);

        ShowMessage(LanguageHelper.Traslate("导出杂志保存成功"));
        OpenMGScreenshot(ScreenShot.Path);
    }

    /// <summary>
    /// Skipped when no screenshot camera is assigned.
    /// </summary>
    private void TakeScreenShot(string path, string filename)
    {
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
    /// Soft-deletes the current design and rebuilds the design-center list.
    /// </summary>
    public void OnMagazineBackDelDesign()
    {
        OnDeleteDesignClick(AppLocalData.currDesignId);
    }

    /// <summary>
    /// Opens the image only on Android or iOS.
    /// </summary>
    private void OpenMGScreenshot(string path)
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL(path);
        }
    }
    /// <summary>
    /// Opens the orders canvas on tab 0, shows the text, then runs the UI manager's stored
    /// callback.
    /// </summary>
    public void PayResult(string content)
    {

        Debug.LogError(content);
        UIManager.Instance.OpenMyOrderCanvas(0);
        UIManager.Instance.OpenTipsUI(content);
        UIManager.Instance.myCallBack();

    }

    public void PayTest(string content)
    {
        UIManager.Instance.OpenBtnTips(content, null, true);
    }

    /// <summary>
    /// Without login data, it hands the login panel the name "OpenCenter", the same notification
    /// this controller observes.
    /// </summary>
    public void OnclickCenterBtn()
    {
        if (LoginController.userServerLoginData == null)
        {
            LoginController.Instance.SetLoginPanelActive("OpenCenter");
        }
        else
        {
            OpenCenter();
        }
    }

    void OpenCenter()
    {
        AppStickers.instance.GetStickersInfo();
        UIManager.Instance.OpenUI(GlobalConstant.UIName.MyCenterCanvas);
    }

    /// <summary>
    /// Undoes the design-center overlay directly: it shows the model, hides both panels and
    /// re-enables clicks on the main canvas.
    /// </summary>
    public void OnClickReturnDesign()
    {
        modelsManager.SetActiveModel(true);
        PanelDarkBg.SetActive(false);
        dCenterCanvas.SetActive(false);
        mainCanvas.GetComponent<GraphicRaycaster>().enabled = true;

    }

    /// <summary>
    /// Renders camera c into a 512x512 target with 8x anti-aliasing, reads rect r into a texture at
    /// the origin, encodes it as PNG and starts the upload.
    /// </summary>
    public void CaptureScreen(Camera c, Rect r, bool front)
    {
        RenderTexture rt = new RenderTexture(512, 512, 30);
        rt.antiAliasing = 8;
        c.targetTexture = rt;
        c.Render();
        // ReadPixels reads from the active render texture, so it must be set before the read.
        RenderTexture.active = rt;
        Texture2D tex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
        tex.ReadPixels(r, 0, 0);
        tex.Apply();

        // Detaches the target texture and clears the active one before destroying it.
        c.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        byte[] bytes = tex.EncodeToPNG();
        GameObject.Destroy(tex);
        StartCoroutine(SendPicture(bytes, front));
    }

    /// <summary>
    /// Renders only the first photo camera. The caller owns the returned texture, because it is not
    /// destroyed here.
    /// </summary>
    public Texture2D GetCaptureScreen()
    {
        RenderTexture rt = new RenderTexture(512, 512, 30);
        rt.antiAliasing = 8;
        photoCam[0].targetTexture = rt;
        photoCam[0].Render();
        RenderTexture.active = rt;
        Texture2D tex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
        tex.ReadPixels(photoCam[0].pixelRect, 0, 0);
        tex.Apply();

        photoCam[0].targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        return tex;
    }

    /// <summary>
    /// Posts the PNG to the server's upload path. A network or HTTP error shows a tip whose
    /// callback restarts the upload with the same bytes.
    /// </summary>
    IEnumerator SendPicture(byte[] bytes, bool front)
    {
        string url = AppLocalData.RealmName + "/file/upload";
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", bytes);
        UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Post(url, form);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(SendPicture(bytes, front)); }, false);
        }
        else
        {
            if (webRequest.responseCode == 200)
            {
                string str = webRequest.downloadHandler.text;
                ScreenShotData data = new ScreenShotData();
                JsonUtility.FromJsonOverwrite(str, data);
                // Only status 0 records the returned result.
                if (data.status == 0)
                {
                    Debug.LogError(front);
                    if (front)
                    {
                        screenshotList.Insert(0, data.result);
                    }
                    else
                    {
                        screenshotList.Add(data.result);
                    }
                    // Uploads finish in any order. The order is posted once every camera has a
                    // result.
                    if (screenshotList.Count == photoCam.Count)
                    {
                        ObserverNotificationCenter.Instance.PostNotify("PlaceOrder", screenshotList);
                    }

                }
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// Example: with three cameras finishing as 2, 0, 1, the list grows [r2], then [r0, r2], then
    /// [r0, r2, r1]. At three entries, PlaceOrder is posted.
    /// </summary>
    public void UpLoadPhoto()
    {
        // Places the camera group 160 units along negative z from the model.
        CameraGroup.position = modelsManager.modelPosition.position - new Vector3(0, 0, 160);
        screenshotList = new List<string>();
        for (int i = 0; i < photoCam.Count; i++)
        {
            CaptureScreen(photoCam[i], photoCam[i].pixelRect, i == 0);
        }
    }

    public void PluginCallBack(string text)
    {
        UIManager.Instance.OpenTipsUI(text);

        Debug.LogError(text);
    }

    public void SetMainCanvasActive(bool active)
    {
        mainCanvas.gameObject.SetActive(active);
    }
}
