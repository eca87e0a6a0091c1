/*
 * Runs end-to-end xUnit tests of the design flow through an App harness. Each test creates an App
 * and sends it text commands with Do: calling a component method, clicking a named object, typing,
 * picking a file or pressing a key. It then checks the text dump from Screen, strings returned by
 * calls, and files written under App.Dir. The helpers NewDesign, Model and Designs are shared
 * across tests. Persistence tests dispose the first App and build a second one on the same
 * directory. Commands depend on the screen the previous command left open, so their order matters.
 */
using System.IO;
using System.Linq;
using Xunit;

public class DesignTests
{
    /// <summary>
    /// This is the pattern view's object name as it appears in the screen dump. It is used both for
    /// Contains checks and as a path prefix, as in View + "/CloseBtn", to reach that view's own
    /// close button.
    /// </summary>
    const string View = "ChoosePatternView(Clone)";

    // A new T-shirt design from the home page's garment button and the first card.
    static App NewDesign(string dir = null)
    {
        // Passing an existing directory reopens that app folder, which is how the restart tests
        // reload saved data. Opening the garment page must come before the card click, because
        // Card0 only exists on that page.
        var app = new App(dir);
        app.Do("call SceneController SceneController OnClickClothBtn 0");
        app.Do("click Card0");
        return app;
    }

    // What the order page reads from the model: part names and their textures.
    static string Model(App app) => app.Do("call ModelsManager ModelsManager GetModelInfo p");

    /// <summary>
    /// Asserts search this raw text, so the exact JSON formatting matters; see the textureScale_x
    /// check, which relies on indentation and line breaks.
    /// </summary>
    static string Designs(App app) => File.ReadAllText(Path.Combine(app.Dir, "Json", "designs.json"));

    static string RedPng(App app)
    {
        // The file goes inside the app directory, so each test gets its own copy, and the pick
        // command receives a full path.
        string file = Path.Combine(app.Dir, "red.png");
        // Writes the embedded base64 bytes as a PNG file and returns its path. The tests use it as
        // a picture for the fabric and background dialogs.
        File.WriteAllBytes(file, System.Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGM4IScHRwzEcQCxYxBBO0tjggAAAABJRU5ErkJggg=="));
        return file;
    }

    [Fact] // J4.1
    public void ChooseGarmentAndModelStartsNewDesign()
    {
        using var app = new App();
        app.Do("call SceneController SceneController OnClickClothBtn 0");
        string select = app.Screen();
        Assert.Contains("SelectCanvas", select);
        Assert.Contains("Title: \"T恤\"", select);
        Assert.Contains("\"定制T恤\"", select);
        app.Do("click Card0");
        string screen = app.Screen();
        Assert.Contains(View, screen);
        Assert.DoesNotContain("SelectCanvas", screen);
        Assert.Contains("Name: \"fml0_TShirt_1\"", screen);
        // Model returns a JSON-like string, so the check matches the literal array text, including
        // part order.
        Assert.Contains("\"clothItems\":[\"zhuti1\",\"lingzi1\",\"xiuzi1\"]", Model(app));
        // The suit shortcut opens the pattern view with the suit model.
        app.Do("click " + View + "/CloseBtn");
        app.Do("call SceneController SceneController OnLoadXiFu 6");
        Assert.Contains(View, app.Screen());
        Assert.Contains("\"textures\":[\"fml0_1\"", Model(app));
    }

    [Fact] // J4.1 and J4.1b after a pillow
    public void AfterPillowGendersShowAndOldScreenTakesShownModel()
    {
        using var app = new App();
        // The pillow design is saved and both views are closed first. The later checks are about
        // what the garment page and the old screen show after a pillow, not on a fresh start.
        app.Do("call SceneController SceneController OnClickClothBtn 3");
        app.Do("click Card0");
        app.Do("click SaveBtn");
        app.Do("click " + View + "/CloseBtn");
        app.Do("click DesignManagerCanvas/CloseBtn");
        app.Do("call SceneController SceneController OnClickClothBtn 0");
        Assert.Contains("Text: \"男\"", app.Screen());
        // Next with the first model shown by default takes that model, not the pillow.
        app.Do("click SelectCanvas/CloseBtn");
        app.Do("click ChooseClothesBtn");
        // No model button is clicked here, so this confirms the first model is preselected before
        // NextBtn is pressed.
        Assert.Contains("modelSelected: (image 1)", app.Screen());
        app.Do("click ChooseClothesView/NextBtn");
        Assert.Contains("\"clothItems\":[\"zhuti1\",\"lingzi1\"", Model(app));
    }

    [Fact] // J4.2
    public void FabricButtonDressesModelAndLuoKou()
    {
        using var app = NewDesign();
        // A #n suffix chooses among objects with the same name, counting from zero. Here #0 gives
        // fml0_TShirt_1 and #1 gives fml0_TShirt_2, as the restore test shows.
        app.Do("click UserFabricButton(Clone)#1");
        string model = Model(app);
        Assert.Contains("\"textures\":[\"fml0_TShirt_2\",", model);
        // The collar (the LuoKou part) wears the trim picture kept by CacheImage.
        string luokou = model.Split("\"textures\":[")[1].Split(',')[1].Trim('"');
        Assert.True(File.Exists(Path.Combine(app.Dir, "persistent", "ImageCache", luokou + ".png")), model);
    }

    [Fact] // J4.3
    public void StyleDetailSwapsPart()
    {
        using var app = NewDesign();
        app.Do("click DetailBtn");
        string screen = app.Screen();
        Assert.Contains("\"领子\"", screen);
        Assert.Contains("\"袖子\"", screen);
        // Before the swap, the selected-edge image marks the current part. After clicking the
        // second button, an unselected edge must still show on at least one button.
        Assert.Contains("ClothItemPictureButton(Clone): (image selectedEdge)", screen);
        app.Do("click ClothItemPictureButton(Clone)#1");
        Assert.Contains("\"clothItems\":[\"zhuti1\",\"lingzi2\",\"xiuzi1\"]", Model(app));
        Assert.Contains("ClothItemPictureButton(Clone): (image unSelectedEdge)", app.Screen());
    }

    [Fact] // J4.4
    public void TilingSliderRetilesFabric()
    {
        using var app = NewDesign();
        Assert.Contains("TilingSlider: [slider 2]", app.Screen());
        // Saving with the slider at zero must still write finite numbers into the designs JSON.
        app.Do("call TilingSlider Slider set_value 0");
        app.Do("click SaveBtn");
        Assert.DoesNotContain("Infinity", Designs(app));
        app.Do("call TilingSlider Slider set_value 0.5");
        Assert.Contains("[slider 0.5]", app.Screen());
        app.Do("click SaveBtn");
        // Carriage returns are removed so the expected pretty-printed snippet, with a newline and
        // sixteen spaces, matches whatever line endings the file was written with.
        Assert.Contains("\"textureScale_x\": [\n                20.0", Designs(app).Replace("\r", ""));
    }

    [Fact] // J4.7, shown in my designs after a restart
    public void SaveDesignWritesJsonAndPreviewAndSurvivesRestart()
    {
        string dir;
        string preview;
        // The inner block ends before the second App is built on the same directory, so the first
        // App is disposed before the restart.
        using (var app = NewDesign())
        {
            dir = app.Dir;
            app.Do("click UserFabricButton(Clone)#1");
            app.Do("click SaveBtn");
            string json = Designs(app);
            Assert.Contains("\"fml0_TShirt_2\"", json);
            Assert.Contains("\"zhuti1\"", json);
            // Takes the text after the previewName key up to the next quote. That name is used to
            // find the screenshot file and, after the restart, the Preview image.
            preview = json.Split("\"previewName\": \"")[1].Split('"')[0];
            // An RGB PNG (colour type 2), as Unity writes an RGB24 shot.
            Assert.Equal(2, File.ReadAllBytes(Path.Combine(dir, "persistent", "designSreenShot", preview + ".png"))[25]);
        }
        using (var again = new App(dir))
        {
            // My designs is reached through the MyTab page after signing in. The assertion shows
            // the list is rebuilt from the saved files in the reused directory.
            again.SignIn();
            again.Do("click MyTab");
            again.Do("click DesignBtn");
            string screen = again.Screen();
            Assert.Contains("DesignManagerCanvas", screen);
            Assert.Contains("Preview: (raw " + preview + ")", screen);
        }
    }

    [Fact] // J4.8
    public void RestoreBringsBackSavedFabric()
    {
        using var app = NewDesign();
        app.Do("click UserFabricButton(Clone)#1");
        app.Do("click SaveBtn");
        // Switching to the first fabric after saving shows the model really changed, so the
        // restore has something to undo.
        app.Do("click UserFabricButton(Clone)#0");
        Assert.Contains("\"textures\":[\"fml0_TShirt_1\"", Model(app));
        app.Do("click RestoreBtn");
        Assert.Contains("\"textures\":[\"fml0_TShirt_2\"", Model(app));
    }

    [Fact] // J4.9
    public void SizeChartShowsAndCloses()
    {
        using var app = NewDesign();
        app.Do("click DetailsBtn");
        string screen = app.Screen();
        Assert.Contains("DetailsCanvas", screen);
        Assert.Contains("TShirtView", screen);
        // A size image of none would mean the chart opened without a picture.
        Assert.DoesNotContain("SizeImage: (raw none)", screen);
        app.Do("click DetailsCanvas/CloseBtn");
        Assert.DoesNotContain("DetailsCanvas", app.Screen());
    }

    [Fact] // J4.10
    public void LeavingGoesToCardsOrToMyDesigns()
    {
        using var app = NewDesign();
        app.Do("click " + View + "/CloseBtn");
        string screen = app.Screen();
        Assert.DoesNotContain(View, screen);
        Assert.Contains("SelectCanvas", screen);
        app.Do("click Card0");
        // After a save, closing the pattern view leads to the design manager instead of the card
        // page. The earlier unsaved close went back to the cards.
        app.Do("click SaveBtn");
        app.Do("click " + View + "/CloseBtn");
        screen = app.Screen();
        Assert.DoesNotContain(View, screen);
        Assert.Contains("DesignManagerCanvas", screen);
    }

    [Fact] // J4.12
    public void MyDesignsReopenAndDeleteWithConfirmation()
    {
        using var app = NewDesign();
        app.SignIn();
        app.Do("click UserFabricButton(Clone)#1");
        app.Do("click SaveBtn");
        app.Do("click " + View + "/CloseBtn");
        // My designs shows over the centre, and lists a second design saved after 首页.
        Assert.Matches("\n  MyCenterCanvas\n[\\s\\S]*\n  DesignManagerCanvas\n", app.Screen());
        app.Do("click MainTab");
        app.Do("call SceneController SceneController OnClickClothBtn 0");
        app.Do("click Card0");
        app.Do("click SaveBtn");
        app.Do("click " + View + "/CloseBtn");
        // Splitting on the item name and subtracting one counts how many times it occurs, which
        // must be two designs.
        Assert.Equal(2, app.Screen().Split("DesignItem(Clone)").Length - 1);
        app.Do("click EditBtn");
        Assert.Contains(View, app.Screen());
        Assert.Contains("\"textures\":[\"fml0_TShirt_2\"", Model(app));
        app.Do("click " + View + "/CloseBtn");
        app.Do("click DeleteBtn");
        Assert.Contains("确定要删除这个设计吗？", app.Screen());
        app.Do("click BtnTipsCanvas/OkBtn");
        // Skip(1) drops the text before the first occurrence, so Single means exactly one design
        // item is left.
        Assert.Single(app.Screen().Split("DesignItem(Clone)").Skip(1));
        // Deleting marks the design inactive in the JSON rather than removing its entry, but its
        // screenshot file is removed, leaving one.
        Assert.Contains("\"active\": false", Designs(app));
        Assert.Single(Directory.GetFiles(Path.Combine(app.Dir, "persistent", "designSreenShot")));
    }

    [Fact] // J4.12b
    public void DesignCentreListsPreviewsAndDeletes()
    {
        using var app = NewDesign();
        app.Do("click SaveBtn");
        app.Do("click " + View + "/CloseBtn");
        app.Do("click DesignManagerCanvas/CloseBtn");
        // After a pillow, the T-shirt design re-opened from the centre offers T-shirt fabrics.
        app.Do("call SceneController SceneController OnClickClothBtn 3");
        app.Do("click Card0");
        app.Do("click " + View + "/CloseBtn");
        app.Do("click DCenterBtn");
        app.Do("click EditBttn");
        // The fabric image shows the T-shirt fabric even though the pillow was the last garment
        // opened.
        Assert.Contains("FabricImg: (raw fml0_TShirt_1)", app.Screen());
        app.Do("click " + View + "/CloseBtn");
        app.Do("click DesignManagerCanvas/CloseBtn");
        app.Do("click DCenterBtn");
        string screen = app.Screen();
        Assert.Contains("DCenterPreview(Clone)", screen);
        Assert.Contains("DesignInfo: \"定制T恤\"", screen);
        Assert.Contains("price: \"¥79\"", screen);
        app.Do("call SceneController SceneController OnPreviewClick 0");
        // A reply that starts with "ok" means the call reached PreviewCanvas, so the preview
        // canvas exists after OnPreviewClick.
        Assert.StartsWith("ok", app.Do("call PreviewCanvas Transform get_childCount"));
        // The surrounding newlines and indentation match only the canvas's own line, not child
        // paths that contain its name.
        Assert.DoesNotContain("\n  DCenterCanvas\n", app.Screen());
        app.Do("call SceneController SceneController OnClickReturnDesign");
        // The centre canvas is shown again directly, so the delete-mode check does not depend on
        // which screen OnClickReturnDesign leaves open.
        app.Do("call SceneController SceneController SetActiveDCenterCanvas true");
        app.Do("click DCenterCanvas/DeleteModeBtn");
        app.Do("click DelBttn");
        Assert.DoesNotContain("DCenterPreview(Clone)", app.Screen());
        Assert.Contains("\"active\": false", Designs(app));
    }

    [Fact] // J4.16
    public void LightSliderSetsLightIntensity()
    {
        using var app = new App();
        // The slider starts at 1, and moving it to 0.5 must show up unchanged as the light's
        // intensity reported by the call.
        Assert.Contains("LightSlider: [slider 1]", app.Screen());
        app.Do("call LightSlider Slider set_value 0.5");
        Assert.Equal("ok: 0.5", app.Do("call \"Directional Light\" Light get_intensity").Trim());
    }

    [Fact] // J4.11
    public void MagazineComposeExportCloseAndDelete()
    {
        using var app = NewDesign();
        app.Do("click UserFabricButton(Clone)#1");
        app.Do("click SaveBtn");
        app.Do("click MagazineBtn");
        string screen = app.Screen();
        Assert.Contains("MagazineCanvas", screen);
        Assert.Contains("Image: (raw magazine2)", screen);
        Assert.Contains("Fabric: (raw fml0_TShirt_2)", screen);
        // The model's picture on the page and on the copy the export shoots.
        Assert.Equal(2, screen.Split("ModelImage: (raw modelMagazineImgName)").Length - 1);
        app.Do("click MagazineBGButton(Clone)#1");
        Assert.Contains("MagazineBG: (raw magazine2)", app.Screen());
        app.Do("call SizeSlider Slider set_value 0.5");
        // A size of 0.5 scales x and y to 0.5 while z stays at 1.
        Assert.Equal("ok: (0.5, 0.5, 1.0)", app.Do("call MagazineCanvas/ModelPos Transform get_localScale").Trim());
        app.Do("key RightArrow");
        // One RightArrow press moves the model from the origin by 1 along x.
        Assert.Equal("ok: (1.0, 0.0, 0.0)", app.Do("call MagazineCanvas/ModelPos Transform get_localPosition").Trim());
        app.Do("click MagazineCanvas/SaveBtn");
        Assert.Contains("Text: \"导出杂志保存成功\"", app.Screen());
        // Exactly one PNG must be in the magazine folder after a single export.
        Assert.Single(Directory.GetFiles(Path.Combine(app.Dir, "persistent", "magazine"), "*.png"));
        app.Do("click MagazineCanvas/CloseBtn");
        screen = app.Screen();
        Assert.DoesNotContain("\n  MagazineCanvas\n", screen);
        Assert.Contains(View, screen);
        app.Do("click MagazineBtn");
        app.Do("click MagazineCanvas/DeleteDesignBtn");
        // Deleting from the magazine page also marks the design inactive in the designs JSON.
        Assert.Contains("\"active\": false", Designs(app));
    }

    [Fact] // J4.13, categories kept after a restart
    public void FabricLibraryCategoriesAndPictures()
    {
        string dir;
        using (var app = new App())
        {
            dir = app.Dir;
            string png = RedPng(app);
            app.Do("click FabricLibraryBtn");
            Assert.Contains("FabricMenuButton(Clone): \"棉布\"", app.Screen());
            app.Do("type FabricCatName 丝绸面料");
            app.Do("click AddCatBtn");
            app.Do("click EditCatBtn");
            app.Do("type FabricCatEditName 真丝面料");
            app.Do("click SaveCatBtn");
            app.Do("click AddFabricBtn");
            app.Do("pick " + png);
            app.Do("click AddImageBtn");
            app.Do("type ImageName red");
            app.Do("click AddFabricDialog/SaveBtn");
            string screen = app.Screen();
            Assert.Contains("FabricMenuButton(Clone): \"真丝面料\"", screen);
            Assert.Contains("Text: \"red\"", screen);
            // The first category added here is stored under the fml4 folder. Renaming it does not
            // move the saved picture out of that folder.
            Assert.True(File.Exists(Path.Combine(dir, "persistent", "textures", "fml4", "red.png")));
            app.Do("click DeleteModeBtn");
            // Delete buttons only act in delete mode, so DeleteModeBtn is clicked first. The path
            // targets the delete button inside the listed picture.
            app.Do("click Fabrics/UserFabricButton2(Clone)/DelBttn");
            Assert.DoesNotContain("Text: \"red\"", app.Screen());
            // A one-character category names an unnamed picture after itself.
            app.Do("type FabricCatName 丝");
            app.Do("click AddCatBtn");
            app.Do("click AddFabricBtn");
            app.Do("click AddImageBtn");
            app.Do("type ImageName \"\"");
            app.Do("click AddFabricDialog/SaveBtn");
            // The second added category gets the fml5 folder. The wildcard allows any suffix after
            // the category name on the unnamed picture's file.
            Assert.Single(Directory.GetFiles(Path.Combine(dir, "persistent", "textures", "fml5"), "丝*.png"));
            app.Do("click FabricManagerView/CloseBtn");
            // No leading spaces after the newline, so this matches only a top-level
            // FabricManagerView line.
            Assert.DoesNotContain("\nFabricManagerView", app.Screen());
        }
        using (var again = new App(dir))
        {
            again.Do("click FabricLibraryBtn");
            Assert.Contains("FabricMenuButton(Clone): \"真丝面料\"", again.Screen());
            again.Do("click DeleteModeBtn");
            // The argument 4 matches the fml4 folder where the renamed category was stored. The
            // assertion shows it was removed after the restart.
            again.Do("call FabricManagerView FabricController OnDeleteFabricCat 4");
            Assert.DoesNotContain("真丝面料", again.Screen());
        }
    }

    [Fact] // J4.14
    public void BackgroundSavedAndSetAsSceneBackground()
    {
        using var app = new App();
        app.Do("click BackgroundBtn");
        Assert.Contains("Text: \"bg1\"", app.Screen());
        app.Do("click BackgroundManagerView/MainPanel/SaveBtn");
        // Pressing save before any picture is picked must not put a NullReferenceException in the
        // app log.
        Assert.DoesNotContain("NullReferenceException", app.Log);
        app.Do("pick " + RedPng(app));
        app.Do("click AddImageBtn");
        app.Do("type ImageName mybg");
        app.Do("click BackgroundManagerView/MainPanel/SaveBtn");
        Assert.True(File.Exists(Path.Combine(app.Dir, "persistent", "background", "mybg.png")));
        Assert.Contains("Text: \"mybg\"", app.Screen());
        app.Do("click BackgroundButton(Clone)");
        Assert.Contains("PreviewBgCanvas", app.Screen());
        app.Do("click SetBgBtn");
        // The scene background shows the new picture by its saved name.
        Assert.Contains("BackgroundImage: (raw mybg)", app.Screen());
        // A second save lists each personal background once.
        app.Do("click BackBtn");
        app.Do("type ImageName mybg2");
        app.Do("click BackgroundManagerView/MainPanel/SaveBtn");
        // Only the text between the personal and default section headers is kept, so default
        // background buttons are not counted.
        string mine = app.Screen().Split("PersonalBackgrounds")[1].Split("DefaultBackgrounds")[0];
        // Two buttons, mybg and mybg2, mean the first background was not listed twice after the
        // second save.
        Assert.Equal(2, mine.Split("BackgroundButton(Clone)").Length - 1);
        Assert.Contains("Text: \"mybg\"", mine);
    }

    [Fact] // J4.1b
    public void OldChooseClothesScreenOpensPatternView()
    {
        using var app = new App();
        app.Do("click ChooseClothesBtn");
        string screen = app.Screen();
        Assert.Contains("ChooseClothesView", screen);
        // Model buttons are listed with their images before any choice, so the click on #1 below
        // selects a different model.
        Assert.Contains("ModelButton(Clone): (image 2)", screen);
        app.Do("click ModelButton(Clone)#1");
        Assert.Contains("modelSelected: (image 2)", app.Screen());
        app.Do("click ChooseClothesView/NextBtn");
        screen = app.Screen();
        // This matches only the top-level line, showing the old screen closed when the pattern
        // view opened.
        Assert.DoesNotContain("\nChooseClothesView", screen);
        Assert.Contains(View, screen);
        Assert.Contains("\"clothItems\":[\"zhuti1\"", Model(app));
    }
}
