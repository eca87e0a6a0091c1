/*
 * Runs the login screen: login, registration and password reset by phone code, and the language
 * choice. VerifyLogin posts the credentials and keeps the reply in the static userServerLoginData
 * for other screens. It then saves settings, posts any pending notification named through
 * SetLoginPanelActive, and caches the avatar in a file keyed by phone before refreshing the
 * personal centre. For registration or reset, OnClickRegisterORForget picks the endpoint,
 * OnSendCodeResquest requests a code and starts a 60-second countdown that Update displays,
 * OnClickNextBtn checks the code and reveals the password panel, and OnRegister posts the new
 * password. Settings go through AppLocalData.
 */
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoginController : MonoBehaviour
{
    [SerializeField] private string sceneToLoad;

    [SerializeField] private GameObject loginPanel;
    [SerializeField] private GameObject registerPanel;
    [SerializeField] private GameObject CloseBtn;

    [SerializeField] private InputField userField;
    [SerializeField] private InputField passwdField;
    [SerializeField] private Text errorTextLogin;

    [SerializeField] private Text errorTextRegister;
    [SerializeField] private InputField phoneField;
    [SerializeField] private InputField codeField;
    [SerializeField] private InputField newPasswordField;
    [SerializeField] private InputField newPasswordReField;
    [SerializeField] private GameObject imageOK;
    [SerializeField] private GameObject imageErr;
    [SerializeField] private GameObject sendCodeBttn;
    [SerializeField] private GameObject sendCodeWaitBttn;

    [SerializeField] private Toggle toggleSavePass;

    [SerializeField] private Dropdown LangDropdown;

    [SerializeField] private GameObject passwordPannel;
    [SerializeField] private GameObject codePannel;


    [SerializeField] private RawImage headImage;

    private AsyncOperation sceneLoadingOperation = null;

    private readonly string loginUrl = AppLocalData.RealmName + "/customizationAppUserSyrevik/login";
    private readonly string registerUrl = AppLocalData.RealmName + "/customizationAppUserSyrevik/register";
    private readonly string phoneCodeUrl = AppLocalData.RealmName + "/userverify/send";
    private readonly string verificationCodeUrl = AppLocalData.RealmName + "/userverify/check";
    private readonly string changePasswordUrl = AppLocalData.RealmName + "/customizationAppUserSyrevik/resetPassByCode";

    /// <summary>
    /// Name of the notification posted after a successful login; empty means none.
    /// </summary>
    string actionName = string.Empty;

    bool isPasswordEqual = false;

    /// <summary>
    /// Code-resend countdown in seconds. Start sets 0, which is still in range, so the first Update
    /// drops it just below zero and shows "0"; the next Update restores the send button.
    /// </summary>
    private float sendCodeTime = 0f;

    /// <summary>
    /// Collected once in Start, FindObjectsOfTypeAll includes inactive Texts; Texts created later
    /// are not retranslated by LoadLanguage.
    /// </summary>
    private Text[] sceneTexts = null;

    /// <summary>
    /// Number of Left Ctrl, Left Alt and Q keys currently held, counted up on press and down on
    /// release.
    /// </summary>
    private int keyCount = 0;

    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static LoginController Instance;

    /// <summary>
    /// True picks registerUrl in RegisterToServer; false, the default, picks the password-reset
    /// URL.
    /// </summary>
    bool isRegister = false;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Settings must load before the language is applied and the fields are filled.
    /// </summary>
    void Start()
    {
        isPasswordEqual = false;
        sendCodeTime = 0f;
        AppLocalData.LoadSettings();
        sceneTexts = Resources.FindObjectsOfTypeAll<Text>();
        LoadLanguage(AppLocalData.currLanguage);
        SetLoginSettings();
    }

    /// <summary>
    /// Refills the saved login and shows the cached avatar for the saved user. Language codes other
    /// than cn, en and es fall back to dropdown index 0.
    /// </summary>
    void SetLoginSettings()
    {
        toggleSavePass.isOn = AppLocalData.saveUserLogin;
        userField.text = AppLocalData.userLoginName;
        passwdField.text = AppLocalData.userLoginPass;
        EndWriteUserField(userField.text);

        switch (AppLocalData.currLanguage)
        {
            case "cn":
                LangDropdown.value = 0;
                break;
            case "en":
                LangDropdown.value = 1;
                break;
            case "es":
                LangDropdown.value = 2;
                break;
            default:
                LangDropdown.value = 0;
                break;
        }
    }

    /// <summary>
    /// Unchecking the toggle clears the saved name and password, but userLoginNum still records the
    /// account typed.
    /// </summary>
    void SaveLoginSettings()
    {
        if (toggleSavePass.isOn)
        {
            AppLocalData.saveUserLogin = true;
            AppLocalData.userLoginName = userField.text;
            AppLocalData.userLoginPass = passwdField.text;
        }
        else
        {
            AppLocalData.saveUserLogin = false;
            AppLocalData.userLoginName = string.Empty;
            AppLocalData.userLoginPass = string.Empty;
        }
        AppLocalData.userLoginNum = userField.text;
        AppLocalData.SaveSettings();
    }

    void Update()
    {
        if (sendCodeTime >= 0f && sendCodeTime <= 60f)
        {
            sendCodeTime = sendCodeTime - Time.deltaTime;
            // The cast truncates, so 59.7 shows as 59.
            sendCodeWaitBttn.GetComponentInChildren<Text>(true).text = ((int)sendCodeTime).ToString() + "秒";
        }
        else
        {
            sendCodeBttn.SetActive(true);
            sendCodeWaitBttn.SetActive(false);
        }

        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            OnLogin();
        }

        Quit();
    }

    /// <summary>
    /// Quits when Left Ctrl, Left Alt and Q are all held. The total is checked before this frame's
    /// releases are subtracted.
    /// </summary>
    void Quit()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            keyCount++;
        }
        if (Input.GetKeyDown(KeyCode.LeftAlt))
        {
            keyCount++;
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            keyCount++;
        }

        if (keyCount == 3)
        {
            Application.Quit();
        }

        if (Input.GetKeyUp(KeyCode.LeftControl))
        {
            keyCount--;
        }
        if (Input.GetKeyUp(KeyCode.LeftAlt))
        {
            keyCount--;
        }
        if (Input.GetKeyUp(KeyCode.Q))
        {
            keyCount--;
        }
    }

    public void LoginMainView()
    {
        // Only a scene load in progress can be let through.
        if (sceneLoadingOperation != null)
            sceneLoadingOperation.allowSceneActivation = true;
    }

    /// <summary>
    /// Missing field references throw, while empty input only shows a message.
    /// </summary>
    public void OnLogin()
    {
        if (userField != null && passwdField != null)
        {
            if (!string.IsNullOrEmpty(userField.text) && !string.IsNullOrEmpty(passwdField.text))
            {
                StartCoroutine(VerifyLogin(userField.text, passwdField.text));
            }
            else
            {
                errorTextLogin.text = LanguageHelper.Traslate("账号和密码不能是空的");
            }
        }
        else
        {
            throw new UnityException("phoneField and passwdField could not be found, ensure that it is add in LoginController.");
        }
    }

    /// <summary>
    /// Starts a login for the given credentials without the emptiness checks OnLogin applies.
    /// </summary>
    public void Login(string user, string password)
    {
        StartCoroutine(VerifyLogin(user, password));
    }

    public void OnSendCodeResquest()
    {
        if (phoneField != null)
        {
            if (!string.IsNullOrEmpty(phoneField.text))
            {
                StartCoroutine(SendPhoneToServer(phoneField.text));
            }
            else
            {
                errorTextRegister.text = LanguageHelper.Traslate("手机号码是空的");
            }
        }
        else
        {
            throw new UnityException("phoneField could not be found, ensure that it is add in LoginController.");
        }
    }

    /// <summary>
    /// Set on a successful login and set to null on a refused one; other screens read the token and
    /// user from it.
    /// </summary>
    public static ServerLoginData userServerLoginData;

    /// <summary>
    /// The mismatch check comes first; two empty password fields count as equal and then fail the
    /// emptiness check.
    /// </summary>
    public void OnRegister()
    {
        if (phoneField != null && codeField != null && newPasswordField != null && newPasswordReField != null)
        {
            if (newPasswordField.text == newPasswordReField.text)
            {
                if (!string.IsNullOrEmpty(phoneField.text) && !string.IsNullOrEmpty(codeField.text) && !string.IsNullOrEmpty(newPasswordField.text) && !string.IsNullOrEmpty(newPasswordReField.text))
                {
                    StartCoroutine(RegisterToServer(phoneField.text, newPasswordField.text, codeField.text));
                }
                else
                {
                    errorTextRegister.text = LanguageHelper.Traslate("参数不能是空的");
                }
            }
            else
            {
                errorTextRegister.text = LanguageHelper.Traslate("密码不匹配");
            }
        }
        else
        {
            throw new UnityException("phoneField could not be found, ensure that it is add in LoginController.");
        }
    }

    /// <summary>
    /// Flips between the login and register panels and always resets the register side to its code
    /// step.
    /// </summary>
    private void SwapPanels()
    {
        loginPanel.SetActive(!loginPanel.activeSelf);
        registerPanel.SetActive(!registerPanel.activeSelf);
        passwordPannel.SetActive(false);
        codePannel.SetActive(true);
        CloseBtn.SetActive(!CloseBtn.activeSelf);
    }

    private void ClearInputField()
    {
        phoneField.text = string.Empty;
        codeField.text = string.Empty;
        newPasswordField.text = string.Empty;
        newPasswordReField.text = string.Empty;
    }

    /// <summary>
    /// Opens the wait screen. After a successful login, SetMyCenterInfo closes it, either directly
    /// or once the avatar download ends. A refusal or a network error closes it here.
    /// </summary>
    private IEnumerator VerifyLogin(string phone, string password)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("phone", phone);
        formData.AddField("password", password);

        UIManager.Instance.OpenUI(GlobalConstant.UIName.WaitCanvas);

        UnityWebRequest webRequest = UnityWebRequest.Post(loginUrl, formData);

        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(VerifyLogin(phone, password)); }, false);
        }
        else if (webRequest.responseCode == 200)
        {
            string contents = webRequest.downloadHandler.text;

            userServerLoginData = new ServerLoginData();
            JsonUtility.FromJsonOverwrite(contents, userServerLoginData);

            if (userServerLoginData.status == 0)
            {
                AppLocalData.SaveLoginData();
                SaveLoginSettings();

                if (actionName != string.Empty)
                {
                    ObserverNotificationCenter.Instance.PostNotify(actionName, new object[0]);
                }

                // The avatar file is named from the phone, e.g. "picture123.png", and the
                // PlayerPrefs key of the same name holds the URL of the avatar last saved there.
                Player.Instance.headPhoto = "picture" + userServerLoginData.result.user.phone + ".png";
                string path = Player.Instance.PathForFile(Player.Instance.headPhoto, "Work");
                Player.Instance.HeadPath = path;

                string oldHeadPhoto = PlayerPrefs.GetString(Player.Instance.headPhoto);

                // The local file is reused when the cached URL matches the server's. Otherwise the
                // avatar is downloaded if the server gives one; if not, the centre is refreshed
                // without it.
                if (oldHeadPhoto != null && oldHeadPhoto != string.Empty && oldHeadPhoto == userServerLoginData.result.user.headPhoto)
                {
                    SetMyCenterInfo();
                }
                else if (userServerLoginData.result.user.headPhoto != string.Empty)
                {
                    StartCoroutine(LoadingHead());
                }
                else
                {
                    SetMyCenterInfo();
                }
            }
            else
            {
                UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
                if (errorTextLogin != null)
                {
                    errorTextLogin.text = userServerLoginData.msg;
                }
                userServerLoginData = null;
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// Logs the response headers and body and always shows the server's message; status 0 starts
    /// the 60-second countdown and swaps in the wait button.
    /// </summary>
    private IEnumerator SendPhoneToServer(string phone)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("phone", phone);

        UnityWebRequest webRequest = UnityWebRequest.Post(phoneCodeUrl, formData);

        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            // No wait screen was opened here, so none is closed before the retry prompt.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(SendPhoneToServer(phone)); }, false);
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            foreach (var header in webRequest.GetResponseHeaders())
            {
                sb.Append(header.Key).Append(": \t[").Append(header.Value).Append("]\n");
            }
            Debug.Log(sb.ToString());
            Debug.Log(webRequest.downloadHandler.text);

            var str = webRequest.downloadHandler.text;
            ServerLoginData userServerData = new ServerLoginData();
            JsonUtility.FromJsonOverwrite(str, userServerData);
            errorTextRegister.text = userServerData.msg;

            if (userServerData.status == 0)
            {
                sendCodeBttn.SetActive(false);
                sendCodeTime = 60f;
                sendCodeWaitBttn.GetComponentInChildren<Text>(true).text = ((int)sendCodeTime).ToString() + "秒";
                sendCodeWaitBttn.SetActive(true);
            }
        }
        webRequest.Dispose();
    }

    private IEnumerator RegisterToServer(string phone, string password, string code)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("phone", phone);
        formData.AddField("code", code);
        formData.AddField("password", password);

        // isRegister comes from OnClickRegisterORForget.
        string url = isRegister ? registerUrl : changePasswordUrl;

        UnityWebRequest webRequest = UnityWebRequest.Post(url, formData);

        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(RegisterToServer(phone, password, code)); }, false);
        }
        else if (webRequest.responseCode == 200)
        {
            string contents = webRequest.downloadHandler.text;

            ServerLoginData serverData = new ServerLoginData();
            JsonUtility.FromJsonOverwrite(contents, serverData);

            if (serverData.status == 0)
            {
                // The message goes to the login panel because SwapPanels is about to show it.
                errorTextLogin.text = LanguageHelper.Traslate("注册成功,请登录吧");
                SwapPanels();
            }
            else
            {
                if (errorTextRegister != null)
                {
                    errorTextRegister.text = serverData.msg;
                }
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// Compares newPasswordField's text with the value passed in.
    /// </summary>
    public void OnPasswordEditChange(string value)
    {
        isPasswordEqual = newPasswordField.text == value;
    }

    /// <summary>
    /// Sets the current language, loads its table and retranslates the Texts gathered in Start; the
    /// choice is stored only when AppLocalData.SaveSettings runs.
    /// </summary>
    private void LoadLanguage(string lgFileName)
    {
        AppLocalData.currLanguage = lgFileName;
        LanguageHelper.LoadLanguageTranslation(lgFileName);
        LanguageHelper.Traslate(sceneTexts);
    }

    /// <summary>
    /// Indices 0, 1 and 2 map to cn, en and es, the same order SetLoginSettings uses.
    /// </summary>
    public void OnLanguageChange(int value)
    {
        switch (value)
        {
            case 0:
                LoadLanguage("cn");
                break;
            case 1:
                LoadLanguage("en");
                break;
            case 2:
                LoadLanguage("es");
                break;
            default:
                LoadLanguage("cn");
                break;
        }
    }

    /// <summary>
    /// Shows the login screen and remembers which notification to post after the next successful
    /// login.
    /// </summary>
    public void SetLoginPanelActive(string ActionName)
    {
        actionName = ActionName;
        loginPanel.transform.parent.gameObject.SetActive(true);
        CloseBtn.SetActive(true);
    }

    /// <summary>
    /// Final step of every successful login: refresh the user name if the personal centre exists,
    /// hide the login screen and close the wait screen.
    /// </summary>
    void SetMyCenterInfo()
    {
        GameObject go = UIManager.Instance.GetUI(GlobalConstant.UIName.MyCenterCanvas);
        if (go != null)
        {
            MyCenterController mc = go.GetComponent<MyCenterController>();
            if (mc != null)
            {
                mc.SetUersName();
            }
        }

        loginPanel.transform.parent.gameObject.SetActive(false);

        UIManager.Instance.CloseUI(GlobalConstant.UIName.WaitCanvas);
    }

    /// <summary>
    /// Downloads the avatar, re-encodes it as PNG and writes it to the file, then records its URL
    /// so a later login with the same URL skips the download.
    /// </summary>
    IEnumerator LoadingHead()
    {
        WWW www = new WWW(userServerLoginData.result.user.headPhoto);
        yield return www;
        // A failed download caches nothing, so the next login tries again.
        if (!string.IsNullOrEmpty(www.error))
        {
            SetMyCenterInfo();
            yield break;
        }

        Texture2D tex2D = www.texture;
        byte[] bytes = tex2D.EncodeToPNG();
        string path = Player.Instance.PathForFile(Player.Instance.headPhoto, "Work");
        Player.Instance.HeadPath = path;
        File.WriteAllBytes(path, bytes);
        PlayerPrefs.SetString(Player.Instance.headPhoto, userServerLoginData.result.user.headPhoto);
        SetMyCenterInfo();
    }

    /// <summary>
    /// In the forgot-password flow the phone field is filled from the login name.
    /// </summary>
    public void OnClickRegisterORForget(bool register)
    {
        passwordPannel.SetActive(false);
        codePannel.SetActive(true);

        isRegister = register;

        ClearInputField();

        if (!isRegister)
        {
            phoneField.text = userField.text;
        }
    }

    public void OnClickNextBtn()
    {
        StartCoroutine(VerificationCode(phoneField.text, codeField.text));
    }

    private IEnumerator VerificationCode(string phone, string code)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("phone", phone);
        formData.AddField("code", code);

        UnityWebRequest webRequest = UnityWebRequest.Post(verificationCodeUrl, formData);

        yield return webRequest.SendWebRequest();

        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            // The retry goes through OnClickNextBtn, so it reads the fields' current values, not
            // the ones first sent.
            UIManager.Instance.OpenBtnTips("网络断开连接！", OnClickNextBtn, false);
        }
        else if (webRequest.responseCode == 200)
        {
            string contents = webRequest.downloadHandler.text;

            ServerLoginData serverData = new ServerLoginData();
            JsonUtility.FromJsonOverwrite(contents, serverData);

            if (serverData.status == 0)
            {
                passwordPannel.SetActive(true);
                codePannel.SetActive(false);
            }
            else
            {
                if (errorTextRegister != null)
                {
                    errorTextRegister.text = serverData.msg;
                }
            }
        }
        webRequest.Dispose();
    }

    /// <summary>
    /// Shows the cached avatar when a URL is recorded under this name's key (PlayerPrefs returns an
    /// empty string for a missing key); otherwise it loads the default from Resources "Other/head".
    /// The key matches the one VerifyLogin writes when the name typed is the phone number.
    /// </summary>
    public void EndWriteUserField(string value)
    {
        string headPhoto = "picture" + value + ".png";
        string headPath = Player.Instance.PathForFile(headPhoto, "Work");
        if (PlayerPrefs.GetString(headPhoto) != null && PlayerPrefs.GetString(headPhoto) != string.Empty)
        {
            headImage.texture = Player.Instance.GetNativeFile(headPath);
        }
        else
        {
            headImage.texture = Resources.Load<Texture>("Other/head");
        }
    }

    /// <summary>
    /// Posts "CallBackAgain" with no arguments.
    /// </summary>
    public void OnCloseBtn()
    {
        ObserverNotificationCenter.Instance.PostNotify("CallBackAgain", new object[0]);
    }
}
