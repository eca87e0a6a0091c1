/*
 * Pairs a prefab with its default texture and a fabric id.
 */
using UnityEngine;
using System;

[Serializable]
public class ModelsEditorData {
	public GameObject prefab;
	public Texture2D defaultTexture;
	public int Fabricid;
}
