using UnityEngine;

namespace Kakera
{
	/**
	 * MonoBehaviour. Add this to your Scene. Set the GameObject name to 'Unimgpicker'.
	 */
	public class Unimgpicker : MonoBehaviour
	{
		public static Unimgpicker Instance;

		public delegate void ImageDelegate(string path);

		public delegate void ErrorDelegate(string message);

		public event ImageDelegate Completed;

		public event ErrorDelegate Failed;

		/// <summary>
		/// The Android picker is used on every platform.
		/// </summary>
		IPicker picker = new PickerAndroid();

		void Awake()
		{
			Unimgpicker.Instance = this;
		}

		public void Show(string title, string outputFileName, int maxSize) {
			picker.Show(title, outputFileName, maxSize);
		}

		/**
		 * Call from plugin when a picture is picked. File wil be saved to the path specified in the Show method
		 */
		void OnComplete(string path) {
			// Copying the event to a local keeps a handler that unsubscribes between the check and
			// the call from causing a null call.
			var handler = Completed;
			if (handler != null)
				handler(path);
		}

		/**
		 * Call from plugin when something went wrong
		 */
		void OnFailure(string message) {
			// With no subscriber, the failure message is dropped without logging.
			var handler = Failed;
			if (handler != null)
			{
				handler(message);
				Debug.LogError("error");
			}

		}
	}
}
