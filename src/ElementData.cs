/*
 * Serializable cloth element entries collected in ElementList; each entry carries a title, a file
 * name, transform numbers and an optional sticker image.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ElementList{
    public List<ElementData> clothElements = new List<ElementData>();
}	

[System.Serializable]
public class ElementData{
    public int elementid;
    public string title;
    public string fname;
    public bool turnBack;
    public int trunAngle;
    public int move;
    public int enlarge;

    public bool isSticker;

    public string stickerPosImage;
}
