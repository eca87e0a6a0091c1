/*
 * Holds the app's shared state in static fields and loads it at startup. JSON lists for
 * categories, cloth elements, designs, fabric materials, default textures and models are read
 * either from the read-only streaming assets folder or from a writable per-platform folder chosen
 * by PathForFile, and each list is copied into a dictionary keyed by its id. Awake writes starter
 * files on the first run and then loads everything in a fixed order. Start resets the current
 * selection, loads saved user textures and starts web requests for YinHuaPrice and per-model
 * server info. Other code edits the dictionaries and then calls the matching Save method, which
 * rebuilds the wrapper list and writes it back as indented JSON; the small serializable classes
 * mirror file and server JSON for JsonUtility, which matches fields to keys by name.
 */
using LitJson;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
/// <summary>
/// Filled by JsonUtility from category.json. The id becomes the key in AppLocalData.categoryData,
/// so ids must be unique across the file.
/// </summary>
[System.Serializable]
public class CategoryData
{
    public int id;                    // 分类ID
    public string fname;              // 文件夹名称
    public string title;              // 分类名称
    public int[] elements;            // 分类元素列表ID

    public CategoryData()
    {
    }
}

/// <summary>
/// Wrapper class, because JsonUtility parses only a JSON object at top level. The field name
/// category must match the array key in the file.
/// </summary>
[System.Serializable]
public class CategoryList
{
    // 分类列表
    public List<CategoryData> category = new List<CategoryData>();
}
/// <summary>
/// One reply record from the server. JsonUtility matches each field to a JSON key by its exact
/// name, so renaming a field drops that value silently.
/// </summary>
[System.Serializable]
public class CommentCommentData
{
    /// <summary>
    /// 评论评论列表中字段
    /// toUserModel,userModel: 用户信息,
    /// commont: "评论评论",
    /// comments: 0,
    /// createTime: 1522404144000,
    /// praise: 0,
    /// thumbUp: 0,
    /// status: 1,
    /// showUserId: 32,
    /// buyersShowId: 45,
    /// toUserId: 32,
    /// buyersShowCommentCommentId: 1,
    /// buyersShowCommentId: 18,
    /// userId: 32,
    /// id: 2,
    /// type: 1
    /// </summary>

    public ServerUserData toUserModel;
    public ServerUserData userModel;
    public string comment;/// 默认评论
    public int comments;  /// 已经评论数
    public string createTime;
    public int id;       /// 评论的id
    public int praise;
    public int thumbUp; /// 默认为0

    public int status;  
    public int showUserId;
    public int buyersShowId;

    public int toUserId;
    public int buyersShowCommentCommentId;
    public int buyersShowCommentId;

    public int userId;
    public int type;

}
/// <summary>
/// Paging envelope around a list of replies, read field by field from the server response.
/// </summary>
[System.Serializable]
public class CommentCommentDataList
{
     public int endRow;
     public int firstPage;
     public bool hasNextPage;
     public bool hasPreviousPage;

     public int lastPage;
     public List<CommentCommentData> list;
     public int total;
}
/// <summary>
/// Top-level response shape: a status code plus the paged reply result.
/// </summary>
[System.Serializable]
public class CommentCommentInfoData
{
    public int status;
    public CommentCommentDataList result;
}
/// <summary>
/// Response shape for a single reply record.
/// </summary>
[System.Serializable]
public class ReplyCommentCommentData
{
    public int status;
    public CommentCommentData result;
}
/// <summary>
/// Has most of the fields of CommentCommentData but no toUser, toUserId or type fields, and carries
/// one nested reply record.
/// </summary>
[System.Serializable]
public class CommentData
{
    /// <summary>
    /// 评论列表中字段
    /// 个人信息：userModel
    /// 默认评论列表：commont: 评论ID,
    /// 默认显示条数：comments: 0,
    /// 创建时间：createTime: 1522218617000,
    /// 点赞次数：praise: 0, 
    /// 点赞次数: thumbUp: 0,默认为0
    /// 删除状态：status: 1,
    /// 用户邮箱：showUserId: 3,
    /// 顾客id：buyersShowId: 17, 
    /// 会员id: userId: 3, 
    /// 属于哪个评论id: buyersShowCommentId:18, 
    /// 唯一id: id: 1, 
    /// 评论类型：type: 1
    /// </summary>

    public ServerUserData userModel;
    public string comment;/// 默认评论
    public int comments;  /// 已经评论数
    public string createTime;
    public int id;       /// 评论的id
    public int praise;
    public int thumbUp; /// 默认为0

    public int status;  
    public int showUserId;
    public int buyersShowId;

    public int userId;

    /// <summary>
    /// Nested reply of the reply type. It starts as null, and FromJsonOverwrite keeps that null
    /// when the key is absent from the response.
    /// </summary>
    public CommentCommentData firstCustomizationAppBuyersShowCommentComment = null;

}
[System.Serializable]
public class CommentDataList
{
     public int endRow;
     public int firstPage;
     public bool hasNextPage;
     public bool hasPreviousPage;

     public int lastPage;
     public List<CommentData> list;
     public int total;
}
[System.Serializable]
public class CommentInfoData
{
    public int status;
    public CommentDataList result;
}
[System.Serializable]
public class ReplyCommentData
{
    public int status;
    public CommentData result;
}
/// <summary>
/// Response shape read by GetYinHuaPrice, which uses only status and result.decimal1.
/// </summary>
[System.Serializable]
public class ConfigValueData
{
    public string action;
    public string e_msg;
    public string msg;
    public ConfigValue result;
    public int status;
}

[System.Serializable]
public class ConfigValue
{
    /// <summary>
    /// Kept as text. GetYinHuaPrice converts it with Convert.ToSingle, which throws on text that is
    /// not a number.
    /// </summary>
    public string decimal1;
}
[System.Serializable]
public class DefaultTexturesData
{
    public string textureName;      // 贴图文件名
    public string textureExt;       // 贴图文件扩展名
    public string textureFolder;    // 贴图文件夹名称
    public bool active;             // 是否激活

}

/// <summary>
/// Wrapper for defaultTextures.json. Its entries are keyed by textureName in
/// AppLocalData.defaultTextureData, so duplicate names throw when the file is loaded.
/// </summary>
[System.Serializable]
public class DefaultTexturesList
{
    // 面料贴图列表
    public List<DefaultTexturesData> textures = new List<DefaultTexturesData>();
}

/// <summary>
/// Needs a SceneController on the same GameObject, because GetModelInfo finds it with GetComponent.
/// All data is static, so every instance and every scene shares it.
/// </summary>
public class AppLocalData:MonoBehaviour
{
    static string categoryDataFileName = "category.json";                  // 分类数据信息文件名
    static string elementsDataFileName = "clothElements.json";             // 元素数据信息文件名
    static string designDataFileName = "designs.json";                     // 设计数据信息文件名
    static string fmlMaterialDataFileName = "fmlMaterial.json";            // fml面料材质数据信息文件名
    static string modelDataFileName = "models.json";                       // 模型数据信息文件名
    static string dTexturesDataFileName = "defaultTextures.json";          // 面料默认贴图数据信息文件名    
    static string personalInformationTxt = "infoList.json";                 // 个人信息带默认值数据    
    static string addressInfoDataFileName = "address.json";                 // 地址信息带默认值数据    
    /// <summary>
    /// A Resources path with no extension, loaded as a TextAsset by LoadCityInfoTxt rather than
    /// read from disk.
    /// </summary>
    static string cityInfoTxt = "text/city";                          // 省市县数据   
    static string fabricDataFileName = "fabricData.json";                 // 面料数据    
    static string loginData = "login.json";                 // 登录数据    
    public static string RealmName = "https://www.shop.example";
    static CategoryList jsonCategoryData = new CategoryList();
    public static IDictionary<int, CategoryData> categoryData = new Dictionary<int, CategoryData>();
    /// <summary>
    /// Starts at 20 and is replaced by the server value once GetYinHuaPrice succeeds.
    /// </summary>
    public static float YinHuaPrice = 20;
    public static FabricData fabricData = new FabricData();

    //--------------------------------------------
    static ElementList jsonClothItems = new ElementList();
    public static IDictionary<int, ElementData> clothItemsData = new Dictionary<int, ElementData>();

    //--------------------------------------------
    static DesignList jsonDesigns = new DesignList();
    public static IDictionary<int, DesignData> designData = new Dictionary<int, DesignData>();

    //--------------------------------------------
    static MaterialFmlList jsonfmlMaterial = new MaterialFmlList();
    public static IDictionary<int, MaterialFmlData> fmlMaterialData = new Dictionary<int, MaterialFmlData>();

    //---------------颜花材质-------------------------

    static MaterialFmlList jsonyihuaMaterial = new MaterialFmlList();
    /// <summary>
    /// Declared beside the fabric tables but not filled by any loader in this class.
    /// </summary>
    public static IDictionary<int, MaterialFmlData> yihuaMaterialData = new Dictionary<int, MaterialFmlData>();


    //--------------------------------------------
    static MaterialFmlList jsonfmlDefaultMaterial = new MaterialFmlList();
    public static IDictionary<int, MaterialFmlData> fmlDefaultMaterialData = new Dictionary<int, MaterialFmlData>();

    //--------------------------------------------
    static DefaultTexturesList jsonDefaulTextures = new DefaultTexturesList();
    public static IDictionary<string, DefaultTexturesData> defaultTextureData = new Dictionary<string, DefaultTexturesData>();

    //--------------------------------------------    
    static ModelList jsonModelData = new ModelList();
    public static IDictionary<int, ModelData> modelsData = new Dictionary<int, ModelData>();

    //--------------------------------------------    
    public readonly static string modelsClothItemInternalName = "ClothItem";
    public readonly static string modelMagazineImgName = "modelMagazineImgName";

    static IChannel channel;
    /// <summary>
    /// Creates the AndroidPay channel on first access. If this getter runs before Awake, Awake
    /// finds channel already set and skips its status bar settings.
    /// </summary>
    public static IChannel Channel
    {
        get
        {
            if (channel == null)
            {
                channel = new AndroidPay();


            }
            return channel;
        }
    }

    // 当前编辑设计相关数据
    public static ClothType currClothType;
    public static int currCategoryId;              // 当前分类ID
    public static int currClothItemId;             // 当前元素ID
    public static int currModelId;                 // 当前模特ID
    public static int currDesignId;                // 当前设计ID
    public static StickerCateg currStickerCateg;     // 印花当前操作的类型
    //--------------------------------------------
    // 用户自定义贴图保存路径    
    public static string userTextureSavePath;
    // 用户自定义背景贴图保存路径
    public static string userBackgroundSavePath;
    // 用户效果图贴图保存路径
    public static string designPreviewSavePath;  
    // 用户印花保存路径
    public static string stickerSavedPath;

    // 当前选择语言
    public static string currLanguage;
    // 当前选择虚拟场景背景
    public static string currBackground;

    // 保存用户登录 账号
    public static bool saveUserLogin;
    public static string userLoginName = string.Empty;
    public static string userLoginPass= string.Empty;

    public static string userLoginNum = string.Empty;

    /// <summary>
    /// Loaded fields sharing one key scheme: the string id for personal info and the int id for
    /// addresses.
    /// </summary>
    public static int ID;

    /// 个人信息
    public static PersonalInfoList personalInfoData = new PersonalInfoList();
    public static IDictionary<string, personalInfoData> personalInfoDic = new Dictionary<string, personalInfoData>();
    /// 收货地址信息
    public static AddressList addressInfoData = new AddressList();
    public static IDictionary<int, AddressData> addressInfoDic = new Dictionary<int, AddressData>();
    /// 省市县数据
    public static List<string> provinceList = new List<string>();
    public static IDictionary<string, List<string>> cityDic = new Dictionary<string, List<string>>();

    /// <summary>
    /// A null value means a request for that model id is still in flight or came back with a
    /// non-zero status. GetModelInfo skips every id already present.
    /// </summary>
    public static IDictionary<int, ModelServerData> modelInfoDic = new Dictionary<int, ModelServerData>();
    /// <summary>
    /// Awake runs before any Start, so all dictionaries are filled before LoadInitData and the web
    /// requests use them.
    /// </summary>
    private void Awake()
    {
        userTextureSavePath = Path.Combine(Application.persistentDataPath, "textures");
        userBackgroundSavePath = Path.Combine(Application.persistentDataPath, "background");
        designPreviewSavePath = Path.Combine(Application.persistentDataPath, "designSreenShot");
        stickerSavedPath = Path.Combine(Application.persistentDataPath, "sticker");
        // The key is 0 only before the first completed Awake. Writing the designs, address, fabric
        // and login files first means the later loads find files at the writable path; on Android
        // those loads read with FileStream and would otherwise throw on a missing file.
        if (PlayerPrefs.GetInt("isLoad")==0)
        {
            Debug.LogError("0");
            SaveDesigns();
            SaveAddressInfomation();
            SaveFabricData();
            SaveLoginData();
        }
        // These loaders add to their dictionaries without clearing them first, so each may run
        // only once per session; a second call throws on the first duplicate id.
        LoadCategoryData();                         // 载入分类数据
        LoadClothItemData();                        // 载入元素数据
        LoadDesignsData();							// 载入设计数据
        // Must come before CreateDefaultFmlData, which copies from fmlDefaultMaterialData when the
        // user's fabric table is empty.
        LoadDefaultMaterialFmlData();               // 载入默认面料
        LoadMaterialFmlData();                      // 载入材质信息
        // CreateDefaultFmlData later clears this table and reloads it from the bundled file, so
        // the user copy read here does not survive Awake.
        LoadDefaultTexturesData(false);             // 载入默认材质的贴图数据
        CreateDefaultFmlData();                     // 创建默认面料fml材质
        LoadModelsData();                           // 载入模型数据              

        //--------------------------------------------------------------------------  
        loadPersonalInformationData();             // 载入个人信息数据
        loadAddressInformationData();              // 载入个地址信息数据

        LoadCityInfoTxt();              // 载入省市县数据

        loadFabricData();                          //载入面料数据

        // Status bar settings are applied only when this line creates the channel, not when the
        // Channel getter has already made it.
        if (channel == null)
        {
            channel = new AndroidPay();
            AndroidStatusBar.dimmed = false;
            AndroidStatusBar.statusBarState = AndroidStatusBar.States.TranslucentOverContent;
        }

        // Set last, so an exception earlier in Awake leaves the flag at 0 and the starter files
        // are written again on the next launch.
        PlayerPrefs.SetInt("isLoad", 1);
    }

    private void OnDestroy()
    {      
    }

    /// <summary>
    /// Takes each model prefab's id from its name and starts one request per id not yet in
    /// modelInfoDic. Also serves as the retry entry point after a failed SendModelId.
    /// </summary>
    void GetModelInfo()
    {
        SceneController sceneController = gameObject.GetComponent<SceneController>();
        List<ModelsEditorData> models = sceneController.modelsManager.models;
        for (int i = 0; i < models.Count; i++)
        {
            string name = models[i].prefab.name;
            // The first four characters of the prefab name must be digits. For a name like
            // "1024_dress" the id is 1024; a shorter or non-numeric name throws and stops the
            // loop.
            int modelId = int.Parse(name.Substring(0, 4));
            if (modelInfoDic.ContainsKey(modelId) == false)
            {
                // The null placeholder is added before the request starts, so a second call while
                // it is in flight does not request the same id again.
                modelInfoDic.Add(modelId, null);
                StartCoroutine(SendModelId(modelId));     
            }
        }   
    }

    /// <summary>
    /// When the user has no fabrics, seeds the table from the bundled defaults and saves it. In
    /// every case it then replaces defaultTextureData with the bundled texture list and writes that
    /// list to the writable path.
    /// </summary>
    private void CreateDefaultFmlData()
    {
        if (fmlMaterialData.Count == 0)
        {
            if (fmlDefaultMaterialData.Count > 0)
            {
                foreach (KeyValuePair<int, MaterialFmlData> item in fmlDefaultMaterialData)
                {
                    // Keyed by elementid, as in the source table, so later lookups by element id
                    // work the same on both tables.
                    fmlMaterialData.Add(item.Value.elementid, item.Value);
                }
            }
            SaveMaterialFmlData();
        }
        LoadDefaultTexturesData(true);              // 载入默认材质的贴图数据
        SaveDTexturesData();
    }

    void Start()
    {
        // Runs after Awake, so the save paths and fmlMaterialData that LoadInitData reads are
        // already set.
        LoadInitData();                             // 载入初始化数据  
        TranslateScene();
        GetModelInfo();
        StartCoroutine(GetYinHuaPrice());
    }

    void TranslateScene()
    {
        //语言
        Text[] texts = Resources.FindObjectsOfTypeAll<Text>();
        // FindObjectsOfTypeAll also returns inactive objects, so texts on hidden panels are
        // translated as well.
        LanguageHelper.Traslate(texts);
    }

    /// <summary>
    /// Resets the current selection and loads saved user textures. currModelId resets to -1 while
    /// the other ids reset to 0.
    /// </summary>
    public static void LoadInitData()
    {
        currCategoryId = 0;
        currClothItemId = 0;
        currModelId = -1;
        currDesignId = 0;

        ResourcesHelper.LoadAllUserTexture(userBackgroundSavePath);
        ResourcesHelper.LoadAllUserTexture(designPreviewSavePath);
        // Each fabric has its own texture folder under userTextureSavePath, named by its fname,
        // for example textures/fml3.
        foreach (KeyValuePair<int, MaterialFmlData> item in fmlMaterialData)
        {
            ResourcesHelper.LoadAllUserTexture(Path.Combine(userTextureSavePath, item.Value.fname));
        }     
    }

    /// <summary>
    /// Reads the bundled category list and indexes it by id. Nothing is added when the file is
    /// missing or empty.
    /// </summary>
    public static void LoadCategoryData()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, categoryDataFileName);
        string tempData = string.Empty;

        // On Android the streaming assets sit inside the package and File cannot read them, so the
        // file is fetched through WWW instead.
        if (Application.platform == RuntimePlatform.Android)
        {     
            Debug.LogError(filePath);
            WWW reader = new WWW(filePath);
            // Spins on the calling thread until the fetch completes, so the method returns with
            // the text already read.
            while (!reader.isDone) { } 
            tempData = reader.text;
        }
        else if (File.Exists(filePath))
        {          
            tempData = File.ReadAllText(filePath);
        }            
        
        if (tempData != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(tempData, jsonCategoryData);
            for (int i = 0; i < jsonCategoryData.category.Count; i++)
            {
                categoryData.Add(jsonCategoryData.category[i].id, jsonCategoryData.category[i]);
            }
        }
    }

    /// <summary>
    /// Same read pattern as LoadCategoryData, but for cloth elements keyed by elementid.
    /// </summary>
    public static void LoadClothItemData()
    {      
        string filePath = Path.Combine(Application.streamingAssetsPath, elementsDataFileName);
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW reader = new WWW(filePath);
            while (!reader.isDone) { } tempData = reader.text;
        }
        else if (File.Exists(filePath))
        {            
            tempData = File.ReadAllText(filePath);
        }

        if (tempData != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(tempData, jsonClothItems);
            for (int i = 0; i < jsonClothItems.clothElements.Count; i++)
            {
                clothItemsData.Add(jsonClothItems.clothElements[i].elementid, jsonClothItems.clothElements[i]);
            }
        }
    }

    /// <summary>
    /// Loads the user's fabric table. The dictionary is cleared first, so this loader, unlike the
    /// others, may be called more than once.
    /// </summary>
    void LoadMaterialFmlData()
    {
        fmlMaterialData.Clear();
        string filePath = PathForFile(fmlMaterialDataFileName, "Json");
        // Falls back to the bundled file when no saved copy exists yet. On a first run the user
        // table therefore starts as a copy of the defaults.
        if (!File.Exists(filePath)) filePath = Path.Combine(Application.streamingAssetsPath, fmlMaterialDataFileName);
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW reader = new WWW(filePath);
            while (!reader.isDone) { } tempData = reader.text;
        }
        else if (File.Exists(filePath))
        {            
            tempData = File.ReadAllText(filePath);
        }
        if (tempData != string.Empty)
        {            
       
            JsonUtility.FromJsonOverwrite(tempData, jsonfmlMaterial);
            for (int i = 0; i < jsonfmlMaterial.materialFML.Count; i++)
            {
                fmlMaterialData.Add(jsonfmlMaterial.materialFML[i].elementid, jsonfmlMaterial.materialFML[i]);
            }           
        }
    }

    void LoadDefaultTexturesData(bool loadDefaultFile)
    {
        defaultTextureData.Clear();
        // true reads the bundled list from streaming assets; false reads the user's saved copy
        // from the writable path.
        string filePath = loadDefaultFile ? Path.Combine(Application.streamingAssetsPath, dTexturesDataFileName) : PathForFile(dTexturesDataFileName, "Json");
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW reader = new WWW(filePath);
            while (!reader.isDone) { } tempData = reader.text;
        }
        else if (File.Exists(filePath))
        {          
            tempData = File.ReadAllText(filePath);
        }
        if (tempData != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(tempData, jsonDefaulTextures);
            for (int i = 0; i < jsonDefaulTextures.textures.Count; i++)
            {
                defaultTextureData.Add(jsonDefaulTextures.textures[i].textureName, jsonDefaulTextures.textures[i]);
            }           
        }
    }

    /// <summary>
    /// Always reads the bundled fabric file, never the user copy, so this table holds the shipped
    /// defaults even after the user edits fabrics.
    /// </summary>
    void LoadDefaultMaterialFmlData()
    {
        fmlDefaultMaterialData.Clear();
        string filePath = Path.Combine(Application.streamingAssetsPath, fmlMaterialDataFileName);
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW reader = new WWW(filePath);
            while (!reader.isDone) { } tempData = reader.text;
        }
        else if (File.Exists(filePath))
        {            
            tempData = File.ReadAllText(filePath);
        }

        if (tempData != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(tempData, jsonfmlDefaultMaterial);
            for (int i = 0; i < jsonfmlDefaultMaterial.materialFML.Count; i++)
            {
                fmlDefaultMaterialData.Add(jsonfmlDefaultMaterial.materialFML[i].elementid, jsonfmlDefaultMaterial.materialFML[i]);
            }
        }
    }

    /// <summary>
    /// Reads a whole file into memory. FileMode.Open throws FileNotFoundException when the file is
    /// absent, and each caller decides how to handle that.
    /// </summary>
    private byte[] ReadFile(string filePath)
    {
        //打开文件 
        FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        //把读写的位置定在文件开头 
        file.Seek(0, SeekOrigin.Begin);
        //实例化byte，用以保存待读入的数据 
        byte[] bytes = new byte[file.Length];

        //读取文件 
        file.Read(bytes, 0, bytes.Length);
        //关闭文件 
        file.Close();
        return bytes;
    }

    /// <summary>
    /// Builds a writable path for filename inside a folder named dic and creates that folder when
    /// it is missing.
    /// </summary>
    static string PathForFile(string filename, string dic)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS it drops the last five characters of persistentDataPath, cuts back to the
            // last slash, then appends Documents and dic. For "/r/app/abcdefg" that gives
            // "/r/app/Documents/Json".
            string path = Application.persistentDataPath.Substring(0, Application.persistentDataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));

            path = Path.Combine(path, "Documents");
            path = Path.Combine(path, dic);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the folder sits next to persistentDataPath, so ".../files" becomes
            // ".../Json".
            string path = Application.persistentDataPath;

            path = path.Substring(0, path.LastIndexOf('/'));
            path = Path.Combine(path, dic);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, filename);
        }
        else
        {
            // Elsewhere it uses the parent of dataPath, so "C:/Proj/Assets" becomes
            // "C:/Proj/Json".
            string path = Application.dataPath;

            path = path.Substring(0, path.LastIndexOf('/'));
            path = Path.Combine(path, dic);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, filename);
        }
    }


    #region//缓存的设计数据信息       

    /// <summary>
    /// 读取数据
    /// </summary>
    void LoadDesignsData()
    {             
        // Designs are read only from the writable path, never from streaming assets, so a first
        // run depends on SaveDesigns having written the file in Awake.
        string filePath = PathForFile(designDataFileName, "Json"); 
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                byte[] bytes = ReadFile(filePath);

                tempData = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch(System.Exception e)
            {
                // A read failure is only logged. tempData stays empty and designData stays empty,
                // and Awake goes on.
                Debug.LogError((e).ToString());
            }
        }
        else if (File.Exists(filePath))
        {
            tempData = File.ReadAllText(filePath);
        }        
        if (tempData != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(tempData, jsonDesigns);
            for (int i = 0; i < jsonDesigns.designs.Count; i++)
            {

                // Keyed by idDesign. SaveDesigns later looks entries up by index, so ids must run
                // from 0 upward with no gaps.
                designData.Add(jsonDesigns.designs[i].idDesign, jsonDesigns.designs[i]);
            }
        }
    }

    void LoadModelsData()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, modelDataFileName);
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW reader = new WWW(filePath);
            while (!reader.isDone) { } tempData = reader.text;
        }
        else if (File.Exists(filePath))
        {

            tempData = File.ReadAllText(filePath);
        }

        if (tempData != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(tempData, jsonModelData);
            for (int i = 0; i < jsonModelData.models.Count; i++)
            {
                modelsData.Add(jsonModelData.models[i].ModelId, jsonModelData.models[i]);
            }
        }
    }

    void loadPersonalInformationData()
    {
        // The saved copy if there is one, else the bundled default.
        string filePath = PathForFile(personalInformationTxt, "Json");
        if (!File.Exists(filePath)) filePath = Path.Combine(Application.streamingAssetsPath, personalInformationTxt);
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            WWW reader = new WWW(filePath);
            while (!reader.isDone) { } tempData = reader.text;
        }
        else if (File.Exists(filePath))
        {

            tempData = File.ReadAllText(filePath);
        }

        if (tempData != string.Empty)
        {
            // Overwrites the static personalInfoData in place, so any list it already held is
            // replaced by the file's list.
            JsonUtility.FromJsonOverwrite(tempData, personalInfoData);
            for (int i = 0; i < personalInfoData.infoList.Count; i++)
            {
                // Keyed by the string id. A duplicate id in the file throws here.
                personalInfoDic.Add(personalInfoData.infoList[i].id, personalInfoData.infoList[i]);
            }
        }
    }

    /// <summary>
    /// 保存个人信息数据
    /// </summary>
     public static void SavePersonalInfomation()
    {
        // Rebuilds infoList from the dictionary before writing. Entries appear in the dictionary's
        // enumeration order, which is not guaranteed to be insertion order.
        string filePath = PathForFile(personalInformationTxt, "Json");
        personalInfoData.infoList.Clear();

        foreach (KeyValuePair<string, personalInfoData> item in personalInfoDic)
        {
            personalInfoData.infoList.Add(item.Value);
        };
        string json = JsonUtility.ToJson(personalInfoData, true);
        File.WriteAllText(filePath, json);
    }
    /// <summary>
    /// Reads fabric settings into the static fabricData. There is no dictionary here, so calling it
    /// again is harmless.
    /// </summary>
    void loadFabricData()
    {             
        string filePath = PathForFile(fabricDataFileName, "Json"); 
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                byte[] bytes = ReadFile(filePath);

                tempData = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch(System.Exception)
            {
                // Rethrows, so on Android a missing file ends Awake at this step and the following
                // loaders do not run.
                throw;
            }
        }
        else if (File.Exists(filePath))
        {
            tempData = File.ReadAllText(filePath);
        }
        if (tempData != string.Empty)
        {
            // Fields absent from the JSON keep their current values in fabricData.
            JsonUtility.FromJsonOverwrite(tempData, fabricData);
        }
    }

    //login info
    void LoadLoginInfoData()
    {             
        // Restores the saved login response and logs in again with the stored name and password.
        string filePath = PathForFile(loginData, "Json"); 
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                byte[] bytes = ReadFile(filePath);

                tempData = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch(System.Exception)
            {
                throw;
            }
        }
        else if (File.Exists(filePath))
        {
            tempData = File.ReadAllText(filePath);
        }
        if (tempData != string.Empty)
        {
            // A fresh object replaces the current login data before overwriting, so no fields from
            // an earlier session carry over.
            LoginController.userServerLoginData = new ServerLoginData();
            JsonUtility.FromJsonOverwrite(tempData, LoginController.userServerLoginData);
            // Needs result and result.user in the saved JSON; a file without them throws
            // NullReferenceException here.
            LoginController.Instance.Login(LoginController.userServerLoginData.result.user.loginName, LoginController.userServerLoginData.result.user.password);
        }
    }

    /// <summary>
    /// 保存登录数据
    /// </summary>
    public static void SaveLoginData()
    {      
        // Writes whatever LoginController.userServerLoginData holds. Awake calls this on the first
        // run, before any login has happened.
        string filePath = PathForFile(loginData, "Json");
        string json = JsonUtility.ToJson(LoginController.userServerLoginData, true);
        File.WriteAllText(filePath, json);
    }

    void loadAddressInformationData()
    {             
        // Same read pattern as loadFabricData: the writable copy only, with a rethrow on Android
        // failure.
        string filePath = PathForFile(addressInfoDataFileName, "Json"); 
        string tempData = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                byte[] bytes = ReadFile(filePath);

                tempData = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch(System.Exception)
            {
                throw;
            }
        }
        else if (File.Exists(filePath))
        {
            tempData = File.ReadAllText(filePath);
        }
        if (tempData != string.Empty)
        {          
            JsonUtility.FromJsonOverwrite(tempData, addressInfoData);
            for (int i = 0; i < addressInfoData.addresses.Count; i++)
            {
                // Keyed by the address id. A duplicate id in the file throws here.
                addressInfoDic.Add(addressInfoData.addresses[i].id, addressInfoData.addresses[i]);
            }
        }       
    }

    /// <summary>
    /// 保存面料数据
    /// </summary>
    public static void SaveFabricData()
    {
        // Writes fabricData as is, with no merge against the existing file.
        string filePath = PathForFile(fabricDataFileName, "Json");

        string json = JsonUtility.ToJson(fabricData, true);
        File.WriteAllText(filePath, json);
    }
    /// <summary>
    /// 保存收货地址信息
    /// </summary>
    public static void SaveAddressInfomation()
    {
        // Rebuilds the address list from the dictionary, so addresses removed from addressInfoDic
        // disappear from the file.
        string filePath = PathForFile(addressInfoDataFileName, "Json"); 

        addressInfoData.addresses.Clear();
        foreach (KeyValuePair<int, AddressData> item in addressInfoDic)
        {
            addressInfoData.addresses.Add(item.Value);
        };

        string json = JsonUtility.ToJson(addressInfoData, true);
        File.WriteAllText(filePath, json);
    }

    /// <summary>
    /// 获取省市区数据
    /// </summary>
    void LoadCityInfoTxt()
    {
        // Each line has the form "province:city city ...". For "A:B C", provinceList gains "A" and
        // cityDic["A"] becomes the city placeholder, "B" and "C".
        string JsonText = ((TextAsset)Resources.Load(cityInfoTxt)).text;
        // Lines are split on '\n' only, so a carriage return would remain on the last city of each
        // line.
        string[] allCityStr = JsonText.Split('\n');
        // The province placeholder goes first in provinceList and maps to a list holding only
        // itself, so selecting it yields no real cities.
        provinceList.Add("请选择省份");

        List<string> tempList2 = new List<string>();
        tempList2.Add("请选择省份");

        cityDic.Add("请选择省份", tempList2);

        for (int i = 0; i < allCityStr.Length; i++)
        {
            // Every line, including the last, must contain a colon. An empty trailing line makes
            // tempStr[1] throw, and a repeated province throws on Add.
            string[] tempStr = allCityStr[i].Split(':');
            provinceList.Add(tempStr[0]);
            string[] tempCityStr = tempStr[1].Split(' ');

            List<string> tempList = new List<string>();
            tempList.Add("请选择城市");

            for (int j = 0; j < tempCityStr.Length; j++)
            {
                tempList.Add(tempCityStr[j]);
            }
            cityDic.Add(tempStr[0], tempList);
        }
    }
    #endregion
    #region//网络请求类
    /// <summary>
    /// Fetches the config value with id 2 and stores it as YinHuaPrice. Network and HTTP errors
    /// offer a retry; other response codes are ignored.
    /// </summary>
    IEnumerator GetYinHuaPrice()
    {
        WWWForm formData = new WWWForm();
        formData.AddField("id", 2);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.ConfigValue, formData);
        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", delegate
            {
                // The retry restarts this coroutine, and it can be repeated any number of times.
                StartCoroutine(GetYinHuaPrice());
            }, false);
        }
        else if (webRequest.responseCode == 200)
        {
            string jsonStr = webRequest.downloadHandler.text;
            Debug.LogError(jsonStr);
            ConfigValueData json =new ConfigValueData();
            JsonUtility.FromJsonOverwrite(jsonStr,json);              

            // Only status 0 counts as success; any other status is logged and YinHuaPrice keeps
            // its previous value.
            if (json.status == 0)
            {
                
                YinHuaPrice = System.Convert.ToSingle(json.result.decimal1);
                // Truncates to two decimals without rounding, for example 19.999 gives (int)1999.9
                // = 1999, then 19.99.
                YinHuaPrice = (int)(YinHuaPrice * 100) / 100.0f;
                // The login panel is updated only after the price has arrived, so a failed request
                // holds that step back until a retry succeeds.
                LoginController.Instance.SetLoginPanelActive(string.Empty);
            }
            else
            {
                Debug.LogError("cuowu");
            }
        }
    }


    /// <summary>
    /// Requests server info for one model id and stores it in modelInfoDic.
    /// </summary>
    IEnumerator SendModelId(int modelID)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("customizationAppModel3dSyrevikId", modelID);
        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.modelInfoUrl, formData);
        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            // Dropped, so the retry's GetModelInfo asks for it again.
            modelInfoDic.Remove(modelID);
            // The retry calls GetModelInfo, which requests every model id that is no longer in the
            // dictionary, not only this one.
            UIManager.Instance.OpenBtnTips("网络断开连接！", delegate
            {
                GetModelInfo();
            }, false);
        }
        else if (webRequest.responseCode == 200)
        {
            string jsonStr = webRequest.downloadHandler.text;
            ModelServerData json = new ModelServerData();
            JsonUtility.FromJsonOverwrite(jsonStr, json);
            // With a non-zero status the null placeholder stays in place, so GetModelInfo does not
            // ask for this id again.
            if (json.status == 0)
            {
                if (modelInfoDic.ContainsKey(modelID) == false)
                {
                    modelInfoDic.Add(modelID, json);
                }
                else
                {
                    modelInfoDic[modelID] = json;
                }
            }
            else
            {
                Debug.LogError("cuowu");
            }
        }
       
    }

    #endregion
    #region//为了保证创建的面料名称不和默认的一样     
    /// <summary>
    /// Adds a user fabric whose id is the current count. With ids 0, 1 and 2 present, the new entry
    /// gets 3 and fname "fml3"; if ids have gaps, the count can equal an existing id and Add
    /// throws.
    /// </summary>
    public static void AddFabricCat(string catName)
    {
        MaterialFmlData tempData = new MaterialFmlData();
        tempData.title = catName;
        tempData.elementid = AppLocalData.fmlMaterialData.Count;
        tempData.fname = "fml" + tempData.elementid;
        tempData.active = true;
        tempData.isDefault = false;
        fmlMaterialData.Add(tempData.elementid, tempData);      
    }

    /// <summary>
    /// Writes the fabric table in id order by indexing 0 to Count-1, so ids must be contiguous from
    /// 0 or the lookup throws KeyNotFoundException.
    /// </summary>
    public static void SaveMaterialFmlData()
    {
        string filePath = PathForFile(fmlMaterialDataFileName, "Json");  

        jsonfmlMaterial.materialFML.Clear();
        for (int i = 0; i < fmlMaterialData.Count; i++)
        {
            jsonfmlMaterial.materialFML.Add(fmlMaterialData[i]);
        }
        string json = JsonUtility.ToJson(jsonfmlMaterial, true);
        File.WriteAllText(filePath, json);
    }

    public static void SaveDTexturesData()
    {
        string filePath = PathForFile(dTexturesDataFileName, "Json"); 

        // Rebuilds the texture list from defaultTextureData and writes it to the writable path.
        jsonDefaulTextures.textures.Clear();
        foreach (KeyValuePair<string, DefaultTexturesData> item in defaultTextureData)
        {
            jsonDefaulTextures.textures.Add(item.Value);
        };
        string json = JsonUtility.ToJson(jsonDefaulTextures, true);
        File.WriteAllText(filePath, json);
    }
   
    #endregion

    #region//保存数据
    /// <summary>
    /// 设计信息
    /// </summary>
    public static void SaveDesigns()
    {
        // Writes designs in idDesign order by indexing 0 to Count-1, under the same contiguous-id
        // rule as SaveMaterialFmlData. On a first run the table is empty and an empty list is
        // written.
        string filePath = PathForFile(designDataFileName, "Json"); 

        jsonDesigns.designs.Clear();
        for (int i = 0; i < designData.Count; i++)
        {
            jsonDesigns.designs.Add(designData[i]);
        }
        string json = JsonUtility.ToJson(jsonDesigns, true);
        File.WriteAllText(filePath, json);
    }
    #endregion
    #region//工具
    /// <summary>
    /// Picks a hue in [0.5, 1] when halfRange is true, else in [0, 1]; s and v pass straight to
    /// HSVToRGB. For example h = 0.5 with s = v = 1 gives cyan.
    /// </summary>
    public static Color RandomColor(float s, float v, bool halfRange)
    {
        float h = halfRange ? Random.Range(0.5f, 1.0f) : Random.Range(0f, 1.0f);
        return Color.HSVToRGB(h, s, v);
    }

    /// <summary>
    /// Folder for stickers of the current item and sticker category. Item 12 with category value 1
    /// gives sticker/12/1.
    /// </summary>
    public static string GetStickerPath()
    {
        return Path.Combine(stickerSavedPath, Path.Combine(currClothItemId.ToString(), ((int)currStickerCateg).ToString()));
    }

    /// <summary>
    /// Same layout, but with the item folder and the category given as strings.
    /// </summary>
    public static string GetStickerPath(string stickerPos, string stickerCatgId)
    {
        return Path.Combine(stickerSavedPath, Path.Combine(stickerPos, stickerCatgId));
    }

    public static string GetStickerPath(string stickerCatgId)
    {
        return Path.Combine(stickerSavedPath, Path.Combine(currClothItemId.ToString(), stickerCatgId));
    }

    /// <summary>
    /// Reads saved settings, falling back to "default" for the background, "cn" for the language,
    /// and empty name and password.
    /// </summary>
    public static void LoadSettings()
    {
        currBackground = PlayerPrefs.HasKey("currBackground") ? PlayerPrefs.GetString("currBackground") : "default";

        userLoginName = PlayerPrefs.HasKey("userLoginName") ? PlayerPrefs.GetString("userLoginName") : string.Empty;

        userLoginPass = PlayerPrefs.HasKey("userLoginPass") ? PlayerPrefs.GetString("userLoginPass") : string.Empty;

        currLanguage = PlayerPrefs.HasKey("currLanguage") ? PlayerPrefs.GetString("currLanguage") : "cn";
        // Stored as an int, because PlayerPrefs has no bool type; 0 means false.
        int saveTempUserLogin = PlayerPrefs.HasKey("saveUserLogin") ? PlayerPrefs.GetInt("saveUserLogin") : 0;
        saveUserLogin = (saveTempUserLogin != 0);
    }

    /// <summary>
    /// Writes the same keys that LoadSettings reads, so adding a setting needs a matching line in
    /// both methods.
    /// </summary>
    public static void SaveSettings()
    {
        PlayerPrefs.SetString("currBackground", currBackground);

        PlayerPrefs.SetInt("saveUserLogin", saveUserLogin ? 1 : 0);
        PlayerPrefs.SetString("userLoginName", userLoginName);
        PlayerPrefs.SetString("userLoginPass", userLoginPass);

        PlayerPrefs.SetString("currLanguage", currLanguage);
    }
    #endregion
}
