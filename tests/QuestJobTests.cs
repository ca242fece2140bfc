/*
 * Drives the quest area and the screens around it through the game as a user would, inside a
 * GameHarness. Each test sets server answers, registers screen prefabs built in code with their
 * buttons wired as the Inspector would wire them, opens a first screen with a throwaway button on
 * the panel root, then clicks, types or swipes and checks the shown objects, texts and server
 * posts. The helpers build on one another: Route points a TransitionButton, Button and Link hang
 * click handlers on named children, and Open and Click make a click and then call
 * ShopScreens.Settle. Answers and prefabs must be registered before the step that requests or
 * opens them. Every test ends by asserting that EngineHost.Exceptions is empty.
 */
using System;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The quest area's jobs as the user meets them: screens registered as their prefabs, opened by the
/// game's transitions and driven by clicks, typing and pointer events.
/// </summary>
public class QuestJobTests
{
    /// <summary>
    /// Most Transition routes below list Footer, HeaderPanel.Path and a window path in that order.
    /// </summary>
    private const string Footer = "SamplePanels/Main/Footer";
    /// <summary>
    /// Screens are found later by the last segment of these paths ("Quest", "MultiQuest"), because
    /// that is the name GameObject.Find is given.
    /// </summary>
    private const string QuestTop = "SamplePanels/Main/Quest/Window/Quest";
    private const string MultiTop = "SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest";

    /// <summary>A child of the prefab with a Button whose onClick entry (as the Inspector wires it) calls action.</summary>
    private static GameObject Button(GameObject root, string name, UnityAction action)
    {
        GameObject button = CharaScreens.Child(root.transform, name, typeof(Button));
        // A persistent listener is part of the event's serialized data, so copies of the object
        // carry it. AddListener, which Open and the first test use on objects that are already
        // live, does not give that.
        UnityEventTools.AddPersistentListener(button.GetComponent<Button>().onClick, action);
        return button;
    }

    /// <summary>Points a TransitionButton: a path list for the transitions, else the popup's path (or the popup to close).</summary>
    private static TransitionButton Route(TransitionButton button, TransitionMode mode, params string[] paths)
    {
        button.TransitionMode = mode;
        // Only these two modes read PathList; every other mode reads the single Path. OpenPopup
        // takes the first path given, and ClosePopup with no paths sets Path to null, because
        // FirstOrDefault of an empty array is null.
        if (mode == TransitionMode.Transition || mode == TransitionMode.ClosePopupAndTransition) button.PathList = paths.ToList();
        else button.Path = paths.FirstOrDefault();
        // The same button is returned so that a caller can chain ClosePopup onto it or pass its
        // DoTransition on as a click handler.
        return button;
    }

    /// <summary>A child button that opens the paths by its own TransitionButton.</summary>
    private static GameObject Link(GameObject root, string name, TransitionMode mode, params string[] paths)
    {
        GameObject button = CharaScreens.Child(root.transform, name, typeof(TransitionButton));
        // The TransitionButton's DoTransition becomes the child's click handler, so clicking the
        // named child runs the route that Route set.
        return Button(root, name, Route(button.GetComponent<TransitionButton>(), mode, paths).DoTransition);
    }

    /// <summary>Clicks a button of the shown screen (found by its path from the screen) and waits until the screen change and requests are done.</summary>
    private static void Click(GameHarness game, string screen, string button)
    {
        // GameObject.Find only returns active objects, so a screen that is not shown makes this
        // line throw rather than click something hidden.
        CharaScreens.Click(GameObject.Find(screen).transform.Find(button).gameObject);
        ShopScreens.Settle(game);
    }

    /// <summary>The user's way to a screen from outside this test's screens: a button on the panel root opening the paths.</summary>
    private static void Open(GameHarness game, TransitionMode mode, params string[] paths)
    {
        // The previous transition has to end before a new one starts. The Assert makes a
        // transition that never ends fail the test at this point.
        Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));
        GameObject root = GameObject.FindWithTag("PanelRoot");
        // A fresh UI object is made on each call. It is wired with a runtime listener because it
        // is already in the scene, not a prefab.
        GameObject button = EngineHost.CreateUIObject("Opener", root.transform);
        button.AddComponent<Button>().onClick.AddListener(Route(button.AddComponent<TransitionButton>(), mode, paths).DoTransition);
        CharaScreens.Click(button);
        ShopScreens.Settle(game);
    }

    /// <summary>
    /// Shown means an active object with that name exists somewhere in the scene. Find skips
    /// inactive objects, so a hidden screen counts as not shown.
    /// </summary>
    private static bool Shown(string name) { return GameObject.Find(name) != null; }

    // ---- quest top ----

    /// <summary>The quest top with its normal, multi and event buttons wired as the Inspector does.</summary>
    private static void RegisterQuestTop()
    {
        ShopScreens.Prefab(QuestTop, top =>
        {
            QuestSelect select = top.GetComponent<QuestSelect>();
            // questType is set through EngineHost.SetField, so the quest top behaves as the
            // single-play top.
            EngineHost.SetField(top.GetComponent<SetQuestType>(), "questType", eQuestType.single);
            // Each of QuestSelect's three TransitionButton fields gets its route. The normal
            // quest's window slot is empty; the first test shows this button still reaching
            // Map0_World0 while world 0 of map 0 is not cleared.
            Route((TransitionButton)ShopScreens.Field(select, "normalQuestButton"), TransitionMode.Transition, Footer, HeaderPanel.Path, "");
            Route((TransitionButton)ShopScreens.Field(select, "multiQuestButton"), TransitionMode.Transition, Footer, HeaderPanel.Path, MultiTop);
            Route((TransitionButton)ShopScreens.Field(select, "eventQuestButton"), TransitionMode.Transition, Footer, HeaderPanel.Path, EventList);
            // The tests click these children by name ("Normal", "Multi", "Event"), and each one
            // calls QuestSelect's matching handler.
            Button(top, "Normal", select.OnClickNormalQuestButton);
            Button(top, "Multi", select.OnClickMultiQuestButton);
            Button(top, "Event", select.OnClickEventQuestButton);
        }, typeof(QuestSelect), typeof(SetQuestType));
    }

    [Fact]
    public void QuestTopOpensTheWorldOrTheMultiQuestsAndTheStageListsTopButtonReturnsToTheOneOfThatMode()
    {
        using (GameHarness game = new GameHarness())
        {
            // A limited-time area is open; world 0 of map 0 is not cleared yet, so the normal quest goes straight to it.
            game.SetAnswer("quests/all", QuestTests.QuestProgress.Replace("{\"maps\"", "{\"limited_remaining_time\":3600,\"maps\"")
                .Replace("\"Meadow Road\",\"single_cleared_flag\":\"1\"", "\"Meadow Road\",\"single_cleared_flag\":\"0\""));
            // The quests/all answer is set before booting, so it is already in place for whichever
            // step asks for it.
            QuestTests.BootHome(game);
            HeaderPanel.Register();
            RegisterQuestTop();
            QuestTests.RegisterDungeonList(0);
            ShopScreens.Prefab(MultiTop, multi =>
            {
                // The multi top is marked with the multi quest type. This is the mode the stage
                // list's Top button has to return to in the second half of the test.
                EngineHost.SetField(multi.GetComponent<SetQuestType>(), "questType", eQuestType.multi);
                Link(multi, "Stages", TransitionMode.Transition, Footer, HeaderPanel.Path, QuestTests.DungeonPrefab + "SelectStageWindow");
            }, typeof(SetQuestType));
            ShopScreens.Prefab(QuestTests.DungeonPrefab + "SelectStageWindow", stages =>
            {
                // The stage list's Top button goes through ShiftSingleOrMulti. The same button
                // must therefore lead back to the world when it is reached in single mode and to
                // MultiQuest in multi mode, and the two halves of the test check both.
                GameObject back = CharaScreens.Child(stages.transform, "Top", typeof(TransitionButton));
                Button(stages, "Top", back.AddComponent<ShiftSingleOrMulti>().SingleOrMultiTopTransition);
            });

            Open(game, TransitionMode.Transition, Footer, HeaderPanel.Path, QuestTop);
            Transform shownTop = GameObject.Find("Quest").transform;
            // The limit images on both the normal and the multi buttons are expected to be active
            // while the answer carries limited_remaining_time.
            Assert.True(shownTop.Find("normalLimitImage").gameObject.activeSelf);
            Assert.True(shownTop.Find("multiLimitImage").gameObject.activeSelf);

            Click(game, "Quest", "Normal");
            Assert.True(Shown("Map0_World0"));
            Button dungeon = GameObject.Find("Map0_World0").transform.Find("Dungeon0").GetComponent<Button>();
            // Dungeon0 of the live world gets a runtime listener that opens dungeon 0. PickStage
            // wires the same thing persistently on the loaded prefab instead.
            dungeon.onClick.AddListener(() => GameObject.Find("Map0_World0").GetComponent<SwitchDungeonButton>().OnClickDungeonButton(0));
            Click(game, "Map0_World0", "Dungeon0");
            Assert.True(Shown("SelectStageWindow"));
            Click(game, "SelectStageWindow", "Top");
            Assert.True(Shown("Map0_World0"));
            // Top in single mode must replace the stage list with the world it came from.
            Assert.False(Shown("SelectStageWindow"));

            // The quest top is opened again from the world so that the second run starts in multi
            // mode.
            Open(game, TransitionMode.Transition, Footer, HeaderPanel.Path, QuestTop);
            Click(game, "Quest", "Multi");
            Assert.True(Shown("MultiQuest"));
            Click(game, "MultiQuest", "Stages");
            Click(game, "SelectStageWindow", "Top");
            Assert.True(Shown("MultiQuest"));
            // Top in multi mode must leave only MultiQuest, with neither the stage list nor the
            // quest top still shown.
            Assert.False(Shown("SelectStageWindow") || Shown("Quest"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- picking a stage ----

    /// <summary>
    /// With the stamina and the characters in the box the server answers, the user goes from the quest
    /// top to world 0's first dungeon and clicks its stage 2 (costing 5 stamina; the box holds 100);
    /// the number of posts before the click is returned.
    /// </summary>
    private static int PickStage(GameHarness game, int stamina, int characters)
    {
        // Replace only acts if the fixture holds exactly these spellings. For example, stamina 4
        // turns "stamina": "25" into "stamina": "4", and 101 characters turns the count of 6 into
        // 101.
        game.SetAnswer("users/get", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users", "get.json"))
            .Replace("\"stamina\": \"25\"", "\"stamina\": \"" + stamina + "\"").Replace("\"user_character_count\": \"6\"", "\"user_character_count\": \"" + characters + "\""));
        QuestTests.BootHome(game);
        HeaderPanel.Register();
        RegisterQuestTop();
        QuestTests.RegisterDungeonList(0);
        GameObject world = (GameObject)Resources.Load(QuestTests.DungeonPrefab + "Map0_World0");
        // The listener is added to the asset returned by Resources.Load, with 0 as its stored
        // argument. Every world shown afterwards then calls OnClickDungeonButton(0) when its
        // Dungeon0 is clicked.
        UnityEventTools.AddIntPersistentListener(world.transform.Find("Dungeon0").GetComponent<Button>().onClick, world.GetComponent<SwitchDungeonButton>().OnClickDungeonButton, 0);
        ShopScreens.Prefab(QuestTests.DungeonPrefab + "SelectStageWindow", stages =>
        {
            Route(CharaScreens.Child(stages.transform, "Stage2", typeof(TransitionButton)).GetComponent<TransitionButton>(), TransitionMode.Transition, "", "", "");
            SetStageId stage = CharaScreens.Child(stages.transform, "Stage2", typeof(SetStageId)).GetComponent<SetStageId>();
            // stageNum 1 is the second stage; after the click the stamina theory expects
            // questData.stageId to be 2.
            EngineHost.SetField(stage, "stageNum", 1);
            CharaScreens.Fill(stage);
            // The Stage2 child has a Button, a TransitionButton and a SetStageId, and clicking it
            // runs SetStageIdRun.
            Button(stages, "Stage2", stage.SetStageIdRun);
        });
        Open(game, TransitionMode.Transition, Footer, HeaderPanel.Path, QuestTop);
        Click(game, "Quest", "Normal");
        Click(game, "Map0_World0", "Dungeon0");
        // The post count is taken just before the stage click, so callers can show that the click
        // itself posted nothing.
        int posts = game.Server.ReceivedPosts.Count;
        Click(game, "SelectStageWindow", "Stage2");
        return posts;
    }

    [Theory]
    [InlineData(4, "RecoveryStaminaConfirmPopup")]
    [InlineData(5, "HelperSelect")]
    public void StageNeedingMoreStaminaThanTheUserHasAsksForStaminaElseItOpensTheHelperChoice(int stamina, string opened)
    {
        using (GameHarness game = new GameHarness())
        {
            // The stage costs 5. With 4 stamina that is one short and the recovery popup is
            // expected; with 5 the user has enough and the helper choice is expected.
            PickStage(game, stamina, 6);

            Assert.True(game.RunUntil(() => Shown(opened)));
            // Only the helper choice replaces the stage list. The stamina popup opens over it, so
            // SelectStageWindow stays shown in the case with 4 stamina and is gone in the case
            // with 5.
            Assert.Equal(opened == "HelperSelect", !Shown("SelectStageWindow"));
            Assert.Equal(2, DataContainer.Instance.questData.stageId);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void StageWithMoreCharactersThanTheBoxHoldsOpensTheOverPopupWhoseExtendButtonOpensTheShopAtTheExtensions()
    {
        using (GameHarness game = new GameHarness())
        {
            PlayerPrefs.SetInt("TutorialGuideShop", 1);
            ShopScreens.RegisterShop();
            // The shop answer has empty lists, so nothing else in the shop depends on more data
            // than this.
            game.SetAnswer("shop/all", "{\"age_type\":1,\"monthly_purchase\":0,\"sapphires\":[],\"coins\":[],\"dices\":[],\"dice_levels\":[],\"extensions\":[]}");
            ShopScreens.Prefab("SamplePanels/Main/Quest/Popup/CharaOverConfirmPopup", popup =>
            {
                OverCharacterPopup over = popup.GetComponent<OverCharacterPopup>();
                Button extend = (Button)ShopScreens.Field(over, "extendButton");
                // The extend button gets a TransitionButton that closes this popup and moves to
                // the shop. It also gets a persistent click entry for OnClickExtendButton.
                Route(extend.gameObject.AddComponent<TransitionButton>(), TransitionMode.ClosePopupAndTransition, Footer, HeaderPanel.Path, ShopScreens.Shop).ClosePopup = popup;
                UnityEventTools.AddPersistentListener(extend.onClick, over.OnClickExtendButton);
            }, typeof(OverCharacterPopup));

            // 25 stamina covers the cost of 5, but 101 characters exceed the box of 100, so the
            // over popup opens instead of the helper choice.
            int posts = PickStage(game, 25, 101);

            Assert.True(game.RunUntil(() => Shown("CharaOverConfirmPopup")));
            Assert.True(Shown("SelectStageWindow"));
            Assert.False(Shown("HelperSelect"));
            // The count taken before the stage click is unchanged, so the blocked stage posted
            // nothing.
            Assert.Equal(posts, game.Server.ReceivedPosts.Count);

            Click(game, "CharaOverConfirmPopup", "extendButton");
            Assert.True(Shown("Shop"));
            Assert.False(Shown("CharaOverConfirmPopup") || Shown("SelectStageWindow"));
            // The extension section, low in the content, is shown once the shop has scrolled to its end.
            RectTransform content = (RectTransform)ShopScreens.Field(GameObject.Find("Shop").GetComponent<Shop>(), "contentRectTransform");
            // RunUntil gets 300 as its second argument here and waits until the content's y is
            // exactly 2000.
            Assert.True(game.RunUntil(() => content.anchoredPosition.y == 2000f, 300));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- event quests ----

    private const string EventList = "SamplePanels/Main/Quest/EventQuest/Window/EventQuest";

    /// <summary>The single event of QuestTests.EventAnswer, and a multi event with 5 plays left.</summary>
    private static readonly string SingleAndMultiEvents = QuestTests.EventAnswer.Replace("]}]}}", "]}],\"2\":"
        + QuestTests.EventAnswer.Substring(QuestTests.EventAnswer.IndexOf('[')).Replace("\"clearable_count\":2", "\"clearable_count\":5").Replace("\"event_quest_id\":\"7\"", "\"event_quest_id\":\"8\""));

    /// <summary>A player at home opens the quest top and its event button opens the event list (its prefab with the mode buttons wired and the row prefab registered).</summary>
    private static void OpenEventList(GameHarness game, string events = null)
    {
        // Without an events argument the list shows one single event and one multi event. The cost
        // theory passes a copy with one cost raised.
        game.SetAnswer("quests/event", events ?? SingleAndMultiEvents);
        QuestTests.BootHome(game);
        HeaderPanel.Register();
        RegisterQuestTop();
        QuestTests.RegisterEventLabel();
        ShopScreens.Prefab(EventList, window =>
        {
            EventListWindow list = window.GetComponent<EventListWindow>();
            EventQuestList quests = window.GetComponent<EventQuestList>();
            // The scroll and its Scroll/Content child are set on EventQuestList, so the rows are
            // looked for under that window.
            EngineHost.SetField(quests, "commonScroll", QuestTests.Scroll(window.transform));
            quests.Content = window.transform.Find("Scroll/Content").gameObject;
            // The stored int arguments tell the two mode buttons apart: 1 for single play and 2
            // for multi play.
            UnityEventTools.AddIntPersistentListener(((Button)ShopScreens.Field(list, "singlePlayButton")).onClick, list.OnClickSwitchPlayModeButton, 1);
            UnityEventTools.AddIntPersistentListener(((Button)ShopScreens.Field(list, "multiPlayButton")).onClick, list.OnClickSwitchPlayModeButton, 2);
        }, typeof(EventListWindow), typeof(EventQuestList));
        Open(game, TransitionMode.Transition, Footer, HeaderPanel.Path, QuestTop);
        Click(game, "Quest", "Event");
    }

    /// <summary>The plays left on each shown row.</summary>
    private static string[] EventRows()
    {
        // GetComponentsInChildren without includeInactive returns only active rows, so rows of the
        // other play mode that are hidden do not count.
        return GameObject.Find("EventQuest").GetComponentsInChildren<EventQuestLabel>().Select(l => l.transform.Find("limitCount").GetComponent<Text>().text).ToArray();
    }

    private static bool Interactable(string screen, string button) { return GameObject.Find(screen).transform.Find(button).GetComponent<Button>().interactable; }

    [Fact]
    public void EventListOpensOnTheSingleEventsAndItsButtonsSwitchToTheMultiEventsAndBack()
    {
        using (GameHarness game = new GameHarness())
        {
            OpenEventList(game);
            // The single event's clearable_count of 2 is shown as the plays left on its only row.
            Assert.Equal(new[] { "2" }, EventRows());
            // The button of the mode that is showing is the disabled one.
            Assert.False(Interactable("EventQuest", "singlePlayButton"));
            Assert.True(Interactable("EventQuest", "multiPlayButton"));

            Click(game, "EventQuest", "multiPlayButton");
            // After the switch only the multi event's row is shown, with its 5 plays left.
            Assert.Equal(new[] { "5" }, EventRows());
            Assert.True(Interactable("EventQuest", "singlePlayButton"));
            Assert.False(Interactable("EventQuest", "multiPlayButton"));
            Assert.True(GameObject.Find("EventQuest").transform.Find("singlePlayDisableImage").gameObject.activeSelf);

            Click(game, "EventQuest", "singlePlayButton");
            Assert.Equal(new[] { "2" }, EventRows());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void EventRowsDetailButtonOpensTheEventsNoticePageInAWebView()
    {
        using (GameHarness game = new GameHarness())
        {
            OpenEventList(game);
            // The web popup's prefab is registered after the list is open but before the Detail
            // click that opens it.
            ShopScreens.Prefab(QuestTests.EventDetailPath, null, typeof(EventQuestWebPopup));

            // Settle is not called after this click; ShownPage does the waiting instead.
            CharaScreens.Click(GameObject.Find("EventQuest").GetComponentInChildren<EventQuestLabel>().transform.Find("Detail").gameObject);

            // The expected page hangs off the harness server's base address.
            Assert.Equal(game.Server.BaseUrl + "web/notice/detail/55", ShownPage(game, "EventQuestWebPopup"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Each case changes one cost in the answer. Single difficulty 0 costs 5000 coins against the
    /// user's 1200. Multi adds a multi_consume_ability_stone entry of 500, put in front of
    /// name_color, against 150 stones.
    /// </summary>
    [Theory]
    [InlineData(false, "\"single_consume_coin\":\"0\"", "\"single_consume_coin\":\"5000\"", "コインが足りません。")]
    [InlineData(true, "\"name_color\"", "\"multi_consume_ability_stone\":\"500\",\"name_color\"", "解放石が足りません。")]
    public void EventDifficultyCostingMoreCoinsOrStonesThanTheUserHasOpensThePopupSayingWhichAndStartsNothing(bool multi, string from, string to, string says)
    {
        using (GameHarness game = new GameHarness())
        {
            OpenEventList(game, SingleAndMultiEvents.Replace(from, to));    // the user has 1200 coins and 150 stones
            QuestTests.RegisterEventDifficultySelect();
            ShopScreens.Prefab("SamplePanels/Main/Quest/Popup/LackConditionPopup", null, typeof(LackConditionPopup));
            // The multi case switches modes first, so its row is the one that gets clicked.
            if (multi) Click(game, "EventQuest", "multiPlayButton");
            CharaScreens.Click(GameObject.Find("EventQuest").GetComponentInChildren<EventQuestLabel>().transform.Find("Button").gameObject);
            // The post count is taken only once the difficulty screen is up and settled, so posts
            // made while opening it are not counted.
            Assert.True(game.RunUntil(() => Shown("EventDifficultySelect") && !TransitionManager.Instance.IsTransitioning));
            int posts = game.Server.ReceivedPosts.Count;

            Click(game, "EventDifficultySelect", "Difficulty0");

            Assert.True(game.RunUntil(() => Shown("LackConditionPopup")));
            // Two frames are run after the popup appears and before its description is read.
            EngineHost.RunFrames(2);
            Assert.Equal(says, GameObject.Find("LackConditionPopup").transform.Find("lackDescription").GetComponent<Text>().text);
            Assert.True(Shown("EventDifficultySelect"));
            Assert.False(Shown("HelperSelect") || Shown("MultiPlayStandby"));
            // An unchanged post count shows that the failed check started nothing on the server.
            Assert.Equal(posts, game.Server.ReceivedPosts.Count);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>The page the popup's web view shows, once it has loaded and is shown.</summary>
    private static string ShownPage(GameHarness game, string popup)
    {
        // The popup and its view are looked up again on every call, and ?. yields null while the
        // popup is not there yet.
        Func<DrataniaWebView> view = () => GameObject.Find(popup)?.GetComponent<DrataniaWebView>();
        // The URL is read only once the view exists and reports IsShown.
        Assert.True(game.RunUntil(() => view() != null && view().IsShown));
        return view().url;
    }

    // ---- web pages ----

    [Theory]
    [InlineData(typeof(CreditPopup), "SamplePanels/Main/Menu/Popup/CreditPopup", "credit")]
    [InlineData(typeof(TermsWebPopup), "SamplePanels/Main/Menu/Popup/TermsWebPopup", "info/tos")]
    [InlineData(typeof(TransWebPopup), "SamplePanels/Main/Shop/Popup/TransWebPopup", "info/asct")]
    public void MenuButtonOpensThePagesPopupWhichShowsThePageFromTheGamesWebAddress(Type popup, string path, string page)
    {
        using (GameHarness game = new GameHarness())
        {
            QuestTests.BootHome(game);
            ShopScreens.Prefab(path, null, popup);

            // OpenPopup uses only the first path, so the popup prefab's path alone is enough.
            Open(game, TransitionMode.OpenPopup, path);

            // The popup's GameObject carries the name of its component type, so popup.Name finds
            // it.
            Assert.Equal(game.Server.BaseUrl + "web/" + page, ShownPage(game, popup.Name));
            Transform back = GameObject.Find(popup.Name).transform.Find("BackButton");
            Assert.True(back == null || !back.gameObject.activeSelf);    // the credit page has no page to go back to yet
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void TitleTermsAreShownAndConsentIsPossibleOnlyWhileTheBoxIsTickedAndCloseRemovesThePage()
    {
        using (GameHarness game = new GameHarness())
        {
            // Boot, not BootHome, is used because this popup belongs to the title.
            game.Boot();
            const string path = "SamplePanels/Title/Popup/TitleTermsWebPopup";
            ShopScreens.Prefab(path, popup =>
            {
                TitleTermsWebPopup terms = popup.GetComponent<TitleTermsWebPopup>();
                GameObject check = (GameObject)ShopScreens.Field(terms, "checkButton");
                // The checkButton gets a CheckOn child whose activeSelf the test reads as the
                // tick, plus a Button with a persistent clickCheckBtn entry.
                CharaScreens.Child(check.transform, "CheckOn");
                UnityEventTools.AddPersistentListener(check.AddComponent<Button>().onClick, terms.clickCheckBtn);
                ((GameObject)ShopScreens.Field(terms, "consentButton")).AddComponent<Button>();
                Button(popup, "Close", terms.closeWebView);
            }, typeof(TitleTermsWebPopup));

            Open(game, TransitionMode.OpenPopup, path);
            Assert.Equal(game.Server.BaseUrl + "web/info/tos", ShownPage(game, "TitleTermsWebPopup"));
            Func<bool> ticked = () => GameObject.Find("TitleTermsWebPopup").transform.Find("checkButton/CheckOn").gameObject.activeSelf;
            Assert.False(ticked());
            Assert.False(Interactable("TitleTermsWebPopup", "consentButton"));

            // Each click on the check toggles it: the first click ticks the box and enables
            // consent, the second clears it and disables consent again.
            Click(game, "TitleTermsWebPopup", "checkButton");
            Assert.True(ticked());
            Assert.True(Interactable("TitleTermsWebPopup", "consentButton"));
            Click(game, "TitleTermsWebPopup", "checkButton");
            Assert.False(ticked());
            Assert.False(Interactable("TitleTermsWebPopup", "consentButton"));

            Click(game, "TitleTermsWebPopup", "Close");
            // After Close the popup object can still be found, but its DrataniaWebView is gone.
            Assert.Null(GameObject.Find("TitleTermsWebPopup").GetComponent<DrataniaWebView>());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- the LINE share ----

    [Fact]
    public void StandbyRoomsLineButtonSendsTheRoomNumberByLinesMessageScheme()
    {
        PhotonServer.StandInPhotonServer photon = new PhotonServer.StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = MultiTests.Boot(photon))
        {
            GameObject standby = CharaScreens.DeckPrefabs(MultiTests.StandbyPath, eShowDeckType.multiHost, "MultiDeckMask/MultiDeckList", typeof(MultiPlayStandby));
            Button(standby, "LINEButton", CharaScreens.Child(standby.transform, "LINEButton", typeof(OpenLINEScheme)).GetComponent<OpenLINEScheme>().LINESchemeRun);
            // The static isPhaseShift is cleared before the standby screen opens.
            MultiPlayStandby.isPhaseShift = false;
            Open(game, TransitionMode.Transition, Footer, HeaderPanel.Path, MultiTests.StandbyPath);
            Func<string> code = () => GameObject.Find("MultiPlayStandby").transform.Find("RoomCodeText").GetComponent<Text>().text;
            // The text starts with the room-ID prefix once a room exists; the code follows that
            // prefix.
            Assert.True(MultiTests.Until(() => code() != null && code().StartsWith("部屋ID:")));

            Click(game, "MultiPlayStandby", "LINEButton");

            // Only the scheme prefix is compared exactly. The rest of the opened URL is unescaped
            // before it is compared.
            const string scheme = "http://line.naver.jp/R/msg/text/?";
            Assert.StartsWith(scheme, Application.openedURL);
            // The message has to carry the code that follows the prefix in RoomCodeText. For
            // example, a room text of the prefix plus 12345 puts 12345 inside the brackets.
            Assert.Equal("マルチプレイ送信テスト！コード番号は『" + code().Substring("部屋ID:".Length) + "』", Uri.UnescapeDataString(Application.openedURL.Substring(scheme.Length)));
            Assert.Empty(EngineHost.Exceptions);
        }
        photon.Stop();
    }

    // ---- the transfer password ----

    private const string TransferPopups = "SamplePanels/Main/Menu/Popup/";

    /// <summary>The transfer screen: the code, two password fields with their messages, the register button, and the popups it opens.</summary>
    private static void RegisterDataTransfer()
    {
        ShopScreens.Prefab(TransferPopups + "MenuDataTransfer", screen =>
        {
            MenuDataTransfer transfer = screen.GetComponent<MenuDataTransfer>();
            // MenuDataTransfer's success and failure TransitionButtons open the success and error
            // popups.
            Route((TransitionButton)ShopScreens.Field(transfer, "registPasswordSuccessTransiton"), TransitionMode.OpenPopup, TransferPopups + "PasswordSuccessPopup");
            Route((TransitionButton)ShopScreens.Field(transfer, "registPasswordFailedTransiton"), TransitionMode.OpenPopup, TransferPopups + "PasswordErrorPopup");
            Button regist = (Button)ShopScreens.Field(transfer, "registButton");
            // The register button starts disabled, so only typing valid, matching passwords can
            // enable it.
            regist.interactable = false;
            UnityEventTools.AddPersistentListener(regist.onClick, transfer.OnClickRegistButton);
            // The close button uses ClosePopup on the screen itself; Route leaves its Path null
            // because no path is given.
            Route(CharaScreens.Child(screen.transform, "Window/CloseButton", typeof(TransitionButton)).GetComponent<TransitionButton>(), TransitionMode.ClosePopup).ClosePopup = screen;
            CharaScreens.Child(screen.transform, "Password", typeof(InputField));
            CharaScreens.Child(screen.transform, "Confirm", typeof(InputField));
        }, typeof(MenuDataTransfer));
        ShopScreens.Prefab(TransferPopups + "PasswordErrorPopup", null);
        // The success popup's Back button calls SetTransferSuccessPopup.OnClickBackButton.
        ShopScreens.Prefab(TransferPopups + "PasswordSuccessPopup", popup => Button(popup, "Back", popup.GetComponent<SetTransferSuccessPopup>().OnClickBackButton), typeof(SetTransferSuccessPopup));
    }

    private static string Text(string screen, string path) { return GameObject.Find(screen).transform.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void TransferPasswordIsCheckedAsTypedAndARegisteredOneIsPostedAndShownWithTheCode()
    {
        using (GameHarness game = new GameHarness())
        {
            QuestTests.BootHome(game);
            HeaderPanel.Open(game);
            // An empty object is enough as the answer to the password post.
            game.SetAnswer("users/password", "{}");
            RegisterDataTransfer();
            Open(game, TransitionMode.OpenPopup, TransferPopups + "MenuDataTransfer");
            Transform screen = GameObject.Find("MenuDataTransfer").transform;
            MenuDataTransfer transfer = screen.GetComponent<MenuDataTransfer>();
            InputField password = screen.Find("Password").GetComponent<InputField>(), confirm = screen.Find("Confirm").GetComponent<InputField>();
            // The fields are already live here, so runtime listeners are used.
            password.onValueChanged.AddListener(transfer.ChangePassWordText);      // the fields' Inspector entries
            confirm.onValueChanged.AddListener(transfer.ChangeConfirmPassWordText);
            // The transfer code shown is the one the fixture's user data holds.
            Assert.Equal("AB12CD34", Text("MenuDataTransfer", "transferCode"));

            // Seven characters are one short of the eight the length message asks for, while
            // abcd1234 has eight and clears the message.
            password.text = "abc1234";
            Assert.Equal("文字数が足りません(半角英数字8文字以上)", Text("MenuDataTransfer", "passWordErrorText"));
            password.text = "abcd1234";
            // The confirmation differs in its last character, so only the confirm message appears
            // and registering stays disabled.
            confirm.text = "abcd1235";
            Assert.Equal("", Text("MenuDataTransfer", "passWordErrorText"));
            Assert.Equal("パスワードが一致していません", Text("MenuDataTransfer", "confirmPassWordErrorText"));
            Assert.False(Interactable("MenuDataTransfer", "registButton"));

            // Capitals pass the check as typed but not the one on registering: nothing is posted.
            password.text = confirm.text = "ABCD1234";
            // This click opens the error popup, and no password post is made.
            Click(game, "MenuDataTransfer", "registButton");
            Assert.True(Shown("PasswordErrorPopup"));
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("users/password"));

            password.text = "abcd1234";
            confirm.text = "abcd1234";
            Assert.Equal("", Text("MenuDataTransfer", "confirmPassWordErrorText"));
            Click(game, "MenuDataTransfer", "registButton");
            // The password post goes to the user's own path, U0001, with the typed password in its
            // password field.
            Assert.Equal("abcd1234", game.Server.ReceivedPosts.Single(p => p.Path == "users/password/U0001").Fields["password"]);
            Assert.Equal("AB12CD34", Text("PasswordSuccessPopup", "transferCodeParam"));
            Assert.Equal("abcd1234", Text("PasswordSuccessPopup", "passwordParam"));

            // Back closes both the success popup and the transfer screen underneath it.
            Click(game, "PasswordSuccessPopup", "Back");
            Assert.False(Shown("PasswordSuccessPopup") || Shown("MenuDataTransfer"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- the take-over guide ----

    [Fact]
    public void FirstHomeVisitShowsTheTakeOverGuideWhoseCloseButtonLeadsToTheHomeGuide()
    {
        using (GameHarness game = new GameHarness())
        {
            const string guide = "SamplePanels/Main/Home/Popup/TakeOverGuidePopup";
            // The first game-controller path is the home screen. Its TransitionButton is pointed
            // at the guide, and each of the five badges gets an object made by MakeBadge.
            ShopScreens.Prefab(MainScene.GameControllerPaths[0], home =>
            {
                Route(home.GetComponent<TransitionButton>(), TransitionMode.OpenPopup, guide);
                foreach (string badge in new[] { "present", "achievement", "friend", "gacha", "shop" })
                    EngineHost.SetField(home.GetComponent<HomeBadgeController>(), badge + "Badge", QuestTests.MakeBadge(badge, home.transform));
            }, typeof(Home), typeof(TransitionButton), typeof(HomeBadgeController));
            ShopScreens.Prefab(guide, popup =>
            {
                TakeOverGuideDisp disp = popup.GetComponent<TakeOverGuideDisp>();
                // The guide's close transition closes the guide itself, and its Close child runs
                // OnClickClose.
                Route((TransitionButton)ShopScreens.Field(disp, "closeTransition"), TransitionMode.ClosePopup).ClosePopup = popup;
                Button(popup, "Close", disp.OnClickClose);
            }, typeof(TakeOverGuideDisp));

            QuestTests.BootHome(game);
            Assert.True(game.RunUntil(() => Shown("TakeOverGuidePopup") && !TransitionManager.Instance.IsTransitioning));
            // Showing the guide stores 1 under TakeOverFlg in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt(ConstantValue.Common.TakeOverFlg));
            // The home guide waits until the take-over guide is closed.
            Assert.False(Shown("HomeGuide(Clone)"));

            Click(game, "TakeOverGuidePopup", "Close");
            Assert.False(Shown("TakeOverGuidePopup"));
            Assert.True(Shown("HomeGuide(Clone)"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- presents ----

    [Fact]
    public void ReceiveAllPostsEveryPresentThenShowsWhatWasReceivedTheEmptyBoxAndTheNewCoins()
    {
        using (GameHarness game = new GameHarness())
        {
            const string popups = "SamplePanels/Main/Home/Popup/";
            QuestTests.BootHome(game);
            HeaderPanel.Open(game);
            // The placeholders are filled with Replace, not string.Format, because Format would
            // read the template's JSON braces as format items.
            string present = "{\"id\":\"{0}\",\"count\":\"3\",\"name\":\"{1}\",\"description\":\"\",\"image1\":\"Item/item_coin\",\"time_limit\":\"2027-01-01\"}";
            // Two presents with ids 11 and 12 are listed, named Coin and Stone.
            game.SetAnswer("user/presents/all", "{\"user_presents\":[" + present.Replace("{0}", "11").Replace("{1}", "Coin") + "," + present.Replace("{0}", "12").Replace("{1}", "Stone") + "]}");
            game.SetAnswer("user/presents/receive", "{\"received_presents\":[{\"name\":\"Coin\",\"count\":\"3\"},{\"name\":\"Stone\",\"count\":\"3\"}],\"over_limit_presents\":null}");
            ShopScreens.Prefab("SamplePanels/Main/Home/Window/PresentLabel", null, typeof(PresentLabel));
            ShopScreens.Prefab("SamplePanels/Main/Home/Window/PresentList", window =>
            {
                ShowPresentBoxWindow box = window.GetComponent<ShowPresentBoxWindow>();
                PresentBoxList list = window.GetComponent<PresentBoxList>();
                EngineHost.SetField(list, "commonScroll", QuestTests.Scroll(window.transform));
                list.Content = window.transform.Find("Scroll/Content").gameObject;
                EngineHost.SetField(box, "presentBoxList", list);
                // The three transitions open the get-all confirmation, the receipt popup and the
                // limit popup.
                Route((TransitionButton)ShopScreens.Field(box, "GetAllTransition"), TransitionMode.OpenPopup, popups + "GetAllPopup");
                Route((TransitionButton)ShopScreens.Field(box, "RecieveTransition"), TransitionMode.OpenPopup, popups + "RecievePopup");
                Route((TransitionButton)ShopScreens.Field(box, "LimitTransition"), TransitionMode.OpenPopup, popups + "LimitPopup");
                UnityEventTools.AddPersistentListener(((Button)ShopScreens.Field(box, "getPresentAllButton")).onClick, box.OnClickGetPresentAll);
            }, typeof(ShowPresentBoxWindow), typeof(PresentBoxList));
            ShopScreens.Prefab(popups + "GetAllPopup", popup =>
            {
                PresentGetAllConfirmPopup confirm = popup.GetComponent<PresentGetAllConfirmPopup>();
                Route((TransitionButton)ShopScreens.Field(confirm, "closeTransition"), TransitionMode.ClosePopup).ClosePopup = popup;
                Button(popup, "OK", confirm.OnClickOKButton);
            }, typeof(PresentGetAllConfirmPopup));
            ShopScreens.Prefab(popups + "RecievePopup", popup =>
            {
                PrecentRecieve recieve = popup.GetComponent<PrecentRecieve>();
                Route((TransitionButton)ShopScreens.Field(recieve, "CloseTransition"), TransitionMode.ClosePopup).ClosePopup = popup;
                Button(popup, "Close", recieve.closeButton);
            }, typeof(PrecentRecieve));

            Open(game, TransitionMode.Transition, Footer, HeaderPanel.Path, "SamplePanels/Main/Home/Window/PresentList");
            Assert.Equal(new[] { "Coin", "Stone" }, GameObject.Find("PresentList").GetComponentsInChildren<PresentLabel>().Select(l => l.transform.Find("presentName").GetComponent<Text>().text));
            Click(game, "PresentList", "getPresentAllButton");
            Assert.True(Shown("GetAllPopup"));
            // Pressing get-all only asks for confirmation; nothing is received yet.
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("user/presents/receive"));

            // Both answers are swapped before OK is pressed, so what is requested after receiving
            // shows an empty box and 1200 coins raised to 1500.
            game.SetAnswer("user/presents/all", "{\"user_presents\":[]}");
            game.SetAnswer("users/get", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users", "get.json")).Replace("\"1200\"", "\"1500\""));
            Click(game, "GetAllPopup", "OK");
            Assert.True(game.RunUntil(() => Shown("RecievePopup") && !TransitionManager.Instance.IsTransitioning));
            // The posted upis field joins the ids of every listed present with commas: 11 and 12
            // give "11,12".
            Assert.Equal("11,12", game.Server.ReceivedPosts.Single(p => p.Path == "user/presents/receive/U0001").Fields["upis"]);
            // Each received entry is written as name×count on its own line.
            Assert.Equal("Coin×3\nStone×3", Text("RecievePopup", "getListText"));
            Assert.False(Shown("GetAllPopup"));
            Assert.Empty(GameObject.Find("PresentList").GetComponentsInChildren<PresentLabel>());
            // With no rows left, presentNoneText is shown.
            Assert.True(GameObject.Find("PresentList").transform.Find("presentNoneText").gameObject.activeSelf);
            Assert.Equal("1500", HeaderPanel.Text("textCoin"));

            Click(game, "RecievePopup", "Close");
            Assert.True(game.RunUntil(() => !Shown("RecievePopup")));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- the asset download ----

    private const string Download = "SamplePanels/Title/Window/Download";

    /// <summary>
    /// The title's cache check opens the download screen for a listed bundle (its file on the server
    /// or not), and the user presses its start button. The download screen shows the tips, which
    /// change only on the user's swipe here.
    /// </summary>
    private static void StartDownload(GameHarness game, bool bundleOnServer)
    {
        // The cached resource list is deleted, so the title's cache check starts with no list.
        System.IO.File.Delete(ConstantValue.Common.CacheResourceListFilePath);
        // One bundle is listed. Its manifest is answered only when bundleOnServer is true;
        // otherwise the download finds nothing at that path.
        game.SetAnswer("asset/bundles/all", "{\"bundles\":[{\"id\":\"1\",\"category\":\"2\",\"bundle_name\":\"7\",\"hash\":\"0123456789abcdef0123456789abcdef\",\"memory_resident_flag\":\"0\",\"created_at\":\"\",\"updated_at\":\"\"}]}");
        if (bundleOnServer) game.SetAnswer("Android/1.0/Updatable/images/image7", "{\"name\":\"7\",\"assets\":[\"Assets/Resources/images/7.png\"]}");
        // The two tips are given in order_no order: Dice first, then Skills.
        game.SetAnswer("tips/all", "{\"tips\":[{\"title\":\"Dice\",\"tips\":\"Roll high\",\"image1\":\"Tips/tips_001\",\"order_no\":\"1\",\"character_voice\":\"Aki\"},{\"title\":\"Skills\",\"tips\":\"Charge up\",\"image1\":\"Tips/tips_002\",\"order_no\":\"2\",\"character_voice\":\"Mio\"}]}");
        QuestTests.BootHome(game);
        GameObject managerObject = new GameObject("DownloadManager");
        managerObject.tag = "DownloadManager";
        // The object stays inactive while DownloadManager is added, so productAssetbundlesRootUrl
        // is already set when Unity runs Awake on activation.
        managerObject.SetActive(false);
        EngineHost.SetField(managerObject.AddComponent<DownloadManager>(), "productAssetbundlesRootUrl", game.Server.BaseUrl);
        managerObject.SetActive(true);

        const string cache = "SamplePanels/Title/Window/LoadCache";
        ShopScreens.Prefab(cache, screen =>
        {
            LoadCacheDisp disp = screen.GetComponent<LoadCacheDisp>();
            ((GameObject)ShopScreens.Field(disp, "fadeObject")).AddComponent<Image>().color = new Color(0, 0, 0, 0.99f);
            EngineHost.SetField(disp, "toMainSceneTransition", CharaScreens.Child(screen.transform, "ToMain", typeof(SceneFade)).GetComponent<SceneFade>());
            // The cache check's download transition goes straight to the Download screen.
            Route((TransitionButton)ShopScreens.Field(disp, "toDownloadTransition"), TransitionMode.Transition, Download);
        }, typeof(LoadCacheDisp));
        ShopScreens.Prefab(Download, screen =>
        {
            DownloadDisp download = screen.GetComponent<DownloadDisp>();
            EngineHost.SetField(download, "successTransition", CharaScreens.Child(screen.transform, "ToMain", typeof(SceneFade)).GetComponent<SceneFade>());
            Route((TransitionButton)ShopScreens.Field(download, "failedTransition"), TransitionMode.OpenPopup, "SamplePanels/Title/Popup/DownloadError");
            EngineHost.SetField(screen.GetComponent<TipsDisp>(), "autoChangeTime", 30f);
            Button(screen, "Start", download.OnStartDownload);
        }, typeof(DownloadDisp), typeof(TipsDisp));
        // errorCodeText is preset to E000, so the empty text the failure test expects shows that
        // the popup's text was written while the game ran.
        ShopScreens.Prefab("SamplePanels/Title/Popup/DownloadError", popup => ((Text)ShopScreens.Field(popup.GetComponent<DownloadError>(), "errorCodeText")).text = "E000", typeof(DownloadError));

        Open(game, TransitionMode.Transition, cache);
        Assert.True(game.RunUntil(() => Shown("Download") && !TransitionManager.Instance.IsTransitioning));
        // The Start click is made without Settle, and each caller waits for what it expects
        // instead.
        CharaScreens.Click(GameObject.Find("Download").transform.Find("Start").gameObject);
    }

    [Fact]
    public void DownloadOfABundleMissingOnTheServerStopsAtTheDownloadErrorPopup()
    {
        using (GameHarness game = new GameHarness())
        {
            StartDownload(game, false);

            Assert.True(game.RunUntil(() => Shown("DownloadError") && !TransitionManager.Instance.IsTransitioning));
            // The percentage stays at 0.0 because nothing was downloaded.
            Assert.Equal("0.0", Text("Download", "percentageDisp"));
            Assert.Equal("", Text("DownloadError", "errorCodeText"));   // the manager's code, which nothing in the game sets
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>A finger put down on the tips, dragged dx pixels to the side over two frames and lifted.</summary>
    private static void Swipe(float dx)
    {
        TipsDisp tips = GameObject.Find("Download").GetComponent<TipsDisp>();
        // The finger goes down at (540, 960).
        PointerEventData finger = new PointerEventData(EventSystem.current) { position = new Vector2(540, 960) };
        tips.OnPointerDown(finger);
        // Half of dx is added on each of the two frames. For example, dx -300 moves the finger to
        // x 390 and then to 240.
        for (int i = 1; i <= 2; i++)
        {
            finger.position = new Vector2(540 + dx * i / 2, 960);
            EngineHost.RunFrames(1);
        }
        tips.OnPointerUp(finger);
        // Two more frames pass after the finger is lifted so that the tips screen can update
        // before the text is read.
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void SwipingTheDownloadScreensTipsLeftShowsTheNextOneRightThePreviousAndAShortDragNone()
    {
        using (GameHarness game = new GameHarness())
        {
            StartDownload(game, true);
            Func<string> shown = () => Text("Download", "characterName");
            // The first tip by order_no is shown first.
            Assert.Equal("Dice", shown());

            // A 300-pixel swipe to the left shows the next tip, together with its voice name.
            Swipe(-300);
            Assert.Equal("Skills", shown());
            Assert.Equal("CV: Mio", Text("Download", "characterVoiceName"));
            // A 60-pixel drag leaves the tip unchanged.
            Swipe(-60);
            Assert.Equal("Skills", shown());
            Swipe(300);
            Assert.Equal("Dice", shown());
            // From the first tip, a swipe to the right wraps around to the last tip.
            Swipe(300);
            Assert.Equal("Skills", shown());   // round from the first to the last
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
