using System.Collections.Generic;
using System.Linq;
using ShopServer;
using Xunit;

// Cart, order and pay, my orders (J5.1–J5.16): the pattern view, the cart tab, the pay panel and my orders,
// driven through the console against the in-process server. Payments stay unpaid unless a test marks them.
public class ShopTests
{
    // ---- helpers ----

    /// <summary>Opens the pattern view of the first T-shirt model.</summary>
    static void Design(App app)
    {
        app.Do("click TShirtBtn");
        app.Do("click Card0");
    }

    /// <summary>The size panel's choice: a size, and the quantity raised by adds.</summary>
    static string ChooseSize(App app, string size, int adds = 0)
    {
        app.Do("toggle SizePanel/Sizes/" + size + " on");
        for (int i = 0; i < adds; i++) app.Do("click SizePanel/AddBtn");
        return app.Do("click SizePanel/OkBtn");
    }

    /// <summary>Adds the current design to the cart (J5.1); answers what the OK button printed.</summary>
    static string AddToCart(App app, string size, int adds = 0)
    {
        app.Do("click AddShopCarBtn");
        return ChooseSize(app, size, adds);
    }

    /// <summary>From the pay panel: a new default address (北京市 西城区), selected for the order.</summary>
    static void AddAddress(App app)
    {
        app.Do("click EditAddressBtn");
        app.Do("click EditAddressCanvas/AddBtn");
        app.Do("type NameField 张三");
        app.Do("type EditPanel/PhoneField 13812345678");
        app.Do("type AddressField 某路1号");
        app.Do("click RegionBtn");
        app.Do("toggle CityList/Content/1 on");
        app.Do("toggle CityList/Content/2 on");
        app.Do("toggle EditPanel/DefaultToggle on");
        app.Do("click SaveBtn");
        app.Do("click AddressRow(Clone)/SelectBtn");
    }

    /// <summary>Buys the current design now (J5.2) in size M with WeChat; answers what the pay button printed.</summary>
    static string BuyNow(App app, bool newAddress = true)
    {
        app.Do("click PlaceOrderBtn");
        ChooseSize(app, "M");
        if (newAddress) AddAddress(app);
        app.Do("toggle PayWays/2 on");
        return app.Do("click PayPanel/BuyBtn");
    }

    /// <summary>A signed-in user with one unpaid order made by buying now; answers the phone.</summary>
    static string UserWithOrder(App app)
    {
        string phone = app.SignIn();
        Design(app);
        BuyNow(app);
        return phone;
    }

    /// <summary>Opens the cart tab (leaving the pattern view first, if open).</summary>
    static string OpenCart(App app)
    {
        if (app.Screen().Contains("ChoosePatternView")) app.Do("click ChoosePatternView(Clone)/CloseBtn");
        app.Do("click BuyTab");
        return app.Screen();
    }

    static int UserId(string phone) => Shop.State.Users.First(u => u.phone == phone).id;

    static List<CartItem> Cart(string phone)
    {
        lock (Shop.State) return Shop.State.Cart.Where(c => c.userId == UserId(phone)).OrderBy(c => c.id).ToList();
    }

    static List<Order> Orders(string phone)
    {
        lock (Shop.State) return Shop.State.Orders.Where(o => o.userId == UserId(phone)).OrderBy(o => o.id).ToList();
    }

    /// <summary>My orders, from the My tab's button.</summary>
    static string MyOrders(App app)
    {
        app.Do("click MyTab");
        app.Do("click MyOrderBtn");
        return app.Screen();
    }

    static int Count(string text, string part) => text.Split(part).Length - 1;

    // ---- J5.1 add to cart ----

    [Fact]
    public void AddDesignToCartAsksForSizeThenSavesTheRow()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        app.Do("click AddShopCarBtn");
        Assert.Contains("ModelName: \"定制T恤\"", app.Screen());
        app.Do("click SizePanel/OkBtn");
        Assert.Contains("Tishi: \"请选择尺码\"", app.Screen());
        Assert.Empty(Cart(phone));

        string answer = ChooseSize(app, "L", 1);
        Assert.Contains("tip: 加入购物车成功！", answer);
        Assert.DoesNotContain("PayCanvas", app.Screen());
        CartItem row = Assert.Single(Cart(phone));
        Assert.Equal(("L", 2, 1, 0), (row.size, row.quantity, row.modelId, row.ifChartlet));
        Assert.StartsWith(Shop.App.BaseUrl, row.screenshotFront);
        Assert.StartsWith(Shop.App.BaseUrl, row.screenshotVerso);
        Assert.Contains("\"clothItems\"", row.styleJson);
    }

    // ---- J5.2 buy now, J5.3 the payment result ----

    [Fact]
    public void BuyNowLeavesAnUnpaidOrderAndShowsNotPaid()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        app.Do("click PlaceOrderBtn");
        ChooseSize(app, "M", 1);
        string pay = app.Screen();
        Assert.Contains("PayPanel", pay);
        Assert.Contains("ShowSizeText: \"尺码：M\"", pay);
        Assert.Contains("tip: 请填写地址信息", app.Do("click PayPanel/BuyBtn"));
        AddAddress(app);
        Assert.Contains("张三", app.Screen());
        Assert.Empty(Orders(phone));

        app.Do("toggle PayWays/2 on");
        Assert.Contains("tip: 支付未完成", app.Do("click PayPanel/BuyBtn"));
        string screen = app.Screen();
        Assert.DoesNotContain("PayCanvas", screen);
        Assert.Contains("IsPayText: \"待付款\"", screen);
        Assert.Contains("共2件商品，合计：￥158.00", screen);
        Order order = Assert.Single(Orders(phone));
        Assert.Equal((0, 2, "158.00", "张三", "北京市", "西城区"),
            (order.whetherPayment, order.modeOfPayment, order.aggregateAmount, order.consignee, order.provinces, order.cities));
        Assert.Equal("M", Assert.Single(order.customizationAppIndentSubsidiarySyrevikModels).size);
    }

    // ---- J5.4 open the cart ----

    [Fact]
    public void CartTabListsTheRowsWithTheirPrices()
    {
        using var app = new App();
        app.SignIn();
        Assert.DoesNotContain("ShoppingItem", OpenCart(app));
        app.Do("click MainTab");
        Assert.DoesNotContain("ShoppingCarCanvas", app.Screen());

        Design(app);
        AddToCart(app, "M");
        AddToCart(app, "XL", 2);
        string cart = OpenCart(app);
        Assert.DoesNotContain("购物车是空的", cart);
        Assert.Equal(2, Count(cart, "ShoppingItem(Clone)"));
        Assert.Contains("Size: \"XL号", cart);
        Assert.Contains("Count: \"3\"", cart);
        Assert.Contains("Size: \"M号", cart);
        Assert.Equal(2, Count(cart, "Price: \"¥79.00\""));
        Assert.DoesNotContain("Bottom", cart);
    }

    // ---- J5.5 select items and see the total ----

    [Fact]
    public void SelectingARowShowsItsTotal()
    {
        using var app = new App();
        app.SignIn();
        Design(app);
        AddToCart(app, "M");
        AddToCart(app, "S", 2);
        OpenCart(app);
        app.Do("toggle ShoppingItem(Clone)/Toggle on");
        string cart = app.Screen();
        Assert.Contains("Amount: \"¥237.00\"", cart);
        Assert.Contains("PayBtn", cart);
        app.Do("toggle ShoppingItem(Clone)/Toggle off");
        Assert.DoesNotContain("Bottom", app.Screen());
    }
}
