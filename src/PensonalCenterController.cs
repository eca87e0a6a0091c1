/*
 * Shows and edits the logged-in user's personal title and content, kept in
 * AppLocalData.personalInfoDic under AppLocalData.userLoginNum. Start copies any stored entry into
 * the display text and both input fields and hooks up the edit button. That button writes the
 * inputs back, saves, and switches from the edit canvas to the center canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class PensonalCenterController : MonoBehaviour {
	[SerializeField] private Text personalInfoText;
	[SerializeField] private InputField editPersonalInfoText;
	[SerializeField] private InputField editPersonalNameText;
	[SerializeField] private Button editBtn;
	[SerializeField] private GameObject editCanvas;
	[SerializeField] private GameObject centerCanvas;

	void Start () {
		this.SetPersonalInfo();
		this.editBtn.onClick.AddListener(OnClickEditBtn);
	}

	void SetPersonalInfo() {
		string cont = string.Empty;
		string title = string.Empty;
		// With no dictionary loaded, all three fields keep the values set in the editor.
		if (null == AppLocalData.personalInfoDic) {
			return;
		} 
		if (AppLocalData.personalInfoDic.ContainsKey(AppLocalData.userLoginNum)) {
			cont = AppLocalData.personalInfoDic[AppLocalData.userLoginNum].content;
			title = AppLocalData.personalInfoDic[AppLocalData.userLoginNum].title;
			this.personalInfoText.text = cont; 
			this.editPersonalInfoText.text = cont;
			this.editPersonalNameText.text = title;
		}
	}

	void OnClickEditBtn() {
		string content = this.editPersonalInfoText.text;
		string title = this.editPersonalNameText.text;
		this.personalInfoText.text = content;
		// The first edit for a user has no entry yet, so one is created before the indexer writes
		// below.
		if (!AppLocalData.personalInfoDic.ContainsKey(AppLocalData.userLoginNum)) {
			// The id is the key the entry is read back under at the next start.
			AppLocalData.personalInfoDic.Add(AppLocalData.userLoginNum, new personalInfoData { id = AppLocalData.userLoginNum });
		}
		AppLocalData.personalInfoDic[AppLocalData.userLoginNum].content = content;
		AppLocalData.personalInfoDic[AppLocalData.userLoginNum].title = title;
		// Saving runs only after both content and title are set, so the stored entry holds both.
		AppLocalData.SavePersonalInfomation();
		this.editCanvas.SetActive(false);
		this.centerCanvas.SetActive(true);
	}
}
