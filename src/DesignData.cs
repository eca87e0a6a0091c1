/*
 * Serializable design records. Each DesignData groups per-part texture and cloth-item names with
 * parallel arrays of texture scales and RGBA color channels, and DesignList wraps a list of them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DesignData {
	public int idDesign;
    public int idCategory;
    public int idModel;
	
	public string previewName;
	public string [] textures; // campo, manto, cintura, etc.
	public string [] clothItems;// nombres de los objetos que contienen las texturas
    public float[] textureScale_x;
    public float[] textureScale_y;

    public float[] colorR;
    public float[] colorG;
    public float[] colorB;
    public float[] colorA;

    public bool active;
    public int clothType;
}

[System.Serializable]
public class DesignList{
    public List<DesignData> designs = new List<DesignData>();
}
