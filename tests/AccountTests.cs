/*
 * Drives the shop client end to end through App's text commands (click, type, toggle, dropdown,
 * frames, pick, key, call). The tests check the screen dump, the tips that Do returns, files under
 * App.Dir and the server records in Shop.State. Helpers at the top build shared starting points: a
 * temporary picture, a register flow stopped at the password step, and a signed-in profile page.
 * Persistence tests dispose one App and open another on the same Dir, so the second instance reads
 * what the first one wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ShopServer;
using Xunit;

/// <summary>Login and account (J2.1–J2.9), personal centre, profile, addresses (J3.1–J3.7), feedback (J8.1), photo picker (J9.1).</summary>
public class AccountTests
{
    // An 8x8 PNG for the picker.
    static string Picture()
    {
        // Each call writes into a fresh temporary folder, so two tests, or two picks in one test,
        // never share or overwrite one file.
        string file = Path.Combine(Directory.CreateTempSubdirectory("pic").FullName, "pic.png");
        File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAD0lEQVR42mN4gAMwDC0JAKSXqAFXqug4AAAAAElFTkSuQmCC"));
        return file;
    }

    /// <summary>
    /// Single throws when no user, or more than one, has the phone. So every lookup also asserts
    /// that the account was stored exactly once.
    /// </summary>
    static User UserOf(string phone) => Shop.State.Users.Single(u => u.phone == phone);

    /// <summary>Register panel (opened unless it is) up to the password step: phone, code sent and checked.</summary>
    static string ToPasswordStep(App app, bool open = true)
    {
        string phone = Shop.NewPhone();
        // open is false when the caller already has the register panel showing, as RegisterErrors
        // does.
        if (open) app.Do("click RegisterBtn");
        app.Do("type PhoneField " + phone);
        app.Do("click SendCodeBtn");
        // The code is read back from Shop.State.Codes, which holds it only after SendCodeBtn has
        // been clicked, so the send must come first.
        app.Do("type CodeField " + Shop.State.Codes[phone]);
        app.Do("click NextBtn");
        return phone;
    }

    /// <summary>Signed in, the centre opened through the My tab and the profile through the centre.</summary>
    static string OpenProfile(App app)
    {
        // SignIn returns the phone it used. The tests rely on its default password being secret1,
        // which several of them type again later.
        string phone = app.SignIn();
        app.Do("click MyTab");
        app.Do("click EditUserInfoBtn");
        return phone;
    }

    // ---- J2 login and account ----

    [Fact]
    public void LogInWithEnter()
    {
        using var app = new App();
        string phone = ToPasswordStep(app);
        app.Do("type NewPasswordField secret1");
        app.Do("type NewPasswordReField secret1");
        app.Do("click OkBtn");
        app.Do("type UserField " + phone);
        app.Do("type PasswdField secret1");
        // Return in the password field submits the login without a LoginBtn click. Success shows
        // as the login canvas closing and the phone appearing in Json/login.json under the app's
        // folder.
        app.Do("key Return");
        Assert.DoesNotContain("LoginCanvas", app.Screen());
        Assert.Contains(phone, File.ReadAllText(Path.Combine(app.Dir, "Json", "login.json")));
    }

    [Fact]
    public void SendCodeCountsDown()
    {
        using var app = new App();
        app.Do("click RegisterBtn");
        app.Do("type PhoneField " + Shop.NewPhone());
        app.Do("click SendCodeBtn");
        // After 90 frames the wait button must show between 55 and 57 seconds left while
        // SendCodeBtn is hidden. 1800 more frames bring SendCodeBtn back.
        app.Do("frames 90");
        string screen = app.Screen();
        Assert.Contains("ErrorText: \"验证码已发送\"", screen);
        Assert.Matches("SendCodeWaitBtn.*\\n *Text: \"5[5-7]秒\"", screen);
        Assert.DoesNotContain("SendCodeBtn", screen);
        app.Do("frames 1800");
        Assert.Contains("SendCodeBtn", app.Screen());
    }

    [Fact]
    public void VerifyCode()
    {
        using var app = new App();
        string phone = Shop.NewPhone();
        app.Do("click RegisterBtn");
        app.Do("type PhoneField " + phone);
        app.Do("click SendCodeBtn");
        // Types a code that is sure to be wrong: if the issued code is 000000 the test types
        // 111111, otherwise it types 000000.
        app.Do("type CodeField " + (Shop.State.Codes[phone] == "000000" ? "111111" : "000000"));
        app.Do("click NextBtn");
        Assert.Contains("ErrorText: \"验证码错误\"", app.Screen());
        Assert.DoesNotContain("NewPasswordField", app.Screen());
        // Retyping the right code on the same step then moves on, so a wrong code leaves the step
        // usable rather than ending it.
        app.Do("type CodeField " + Shop.State.Codes[phone]);
        app.Do("click NextBtn");
        Assert.Contains("NewPasswordField", app.Screen());
        Assert.DoesNotContain("CodeField", app.Screen());
    }

    [Fact]
    public void Register()
    {
        using var app = new App();
        string phone = ToPasswordStep(app);
        app.Do("type NewPasswordField secret1");
        app.Do("type NewPasswordReField secret1");
        app.Do("click OkBtn");
        string screen = app.Screen();
        Assert.Contains("LoginPanel", screen);
        Assert.Contains("ErrorText: \"注册成功,请登录吧\"", screen);
        // The login panel comes back with its close button still wired to
        // LoginController.OnCloseBtn, and the server stores the password as typed.
        Assert.Contains("[button -> LoginController.OnCloseBtn", screen);
        Assert.Equal("secret1", UserOf(phone).password);
    }

    [Fact]
    public void ResetForgottenPassword()
    {
        string phone, dir;
        // The first App signs in and is disposed. The second opens on the same folder and starts
        // on the login screen, where the reset flow runs.
        using (var first = new App())
        {
            phone = first.SignIn("secret1");
            dir = first.Dir;
        }
        using var app = new App(dir);
        app.Do("type UserField " + phone);
        app.Do("click ForgetBtn");
        // ForgetBtn carries the typed account over into the reset panel's phone field, so the test
        // goes straight to SendCodeBtn.
        Assert.Contains("PhoneField: (image) [input \"" + phone + "\"]", app.Screen());
        app.Do("click SendCodeBtn");
        app.Do("type CodeField " + Shop.State.Codes[phone]);
        app.Do("click NextBtn");
        app.Do("type NewPasswordField newpass");
        app.Do("type NewPasswordReField newpass");
        app.Do("click OkBtn");
        // The reset ends with the same message and close button as registration. The new password
        // is then stored and works for a login.
        Assert.Contains("ErrorText: \"注册成功,请登录吧\"", app.Screen());
        Assert.Contains("[button -> LoginController.OnCloseBtn", app.Screen());
        Assert.Equal("newpass", UserOf(phone).password);
        app.Do("type PasswdField newpass");
        app.Do("click LoginBtn");
        Assert.DoesNotContain("LoginCanvas", app.Screen());
    }

    [Fact]
    public void RememberLoginName()
    {
        string dir;
        string phone;
        using (var first = new App())
        {
            dir = first.Dir;
            // The toggle is set before signing in, so the choice is saved together with this
            // login.
            first.Do("toggle SavePassToggle on");
            phone = first.SignIn();
        }
        using (var app = new App(dir))
        {
            string screen = app.Screen();
            // The second App shows the account and secret1 filled in and the toggle ticked.
            // Unticking it and logging in saves the off state, which the third App shows.
            Assert.Contains("UserField: (image) [input \"" + phone + "\"]", screen);
            Assert.Contains("PasswdField: (image) [input \"secret1\"]", screen);
            Assert.Contains("SavePassToggle: [x]", screen);
            app.Do("toggle SavePassToggle off");
            app.Do("click LoginBtn");
        }
        using var again = new App(dir);
        Assert.Contains("SavePassToggle: [ ]", again.Screen());
    }

    [Fact]
    public void ChooseLanguage()
    {
        using var app = new App();
        // Index 1 gives English texts, 2 Spanish and 0 the Chinese texts again. Clicking LoginBtn
        // with empty fields makes the empty-fields error appear in the chosen language.
        app.Do("dropdown LangDropdown 1");
        app.Do("click LoginBtn");
        string screen = app.Screen();
        Assert.Contains("\"Log in\"", screen);
        Assert.Contains("\"Forgot password\"", screen);
        Assert.Contains("ErrorText: \"Account and password cannot be empty\"", screen);
        app.Do("dropdown LangDropdown 2");
        Assert.Contains("\"Iniciar sesión\"", app.Screen());
        app.Do("dropdown LangDropdown 0");
        Assert.Contains("LoginBtn: (image) [button -> LoginController.OnLogin]\n        Text: \"登录\"", app.Screen());
    }

    [Fact]
    public void CachedAvatarForTypedAccount()
    {
        string dir, phone;
        using (var first = new App())
        {
            dir = first.Dir;
            phone = first.SignIn();
            // A head picture on the server: the next login downloads and caches it.
            UserOf(phone).headPhoto = Shop.State.AddFile("head" + phone + ".png", File.ReadAllBytes(Picture()));
            first.Do("click MyTab");
            first.Do("click EditUserInfoBtn");
            first.Do("click ChangeLoginBtn");
            first.Do("type UserField " + phone);
            first.Do("type PasswdField secret1");
            first.Do("click LoginBtn");
        }
        // The cache file Work/picture<phone>.png in the app's folder is still there after the App
        // is disposed.
        Assert.True(File.Exists(Path.Combine(dir, "Work", "picture" + phone + ".png")));
        using var app = new App(dir);
        // An account with no cached file shows the default head. Typing the cached account
        // switches to its picture without logging in.
        app.Do("type UserField " + Shop.NewPhone());
        Assert.Contains("HeadImage: (raw head)", app.Screen());
        app.Do("type UserField " + phone);
        Assert.Contains("HeadImage: (raw picture" + phone + ")", app.Screen());
    }

    [Fact]
    public void CloseLoginPanel()
    {
        using var app = new App();
        app.Do("click RegisterBtn");
        app.Do("click BackBtn");
        // The test goes back from the register panel first, so CloseBtn closes the whole login
        // canvas and leaves the main tab selected.
        app.Do("click LoginCanvas/CloseBtn");
        string screen = app.Screen();
        Assert.DoesNotContain("LoginCanvas", screen);
        Assert.Contains("MainTab: (image) [button -> MenuCanvasController.OnClickMainBtn] [x]", screen);
        // No scene load is waiting: letting it through does nothing.
        Assert.Equal("ok", app.Do("call LoginController LoginController LoginMainView").Trim());
    }

    [Fact]
    public void FailedHeadDownloadIsTriedAgain()
    {
        using var app = new App();
        string phone = app.SignIn();
        // The head URL points at a file the server does not have yet.
        UserOf(phone).headPhoto = Shop.App.BaseUrl + "/file/late" + phone + ".png";
        // Traced: on pass 0 the file is still missing, so no cache file may exist. AddFile then
        // adds it, and pass 1 must find the cache. The AddFile after pass 1 is not checked.
        for (int i = 0; i < 2; i++)
        {
            app.Do("click MyTab");
            app.Do("click EditUserInfoBtn");
            app.Do("click ChangeLoginBtn");
            app.Do("type UserField " + phone);
            app.Do("type PasswdField secret1");
            app.Do("click LoginBtn");
            Assert.DoesNotContain("LoginCanvas", app.Screen());
            // Nothing is cached from the missing picture; once it is there, the next login fetches it.
            Assert.Equal(i == 1, File.Exists(Path.Combine(app.Dir, "Work", "picture" + phone + ".png")));
            Shop.State.AddFile("late" + phone + ".png", File.ReadAllBytes(Picture()));
        }
    }

    [Fact]
    public void LoginErrors()
    {
        using var app = new App();
        app.Do("click LoginBtn");
        // With both fields empty, the click gives the empty-fields error before any account
        // exists.
        Assert.Contains("ErrorText: \"账号和密码不能是空的\"", app.Screen());
        // The password is given explicitly, so wrong1 is sure to be wrong for this account.
        string phone = app.SignIn("secret1");
        app.Do("click MyTab");
        app.Do("click EditUserInfoBtn");
        app.Do("click ChangeLoginBtn");
        app.Do("type UserField " + phone);
        app.Do("type PasswdField wrong1");
        app.Do("click LoginBtn");
        Assert.Contains("ErrorText: \"账号或密码错误\"", app.Screen());
        // The failed login logs out: the My tab asks for a login again.
        app.Do("click LoginCanvas/CloseBtn");
        app.Do("click MyTab");
        string screen = app.Screen();
        Assert.Contains("LoginCanvas", screen);
        Assert.DoesNotContain("MyCenterCanvas", screen);
    }

    [Fact]
    public void RegisterErrors()
    {
        using var app = new App();
        app.Do("click RegisterBtn");
        app.Do("click SendCodeBtn");
        // SendCodeBtn with no phone gives the empty-phone error. The same open panel then carries
        // a valid flow, hence open is false.
        Assert.Contains("ErrorText: \"手机号码是空的\"", app.Screen());
        string phone = ToPasswordStep(app, false);
        app.Do("type NewPasswordField secret1");
        app.Do("type NewPasswordReField secret2");
        app.Do("click OkBtn");
        Assert.Contains("ErrorText: \"密码不匹配\"", app.Screen());
        // Typing a quoted empty argument empties both fields, and OkBtn then gives the
        // empty-parameter error. After both failures no user with this phone may exist.
        app.Do("type NewPasswordField \"\"");
        app.Do("type NewPasswordReField \"\"");
        app.Do("click OkBtn");
        Assert.Contains("ErrorText: \"参数不能是空的\"", app.Screen());
        Assert.DoesNotContain(Shop.State.Users, u => u.phone == phone);
    }

    // ---- J3 personal centre ----

    [Fact]
    public void MyTabAsksForLoginThenOpensCentre()
    {
        using var app = new App();
        // The app starts on the login canvas. Closing it first shows that the My tab reopens it
        // for a user who is not signed in.
        app.Do("click LoginCanvas/CloseBtn");
        app.Do("click MyTab");
        Assert.Contains("LoginCanvas", app.Screen());
        Assert.DoesNotContain("MyCenterCanvas", app.Screen());
        // Signing in from there closes the login canvas and lands in the centre, which shows the
        // server's nickname, the phone and the default head image.
        string phone = app.SignIn();
        string screen = app.Screen();
        Assert.DoesNotContain("LoginCanvas", screen);
        Assert.Contains("NameText: \"" + UserOf(phone).nickname + "\"", screen);
        Assert.Contains("PhoneText: \"" + phone + "\"", screen);
        Assert.Contains("HeadImg: (raw head)", screen);
        app.Do("click EditUserInfoBtn");
        Assert.Contains("EditUserInfoCanvas", app.Screen());
    }

    [Fact]
    public void ChangeNickname()
    {
        using var app = new App();
        string phone = OpenProfile(app);
        app.Do("click NicknameBtn");
        app.Do("type NickNameInput 小明");
        // The tip comes back from Do rather than from the screen dump. The new nickname then shows
        // on the profile, on the server and, after closing, in the centre.
        Assert.Contains("tip: 修改成功！", app.Do("click SaveNicknameBtn"));
        Assert.Contains("NickNameText: \"小明\"", app.Screen());
        Assert.Equal("小明", UserOf(phone).nickname);
        app.Do("click EditUserInfoCanvas/CloseBtn");
        Assert.Contains("NameText: \"小明\"", app.Screen());
    }

    [Fact]
    public void ChangePasswordChecksLengthAndMatch()
    {
        using var app = new App();
        string phone = OpenProfile(app);
        app.Do("click PasswordBtn");
        app.Do("type NewPassword abc");
        app.Do("type NewPasswordAgain abc");
        // Three letters fail the length rule and a mismatched repeat fails the match rule. Neither
        // case changes the stored password.
        Assert.Contains("tip: 密码要在6个字符以上", app.Do("click SavePasswordBtn"));
        app.Do("type NewPassword abcdef");
        app.Do("type NewPasswordAgain abcdeg");
        Assert.Contains("tip: 两次密码不一致", app.Do("click SavePasswordBtn"));
        Assert.Equal("secret1", UserOf(phone).password);
        // Only the repeat field is retyped. NewPassword still holds abcdef, so the pair now
        // matches and the panel closes.
        app.Do("type NewPasswordAgain abcdef");
        Assert.Contains("tip: 修改成功！", app.Do("click SavePasswordBtn"));
        Assert.Equal("abcdef", UserOf(phone).password);
        Assert.DoesNotContain("NewPasswordAgain", app.Screen());
    }

    [Fact]
    public void ChangeHeadPicture()
    {
        using var app = new App();
        string phone = OpenProfile(app);
        app.Do("click HeadBtn");
        Assert.Contains("SelectPhotoCanvas", app.Screen());
        // pick hands the picture file to the open photo picker, and PickerBtn confirms it.
        app.Do("pick " + Picture());
        Assert.Contains("tip: 修改成功！", app.Do("click PickerBtn"));
        string url = UserOf(phone).headPhoto;
        Assert.StartsWith(Shop.App.BaseUrl + "/file/", url);
        // The part of the URL after its last slash is the key in Shop.State.Files; for
        // BaseUrl/file/x.png that key is x.png.
        Assert.True(Shop.State.Files.ContainsKey(url.Substring(url.LastIndexOf('/') + 1)));
        // The picture is also cached locally under Work/picture<phone>.png, and the centre shows
        // that cached file.
        Assert.True(File.Exists(Path.Combine(app.Dir, "Work", "picture" + phone + ".png")));
        app.Do("click EditUserInfoCanvas/CloseBtn");
        Assert.Contains("HeadImg: (raw picture" + phone + ")", app.Screen());
    }

    [Fact]
    public void SwitchAccountCloseAndExit()
    {
        using var app = new App();
        string first = OpenProfile(app);
        app.Do("click ChangeLoginBtn");
        Assert.Contains("LoginCanvas", app.Screen());
        // Closing the login canvas opened by ChangeLoginBtn also closes the profile page behind
        // it.
        app.Do("click LoginCanvas/CloseBtn");
        Assert.DoesNotContain("EditUserInfoCanvas", app.Screen());
        app.Do("click MyTab");
        app.Do("click EditUserInfoBtn");
        app.Do("click ChangeLoginBtn");
        app.Do("frames 1800");   // the code button's cooldown
        string second = app.SignIn();
        string screen = app.Screen();
        Assert.DoesNotContain(first, screen);
        Assert.Contains("PhoneText: \"" + second + "\"", screen);
        app.Do("click EditUserInfoBtn");
        // The test expects ExitBtn to end in an InvalidOperationException thrown out of Do.
        Assert.Throws<InvalidOperationException>(() => app.Do("click ExitBtn"));
    }

    /// <summary>
    /// Fills and saves one address: name, phone, street, then the region as two toggles named by
    /// index under CityList/Content, province first and city second.
    /// </summary>
    static void AddAddress(App app, string name, string phone, string street, int province, int city)
    {
        app.Do("click AddBtn");
        app.Do("type NameField " + name);
        app.Do("type EditAddressCanvas/EditPanel/PhoneField " + phone);
        app.Do("type AddressField " + street);
        app.Do("click RegionBtn");
        // ProvincesBtn goes back to the province list, since the picker can open on a city list,
        // as RegionPickerKeepsToTheAddressShown shows.
        app.Do("click ProvincesBtn");
        app.Do("toggle CityList/Content/" + province + " on");
        app.Do("toggle CityList/Content/" + city + " on");
        app.Do("click EditAddressCanvas/EditPanel/SaveBtn");
    }

    [Fact]
    public void AddressBook()
    {
        string dir;
        using (var app = new App())
        {
            dir = app.Dir;
            OpenProfile(app);
            app.Do("click AddressBtn");
            app.Do("click AddBtn");
            app.Do("type NameField 张三");
            // Saving with only the name filled gives the incomplete-address tip.
            Assert.Contains("tip: 请填写完地址信息！", app.Do("click EditAddressCanvas/EditPanel/SaveBtn"));
            app.Do("click RegionBtn");
            // The first tick picks a province and swaps the list to its cities. Slot 4 of that
            // list then becomes the city shown in CityInfo.
            app.Do("toggle CityList/Content/3 on");
            Assert.Contains("Label: \"深圳市\"", app.Screen());
            app.Do("toggle CityList/Content/4 on");
            Assert.Contains("CityInfo: \"广东省  佛山市\"", app.Screen());
            app.Do("type EditAddressCanvas/EditPanel/PhoneField 13800000000");
            app.Do("type AddressField 人民路1号");
            app.Do("click EditAddressCanvas/EditPanel/SaveBtn");
            AddAddress(app, "王五", "13800000002", "解放路3号", 5, 1);
            AddAddress(app, "李四", "13800000001", "中山路2号", 1, 4);
            // Delete the first, edit what is then the first row and make it the default.
            app.Do("click AddressList/Content/AddressRow(Clone)/DeleteBtn");
            app.Do("click AddressList/Content/AddressRow(Clone)/EditBtn");
            Assert.Contains("NameField: (image) [input \"王五\"]", app.Screen());
            app.Do("type AddressField 解放路9号");
            app.Do("click EditAddressCanvas/EditPanel/SaveBtn");
            app.Do("toggle AddressList/Content/AddressRow(Clone)/DefaultToggle on");
        }
        // This is read after the first App is disposed at the end of the using block, when the
        // prefs file holds the default address choice.
        Assert.Contains("\"addressID\": 1", File.ReadAllText(Path.Combine(dir, "persistent", "PlayerPrefs.json")));
        using var again = new App(dir);
        OpenProfile(again);
        again.Do("click AddressBtn");
        string screen = again.Screen();
        Assert.DoesNotContain("张三", screen);
        // On reload the deleted address is gone and the edit is kept. Province 5, city 1 reads
        // 四川省成都市 before the edited street. address.json holds the new street and not the deleted
        // one.
        Assert.Contains("AddressText: \"四川省成都市解放路9号\"", screen);
        Assert.Contains("AddressText: \"北京市海淀区中山路2号\"", screen);
        string json = File.ReadAllText(Path.Combine(dir, "Json", "address.json"));
        Assert.Contains("解放路9号", json);
        Assert.DoesNotContain("人民路1号", json);
    }

    [Fact]
    public void ChooseAddressForOrder()
    {
        using var app = new App();
        OpenProfile(app);
        app.Do("click AddressBtn");
        AddAddress(app, "张三", "13800000000", "人民路1号", 3, 2);
        AddAddress(app, "李四", "13800000001", "中山路2号", 1, 4);
        app.Do("click EditAddressCanvas/CloseBtn");
        app.Do("click EditUserInfoCanvas/CloseBtn");
        app.Do("click MyCenterCanvas/CloseBtn");
        // From the main screen: a T-shirt card, place the order, choose size M and confirm. This
        // opens the pay screen with the first saved address.
        app.Do("click TShirtBtn");
        app.Do("click Card0");
        app.Do("click PlaceOrderBtn");
        app.Do("toggle Sizes/M on");
        app.Do("click SizePanel/OkBtn");
        Assert.Contains("AddressText: \"张三", app.Screen());
        // The pay screen's address book: the first row gone, the one left is chosen.
        app.Do("click EditAddressBtn");
        app.Do("click AddressList/Content/AddressRow(Clone)/DeleteBtn");
        app.Do("click AddressList/Content/AddressRow(Clone)/SelectBtn");
        string screen = app.Screen();
        Assert.DoesNotContain("EditAddressCanvas", screen);
        // The selected address is shown as rich text: name, the phone in a color tag, then a new
        // line with the full address in a size tag.
        Assert.Contains("AddressText: \"李四  <color=#696d71>13800000001</color><size=32>\\n北京市海淀区中山路2号</size>\"", screen);
    }

    [Fact]
    public void RegionPickerKeepsToTheAddressShown()
    {
        using var app = new App();
        OpenProfile(app);
        app.Do("click AddressBtn");
        AddAddress(app, "张三", "13800000000", "人民路1号", 1, 4);
        // A new address starts with no region.
        app.Do("click AddBtn");
        app.Do("type NameField 李四");
        app.Do("type EditAddressCanvas/EditPanel/PhoneField 13800000001");
        app.Do("type AddressField 中山路2号");
        // Without a region the save is refused, even though name, phone and street are set.
        Assert.Contains("tip: 请填写完地址信息！", app.Do("click EditAddressCanvas/EditPanel/SaveBtn"));
        app.Do("click RegionBtn");
        // The same child name is toggled twice. The first tick picks province 2, whose city list
        // then has its own slot 2.
        app.Do("toggle CityList/Content/2 on");
        app.Do("toggle CityList/Content/2 on");
        app.Do("click EditAddressCanvas/EditPanel/SaveBtn");
        // Editing 张三 picks a city of 北京, not of the province last picked.
        app.Do("click AddressList/Content/AddressRow(Clone)/EditBtn");
        app.Do("click RegionBtn");
        // The picker opens on the cities of 张三's province, added as province 1, so slot 3 picks a
        // city directly.
        app.Do("toggle CityList/Content/3 on");
        Assert.Contains("CityInfo: \"北京市  朝阳区\"", app.Screen());
        // In another province the old city's place is not ticked, so that city can be chosen.
        app.Do("click RegionBtn");
        app.Do("click ProvincesBtn");
        app.Do("toggle CityList/Content/3 on");
        app.Do("toggle CityList/Content/3 on");
        Assert.Contains("CityInfo: \"广东省  珠海市\"", app.Screen());
    }

    [Fact]
    public void LocalPersonalInfo()
    {
        // This is the bundled file in the host's build output for the same configuration. Example:
        // from <root>/<t>/bin/Debug/net10.0/, the four .. steps reach <root>, giving
        // <root>/host/bin/Debug/net10.0/StreamingAssets/infoList.json.
        string file = Path.Combine(AppContext.BaseDirectory, "../../../../host/bin",
            new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", "StreamingAssets", "infoList.json");
        string before = File.ReadAllText(file);
        try
        {
            using var app = new App();
            string phone = app.SignIn();
            // PCenterBtn opens the personal info panel, and saving replaces the editor with the
            // shown text.
            app.Do("click PCenterBtn");
            Assert.Contains("PersonalInfoText", app.Screen());
            app.Do("click EditInfoBtn");
            app.Do("type TitleInput 简介");
            app.Do("type InfoInput 喜欢设计衣服");
            app.Do("click SaveInfoBtn");
            string screen = app.Screen();
            Assert.Contains("PersonalInfoText: \"喜欢设计衣服\"", screen);
            Assert.DoesNotContain("InfoInput", screen);
            // Saved among the app's own files; the bundled default stays as it was.
            Assert.Matches("\"id\": \"" + phone + "\",[^}]*\"content\": \"喜欢设计衣服\"", File.ReadAllText(Path.Combine(app.Dir, "Json", "infoList.json")));
            Assert.Equal(before, File.ReadAllText(file));
            app.Do("click CloseInfoBtn");
            Assert.DoesNotContain("PersonalInfoText", app.Screen());
            // The first App is disposed before a second opens on its folder. The second must log
            // in again before the saved text shows.
            app.Dispose();
            using var again = new App(app.Dir);
            again.Do("type UserField " + phone);
            again.Do("type PasswdField secret1");
            again.Do("click LoginBtn");
            again.Do("click PCenterBtn");
            Assert.Contains("PersonalInfoText: \"喜欢设计衣服\"", again.Screen());
        }
        finally
        {
            // Restores the bundled file even when an assertion fails, so other tests start from
            // the same default.
            File.WriteAllText(file, before);
        }
    }

    // ---- J8.1 feedback, J9.1 photo picker ----

    [Fact]
    public void SendFeedback()
    {
        using var app = new App();
        string phone = OpenProfile(app);
        app.Do("click FeedbackBtn");
        // Types/2 is stored as feedbackType 2. The name stored with the feedback is the user's
        // nickname on the server.
        app.Do("toggle Types/2 on");
        app.Do("type Content 希望增加更多面料");
        Assert.Contains("tip: 提交成功！", app.Do("click CommitBtn"));
        Feedback f = Shop.State.Feedbacks.Single(x => x.phone == phone);
        Assert.Equal(("希望增加更多面料", 2, 2, ""), (f.content, f.feedbackType, f.appType, f.picUrl));
        Assert.Equal(UserOf(phone).nickname, f.name);
    }

    [Fact]
    public void PickPhotoForFeedback()
    {
        using var app = new App();
        string phone = OpenProfile(app);
        app.Do("click FeedbackBtn");
        app.Do("click PhotoBtn");
        // Closing the picker without picking leaves the feedback photo at raw none.
        app.Do("click SelectPhotoCanvas/CloseBtn");
        Assert.DoesNotContain("SelectPhotoCanvas", app.Screen());
        Assert.Contains("Photo: (raw none)", app.Screen());
        app.Do("click PhotoBtn");
        app.Do("pick " + Picture());
        app.Do("click PickerBtn");
        string screen = app.Screen();
        Assert.DoesNotContain("SelectPhotoCanvas", screen);
        Assert.DoesNotContain("Photo: (raw none)", screen);
        app.Do("type Content 图片反馈");
        app.Do("click CommitBtn");
        // The picked photo is uploaded, and the stored feedback's picUrl points under the server's
        // /file/ path.
        Assert.StartsWith(Shop.App.BaseUrl + "/file/", Shop.State.Feedbacks.Single(x => x.phone == phone).picUrl);
    }
}
