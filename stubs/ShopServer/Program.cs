// Stand-in for the shop backend: a small working replacement over HTTPS on 127.0.0.1, state in memory (see shared/DESIGN.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ShopServer;

static class Program
{
    static void Main(string[] args)
    {
        int i = Array.IndexOf(args, "--port");
        var setting = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("SHOP_PORT");
        var app = ShopServerApp.Start(string.IsNullOrEmpty(setting) ? 5443 : int.Parse(setting));
        Console.WriteLine("Shop server listening on " + app.BaseUrl);
        Thread.Sleep(Timeout.Infinite);
    }
}

/// <summary>A logical error: answered with HTTP 200 and this status.</summary>
class Fail : Exception { public readonly int Status; public Fail(int status, string msg) : base(msg) { Status = status; } }

/// <summary>One request: its form fields and the resolved user.</summary>
class Req
{
    readonly IFormCollection form;
    readonly Store st;
    public string Msg = "成功";
    public Req(IFormCollection form, Store st) { this.form = form; this.st = st; }
    public bool Has(string k) => form.ContainsKey(k);
    public string S(string k) => form.TryGetValue(k, out var v) ? v.ToString() : "";
    public int I(string k) => int.TryParse(S(k), out var n) ? n : 0;
    public IFormFile File(string k) => form.Files.GetFile(k);
    /// <summary>The user the form's token belongs to.</summary>
    public User User => st.Tokens.TryGetValue(S("token"), out var id) ? st.Users.First(u => u.id == id) : throw new Fail(-1, "登录失效，请重新登录");
    /// <summary>The viewer for per-viewer fields: the token's user, or 0.</summary>
    public int Viewer => st.Tokens.TryGetValue(S("token"), out var id) ? id : 0;
}

/// <summary>The replacement shop server, startable in-process: Start(port), BaseUrl, State, Stop().</summary>
public sealed class ShopServerApp
{
    public string BaseUrl { get; }
    public Store State { get; }
    readonly WebApplication app;

    ShopServerApp(int port)
    {
        if (port == 0)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
        }
        BaseUrl = $"https://127.0.0.1:{port}";
        State = new Store(BaseUrl);
        var cert = Cert.Make();
        var b = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        b.Logging.ClearProviders();
        b.Services.AddSingleton<IHostLifetime, NoLifetime>();
        b.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, o => o.UseHttps(cert)));
        app = b.Build();
        Map();
    }

    public static ShopServerApp Start(int port = 0)
    {
        var s = new ShopServerApp(port);
        s.app.StartAsync().GetAwaiter().GetResult();
        return s;
    }

    public void Stop()
    {
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    sealed class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken c) => Task.CompletedTask;
        public Task StopAsync(CancellationToken c) => Task.CompletedTask;
    }

    static readonly object UserEmpty = new { id = 0, phone = "", nickname = "", headPhoto = "" };
    static readonly object LoginEmpty = new { user = UserEmpty, token = "" };
    static readonly object Empty = new { };
    static readonly object[] None = Array.Empty<object>();
    static readonly object WxEmpty = new { package = "", appid = "", sign = "", partnerid = "", prepayid = "", noncestr = "", timestamp = "" };

    /// <summary>Maps a form POST; the reply is the envelope, with <paramref name="empty"/> as result on a logical error.</summary>
    void P(string path, object empty, Func<Req, object> handler) => app.MapPost(path, async ctx =>
    {
        var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
        var r = new Req(form, State);
        object reply;
        lock (State)
        {
            try { var result = handler(r); reply = new { action = path, e_msg = "", msg = r.Msg, status = 0, result }; }
            catch (Fail f) { reply = new { action = path, e_msg = f.Message, msg = f.Message, status = f.Status, result = empty }; }
        }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(JsonSerializer.Serialize(reply, Store.Json));
    });

    void Map()
    {
        var st = State;
        app.MapGet("/file/{name}", (string name) =>
            st.Files.TryGetValue(name, out var f) ? Results.Bytes(f.data, f.type) : Results.NotFound());

        // ---- users ----
        // phone
        P("/userverify/send", LoginEmpty, r =>
        {
            var phone = r.S("phone");
            if (phone == "") throw new Fail(1, "手机号码是空的");
            var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            st.Codes[phone] = code;
            Console.WriteLine($"SMS code for {phone}: {code}");
            r.Msg = "验证码已发送";
            return LoginEmpty;
        });
        // phone, code
        P("/userverify/check", LoginEmpty, r =>
        {
            CheckCode(r);
            r.Msg = "验证成功";
            return LoginEmpty;
        });
        // phone, code, password
        P("/customizationAppUserSyrevik/register", LoginEmpty, r =>
        {
            var phone = CheckCode(r);
            if (st.Users.Any(u => u.phone == phone)) throw new Fail(1, "该手机号已注册");
            if (r.S("password") == "") throw new Fail(1, "密码不能为空");
            var u = new User { id = st.NextId(), phone = phone, password = r.S("password"), createTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            u.nickname = "用户" + phone[Math.Max(0, phone.Length - 4)..];
            st.Users.Add(u);
            st.Codes.Remove(phone);
            r.Msg = "注册成功";
            return new { user = st.UserView(u.id), token = "" };
        });
        // phone, code, password
        P("/customizationAppUserSyrevik/resetPassByCode", LoginEmpty, r =>
        {
            var phone = CheckCode(r);
            var u = st.Users.FirstOrDefault(x => x.phone == phone) ?? throw new Fail(1, "该手机号未注册");
            if (r.S("password") == "") throw new Fail(1, "密码不能为空");
            u.password = r.S("password");
            st.Codes.Remove(phone);
            r.Msg = "密码已重置";
            return new { user = st.UserView(u.id), token = "" };
        });
        // phone, password
        P("/customizationAppUserSyrevik/login", LoginEmpty, r =>
        {
            var u = st.Users.FirstOrDefault(x => x.phone == r.S("phone") && x.password == r.S("password")) ?? throw new Fail(1, "账号或密码错误");
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            st.Tokens[token] = u.id;
            r.Msg = "登录成功";
            return new { user = st.UserView(u.id, token), token };
        });
        // token, userId, one of headPhoto / nickname / password
        P("/customizationAppUserSyrevik/appUpdate", Empty, r =>
        {
            var u = r.User;
            if (r.Has("headPhoto")) u.headPhoto = r.S("headPhoto");
            if (r.Has("nickname")) u.nickname = r.S("nickname") != "" ? r.S("nickname") : throw new Fail(1, "昵称不能为空");
            if (r.Has("password")) u.password = r.S("password") != "" ? r.S("password") : throw new Fail(1, "密码不能为空");
            return st.UserView(u.id);
        });
        // [inferred] token, userId
        P("/customizationAppUserSyrevik/appInfo", UserEmpty, r => st.UserView(r.User.id));

        // ---- catalogue ----
        // id
        P("/config/info", new { decimal1 = "" }, r =>
            st.Config.TryGetValue(r.I("id"), out var v) ? new { decimal1 = v } : throw new Fail(1, "没有该配置"));
        // customizationAppModel3dSyrevikId
        P("/customizationAppModel3dSyrevik/info", new Model(), r =>
            st.Models.FirstOrDefault(m => m.id == r.I("customizationAppModel3dSyrevikId")) ?? throw new Fail(1, "没有该模型"));
        // [inferred] token (not needed): the whole catalogue
        P("/customizationAppShellFabricSyrevik/list", None, r => st.Fabrics);
        // multipart part "file"
        P("/file/upload", "", r =>
        {
            var f = r.File("file") ?? throw new Fail(1, "没有文件");
            var ext = Path.GetExtension(f.FileName);
            if (ext == "") ext = ".png";
            var data = new MemoryStream();
            f.CopyTo(data);
            return st.AddFile($"u{st.NextId()}{ext}", data.ToArray(), string.IsNullOrEmpty(f.ContentType) ? "application/octet-stream" : f.ContentType);
        });

        // ---- cart ----
        // token, userId, modelId, shellFabricId, styleJson, quantity, size, screenshotFront, screenshotVerso, ifChartlet, chartletId, chartletWay, ifSignature, signatureName, signatureStyle, signatureLocation
        P("/customizationAppShoppingCartSyrevik/save", Empty, r =>
        {
            var u = r.User;
            if (!st.Models.Any(m => m.id == r.I("modelId"))) throw new Fail(1, "没有该模型");
            if (r.I("quantity") < 1) throw new Fail(1, "数量错误");
            var c = new CartItem
            {
                id = st.NextId(), userId = u.id, modelId = r.I("modelId"), shellFabricId = r.I("shellFabricId"), styleJson = r.S("styleJson"),
                quantity = r.I("quantity"), size = r.S("size"), screenshotFront = r.S("screenshotFront"), screenshotVerso = r.S("screenshotVerso"),
                ifChartlet = r.I("ifChartlet"), chartletId = r.I("chartletId"), chartletWay = r.I("chartletWay"), ifSignature = r.I("ifSignature"),
                signatureName = r.S("signatureName"), signatureStyle = r.S("signatureStyle"), signatureLocation = r.S("signatureLocation")
            };
            st.Cart.Add(c);
            return st.CartView(c);
        });
        // [inferred] token, userId
        P("/customizationAppShoppingCartSyrevik/list", None, r =>
        {
            var u = r.User;
            return st.Cart.Where(c => c.userId == u.id).OrderByDescending(c => c.id).Select(st.CartView).ToList();
        });
        // token, userId, id, quantity, size, chartletWay
        P("/customizationAppShoppingCartSyrevik/update", Empty, r =>
        {
            var c = CartRow(r);
            if (r.I("quantity") < 1) throw new Fail(1, "数量错误");
            c.quantity = r.I("quantity");
            c.size = r.S("size");
            if (r.Has("chartletWay")) c.chartletWay = r.I("chartletWay");
            return st.CartView(c);
        });
        // token, userId, id
        P("/customizationAppShoppingCartSyrevik/delete", Empty, r => { st.Cart.Remove(CartRow(r)); return Empty; });

        // ---- orders ----
        object orderEmpty = new { aliPay = "", wxPay = WxEmpty, indentModel = new Order() };
        // token, userId, consignee, sex, phone, provinces, cities, areas, detailedAddress, quantity, theAmountActuallyPaid (not trusted), modelId,
        // shellFabricId, size, screenshotFront, screenshotVerso, modeOfPayment, styleJson, remark, ifChartlet, chartletId, chartletWay, chartletSeat,
        // ifSignature, signatureName, signatureStyle, signatureLocation
        P("/customizationAppIndentMainSyrevik/placeTheOrderDirectly", orderEmpty, r =>
        {
            var u = r.User;
            var model = st.Models.FirstOrDefault(m => m.id == r.I("modelId")) ?? throw new Fail(1, "没有该模型");
            if (r.I("quantity") < 1) throw new Fail(1, "数量错误");
            var sub = new SubOrder
            {
                modelId = model.id, shellFabricId = r.I("shellFabricId"), styleJson = r.S("styleJson"), quantity = r.I("quantity"), size = r.S("size"),
                screenshotFront = r.S("screenshotFront"), screenshotVerso = r.S("screenshotVerso"), ifChartlet = r.I("ifChartlet"),
                chartletId = r.I("chartletId"), chartletWay = r.I("chartletWay"), chartletSeat = r.S("chartletSeat"), ifSignature = r.I("ifSignature"),
                signatureName = r.S("signatureName"), signatureStyle = r.S("signatureStyle"), signatureLocation = r.S("signatureLocation")
            };
            return PlaceOrder(r, u, new List<SubOrder> { sub });
        });
        // token, userId, consignee, sex, phone, provinces, cities, areas, detailedAddress, shoppingCart (comma-separated cart ids),
        // theAmountActuallyPaid (not trusted), remark, modeOfPayment
        P("/customizationAppIndentMainSyrevik/buy", orderEmpty, r =>
        {
            var u = r.User;
            var ids = r.S("shoppingCart").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => int.TryParse(s, out var n) ? n : 0).ToList();
            var rows = ids.Select(id => st.Cart.FirstOrDefault(c => c.id == id && c.userId == u.id) ?? throw new Fail(1, "购物车商品不存在")).ToList();
            if (rows.Count == 0) throw new Fail(1, "请选择商品");
            var subs = rows.Select(c => new SubOrder
            {
                modelId = c.modelId, shellFabricId = c.shellFabricId, styleJson = c.styleJson, quantity = c.quantity, size = c.size,
                screenshotFront = c.screenshotFront, screenshotVerso = c.screenshotVerso, ifChartlet = c.ifChartlet, chartletId = c.chartletId,
                chartletWay = c.chartletWay, chartletSeat = c.chartletSeat.ToString(), ifSignature = c.ifSignature, signatureName = c.signatureName,
                signatureStyle = c.signatureStyle, signatureLocation = c.signatureLocation
            }).ToList();
            var reply = PlaceOrder(r, u, subs);
            foreach (var c in rows) st.Cart.Remove(c);
            return reply;
        });
        // [inferred] token, userId
        P("/customizationAppIndentMainSyrevik/list", None, r =>
        {
            var u = r.User;
            return st.Orders.Where(o => o.userId == u.id).OrderByDescending(o => o.id).ToList();
        });
        // token, userId, id (main order; only unpaid ones)
        P("/customizationAppIndentMainSyrevik/delete", Empty, r =>
        {
            var o = OwnOrder(r, r.I("id"));
            if (o.whetherPayment != 0) throw new Fail(1, "已付款订单不能删除");
            st.Orders.Remove(o);
            return Empty;
        });
        // token, userId, customizationAppIndentSyrevikId (main order id)
        P("/customizationAppIndentSyrevik/confirmReceipt", Empty, r =>
        {
            var o = OwnOrder(r, r.I("customizationAppIndentSyrevikId"));
            if (o.whetherShipments != 1) throw new Fail(1, "订单未发货");
            o.whetherConfirmReceipt = 1;
            o.confirmReceiptTime = Store.Now();
            return o;
        });
        // token, userId, id (main order id): a new payment request for an unpaid order, in the order's channel (aliPay "" = WeChat)
        P("/customizationAppIndentSyrevik/payment", new { wxPay = WxEmpty, aliPay = "" }, r =>
        {
            var o = OwnOrder(r, r.I("id"));
            if (o.whetherPayment != 0) throw new Fail(1, "订单已付款");
            return new { wxPay = WxPay(o), aliPay = o.modeOfPayment == 2 ? "" : AliPay(o) };
        });
        // token, userId, id (sub-order id; any logged-in user may read it)
        P("/customizationAppIndentSubsidiarySyrevik/info", new SubOrder(), r =>
        {
            _ = r.User;
            var id = r.I("id");
            var o = st.Orders.FirstOrDefault(x => x.customizationAppIndentSubsidiarySyrevikModels.Any(s => s.id == id)) ?? throw new Fail(1, "没有该订单");
            return Store.With(o.customizationAppIndentSubsidiarySyrevikModels.First(s => s.id == id), ("trackingNumber", o.trackingNumber));
        });
        // no (tracking number)
        P("/indentjyg/inquireLogistics", new { number = "", list = None, expName = "", expPhone = "", issign = "", deliverystatus = "" }, r =>
        {
            var no = r.S("no");
            var o = st.Orders.FirstOrDefault(x => x.trackingNumber != "" && x.trackingNumber == no) ?? throw new Fail(1, "没有物流信息");
            return new
            {
                number = no, list = o.logistics.Select(l => new { l.time, l.status }).ToList(), expName = "快递", expPhone = "",
                issign = o.whetherConfirmReceipt == 1 ? "1" : "0", deliverystatus = o.whetherConfirmReceipt == 1 ? "3" : "1"
            };
        });

        // ---- buyer shows ----
        // token, userId, comment, ifShow, screenshotFront, screenshotVerso, indentSubsidiaryId, model3dId, picture1..picture7
        P("/customizationAppBuyersShowSyrevik/save", Empty, r =>
        {
            var u = r.User;
            var o = st.Orders.FirstOrDefault(x => x.userId == u.id && x.customizationAppIndentSubsidiarySyrevikModels.Any(s => s.id == r.I("indentSubsidiaryId"))) ?? throw new Fail(1, "没有该订单");
            var sub = o.customizationAppIndentSubsidiarySyrevikModels.First(s => s.id == r.I("indentSubsidiaryId"));
            var s = new Show
            {
                id = st.NextId(), userId = u.id, comment = r.S("comment"), ifShow = r.Has("ifShow") ? r.I("ifShow") : 1, indentSubsidiaryId = sub.id,
                model3dId = sub.modelId, screenshotFront = r.S("screenshotFront"), screenshotVerso = r.S("screenshotVerso"), createTime = Store.Now(),
                picture1 = r.S("picture1"), picture2 = r.S("picture2"), picture3 = r.S("picture3"), picture4 = r.S("picture4"),
                picture5 = r.S("picture5"), picture6 = r.S("picture6"), picture7 = r.S("picture7")
            };
            st.Shows.Add(s);
            sub.ifComment = 1;
            o.ifShow = 1;
            if (o.customizationAppIndentSubsidiarySyrevikModels.All(x => x.ifComment == 1)) o.ifComment = 1;
            return st.ShowView(s, u.id);
        });
        // pageSize, page, token, myUserId, then userId (only mine) or ifShow=1 (public); newest=1 (else hot: likes + comments)
        P("/customizationAppBuyersShowSyrevik/list", Store.Page(None, 1, 5, x => x), r =>
        {
            int viewer = r.Viewer;
            var q = st.Shows.Where(s => s.status == 1);
            q = r.Has("userId") ? q.Where(s => s.userId == r.I("userId")) : q.Where(s => s.ifShow == 1);
            q = r.I("newest") == 1 ? q.OrderByDescending(s => s.id) : q.OrderByDescending(s => st.PraiseCount(1, s.id) + s.comments).ThenByDescending(s => s.id);
            return Store.Page(q, r.I("page"), r.I("pageSize"), s => st.ShowView(s, viewer));
        });
        // token, userId, id
        P("/customizationAppBuyersShowSyrevik/info", new Show(), r => st.ShowView(ShowById(r.I("id")), r.Viewer));
        // token, userId, id (owner only)
        P("/customizationAppBuyersShowSyrevik/delete", Empty, r =>
        {
            var s = ShowById(r.I("id"));
            if (s.userId != r.User.id) throw new Fail(1, "只能删除自己的秀");
            st.Shows.Remove(s);
            return Empty;
        });

        // ---- comments, replies, likes ----
        // token, userId, buyersShowId, showUserId, comment
        P("/customizationAppBuyersShowCommentSyrevik/save", new Comment(), r =>
        {
            var u = r.User;
            var s = ShowById(r.I("buyersShowId"));
            if (r.S("comment") == "") throw new Fail(1, "评论不能为空");
            var c = new Comment { id = st.NextId(), userId = u.id, buyersShowId = s.id, showUserId = s.userId, comment = r.S("comment"), createTime = Store.Now() };
            st.Comments.Add(c);
            s.comments++;
            AddNotice(s.userId, u.id, 2, c.id, c.comment);
            return st.CommentView(c, u.id);
        });
        // pageSize, page, buyersShowId (token if sent: per-viewer thumbUp)
        P("/customizationAppBuyersShowCommentSyrevik/list", Store.Page(None, 1, 10, x => x), r =>
        {
            int viewer = r.Viewer;
            var q = st.Comments.Where(c => c.buyersShowId == r.I("buyersShowId")).OrderByDescending(c => c.id);
            return Store.Page(q, r.I("page"), r.I("pageSize"), c => st.CommentView(c, viewer));
        });
        // token, userId, buyersShowId, buyersShowCommentId, type (0 = to the comment, 1 = to a reply), buyersShowCommentCommentId (type 1),
        // toUserId (the server takes the author of the comment or reply answered), showUserId, comment
        P("/customizationAppBuyersShowCommentCommentSyrevik/save", new Reply(), r =>
        {
            var u = r.User;
            var c = st.Comments.FirstOrDefault(x => x.id == r.I("buyersShowCommentId")) ?? throw new Fail(1, "评论不存在");
            if (r.S("comment") == "") throw new Fail(1, "评论不能为空");
            int type = r.I("type"), to = c.userId, parent = 0;
            if (type != 0)
            {
                var p = st.Replies.FirstOrDefault(x => x.id == r.I("buyersShowCommentCommentId") && x.buyersShowCommentId == c.id) ?? throw new Fail(1, "回复不存在");
                to = p.userId;
                parent = p.id;
            }
            var rep = new Reply
            {
                id = st.NextId(), userId = u.id, toUserId = to, buyersShowId = c.buyersShowId, buyersShowCommentId = c.id, buyersShowCommentCommentId = parent,
                showUserId = c.showUserId, type = type, comment = r.S("comment"), createTime = Store.Now()
            };
            st.Replies.Add(rep);
            c.comments++;
            AddNotice(to, u.id, 3, rep.id, rep.comment);
            return st.ReplyView(rep, u.id);
        });
        // pageSize, page, myUserId, token, buyersShowCommentId
        P("/customizationAppBuyersShowCommentCommentSyrevik/list", Store.Page(None, 1, 10, x => x), r =>
        {
            int viewer = r.Viewer;
            var q = st.Replies.Where(x => x.buyersShowCommentId == r.I("buyersShowCommentId")).OrderBy(x => x.id);
            return Store.Page(q, r.I("page"), r.I("pageSize"), x => st.ReplyView(x, viewer));
        });
        // [inferred] token, userId, type (1 show, 2 comment, 3 reply), targetId, targetUserId (the server takes the target's owner)
        P("/customizationAppPraiseSyrevik/click", new { type = 0, targetId = 0, praise = 0, thumbUp = 0 }, r =>
        {
            var u = r.User;
            int type = r.I("type"), id = r.I("targetId");
            int owner = type switch
            {
                1 => ShowById(id).userId,
                2 => (st.Comments.FirstOrDefault(c => c.id == id) ?? throw new Fail(1, "评论不存在")).userId,
                3 => (st.Replies.FirstOrDefault(c => c.id == id) ?? throw new Fail(1, "回复不存在")).userId,
                _ => throw new Fail(1, "类型错误")
            };
            bool liked = st.Likes.Add((u.id, type, id));
            if (!liked) st.Likes.Remove((u.id, type, id));
            else AddNotice(owner, u.id, 1, id, type == 1 ? "赞了你的肆衣秀" : type == 2 ? "赞了你的评论" : "赞了你的回复");
            return new { type, targetId = id, praise = st.PraiseCount(type, id), thumbUp = liked ? 1 : 0 };
        });

        // ---- notices ----
        // pageSize, page (0 = first), token, userId, appType, type (1 like, 2 comment, 3 reply)
        P("/noticeSysSyrevik/list", Store.Page(None, 1, 5, x => x), r =>
        {
            var u = r.User;
            var q = st.Notices.Where(n => n.userId == u.id && n.type == r.I("type")).OrderByDescending(n => n.id);
            return Store.Page(q, r.I("page"), r.I("pageSize"), st.NoticeView);
        });
        // token, userId, id (notice id): the comment the notice is about
        P("/noticeSysSyrevik/skip", new Comment(), r =>
        {
            var u = r.User;
            var n = st.Notices.FirstOrDefault(x => x.id == r.I("id") && x.userId == u.id) ?? throw new Fail(1, "消息不存在");
            int commentId = n.type == 2 ? n.targetId : n.type == 3 ? st.Replies.FirstOrDefault(x => x.id == n.targetId)?.buyersShowCommentId ?? 0 : 0;
            var c = st.Comments.FirstOrDefault(x => x.id == commentId) ?? throw new Fail(1, "评论不存在");
            return st.CommentView(c, u.id);
        });

        // ---- stickers ----
        // token, position, type, userOrSystem, userId, picture
        P("/customizationAppChartletSyrevik/save", new Sticker(), r =>
        {
            var u = r.User;
            if (r.S("picture") == "") throw new Fail(1, "没有图片");
            var s = new Sticker { id = st.NextId(), userId = u.id, userOrSystem = 1, position = r.S("position"), type = r.S("type"), picture = r.S("picture") };
            st.Stickers.Add(s);
            return s;
        });
        // [inferred] token, userId, position, type, page, pageSize. Without page: a plain list of the user's own and the system stickers
        // (filtered by position / type when given); with page: one page of that position and type.
        P("/customizationAppChartletSyrevik/list", None, r =>
        {
            int me = r.Viewer;
            var q = st.Stickers.Where(s => (s.userOrSystem != 1 || s.userId == me)
                && (!r.Has("position") || s.position == r.S("position")) && (!r.Has("type") || s.type == r.S("type"))).OrderBy(s => s.id);
            return r.Has("page") ? Store.Page(q, r.I("page"), r.I("pageSize"), s => s) : q.ToList();
        });

        // ---- feedback ----
        // token, userId, appType, feedbackType, content, picUrl, phone, name
        P("/feedBack/save", "", r =>
        {
            var u = r.User;
            if (r.S("content") == "") throw new Fail(1, "内容不能为空");
            st.Feedbacks.Add(new Feedback
            {
                id = st.NextId(), userId = u.id, appType = r.I("appType"), feedbackType = r.I("feedbackType"), content = r.S("content"),
                picUrl = r.S("picUrl"), phone = r.S("phone"), name = r.S("name"), createTime = Store.Now()
            });
            return "";
        });

        string CheckCode(Req r)
        {
            var phone = r.S("phone");
            if (phone == "" || !st.Codes.TryGetValue(phone, out var code) || code != r.S("code")) throw new Fail(1, "验证码错误");
            return phone;
        }

        CartItem CartRow(Req r)
        {
            var u = r.User;
            return st.Cart.FirstOrDefault(c => c.id == r.I("id") && c.userId == u.id) ?? throw new Fail(1, "购物车商品不存在");
        }

        Order OwnOrder(Req r, int id)
        {
            var u = r.User;
            return st.Orders.FirstOrDefault(o => o.id == id && o.userId == u.id) ?? throw new Fail(1, "订单不存在");
        }

        Show ShowById(int id) => st.Shows.FirstOrDefault(s => s.id == id) ?? throw new Fail(1, "该秀不存在");

        void AddNotice(int to, int from, int type, int targetId, string content) =>
            st.Notices.Add(new Notice { id = st.NextId(), userId = to, operatorUserId = from, type = type, targetId = targetId, content = content, createTime = Store.Now() });

        object PlaceOrder(Req r, User u, List<SubOrder> subs)
        {
            var o = new Order
            {
                id = st.NextId(), userId = u.id, consignee = r.S("consignee"), phone = r.S("phone"), provinces = r.S("provinces"), cities = r.S("cities"),
                areas = r.S("areas"), detailedAddress = r.S("detailedAddress"), remark = r.S("remark"), modeOfPayment = r.I("modeOfPayment"), createTime = Store.Now()
            };
            o.orderReference = DateTime.UtcNow.ToString("yyyyMMddHHmmss") + o.id.ToString("000000");
            float total = 0;
            foreach (var s in subs)
            {
                var m = st.Models.First(x => x.id == s.modelId);
                float line = st.LineTotal(s.modelId, s.ifChartlet, s.quantity);
                total += line;
                s.id = st.NextId(); s.indentMainId = o.id; s.userId = u.id; s.name = m.name; s.preview = m.preview; s.createTime = o.createTime;
                s.aggregateAmount = Store.Money(line);
                s.shellFabricPicture = st.Fabrics.FirstOrDefault(f => f.id == s.shellFabricId)?.shellFabric ?? "";
                s.chartletPicture = st.Stickers.FirstOrDefault(x => x.id == s.chartletId)?.picture ?? "";
            }
            o.customizationAppIndentSubsidiarySyrevikModels = subs;
            o.quantity = subs.Sum(s => s.quantity);
            o.aggregateAmount = Store.Money(total);
            o.modelId = subs[0].modelId; o.styleJson = subs[0].styleJson; o.size = subs[0].size; o.name = subs[0].name; o.screenshot1 = subs[0].screenshotFront;
            st.Orders.Add(o);
            r.Msg = "下单成功";
            return new { aliPay = AliPay(o), wxPay = WxPay(o), indentModel = o };
        }

        // Payment requests for the payment SDK stand-ins (billing is not rebuilt: they never pay).
        string AliPay(Order o)
        {
            var biz = JsonSerializer.Serialize(new { out_trade_no = o.orderReference, total_amount = o.aggregateAmount, subject = o.name, product_code = "QUICK_MSECURITY_PAY" }, Store.Json);
            var body = $"app_id=SHOP_STANDIN&biz_content={Uri.EscapeDataString(biz)}&charset=utf-8&method=alipay.trade.app.pay&sign_type=RSA2&timestamp={Uri.EscapeDataString(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"))}&version=1.0";
            // The sign here is only a Base64 SHA-256 hash of the unsigned string. Alipay's RSA2
            // sign_type instead expects a SHA256withRSA signature made with the merchant's private
            // key.
            return body + "&sign=" + Uri.EscapeDataString(Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(body))));
        }

        object WxPay(Order o)
        {
            string partnerid = "SHOP_STANDIN", prepayid = "wx" + o.orderReference, noncestr = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)),
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            // The sign is an uppercase hex MD5 of the fields with no merchant key appended, and
            // appid and partnerid are fixed placeholders. WeChat Pay's MD5 signing appends "&key="
            // and the merchant API key before hashing.
            var sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes($"appid=WECHAT_APP_ID&noncestr={noncestr}&package=Sign=WXPay&partnerid={partnerid}&prepayid={prepayid}&timestamp={timestamp}")));
            return new { package = "Sign=WXPay", appid = "WECHAT_APP_ID", sign, partnerid, prepayid, noncestr, timestamp };
        }
    }
}
