using System.Linq;
using com.adjust.sdk;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static ShopScreens;

/// <summary>The shop jobs: the sections built from the selling items, buying with coins and sapphires, the store.</summary>
public class ShopTests
{
    /// <summary>Two sapphire products, one coin product, two dice (the second free, shown "-"), one extension.</summary>
    internal static string ShopAnswer(int ageType = 1, int monthly = 0, int extensionFlag = 1, string diceCount = "5", string dicePrice = "100")
    {
        // Only age_type, monthly_purchase and purchasable_flg go in as bare numbers; every other
        // field is a quoted string. With the defaults, the sapphire products cost 120 and 1200,
        // the coin product costs 10 sapphires for 500 coins, die 31 costs 100 coins with 5 left to
        // buy, and the extension costs 5 sapphires.
        return "{\"age_type\":" + ageType + ",\"monthly_purchase\":" + monthly + "," +
            "\"sapphires\":[{\"id\":\"11\",\"platform_type\":\"1\",\"product_id\":\"sapphire_120\",\"name\":\"Sapphire x10\",\"sapphire\":\"10\",\"price\":\"120\",\"image1\":\"Shop/s1\",\"release_flag\":\"1\",\"event_token\":\"tokS1\"}," +
            "{\"id\":\"12\",\"platform_type\":\"1\",\"product_id\":\"sapphire_1200\",\"name\":\"Sapphire x100\",\"sapphire\":\"100\",\"price\":\"1200\",\"image1\":\"Shop/s2\",\"release_flag\":\"1\",\"event_token\":\"tokS2\"}]," +
            "\"coins\":[{\"id\":\"21\",\"name\":\"Coin x500\",\"coin\":\"500\",\"sapphire\":\"10\",\"image1\":\"Shop/c1\",\"release_flag\":\"1\",\"event_token\":\"tokC1\"}]," +
            "\"dices\":[{\"id\":\"31\",\"dice_type_id\":\"1\",\"name\":\"Red\",\"coin\":\"" + dicePrice + "\",\"level\":\"1\",\"exchange_coin\":\"10\",\"image1\":\"Dice/red\",\"image2\":\"Dice/red2\",\"max_purchasable_count\":\"" + diceCount + "\",\"event_token\":\"tokD1\",\"number_actions\":[{\"action_name\":[{\"name\":\"Slash\"}]}]}," +
            "{\"id\":\"32\",\"dice_type_id\":\"2\",\"name\":\"Blue\",\"coin\":\"0\",\"level\":\"9\",\"exchange_coin\":\"10\",\"image1\":\"Dice/blue\",\"image2\":\"Dice/blue2\",\"max_purchasable_count\":\"0\",\"event_token\":\"tokD2\"}]," +
            "\"dice_levels\":[{\"level\":\"1\",\"coin\":\"100\"}]," +
            "\"extensions\":[{\"id\":\"41\",\"extend_type\":\"1\",\"name\":\"キャラ拡張\",\"extend_number\":\"10\",\"sapphire\":\"5\",\"release_flag\":\"1\",\"image1\":\"Shop/e1\",\"purchasable_flg\":" + extensionFlag + ",\"event_token\":\"tokE1\"}]}";
    }

    /// <summary>
    /// The shop/all answer is set before the screen is shown, so it is already in place when the
    /// screen asks for it. The screen is settled before the Shop component is looked up.
    /// </summary>
    internal static Shop OpenShop(GameHarness game, string answer)
    {
        BootToHome(game);
        RegisterShop();
        game.SetAnswer("shop/all", answer);
        Show(game, ShopScreens.Shop);
        Settle(game);
        return GameObject.Find("Shop").GetComponent<Shop>();
    }

    /// <summary>
    /// Returns the ItemButton of the index-th panel in the named section; clicking it starts that
    /// item's buying flow.
    /// </summary>
    internal static GameObject Section(Shop shop, string field, int index)
    {
        return ((GameObject)Field(shop, field)).transform.GetChild(index).Find("ItemButton").gameObject;
    }

    /// <summary>Clicks a button of the popup open under that name.</summary>
    private static void Press(string popup, string button)
    {
        // The button is looked up under the popup's own transform, so a button of the same name on
        // another screen is never pressed.
        Click(GameObject.Find(popup).transform.Find(button).gameObject);
    }

    /// <summary>
    /// Matches the start of the path because posts carry the uid after it, as in
    /// "user/coins/add/U0001". Returns null when nothing matched, which the tests use to prove that
    /// no request was sent.
    /// </summary>
    private static GameServer.ReceivedPost Post(GameHarness game, string path)
    {
        return game.Server.ReceivedPosts.LastOrDefault(p => p.Path.StartsWith(path));
    }

    [Fact]
    public void ShopBuildsItsFourSectionsFromTheSellingItemsAndScrollsToTheAskedSection()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            RegisterShop();
            game.SetAnswer("shop/all", ShopAnswer());
            // Set before the screen opens; the shop reads it once and puts it back to None, which
            // the checks below rely on.
            DataContainer.Instance.shopData.ScrollTarget = eScrollTarget.Dice;
            Show(game, ShopScreens.Shop);
            Shop shop = GameObject.Find("Shop").GetComponent<Shop>();

            // Panels are numbered across all four sections in order: sapphire, coin, dice,
            // extension. A die priced at 0 coins shows "-" instead of a number.
            string[] Names(string field) { return ((GameObject)Field(shop, field)).transform.Cast<Transform>().Select(t => t.name + ":" + t.Find("ItemButton/PriceText").GetComponent<Text>().text).ToArray(); }
            Assert.Equal(new[] { "SellingItemPanel1:120", "SellingItemPanel2:1200" }, Names("sapphireContent"));
            Assert.Equal(new[] { "SellingItemPanel3:10" }, Names("coinContent"));
            Assert.Equal(new[] { "SellingItemPanel4:100", "SellingItemPanel5:-" }, Names("diceContent"));
            Assert.Equal(new[] { "SellingItemPanel6:5" }, Names("extensionContent"));

            RectTransform content = (RectTransform)Field(shop, "contentRectTransform");
            // 800 is the content offset where the dice section starts; the scroll is given up to
            // 300 frames to get there.
            Assert.True(game.RunUntil(() => content.anchoredPosition.y == 800f, 300));
            Assert.Equal(eScrollTarget.None, DataContainer.Instance.shopData.ScrollTarget);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void BuyingCoinsAndADiceWithTheirPricesPostsRefreshesTheUserAndUpdatesTheShop()
    {
        using (GameHarness game = new GameHarness())
        {
            Shop shop = OpenShop(game, ShopAnswer());
            // Earlier events are cleared so that only this test's purchase tokens are counted.
            Adjust.trackedEvents.Clear();

            // Coins for sapphires: the confirmation popup, then the post and the user refresh.
            game.SetAnswer("user/coins/add", "{\"coin\":1700}");
            // The refreshed user holds 1700 coins instead of 1200. The header has to show that
            // value, not the 1700 from the coin post.
            game.SetAnswer("users/get", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users/get.json")).Replace("\"1200\"", "\"1700\""));
            Click(Section(shop, "coinContent", 0));
            Assert.True(game.RunUntil(() => Exists("PurchaseConfirmationPopup")));
            Settle(game);
            Assert.Equal("500コインを購入します", ((Text)Field(GameObject.Find("PurchaseConfirmationPopup").GetComponent<PurchaseConfirmation>(), "popupMessageText")).text);
            Press("PurchaseConfirmationPopup", "ExecuteButton");
            Assert.True(game.RunUntil(() => !Exists("PurchaseConfirmationPopup")));
            Assert.Equal("21", Post(game, "user/coins/add/U0001").Fields["cid"]);
            // Taken from the "coin" of the post's answer.
            Assert.Equal(1700, DataContainer.Instance.shopData.purchaseCoinAfter);
            Assert.Equal("1700", HeaderPanel.Text("textCoin"));
            Assert.Equal(new[] { "tokC1" }, Adjust.trackedEvents.Select(e => e.eventToken));

            // A dice for coins: the dice popup buys one; the new price shows and a level rise offers strengthening.
            game.SetAnswer("user/dices/add", "{\"user_dice_id\":55,\"coin\":300,\"count_level\":2,\"max_purchasable_count\":4}");
            // Lets the coin popup finish closing before the dice panel is clicked.
            Settle(game);
            Click(Section(shop, "diceContent", 0));
            Assert.True(game.RunUntil(() => Exists("DicePurchaseConfirmationPopup")));
            Settle(game);
            Press("DicePurchaseConfirmationPopup", "BuyOneButton");
            Assert.True(game.RunUntil(() => Exists("ShopDiceStrengthPopup") && !Exists("DicePurchaseConfirmationPopup")));
            GameServer.ReceivedPost dice = Post(game, "user/dices/add/U0001");
            // "did" is the selling item id, not dice_type_id. BuyOne always sends a count of 1.
            Assert.Equal(new[] { "31", "1" }, new[] { dice.Fields["did"], dice.Fields["pc"] });
            // The answer's coin, 300, becomes the die's new price. count_level and
            // max_purchasable_count replace the die's level and its count.
            Assert.Equal("300", Section(shop, "diceContent", 0).transform.Find("PriceText").GetComponent<Text>().text);
            Assert.Equal(2, DataContainer.Instance.shopData.diceData[0].level);
            Assert.Equal(4, DataContainer.Instance.shopData.diceData[0].maxPurchasableCount);

            // The strengthen popup names the die; its yes leads to the owned dice, on the list window's dice tab.
            Settle(game);
            ShopDiceStrengthPopup strength = GameObject.Find("ShopDiceStrengthPopup").GetComponent<ShopDiceStrengthPopup>();
            Assert.Equal("Red", ((Text)Field(strength, "diceName")).text);
            // Prefabs and answers for the screen the yes button leads to. The owned die 55 is the
            // user_dice_id the purchase answered with.
            CharaTests.DiceListPrefabs();
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01")));
            game.SetAnswer("user/dices/all", CharaData.DiceList(CharaData.Dice(55, 1, 2, 0)));
            Click(strength.transform.Find("YESButton").gameObject);
            // The shop and the popup are both gone and the transition has finished before the dice
            // tab is checked.
            Assert.True(game.RunUntil(() => CharaTests.DiceCells().Length == 1 && !Exists("Shop") && !Exists("ShopDiceStrengthPopup") && !TransitionManager.Instance.IsTransitioning));
            ShiftListWindow tabs = GameObject.Find("ListWindow").GetComponent<ShowListWindow>().shiftListWindow;
            Assert.True(game.RunUntil(() => ((GameObject)Field(tabs, "diceNum")).activeSelf));
            Assert.Equal(new[] { "2" }, CharaTests.DiceCells());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void SapphiresAskTheAgeFirstThenTheStorePurchaseEndsUnpaid()
    {
        using (GameHarness game = new GameHarness())
        {
            // With age type 0 the age is still unknown, so the first sapphire click asks for it.
            Shop shop = OpenShop(game, ShopAnswer(ageType: 0));
            game.SetAnswer("users/age_type", "{}");

            Click(Section(shop, "sapphireContent", 0));
            Assert.True(game.RunUntil(() => Exists("SelectBuyLimitTypePopup")));
            Settle(game);
            Press("SelectBuyLimitTypePopup", "Under16Button");

            // The age goes to the server, and the purchase resumes within the under-16 limit.
            Assert.True(game.RunUntil(() => Exists("PurchaseConfirmationPopup") && !Exists("SelectBuyLimitTypePopup")));
            // Under 16 is sent as age type 3, the same value the limit cases below use.
            Assert.Equal("3", Post(game, "users/age_type/U0001").Fields["at"]);
            Assert.Equal(ConstantValue.Shop.BuyLimitType.Under16, DataContainer.Instance.shopData.buyLimitType);
            Settle(game);
            Press("PurchaseConfirmationPopup", "ExecuteButton");
            Settle(game);
            // Extra frames give the store's refusal time to come back before the checks.
            EngineHost.RunFrames(10);

            // The store declined the payment: the loading overlay is gone, nothing was bought and no receipt was posted.
            Assert.False(Exists("PurchaseConfirmationPopup"));
            Assert.False(GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>().IsLoading);
            // The chosen sapphire amount goes back to 0 once the store has refused.
            Assert.Equal(0, DataContainer.Instance.shopData.selectSapphireNum);
            Assert.False(shop.isConnecting);
            Assert.Empty(TestStore.CompletedPurchases);
            Assert.Null(Post(game, "purchase/"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void PaidStorePurchasePostsTheReceiptConfirmsItAndTracksTheRevenue()
    {
        // The store's setting is shared by every test, so the finally below turns purchases off
        // again even when an assertion fails.
        TestStore.AllowPurchases(true);
        try
        {
            using (GameHarness game = new GameHarness())
            {
                Shop shop = OpenShop(game, ShopAnswer(ageType: 1));
                // "sapphire" is the total held after the purchase. monthly_purchase is 120 because
                // this 120 purchase starts from a month total of 0.
                game.SetAnswer("purchase/google", "{\"sapphire\":130,\"product_id\":\"sapphire_120\",\"monthly_purchase\":120}");
                Adjust.trackedEvents.Clear();

                Click(Section(shop, "sapphireContent", 0));
                Assert.True(game.RunUntil(() => Exists("PurchaseConfirmationPopup")));
                Settle(game);
                Press("PurchaseConfirmationPopup", "ExecuteButton");

                Assert.True(game.RunUntil(() => TestStore.CompletedPurchases.Contains("sapphire_120")));
                Assert.Equal(TestStore.Receipt, Post(game, "purchase/google/U0001").Fields["receipt"]);
                Assert.Equal(130, DataContainer.Instance.shopData.boughtSapphireNum);
                Assert.Equal(120, DataContainer.Instance.shopData.monthlyPurchase);
                AdjustEvent revenue = Assert.Single(Adjust.trackedEvents);
                // The revenue is the product's price in yen, and the token is that product's own
                // event_token.
                Assert.Equal(("tokS1", (double?)120, "JPY"), (revenue.eventToken, revenue.revenue, revenue.currency));
                Settle(game);
                Assert.Empty(EngineHost.Exceptions);
            }
        }
        finally
        {
            TestStore.AllowPurchases(false);
        }
    }

    [Theory]
    [InlineData("coinContent", "サファイア", eScrollTarget.Sapphire, 0f)]
    [InlineData("diceContent", "コイン", eScrollTarget.Coin, 1400f)]
    [InlineData("extensionContent", "サファイア", eScrollTarget.Sapphire, 0f)]
    public void LackPopupNamesTheMissingCurrencyAndLeadsToItsSection(string section, string currency, eScrollTarget target, float scrolledTo)
    {
        using (GameHarness game = new GameHarness())
        {
            // The replacements match the data file's spelling, with a space after each colon. With
            // 0 coins and 0 sapphires, no item in the shop can be afforded.
            game.SetAnswer("users/get", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users/get.json")).Replace("\"coin\": \"1200\"", "\"coin\": \"0\"").Replace("\"sapphire\": \"30\"", "\"sapphire\": \"0\""));
            Shop shop = OpenShop(game, ShopAnswer());
            RectTransform content = (RectTransform)Field(shop, "contentRectTransform");
            // The content is moved off both targets first, so a scroll to 0 is a real move.
            content.anchoredPosition = new Vector2(0, 500);

            Click(Section(shop, section, 0));
            Assert.True(game.RunUntil(() => Exists("LackPopup")));
            Settle(game);
            LackPopup lack = GameObject.Find("LackPopup").GetComponent<LackPopup>();
            Assert.Equal(currency + "が不足しています\n" + currency + "を購入しますか？", ((Text)Field(lack, "popupMessageText")).text);

            Click(((Button)Field(lack, "purchaseButton")).gameObject);
            // The sapphire section starts at offset 0 and the coin section at 1400. The lack
            // popup's button only scrolls; it opens no confirmation popup.
            Assert.True(game.RunUntil(() => !Exists("LackPopup") && content.anchoredPosition.y == scrolledTo, 600));
            Settle(game);
            Assert.False(Exists("PurchaseConfirmationPopup") || Exists("DicePurchaseConfirmationPopup"));
            Assert.Empty(game.Server.ReceivedPosts);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Theory]
    [InlineData("100", "5", 1, "pc=1")]
    [InlineData("100", "5", 2, "pc=5")]
    [InlineData("300", "5", 2, "LackPopup")]          // five at 300 is more than the 1200 coins held
    [InlineData("100", "0", 1, "MaxLevelDicePopup")]  // none left to buy
    public void DiceAreBoughtOneOrUpToTheirCountWithinTheCoinsHeld(string price, string count, int button, string expected)
    {
        using (GameHarness game = new GameHarness())
        {
            Shop shop = OpenShop(game, ShopAnswer(diceCount: count, dicePrice: price));
            game.SetAnswer("user/dices/add", "{\"user_dice_id\":55,\"coin\":100,\"count_level\":1,\"max_purchasable_count\":5}");

            Click(Section(shop, "diceContent", 0));
            Settle(game);
            // The dice popup opens only when there is something to buy. A lack or a maximum is
            // reported before it opens, and then no button is pressed.
            if (Exists("DicePurchaseConfirmationPopup"))
            {
                Press("DicePurchaseConfirmationPopup", button == 1 ? "BuyOneButton" : "BuyAllButton");
                Settle(game);
            }

            GameServer.ReceivedPost post = Post(game, "user/dices/add");
            // Either a post was made and its count is compared, or exactly one of the two refusal
            // popups must be open.
            Assert.Equal(expected, post != null ? "pc=" + post.Fields["pc"] : new[] { "LackPopup", "MaxLevelDicePopup" }.Single(Exists));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Theory]
    [InlineData(3, 4000, 0, "PurchaseConfirmationPopup")]  // under 16: 4000 + 120 within 5000
    [InlineData(3, 4000, 1, "LimitOverPopup")]             // under 16: 4000 + 1200 over 5000
    [InlineData(2, 18800, 1, "PurchaseConfirmationPopup")] // under 20: exactly 20000
    [InlineData(2, 19000, 1, "LimitOverPopup")]
    [InlineData(1, 999999, 1, "PurchaseConfirmationPopup")] // over 20: no limit
    public void SapphirePurchaseIsHeldToTheMonthlyLimitOfTheAge(int ageType, int monthly, int item, string popup)
    {
        using (GameHarness game = new GameHarness())
        {
            Shop shop = OpenShop(game, ShopAnswer(ageType: ageType, monthly: monthly));

            Click(Section(shop, "sapphireContent", item));

            Assert.True(game.RunUntil(() => Exists(popup)));
            Settle(game);
            // The confirmation and the limit popup never open together.
            Assert.Equal(1, new[] { "PurchaseConfirmationPopup", "LimitOverPopup" }.Count(Exists));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Theory]
    [InlineData(1, "{\"before_max\":\"100\",\"after_max\":110}", null)]
    [InlineData(2, null, "CallLimitOverPopup")]                     // not purchasable: refused before the post
    [InlineData(1, "{\"error_code\":\"119\"}", "CallLimitOverPopup")] // the server's limit code
    [InlineData(1, "{\"error_code\":\"500\"}", "ConnectionErrorPopup")]
    public void ExtensionIsBoughtWithSapphiresUnlessItsLimitIsReached(int flag, string answer, string popup)
    {
        using (GameHarness game = new GameHarness())
        {
            Shop shop = OpenShop(game, ShopAnswer(extensionFlag: flag));
            if (answer != null) game.SetAnswer("user/extensions/add", answer);
            Adjust.trackedEvents.Clear();

            Click(Section(shop, "extensionContent", 0));
            Assert.True(game.RunUntil(() => Exists("PurchaseConfirmationPopup")));
            Settle(game);
            Press("PurchaseConfirmationPopup", "ExecuteButton");
            Settle(game);
            // Extra frames let the error popups appear after the failed post.
            EngineHost.RunFrames(5);

            // Only flag 1 reaches the server; flag 2 is refused on the device.
            Assert.Equal(flag == 1, Post(game, "user/extensions/add/U0001") != null);
            if (popup == null)
            {
                Assert.False(Exists("PurchaseConfirmationPopup"));
                // after_max from the answer, 110, is kept. before_max is sent as a string and not
                // checked here.
                Assert.Equal(110, DataContainer.Instance.shopData.afterMax);
                Assert.Equal(new[] { "tokE1" }, Adjust.trackedEvents.Select(e => e.eventToken));
            }
            else
            {
                Assert.True(Exists(popup));
                // No purchase event is tracked for a refused or failed extension.
                Assert.Empty(Adjust.trackedEvents);
            }
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
