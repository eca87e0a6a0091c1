/*
 * Component that stores an integer menu id on its GameObject.
 */
using UnityEngine;

public class FabricCatData : MonoBehaviour {
	public int menuId;
}
