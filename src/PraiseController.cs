/*
 * Hides the praise object while this component is enabled and shows it when disabled.
 */
using UnityEngine;

public class PraiseController : MonoBehaviour {
	[SerializeField] private GameObject praise;

	void OnEnable() {
		this.praise.SetActive(false);
	}

	void OnDisable() {
		this.praise.SetActive(true);
	}
}
