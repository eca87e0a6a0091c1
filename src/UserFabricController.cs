using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One fabric button in the pattern view (userFabricBttnPrefab). Setting t shows the fabric; a
/// click loads the fabric and its LuoKou picture and posts "ChangeCurrentModel"(fabric, luoKou).
/// </summary>
public class UserFabricController : MonoBehaviour
{
    [SerializeField] private RawImage fabricImg;
    [SerializeField] private Text nameText;
    private FabricInfoList info;

    public FabricInfoList t
    {
        get { return info; }
        set
        {
            info = value;
            nameText.text = info.name;
            Player.Instance.LoadFabricTexture(info, (tex) =>
            {
                // The button may be gone when the picture arrives.
                if (fabricImg != null)
                {
                    fabricImg.texture = tex;
                }
            });
        }
    }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClickFabric);
    }

    private void OnClickFabric()
    {
        Player.Instance.LoadFabricTexture(info, (tex) =>
        {
            string luoKouUrl = Player.Instance.GetLuokouTexture(info.name);
            if (luoKouUrl == string.Empty)
            {
                // Without a LuoKou picture the trim takes the fabric itself.
                ObserverNotificationCenter.Instance.PostNotify("ChangeCurrentModel", tex, tex);
                return;
            }
            string md5 = CacheImage.GetMD5WithString(ref luoKouUrl);
            CacheImage.Cache(Player.Instance, (luoKou) =>
            {
                ObserverNotificationCenter.Instance.PostNotify("ChangeCurrentModel", tex, luoKou);
            }, luoKouUrl).DownLoad(luoKouUrl, md5);
        });
    }
}
