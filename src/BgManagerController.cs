/*
 * Lists saved and bundled background textures as buttons, previews a chosen one, and writes a
 * rendered picture to disk as a new personal background. When the scene loads, the view hides the
 * store panel and fills two content areas from the ResourcesHelper texture cache, which is keyed
 * by folder path, with one button per texture. Clicking a button hides the main canvas and shows a
 * preview canvas with that texture. Saving runs as a coroutine that encodes the picture to PNG,
 * writes it under the user save path, adds it to the cache and rebuilds the personal list.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ------------------------------------
/// Background Manager view controller.
/// </summary>
public class BgManagerController : ViewController
{
	[SerializeField]
    private GameObject personalBGContent;
	[SerializeField]
    private GameObject defaultBGContent;
	[SerializeField]
    private Button backgroundBttnPrefab;
	[SerializeField] 
	private GameObject modelStorePanel;
	[SerializeField]
	private GameObject myModelsPanel;
    [SerializeField]
    private GameObject previewBgCanvas;
	[SerializeField]
    private RawImage previewPanelBgImage;
	[SerializeField] 
	private GameObject viewMainCanvas;
    [SerializeField]
    private GameObject PanelDarkBg;
	[SerializeField]
	private InputField ipImageName;
	[SerializeField]
	private RawImage imageRenderer;





	/// <summary>
	/// Returns to the pattern chooser when that was the last active view; any other previous view
	/// leads to the main menu.
	/// </summary>
	public void CloseView()
	{
		if (sceneController.LastActiveView == ViewScenes.ChoosePatternView)
        {
			sceneController.LoadSceneView(ViewScenes.ChoosePatternView.ToString());
		}
		else
        {
			sceneController.LoadMainMenu(false);
		}
    }
	/// <summary>
	/// Hides all menus and registers this view as current before the lists are built.
	/// </summary>
	protected override void AfterSceneLoad()
	{	
		sceneController.SetActiveAllMenu(false);
		sceneController.SetCurrentView (ViewScenes.BackgroundManagerView);
		InitView ();
    }

    private void InitView()
    {
        modelStorePanel.SetActive(false);
        myModelsPanel.SetActive(true);
        LoadPersonalBG();
        LoadDefaultBG();
    }



	/// <summary>
	/// Records this view as the last active one before the scene goes away.
	/// </summary>
	protected override void BeforeSceneUnload()
	{
		sceneController.SetLastActiveView (ViewScenes.BackgroundManagerView);
	}

    /// <summary>
    /// Loads the personal background images
    /// </summary>
    private void LoadPersonalBG()
    {
        if (personalBGContent != null)
        {
            // Rebuilt after each save, so the old buttons go first.
            foreach (Transform child in personalBGContent.transform)
                Destroy(child.gameObject);
            // Only textures already cached under the save path get buttons; nothing here reads the
            // folder from disk.
            InstantiateBttn(personalBGContent, AppLocalData.userBackgroundSavePath);
        }
    }

    private void OnBackgroundImageClick(Texture2D bgImage)
    {
        if (previewBgCanvas != null && previewPanelBgImage != null)
        {
            previewPanelBgImage.texture = bgImage;
            viewMainCanvas.SetActive(false);
            previewBgCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// Loads the default background images
    /// </summary>
    private void LoadDefaultBG()
    {
        if (defaultBGContent != null)
        {
            // The default textures are cached under this same path string, which InstantiateBttn
            // then uses as its lookup key.
            string resourcePath = "background/default";
            ResourcesHelper.LoadAllResourseTexture(resourcePath);
            InstantiateBttn(defaultBGContent, resourcePath);
        }
    }

    private void InstantiateBttn(GameObject parent, string path)
    {   
        // If the prefab is unset or the path has no cache entry, no buttons are made and the
        // content area stays empty.
        if (backgroundBttnPrefab != null && ResourcesHelper.userTexturesList.ContainsKey(path))
        {
            foreach (var t in ResourcesHelper.userTexturesList[path].textures.Values)
            {
                Button bttn = Instantiate(backgroundBttnPrefab);
                bttn.transform.SetParent(parent.transform);
                // SetParent keeps the world transform by default, so the local scale is reset to
                // one after the button joins the canvas hierarchy.
                bttn.transform.localScale = Vector3.one;
                bttn.GetComponentInChildren<RawImage>().texture = t;
                bttn.GetComponentInChildren<Text>().text = t.name;
                // The foreach variable is fresh on each pass, so each listener previews its own
                // texture rather than the last one.
                bttn.onClick.AddListener(() => OnBackgroundImageClick(t));
            }

        }
    }

    public void SetActiveMainCanvasEvents(bool enable)
    {
        if (PanelDarkBg != null && viewMainCanvas != null)
        {
            // The dark panel shows while events are disabled, and turning off the GraphicRaycaster
            // stops the main canvas from taking clicks.
            PanelDarkBg.SetActive(!enable);
            viewMainCanvas.GetComponent<GraphicRaycaster>().enabled = enable;
        }
        
    }


    /// <summary>
    /// 设置当前图片为场景背景
    /// </summary>
    /// <param name="aBgImage"></param>
    public void SetBackgroundImage(RawImage aBgImage)
    {
        sceneController.ChangeBackgroundImage(aBgImage.texture);
    }


    /// <summary>
    /// 保存当前图片
    /// </summary>
	public void OnPressSavePicture()
    {
        string end = System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        // An empty name field falls back to "bg_" followed by the current time in
        // year-month-day_hour-minute-second form.
        string filename = ipImageName.text != string.Empty ? ipImageName.text : "bg_" + end;

        StartCoroutine(SaveImage(imageRenderer, filename, AppLocalData.userBackgroundSavePath));

    }


    /// <summary>
    /// 处理保存图片的过程
    /// </summary>
	IEnumerator SaveImage(RawImage input, string afilename, string path)
    {

        // Nothing is saved while the renderer's object is inactive.
        if (input.gameObject.activeSelf)
        {
            // The texture must be a readable Texture2D for the cast and EncodeToPNG to succeed.
            // Each save caches a copy of its own, as the picture stays for the next save.
            Texture2D aImage = Instantiate((Texture2D)input.texture);
            aImage.name = afilename;
            byte[] bytes = aImage.EncodeToPNG();
            // The PNG bytes are taken first, and the file write and cache update run only after
            // the end of the frame.
            yield return new WaitForEndOfFrame();
            string filename = Path.Combine(path, afilename+".png");

            try
            {
                // A failure in creating the folder, writing the file or updating the cache is
                // logged, and any step after the failing one is skipped.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                File.WriteAllBytes(filename, bytes);
                ResourcesHelper.AddUserTexture(path, aImage);
                LoadPersonalBG();
            }
            catch (System.Exception e)
            {
                Debug.LogError("IEnumerator SaveImage: " + e);
            }
        }


    }



}
