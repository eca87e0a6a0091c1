/*
 * Runs the fabric manager screen: a row of fabric categories shown twice, once in the center menu
 * and once in the add dialog, and a grid of swatches for the selected category. The grid holds
 * bundled resource textures, then the user's saved textures, then an add button. Each change
 * (switching, adding, renaming or deleting a category, or saving or deleting a swatch) first
 * updates AppLocalData or the ResourcesHelper texture cache. It then destroys and re-creates the
 * affected buttons through LoadfabricMaterial followed by LoadAddFabricBttn. currMenuID picks the
 * category for loading, saving and editing, and isDeleting carries delete mode across rebuilds.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FabricController : ViewController {

    #region Serialize
    //menu list
    [SerializeField] private GameObject centerMenuContent;
    /// <summary>
    /// Each active category gets a button here as well as in centerMenuContent, and both lists are
    /// rebuilt and restyled together.
    /// </summary>
    [SerializeField] private GameObject dialogMenuContent;
    /// <summary>
    /// One prefab serves both menus: it needs a second child used as the selection marker, a Text,
    /// a FabricCatData component and a DelBttn child that delete mode toggles.
    /// </summary>
    [SerializeField] private Button centerMenuBttnPrefab;

    //fabrics list
    [SerializeField] private GameObject fabricContent;
    [SerializeField] private Button fabricBttnPrefab;
    /// <summary>
    /// Used for both bundled and user swatches; it needs a RawImage, a Text and a DelBttn child.
    /// </summary>
    [SerializeField] private Button userFabricBttnPrefab;

    //add fabric dialog
    [SerializeField] private GameObject AddFabricDialog;
    /// <summary>
    /// When left empty, OnPressSavePicture asks SetFabricFilename for a name instead.
    /// </summary>
    [SerializeField] private InputField ipImageName;
    /// <summary>
    /// Its texture is what gets saved, and only while its GameObject is active.
    /// </summary>
    [SerializeField] private RawImage imageRenderer;
    [SerializeField] private GameObject addButton;

    //add fabric cat dialog
    [SerializeField] private InputField ipFabricCatName;
    [SerializeField] private InputField ipFabricCatEditName;



    /// <summary>
    /// SetActiveFabricDelImage recognises the instance made from this prefab only by its
    /// AddFabricBttn tag.
    /// </summary>
    [SerializeField] private Button addFabricBttnPrefab;
    /// <summary>
    /// This and editFabricCatBttn are hidden while delete mode is on.
    /// </summary>
    [SerializeField] private GameObject addFabricCatBttn;
    [SerializeField] private GameObject editFabricCatBttn;
    [SerializeField] private GameObject panelBG;
    /// <summary>
    /// Its GraphicRaycaster is turned off when the add dialog opens.
    /// </summary>
    [SerializeField] private GameObject fCanvas;
    #endregion

    /// <summary>
    /// Id of the selected category; the code also uses it as an index into
    /// AppLocalData.fmlMaterialData, so ids are expected to match list positions.
    /// </summary>
    private int currMenuID;
    /// <summary>
    /// Reapplied after a category switch so freshly built swatch buttons match the current delete
    /// mode.
    /// </summary>
    private bool isDeleting;

    /// <summary>
    /// Hides all menus and registers this view before building it.
    /// </summary>
    protected override void AfterSceneLoad() {

        sceneController.SetActiveAllMenu(false);
        sceneController.SetCurrentView(ViewScenes.FabricManagerView);
        InitView();

    }

    /// <summary>
    /// Starts on category 0 with delete mode off and builds menus, swatches and the add button.
    /// </summary>
    private void InitView() {

        currMenuID = 0;
        isDeleting = false;
        LoadfabricMaterial(true);
        LoadAddFabricBttn();
    }



    /// <summary>
    /// Records this view so the next view can tell where it came from.
    /// </summary>
    protected override void BeforeSceneUnload() {

        sceneController.SetLastActiveView(ViewScenes.FabricManagerView);
    }

    /// <summary>
    /// Goes back to ChoosePatternView when that was the last active view, otherwise to the main
    /// menu.
    /// </summary>
    public void CloseView() {

        if (sceneController.LastActiveView == ViewScenes.ChoosePatternView) {

            sceneController.LoadSceneView(ViewScenes.ChoosePatternView.ToString());
            return;
        }

        sceneController.LoadMainMenu(false);
    }

    /// <summary>
    /// Swatch buttons are always cleared and rebuilt, while the category menus are rebuilt only on
    /// request. Bundled textures load before user textures, so they come first in the grid. Every
    /// caller follows with LoadAddFabricBttn so the add button ends up last.
    /// </summary>
    private void LoadfabricMaterial(bool loadFabricMenu) {

        //load Fabric Menu
        if (loadFabricMenu) {
            LoadFabricMenu();
        }

        ClearPatternBttn();

        //load Fabric Material
        LoadFabricTextures(currMenuID);

        //load User Fabrics
        LoadUserFabricMaterials(currMenuID);

    }
    //加载用户级织物材料
    private void LoadUserFabricMaterials(int menuId) {
        // Reads only what the texture cache already holds under the user save folder; nothing is
        // loaded from disk here. The foreach variable is fresh on each pass, so each delete
        // listener removes its own texture.
        if (userFabricBttnPrefab != null && fabricContent != null) {
            string folderPath = Path.Combine(AppLocalData.userTextureSavePath, $"fml{menuId}");
            if (ResourcesHelper.userTexturesList.ContainsKey(folderPath)) {
                if (ResourcesHelper.userTexturesList[folderPath].textures.Count > 0) { 
                    foreach (Texture2D t in ResourcesHelper.userTexturesList[folderPath].textures.Values) {
                        Button fBttn = Instantiate(userFabricBttnPrefab);
                        fBttn.transform.SetParent(fabricContent.transform);
                        fBttn.transform.localScale = Vector3.one;
                        fBttn.GetComponentInChildren<RawImage>().texture = t;
                        fBttn.GetComponentInChildren<Text>().text = t.name;

                        Transform tempDelSubBttn = fBttn.transform.Find("DelBttn");
                        if(tempDelSubBttn != null) {
                            tempDelSubBttn.gameObject.GetComponent<Button>().onClick.AddListener(()=>OnDeleteFabric(folderPath, t.name));
                        }

                    } 

                }

            }


         }

    }
    //加载织物材料
    private void LoadFabricTextures(int menuId) {
        // Loads the Resources folder into the same cache, keyed by the relative path, then reads
        // it back. Delete listeners pass that key, so OnDeleteFabric removes the entry from this
        // cache.
        if (userFabricBttnPrefab != null && fabricContent != null) {

            string fpath = Path.Combine("textures", $"fml{menuId}");
            ResourcesHelper.LoadAllResourcesTextureByPath(fpath);
            if (ResourcesHelper.userTexturesList.ContainsKey(fpath)) {
                if (ResourcesHelper.userTexturesList[fpath].textures.Count > 0) {

                    foreach (Texture2D t in ResourcesHelper.userTexturesList[fpath].textures.Values) {
                        Button fBttn = Instantiate(userFabricBttnPrefab);
                        fBttn.transform.SetParent(fabricContent.transform);
                        fBttn.transform.localScale = Vector3.one;
                        fBttn.GetComponentInChildren<RawImage>().texture = t;
                        fBttn.GetComponentInChildren<Text>().text = t.name;

                        Transform tempDelSubBttn = fBttn.transform.Find("DelBttn");
                        if (tempDelSubBttn != null) {
                            tempDelSubBttn.gameObject.GetComponent<Button>().onClick.AddListener(() => OnDeleteFabric(fpath, t.name));
                        }
                    }

                }
            }

        }

    }
    //加载面料ICON菜单
    private void LoadFabricMenu() {
        Debug.LogError(this.gameObject.name);
        // Inactive categories are skipped, which is how deleted ones disappear while every other
        // id keeps its value. menuId is declared inside the loop, so each listener captures its
        // own id rather than the loop counter.
        if ((centerMenuBttnPrefab != null) && (centerMenuContent != null)) {
            ClearRightBoxMenuBttn();
            string folderPath = "common";
            ResourcesHelper.LoadAllResourseSprite(folderPath);

            for (int i = 0; i < AppLocalData.fmlMaterialData.Count; i++) {
                if (AppLocalData.fmlMaterialData[i].active) {
                    int menuId = AppLocalData.fmlMaterialData[i].elementid;

                    Button menuBttn = Instantiate(centerMenuBttnPrefab);
                    Button dialogMenuBttn = Instantiate(centerMenuBttnPrefab);

                    menuBttn.transform.SetParent(centerMenuContent.transform);
                    menuBttn.transform.localScale = Vector3.one;

                    dialogMenuBttn.transform.SetParent(dialogMenuContent.transform);
                    dialogMenuBttn.transform.localScale = Vector3.one;

                    //centerMenuBttn
                    Transform tempSubBttn = menuBttn.transform.GetChild(1);
                    // The marker is 60 units wide per title character, so a 4-character title
                    // gives 240 by 30.
                    tempSubBttn.GetComponent<RectTransform>().sizeDelta = new Vector2((AppLocalData.fmlMaterialData[i].title.Length * 60), 30);
                    if(menuId == currMenuID) {
                        tempSubBttn.gameObject.SetActive(true);
                        menuBttn.GetComponentInChildren<Text>().color = new Color(0.8984375f, 0.51171875f, 0.51171875f);
                    }else {
                        tempSubBttn.gameObject.SetActive(false);
                        menuBttn.GetComponentInChildren<Text>().color = new Color(0.171875f, 0.1796875f, 0.1875f);
                    }

                    menuBttn.GetComponentInChildren<Text>().text = AppLocalData.fmlMaterialData[i].title;

                    //CenterMenuDelBttn
                    Transform tempDelSubBttn = menuBttn.transform.Find("DelBttn");
                    if(tempDelSubBttn != null) {
                        tempDelSubBttn.gameObject.GetComponent<Button>().onClick.AddListener(()=>OnDeleteFabricCat(menuId));
                    }

                    menuBttn.onClick.AddListener(()=>OnFabricMenuClick(menuId));
                    // Stored so SwapFabricMenuImage can read the id back without rebuilding the
                    // menu.
                    menuBttn.GetComponent<FabricCatData>().menuId = menuId;

                    //dialogCenterMenu
                    tempSubBttn = dialogMenuBttn.transform.GetChild(1);
                    if (menuId == currMenuID) {
                        tempSubBttn.gameObject.SetActive(true);
                        dialogMenuBttn.GetComponentInChildren<Text>().color = new Color(0.8984375f, 0.51171875f, 0.51171875f);
                    } else {
                        tempSubBttn.gameObject.SetActive(false);
                        dialogMenuBttn.GetComponentInChildren<Text>().color = new Color(0.171875f, 0.1796875f, 0.1875f);
                    }
                    dialogMenuBttn.GetComponentInChildren<Text>().text = AppLocalData.fmlMaterialData[i].title;
                    dialogMenuBttn.onClick.AddListener(()=>OnFabricMenuClick(menuId));
                    dialogMenuBttn.GetComponent<FabricCatData>().menuId = menuId;

                }

            }

        }


    }
    //加载添加织物按钮
    private void LoadAddFabricBttn() {

        // Clicking it opens the add dialog through OnAddFabricMaterial.
        if (addFabricBttnPrefab != null && fabricContent != null) {
            Button addBttn = Instantiate(addFabricBttnPrefab);
            addBttn.transform.SetParent(fabricContent.transform);
            addBttn.transform.localScale = Vector3.one;
            addBttn.onClick.AddListener(() => OnAddFabricMaterial());

        }

    }
    //切换菜单图标
    private void SwapFabricMenuImage(int menuId) {
        //left menu
        for (int i = 0; i < centerMenuContent.transform.childCount; i++) {
            // Restyles the existing buttons in both menus against currMenuID, resizing each marker
            // from the title of the id stored on the button.
            Transform child = centerMenuContent.transform.GetChild(i);
            int id = child.GetComponent<FabricCatData>().menuId;
            Transform tempSubBttn = child.transform.GetChild(1);
            tempSubBttn.GetComponent<RectTransform>().sizeDelta = new Vector2((AppLocalData.fmlMaterialData[id].title.Length * 60), 30);
            if (id == currMenuID) {
                tempSubBttn.gameObject.SetActive(true);
                child.GetComponentInChildren<Text>().color = new Color(0.8984375f, 0.51171875f, 0.51171875f);
            } else {
                tempSubBttn.gameObject.SetActive(false);
                child.GetComponentInChildren<Text>().color = new Color(0.171875f, 0.1796875f, 0.1875f);
            }
            
        }

        //dialog menu
        for (int i = 0; i < dialogMenuContent.transform.childCount; i++) {
            Transform child = dialogMenuContent.transform.transform.GetChild(i);
            int id = child.GetComponent<FabricCatData>().menuId;
            Transform tempSubBttn = child.transform.GetChild(1);
            tempSubBttn.GetComponent<RectTransform>().sizeDelta = new Vector2((AppLocalData.fmlMaterialData[id].title.Length * 60), 30);
            if (id == currMenuID) {
                tempSubBttn.gameObject.SetActive(true);
                child.GetComponentInChildren<Text>().color = new Color(0.8984375f, 0.51171875f, 0.51171875f);
            } else {
                tempSubBttn.gameObject.SetActive(false);
                child.GetComponentInChildren<Text>().color = new Color(0.171875f, 0.1796875f, 0.1875f);
            }

        }


    }
    //切换面料大类
    private void OnFabricMenuClick(int menuId) {

        // Only the swatch grid is rebuilt; the menus are restyled in place, and delete mode is
        // reapplied to the new buttons.
        currMenuID = menuId;
        SwapFabricMenuImage(menuId);
        LoadfabricMaterial(false);
        LoadAddFabricBttn();
        SetActiveFabricDelImage(isDeleting);
    }

    //清除面料上的按钮
    private void ClearPatternBttn() {

        // Destroy takes effect at the end of the frame, so the old buttons are still children
        // while the new ones are added in the same call.
        foreach (Transform btn in fabricContent.transform) {
            Destroy(btn.gameObject);
        }

    }
    //清除左右菜单上的按钮
    private void ClearRightBoxMenuBttn() {

        foreach (Transform btn in centerMenuContent.transform) {
            Destroy(btn.gameObject);
        }

        foreach (Transform btn in dialogMenuContent.transform) {
            Destroy(btn.gameObject);
        }
    }
    //提交按钮
    public void OnPressSavePicture() {

        // The file goes into the selected category's fname folder under the user save path.
        string pname = ipImageName.text != string.Empty ? ipImageName.text : SetFabricFilename();
        string sPath = Path.Combine(AppLocalData.userTextureSavePath, AppLocalData.fmlMaterialData[currMenuID].fname);
        StartCoroutine(SaveImage(imageRenderer, pname, sPath));
    }

    private string SetFabricFilename() {
        // First two title characters (the whole title if shorter) plus the time, e.g. a title
        // starting "Si" at 14:05:09 gives "Si140509".
        string title = AppLocalData.fmlMaterialData[currMenuID].title;
        return title.Substring(0, Mathf.Min(2, title.Length)) + System.DateTime.Now.ToString("HHmmss");
    }

    private IEnumerator SaveImage(RawImage input, string afilename, string path) {

        // Nothing happens when the preview is hidden.
        if (input.gameObject.activeSelf) {
            //Texture2D
            Texture2D screenShot = (Texture2D)input.texture;
            // Renaming the texture in place makes the cached entry and its button label use the
            // file name.
            screenShot.name = afilename;

            //编码
            byte[] bytes = screenShot.EncodeToPNG();
            // Encoding happens before the wait.
            yield return new WaitForEndOfFrame();
            string filename = Path.Combine(path, afilename + ".png");
            // When writing fails, the error is logged and the view is not rebuilt.
            try {
                if (!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
                //save local 
                File.WriteAllBytes(filename, bytes);
                ResourcesHelper.AddUserTexture(path, screenShot);

                // A full rebuild, menus included.
                LoadfabricMaterial(true);
                LoadAddFabricBttn();

            } catch (System.Exception e) {
                Debug.LogError("IEnumerator SaveImage: " + e);
            }

        }

    }

    #region AddFabricDialog

    public void OnAddFabricMaterial() {
        panelBG.SetActive(true);
        // Turning off this raycaster stops clicks reaching fCanvas while the dialog and its
        // background panel are shown.
        fCanvas.GetComponent<GraphicRaycaster>().enabled = false;

        if ((AddFabricDialog != null) && (AppLocalData.fmlMaterialData.Count > 0)) {

            //set current menu catid
            int firstMenuId = currMenuID == -1 ? 0 : currMenuID;
            OnFabricMenuClick(firstMenuId);
            //Set Active
            AddFabricDialog.SetActive(true);

        } else {

            AddFabricDialog.SetActive(true);
        }

        imageRenderer.gameObject.SetActive(false);
        addButton.gameObject.SetActive(true);

    }

    public void OnAddFabricCat() {

        // An empty name adds nothing.
        if (ipFabricCatName != null && ipFabricCatName.text != string.Empty) {

            // Taken before the add, so with 3 categories the new one gets id 3.
            currMenuID = AppLocalData.fmlMaterialData.Count;
            AppLocalData.AddFabricCat(ipFabricCatName.text);
            AppLocalData.SaveMaterialFmlData();
            LoadfabricMaterial(true);
            LoadAddFabricBttn();


        }

    }

    public void OnEditFabricCat() {

        // Pre-fills the edit field with the current title; OnSaveEditFabricCat writes it back.
        if(ipFabricCatEditName != null) {
            ipFabricCatEditName.text = AppLocalData.fmlMaterialData[currMenuID].title;
        }

    }

    public void OnDeleteFabricCat(int menuId) {

        // Category 0 cannot be deleted. Others are only marked inactive, so later ids stay valid
        // as indexes, and their user textures are removed by folder name.
        if (menuId != 0) {

            AppLocalData.fmlMaterialData[menuId].active = false;
            ResourcesHelper.RemoveUserFolderTextures(AppLocalData.fmlMaterialData[menuId].fname);
            AppLocalData.SaveMaterialFmlData();
            currMenuID = 0;
            LoadfabricMaterial(true);
            LoadAddFabricBttn();

            // Rebuilt buttons start from the prefab state, so delete mode is turned back on to
            // keep the delete buttons visible.
            OnActiveDeleteImages(true);
        }


    }
    public void OnDeleteFabric(string path, string textureName) {

        // The path is whichever cache key the swatch was built from: the Resources folder or the
        // user save folder.
        ResourcesHelper.RemoveTexture(path, textureName);
        LoadfabricMaterial(false);
        LoadAddFabricBttn();

        OnActiveDeleteImages(true);
    }

    public void OnActiveDeleteImages(bool active) {

        // In delete mode the delete buttons show and the add buttons hide; leaving delete mode
        // reverses both.
        isDeleting = active;
        SetActiveMenuDelImage(active);
        SetActiveFabricDelImage(active);
    }

    private void SetActiveFabricDelImage(bool active) {
        for (int i = 0; i < fabricContent.transform.childCount; i++) {

            Transform child = fabricContent.transform.GetChild(i);
            // Every child other than the add button must have a DelBttn child.
            if (child.gameObject.tag != "AddFabricBttn") {
                Transform tempDelSubBttn = child.Find("DelBttn");
                tempDelSubBttn.gameObject.SetActive(active);
            } else {
                child.gameObject.SetActive(!active);
            }


        }

    }

    private void SetActiveMenuDelImage(bool active) {
        // Only the center menu gets delete buttons; the dialog menu is left unchanged.
        for (int i = 0; i < centerMenuContent.transform.childCount; i++) {

            Transform child = centerMenuContent.transform.GetChild(i);
            Transform tempDelSubBttn = child.Find("DelBttn");
            tempDelSubBttn.gameObject.SetActive(active);
  

        }

        if (addFabricCatBttn != null && editFabricCatBttn != null) { 
            addFabricCatBttn.SetActive(!active);
            editFabricCatBttn.SetActive(!active);
        }

    }

    public void OnSaveEditFabricCat() {

        // An empty name leaves the title unchanged.
        if(ipFabricCatEditName != null && ipFabricCatEditName.text != string.Empty) {
            AppLocalData.fmlMaterialData[currMenuID].title = ipFabricCatEditName.text;
            AppLocalData.SaveMaterialFmlData();
            LoadfabricMaterial(true);
            LoadAddFabricBttn();
        }

    }



    #endregion
}
