/*
 * Tests for buyer shows, comments, likes, notices, the menu tabs, dialogs, the loading screen and
 * quitting, each driven through the app's console while `Shop.State` is read directly. Helper
 * users act over HTTP: `NewUser` registers and logs in through the server's endpoints, and `Of`
 * builds a `U` from the state, holding its id, latest token and nickname. `PaidOrder` places an
 * order, then marks it paid and shipped through in-process calls, because payment never completes
 * otherwise. `NewShow`, `Comment`, `Reply` and `Like` build data on top of that order. `Node`,
 * `Canvas` and `Rows` cut the indented screen text into one object's subtree, so assertions only
 * look where they mean to. `Shop.State` is shared by every test, so expectations that depend on
 * other rows, such as the hot order, are computed from that state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ShopServer;
using Xunit;

// Buyer shows, comments, likes, notices, the menu tabs, dialogs, loading and quit (jobs §6, §7, §9),
// begun behind payment: orders are paid and shipped through the server's in-process calls, a second
// user's likes and comments are posted over HTTP as that user.
public class ShowTests
{
    /// <summary>
    /// One client shared by every request that `Post` sends.
    /// </summary>
    static readonly HttpClient http = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true });

    /// <summary>
    /// Sends a form post and blocks on the reply. The JSON `status` must be 0, or the assertion
    /// fails the test; otherwise the `result` element is returned.
    /// </summary>
    static JsonElement Post(string path, Dictionary<string, string> form)
    {
        string body = http.PostAsync(Shop.App.BaseUrl + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        JsonElement root = JsonDocument.Parse(body).RootElement;
        Assert.Equal(0, root.GetProperty("status").GetInt32());
        return root.GetProperty("result");
    }

    /// <summary>A user's id and current token (the app's user after SignIn, or one made over HTTP).</summary>
    sealed class U
    {
        /// <summary>
        /// `Token` and `Id` go with every request this user makes.
        /// </summary>
        public int Id; public string Token, Nick;
        public JsonElement Post(string path, params string[] kv)
        {
            // Every form starts with the user's token and id. The pairs after them are read two at
            // a time as key then value, so a later key that repeats "token" replaces it.
            var form = new Dictionary<string, string> { ["token"] = Token, ["userId"] = Id.ToString() };
            for (int i = 0; i < kv.Length; i += 2) form[kv[i]] = kv[i + 1];
            return ShowTests.Post(path, form);
        }
    }

    static U Of(string phone)
    {
        lock (Shop.State)
        {
            User u = Shop.State.Users.First(x => x.phone == phone);
            // Takes the last entry in `Tokens` for the user, which is the token the latest login
            // left there.
            return new U { Id = u.id, Token = Shop.State.Tokens.Last(t => t.Value == u.id).Key, Nick = u.nickname };
        }
    }

    static U NewUser()
    {
        string phone = Shop.NewPhone();
        // Asks for a code, then registers with the code read straight from `Shop.State.Codes` and
        // logs in, so `Of` finds a token.
        Post("/userverify/send", new() { ["phone"] = phone });
        Post("/customizationAppUserSyrevik/register", new() { ["phone"] = phone, ["code"] = Shop.State.Codes[phone], ["password"] = "pw" });
        Post("/customizationAppUserSyrevik/login", new() { ["phone"] = phone, ["password"] = "pw" });
        return Of(phone);
    }

    /// <summary>Places an order (T-shirt, size M), marks it paid and shipped; confirms receipt unless the app is to. Answers the sub-order id.</summary>
    static int PaidOrder(U u, bool confirm = true)
    {
        string files = Shop.App.BaseUrl + "/file/";
        // Places a size M T-shirt order directly with pay way 1, using files the server already
        // holds as screenshots.
        JsonElement r = u.Post("/customizationAppIndentMainSyrevik/placeTheOrderDirectly", "consignee", "张三", "phone", "13900000000", "provinces", "北京",
            "cities", "北京", "areas", "1", "detailedAddress", "路1号", "quantity", "1", "modelId", "1", "shellFabricId", "1", "size", "M",
            "screenshotFront", files + "size1.png", "screenshotVerso", files + "size2.png", "modeOfPayment", "1", "styleJson", "{}");
        JsonElement order = r.GetProperty("indentModel");
        int id = order.GetProperty("id").GetInt32();
        // Payment and shipping are set in process, with one tracking record, so the order reaches
        // the state where receipt can be confirmed.
        Shop.State.MarkPaid(id);
        Shop.State.Ship(id, "SF" + id, ("2024-01-01 10:00", "已发货"));
        // With `confirm` false the order stays shipped, so a test can confirm receipt through the
        // app instead.
        if (confirm) u.Post("/customizationAppIndentSyrevik/confirmReceipt", "customizationAppIndentSyrevikId", id.ToString());
        // The show needs the sub-order id, which is the first item of the order.
        return order.GetProperty("customizationAppIndentSubsidiarySyrevikModels")[0].GetProperty("id").GetInt32();
    }

    /// <summary>A posted show of u (its own completed order), with two photos.</summary>
    static int NewShow(U u, string text)
    {
        int sub = PaidOrder(u);
        string files = Shop.App.BaseUrl + "/file/";
        // The show is posted visible, with `ifShow` 1, and with two screenshots and one picture;
        // the new show's id is returned.
        return u.Post("/customizationAppBuyersShowSyrevik/save", "comment", text, "ifShow", "1", "indentSubsidiaryId", sub.ToString(), "model3dId", "1",
            "screenshotFront", files + "size1.png", "screenshotVerso", files + "size2.png", "picture1", files + "size3.png").GetProperty("id").GetInt32();
    }

    static int Comment(U u, int show, string text) =>
        u.Post("/customizationAppBuyersShowCommentSyrevik/save", "buyersShowId", show.ToString(), "comment", text).GetProperty("id").GetInt32();

    /// <summary>
    /// `type` 0 is a reply to the comment itself; the thread test sees `type` 1 used for a reply to
    /// a reply.
    /// </summary>
    static int Reply(U u, int comment, string text) =>
        u.Post("/customizationAppBuyersShowCommentCommentSyrevik/save", "buyersShowCommentId", comment.ToString(), "type", "0", "comment", text).GetProperty("id").GetInt32();

    /// <summary>
    /// Type 1 is used for shows, 2 for comments and 3 for replies in the tests below. Each call
    /// toggles the like.
    /// </summary>
    static void Like(U u, int type, int id) => u.Post("/customizationAppPraiseSyrevik/click", "type", type.ToString(), "targetId", id.ToString());

    /// <summary>
    /// Checks the server's like set directly, under the lock.
    /// </summary>
    static bool Liked(U u, int type, int id) { lock (Shop.State) return Shop.State.Likes.Contains((u.Id, type, id)); }

    /// <summary>The named object's line and subtree in a screen ("" when not shown): a canvas, or a row of one.</summary>
    static string Node(string screen, string name)
    {
        // Matches a line made only of indentation, the name and an optional ": …" rest, so "0"
        // does not match "10". Only the first such line counts.
        Match m = Regex.Match(screen, "^( *)" + Regex.Escape(name) + "(:.*)?$", RegexOptions.Multiline);
        if (!m.Success) return "";
        int indent = m.Groups[1].Length;
        // Lines that follow are kept while they are indented deeper than the match. For "  A: x\n
        // B\n  C", name A gives "  A: x\n    B".
        var lines = screen.Substring(m.Index).Split('\n');
        return string.Join("\n", lines.Take(1).Concat(lines.Skip(1).TakeWhile(l => l.Length - l.TrimStart(' ').Length > indent)));
    }

    static string Canvas(string screen, string name) => Node(screen, name);

    /// <summary>
    /// Counts lines holding exactly that object name, indented by at least one space, with or
    /// without a ": …" part.
    /// </summary>
    static int Rows(string canvas, string row) => Regex.Matches(canvas, "^ +" + Regex.Escape(row) + "(:.*)?$", RegexOptions.Multiline).Count;

    static string Photo()
    {
        // Copies a picture the server already holds into a fresh temp folder; the path is handed
        // to the app as the file its picker returns.
        string file = Path.Combine(Directory.CreateTempSubdirectory("photo").FullName, "photo.png");
        File.WriteAllBytes(file, Shop.State.Files["size3.png"].data);
        return file;
    }

    /// <summary>Signs in and posts the user's show (the newest in the feed).</summary>
    static (U me, int show) SignInWithShow(App app, string text)
    {
        U me = Of(app.SignIn());
        // The show is posted after sign-in, so it is this user's newest and comes first in the
        // newest feed.
        return (me, NewShow(me, text));
    }

    // J6.1: a completed order's show is posted from the order card with a picked photo and text.
    [Fact]
    public void PostShowForCompletedOrder()
    {
        using var app = new App(pickerFile: Photo());
        U me = Of(app.SignIn());
        // The order is left unconfirmed so the receipt is confirmed from the order card.
        PaidOrder(me, confirm: false);
        app.Do("click MyTab");
        app.Do("click MyOrderBtn");
        app.Do("click GetBtn");
        Assert.Contains("交易成功", Canvas(app.Screen(), "MyOrderCanvas"));
        app.Do("click GotoShowBtn");
        app.Do("click AddImageBtn");
        // The picker answers with the file given to `App`, so one thumbnail appears.
        app.Do("click PickerBtn");
        Assert.Equal(1, Rows(Canvas(app.Screen(), "GotoShowCanvas"), "GotoShowImage(Clone)"));
        app.Do("type ReportText 很好看的T恤");
        app.Do("click ReportBtn");

        string screen = app.Screen();
        string feed = Canvas(screen, "BuyAFamilyShowCanvas");
        Assert.Contains("Content: \"很好看的T恤\"", feed);
        // Four images are shown: both screenshots, the downloaded screenshot again, and the picked
        // photo.
        Assert.Equal(4, Rows(Node(feed, "0"), "ShowImage(Clone)"));  // two screenshots, the downloaded screenshot again and the photo
        // Posting closes both the post canvas and the personal centre and opens the feed.
        Assert.Equal("", Canvas(screen, "GotoShowCanvas"));
        Assert.Equal("", Canvas(screen, "MyCenterCanvas"));
        Show s;
        lock (Shop.State) s = Shop.State.Shows.Last(x => x.userId == me.Id);
        Assert.Equal("很好看的T恤", s.comment);
        // The picked photo was uploaded, so the server holds a file under the last part of
        // `picture2`.
        Assert.True(Shop.State.Files.ContainsKey(s.picture2.Split('/').Last()));
        app.Do("click AllTab");
        string card = Canvas(app.Screen(), "MyOrderCanvas");
        Assert.Contains("已晒单", card);
        // The order card now reports the show as posted and no longer offers posting.
        Assert.DoesNotContain("去晒单", card);
    }

    // J6.1: photos picked for one item of an order are not posted with another item chosen after.
    [Fact]
    public void PhotosDroppedOnItemSwitch()
    {
        using var app = new App(pickerFile: Photo());
        U me = Of(app.SignIn());
        string files = Shop.App.BaseUrl + "/file/";
        // Each call saves one cart row and answers its id as text, so two calls give the two rows
        // the order buys.
        string Row() => me.Post("/customizationAppShoppingCartSyrevik/save", "modelId", "1", "shellFabricId", "1", "quantity", "1", "size", "M",
            "screenshotFront", files + "size1.png", "screenshotVerso", files + "size2.png").GetProperty("id").ToString();
        JsonElement order = me.Post("/customizationAppIndentMainSyrevik/buy", "consignee", "张三", "phone", "13900000000", "provinces", "北京",
            "cities", "北京", "areas", "1", "detailedAddress", "路1号", "shoppingCart", Row() + "," + Row(), "modeOfPayment", "1").GetProperty("indentModel");
        int id = order.GetProperty("id").GetInt32();
        Shop.State.MarkPaid(id);
        Shop.State.Ship(id, "SF" + id, ("2024-01-01 10:00", "已发货"));
        me.Post("/customizationAppIndentSyrevik/confirmReceipt", "customizationAppIndentSyrevikId", id.ToString());
        app.Do("click MyTab");
        app.Do("click MyOrderBtn");
        app.Do("click GotoShowBtn");
        app.Do("click AddImageBtn");
        app.Do("click PickerBtn");
        // The toggle chooses the second item, after a photo was already picked for the first one.
        app.Do("toggle 1 on");
        app.Do("type ReportText 第二件");
        app.Do("click ReportBtn");
        Show s;
        lock (Shop.State) s = Shop.State.Shows.Last(x => x.userId == me.Id);
        // The show belongs to the second sub-order, and the earlier photo was dropped, so
        // `picture1` is empty.
        Assert.Equal(order.GetProperty("customizationAppIndentSubsidiarySyrevikModels")[1].GetProperty("id").GetInt32(), s.indentSubsidiaryId);
        Assert.Equal("", s.picture1);
    }

    // J6.2: newest and hot, more on scrolling, and my shows only (with their delete button).
    [Fact]
    public void BrowseShowsNewestHotMoreAndMine()
    {
        using var app = new App();
        U b = NewUser();
        // Six shows from another user, oldest first, so my show posted next is the newest.
        var others = Enumerable.Range(1, 6).Select(i => NewShow(b, "别人的秀" + i)).ToList();
        Like(b, 1, others[0]);  // the oldest is hot too
        var (me, show) = SignInWithShow(app, "我的秀");
        Like(b, 1, show);
        Comment(b, show, "赞");
        app.Do("click ShowTab");
        string feed = Canvas(app.Screen(), "BuyAFamilyShowCanvas");
        // Row objects are named by their index and sit eight spaces deep; the first page holds 5.
        Assert.Equal(5, Regex.Matches(feed, "^        \\d+$", RegexOptions.Multiline).Count);
        // The newest come first: my show is row 0 and the other user's sixth show is row 1.
        Assert.Matches("(?s)        0\n.*Content: \"我的秀\".*        1\n.*Content: \"别人的秀6\"", feed);
        // Scrolling to the bottom loads the next page, which reaches the oldest show.
        app.Do("call Shows ScrollRect set_verticalNormalizedPosition 0");
        feed = Canvas(app.Screen(), "BuyAFamilyShowCanvas");
        Assert.True(Regex.Matches(feed, "^        \\d+$", RegexOptions.Multiline).Count >= 7);
        Assert.Contains("别人的秀1", feed);

        app.Do("click HotBtn");
        List<string> hot;
        lock (Shop.State)
            hot = Shop.State.Shows.Where(x => x.ifShow == 1).OrderByDescending(x => Shop.State.PraiseCount(1, x.id) + x.comments).ThenByDescending(x => x.id).Select(x => x.comment).ToList();
        feed = Canvas(app.Screen(), "BuyAFamilyShowCanvas");
        Assert.Contains("HotSelected", feed);
        Assert.Matches("(?s)        0\n.*?Content: \"" + Regex.Escape(hot[0]) + "\"", feed);
        app.Do("call Shows ScrollRect set_verticalNormalizedPosition 1");
        // Scrolling back up and down again loads one more page in hot order.
        app.Do("call Shows ScrollRect set_verticalNormalizedPosition 0");  // the next page in hot order too
        var shown = Regex.Matches(Canvas(app.Screen(), "BuyAFamilyShowCanvas"), "^          Content: \"(.*)\"$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
        // Two pages of five give the first ten of the computed hot order.
        Assert.Equal(hot.Take(10), shown);

        app.Do("click MyTab");
        app.Do("click MyShowBtn");
        feed = Canvas(app.Screen(), "BuyAFamilyShowCanvas");
        // My shows list only my single show, with its delete button and without the newest and hot
        // buttons.
        Assert.Equal(1, Regex.Matches(feed, "^        \\d+$", RegexOptions.Multiline).Count);
        Assert.Contains("Content: \"我的秀\"", feed);
        Assert.Contains("DeleteBtn", feed);
        Assert.DoesNotContain("TopButtons", feed);
        Assert.DoesNotContain("别人的秀", feed);
    }

    // A picture that failed to download is fetched again when the feed reloads.
    [Fact]
    public void FailedPictureFetchedAgain()
    {
        using var app = new App();
        U me = Of(app.SignIn());
        // The picture name is made unique per user, so no other test's file can satisfy it.
        string files = Shop.App.BaseUrl + "/file/", late = "late" + me.Id + ".png";
        me.Post("/customizationAppBuyersShowSyrevik/save", "comment", "迟到的图", "ifShow", "1", "indentSubsidiaryId", PaidOrder(me).ToString(),
            "screenshotFront", files + "size1.png", "picture1", files + late);
        app.Do("click ShowTab");
        // The server has no such file yet, so the image is left with no picture loaded.
        Assert.Contains("ShowImage(Clone): (raw none)", Node(app.Screen(), "0"));
        lock (Shop.State) Shop.State.AddFile(late, Shop.State.Files["size3.png"].data);
        // Reloading the newest feed requests the picture again, and now it loads.
        app.Do("click NewestBtn");
        Assert.DoesNotContain("ShowImage(Clone): (raw none)", Node(app.Screen(), "0"));
    }

    // J6.3: a like flips the icon and count at once and reaches the server after the pause; two quick taps send nothing.
    [Fact]
    public void LikeShowTogglesCountAndServer()
    {
        using var app = new App();
        var (me, show) = SignInWithShow(app, "点赞测试");
        app.Do("click ShowTab");
        app.Do("click 0/PraiseBtn");
        string row = Node(app.Screen(), "0");
        // The icon and count change before anything is sent.
        Assert.Contains("PraiseCount: \"1\"", row);
        Assert.DoesNotContain("NoPraise", row);
        // Running 30 frames lets the pause pass, so the like is sent.
        app.Do("frames 30");
        Assert.True(Liked(me, 1, show));
        Assert.Equal(1, Shop.State.PraiseCount(1, show));

        app.Do("click 0/PraiseBtn");
        // Two quick taps cancel each other, so after the pause the server still holds the like.
        app.Do("click 0/PraiseBtn");
        app.Do("frames 30");
        Assert.True(Liked(me, 1, show));
        // One tap alone now removes the like.
        app.Do("click 0/PraiseBtn");
        app.Do("frames 30");
        Assert.False(Liked(me, 1, show));
        Assert.Contains("PraiseCount: \"0\"", Node(app.Screen(), "0"));
    }

    // J6.4 and J9.2: deleting my show asks first (two buttons); 关闭 keeps it, 确定 deletes it.
    [Fact]
    public void DeleteMyShowAfterConfirmation()
    {
        using var app = new App();
        var (me, show) = SignInWithShow(app, "要删除的秀");
        app.Do("click MyTab");
        app.Do("click MyShowBtn");
        app.Do("click 0/DeleteBtn");
        string dialog = Canvas(app.Screen(), "BtnTipsCanvas");
        Assert.Contains("TipText: \"确定要删除这个肆衣秀吗？\"", dialog);
        Assert.Contains("CloseBtn", dialog);
        // Closing the question keeps the show on the server.
        app.Do("click BtnTipsCanvas/CloseBtn");
        Assert.Equal("", Canvas(app.Screen(), "BtnTipsCanvas"));
        lock (Shop.State) Assert.Contains(Shop.State.Shows, x => x.id == show);

        app.Do("click 0/DeleteBtn");
        app.Do("click BtnTipsCanvas/OkBtn");
        string screen = app.Screen();
        Assert.DoesNotContain("要删除的秀", screen);
        lock (Shop.State) Assert.DoesNotContain(Shop.State.Shows, x => x.id == show);
        // After the feed is closed and reopened, the deleted show is still gone.
        app.Do("click BuyAFamilyShowCanvas/CloseBtn");
        app.Do("click ShowTab");
        Assert.DoesNotContain("要删除的秀", app.Screen());
    }

    // J6.5: the detail page shows the show and its first comment page; more comments after 查看更多 and scrolling.
    [Fact]
    public void ShowDetailWithCommentPages()
    {
        using var app = new App();
        var (me, show) = SignInWithShow(app, "详情测试");
        U b = NewUser();
        // Eleven comments, so the first page of ten leaves one for the next page.
        for (int i = 1; i <= 11; i++) Comment(b, show, "评论" + i);
        app.Do("click ShowTab");
        app.Do("click 0/CommentBtn");
        string page = Canvas(app.Screen(), "OnesShowCanvas");
        Assert.Contains("Title: \"" + me.Nick + "的肆衣秀\"", page);
        Assert.Contains("Content: \"详情测试\"", page);
        Assert.Equal(3, Rows(page, "ShowImage(Clone)"));
        Assert.Contains("CommentCount: \"共11条评论\"", page);
        Assert.Equal(10, Rows(page, "CommentRow(Clone)"));
        // The newest comment is on the first page, and the oldest only comes with the next page.
        Assert.Contains("Content: \"评论11\"", page);
        // A comment sent before the next page loads must not be lost or doubled.
        app.Do("click OnesShowCanvas/CommentBtn");  // a comment posted before the next page stays
        app.Do("type CommentInput 我的新评论");
        app.Do("click OnesShowCanvas/CommentPanel/SendBtn");
        app.Do("click MoreBtn");
        app.Do("call Scroll ScrollRect set_verticalNormalizedPosition 0");
        page = Canvas(app.Screen(), "OnesShowCanvas");
        // That gives 10 + 1 posted + 1 from the next page = 12 rows, and the end label is shown.
        Assert.Equal(12, Rows(page, "CommentRow(Clone)"));
        Assert.Contains("Content: \"我的新评论\"", page);
        Assert.Contains("Content: \"评论1\"", page);
        Assert.Contains("\"没有了\"", page);
    }

    // J6.6: a comment needs text; sent, it shows on the page, counts on the page and in the feed, and notifies the owner.
    [Fact]
    public void CommentOnShow()
    {
        using var app = new App();
        U owner = NewUser();
        int show = NewShow(owner, "评论测试");
        U me = Of(app.SignIn());
        app.Do("click ShowTab");
        app.Do("click 0/CommentBtn");
        app.Do("click OnesShowCanvas/CommentBtn");
        // An empty comment keeps the panel open and posts nothing.
        app.Do("click OnesShowCanvas/CommentPanel/SendBtn");
        Assert.Contains("CommentPanel", Canvas(app.Screen(), "OnesShowCanvas"));
        lock (Shop.State) Assert.DoesNotContain(Shop.State.Comments, c => c.buyersShowId == show);

        app.Do("type CommentInput 好看");
        app.Do("click OnesShowCanvas/CommentPanel/SendBtn");
        string screen = app.Screen();
        string page = Canvas(screen, "OnesShowCanvas");
        Assert.Contains("CommentCount: \"共1条评论\"", page);
        Assert.Matches("(?s)CommentRow\\(Clone\\).*Name: \"" + me.Nick + "\".*Content: \"好看\"", page);
        Assert.DoesNotContain("CommentPanel", page);
        Assert.Contains("CommentCount: \"1\"", Node(Canvas(screen, "BuyAFamilyShowCanvas"), "0"));
        lock (Shop.State)
        {
            Comment c = Shop.State.Comments.Single(x => x.buyersShowId == show);
            Assert.Equal(("好看", me.Id), (c.comment, c.userId));
            // The show's owner gets a type 2 notice that points at the new comment.
            Assert.Contains(Shop.State.Notices, n => n.userId == owner.Id && n.type == 2 && n.targetId == c.id);
        }

        // The show is deleted from under the open page, so the next comment is refused.
        owner.Post("/customizationAppBuyersShowSyrevik/delete", "id", show.ToString());  // now refused: no row, same count
        app.Do("click OnesShowCanvas/CommentBtn");
        app.Do("type CommentInput 还在吗");
        app.Do("click OnesShowCanvas/CommentPanel/SendBtn");
        page = Canvas(app.Screen(), "OnesShowCanvas");
        // After the refusal the page adds no row and keeps the count at 1.
        Assert.Contains("CommentCount: \"共1条评论\"", page);
        Assert.Equal(1, Rows(page, "CommentRow(Clone)"));
    }

    // J6.7: tapping a comment opens the reply input for its author; the reply shows under the comment.
    [Fact]
    public void ReplyToCommentFromShowPage()
    {
        using var app = new App();
        var (me, show) = SignInWithShow(app, "回复测试");
        U b = NewUser();
        int comment = Comment(b, show, "真漂亮");
        app.Do("click ShowTab");
        app.Do("click 0/CommentBtn");
        // Tapping the row sets the input to reply to the comment's author.
        app.Do("click CommentRow(Clone)");
        Assert.Contains("Placeholder: \"回复  " + b.Nick + "\"", Canvas(app.Screen(), "OnesShowCanvas"));
        app.Do("type CommentInput 谢谢");
        app.Do("click OnesShowCanvas/CommentPanel/SendBtn");
        string page = Canvas(app.Screen(), "OnesShowCanvas");
        Assert.Contains("Reply: \"" + me.Nick + ":谢谢\"", page);
        Assert.Contains("\"共1条评论\" [button", page);
        lock (Shop.State)
        {
            Reply r = Shop.State.Replies.Single(x => x.buyersShowCommentId == comment);
            // The tuple is `type` 0 for a reply to the comment, my id, the comment author's id as
            // `toUserId`, and the text.
            Assert.Equal((0, me.Id, b.Id, "谢谢"), (r.type, r.userId, r.toUserId, r.comment));
        }
    }

    // J6.8: the thread: like the comment and a reply (sent as a reply like), reply to a reply and to the comment.
    [Fact]
    public void CommentThreadLikesAndReplies()
    {
        using var app = new App();
        var (me, show) = SignInWithShow(app, "楼中楼");
        U b = NewUser();
        int comment = Comment(me, show, "真漂亮");
        // The other user's reply is addressed to me, the comment's author.
        int reply = Reply(b, comment, "我先回");  // addressed to me
        app.Do("click ShowTab");
        app.Do("click 0/CommentBtn");
        app.Do("click Replies/CommentCount");
        string thread = Canvas(app.Screen(), "OnesCommentCanvas");
        Assert.Contains("Content: \"真漂亮\"", thread);
        Assert.Contains("Content: \"我先回\"", thread);

        // The header like goes to the comment, and the row like goes to the reply.
        app.Do("click Header/PraiseBtn");
        app.Do("click CommentCommentRow(Clone)/PraiseBtn");
        app.Do("frames 30");
        Assert.True(Liked(me, 2, comment));
        Assert.True(Liked(me, 3, reply));
        // The reply like is sent as type 3, not as a comment like.
        Assert.False(Liked(me, 2, reply));
        string screen = app.Screen();
        // The comment's new like count also shows on the show page.
        Assert.Matches("(?s)CommentRow\\(Clone\\).*PraiseCount: \"1\"", Canvas(screen, "OnesShowCanvas"));

        app.Do("click CommentCommentRow(Clone)/ReplyBtn");
        Assert.Contains("Placeholder: \"回复  " + b.Nick + "\"", Canvas(app.Screen(), "OnesCommentCanvas"));
        app.Do("type CommentInput 回复回复");
        app.Do("click OnesCommentCanvas/CommentPanel/SendBtn");
        app.Do("click Header/CommentBtn");
        app.Do("type CommentInput 楼主说");
        app.Do("click OnesCommentCanvas/CommentPanel/SendBtn");
        screen = app.Screen();
        thread = Canvas(screen, "OnesCommentCanvas");
        // Three rows: the other user's reply, my reply to it and my reply to the comment.
        Assert.Equal(3, Rows(thread, "CommentCommentRow(Clone)"));
        Assert.Contains("Content: \"回复 @" + b.Nick + "：回复回复\"", thread);
        Assert.Contains("CommentCount: \"共3条评论\"", thread);
        Assert.Contains("\"共3条评论\" [button", Canvas(screen, "OnesShowCanvas"));
        lock (Shop.State)
        {
            var mine = Shop.State.Replies.Where(x => x.userId == me.Id && x.buyersShowCommentId == comment).OrderBy(x => x.id).ToList();
            // A reply to a reply is stored with `type` 1 and with the reply's id in
            // `buyersShowCommentCommentId`.
            Assert.Equal((1, reply, "回复回复"), (mine[0].type, mine[0].buyersShowCommentCommentId, mine[0].comment));
            Assert.Equal((0, "楼主说"), (mine[1].type, mine[1].comment));
        }
    }

    // J6.8: a reply posted before the next page of replies stays, and the page adds the rest.
    [Fact]
    public void PostedReplyKeptThroughPaging()
    {
        using var app = new App();
        var (me, show) = SignInWithShow(app, "翻页回复");
        U b = NewUser();
        int comment = Comment(b, show, "楼");
        // Twenty replies, enough that the thread needs more than one page.
        for (int i = 1; i <= 20; i++) Reply(b, comment, "回复" + i);
        app.Do("click ShowTab");
        app.Do("click 0/CommentBtn");
        app.Do("click Replies/CommentCount");
        app.Do("click Header/CommentBtn");
        app.Do("type CommentInput 我也回");
        app.Do("click OnesCommentCanvas/CommentPanel/SendBtn");
        app.Do("call OnesCommentCanvas/Scroll ScrollRect set_verticalNormalizedPosition 0");
        string thread = Canvas(app.Screen(), "OnesCommentCanvas");
        // All 20 replies plus mine give 21 rows after the next page, with no duplicate and none
        // lost.
        Assert.Equal(21, Rows(thread, "CommentCommentRow(Clone)"));
        Assert.Contains("Content: \"我也回\"", thread);
        Assert.Contains("Content: \"回复20\"", thread);
    }

    // J6.9: a show's item goes to my cart (with the show's design), or to the pay page.
    [Fact]
    public void AddShowItemToCartOrBuy()
    {
        using var app = new App();
        U b = NewUser();
        NewShow(b, "同款");
        U me = Of(app.SignIn());
        app.Do("click ShowTab");
        app.Do("click 0/CommentBtn");
        app.Do("click AddShopCarBtn");
        app.Do("toggle M on");
        app.Do("click SizePanel/OkBtn");
        Assert.Equal("", Canvas(app.Screen(), "PayCanvas"));
        lock (Shop.State)
        {
            CartItem c = Shop.State.Cart.Single(x => x.userId == me.Id);
            // The cart row takes the show's model and front screenshot.
            Assert.Equal((1, "M", Shop.App.BaseUrl + "/file/size1.png"), (c.modelId, c.size, c.screenshotFront));
        }
        // Buying opens the pay page with the chosen size instead of saving a cart row.
        app.Do("click BuyBtn");
        app.Do("toggle L on");
        app.Do("click SizePanel/OkBtn");
        string pay = Canvas(app.Screen(), "PayCanvas");
        Assert.Contains("ShowSizeText: \"尺码：L\"", pay);
        Assert.Contains("ModelName: \"定制T恤\"", pay);
        Assert.Contains("BuyBtn", pay);
    }

    // J6.10: a picked photo's thumbnail opens the full-screen viewer with the photos.
    [Fact]
    public void ViewPictureFullScreen()
    {
        using var app = new App(pickerFile: Photo());
        U me = Of(app.SignIn());
        PaidOrder(me);
        app.Do("click MyTab");
        app.Do("click MyOrderBtn");
        app.Do("click GotoShowBtn");
        app.Do("click AddImageBtn");
        app.Do("click PickerBtn");
        app.Do("click GotoShowImage(Clone)");
        string viewer = Canvas(app.Screen(), "LookPictureCanvas");
        Assert.Equal(2, Rows(viewer, "Page(Clone)"));
        // The app log must hold no exception.
        Assert.DoesNotContain("Exception", app.Log);
    }

    // J7.1, J7.2: the Message tab opens the notice centre; customer service opens its address.
    [Fact]
    public void NoticeCentreAndCustomerService()
    {
        using var app = new App();
        app.SignIn();
        app.Do("click MessageTab");
        string screen = app.Screen();
        // The tab line shows the tab selected.
        Assert.Contains("MessageTab: (image) [button -> MenuCanvasController.OnClickMessageBtn] [x]", screen);
        Assert.Contains("ServiceBtn", Canvas(screen, "NoticeCanvas"));
        Assert.Contains("OpenURL: http://p.qiao.baidu.com/cps/chat", app.Do("click ServiceBtn"));
    }

    /// <summary>The app's user with a show that b liked and commented; the comment notice list is open.</summary>
    static (U me, U b, int show, int comment) CommentNotices(App app)
    {
        // The other user both likes and comments, so my like and comment notice lists each hold
        // one entry.
        var (me, show) = SignInWithShow(app, "通知测试");
        U b = NewUser();
        Like(b, 1, show);
        int comment = Comment(b, show, "真漂亮");
        app.Do("click MessageTab");
        app.Do("click NoticeCanvas/CommentBtn");
        return (me, b, show, comment);
    }

    // J7.3: the like and comment notices list who did what, the comment one with its show.
    [Fact]
    public void LikeAndCommentNoticeLists()
    {
        using var app = new App();
        var (me, b, show, comment) = CommentNotices(app);
        string list = Canvas(app.Screen(), "NoticeConentCanvas");
        Assert.Contains("Title: \"评论\"", list);
        Assert.Equal(1, Rows(list, "NoticeRow(Clone)"));
        Assert.Contains("Name: \"" + b.Nick + "\"", list);
        Assert.Contains("Content: \"真漂亮\"", list);
        // The comment notice carries my show's text, prefixed with my nickname.
        Assert.Contains("Content: \"" + me.Nick + ":通知测试\"", list);

        app.Do("click NoticeConentCanvas/CloseBtn");
        app.Do("click NoticeCanvas/PraiseBtn");
        list = Canvas(app.Screen(), "NoticeConentCanvas");
        Assert.Contains("Title: \"赞\"", list);
        Assert.Contains("Content: \"" + b.Nick + "赞了你的肆衣秀\"", list);
        Assert.DoesNotContain("ReplyInput", list);
    }

    // J7.4: a comment notice opens its show.
    [Fact]
    public void OpenShowFromNotice()
    {
        using var app = new App();
        var (me, b, show, comment) = CommentNotices(app);
        app.Do("click NoticeRow(Clone)/ShowObj/ShowBtn");
        string page = Canvas(app.Screen(), "OnesShowCanvas");
        Assert.Contains("Content: \"通知测试\"", page);
        Assert.Contains("Content: \"真漂亮\"", page);
    }

    // J7.5: a reply typed in a comment notice is sent from its panel; an empty one is not.
    [Fact]
    public void ReplyFromNotice()
    {
        using var app = new App();
        var (me, b, show, comment) = CommentNotices(app);
        // An empty reply must send nothing.
        app.Do("type ReplyInput \"\"");
        app.Do("click Bottom/SendBtn");
        lock (Shop.State) Assert.DoesNotContain(Shop.State.Replies, r => r.buyersShowCommentId == comment);

        app.Do("type ReplyInput 谢谢你");
        Assert.Contains("ReplyEndInput: (image) [input \"谢谢你\"]", Canvas(app.Screen(), "NoticeConentCanvas"));
        app.Do("click Bottom/SendBtn");
        Assert.DoesNotContain("Bottom", Canvas(app.Screen(), "NoticeConentCanvas"));
        lock (Shop.State)
        {
            Reply r = Shop.State.Replies.Single(x => x.buyersShowCommentId == comment);
            Assert.Equal((me.Id, b.Id, "谢谢你"), (r.userId, r.toUserId, r.comment));
            // The comment author gets a type 3 notice that points at the reply.
            Assert.Contains(Shop.State.Notices, n => n.userId == b.Id && n.type == 3 && n.targetId == r.id);
        }
    }

    // The tabs: each opens its screen and closes the one left; a tab that needs a login asks for it
    // and opens after; a screen's back button returns to the tab before.
    [Fact]
    public void MenuTabs()
    {
        using var app = new App();
        app.Do("click ShowTab");
        // Without login the tab first shows the login panel; signing in then opens the feed.
        Assert.Contains("LoginPanel", app.Screen());
        app.SignIn();
        Assert.Contains("NewestBtn", Canvas(app.Screen(), "BuyAFamilyShowCanvas"));
        app.Do("click MessageTab");
        string screen = app.Screen();
        Assert.Equal("", Canvas(screen, "BuyAFamilyShowCanvas"));
        Assert.NotEqual("", Canvas(screen, "NoticeCanvas"));
        app.Do("click BuyTab");
        screen = app.Screen();
        Assert.Equal("", Canvas(screen, "NoticeCanvas"));
        Assert.NotEqual("", Canvas(screen, "ShoppingCarCanvas"));
        app.Do("click MyTab");
        screen = app.Screen();
        Assert.Equal("", Canvas(screen, "ShoppingCarCanvas"));
        Assert.NotEqual("", Canvas(screen, "MyCenterCanvas"));
        app.Do("click ShowTab");
        // Closing the feed goes back to the tab open before it, here My.
        app.Do("click BuyAFamilyShowCanvas/CloseBtn");
        screen = app.Screen();
        Assert.Equal("", Canvas(screen, "BuyAFamilyShowCanvas"));
        Assert.Contains("MyTab: (image) [button -> MenuCanvasController.OnClickMyBtn] [x]", screen);
        app.Do("click MainTab");
        screen = app.Screen();
        Assert.Equal("", Canvas(screen, "MyCenterCanvas"));
        Assert.Contains("MainTab: (image) [button -> MenuCanvasController.OnClickMainBtn] [x]", screen);
    }

    // J9.4: the loading screen the Main tab's loading reports to has closed by the first screen.
    [Fact]
    public void LoadingScreenClosesAfterStart()
    {
        using var app = new App();
        string screen = app.Screen();
        Assert.DoesNotContain("Loading", screen);
        Assert.DoesNotContain("加载中", screen);
        Assert.Contains("MainTab: (image) [button -> MenuCanvasController.OnClickMainBtn] [x]", screen);
    }

    // J9.2: a message dialog without an action closes on 确定.
    [Fact]
    public void DialogWithoutActionCloses()
    {
        using var app = new App();
        app.Do("call SceneController SceneController PayTest 支付测试");
        Assert.Contains("TipText: \"支付测试\"", Canvas(app.Screen(), "BtnTipsCanvas"));
        // With no action set, OK only closes the dialog, and the command prints "ok".
        Assert.Equal("ok", app.Do("click BtnTipsCanvas/OkBtn").Trim());
        Assert.Equal("", Canvas(app.Screen(), "BtnTipsCanvas"));
    }

    // J9.3: quit from the 退出 button, Ctrl+Alt+Q, Escape in a design view and the profile's 退出.
    [Theory]
    [InlineData("click QuitBtn")]
    [InlineData("key LeftControl+LeftAlt+Q")]
    [InlineData("click TShirtBtn|click Card0|key Escape")]
    [InlineData("click MyTab|click EditUserInfoBtn|click ExitBtn")]
    public void Quit(string commands)
    {
        using var app = new App();
        // Only commands that pass through a tab or a design view need a login.
        if (commands.Contains("Tab") || commands.Contains("TShirt")) app.SignIn();
        string[] steps = commands.Split('|');
        // Every step before the last must succeed, with no "error" in its output.
        foreach (string step in steps.Take(steps.Length - 1)) Assert.DoesNotContain("error", app.Do(step));
        // The last step ends the app's process, so `App.Do` throws with a message that starts with
        // "host exited".
        var e = Assert.Throws<InvalidOperationException>(() => app.Do(steps.Last()));
        Assert.StartsWith("host exited", e.Message);
    }
}
