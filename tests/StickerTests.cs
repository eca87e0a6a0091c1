using System;
using System.IO;
using System.Linq;
using ShopServer;
using Xunit;

public class StickerTests
{
    // An 8x8 red PNG for the picker.
    const string RedPng = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR42mM4ISeHFTEMLQkAkL9BAc9woTwAAAAASUVORK5CYII=";

    // The pattern view of the T-shirt, its sticker positions, and the first one (前胸, item 20).
    static void OpenFrontPosition(App app)
    {
        app.Do("click TShirtBtn");
        app.Do("click Card0");
        app.Do("click StickerBtn");
        app.Do("click ClothItemPictureButton(Clone)");
    }

    static int[] SystemStickers(string position, string type)
    {
        lock (Shop.State) return Shop.State.Stickers.Where(s => s.userOrSystem == 2 && s.position == position && s.type == type).Select(s => s.id).OrderBy(i => i).ToArray();
    }

    static string StickerFile(App app, int position, int categ, int id) =>
        Path.Combine(app.Dir, "persistent", "sticker", position.ToString(), categ.ToString(), id + ".png");

    static string Part(string screen, string from, string to)
    {
        int a = screen.IndexOf(from, StringComparison.Ordinal);
        Assert.True(a >= 0, from + " not on screen:\n" + screen);
        int b = screen.IndexOf(to, a + from.Length, StringComparison.Ordinal);
        return b < 0 ? screen.Substring(a) : screen.Substring(a, b - a);
    }

    static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

    // J4.5: positions with their pictures, an online category's first page downloaded and saved, a pick
    // shown on the model with the print surcharge in the price, the "no sticker" button, the short
    // category list of the sleeve badge, and the recent list after a restart.
    [Fact]
    public void StickerOnPositionShowsOnModelAndStaysRecentAfterRestart()
    {
        int[] people = SystemStickers("20", "2");
        string dir;
        using (var app = new App())
        {
            dir = app.Dir;
            app.SignIn();
            app.Do("click TShirtBtn");
            app.Do("click Card0");
            app.Do("click StickerBtn");
            string positions = app.Screen();
            Assert.Contains("Picture: (image qianxiong)", positions);
            Assert.Contains("Picture: (image houbei)", positions);
            Assert.Contains("Picture: (image xiubiao)", positions);
            app.Do("click ClothItemPictureButton(Clone)");
            app.Do("click StickerMenuContent/MenuButton(Clone)#2");
            string list = Part(app.Screen(), "PatternContent3", "StickerManagerBtn");
            Assert.Contains("NoSticker: \"无\"", list);
            foreach (int id in people)
            {
                Assert.Contains("(raw " + id + ")", list);
                Assert.True(File.Exists(StickerFile(app, 20, 2, id)));
            }

            app.Do("click PatternContent3/StickerPictureButton(Clone)#1");
            Assert.Contains("qianxiong: (texture " + people[0] + ")", app.Screen());
            float price;
            lock (Shop.State) price = Shop.State.Models.First(m => m.id == 1).price;
            app.Do("click PlaceOrderBtn");
            Assert.Contains("ModelPrice: \"¥" + (price + Shop.State.Surcharge) + "\"", app.Screen());
            app.Do("click PayCanvas/CloseBtn");

            app.Do("click PatternContent3/StickerPictureButton(Clone)#0");
            Assert.DoesNotContain("qianxiong:", app.Screen());
            app.Do("click PlaceOrderBtn");
            Assert.Contains("ModelPrice: \"¥" + price + "\"", app.Screen());
            app.Do("click PayCanvas/CloseBtn");

            // The sleeve badge (item 22) offers only 最近, 我的 and 文字.
            app.Do("click StickerBtn");
            app.Do("click ClothItemPictureButton(Clone)#2");
            string tabs = Part(app.Screen(), "StickerMenuContent", "PatternContent3");
            Assert.Equal(3, Count(tabs, "MenuButton(Clone)"));
            Assert.Contains("\"最近\"", tabs);
            Assert.Contains("\"我的\"", tabs);
            Assert.Contains("\"文字\"", tabs);
        }

        using (var again = new App(dir))
        {
            again.SignIn();
            OpenFrontPosition(again);
            string recent = Part(again.Screen(), "PatternContent3", "StickerManagerBtn");
            Assert.Contains("(raw " + people[0] + ")", recent);
            Assert.DoesNotContain("(raw " + people[1] + ")", recent);
        }
    }

    // J4.6: the manager opens on 我的 (empty, with the upload button); an online category lists the
    // server's first page of 7 with a load-more button that replaces it with the next page; a download
    // is saved under the position and category, and closing shows it in the pattern view's list.
    [Fact]
    public void ManagerListsOnlineCategoryPageByPageAndDownloads()
    {
        int[] other = SystemStickers("20", "7");
        Assert.True(other.Length > 7);
        using var app = new App();
        app.SignIn();
        OpenFrontPosition(app);
        app.Do("click StickerManagerBtn");
        string manager = Part(app.Screen(), "StickerManagerCanvas", "CloseBtn");
        Assert.Contains("\"暂无贴图\"", manager);
        Assert.Contains("UploadBtn", manager);
        Assert.Contains("Position: (image qianxiong)", manager);
        Assert.DoesNotContain("\"最近\"", manager);

        app.Do("click Menu/MenuButton(Clone)#6");
        manager = Part(app.Screen(), "StickerManagerCanvas", "CloseBtn");
        Assert.DoesNotContain("UploadBtn", manager);
        Assert.Equal(7, Count(manager, "Download: (image)"));
        foreach (int id in other.Take(7)) Assert.Contains("Sticker: (raw " + id + ")", manager);
        Assert.Contains("\"加载更多\"", manager);

        app.Do("click StickerPicture(Clone)/Sticker#1");
        Assert.Contains("Saved: (image)", app.Screen());
        Assert.True(File.Exists(StickerFile(app, 20, 7, other[1])));

        app.Do("click LoadMoreStickers(Clone)");
        manager = Part(app.Screen(), "StickerManagerCanvas", "CloseBtn");
        foreach (int id in other.Skip(7)) Assert.Contains("Sticker: (raw " + id + ")", manager);
        Assert.DoesNotContain("(raw " + other[0] + ")", manager);
        Assert.DoesNotContain("加载更多", manager);

        app.Do("click StickerManagerCanvas/CloseBtn");
        string screen = app.Screen();
        Assert.DoesNotContain("StickerManagerCanvas", screen);
        string list = Part(screen, "PatternContent3", "StickerManagerBtn");
        Assert.Contains("(raw " + other[1] + ")", list);
        Assert.Equal(2, Count(list, "StickerPictureButton(Clone)"));
    }

    // J4.6 upload: no picture chosen uploads nothing; a chosen one goes to the server as the user's own
    // sticker for the position and 我的, is saved as <id>.png and listed in the manager and the pattern view.
    [Fact]
    public void UploadedStickerIsSavedAndListed()
    {
        using var app = new App();
        string phone = app.SignIn();
        int me;
        lock (Shop.State) me = Shop.State.Users.First(u => u.phone == phone).id;
        OpenFrontPosition(app);
        app.Do("click StickerManagerBtn");
        app.Do("pick");
        app.Do("click UploadBtn");
        app.Do("click PickerBtn");
        lock (Shop.State) Assert.DoesNotContain(Shop.State.Stickers, s => s.userId == me);
        Assert.False(Directory.Exists(Path.Combine(app.Dir, "persistent", "sticker", "20", "1")));

        string png = Path.Combine(app.Dir, "mine.png");
        File.WriteAllBytes(png, Convert.FromBase64String(RedPng));
        app.Do("pick " + png);
        app.Do("click UploadBtn");
        app.Do("click PickerBtn");
        Sticker mine;
        lock (Shop.State) mine = Shop.State.Stickers.Single(s => s.userId == me);
        Assert.Equal(("20", "1", 1), (mine.position, mine.type, mine.userOrSystem));
        Assert.StartsWith("https://", mine.picture);
        Assert.True(File.Exists(StickerFile(app, 20, 1, mine.id)));
        string manager = Part(app.Screen(), "StickerManagerCanvas", "CloseBtn");
        Assert.Contains("Sticker: (raw " + mine.id + ")", manager);
        Assert.Contains("Delete: (image)", manager);
        Assert.DoesNotContain("暂无贴图", manager);

        app.Do("click StickerManagerCanvas/CloseBtn");
        Assert.Contains("(raw " + mine.id + ")", Part(app.Screen(), "PatternContent3", "StickerManagerBtn"));

        // A refused sticker (the login ran out) closes the wait overlay and says why.
        lock (Shop.State) foreach (var t in Shop.State.Tokens.Where(t => t.Value == me).ToList()) Shop.State.Tokens.Remove(t.Key);
        app.Do("click StickerManagerBtn");
        app.Do("click UploadBtn");
        Assert.Contains("登录失效", app.Do("click PickerBtn"));
        Assert.DoesNotContain("WaitCanvas", app.Screen());
    }

    // Delete: a downloaded sticker that is in the recent list is deleted once from the manager: its file
    // and recent entry are gone and it is offered for download again; the server keeps it.
    [Fact]
    public void DeletedStickerLeavesFolderAndRecentList()
    {
        int[] people = SystemStickers("20", "2");
        using var app = new App();
        app.SignIn();
        OpenFrontPosition(app);
        app.Do("click StickerMenuContent/MenuButton(Clone)#2");
        app.Do("click PatternContent3/StickerPictureButton(Clone)#1");
        string recentFile = Path.Combine(app.Dir, "persistent", "recentlyStickers.json");
        Assert.Contains("\"" + people[0] + "\"", File.ReadAllText(recentFile));

        app.Do("click StickerManagerBtn");
        app.Do("click Menu/MenuButton(Clone)#1");
        Assert.Equal(people.Length, Count(app.Screen(), "Delete: (image)"));
        app.Do("click StickerPicture(Clone)/Sticker#0");
        Assert.False(File.Exists(StickerFile(app, 20, 2, people[0])));
        Assert.True(File.Exists(StickerFile(app, 20, 2, people[1])));
        Assert.DoesNotContain("\"" + people[0] + "\"", File.ReadAllText(recentFile));
        Assert.Equal(1, Count(app.Log, "DeleteSticker: " + people[0]));
        string manager = Part(app.Screen(), "StickerManagerCanvas", "CloseBtn");
        Assert.Contains("Sticker: (raw " + people[0] + ") [button]\n            Download: (image)", manager);
        lock (Shop.State) Assert.Contains(Shop.State.Stickers, s => s.id == people[0]);

        app.Do("click StickerManagerCanvas/CloseBtn");
        app.Do("click StickerMenuContent/MenuButton(Clone)#0");
        Assert.DoesNotContain("(raw " + people[0] + ")", Part(app.Screen(), "PatternContent3", "StickerManagerBtn"));
    }
}
