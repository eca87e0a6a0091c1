/*
 * Picks an image file and shows it. The button handler opens the native Windows open-file dialog
 * through WindowDll instead of the Unimgpicker. When a file is chosen, its path goes to a
 * coroutine that loads it from a file URL and fills the RawImage. The add button is hidden after
 * the dialog closes.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine.UI;


namespace Kakera
{
	/**
	 * Scene in the demo that shows the Unimgpicker plugin
	 */
	public class PickerController : MonoBehaviour
	{
		[SerializeField]
		Unimgpicker imagePicker;

		[SerializeField]
		RawImage imageRenderer;

		[SerializeField]
		Button imageAddButton;

		private string savedFileName;

		public void OnPressShowPicker() {
			EnterImage();

		}
		void Awake()
		{
			// Overwrites the serialized reference, so it relies on Unimgpicker's Awake having set
			// Instance before this one runs.
			imagePicker = Unimgpicker.Instance;
		}

		private IEnumerator LoadImage(string path, RawImage output)
		{
			var url = "file://" + path;
			var www = new WWW(url);
			yield return www;
			var texture = www.texture;
			// A failed load is logged, but the texture is still assigned and the image shown.
			if (texture == null)
			{
				Debug.LogError("Failed to load texture url:" + url);
			}
			output.texture = texture;
			output.gameObject.SetActive(true);
		}

		void EnterImage()
		{
			OpenFileName ofn = new OpenFileName ();
			// The dialog reads structSize from the struct, so it must match the unmanaged layout's
			// size.
			ofn.structSize = Marshal.SizeOf(ofn);
			// Pairs of display text and pattern, each ended by a NUL, with an extra NUL closing
			// the list.
			ofn.filter = "All Files\0*.*\0\0";
			// A 256-character buffer that the dialog overwrites with the chosen path; maxFile
			// tells it the capacity.
			ofn.file = new string(new char[256]);
			ofn.maxFile = ofn.file.Length;
			ofn.fileTitle = new string(new char[64]);
			ofn.maxFileTitle = ofn.fileTitle.Length;
			ofn.initialDir = Application.dataPath;//默认路径
			ofn.title = "Open Project";
			ofn.defExt = "JPG";//显示文件的类型
			// One file only: with several, the buffer would start with the folder alone.
			ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;//OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST|OFN_NOCHANGEDIR
			if (WindowDll.GetOpenFileName(ofn))
			{
				StartCoroutine(LoadImage(ofn.file, imageRenderer));
			}

			imageAddButton.gameObject.SetActive(false);
		}
	}
}
