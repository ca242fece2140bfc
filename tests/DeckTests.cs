/*
 * Drives the dice and deck screens of a booted game through a harness. Each test answers the
 * server requests it expects and registers the prefabs it needs, with fields and buttons wired by
 * hand. It then opens a screen, feeds it taps, holds and swipes, and checks what is shown, what
 * the server received, and that the engine raised no exceptions. Screens and popups are found by
 * object name. Waits go through RunUntil with the transition manager idle, so no check runs
 * mid-transition. Prefabs must be registered before the screen that loads them is opened.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static CharaScreens;

/// <summary>
/// Dice and decks as the user handles them: the dice sort popup, holding a dice tile for its detail,
/// the strengthening screen with its no-dice and no-coin popups, the party top and its swipe, tapping
/// and holding deck slots, and the stamina recovery's fail popup.
/// </summary>
public class DeckTests
{
    /// <summary>
    /// Reads a field of owner by name through ShopScreens.Field and casts it to T, so private
    /// serialized fields can be checked; a value of another type throws InvalidCastException.
    /// </summary>
    private static T Get<T>(object owner, string field) { return (T)ShopScreens.Field(owner, field); }

    /// <summary>Registers a prefab at path with the components, built by build before it is registered (so nothing of it wakes).</summary>
    private static GameObject Prefab(string path, System.Action<GameObject> build, params System.Type[] components)
    {
        // A null build is swapped for a no-op, so callers that need no extra wiring can pass null.
        return ShopScreens.Prefab(path, build ?? (root => { }), components);
    }

    private static void Wire(GameObject button, UnityAction handler)
    {
        // The listener is persistent, as one set in the Inspector would be. The object's Button is
        // reused, or a new one is added if it has none.
        UnityEventTools.AddPersistentListener((button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick, handler);
    }

    private static TransitionButton Closing(GameObject popup)
    {
        // Routes the popup to close itself. The returned TransitionButton lets a caller change it
        // further, as the status popup test does by setting its ClosePopup.
        return ShopScreens.Route(popup, TransitionMode.ClosePopup, null, popup);
    }

    /// <summary>A finger put down on a touchable and lifted, at once or after holding still.</summary>
    internal static void Touch(GameObject target, float holdSeconds = 0f)
    {
        InputTouchBase touch = target.GetComponent<InputTouchBase>();
        // The position is fixed and only reaches the touchable's pointer handlers; nothing moves
        // between down and up.
        PointerEventData finger = new PointerEventData(EventSystem.current) { position = new Vector2(540, 960) };
        touch.OnPointerDown(finger);
        // Engine time runs between down and up. With the default of zero this is a plain tap; the
        // tests pass 1.2 seconds when they need a hold.
        EngineHost.RunSeconds(holdSeconds);
        touch.OnPointerUp(finger);
    }

    private static bool Shown(string name, GameHarness game)
    {
        // Returns RunUntil's result, which callers assert. The wait needs the object present and
        // no transition running, so an opening animation has finished first.
        return game.RunUntil(() => Exists(name) && !TransitionManager.Instance.IsTransitioning);
    }

    private static bool Gone(string name, GameHarness game)
    {
        // Mirror of Shown: the object must be gone and the transition finished before the next
        // step starts.
        return game.RunUntil(() => !Exists(name) && !TransitionManager.Instance.IsTransitioning);
    }

    /// <summary>
    /// Resource path of the dice sort popup, registered only by the sort test.
    /// </summary>
    private const string SortPath = "SamplePanels/Main/Party/Popup/DiceOrderSelectPopup";

    /// <summary>The list window at its dice tab, as the user reaches it: opened, then the dice tab tapped.</summary>
    private static void OpenDiceTab(GameHarness game, params string[] dice)
    {
        // The list window is loaded with a character list as well as the dice; one character is
        // enough.
        game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01")));
        game.SetAnswer("user/dices/all", CharaData.DiceList(dice));
        CharaTests.DiceListPrefabs();
        Open(CharaTests.ListWindow);
        // Waits for exactly one dice cell per requested die and for transitions to end, so the tab
        // tap below lands on a settled window.
        Assert.True(game.RunUntil(() => CharaTests.DiceCells().Length == dice.Length && !TransitionManager.Instance.IsTransitioning));
        Click(GameObject.Find("DiceTabButton"));
        // A fixed 0.7 seconds of engine time lets the tab switch play out before callers read the
        // cells.
        EngineHost.RunSeconds(0.7f);
    }

    [Fact]
    public void DiceSortPopupReordersTheListAndMarksTheOrderInUse()
    {
        using (GameHarness game = new GameHarness())
        {
            PlayerPrefs.SetInt("DiceSortConditions", (int)WindowUpdateData.eSortType.LEVEL);   // sorted by level last time
            BootToHome(game);
            // The popup closes itself. Each named child, given an Image so it can be clicked, is
            // wired to the matching shifter method; CloseButton goes to CloseWindow.
            Prefab(SortPath, popup =>
            {
                DiceOrderSelectButtonShifter shifter = popup.GetComponent<DiceOrderSelectButtonShifter>();
                Closing(popup);
                foreach ((string name, UnityAction sort) in new (string, UnityAction)[] { ("DATEButton", shifter.SortDATE), ("LEVELButton", shifter.SortLEVEL), ("TYPEButton", shifter.SortTYPE), ("FAVORITEButton", shifter.SortFAVORITE), ("CloseButton", shifter.CloseWindow) })
                    Wire(Child(popup.transform, name, typeof(Image)), sort);
            }, typeof(DiceOrderSelectButtonShifter));
            // The second argument is the type and the third is the level: die 5 is type 3 level 2,
            // die 6 is type 1 level 4, and die 7 is type 2 level 3.
            OpenDiceTab(game, CharaData.Dice(5, 3, 2, 0), CharaData.Dice(6, 1, 4, 0), CharaData.Dice(7, 2, 3, 0));
            // Cells show each die's level. The LEVEL order saved before boot applies as soon as
            // the tab opens, giving dice 6, 7, 5.
            Assert.Equal(new[] { "4", "3", "2" }, CharaTests.DiceCells());
            Button Sort(string name) { return GameObject.Find("DiceOrderSelectPopup").transform.Find(name).GetComponent<Button>(); }

            Click(GameObject.Find("OrderSelectButton"));
            Assert.True(Shown("DiceOrderSelectPopup", game));
            // The order in use is marked by its button being not interactable: LEVEL is disabled
            // while DATE and TYPE can be pressed.
            Assert.Equal(new[] { true, false, true }, new[] { "DATEButton", "LEVELButton", "TYPEButton" }.Select(b => Sort(b).interactable));
            Click(Sort("TYPEButton").gameObject);

            Assert.True(Gone("DiceOrderSelectPopup", game));
            Assert.Equal(new[] { "2", "3", "4" }, CharaTests.DiceCells());   // types 3, 2, 1
            Click(GameObject.Find("OrderSelectButton"));
            Assert.True(Shown("DiceOrderSelectPopup", game));
            // After the type sort the marks move: LEVEL can be pressed again and TYPE is the
            // disabled one.
            Assert.Equal(new[] { true, false }, new[] { "LEVELButton", "TYPEButton" }.Select(b => Sort(b).interactable));
            // Closing without a choice must remove the popup without raising errors.
            Click(Sort("CloseButton").gameObject);
            Assert.True(Gone("DiceOrderSelectPopup", game));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void HoldingADiceTileOpensItsDetailWhoseCloseButtonPostsTheChangedFavourite()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // Answer for the favourite post that the detail's close button sends.
            game.SetAnswer("user/dices/favorite", "{}");
            OpenDiceTab(game, CharaData.Dice(5, 2, 2, 0), CharaData.Dice(6, 2, 4, 0));

            // Holding 1.2 seconds on the cell opens the detail popup instead of acting as a tap.
            Touch(CharaTests.DiceCell(5).gameObject, 1.2f);
            Assert.True(Shown("DiceDetailPopup", game));
            DispDiceDetail detail = Object.FindObjectOfType<DispDiceDetail>();
            // Name and level come from the held die 5, which is level 2.
            Assert.Equal(new[] { "Dice5", "2" }, new[] { Get<Text>(detail, "diceName").text, Get<Text>(detail, "diceLevel").text });
            Toggle favourite = Get<Toggle>(detail, "favoriteState");
            favourite.onValueChanged.AddListener(detail.OnClickFavoriteState);   // the toggle's Inspector event
            // A pointer click flips the toggle and fires the listener added above, changing the
            // detail's favourite state before it is closed.
            favourite.OnPointerClick(new PointerEventData(EventSystem.current));
            Click(detail.transform.Find("CloseButton").gameObject);

            Assert.True(Gone("DiceDetailPopup", game));
            // Single fails unless exactly one favourite post, on the path with the user id,
            // reached the server.
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/dices/favorite/U0001");
            // udid carries the die id 5 and flag carries 1 after the toggle was switched on.
            Assert.Equal(new[] { "5", "1" }, new[] { post.Fields["udid"], post.Fields["flag"] });
            // The list refreshed after the close: die 5's cell now reads its level 2 with an F
            // appended.
            Assert.Contains("2F", CharaTests.DiceCells());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Resource paths of the strengthening screen and of the two popups its confirm popup can open.
    /// </summary>
    private const string StrengtheningPath = "SamplePanels/Main/Party/Window/StrengtheningSelect";
    private const string NoDicePath = "SamplePanels/Main/Party/Popup/DiceStrengtheningNoDicePopup";
    private const string NoCoinPath = "SamplePanels/Main/Party/Popup/DiceStrengtheningNoCoinPopup";

    /// <summary>
    /// The strengthening screen (its dice list of StrengtheningDiceBase tiles), the level-up confirm
    /// popup with its no-dice and no-coin popups, and the shop their OK buttons lead to; then the
    /// header and the screen are opened.
    /// </summary>
    private static void OpenStrengthening(GameHarness game, string dice)
    {
        game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01")));
        game.SetAnswer("user/dices/all", CharaData.DiceList(dice));
        // Both the level-up post and the shop list get answers up front, since the tests reach
        // both.
        game.SetAnswer("user/dices/up", "{}");
        game.SetAnswer("shop/all", ShopTests.ShopAnswer());
        // The shop and the header are registered because the confirm popup's shop route opens
        // both.
        ShopScreens.RegisterShop();
        HeaderPanel.Register();
        // Tile prefabs for the strengthening list; they are built empty and filled by the list
        // when it creates them.
        Prefab("SamplePanels/Main/Party/Window/StrengtheningDiceBase", null, typeof(StrengtheningDiceBase), typeof(Button), typeof(Image), typeof(TransitionButton));
        Prefab("SamplePanels/Main/Party/Window/StrengtheningDiceListBase", null, typeof(DiceParam));
        // The screen's DiceList gets its scroll and the Strengthening base type, and the list
        // window's chara and item lists are cleared. Its transition source is set to
        // StrengtheningSelect, and a badge is added and handed to StrengtheningSelect.
        Prefab(StrengtheningPath, screen =>
        {
            Scroll(screen.GetComponent<CommonScroll>());
            EngineHost.SetField(screen.GetComponent<DiceList>(), "commonScroll", screen.GetComponent<CommonScroll>());
            EngineHost.SetField(screen.GetComponent<DiceList>(), "baseType", eBaseType.Strengthening);
            screen.GetComponent<ShowListWindow>().charaList = null;
            screen.GetComponent<ShowListWindow>().itemList = null;
            screen.GetComponent<RegistTransitionSource>().thisWindowType = eTransitionSource.StrengtheningSelect;
            EngineHost.SetField(screen.GetComponent<StrengtheningSelect>(), "registTransitionSource", screen.GetComponent<RegistTransitionSource>());
            Badge badge = Child(screen.transform, "DiceBadge", typeof(Badge)).GetComponent<Badge>();
            Fill(badge);
            EngineHost.SetField(screen.GetComponent<StrengtheningSelect>(), "diceBadge", badge);
        }, typeof(ShowListWindow), typeof(DiceList), typeof(CommonScroll), typeof(StrengtheningSelect), typeof(RegistTransitionSource));

        Prefab("SamplePanels/Main/Party/Popup/DiceStrengtheningConfirmPopup", confirm =>
        {
            confirm.layer = LayerMask.NameToLayer("UI");   // on the main canvas, where its popups look for it
            DiceStrengtheningConfirmPopup popup = confirm.GetComponent<DiceStrengtheningConfirmPopup>();
            Closing(confirm);
            DispDiceDetail detail = Child(confirm.transform, "DiceDetail", typeof(DispDiceDetail)).GetComponent<DispDiceDetail>();
            Fill(detail);
            EngineHost.SetField(detail, "descriptionObj", new GameObject[0]);
            EngineHost.SetField(detail, "isStrengtheningConfirm", true);
            EngineHost.SetField(popup, "dispDiceDetail", detail);
            // The level-up button and the button behind the result are wired to the popup's own
            // actions.
            Wire(Get<Button>(popup, "levelUpButton").gameObject, popup.LevelUpButtonAction);
            Wire(Get<Button>(popup, "afterStrengtheningBackButton").gameObject, popup.AfterStrengthenengTransition);
            // The no-coin and no-dice routes open their popups by path.
            ShopScreens.Route(popup, "noCoinTransition", TransitionMode.OpenPopup, NoCoinPath);
            ShopScreens.Route(popup, "noDiceTransition", TransitionMode.OpenPopup, NoDicePath);
            // The shop route closes the confirm popup and then opens the header and the shop, in
            // that order.
            TransitionButton shop = ShopScreens.Route(popup, "shopTransition", TransitionMode.ClosePopupAndTransition, null);
            shop.PathList = new List<string> { HeaderPanel.Path, ShopScreens.Shop };
            shop.ClosePopup = confirm;
        }, typeof(DiceStrengtheningConfirmPopup));
        Prefab(NoDicePath, noDice =>
        {
            // OK and Cancel on the no-dice popup are wired to its handlers; the no-coin popup
            // below only needs OK.
            Wire(Child(noDice.transform, "OKButton"), noDice.GetComponent<DiceStrengtheningNoDicePopup>().OnClickOKButton);
            Wire(Child(noDice.transform, "CancelButton"), noDice.GetComponent<DiceStrengtheningNoDicePopup>().OnClickCancelButton);
        }, typeof(DiceStrengtheningNoDicePopup));
        Prefab(NoCoinPath, noCoin => Wire(Child(noCoin.transform, "OKButton"), noCoin.GetComponent<DiceStrengtheningNoCoinPopup>().OnClickOKButton), typeof(DiceStrengtheningNoCoinPopup));

        ShopScreens.Show(game, StrengtheningPath);
        // Only active tiles count here and in Tile. The wait ends once one is shown and no
        // transition runs.
        Assert.True(game.RunUntil(() => Object.FindObjectsOfType<StrengtheningDiceBase>().Any(t => t.gameObject.activeInHierarchy) && !TransitionManager.Instance.IsTransitioning));
    }

    private static StrengtheningDiceBase Tile(int userDiceId)
    {
        // First throws if no active tile carries this user dice id.
        return Object.FindObjectsOfType<StrengtheningDiceBase>().First(t => t.gameObject.activeInHierarchy && t.userDiceId == userDiceId);
    }

    /// <summary>A die with this many copies, as the dice list answers it.</summary>
    private static string Copies(string dice, int count) { return dice.Replace("\"count\":\"1\"", "\"count\":\"" + count + "\""); }

    /// <summary>Taps a tile twice (the first arms it, the second opens the confirm popup), then its level-up button.</summary>
    private static DiceStrengtheningConfirmPopup LevelUp(GameHarness game, int userDiceId, string diceAfter)
    {
        // The tile is looked up again for each touch rather than held, and levelUpObj turning
        // active shows the first tap armed it.
        Touch(Tile(userDiceId).gameObject);
        Assert.True(Get<GameObject>(Tile(userDiceId), "levelUpObj").activeSelf);
        Touch(Tile(userDiceId).gameObject);
        Assert.True(Shown("DiceStrengtheningConfirmPopup", game));
        DiceStrengtheningConfirmPopup popup = Object.FindObjectOfType<DiceStrengtheningConfirmPopup>();
        // The dice list answer is replaced before the level-up, so the refresh that follows reads
        // the die at its new level.
        game.SetAnswer("user/dices/all", CharaData.DiceList(diceAfter));
        Click(Get<Button>(popup, "levelUpButton").gameObject);
        // levelUpScreen turning active marks the level-up as done.
        Assert.True(game.RunUntil(() => Get<GameObject>(popup, "levelUpScreen").activeSelf));
        // Last takes the newest level-up post, so a later call checks its own request rather than
        // an earlier one.
        Assert.Equal(userDiceId.ToString(), game.Server.ReceivedPosts.Last(p => p.Path == "user/dices/up/U0001").Fields["udid"]);
        return popup;
    }

    [Fact]
    public void StrengtheningTheLastCopiesOfADieEndsInTheNoDicePopupWhoseCancelClosesIt()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // Die 5 at level 2 with 20 copies.
            OpenStrengthening(game, Copies(CharaData.Dice(5, 2, 2, 0), 20));
            // Before the level-up the tile reads level 2 and a count of 10/10.
            Assert.Equal(new[] { "2", "10/10" }, new[] { Get<Text>(Tile(5), "diceLevelParam").text, Get<Text>(Tile(5), "diceCountParam").text });

            DiceStrengtheningConfirmPopup popup = LevelUp(game, 5, Copies(CharaData.Dice(5, 2, 3, 0), 20));
            // After it the tile reads level 3 and 0/10, so no copies remain for the next level.
            Assert.Equal(new[] { "3", "0/10" }, new[] { Get<Text>(Tile(5), "diceLevelParam").text, Get<Text>(Tile(5), "diceCountParam").text });
            // Going back from the result with no copies left opens the no-dice popup, and it is
            // placed under the confirm popup.
            Click(Get<Button>(popup, "afterStrengtheningBackButton").gameObject);
            Assert.True(Shown("DiceStrengtheningNoDicePopup", game));
            Assert.Same(popup.transform, GameObject.Find("DiceStrengtheningNoDicePopup").transform.parent);
            // Cancel closes the confirm popup together with its child, leaving the strengthening
            // screen open.
            Click(GameObject.Find("DiceStrengtheningNoDicePopup").transform.Find("CancelButton").gameObject);

            Assert.True(Gone("DiceStrengtheningConfirmPopup", game));
            Assert.False(Exists("DiceStrengtheningNoDicePopup"));
            Assert.True(Exists("StrengtheningSelect"));
            // Only the one level-up post was sent; the no-dice path makes no request.
            Assert.Single(game.Server.ReceivedPosts, p => p.Path == "user/dices/up/U0001");
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void StrengtheningAgainWithTooFewCoinsOpensTheNoCoinPopupWhoseOkGoesToTheShopsCoins()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // The same die with 30 copies, so copies are not what stops the second level-up.
            OpenStrengthening(game, Copies(CharaData.Dice(5, 2, 2, 0), 30));
            // The first level costs 200 of the 1200 coins; the server's user data then holds 250, less than the next 300.
            string user = System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users/get.json"));
            // The data file's coin text must match the replaced text exactly; otherwise nothing is
            // replaced and the header would keep showing 1200.
            game.SetAnswer("users/get", user.Replace("\"coin\": \"1200\"", "\"coin\": \"250\""));

            DiceStrengtheningConfirmPopup popup = LevelUp(game, 5, Copies(CharaData.Dice(5, 2, 3, 0), 30));
            Click(Get<Button>(popup, "afterStrengtheningBackButton").gameObject);
            // Going back refreshes the confirm popup's detail to the die's new level before the
            // button is pressed again.
            Assert.True(game.RunUntil(() => Get<Text>(Get<DispDiceDetail>(popup, "dispDiceDetail"), "diceLevel").text == "Lv.4"));
            // This second press must stop at the no-coin popup; the single post asserted below
            // shows no second request was sent.
            Click(Get<Button>(popup, "levelUpButton").gameObject);
            Assert.True(Shown("DiceStrengtheningNoCoinPopup", game));
            // The header shows the 250 from the changed users/get answer, so user data was fetched
            // again after the level-up.
            Assert.Equal("250", HeaderPanel.Text("textCoin"));
            Click(GameObject.Find("DiceStrengtheningNoCoinPopup").transform.Find("OKButton").gameObject);

            Assert.True(Shown("Shop", game));
            RectTransform content = Get<RectTransform>(GameObject.Find("Shop").GetComponent<Shop>(), "contentRectTransform");
            // The shop's content scrolls to y 1400. RunUntil gets a larger limit of 600 here,
            // leaving room for the scroll to finish.
            Assert.True(game.RunUntil(() => content.anchoredPosition.y == 1400f, 600));
            // The shop route closed the confirm popup, and the strengthening screen is gone as
            // well.
            Assert.False(Exists("DiceStrengtheningConfirmPopup") || Exists("StrengtheningSelect"));
            Assert.Single(game.Server.ReceivedPosts, p => p.Path == "user/dices/up/U0001");
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Resource path of the party top screen.
    /// </summary>
    private const string PartyPath = "SamplePanels/Main/Party/Window/Party";

    /// <summary>A finger dragged sideways across the screen over a few frames and lifted, as Unity reports a touch (Mouse0 and its position).</summary>
    private static void Swipe(float dx)
    {
        // The finger goes down and Mouse0 is pressed in one frame. It then moves dx in three equal
        // steps, one frame each. For dx -300 the x positions are 440, 340 and 240.
        Vector2 at = new Vector2(540, 960);
        EngineHost.SetTouches(at);
        EngineHost.SetMousePosition(at);
        EngineHost.SetKey(KeyCode.Mouse0, true);
        EngineHost.Frame();
        for (int i = 0; i < 3; i++)
        {
            at.x += dx / 3;
            EngineHost.SetTouches(at);
            EngineHost.SetMousePosition(at);
            EngineHost.Frame();
        }
        // Release happens at the last position, and touches are cleared only after the release
        // frame so that frame still sees the finger.
        EngineHost.SetKey(KeyCode.Mouse0, false);
        EngineHost.Frame();
        EngineHost.SetTouches();
    }

    [Fact]
    public void PartyTopShowsTheDecksCentreCharacterAndASwipeBringsTheNextOneToTheFront()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // Five decks, each with characters 11, 12 and 13.
            game.SetAnswer("user/decks/all", CharaData.Decks(Enumerable.Repeat(CharaData.DeckLine(11, 12, 13), 5).ToArray()));
            HeaderPanel.Register();
            Prefab(PartyPath, party =>
            {
                EngineHost.SetField(party.GetComponent<GetDeckData>(), "isParty", true);
                // One button per character position, each on a child with an Image, as
                // DispPartyTopChara looks them up by name.
                for (int i = 1; i <= 3; i++) Child(party.transform, "Chara" + i + "Button", typeof(Image)).AddComponent<Button>();
            }, typeof(GetDeckData), typeof(DispPartyTopChara), typeof(DispUserData), typeof(TouchEvent), typeof(PartyTopCharaMoving));
            // The screen-space canvas takes the screen's size.
            GameObject.FindWithTag("MainCanvas").GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            ShopScreens.Show(game, PartyPath);
            // Settles the screen so its first character and button states are in place before they
            // are read.
            ShopScreens.Settle(game);
            DispPartyTopChara top = Object.FindObjectOfType<DispPartyTopChara>();
            bool[] Pressable() { return Enumerable.Range(1, 3).Select(i => top.transform.Find("Chara" + i + "Button").GetComponent<Button>().interactable).ToArray(); }
            Assert.Equal("Chara11", Get<Text>(top, "charaNameParam").text);
            // Only the button of the character at the front is pressable.
            Assert.Equal(new[] { true, false, false }, Pressable());

            Swipe(-300f);   // a quarter turn to the left

            Assert.True(game.RunUntil(() => Get<Text>(top, "charaNameParam").text == "Chara12"));
            // Two more frames after the name changes let the button states follow before they are
            // read.
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { false, true, false }, Pressable());
            // The job name and the coins come from the user data the screen shows.
            Assert.Equal(new[] { "Job", "1200" }, new[] { Get<Text>(top, "jobNameParam").text, Get<TMPro.TextMeshProUGUI>(top.GetComponent<DispUserData>(), "textCoin").text });
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Resource path of the party deck screen.
    /// </summary>
    private const string DeckPath = "SamplePanels/Main/Party/Window/PartyDeck";

    /// <summary>
    /// The party deck screen whose slots take taps and holds as the DeckList prefab's buttons do
    /// (QuestCharaButton / QuestDiceButton with SelectDeckChara / SelectDeckDice and SetDeckCharaId /
    /// SetDeckDiceId), the footer and header the slots' screens come with; the screen is opened on
    /// five decks of characters 12, 13 and 14, each with die 6.
    /// </summary>
    private static void OpenPartyDeck(GameHarness game)
    {
        // Each deck line holds three slots. The arguments are the slot number, character and die,
        // so every slot carries die 6.
        string line = CharaData.DeckChara(1, 12, 6) + "," + CharaData.DeckChara(2, 13, 6) + "," + CharaData.DeckChara(3, 14, 6);
        game.SetAnswer("user/decks/all", CharaData.Decks(Enumerable.Repeat(line, 5).ToArray()));
        DeckPrefabs(DeckPath, eShowDeckType.party, "PartyDeckMask/PartyDeckList");
        // Slot buttons get their components before the screen is opened, so the DeckList instances
        // it creates carry them.
        TouchableSlots();
        // The footer is an empty prefab that only has to exist for the slots' screens.
        Prefab("SamplePanels/Main/Footer", null);
        HeaderPanel.Register();
        ShopScreens.Show(game, DeckPath);
        // The ?. covers frames before DispDeckData exists; decks is non-null once it has built the
        // deck strip.
        Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispDeckData>()?.decks != null && !TransitionManager.Instance.IsTransitioning));
    }

    /// <summary>The DeckList prefab's slot buttons as they take taps and holds (registered by DeckPrefabs).</summary>
    internal static void TouchableSlots()
    {
        // Edits the loaded DeckList prefab itself, so later instances carry these components.
        // Every child of its root must hold CharaButton and DiceButton, or Find returns null and
        // this throws.
        foreach (Transform slot in ((GameObject)Resources.Load("SamplePanels/Main/Party/Window/DeckList")).transform)
        {
            GameObject chara = slot.Find("CharaButton").gameObject, dice = slot.Find("DiceButton").gameObject;
            chara.AddComponent<QuestCharaButton>();
            SetDeckCharaId charaId = chara.AddComponent<SetDeckCharaId>();
            // The chara button reuses the TransitionButton it already has, while the dice button
            // is given a new one.
            EngineHost.SetField(charaId, "transitionButton", chara.GetComponent<TransitionButton>());
            EngineHost.SetField(charaId, "charaIdParam", chara.transform.Find("CharaIdParam").GetComponent<Text>());
            dice.AddComponent<QuestDiceButton>();
            TransitionButton toDice = dice.AddComponent<TransitionButton>();
            // The new route gets three empty path entries.
            toDice.PathList = new List<string> { "", "", "" };
            SelectDeckDice select = dice.AddComponent<SelectDeckDice>();
            EngineHost.SetField(select, "transitionButton", toDice);
            // The dice selector reads its deck number from the chara button's DeckBaseNum text.
            EngineHost.SetField(select, "deckBaseParam", chara.transform.Find("DeckBaseNum").GetComponent<Text>());
            SetDeckDiceId diceId = dice.AddComponent<SetDeckDiceId>();
            // SelectDeckDice and SetDeckDiceId share the one new TransitionButton.
            EngineHost.SetField(diceId, "transitionButton", toDice);
            EngineHost.SetField(diceId, "diceIdParam", dice.transform.Find("DiceIdParam").GetComponent<Text>());
        }
    }

    /// <summary>The first slot's chara or dice button of the deck in the middle of the strip.</summary>
    private static GameObject Slot(string button)
    {
        // decks[1] is the middle deck of the strip and DeckBase1 its first slot; the deck must
        // have been built first.
        return Object.FindObjectOfType<DispDeckData>().decks[1].transform.Find("DeckBase1/" + button).gameObject;
    }

    [Fact]
    public void HoldingADeckSlotShowsItsCharasStatusAndItsDiesDetailAndATapGoesToTheCharaSelect()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // Single-character and single-die answers for the holds, keyed by user id and by
            // character 12 or die 6.
            game.SetAnswer("user/characters/get/U0001/12", "{\"user_character\":" + CharaData.UserChara(12, 7, 0) + "}");
            // The single-die answer calls its name field dice_name, so the list form's name key is
            // rewritten.
            game.SetAnswer("user/dices/get/U0001/6", "{\"user_dice\":" + CharaData.Dice(6, 2, 4, 0).Replace("\"name\"", "\"dice_name\"") + "}");
            Prefab("SamplePanels/Main/Party/Popup/CharaStatusPopup", status =>
            {
                CharacterStatusDisp shown = status.GetComponent<CharacterStatusDisp>();
                // VoiceObject is cleared, and a Toggle is added to the lock state object.
                EngineHost.SetField(shown, "VoiceObject", null);
                Get<GameObject>(shown, "lockStateObject").AddComponent<Toggle>();
                // The back button's route closes the whole status popup, not just the button's own
                // object.
                Closing(Get<GameObject>(shown, "backButtonObject")).ClosePopup = status;
                Wire(Get<GameObject>(shown, "backButtonObject"), shown.BackTransition);
            }, typeof(Animation), typeof(CharaStatusDisp), typeof(CharacterStatusDisp), typeof(TransitionAnimation));
            CharaTests.DiceListPrefabs();   // the dice detail popup
            // Empty character select prefab, the target of a plain tap on the chara slot.
            Prefab("SamplePanels/Main/Party/Window/CharaSelect", null);
            OpenPartyDeck(game);

            // A hold on the chara slot opens the status popup for character 12.
            Touch(Slot("CharaButton"), 1.2f);
            Assert.True(Shown("CharaStatusPopup", game));
            Assert.Equal("Chara12", Get<Text>(Object.FindObjectOfType<CharacterStatusDisp>(), "characterNameText").text);
            Click(GameObject.Find("CharaStatusPopup").transform.Find("backButtonObject").gameObject);
            Assert.True(Gone("CharaStatusPopup", game));
            // A hold on the die slot opens the detail for die 6 at level 4.
            Touch(Slot("DiceButton"), 1.2f);
            Assert.True(Shown("DiceDetailPopup", game));
            Assert.Equal(new[] { "Dice6", "4" }, new[] { Get<Text>(Object.FindObjectOfType<DispDiceDetail>(), "diceName").text, Get<Text>(Object.FindObjectOfType<DispDiceDetail>(), "diceLevel").text });
            Click(GameObject.Find("DiceDetailPopup").transform.Find("CloseButton").gameObject);
            Assert.True(Gone("DiceDetailPopup", game));
            Assert.True(Exists("PartyDeck"));
            // A plain tap, with no hold, leaves the deck screen for the character select.
            Touch(Slot("CharaButton"));

            Assert.True(Shown("CharaSelect", game));
            Assert.False(Exists("PartyDeck"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void TappingADeckSlotsDieOpensTheChangeDiceScreenWhereTheTappedDieIsConfirmedAndEquipped()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // Die 8's fifth argument, 9, sets it apart so the change screen lists only dice 6 and
            // 7.
            game.SetAnswer("user/dices/all", CharaData.DiceList(CharaData.Dice(6, 1, 1, 0), CharaData.Dice(7, 2, 3, 0), CharaData.Dice(8, 2, 2, 0, 9)));
            game.SetAnswer("user/decks/dice", "{}");
            const string confirmPath = "SamplePanels/Main/Party/Popup/EquipmentConfirmPopup";
            CharaTests.ChangeDicePrefabs();
            // The change screen prefab is edited in place. Its change button opens the confirm
            // popup and calls OnClickChangeButton.
            ShowChangeDiceWindow window = ((GameObject)Resources.Load(CharaTests.ChangeDicePath)).GetComponent<ShowChangeDiceWindow>();
            GameObject change = Get<Button>(window, "changeButton").gameObject;
            ShopScreens.Route(change, TransitionMode.OpenPopup, confirmPath);
            Wire(change, window.OnClickChangeButton);
            Prefab(confirmPath, confirm =>
            {
                Closing(confirm);
                // The confirm popup closes itself, and its YES button confirms the equip.
                Wire(Child(confirm.transform, "YesButton"), confirm.GetComponent<EquipmentConfirmPopup>().OnclickYESButton);
            }, typeof(EquipmentConfirmPopup));
            OpenPartyDeck(game);

            // A plain tap on the die slot opens the change screen in place of the deck screen.
            Touch(Slot("DiceButton"));
            // Dice 6 (worn) and 7; die 8 is for another job.
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<ListDiceBase>().Count(c => c.gameObject.activeInHierarchy) == 2 && !TransitionManager.Instance.IsTransitioning));
            Assert.False(Exists("PartyDeck"));
            // The worn die 6 shows its equipped mark.
            Assert.True(Get<GameObject>(CharaTests.DiceCell(6), "equipmentText").activeSelf);
            // Change stays disabled until another die has been picked.
            Assert.False(Get<Button>(Object.FindObjectOfType<ShowChangeDiceWindow>(), "changeButton").interactable);
            // Tapping die 7 picks it, which enables the change button.
            Touch(CharaTests.DiceCell(7).gameObject);
            Click(Get<Button>(Object.FindObjectOfType<ShowChangeDiceWindow>(), "changeButton").gameObject);
            Assert.True(Shown("EquipmentConfirmPopup", game));
            // The confirm text names the picked die, Dice7.
            Assert.Equal("Dice7を\n装備しますか？", Get<Text>(Object.FindObjectOfType<EquipmentConfirmPopup>(), "selectDiceName").text);
            Click(GameObject.Find("EquipmentConfirmPopup").transform.Find("YesButton").gameObject);

            Assert.True(Gone("EquipmentConfirmPopup", game));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/decks/dice/U0001");
            // The post carries udkid 1, ono 1 and udid 7, the picked die.
            Assert.Equal(new[] { "1", "1", "7" }, new[] { post.Fields["udkid"], post.Fields["ono"], post.Fields["udid"] });
            // The equipped mark moves from die 6 to die 7 once the post is answered.
            Assert.True(Get<GameObject>(CharaTests.DiceCell(7), "equipmentText").activeSelf);
            Assert.False(Get<GameObject>(CharaTests.DiceCell(6), "equipmentText").activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void StaminaRecoveryWithoutSapphiresOpensTheFailPopupWhoseBuyButtonOpensTheShopsSapphires()
    {
        using (GameHarness game = new GameHarness())
        {
            string user = System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users/get.json"));
            // Sapphires are set to 0 before boot, so the home screen loads with none.
            game.SetAnswer("users/get", user.Replace("\"sapphire\": \"30\"", "\"sapphire\": \"0\""));
            BootToHome(game);
            // The header is opened, and the shop with its list answer is registered for the fail
            // popup's route.
            HeaderPanel.Open(game);
            game.SetAnswer("shop/all", ShopTests.ShopAnswer());
            ShopScreens.RegisterShop();
            // The shop prefab with a banner above its sapphires.
            Get<RectTransform>(((GameObject)Resources.Load(ShopScreens.Shop)).GetComponent<Shop>(), "sapphireRectTransform").localPosition = new Vector3(0, -200, 0);
            const string askPath = "SamplePanels/Main/Header/Popup/StaminaRecoveryPopup", failPath = "SamplePanels/Main/Header/Popup/StaminaRecovFailPopup";
            Prefab(askPath, ask =>
            {
                // The ask popup's price text colours itself by sapphire count.
                Child(ask.transform, "SapphireText", typeof(Text)).AddComponent<SwitchSapphireColor>();
                GameObject recover = Child(ask.transform, "RecoverButton");
                // The recover button swaps the ask popup for the next popup via TransitionPopup,
                // and SwitchStaminaPopupRun makes the choice.
                ShopScreens.Route(recover, TransitionMode.TransitionPopup, null, ask);
                Wire(recover, recover.AddComponent<SwitchStaminaPopup>().SwitchStaminaPopupRun);
            });
            Prefab(failPath, fail =>
            {
                // The fail popup's shop route closes it and then opens the header and the shop.
                TransitionButton toShop = ShopScreens.Route(fail.GetComponent<StaminaRecovFailPopup>(), "shopButton", TransitionMode.ClosePopupAndTransition, null);
                toShop.PathList = new List<string> { HeaderPanel.Path, ShopScreens.Shop };
                toShop.ClosePopup = fail;
                Wire(Child(fail.transform, "BuyButton"), fail.GetComponent<StaminaRecovFailPopup>().OnClickBuySapphire);
            }, typeof(StaminaRecovFailPopup));
            Open(askPath);
            Assert.True(Shown("StaminaRecoveryPopup", game));
            // With no sapphires the price text is red.
            Assert.Equal(Color.red, GameObject.Find("StaminaRecoveryPopup").transform.Find("SapphireText").GetComponent<Text>().color);

            Click(GameObject.Find("StaminaRecoveryPopup").transform.Find("RecoverButton").gameObject);
            Assert.True(Shown("StaminaRecovFailPopup", game));
            // TransitionPopup replaced the ask popup, so only the fail popup is open.
            Assert.False(Exists("StaminaRecoveryPopup"));
            Click(GameObject.Find("StaminaRecovFailPopup").transform.Find("BuyButton").gameObject);

            Assert.True(Shown("Shop", game));
            RectTransform content = Get<RectTransform>(GameObject.Find("Shop").GetComponent<Shop>(), "contentRectTransform");
            // The content scrolls to y 200, the sapphire section's -200 with the sign flipped; the
            // limit of 600 allows for the scroll.
            Assert.True(game.RunUntil(() => content.anchoredPosition.y == 200f, 600));
            Assert.False(Exists("StaminaRecovFailPopup"));
            // No stamina recovery request was sent, since the user could not pay.
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("user/stamina/recover"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
