/*
 * Serializable models, each with an integer id, a name and the ids of its cloth items.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModelData {
	public int ModelId;
	public string ModelName;
	public int[] clothItemsId;
}

[System.Serializable]
public class ModelList {
	public List<ModelData> models = new List<ModelData>();
}
