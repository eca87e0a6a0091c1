/*
 * Sets the main texture scale on child renderers' materials so that a texture tiles in proportion
 * to its aspect ratio and the object's world scale. Tiling is applied on request through
 * RefreshTiling or the context menu, not every frame. Renderers tagged jinshu, zhuangrentai or
 * UnTiling are skipped, and when a clothing item id is set, only renderers under the matching
 * parent name change.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureTilingController : MonoBehaviour
{

    public Texture texture;
    public float textureToMeshZ = 2.0f;  //ratio of a texture cell to models z mesh cell
    private Vector3 prevScale = Vector3.one;
    private float prevTextureToMeshZ = -1.0f;

    public List<GameObject> list = new List<GameObject>();
    public List<int> moveidList = new List<int>();
    public List<int> movevalueList = new List<int>();
    public List<Renderer> luokouList = new List<Renderer>();



    // Use this for initialization
    void Start()
    {
        var renderers = gameObject.GetComponentsInChildren<Renderer>(true);

        if (renderers != null)
        {
            prevScale = gameObject.transform.lossyScale;

            prevTextureToMeshZ = textureToMeshZ;
        }
    }



    void Update()
    {
    }

    /// <summary>
    /// 控制面料的缩放  走单独的算法，可对接Tag 控制单独的模型缩放
    /// </summary>
    [ContextMenu("UpdateTiling")]
    void UpdateTiling()
    {
        float x = 10.0f;
        float z = 10.0f;


        if (texture != null)
        {
            // For a 512x256 texture with textureToMeshZ 2, the ratio is 4; at world scale 1, the
            // tiling becomes (10/4, 10/2) = (2.5, 5).
            float ratio = (float)texture.width / (float)texture.height * textureToMeshZ;
            var renderers = this.GetComponentsInChildren<Renderer>(true);
            if (renderers != null)
                foreach (Renderer renderer in renderers)
                {
                    if (renderer.gameObject.tag != "jinshu" && renderer.gameObject.tag != "zhuangrentai" && renderer.gameObject.tag != "UnTiling")
                    {

                        // An item id of 0 tiles every renderer not skipped by tag; any other id
                        // limits tiling to renderers whose parent is named with the internal name
                        // prefix plus that id.
                        if (AppLocalData.currClothItemId == 0)
                        {
                            foreach (var material in renderer.materials)
                            {

                                // Renderer.materials hands back per-renderer material instances,
                                // so the new scale affects this renderer and not the shared
                                // material asset.
                                material.mainTextureScale = new Vector2(x * gameObject.transform.lossyScale.x / ratio,
                                                                        z * gameObject.transform.lossyScale.z / textureToMeshZ);
                            }
                        }
                        else
                        {
                            if (renderer.gameObject.transform.parent.name == AppLocalData.modelsClothItemInternalName + AppLocalData.currClothItemId)
                            {
                                foreach (var material in renderer.materials)
                                {

                                    material.mainTextureScale = new Vector2(x * gameObject.transform.lossyScale.x / ratio,
                                                                            z * gameObject.transform.lossyScale.z / textureToMeshZ);
                                }
                            }
                        }
                    }

                }
        }




    }



    /// <summary>
    /// 面料菜单的控件手动控制缩放
    /// </summary>
    public void RefreshTiling()
    {
        // A public entry point for the fabric menu controls, since UpdateTiling itself is private.
        UpdateTiling();

    }

}
