/*
 * Component that holds a StickerCateg value through a plain property with no extra logic.
 */
using UnityEngine;

public class StickerMenuData : MonoBehaviour {

    private StickerCateg stickerMenuId;

    public StickerCateg StickerMenuId
    {
        set
        {
            this.stickerMenuId = value;
        }
        get
        {
            return this.stickerMenuId;
        }
    }
}
