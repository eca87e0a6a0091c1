using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// App-wide services: picture downloads and caches, the fabric catalogue, likes, the cart and
/// order lists, the head-photo file and small helpers.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance;

    // Aspect (width / height) the screens are laid out for: a 9:16 portrait phone.
    private const float DesignAspect = 9f / 16f;

    public bool isiPad;

    /// <summary>
    /// Downloaded pictures keyed by URL (shows, cart and order items, size charts, head photos).
    /// </summary>
    public IDictionary<string, Texture2D> OrderModelDic = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Parts of the design being loaded whose texture is on its way: part name → texture name.
    /// </summary>
    public Dictionary<string, string> dic = new Dictionary<string, string>();

    // Cache file name of the head photo ("picture<phone>.png", also its PlayerPrefs key) and its path.
    public string headPhoto = string.Empty;
    public string HeadPath = string.Empty;

    public List<ShoppingCarInfoData> shoppingCarList = new List<ShoppingCarInfoData>();

    // Order tabs: 0 all orders, 1 unpaid orders.
    public IDictionary<int, List<OrderInfo>> orderInfoDic = new Dictionary<int, List<OrderInfo>>
    {
        { 0, new List<OrderInfo>() },
        { 1, new List<OrderInfo>() }
    };
    public int OrderIndex;
    // Order chosen for payment on its card.
    public int payId;

    // Fabric textures already downloaded, keyed by fabric name.
    private Dictionary<string, Texture2D> fabricTextures = new Dictionary<string, Texture2D>();
    private bool isFabricLoaded;

    private void Awake()
    {
        Instance = this;
        isiPad = (float)Screen.width / Screen.height > 0.7f;
    }

    #region 屏幕适配
    /// <summary>
    /// Keeps the 9:16 picture: wider screens (iPad) get bars left and right, taller ones top and
    /// bottom. Calling it again gives the same rect.
    /// </summary>
    public void FitCamera(Camera c)
    {
        float aspect = (float)Screen.width / Screen.height;
        if (aspect > DesignAspect)
        {
            float w = DesignAspect / aspect;
            c.rect = new Rect((1 - w) / 2, 0, w, 1);
        }
        else
        {
            float h = aspect / DesignAspect;
            c.rect = new Rect(0, (1 - h) / 2, 1, h);
        }
    }
    #endregion

    #region 文件
    public byte[] ReadFile(string path)
    {
        return File.ReadAllBytes(path);
    }

    /// <summary>
    /// A writable folder per platform (created if missing) combined with the file name, as
    /// AppLocalData does for its Json folder.
    /// </summary>
    public string PathForFile(string fileName, string folder)
    {
        string path;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path = Application.persistentDataPath.Substring(0, Application.persistentDataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            path = Path.Combine(Path.Combine(path, "Documents"), folder);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            path = Application.persistentDataPath;
            path = Path.Combine(path.Substring(0, path.LastIndexOf('/')), folder);
        }
        else
        {
            path = Application.dataPath;
            path = Path.Combine(path.Substring(0, path.LastIndexOf('/')), folder);
        }
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return Path.Combine(path, fileName);
    }

    /// <summary>
    /// A picture file from disk, or null when it does not exist.
    /// </summary>
    public Texture2D GetNativeFile(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D t = new Texture2D(2, 2);
        t.LoadImage(File.ReadAllBytes(path));
        t.name = Path.GetFileNameWithoutExtension(path);
        return t;
    }
    #endregion

    #region 工具
    /// <summary>
    /// The [Description] text of an enum value, e.g. ClothType.TShirt → "T恤".
    /// </summary>
    public static string GetEnumDescription(Enum value)
    {
        FieldInfo field = value.GetType().GetField(value.ToString());
        DescriptionAttribute attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
        return attr == null ? value.ToString() : attr.Description;
    }

    /// <summary>
    /// A millisecond timestamp since 1970 (as text) in local time.
    /// </summary>
    public DateTime GetDateTime(string timeStamp)
    {
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Four more zeros turn milliseconds into 100-ns ticks.
        long lTime = long.Parse(timeStamp + "0000");
        return start.Add(new TimeSpan(lTime));
    }
    #endregion

    #region 网络图片
    /// <summary>
    /// Shows the picture at url (downloaded once, then from OrderModelDic). An empty url leaves the
    /// image as it is. isChangeRect keeps the image width and sets the height to the picture's
    /// aspect (size charts).
    /// </summary>
    public void SetUrlPicture(string url, RawImage target, bool isChangeRect = false)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        url = url.Replace("http:", "https:");
        if (OrderModelDic.ContainsKey(url))
        {
            SetPicture(OrderModelDic[url], target, isChangeRect);
        }
        else
        {
            StartCoroutine(DownLoadPicture(url, target, isChangeRect));
        }
    }

    private IEnumerator DownLoadPicture(string url, RawImage target, bool isChangeRect)
    {
        UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.LogError("SetUrlPicture: " + webRequest.error + " " + url);
            yield break;
        }
        Texture2D texture = ((DownloadHandlerTexture)webRequest.downloadHandler).texture;
        OrderModelDic[url] = texture;
        // The screen showing it may have been closed meanwhile.
        if (target != null)
        {
            SetPicture(texture, target, isChangeRect);
        }
    }

    private void SetPicture(Texture2D texture, RawImage target, bool isChangeRect)
    {
        target.texture = texture;
        if (isChangeRect)
        {
            RectTransform rect = target.GetComponent<RectTransform>();
            float width = rect.sizeDelta.x;
            rect.sizeDelta = new Vector2(width, width * texture.height / texture.width);
        }
    }
    #endregion

    #region 点赞
    /// <summary>
    /// Toggles the viewer's like on a show (Theme), comment or reply. The caller has already
    /// flipped its icon and count.
    /// </summary>
    public void ClickPraiseBtn(int targetId, PraiseType type, int targetUserId)
    {
        StartCoroutine(SendPraise(targetId, type, targetUserId));
    }

    private IEnumerator SendPraise(int targetId, PraiseType type, int targetUserId)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("type", (int)type);
        formData.AddField("targetId", targetId);
        formData.AddField("targetUserId", targetUserId);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.ClickPraise, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(SendPraise(targetId, type, targetUserId)), false);
            yield break;
        }
        // The reply is not read: the caller already shows the new state.
    }
    #endregion

    #region 订单
    /// <summary>
    /// Loads the user's orders into orderInfoDic (0 all, 1 unpaid), then runs onLoaded.
    /// </summary>
    public void GetOrderList(UnityAction onLoaded)
    {
        StartCoroutine(LoadOrderList(onLoaded));
    }

    private IEnumerator LoadOrderList(UnityAction onLoaded)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.orderListURL, formData);
        yield return webRequest.SendWebRequest();
        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(LoadOrderList(onLoaded)), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            OrderInfoList data = new OrderInfoList();
            JsonUtility.FromJsonOverwrite(webRequest.downloadHandler.text, data);
            if (data.status != 0 || data.result == null)
            {
                UIManager.Instance.OpenTipsUI("获取信息失败，请重新登录");
                yield break;
            }
            orderInfoDic[0] = data.result;
            orderInfoDic[1] = data.result.FindAll(o => o.whetherPayment == 0);
            onLoaded();
        }
    }
    #endregion

    #region 面料
    /// <summary>
    /// Loads the fabric catalogue once (kept in AppLocalData.fabricData and fabricData.json), then
    /// runs onLoaded. A failed reply keeps the last saved catalogue.
    /// </summary>
    public void GetFabricInfo(UnityAction onLoaded)
    {
        if (isFabricLoaded)
        {
            onLoaded();
            return;
        }
        StartCoroutine(LoadFabricInfo(onLoaded));
    }

    private IEnumerator LoadFabricInfo(UnityAction onLoaded)
    {
        WWWForm formData = new WWWForm();
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.FabricInfoList, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => StartCoroutine(LoadFabricInfo(onLoaded)), false);
            yield break;
        }
        if (webRequest.responseCode == 200)
        {
            FabricInfo data = new FabricInfo();
            JsonUtility.FromJsonOverwrite(webRequest.downloadHandler.text, data);
            if (data.status == 0 && data.result != null)
            {
                AppLocalData.fabricData.fabrics = data.result;
                AppLocalData.SaveFabricData();
                isFabricLoaded = true;
            }
            else
            {
                Debug.LogError("FabricInfoList: " + data.msg);
            }
            onLoaded();
        }
    }

    /// <summary>
    /// The catalogue entry of a fabric texture name, or null.
    /// </summary>
    private FabricInfoList GetFabric(string fabricName)
    {
        return AppLocalData.fabricData.fabrics.Find(f => f.name == fabricName);
    }

    /// <summary>
    /// Fabrics of one category (class1 = "fml&lt;N&gt;") that fit the ClothType name: class2 lists
    /// the fitting ClothType names separated by commas, empty for all.
    /// </summary>
    public List<FabricInfoList> GetModeFabric(string fmlName, string clothTypeName)
    {
        return AppLocalData.fabricData.fabrics.FindAll(f => f.class1 == fmlName
            && (string.IsNullOrEmpty(f.class2) || Array.IndexOf(f.class2.Split(','), clothTypeName) >= 0));
    }

    /// <summary>
    /// Server id of the fabric, sent as shellFabricId; 0 for a texture that is not in the catalogue.
    /// </summary>
    public int GetshellFabricId(string fabricName)
    {
        FabricInfoList f = GetFabric(fabricName);
        return f == null ? 0 : f.id;
    }

    /// <summary>
    /// URL of the LuoKou (ribbed trim) picture that goes with a fabric (message), or string.Empty.
    /// </summary>
    public string GetLuokouTexture(string fabricTextureName)
    {
        FabricInfoList f = GetFabric(fabricTextureName);
        return f == null || string.IsNullOrEmpty(f.message) ? string.Empty : f.message;
    }

    public bool IsLoadFabric(string textureName)
    {
        return GetFabric(textureName) != null;
    }

    /// <summary>
    /// The fabric picture (shellFabric URL, kept on disk by CacheImage), named after the fabric.
    /// </summary>
    public void LoadFabricTexture(FabricInfoList fabric, Action<Texture2D> onLoaded)
    {
        Texture2D t;
        if (fabricTextures.TryGetValue(fabric.name, out t))
        {
            onLoaded(t);
            return;
        }
        string url = fabric.shellFabric;
        string md5 = CacheImage.GetMD5WithString(ref url);
        CacheImage.Cache(this, (tex) =>
        {
            tex.name = fabric.name;
            fabricTextures[fabric.name] = tex;
            onLoaded(tex);
        }, url).DownLoad(url, md5);
    }

    /// <summary>
    /// A texture of a saved design that is not a server fabric: a user picture, or the current
    /// model's default fabric. Null when neither has that name.
    /// </summary>
    private Texture2D GetLocalTexture(string textureName)
    {
        Texture2D t = ResourcesHelper.GetUserTexture(textureName);
        if (t == null)
        {
            ModelsManager modelsManager = FindObjectOfType<ModelsManager>();
            Texture2D defaultTexture = modelsManager.models[AppLocalData.currModelId].defaultTexture;
            if (defaultTexture != null && defaultTexture.name == textureName)
            {
                t = defaultTexture;
            }
        }
        return t;
    }

    /// <summary>
    /// Puts the main fabric of a saved design on the model ("ChangeTexture").
    /// </summary>
    public void GetTexture(string textureName)
    {
        FabricInfoList fabric = GetFabric(textureName);
        if (fabric != null)
        {
            LoadFabricTexture(fabric, (t) => ObserverNotificationCenter.Instance.PostNotify("ChangeTexture", t));
            return;
        }
        Texture2D local = GetLocalTexture(textureName);
        if (local != null)
        {
            ObserverNotificationCenter.Instance.PostNotify("ChangeTexture", local);
        }
    }

    public void ClearClothDic()
    {
        dic.Clear();
    }

    /// <summary>
    /// Puts the saved texture on one part of a design ("SetmodelRenders"). Parts whose texture is
    /// not known keep the model's own material and are not counted in dic.
    /// </summary>
    public void LoadDesginFabric(string textureName, string clothItemName)
    {
        FabricInfoList fabric = GetFabric(textureName);
        if (fabric != null)
        {
            dic[clothItemName] = textureName;
            LoadFabricTexture(fabric, (t) => ObserverNotificationCenter.Instance.PostNotify("SetmodelRenders", clothItemName, t));
            return;
        }
        Texture2D local = GetLocalTexture(textureName);
        if (local != null)
        {
            dic[clothItemName] = textureName;
            ObserverNotificationCenter.Instance.PostNotify("SetmodelRenders", clothItemName, local);
        }
    }
    #endregion
}
