using UnityEngine;

public class ManagerScreen : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Screen.dpi is 0 when unknown; float division then yields infinity, not an exception.
		float physicalScreenSize = Screen.height / Screen.dpi;
	}
}
