/*
 * Lets the user pick a clothing model within a category. Sprites loaded from the category's
 * resource path become buttons, and choosing one shows it as the preview and records an id parsed
 * from the sprite name. The first sprite of a category is chosen as soon as the list loads. The
 * category and model start from AppLocalData, and OnLoadPatternView writes the choice back and
 * loads the pattern view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class ChooseClothesController : ViewController {

	public GameObject modelsCenterContent;

	public Button modelCenterPrefab;

	public GameObject nextButton;

	public Image modelSelected;

	public Image[] leftMenuImageSelected;
	public Text[] leftMenuText;

	int currCategory;
	int currModelId;

	protected override void AfterSceneLoad()
	{
		// After the scene loads, the sub menu is hidden and this view is registered as current
		// before it is built.
		sceneController.SetActiveSubMenu (false);
		sceneController.SetCurrentView (ViewScenes.ChooseClothesView);
		InitView ();
	}

	protected override void BeforeSceneUnload()
	{
		// Before unloading, the model is hidden and this view is recorded as the last active one.
		modelsManager.SetActiveModel (false);
		sceneController.SetLastActiveView (ViewScenes.ChooseClothesView);
	}

	private void InitView()
	{
		//对于左侧更新.
		UnSelectLeftMenuImage();
		// Set before the list, so its default first selection replaces the stored model id.
		currCategory = AppLocalData.currCategoryId;
		currModelId = AppLocalData.currModelId;
		LoadCategoryModelImagesBttn (AppLocalData.currCategoryId);
		// The menu highlights are indexed by category id, so both arrays must follow category
		// order.
		leftMenuImageSelected [AppLocalData.currCategoryId].enabled = true;
		leftMenuText [AppLocalData.currCategoryId].color = Color.white;
	}

	private void UnSelectLeftMenuImage()
	{
		if (leftMenuImageSelected.Length > 0) 
		{
			foreach(Image img in leftMenuImageSelected)
			{
				img.enabled = false;
			}
		}
	}

	public void ActiveSelectedMenuImage(Image aimage)
	{
		UnSelectLeftMenuImage ();
		aimage.enabled = true;
	}

	public void ActiveSelectedMenuText(Text aText)
	{
		UnSelectLeftMenuText ();
		aText.color = Color.white;
	}

	private void UnSelectLeftMenuText()
	{
		if (leftMenuText.Length > 0) 
		{
			foreach(Text txt in leftMenuText)
			{
				txt.color = Color.black;
			}
		}
	}

	public void CloseView()
	{
		sceneController.LoadMainMenu (false);
	}


	public void OnLoadPatternView()
	{
		AppLocalData.currCategoryId = currCategory;
        // A model id of -1 is stored as 0.
        if (currModelId == -1)
        {
            AppLocalData.currModelId = 0;
        }
        else
        {
            AppLocalData.currModelId = currModelId;
        }

		//查询出之前的造型数据集合
		AppLocalData.currDesignId = AppLocalData.designData.Count;
		AppLocalData.currClothItemId = 0;

		sceneController.LoadSceneView(ViewScenes.ChoosePatternView.ToString());
	}

	#region 事件方法
	/// <summary>
	/// Loads the category model images bttn.load various genders of clothing
	/// </summary>
	/// <param name="catId">Cat identifier.</param>
	public void LoadCategoryModelImagesBttn(int catId)
	{
		if (modelCenterPrefab != null && modelsCenterContent != null) 
		{
			// The next button stays hidden until a model is selected.
			SetNextButtonActive(false);

			string catpath = string.Format ("pinlei/{0}/", catId);
			ResourcesHelper.LoadAllResourseSprite (catpath);

			// Old buttons are removed and the preview hidden before the new buttons are made.
			ClearCategoryModelImagesBttn ();
			if (ResourcesHelper.spritesList [catpath].sprites.Count > 0) 
			{

				int n = 0;

				foreach (KeyValuePair<string, Sprite> kvp in ResourcesHelper.spritesList[catpath].sprites) 
				{
					// The first sprite is selected at once, which enables the preview and the next
					// button.
					if (n == 0) 
					{
						OnSelectedCategoryModel (kvp.Value.name, catId);
					}
					Button mbg = Instantiate (modelCenterPrefab);
					mbg.transform.SetParent (modelsCenterContent.transform);
					mbg.transform.localScale = Vector3.one;
					mbg.GetComponent<Image> ().sprite = kvp.Value;

					// Each listener keeps the sprite and category of its own iteration.
					mbg.onClick.AddListener (delegate()
					{
						OnSelectedCategoryModel (kvp.Value.name, catId);

					});

					n++;

				}
			}
			// The category is recorded even when it has no sprites.
			currCategory = catId;
		}
	}
	#endregion

	#region 方法实现
	/// <summary>选中当前的图片
	/// Content the on selected category model and values to UI.
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="catId">Cat identifier.</param>
	void OnSelectedCategoryModel(string value, int catId)
	{
		if (modelSelected != null) 
		{			
			string catpath = string.Format ("pinlei/{0}/", catId);
			// Only a name present in the loaded sprites is accepted.
			if (ResourcesHelper.spritesList [catpath].sprites.ContainsKey(value)) 
			{
				modelSelected.enabled = true;
				SetNextButtonActive (true);
				modelSelected.sprite = ResourcesHelper.spritesList [catpath].sprites [value];

				try
				{
					// The model id is the sprite name read as an integer; a name that does not
					// parse is logged and the previous id is kept.
					currModelId =  System.Convert.ToInt32(value);
				}
				catch(Exception ex)
				{
					Debug.Log (ex.ToString());
				}
			}
		}
	}

	/// <summary>清除图片
	/// Clears the category model images bttn.
	/// </summary>
	void ClearCategoryModelImagesBttn()
	{
		foreach (Transform child in modelsCenterContent.transform)
		{
			// Destroy takes effect at the end of the frame, so the old children are gone only
			// after this frame.
			Destroy(child.gameObject);
		}
		modelSelected.enabled = false;
	}

	/// <summary>
	/// Sets the next button active.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	void SetNextButtonActive(bool active)
	{
		if (nextButton != null) 
		{
			nextButton.SetActive (active);
		}
	}
	#endregion
}
