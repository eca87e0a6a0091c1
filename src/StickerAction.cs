using UnityEngine;
using UnityEngine.UI;

public class StickerAction : MonoBehaviour 
{
	[SerializeField]
	private GameObject imageDel;
	[SerializeField]
	private GameObject imageDownload;
	[SerializeField]
	private GameObject imageSaved;
	[SerializeField]
	private RawImage stickerImage;

	private int stickerId;
	public int StickerId 
	{
		set { stickerId = value; }
		get { return stickerId; }
	}

	private bool isSavedLocally;
	public bool IsSavedLocally
	{
		set { isSavedLocally = value; }
		get { return isSavedLocally; }
	}

	/// <summary>
	/// Exactly one of the two icons is active: delete shows in the 我的 category or for a locally
	/// saved sticker, and download shows otherwise.
	/// </summary>
	void OnEnable()
	{
		imageDel.SetActive(AppLocalData.currStickerCateg == StickerCateg.我的 || isSavedLocally);
		imageDownload.SetActive(AppLocalData.currStickerCateg != StickerCateg.我的 && !isSavedLocally);

		// OnEnable runs again each time the item is refilled (StickRawImageController.Create): keep one listener.
		GetComponent<Button> ().onClick.RemoveAllListeners ();
		GetComponent<Button> ().onClick.AddListener (delegate  {
			OnStickerActionClick ();
		});

		imageSaved.SetActive (false);
		// A download disables the button; a refilled item takes clicks again.
		GetComponent<Button> ().enabled = true;
	}

	/// <summary>
	/// Stickers showing the delete icon post only their id. Others post the id and texture, then
	/// the button is disabled so the same download is not requested again.
	/// </summary>
	void OnStickerActionClick()
	{
		if(AppLocalData.currStickerCateg == StickerCateg.我的 || isSavedLocally)
		{
			ObserverNotificationCenter.Instance.PostNotify("DeleteSticker", new object[]{stickerId});

		}
		else
		{
			ObserverNotificationCenter.Instance.PostNotify("DownLoadSticker", new object[]{stickerId, stickerImage.texture});
			imageDownload.SetActive(false);
			transform.GetComponent<Button>().enabled = false;
			imageSaved.SetActive (true);
		}
	}
}
