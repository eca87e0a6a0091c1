/*
 * Logs that the picker is unsupported, then sends OnFailure to the "Unimgpicker" object, if there
 * is one, so its Failed event fires.
 */
using UnityEngine;

namespace Kakera
{
    class PickerUnsupported : IPicker
    {
		public void Show(string title, string outputFileName, int maxSize) {
			var msg = "Unimgpicker is not supported on this platform.";
			Debug.LogError(msg);
			var go = GameObject.Find("Unimgpicker");
			if (go != null)
				go.SendMessage("OnFailure", msg);
		}
    }
}
