/*
 * Serializable material entries with a title, a file name, and default and active flags, gathered
 * in MaterialFmlList.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MaterialFmlData {
	public int elementid;
	public string title;
	public string fname;
	public bool isDefault;
	public bool active;
}

[System.Serializable]
public class MaterialFmlList {
	public List<MaterialFmlData> materialFML = new List<MaterialFmlData>();
}
