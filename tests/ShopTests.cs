/*
 * Tests that drive the shop app through its console commands and check both what the screen prints
 * and what the server's shared state `Shop.State` holds. They cover the cart, buying now, checkout
 * and my orders. The helpers chain into the flows the tests need: `Design` opens a design,
 * `AddToCart` or `BuyNow` passes through `ChooseSize`, and `AddAddress` fills the pay panel.
 * `Cart` and `Orders` read the user's rows straight from `Shop.State` under its lock, so a test
 * can tell a change shown on screen apart from one already saved. Orders stay unpaid until a test
 * calls `Shop.State.MarkPaid` or `Ship` itself.
 */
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
        // Clicks the T-shirt entry, then the first model card, which is the `Card0` the tests
        // assume.
        app.Do("click TShirtBtn");
        app.Do("click Card0");
    }

    /// <summary>The size panel's choice: a size, and the quantity raised by adds.</summary>
    static string ChooseSize(App app, string size, int adds = 0)
    {
        // The size is a toggle under `SizePanel/Sizes`, so the name passed must match one of its
        // children, such as "M" or "XL".
        app.Do("toggle SizePanel/Sizes/" + size + " on");
        // Each add raises the quantity by one above its start of one, so `adds` 2 gives a quantity
        // of 3.
        for (int i = 0; i < adds; i++) app.Do("click SizePanel/AddBtn");
        // The answer is what the OK click printed, so callers can look for the tip it showed.
        return app.Do("click SizePanel/OkBtn");
    }

    /// <summary>Adds the current design to the cart (J5.1); answers what the OK button printed.</summary>
    static string AddToCart(App app, string size, int adds = 0)
    {
        // Opens the size panel in add-to-cart mode; the same `ChooseSize` then saves a cart row
        // rather than opening the pay panel.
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
        // Toggles the first two entries of the region list in turn, which the pay test later reads
        // back as the order's province and city.
        app.Do("toggle CityList/Content/1 on");
        app.Do("toggle CityList/Content/2 on");
        app.Do("toggle EditPanel/DefaultToggle on");
        app.Do("click SaveBtn");
        // Picks the row just saved, so the pay panel uses it for the order.
        app.Do("click AddressRow(Clone)/SelectBtn");
    }

    /// <summary>Buys the current design now (J5.2) in size M with WeChat; answers what the pay button printed.</summary>
    static string BuyNow(App app, bool newAddress = true)
    {
        app.Do("click PlaceOrderBtn");
        ChooseSize(app, "M");
        if (newAddress) AddAddress(app);
        // Pay way 2 is what `BuyNowLeavesAnUnpaidOrderAndShowsNotPaid` later finds stored as
        // `modeOfPayment` 2.
        app.Do("toggle PayWays/2 on");
        return app.Do("click PayPanel/BuyBtn");
    }

    /// <summary>A signed-in user with one unpaid order made by buying now; answers the phone.</summary>
    static string UserWithOrder(App app)
    {
        // `SignIn` answers the phone number, which `Cart` and `Orders` use to find the user's
        // rows.
        string phone = app.SignIn();
        Design(app);
        BuyNow(app);
        return phone;
    }

    /// <summary>Opens the cart tab (leaving the pattern view first, if open).</summary>
    static string OpenCart(App app)
    {
        // The pattern view is closed first when it is on screen, so the tab click starts from the
        // menu.
        if (app.Screen().Contains("ChoosePatternView")) app.Do("click ChoosePatternView(Clone)/CloseBtn");
        app.Do("click BuyTab");
        return app.Screen();
    }

    /// <summary>
    /// `First` throws when no user has that phone. `Cart` and `Orders` call this inside their own
    /// lock, and `Monitor` allows the nested entry.
    /// </summary>
    static int UserId(string phone) => Shop.State.Users.First(u => u.phone == phone).id;

    static List<CartItem> Cart(string phone)
    {
        // Rows are ordered by id, so index 0 is the user's oldest cart row. `ToList` copies them
        // while the lock is held.
        lock (Shop.State) return Shop.State.Cart.Where(c => c.userId == UserId(phone)).OrderBy(c => c.id).ToList();
    }

    static List<Order> Orders(string phone)
    {
        // Ordered by id as well, so `Orders(phone)[0]` is the user's first order.
        lock (Shop.State) return Shop.State.Orders.Where(o => o.userId == UserId(phone)).OrderBy(o => o.id).ToList();
    }

    /// <summary>My orders, from the My tab's button (the order list and the pattern view closed first).</summary>
    static string MyOrders(App app)
    {
        // The screen is read once before either close, so both checks test the same snapshot.
        string screen = app.Screen();
        if (screen.Contains("MyOrderCanvas")) app.Do("click MyOrderCanvas/CloseBtn");
        if (screen.Contains("ChoosePatternView")) app.Do("click ChoosePatternView(Clone)/CloseBtn");
        app.Do("click MyTab");
        app.Do("click MyOrderBtn");
        return app.Screen();
    }

    /// <summary>
    /// Counts non-overlapping occurrences: splitting "aXbX" on "X" gives three parts, so the count
    /// is 2.
    /// </summary>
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
        // OK with no size chosen only shows the size tip and saves nothing.
        app.Do("click SizePanel/OkBtn");
        Assert.Contains("Tishi: \"请选择尺码\"", app.Screen());
        Assert.Empty(Cart(phone));

        // One add on top of the starting quantity gives the quantity of 2 asserted below.
        string answer = ChooseSize(app, "L", 1);
        Assert.Contains("tip: 加入购物车成功！", answer);
        Assert.DoesNotContain("PayCanvas", app.Screen());
        CartItem row = Assert.Single(Cart(phone));
        // The tuple holds size, quantity, `modelId` 1 for the first T-shirt card, and `ifChartlet`
        // 0 for a design without a sticker.
        Assert.Equal(("L", 2, 1, 0), (row.size, row.quantity, row.modelId, row.ifChartlet));
        // Both screenshots were uploaded to the server, so their URLs start with its base address.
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
        // Paying before any address is chosen only shows the address tip.
        Assert.Contains("tip: 请填写地址信息", app.Do("click PayPanel/BuyBtn"));
        AddAddress(app);
        Assert.Contains("张三", app.Screen());
        // No order exists yet; one is only made when pay is pressed with an address and a pay way.
        Assert.Empty(Orders(phone));

        app.Do("toggle PayWays/2 on");
        // Payment is never completed in tests, so the order is saved but the app reports it unpaid
        // and moves to the order list.
        Assert.Contains("tip: 支付未完成", app.Do("click PayPanel/BuyBtn"));
        string screen = app.Screen();
        Assert.DoesNotContain("PayCanvas", screen);
        Assert.Contains("IsPayText: \"待付款\"", screen);
        // Quantity 2 at 79.00 each gives 158.00.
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
        // With no rows the list has no items, and switching back to the Main tab must close the
        // cart canvas.
        Assert.DoesNotContain("ShoppingItem", OpenCart(app));
        app.Do("click MainTab");
        Assert.DoesNotContain("ShoppingCarCanvas", app.Screen());

        Design(app);
        AddToCart(app, "M");
        // Two adds make the XL row's quantity 3.
        AddToCart(app, "XL", 2);
        string cart = OpenCart(app);
        Assert.DoesNotContain("购物车是空的", cart);
        // Each `AddToCart` makes its own row, even though both use the same design.
        Assert.Equal(2, Count(cart, "ShoppingItem(Clone)"));
        Assert.Contains("Size: \"XL号", cart);
        Assert.Contains("Count: \"3\"", cart);
        Assert.Contains("Size: \"M号", cart);
        // The price shown is the unit price, 79.00 per row whatever the quantity.
        Assert.Equal(2, Count(cart, "Price: \"¥79.00\""));
        // The bottom bar with the total and buttons only appears when a row is selected.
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
        // The first row on screen is the newest, the S row with quantity 3, so the amount is 3 ×
        // 79.00 = 237.00.
        app.Do("toggle ShoppingItem(Clone)/Toggle on");
        string cart = app.Screen();
        Assert.Contains("Amount: \"¥237.00\"", cart);
        Assert.Contains("PayBtn", cart);
        app.Do("toggle ShoppingItem(Clone)/Toggle off");
        Assert.DoesNotContain("Bottom", app.Screen());
    }

    // ---- J5.6 quantities, J5.10 close the cart ----

    [Fact]
    public void QuantityChangesReachTheServerWhenTheCartCloses()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        AddToCart(app, "M");
        OpenCart(app);
        // Reducing a quantity of 1 leaves it at 1.
        app.Do("click ShoppingItem(Clone)/ReduceBtn");
        Assert.Contains("Count: \"1\"", app.Screen());
        app.Do("toggle ShoppingItem(Clone)/Toggle on");
        app.Do("click ShoppingItem(Clone)/AddBtn");
        app.Do("click ShoppingItem(Clone)/AddBtn");
        string cart = app.Screen();
        Assert.Contains("Count: \"3\"", cart);
        // From 1, two adds give 3, and 3 × 79.00 = 237.00 for the selected row.
        Assert.Contains("Amount: \"¥237.00\"", cart);
        // The server still holds 1; changes are only sent when the cart closes.
        Assert.Equal(1, Cart(phone)[0].quantity);

        app.Do("click ShoppingCarCanvas/CloseBtn");
        Assert.DoesNotContain("ShoppingCarCanvas", app.Screen());
        // Closing the cart sent the pending quantity.
        Assert.Equal(3, Cart(phone)[0].quantity);
    }

    [Fact]
    public void LeavingTheCartTabSendsPendingChangesAndClosesIt()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        AddToCart(app, "M");
        OpenCart(app);
        app.Do("click ShoppingItem(Clone)/AddBtn");
        // Leaving through another tab also sends the pending change and closes the cart.
        app.Do("click MyTab");
        string screen = app.Screen();
        Assert.DoesNotContain("ShoppingCarCanvas", screen);
        Assert.Contains("MyOrderBtn", screen);
        Assert.Equal(2, Cart(phone)[0].quantity);
        Assert.Contains("Count: \"2\"", OpenCart(app));
    }

    // ---- J5.7 size or print method ----

    [Fact]
    public void SizeChangedInTheDialogIsShownAndSavedOnClose()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        // A sticker, so that the dialog offers the print method.
        app.Do("click StickerBtn");
        app.Do("click ClothItemPictureButton(Clone)");
        app.Do("click StickerMenuContent/MenuButton(Clone)#2");
        app.Do("click PatternContent3/StickerPictureButton(Clone)#1");
        app.Do("click AddShopCarBtn");
        // Print way 2 is chosen for the first save, and print way 1 is chosen in the dialog later.
        app.Do("toggle PrintWays/2 on");
        ChooseSize(app, "M", 1);
        OpenCart(app);
        app.Do("click ShoppingItem(Clone)/SizeBtn");
        string dialog = app.Screen();
        // The dialog opens on the row's saved size and quantity.
        Assert.Contains("M: [x]", dialog);
        Assert.Contains("CountText: \"2\"", dialog);
        app.Do("toggle SizePanel/Sizes/XL on");
        app.Do("toggle PrintWays/1 on");
        app.Do("click SizePanel/OkBtn");
        string cart = app.Screen();
        Assert.DoesNotContain("PayCanvas", cart);
        Assert.Contains("Size: \"XL号  胶版印刷", cart);
        // The new size only shows on screen; the server row keeps M until the cart closes.
        Assert.Equal("M", Cart(phone)[0].size);

        app.Do("click ShoppingCarCanvas/CloseBtn");
        // After closing, the tuple is size, quantity, and `chartletWay` 1, the print way chosen in
        // the dialog.
        Assert.Equal(("XL", 2, 1), (Cart(phone)[0].size, Cart(phone)[0].quantity, Cart(phone)[0].chartletWay));
        Assert.Contains("Size: \"XL号  胶版印刷", OpenCart(app));
    }

    // ---- J5.8 delete ----

    [Fact]
    public void DeletingTheSelectedRowRemovesItFromCartAndServer()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        AddToCart(app, "M");
        AddToCart(app, "XXL");
        OpenCart(app);
        app.Do("toggle ShoppingItem(Clone)/Toggle on");
        // The first row is the newest, XXL, so it is the one deleted and M stays.
        Assert.Contains("tip: 删除成功！", app.Do("click Bottom/DeleteBtn"));
        string cart = app.Screen();
        Assert.Equal(1, Count(cart, "ShoppingItem(Clone)"));
        Assert.Contains("Size: \"M号", cart);
        Assert.DoesNotContain("XXL", cart);
        Assert.DoesNotContain("Bottom", cart);
        // The wait screen shown during the delete must be gone once it ends.
        Assert.DoesNotContain("WaitCanvas", cart);
        Assert.Equal("M", Assert.Single(Cart(phone)).size);
    }

    // ---- J5.9 check out ----

    [Fact]
    public void CheckoutOrdersTheSelectedRowAsUnpaid()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        AddToCart(app, "M");
        AddToCart(app, "S");
        OpenCart(app);
        app.Do("toggle ShoppingItem(Clone)/Toggle on");
        // The first row is the newest, the S row, which now goes from 1 to 2.
        app.Do("click ShoppingItem(Clone)/AddBtn");
        // Pressing pay sends the pending quantity before the pay panel opens, as the next
        // assertion shows.
        app.Do("click Bottom/PayBtn");
        Assert.Equal(2, Cart(phone).Single(c => c.size == "S").quantity);
        string pay = app.Screen();
        Assert.Contains("Quantity: \"X2\"", pay);
        // Two items at 79 give the subtotal 158.
        Assert.Contains("共2件商品，小计：<color=#d44932>158</color>", pay);
        AddAddress(app);
        // No pay way is toggled yet, so buying is refused and no order is made.
        Assert.Contains("tip: 请选择正确的支付方式", app.Do("click PayPanel/BuyBtn"));
        Assert.Empty(Orders(phone));

        app.Do("toggle PayWays/1 on");
        Assert.Contains("tip: 支付未完成", app.Do("click PayPanel/BuyBtn"));
        string screen = app.Screen();
        Assert.Contains("IsPayText: \"待付款\"", screen);
        Assert.Contains("共2件商品，合计：￥158.00", screen);
        Order order = Assert.Single(Orders(phone));
        // The tuple is unpaid, pay way 1 as toggled above, and 2 × 79.00.
        Assert.Equal((0, 1, "158.00"), (order.whetherPayment, order.modeOfPayment, order.aggregateAmount));
        Assert.Equal("S", Assert.Single(order.customizationAppIndentSubsidiarySyrevikModels).size);
        // The ordered S row leaves the cart, and the unselected M row stays.
        Assert.Equal("M", Assert.Single(Cart(phone)).size);
    }

    [Fact]
    public void FailedOrderStopsAtTheTip()
    {
        using var app = new App();
        string phone = app.SignIn();
        Design(app);
        AddToCart(app, "M");
        OpenCart(app);
        app.Do("toggle ShoppingItem(Clone)/Toggle on");
        app.Do("click Bottom/PayBtn");
        AddAddress(app);
        app.Do("toggle PayWays/1 on");
        // The login has expired: both checkout and buying now are refused.
        lock (Shop.State) foreach (var t in Shop.State.Tokens.Where(t => t.Value == UserId(phone)).ToList()) Shop.State.Tokens.Remove(t.Key);
        string answer = app.Do("click PayPanel/BuyBtn");
        Assert.Contains("tip: 获取信息失败，请重新登录", answer);
        Assert.DoesNotContain("支付未完成", answer);
        // On refusal the app stays on the pay panel instead of moving to the order list.
        Assert.Contains("PayPanel", app.Screen());

        app.Do("click PayCanvas/CloseBtn");
        app.Do("click MainTab");
        Design(app);
        // `false` reuses the address already saved, since the address calls would also need a
        // valid login.
        answer = BuyNow(app, false);
        Assert.Contains("tip: 获取信息失败，请重新登录", answer);
        Assert.DoesNotContain("支付未完成", answer);
        string screen = app.Screen();
        Assert.Contains("PayPanel", screen);
        Assert.DoesNotContain("WaitCanvas", screen);
        Assert.Empty(Orders(phone));
    }

    // ---- J5.11 my orders ----

    [Fact]
    public void MyOrdersShowEachOrderWithTheStatusItsFlagsGive()
    {
        using var app = new App();
        string phone = UserWithOrder(app);
        BuyNow(app, false);
        // The first order is marked paid, so the list holds one paid order and one unpaid order.
        Shop.State.MarkPaid(Orders(phone)[0].id);
        string screen = MyOrders(app);
        Assert.Equal(2, Count(screen, "OrderInfoItem(Clone)"));
        Assert.Contains("IsPayText: \"待付款\"", screen);
        Assert.Contains("IsPayText: \"未发货\"", screen);
        // Each status has its own button: urging only on the paid order, paying and deleting only
        // on the unpaid one.
        Assert.Equal(1, Count(screen, "OrderInfoShowController.OnClickUrgeBtn"));
        Assert.Equal(1, Count(screen, "OrderInfoShowController.OnClickPayBtn"));
        Assert.Equal(1, Count(screen, "OrderInfoShowController.OnClickDelete"));
        Assert.Contains("SinglePrice: \"¥79.00\"", screen);

        // The unpaid tab filters the list down to the unpaid order.
        app.Do("click UnpaidTab");
        string unpaid = app.Screen();
        Assert.Equal(1, Count(unpaid, "OrderInfoItem(Clone)"));
        Assert.Contains("待付款", unpaid);
    }

    // ---- J5.12 track, J5.15 confirm receipt ----

    [Fact]
    public void ShippedOrderShowsItsTrackingRecords()
    {
        using var app = new App();
        string phone = UserWithOrder(app);
        int id = Orders(phone)[0].id;
        Shop.State.MarkPaid(id);
        // The order is shipped with a tracking number built from its id plus two tracking records.
        Shop.State.Ship(id, "SF" + id, ("2026-01-02 10:00", "已揽收"), ("2026-01-03 09:00", "派送中"));
        Assert.Contains("IsPayText: \"已发货\"", MyOrders(app));
        app.Do("click LogisticsBtn");
        string track = app.Screen();
        Assert.Contains("LogisticsInfoCanvas", track);
        Assert.Contains("SF" + id, track);
        Assert.Contains("已揽收", track);
        Assert.Contains("派送中", track);
    }

    [Fact]
    public void ConfirmingReceiptCompletesTheOrder()
    {
        using var app = new App();
        string phone = UserWithOrder(app);
        int id = Orders(phone)[0].id;
        Shop.State.MarkPaid(id);
        // Shipping without records is enough for the receipt button to show.
        Shop.State.Ship(id, "YT" + id);
        MyOrders(app);
        // Confirming receipt sets `whetherConfirmReceipt` on the server and offers the show
        // button.
        Assert.Contains("tip: 确认收货", app.Do("click GetBtn"));
        string screen = app.Screen();
        Assert.Contains("IsPayText: \"交易成功\"", screen);
        Assert.Contains("GotoShowBtn", screen);
        Assert.Equal(1, Orders(phone)[0].whetherConfirmReceipt);
    }

    // ---- J5.13 urge ----

    [Fact]
    public void UrgingAPaidOrderShowsTheReminderTip()
    {
        using var app = new App();
        string phone = UserWithOrder(app);
        Shop.State.MarkPaid(Orders(phone)[0].id);
        MyOrders(app);
        Assert.Contains("tip: 已催促，请耐心等待", app.Do("click UrgeBtn"));
    }

    // ---- J5.14 pay an unpaid order ----

    [Fact]
    public void PayingAnUnpaidOrderAgainLeavesItUnpaid()
    {
        using var app = new App();
        string phone = UserWithOrder(app);
        MyOrders(app);
        // Paying again from the list also ends unpaid, and the order stays unpaid on the server.
        Assert.Contains("tip: 支付未完成", app.Do("click OrderInfoItem(Clone)/PayBtn"));
        string screen = app.Screen();
        Assert.DoesNotContain("PayCanvas", screen);
        Assert.Contains("IsPayText: \"待付款\"", screen);
        Assert.Equal(0, Assert.Single(Orders(phone)).whetherPayment);
    }

    // ---- J5.16 cancel an unpaid order ----

    [Fact]
    public void CancellingAnUnpaidOrderAsksFirstThenRemovesIt()
    {
        using var app = new App();
        string phone = UserWithOrder(app);
        MyOrders(app);
        app.Do("click OrderInfoItem(Clone)/DeleteBtn");
        Assert.Contains("TipText: \"确定要取消订单吗？\"", app.Screen());
        // Closing the question leaves the order in place.
        app.Do("click BtnTipsCanvas/CloseBtn");
        Assert.Contains("OrderInfoItem(Clone)", app.Screen());
        Assert.Single(Orders(phone));

        app.Do("click OrderInfoItem(Clone)/DeleteBtn");
        // Only OK on the question cancels the order and removes it from the server.
        Assert.Contains("tip: 删除成功", app.Do("click BtnTipsCanvas/OkBtn"));
        Assert.DoesNotContain("OrderInfoItem(Clone)", app.Screen());
        Assert.Empty(Orders(phone));
    }
}
