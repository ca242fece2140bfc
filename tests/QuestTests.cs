/*
 * Runs the quest and home screens end to end against a scripted server. Each test boots the game
 * through GameHarness with canned JSON answers keyed by request path, then builds the screen under
 * test by hand from UI objects and sets its private fields with EngineHost.SetField. It then pumps
 * frames until a condition holds and checks the shown text, the on/off flags and the posts the
 * server received. BootHome is the shared start for most tests. The Register* helpers put prefabs
 * into the asset registry, so they must run before the code that loads them by path. Every test
 * disposes its harness through using, and many end by asserting that no engine exception was
 * logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The quest area's jobs: quest selection and start, bonuses, presents, achievements, help, badges, web pages, the asset download, name and transfer, maintenance.</summary>
public class QuestTests
{
    /// <summary>
    /// True when any active Transform in the loaded scenes has exactly this name. FindObjectsOfType
    /// skips inactive objects, so a screen that exists but is switched off counts as absent. Tests
    /// use this to wait for screens and popups to open or close.
    /// </summary>
    internal static bool Exists(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name); }

    /// <summary>A returning player booted to Home; the boot has loaded the daily bonus and the quest progress.</summary>
    internal static ServerRequest BootHome(GameHarness game)
    {
        // This bonus answer has the acquired flag false, no histories and no special bonuses, so
        // the boot goes on to Home. The login bonus test answers with a filled calendar instead,
        // so the boot stops at the bonus popup.
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        // A stored uid is what the harness boot starts from for a returning player. The request
        // tests expect this same value appended to their post paths, for example
        // quests/start/U0001.
        PlayerPrefs.SetString("uid", "U0001");
        // Tutorial -1 is the value every Home boot in this class stores before Boot. The transfer
        // and tips tests boot without it and never wait for Home.
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        // The boolean from RunUntil is asserted, so a boot that never reaches Home fails here
        // instead of letting later steps run against a half-built scene.
        Assert.True(game.RunUntil(() => Exists("Home")));
        // Request tests call ServerRequest methods directly on this component of the connection
        // manager singleton. Screen tests ignore the return value.
        return ServerConnectionManager.Instance.GetComponent<ServerRequest>();
    }

    /// <summary>Runs one request to its end: "ok" or the error code.</summary>
    private static string Call(GameHarness game, Action<Action, Action<string>> request)
    {
        // A null result means the request is still running. Either callback sets a non-null value,
        // which ends the wait below.
        string result = null;
        // Success maps to the fixed string "ok" and failure passes its error code through
        // unchanged. Callers therefore compare against "ok" or against a code such as
        // "maintenance".
        request(() => result = "ok", e => result = e);
        // If neither callback ever runs, RunUntil returns false and the assert fails before a null
        // result could be returned.
        Assert.True(game.RunUntil(() => result != null));
        return result;
    }

    /// <summary>
    /// Every hand-built screen, row and child in this class comes from this call. The object is
    /// placed under parent when one is given, which is what lets transform.Find paths such as
    /// "Scroll/Content" resolve later.
    /// </summary>
    internal static GameObject UI(string name, Transform parent = null) { return EngineHost.CreateUIObject(name, parent); }
    /// <summary>
    /// Shorthand that creates the named UI object and adds one component of type T, returning that
    /// component rather than the object.
    /// </summary>
    internal static T UI<T>(string name, Transform parent = null) where T : Component { return UI(name, parent).AddComponent<T>(); }
    /// <summary>
    /// Builds an array of n items by calling make with indexes 0 to n-1. For example, Many(3, i
    /// =&gt; ...) yields the items for 0, 1 and 2 in that order.
    /// </summary>
    private static T[] Many<T>(int n, Func<int, T> make) { return Enumerable.Range(0, n).Select(make).ToArray(); }

    /// <summary>A CommonScroll with its scroll rect, content (vertical layout) and the two spacers.</summary>
    internal static CommonScroll Scroll(Transform parent)
    {
        // CommonScroll reads its parts from private fields, so each part is created first and then
        // assigned by reflection in the lines below.
        CommonScroll scroll = UI<CommonScroll>("Scroll", parent);
        // Content is the child that list screens find as "Scroll/Content" and set as their own
        // Content, so their rows are built here.
        GameObject content = UI("Content", scroll.transform);
        // The vertical layout stacks the spacers and the rows in order inside content.
        content.AddComponent<VerticalLayoutGroup>();
        ScrollRect rect = scroll.gameObject.AddComponent<ScrollRect>();
        rect.content = content.GetComponent<RectTransform>();
        // The scroll rect and its content transform are set as separate fields, and both point at
        // the same objects created above.
        EngineHost.SetField(scroll, "commonScrollRect", rect);
        EngineHost.SetField(scroll, "contentRectTransform", rect.content);
        // The Top and Bottom spacers sit inside content, so they are its first two children before
        // any row is added.
        EngineHost.SetField(scroll, "topSpaceElement", UI<LayoutElement>("Top", content.transform));
        EngineHost.SetField(scroll, "bottomSpaceElement", UI<LayoutElement>("Bottom", content.transform));
        return scroll;
    }

    // ---- quest selection ----

    [Fact]
    public void StageListShowsClearedSelectableAndLockedStagesFromTheProgress()
    {
        // The stage window reads the current quest selection that the boot and the lines below put
        // into DataContainer.
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            QuestData quest = DataContainer.Instance.questData;
            // Map, world and dungeon 0 select the first dungeon of the first world. The window
            // picks its stages from this selection when it is switched on.
            quest.questType = eQuestType.single;
            quest.SingleMapNum = 0; quest.SingleWorldNum = 0; quest.SingleDungeonNum = 0;

            // The window is built inactive and switched on only after every field is set, so its
            // start-up code sees complete wiring.
            GameObject screen = new GameObject("SelectStageWindow");
            screen.SetActive(false);
            SwitchStageButton stages = screen.AddComponent<SwitchStageButton>();
            // Four stage slots, each a button with an Image. Every per-stage array below has the
            // same length of four, indexed by slot.
            Button[] buttons = Many(4, i => { GameObject b = UI("Stage" + i, screen.transform); b.AddComponent<Image>(); return b.AddComponent<Button>(); });
            // Each clear label is a child of its stage button, and the per-slot cleared checks
            // below read these labels.
            Image[] cleared = Many(4, i => UI<Image>("Clear" + i, buttons[i].transform));
            Text[] stamina = Many(4, i => UI<Text>("Stamina" + i, screen.transform));
            Button hard = UI<Button>("Difficulty", screen.transform);
            // The field names are the window's own private names. A misspelled one would leave
            // that field unset and show up as an exception at start-up.
            EngineHost.SetField(stages, "stageButton", buttons);
            EngineHost.SetField(stages, "stageName", Many(4, i => UI<Text>("Name" + i, screen.transform)));
            EngineHost.SetField(stages, "itemImage", Many(4, i => UI<Image>("Item" + i, screen.transform)));
            EngineHost.SetField(stages, "staminaParam", stamina);
            EngineHost.SetField(stages, "clearLabelImage", cleared);
            EngineHost.SetField(stages, "limitIcons", Many(4, i => UI("Icons" + i, screen.transform).transform));
            EngineHost.SetField(stages, "limitFrame", Many(4, i => UI("Frame" + i, screen.transform)));
            EngineHost.SetField(stages, "worldName", UI<Text>("World", screen.transform));
            EngineHost.SetField(stages, "dungeonName", UI<Text>("Dungeon", screen.transform));
            EngineHost.SetField(stages, "background", UI<Image>("Background", screen.transform));
            EngineHost.SetField(stages, "hardBadge", UI("HardBadge", screen.transform));
            EngineHost.SetField(stages, "changeDifficultyButton", hard);
            EngineHost.SetField(stages, "limitUnderFrame", UI("LimitUnder", screen.transform));
            EngineHost.SetField(stages, "limitRemainingText", UI<Text>("Remaining", screen.transform));
            // Activating and running one frame lets the window's start-up fill the slots from the
            // progress.
            screen.SetActive(true);
            EngineHost.RunFrames(1);

            // Expected result: the first two slots are shown and the last two hidden. Of the shown
            // ones, only the first carries the clear label.
            Assert.Equal(new[] { true, true, false, false }, buttons.Select(b => b.gameObject.activeSelf));
            Assert.True(cleared[0].gameObject.activeSelf);
            Assert.False(cleared[1].gameObject.activeSelf);
            // The second slot's stamina text is expected as "stamina:5".
            Assert.Equal("stamina:5", stamina[1].text);
            Assert.False(hard.interactable);        // hard mode waits for the dungeon's clear
            // The window writes the selected dungeon's name back into the quest data, where later
            // screens can read it.
            Assert.Equal("Old Well", quest.selectDungeonName);
            // Any exception the engine logged during start-up fails the test, even when every
            // visible check passed.
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void SingleQuestStartPostsStageHelperAndDeckAndKeepsTheQuestCode()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            // The canned start answer carries the quest code QC42 and a time value, both of which
            // the request must store.
            game.SetAnswer("quests/start", "{\"quest_code\":\"QC42\",\"time\":1700000000,\"reward_item_count\":0,\"stage\":{\"id\":\"2\",\"dungeon_id\":\"1\",\"name\":\"Old Well\",\"stamina\":\"5\",\"bosses\":[]},\"users\":[]}");

            // The arguments are stage 2, helper U0009, 1, then deck 31. The field check below
            // shows which post field each of them lands in.
            Assert.Equal("ok", Call(game, (ok, fail) => request.PostSingleQuestStart(2, "U0009", 1, 31, ok, fail)));

            // The last received post is the quest start, since nothing else is requested after it.
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Last();
            // The stored uid is appended to the path, so the post goes to quests/start/U0001.
            Assert.Equal("quests/start/U0001", post.Path);
            // Mapping checked here: stage 2 goes in sid, deck 31 in udid, helper U0009 in huid and
            // the 1 in isf.
            Assert.Equal(new[] { "2", "31", "U0009", "1" }, new[] { post.Fields["sid"], post.Fields["udid"], post.Fields["huid"], post.Fields["isf"] });
            // The answer's quest_code is kept in the quest start data for the rest of the quest.
            Assert.Equal("QC42", DataContainer.Instance.questStartData.questCode);
            // The answer's time field becomes the badge data's last quest-info call time.
            Assert.Equal(1700000000, DataContainer.Instance.badgeData.LastCallQuestInfoTime);
        }
    }

    // ---- event quests ----

    internal const string EventDetailPath = "SamplePanels/Main/Quest/EventQuest/Popup/EventQuestWebPopup";
    /// <summary>
    /// The difficulty screen path appears both in the label row's transition and as the registry
    /// key in RegisterEventDifficultySelect, so the two stay in step.
    /// </summary>
    private const string EventDifficultyPath = "SamplePanels/Main/Quest/EventQuest/Window/EventDifficultySelect";

    /// <summary>
    /// Typed and untyped forms of a numbered child list: the children are named name0, name1 and so
    /// on under parent.
    /// </summary>
    private static T[] Children<T>(int n, string name, Transform parent) where T : Component { return Many(n, i => UI<T>(name + i, parent)); }
    private static GameObject[] Children(int n, string name, Transform parent) { return Many(n, i => UI(name + i, parent)); }

    /// <summary>The event list's row prefab, as the list loads it for each shown event.</summary>
    internal static void RegisterEventLabel()
    {
        // The row is built once and registered as a prefab. The list makes a copy of it for each
        // event it shows.
        GameObject row = UI("EventLabel");
        EventQuestLabel label = row.AddComponent<EventQuestLabel>();
        // Text fields and plain object fields get children of the same names, so tests can later
        // find them with transform.Find.
        foreach (string name in new[] { "EndTime", "limitCount", "eventNote" }) EngineHost.SetField(label, name, UI<Text>(name, row.transform));
        foreach (string name in new[] { "clearImage", "disableImage", "limitClearBackground", "limitPlayBackground" }) EngineHost.SetField(label, name, UI(name, row.transform));
        Button choose = UI<Button>("Button", row.transform);
        EngineHost.SetField(label, "eventButton", choose);
        // A persistent listener is stored in the button's serialized event and is copied when the
        // registered row is instantiated. A runtime AddListener would not carry over to the
        // copies.
        UnityEditor.Events.UnityEventTools.AddPersistentListener(choose.onClick, label.OnClickLabelButton);
        EngineHost.SetField(label, "background", UI<Image>("Background", row.transform));
        TransitionButton toDifficulty = UI<TransitionButton>("ToDifficulty", row.transform);
        // The row's transition swaps the footer, the header and the main window, and its third
        // path is the difficulty screen that must also be registered.
        toDifficulty.PathList = new List<string> { "SamplePanels/Main/Footer", "SamplePanels/Main/Header", EventDifficultyPath };
        EngineHost.SetField(label, "transitionButton", toDifficulty);
        TransitionButton toDetail = UI<TransitionButton>("ToDetail", row.transform);
        // The detail transition opens a popup over the list instead of replacing the window.
        toDetail.TransitionMode = TransitionMode.OpenPopup;
        toDetail.Path = EventDetailPath;
        EngineHost.SetField(label, "detailTransitionButton", toDetail);
        // The detail button is a separate child, also bound persistently so the copies keep the
        // handler.
        UnityEditor.Events.UnityEventTools.AddPersistentListener(UI<Button>("Detail", row.transform).onClick, label.OnClickDetailButton);
        // Registered under the path the event list loads its row from.
        EngineHost.RegisterAsset("SamplePanels/Main/Quest/EventQuest/Window/EventLabel", row);
    }

    /// <summary>The difficulty choice screen with three slots, opened from an event row.</summary>
    internal static void RegisterEventDifficultySelect()
    {
        // The screen is built inactive so its start-up runs only when it is switched back on
        // below, after every field is set.
        GameObject screen = UI("EventDifficultySelect");
        screen.SetActive(false);
        EventDifficultySelect select = screen.AddComponent<EventDifficultySelect>();
        GameObject[] buttons = Many(3, i => { GameObject b = UI("Difficulty" + i, screen.transform); b.AddComponent<Image>();
            // Each slot's click calls OnClickDifficultyButton with that slot's own index 0, 1 or
            // 2. The int persistent listener keeps this binding in the copy made from the prefab.
            UnityEditor.Events.UnityEventTools.AddIntPersistentListener(b.AddComponent<DrataniaButton>().onClick, select.OnClickDifficultyButton, i); return b; });
        EngineHost.SetField(select, "difficultyButton", buttons);
        // Per-slot object arrays and text arrays use numbered children such as clearImage0..2,
        // which the event test reads back by those names.
        foreach (string name in new[] { "clearImage", "limitBackground", "limitPlayBackground", "disableImage" }) EngineHost.SetField(select, name, Children(3, name, screen.transform));
        foreach (string name in new[] { "difficultyName", "limitCount", "consumablesParam" }) EngineHost.SetField(select, name, Children<Text>(3, name, screen.transform));
        EngineHost.SetField(select, "endTimeParam", UI<Text>("EndTime", screen.transform));
        EngineHost.SetField(select, "eventName", UI<Text>("EventName", screen.transform));
        TransitionButton next = UI<TransitionButton>("Next", screen.transform);
        next.PathList = new List<string> { "", "", "" };
        EngineHost.SetField(select, "transitionButton", next);
        screen.SetActive(true);
        // Registered at the path the row's transition names as its window.
        EngineHost.RegisterAsset(EventDifficultyPath, screen);
    }

    /// <summary>
    /// One condition for event 7 with two stages: Normal (id 71, stamina 5, cleared) and Hard (id
    /// 72, stamina 30, not cleared). Its clearable_count of 2 and remaining_time of 90000 drive the
    /// row's count and end-time texts.
    /// </summary>
    internal const string EventAnswer = "{\"event_quest_conditions\":{\"1\":[{\"id\":\"1\",\"event_quest_id\":\"7\",\"clear_count\":\"3\",\"challenge_count\":\"0\",\"is_challengeable\":1,\"cleared_flag\":0,\"clearable_count\":2,\"challengeable_count\":0,\"notice_id\":\"55\",\"image1\":\"\",\"image2\":\"\",\"note\":\"0\",\"job_ids\":\"1\",\"character_ids\":\"1\",\"dice_ids\":\"1\","
        + "\"event_quest\":{\"name\":\"Dragon Festival\",\"start_time\":\"\",\"end_time\":\"\",\"remaining_time\":90000},\"stages\":["
        + "{\"id\":\"71\",\"name\":\"Normal\",\"stamina\":\"5\",\"single_consume_coin\":\"0\",\"single_consume_ability_stone\":\"0\",\"name_color\":\"#ffffff\",\"cleared_flag\":1},"
        + "{\"id\":\"72\",\"name\":\"Hard\",\"stamina\":\"30\",\"single_consume_coin\":\"0\",\"single_consume_ability_stone\":\"0\",\"name_color\":\"#ff0000\",\"cleared_flag\":0}]}]}}";

    /// <summary>
    /// Difficulty 0 costs 5 stamina against the 10 set below, so play goes on to helper choice.
    /// Difficulty 1 costs 30, more than 10, so the stamina recovery prompt opens.
    /// </summary>
    [Theory]
    [InlineData(0, "HelperSelect")]
    [InlineData(1, "RecoveryStaminaConfirmPopup")]
    public void EventListOpensTheDifficultyChoiceAndAChosenDifficultyGoesOnOrAsksForStamina(int difficulty, string opened)
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            // Both this flow and the failure theory attach an AppPauseManager to the game
            // controller before making requests.
            GameObject.FindWithTag("GameController").AddComponent<AppPauseManager>();
            game.SetAnswer("quests/event", EventAnswer);
            RegisterEventLabel();
            RegisterEventDifficultySelect();
            // Stamina 10 lies between the two stage costs, 5 and 30, and that is what splits the
            // two theory cases.
            DataContainer.Instance.userData.Stamina = 10;

            GameObject window = UI("EventList");
            window.SetActive(false);
            // The list window and the event list sit on one object. The window's UpdatePanel
            // drives the fetch, and the list builds the rows into Content.
            EventListWindow list = window.AddComponent<EventListWindow>();
            EventQuestList quests = window.AddComponent<EventQuestList>();
            foreach (string name in new[] { "singlePlayButton", "multiPlayButton" }) EngineHost.SetField(list, name, UI<Button>(name, window.transform));
            foreach (string name in new[] { "singlePlayDisableImage", "multiPlayDisableImage" }) EngineHost.SetField(list, name, UI(name, window.transform));
            foreach (string name in new[] { "eventQuestNoneText", "singleEventQuestNoneText", "multiEventQuestNoneText" }) EngineHost.SetField(quests, name, UI(name, window.transform));
            EngineHost.SetField(quests, "commonScroll", Scroll(window.transform));
            // The list's Content is the scroll's own content, so rows are placed after the Top and
            // Bottom spacers.
            quests.Content = window.transform.Find("Scroll/Content").gameObject;
            window.SetActive(true);
            EngineHost.RunFrames(1);

            bool shown = false;
            // UpdatePanel reports through callbacks. A failure fails the test at once, while
            // success sets shown, which is polled below.
            list.UpdatePanel(() => shown = true, () => Assert.Fail("event list failed"), null);
            Assert.True(game.RunUntil(() => shown));

            // obj holds the rows the list created. The single event condition must give exactly
            // one row, or Single throws.
            EventQuestLabel row = quests.obj.Single().GetComponent<EventQuestLabel>();
            // The row's count text shows the condition's clearable_count of 2.
            Assert.Equal("2", row.transform.Find("limitCount").GetComponent<Text>().text);
            // A remaining_time of 90000 seconds is 25 hours, just over one day (86400 seconds), so
            // the end-time label shows a whole-day count of 1.
            Assert.Equal("残り1日", row.transform.Find("EndTime").GetComponent<Text>().text);
            Button rowButton = row.transform.Find("Button").GetComponent<Button>();
            // The row button is enabled because the condition has is_challengeable set to 1.
            Assert.True(rowButton.interactable);
            // The click runs the persistent OnClickLabelButton, which leads through the row's
            // transition to the difficulty screen.
            rowButton.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));

            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<EventDifficultySelect>() != null));
            // The extra 30 frames let the opening transition finish before the screen's texts are
            // read.
            EngineHost.RunFrames(30);
            EventDifficultySelect select = UnityEngine.Object.FindObjectOfType<EventDifficultySelect>();
            // The clicked row stores its event_quest_id, 7, as the selected event.
            Assert.Equal(7, DataContainer.Instance.eventQuestListData.selectEventQuestId);
            Assert.Equal("Dragon Festival", select.transform.Find("EventName").GetComponent<Text>().text);
            // Only two of the three slots show because the event has two stages. Only the first,
            // cleared stage shows its clear image.
            Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => select.transform.Find("Difficulty" + i).gameObject.activeSelf));
            Assert.Equal(new[] { true, false }, Enumerable.Range(0, 2).Select(i => select.transform.Find("clearImage" + i).gameObject.activeSelf));

            Button choice = select.transform.Find("Difficulty" + difficulty).GetComponent<Button>();
            // The click fires the int listener bound in RegisterEventDifficultySelect, passing the
            // slot index.
            choice.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));

            // The stage ids are 71 and 72, so the chosen index maps to 71 + difficulty. The id is
            // stored at the click, before any screen opens.
            Assert.Equal(71 + difficulty, DataContainer.Instance.questData.stageId);
            // Which screen opens depends only on the stage's stamina against the 10 stamina set
            // earlier.
            Assert.True(game.RunUntil(() => Exists(opened)));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- login bonus ----

    /// <summary>The daily bonus popup: its loader checks the characters first, then the calendar shows by its named children.</summary>
    private static void RegisterDailyBonusPopup()
    {
        // The prefab holds the loader, the calendar display and the closing transition on one
        // object.
        GameObject popup = EngineHost.CreatePrefab("DailyBonusPopup", typeof(CheckLoginBonus), typeof(ShowDailyBonus), typeof(TransitionButton));
        ShowDailyBonus bonus = popup.GetComponent<ShowDailyBonus>();
        TransitionButton close = popup.GetComponent<TransitionButton>();
        // Closing removes this popup and then transitions to the first game controller path, which
        // the login test expects to bring Home back.
        close.TransitionMode = TransitionMode.ClosePopupAndTransition;
        close.PathList = new List<string> { MainScene.GameControllerPaths[0] };
        close.ClosePopup = popup;
        EngineHost.SetField(bonus, "titleImage", UI<Image>("Title", popup.transform));
        EngineHost.SetField(bonus, "ribbonImage", UI<Image>("RibbonImage", popup.transform));
        UI("Ribbon", popup.transform);
        // ItemListWindow sits under Window, matching the "Window/ItemListWindow" path that
        // Calendar reads.
        Transform items = UI("ItemListWindow", UI("Window", popup.transform).transform).transform;
        // Ten day cells, BonusItemImage1 to BonusItemImage10. Each has DateBg/Text for its day
        // label and GetItem, NoGetItem and ItemImage marks.
        for (int i = 1; i <= 10; i++)
        {
            Transform item = UI<Image>("BonusItemImage" + i, items).transform;
            UI<Text>("Text", UI("DateBg", item).transform);
            foreach (string name in new[] { "GetItem", "NoGetItem", "ItemImage" }) UI<Image>(name, item);
        }
        // Registered at the fourth game controller path, the key under which the boot loads this
        // popup.
        EngineHost.RegisterAsset(MainScene.GameControllerPaths[3], popup);
    }

    private static string[] Calendar(string part)
    {
        // Reads the ten cells of the popup currently in the scene, in day order.
        Transform items = UnityEngine.Object.FindObjectOfType<ShowDailyBonus>().transform.Find("Window/ItemListWindow");
        // For "day", each cell gives its label text, or "-" when the cell is hidden. For a mark
        // name, each cell gives "x" when both the cell and that mark are active, and "."
        // otherwise.
        return Enumerable.Range(1, 10).Select(i => items.Find("BonusItemImage" + i)).Select(item =>
            part == "day" ? (item.gameObject.activeSelf ? item.Find("DateBg/Text").GetComponent<Text>().text : "-")
            : item.gameObject.activeSelf && item.Find(part).gameObject.activeSelf ? "x" : ".").ToArray();
    }

    [Fact]
    public void LoginBonusShowsTheSpecialCalendarThenTheDailyOneAndClosesToHome()
    {
        using (GameHarness game = new GameHarness())
        {
            // The special calendar has max_day 4 and four history entries, with today_got on day
            // 3. The daily calendar has two histories.
            game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"true\",\"acquired_daily_bonus\":{\"image1\":\"Item/item_coin\"},\"daily_bonuses_histories\":[{\"image1\":\"Item/item_coin\"},{\"image1\":\"Item/item_stone\"}],"
                + "\"special_daily_bonuses\":[{\"special_daily_bonus\":{\"max_day\":4},\"image1\":\"0\",\"image2\":\"0\",\"today_got\":{\"image1\":\"Item/item_coin\",\"day\":3},"
                + "\"histories\":[{\"image1\":\"Item/item_coin\",\"day\":1},{\"image1\":\"Item/item_coin\",\"day\":2},{\"image1\":\"Item/item_coin\",\"day\":3},{\"image1\":\"Item/item_coin\",\"day\":4}]}]}");
            // The loader fetches all user characters before the calendar shows, and a single
            // character with id 5 answers that request.
            game.SetAnswer("user/characters/all", "{\"user_characters\":[{\"id\":\"5\",\"character_id\":\"1\"}]}");
            RegisterDailyBonusPopup();
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", -1);
            // This boot sets no answer beyond these and does not go through BootHome, because it
            // must stop at the popup before Home.
            game.Boot();

            // The popup appears during boot, before Home, and 30 frames let its opening settle.
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ShowDailyBonus>() != null));
            EngineHost.RunFrames(30);
            // The character id "5" in the answer is parsed into the stored list as the number 5.
            Assert.Equal(5, DataContainer.Instance.charaListData.userCharacters.Single().id);
            // The special calendar comes first. Its four days are labelled, and cells 5 to 10 stay
            // hidden because max_day is 4.
            Assert.Equal(new[] { "1日目", "2日目", "3日目", "4日目", "-", "-", "-", "-", "-", "-" }, Calendar("day"));
            // Only the first two cells show the got mark here.
            Assert.Equal("xx........", string.Concat(Calendar("GetItem")));

            ShowDailyBonus bonus = UnityEngine.Object.FindObjectOfType<ShowDailyBonus>();
            // The first click moves from the special calendar to the daily one, and one second
            // lets the switch play out.
            bonus.OnClickPopup();
            EngineHost.RunSeconds(1f);
            // The daily calendar labels all ten days.
            Assert.Equal(Enumerable.Range(1, 10).Select(d => d + "日目"), Calendar("day"));
            Assert.Equal("xx........", string.Concat(Calendar("GetItem")));
            // The two histories mark cells 1 and 2 as got, cells 4 to 10 show the not-got mark,
            // and cell 3 shows neither mark.
            Assert.Equal("...xxxxxxx", string.Concat(Calendar("NoGetItem")));

            // The second click closes the popup, and the close transition brings Home back with no
            // calendar left in the scene.
            bonus.OnClickPopup();
            Assert.True(game.RunUntil(() => Exists("Home") && UnityEngine.Object.FindObjectOfType<ShowDailyBonus>() == null));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- worlds and dungeons ----

    internal const string DungeonPrefab = "SamplePanels/Main/Quest/DungeonPrefab/";

    /// <summary>
    /// One stage entry with stamina 4 and the given single-play clear flag. Its multi-play flags
    /// are always 0 and its selectable flag always 1.
    /// </summary>
    private static string Stage(string cleared) { return "{\"id\":\"1\",\"name\":\"S\",\"stamina\":\"4\",\"single_cleared_flag\":\"" + cleared + "\",\"single_selectable_flag\":\"1\",\"multi_cleared_flag\":\"0\",\"multi_selectable_flag\":\"0\"}"; }
    /// <summary>
    /// One progress level: the name, the single-play clear and selectable flags,
    /// limited_remaining_time, and its children under the key given by children, with inner as
    /// their comma-joined JSON. QuestProgress nests these levels as map, worlds, dungeons and
    /// stages. Every id is "1", so the tests tell the entries apart by name and position.
    /// </summary>
    private static string Node(string name, string cleared, string selectable, int limit, string children, string inner)
    {
        return "{\"id\":\"1\",\"name\":\"" + name + "\",\"single_cleared_flag\":\"" + cleared + "\",\"single_selectable_flag\":\"" + selectable + "\",\"multi_cleared_flag\":\"0\",\"multi_selectable_flag\":\"0\",\"limited_remaining_time\":" + limit + ",\"" + children + "\":[" + inner + "]}";
    }

    /// <summary>Map 0: world 0 cleared with dungeons cleared / open and time-limited / locked; world 1 open for a limited time, its dungeon open.</summary>
    internal static readonly string QuestProgress = "{\"maps\":[" + Node("Plains", "0", "1", 0, "worlds",
        Node("Meadow Road", "1", "1", 0, "dungeons", Node("Old Well", "1", "1", 0, "stages", Stage("1")) + "," + Node("Dark Cave", "0", "1", 3600, "stages", Stage("0")) + "," + Node("Sky Tower", "0", "0", 0, "stages", Stage("0")))
        + "," + Node("Fire Hills", "0", "1", 7200, "dungeons", Node("Ash Pit", "0", "1", 0, "stages", Stage("0")))) + "]}";

    private static TransitionButton TransitionTo(GameObject button, string path)
    {
        // Adds a transition that swaps the footer, the header and the given window path, the same
        // three-part list that the event row uses.
        TransitionButton transition = button.AddComponent<TransitionButton>();
        transition.PathList = new List<string> { "SamplePanels/Main/Footer", "SamplePanels/Main/Header", path };
        return transition;
    }

    /// <summary>
    /// Clicks through Button's pointer handler, so the interactable state and the onClick listeners
    /// apply as for a real click. The cast throws for a Selectable that is not a Button.
    /// </summary>
    private static void Click(Selectable button) { ((Button)button).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)); }

    /// <summary>A world's dungeon list prefab with three dungeon buttons, each leading to the stage list.</summary>
    internal static void RegisterDungeonList(int world)
    {
        // The prefab is named Map0_World plus the world index, which is the name the tests wait
        // for with Exists.
        GameObject screen = EngineHost.CreatePrefab("Map0_World" + world, typeof(SwitchDungeonButton));
        SwitchDungeonButton dungeons = screen.GetComponent<SwitchDungeonButton>();
        // worldNum is set to the world index the prefab is registered for.
        EngineHost.SetField(dungeons, "worldNum", world);
        Button[] buttons = Many(3, i =>
        {
            Button b = UI<Button>("Dungeon" + i, screen.transform);
            // Every dungeon button starts non-interactable. The dungeon test's "xx." check expects
            // the first two to be enabled after the list opens.
            b.interactable = false;
            // DungeonName sits under Label, and the test reads it as Dungeon<i>/Label/DungeonName.
            UI<Text>("DungeonName", UI<Image>("Label", b.transform).transform);
            UI("ClearImage", b.transform);
            // Each dungeon button carries a transition to the stage window under the dungeon
            // prefab folder.
            TransitionTo(b.gameObject, DungeonPrefab + "SelectStageWindow");
            return b;
        });
        // WorldSelectButton is a plain child that the world test expects to be active after the
        // list opens.
        UI("WorldSelectButton", screen.transform);
        EngineHost.SetField(dungeons, "worldName", UI<Text>("WorldName", screen.transform));
        EngineHost.SetField(dungeons, "dungeonButton", buttons);
        EngineHost.SetField(dungeons, "limitImage", Children(3, "Limit", screen.transform));
        EngineHost.RegisterAsset(DungeonPrefab + "Map0_World" + world, screen);
    }

    /// <summary>A single-play player at home with the quest progress, and the dungeon list of the world registered.</summary>
    private static void BootToSingleQuests(GameHarness game, int world)
    {
        // quests/all must be answered before the boot, so the progress the boot loads is
        // QuestProgress.
        game.SetAnswer("quests/all", QuestProgress);
        BootHome(game);
        DataContainer.Instance.questData.questType = eQuestType.single;
        // The dungeon list is registered after the boot and before any transition opens the world.
        RegisterDungeonList(world);
    }

    private static string Flags(Transform screen, string format, Func<Transform, bool> flag, int n)
    {
        // Concatenates one character per child index: "x" when flag holds for the child found by
        // format, and "." otherwise. For example, the format "World{0}" with n = 6 checks World0
        // to World5.
        return string.Concat(Enumerable.Range(0, n).Select(i => flag(screen.Find(string.Format(format, i))) ? "x" : "."));
    }

    [Fact]
    public void WorldAndDungeonButtonsShowTheProgressAndLeadToTheStages()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToSingleQuests(game, 0);
            // The transition source keeps the quest path list, which is read after the map opens
            // to check where the quest button leads.
            TransitionSource source = GameObject.FindWithTag("TransitionSourceManager").GetComponent<TransitionSource>();

            GameObject map = UI("Map0");
            map.SetActive(false);
            SwitchWorldButton worlds = map.AddComponent<SwitchWorldButton>();
            // Six world slots against two worlds in the progress, so four slots must stay off. The
            // clear images start off, so the checks see only what the switcher turns on.
            DrataniaButton[] worldButtons = Many(6, i => { DrataniaButton b = UI<DrataniaButton>("World" + i, map.transform); UI("ClearImage", b.transform).SetActive(false); return b; });
            EngineHost.SetField(worlds, "worldButton", worldButtons);
            EngineHost.SetField(worlds, "worldSubButton", Children<DrataniaButton>(6, "WorldSub", map.transform));
            EngineHost.SetField(worlds, "background", UI<Image>("Background", map.transform));
            GameObject[] limits = Children(6, "Limit", map.transform);
            // The limit marks also start off for the same reason.
            foreach (GameObject limit in limits) limit.SetActive(false);
            EngineHost.SetField(worlds, "limitImage", limits);
            map.SetActive(true);
            EngineHost.RunFrames(1);

            // World 0 (Meadow Road) and world 1 (Fire Hills) are selectable, giving "xx....".
            Assert.Equal("xx....", Flags(map.transform, "World{0}", t => t.GetComponent<Button>().interactable, 6));
            // Only world 0 has its single clear flag set, giving "x.....".
            Assert.Equal("x.....", Flags(map.transform, "World{0}/ClearImage", t => t.gameObject.activeSelf, 6));
            // Only world 1 has a non-zero limited_remaining_time (7200), giving ".x....".
            Assert.Equal(".x....", Flags(map.transform, "Limit{0}", t => t.gameObject.activeSelf, 6));
            // Showing the map sets the quest source's window path, slot 2, to Map0 under the
            // dungeon prefab folder.
            Assert.Equal(DungeonPrefab + "Map0", source.GetPathList(eTransitionSource.Quest)[2]);

            // The world button is wired here by hand: its click runs a transition into world 0's
            // dungeon list.
            TransitionButton toWorld = TransitionTo(worldButtons[0].gameObject, DungeonPrefab + "Map0_World0");
            worldButtons[0].onClick.AddListener(toWorld.DoTransition);
            Click(worldButtons[0]);
            Assert.True(game.RunUntil(() => Exists("Map0_World0")));
            // The 30 frames let the list's start-up fill the buttons before they are read.
            EngineHost.RunFrames(30);

            Transform list = UnityEngine.Object.FindObjectOfType<SwitchDungeonButton>().transform;
            Assert.Equal("Meadow Road", list.Find("WorldName").GetComponent<Text>().text);
            // Old Well is cleared, Dark Cave is open and Sky Tower is not selectable, giving
            // "xx.".
            Assert.Equal("xx.", Flags(list, "Dungeon{0}", t => t.GetComponent<Button>().interactable, 3));
            // Only Old Well is cleared, giving "x..".
            Assert.Equal("x..", Flags(list, "Dungeon{0}/ClearImage", t => t.gameObject.activeSelf, 3));
            // Only Dark Cave has a limited time (3600), giving ".x.".
            Assert.Equal(".x.", Flags(list, "Limit{0}", t => t.gameObject.activeSelf, 3));
            Assert.Equal("Dark Cave", list.Find("Dungeon1/Label/DungeonName").GetComponent<Text>().text);
            Assert.True(list.Find("WorldSelectButton").gameObject.activeSelf);

            Button dungeon = list.Find("Dungeon1").GetComponent<Button>();
            // The handler is added at runtime with index 1 for Dark Cave, and the test then
            // expects the stage window to open with that index stored.
            dungeon.onClick.AddListener(() => list.GetComponent<SwitchDungeonButton>().OnClickDungeonButton(1));
            Click(dungeon);
            Assert.True(game.RunUntil(() => Exists("SelectStageWindow")));
            // The chosen dungeon index is stored as the single-play dungeon number that the stage
            // window reads.
            Assert.Equal(1, DataContainer.Instance.questData.SingleDungeonNum);
            // The source remembers the stage window as its dungeon path.
            Assert.Equal(DungeonPrefab + "SelectStageWindow", source.DungeonPath);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void BackFromTheStageListReturnsToTheWorldItWasOpenedFrom()
    {
        using (GameHarness game = new GameHarness())
        {
            // Only world 1's dungeon list is registered, so Map0_World1 is the only world list
            // that can open.
            BootToSingleQuests(game, 1);
            // The stage window prefab gets a back button whose transition has an empty window path
            // and whose BackQuestTransition aims at World.
            GameObject stages = EngineHost.CreatePrefab("SelectStageWindow");
            Button back = UI<Button>("Back", stages.transform);
            TransitionTo(back.gameObject, "");
            // The enum type is looked up by name through reflection and parsed from its member
            // name World.
            EngineHost.SetField(back.gameObject.AddComponent<BackQuestTransition>(), "backToPath", Enum.Parse(typeof(BackQuestTransition).Assembly.GetType("eCheckQuestPath"), "World"));
            EngineHost.RegisterAsset(DungeonPrefab + "SelectStageWindow", stages);
            // Each step waits until no transition is running before starting the next one.
            Assert.True(game.RunUntil(() => !TransitionManager.Instance.IsTransitioning));
            // A separate object carries the transition into world 1's dungeon list.
            TransitionTo(UI("ToWorld"), DungeonPrefab + "Map0_World1").DoTransition();
            Assert.True(game.RunUntil(() => Exists("Map0_World1") && !TransitionManager.Instance.IsTransitioning));

            SwitchDungeonButton world = UnityEngine.Object.FindObjectOfType<SwitchDungeonButton>();
            Button dungeon = world.transform.Find("Dungeon0").GetComponent<Button>();
            // Index 0 selects the first dungeon of world 1, Ash Pit.
            dungeon.onClick.AddListener(() => world.OnClickDungeonButton(0));
            Click(dungeon);
            Assert.True(game.RunUntil(() => Exists("SelectStageWindow") && !TransitionManager.Instance.IsTransitioning));
            // The back button is fetched again from the copy on screen, and the handler is bound
            // to that copy, not to the registered prefab.
            back = GameObject.Find("SelectStageWindow").transform.Find("Back").GetComponent<Button>();
            back.onClick.AddListener(back.GetComponent<BackQuestTransition>().BackWindow);
            Click(back);

            // The back leads to the world the stage list was opened from, world 1, and the stage
            // window is gone afterwards.
            Assert.True(game.RunUntil(() => Exists("Map0_World1") && !Exists("SelectStageWindow") && !TransitionManager.Instance.IsTransitioning));
            // World 0's list never appears during the back.
            Assert.False(Exists("Map0_World0"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// An event quest goes back to the event window. Otherwise an opened world goes back to the
    /// map, and with no world open the path leads to the stage window.
    /// </summary>
    [Theory]
    [InlineData(true, false, "SamplePanels/Main/Quest/EventQuest/Window/EventQuest")]
    [InlineData(false, true, DungeonPrefab + "Map0")]
    [InlineData(false, false, DungeonPrefab + "SelectStageWindow")]
    public void AfterAQuestTheQuestButtonReturnsToTheEventTheOpenedWorldOrTheFirstUnclearedDungeon(bool isEvent, bool worldOpened, string expected)
    {
        using (GameHarness game = new GameHarness())
        {
            game.SetAnswer("quests/all", QuestProgress);
            BootHome(game);
            DataContainer data = DataContainer.Instance;
            data.questData.questType = eQuestType.single;
            data.questData.isEvent = isEvent;
            // isSingleWorldOpen is set directly here, with no earlier navigation.
            data.questProgressData.isSingleWorldOpen = worldOpened;

            GameObject button = UI("ToQuest");
            // The Home path in slot 2 is what SetShiftPath is expected to replace, and the assert
            // reads slot 2 afterwards.
            TransitionButton transition = TransitionTo(button, "SamplePanels/Main/Home/Window/Home");
            ShiftQuestTopTransition shift = button.AddComponent<ShiftQuestTopTransition>();
            EngineHost.SetField(shift, "transitionButton", transition);
            // One frame runs the shift component's start-up before SetShiftPath is called by hand.
            EngineHost.RunFrames(1);
            shift.SetShiftPath();

            Assert.Equal(expected, transition.PathList[2]);
        }
    }

    // ---- maintenance ----

    [Theory]
    [InlineData("0", "0", false, "ok")]
    [InlineData("1", "0", false, "maintenance")]
    [InlineData("0", "1", false, "ok")]
    [InlineData("0", "1", true, "maintenance")]
    public void MaintenanceCheckStopsTheFlowWhileThePartAskedForIsStopped(string all, string purchase, bool purchaseCheck, string expected)
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            // Only all_flg and purchase_flg vary. gacha_flg stays 0 in every case.
            game.SetAnswer("maintenances/get", "{\"maintenance\":{\"all_flg\":\"" + all + "\",\"purchase_flg\":\"" + purchase + "\",\"gacha_flg\":\"0\"},\"all_message\":\"down\",\"purchase_message\":\"shop down\",\"gacha_message\":\"\"}");

            // The boolean after fail asks for the purchase check. The last argument is false in
            // every case.
            Assert.Equal(expected, Call(game, (ok, fail) => request.GetMaintenanceStatus(ok, fail, purchaseCheck, false)));
            // The purchase message is stored in every case, even when the flow goes on.
            Assert.Equal("shop down", DataContainer.Instance.maintenanceData.maintenanceStatus.purchaseMessage);
        }
    }

    // ---- web pages ----

    // ---- name change and data transfer ----

    // ---- presents, achievements, badges ----

    [Fact]
    public void PresentBoxListsThePresentsAndReceivingPostsTheChosenOne()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            // One present with id 11 and count 3 is parsed into the present box data.
            game.SetAnswer("user/presents/all", "{\"user_presents\":[{\"id\":\"11\",\"count\":\"3\",\"name\":\"Coin\",\"description\":\"\",\"image1\":\"Item/item_coin\",\"time_limit\":\"\"}]}");
            // The receive answer has one received entry and null over-limit entries.
            game.SetAnswer("user/presents/receive", "{\"received_presents\":[{\"name\":\"Coin\",\"count\":\"3\"}],\"over_limit_presents\":null}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.GetPresentBoxData(ok, fail)));
            UserPresents present = DataContainer.Instance.presentBoxData.userPresents.Single();
            // The string fields "11" and "3" are parsed into numbers.
            Assert.Equal(11, present.id);
            Assert.Equal(3, present.count);

            // The chosen present is posted by its id in the upis field.
            Assert.Equal("ok", Call(game, (ok, fail) => request.PostPresentGet(present.id.ToString(), ok, fail)));
            Assert.Equal("11", game.Server.ReceivedPosts.Last().Fields["upis"]);
            // The name and count are joined with × into the received-items text: "Coin" and 3 give
            // "Coin×3".
            Assert.Equal("Coin×3", DataContainer.Instance.presentBoxData.receivedItemString);
        }
    }

    [Fact]
    public void PresentBoxListsThePresentsAndAReceivedOneReloadsTheListAndTheHeader()
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            // HeaderPanel.Open builds the header, so the coin text can be checked after the
            // receive.
            HeaderPanel.Open(game);
            // A template with {0} for the id and {1} for the name, filled by Replace.
            // string.Format would reject the JSON braces around them.
            string present = "{\"id\":\"{0}\",\"count\":\"3\",\"name\":\"{1}\",\"description\":\"\",\"image1\":\"Item/item_coin\",\"time_limit\":\"2027-01-01\"}";
            game.SetAnswer("user/presents/all", "{\"user_presents\":[" + present.Replace("{0}", "11").Replace("{1}", "Coin") + "," + present.Replace("{0}", "12").Replace("{1}", "Stone") + "]}");
            // This time over_limit_presents is not empty, which leads to the limit popup checked
            // below.
            game.SetAnswer("user/presents/receive", "{\"received_presents\":[{\"name\":\"Coin\",\"count\":\"3\"}],\"over_limit_presents\":[{\"name\":\"Stone\",\"count\":\"1\"}]}");

            GameObject label = UI("PresentLabel");
            PresentLabel presentLabel = label.AddComponent<PresentLabel>();
            foreach (string name in new[] { "presentName", "presentDescription", "presentLimit" }) EngineHost.SetField(presentLabel, name, UI<Text>(name, label.transform));
            // presentCount is a TextMeshPro text while the other labels are UI Text.
            EngineHost.SetField(presentLabel, "presentCount", UI<TMPro.TextMeshProUGUI>("presentCount", label.transform));
            EngineHost.SetField(presentLabel, "presentIcon", UI<Image>("presentIcon", label.transform));
            // Registered at the path the present list loads its row from.
            EngineHost.RegisterAsset("SamplePanels/Main/Home/Window/PresentLabel", label);

            GameObject window = UI("PresentList");
            window.SetActive(false);
            ShowPresentBoxWindow box = window.AddComponent<ShowPresentBoxWindow>();
            PresentBoxList list = window.AddComponent<PresentBoxList>();
            EngineHost.SetField(list, "commonScroll", Scroll(window.transform));
            EngineHost.SetField(list, "presentNoneText", UI("None", window.transform));
            list.Content = window.transform.Find("Scroll/Content").gameObject;
            Button getAll = UI<Button>("GetAll", window.transform);
            EngineHost.SetField(box, "presentBoxList", list);
            EngineHost.SetField(box, "getPresentAllButton", getAll);
            // Three popups named by turning Transition into Popup: GetAllPopup, RecievePopup and
            // LimitPopup under the home popup folder. Each field has the same name as its
            // transition object.
            foreach (string name in new[] { "GetAllTransition", "RecieveTransition", "LimitTransition" })
            {
                TransitionButton popup = UI<TransitionButton>(name, window.transform);
                popup.TransitionMode = TransitionMode.OpenPopup;
                popup.Path = "SamplePanels/Main/Home/Popup/" + name.Replace("Transition", "Popup");
                EngineHost.SetField(box, name, popup);
            }
            window.SetActive(true);

            bool shown = false;
            box.UpdatePanel(() => shown = true, () => Assert.Fail("present box failed"), null);
            Assert.True(game.RunUntil(() => shown));
            // Rows that have been destroyed leave null entries in obj, so names skips them.
            Func<string[]> names = () => list.obj.Where(o => o != null).Select(o => o.transform.Find("presentName").GetComponent<Text>().text).ToArray();
            Assert.Equal(new[] { "Coin", "Stone" }, names());
            // The limit text is the time_limit value with a suffix appended.
            Assert.Equal("2027-01-01まで", list.obj[0].transform.Find("presentLimit").GetComponent<Text>().text);
            // Get-all is enabled while the box holds presents.
            Assert.True(getAll.interactable);

            // The next list answer is set before the click, so the reload after receiving returns
            // only Stone.
            game.SetAnswer("user/presents/all", "{\"user_presents\":[" + present.Replace("{0}", "12").Replace("{1}", "Stone") + "]}");
            // Receiving from the first row posts present 11.
            list.obj[0].GetComponent<PresentLabel>().OnClickGetPresentButton();

            // The non-empty over-limit list leads to LimitPopup.
            Assert.True(game.RunUntil(() => Exists("LimitPopup")));
            Assert.Equal("11", game.Server.ReceivedPosts.Last().Fields["upis"]);
            // The list is rebuilt from the new answer, leaving only Stone.
            Assert.Equal(new[] { "Stone" }, names());
            // The header coin text is refreshed to the stored coin count.
            Assert.Equal(DataContainer.Instance.userData.Coin.ToString(), HeaderPanel.Text("textCoin"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void AchievementListPutsClaimableRewardsFirstAndAClaimReloadsItAndConfirms()
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            HeaderPanel.Open(game);
            // Ten wins has a goal of 10, got 4 and a user achievement id of 0, and the test
            // expects it to be listed as not claimable.
            string tenWins = "{\"id\":\"4\",\"name\":\"Ten wins\",\"count\":\"10\",\"user_achievement_id\":\"0\",\"description\":\"Win ten\",\"got_count\":4}";
            // First clear has a goal of 1, got 3 and user achievement 91. It is listed second in
            // the answer.
            game.SetAnswer("achievements/all", "{\"time\":77,\"achievements\":[" + tenWins + ",{\"id\":\"3\",\"name\":\"First clear\",\"count\":\"1\",\"user_achievement_id\":\"91\",\"description\":\"Clear once\",\"got_count\":3}]}");
            game.SetAnswer("user/achievements/receive", "{}");

            GameObject label = UI("AchievementLabel");
            AchievementLabel achievementLabel = label.AddComponent<AchievementLabel>();
            foreach (string name in new[] { "achievementName", "achievementCount", "achievementNowCount", "achievementDescription" }) EngineHost.SetField(achievementLabel, name, UI<Text>(name, label.transform));
            EngineHost.SetField(achievementLabel, "progressGauge", UI<Image>("Gauge", label.transform));
            EngineHost.SetField(achievementLabel, "disableImage", UI("Disable", label.transform));
            EngineHost.SetField(achievementLabel, "getButton", UI<Button>("Get", label.transform));
            EngineHost.RegisterAsset("SamplePanels/Main/Home/Window/AchievementLabel", label);

            GameObject window = UI("AchievementList");
            window.SetActive(false);
            ShowAchievementListWindow screen = window.AddComponent<ShowAchievementListWindow>();
            AchievementList list = window.AddComponent<AchievementList>();
            EngineHost.SetField(list, "commonScroll", Scroll(window.transform));
            EngineHost.SetField(list, "achievementNoneText", UI("None", window.transform));
            list.Content = window.transform.Find("Scroll/Content").gameObject;
            TransitionButton confirm = UI<TransitionButton>("Confirm", window.transform);
            confirm.TransitionMode = TransitionMode.OpenPopup;
            confirm.Path = "SamplePanels/Main/Home/Popup/AchievementRewardConfirmPopup";
            EngineHost.SetField(screen, "achievementList", list);
            EngineHost.SetField(screen, "achievementRewardConfirmTransition", confirm);
            window.SetActive(true);

            bool shown = false;
            screen.UpdatePanel(() => shown = true, () => Assert.Fail("achievement list failed"), null);
            Assert.True(game.RunUntil(() => shown));
            Func<string, string[]> column = name => list.obj.Where(o => o != null).Select(o => o.transform.Find(name).GetComponent<Text>().text).ToArray();
            // The claimable entry comes first, so First clear precedes Ten wins even though the
            // answer has them in the other order.
            Assert.Equal(new[] { "First clear", "Ten wins" }, column("achievementName"));
            // The current count is capped at the goal: First clear has got 3 of 1 and shows 1,
            // while Ten wins shows its 4.
            Assert.Equal(new[] { "1", "4" }, column("achievementNowCount"));
            // Only the claimable row has its get button enabled.
            Assert.Equal(new[] { true, false }, list.obj.Select(o => o.transform.Find("Get").GetComponent<Button>().interactable));

            // The reload after the claim answers with Ten wins only.
            game.SetAnswer("achievements/all", "{\"time\":78,\"achievements\":[" + tenWins + "]}");
            Button get = list.obj[0].transform.Find("Get").GetComponent<Button>();
            // The reward handler is bound at runtime to the first row, First clear.
            get.onClick.AddListener(list.obj[0].GetComponent<AchievementLabel>().OnClickGetRewardButton);
            Click(get);

            Assert.True(game.RunUntil(() => Exists("AchievementRewardConfirmPopup")));
            // The claim posts the user achievement id 91 as uaid.
            Assert.Equal("91", game.Server.ReceivedPosts.Last().Fields["uaid"]);
            // The reward name stored for the confirm popup is the claimed entry's description,
            // "Clear once".
            Assert.Equal("Clear once", DataContainer.Instance.achievementListData.achievementRewardName);
            // After the reload, only Ten wins remains listed.
            Assert.Equal(new[] { "Ten wins" }, column("achievementName"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Each case makes one screen's first request answer with error code 500.
    /// </summary>
    [Theory]
    [InlineData(typeof(EventListWindow), "quests/event")]
    [InlineData(typeof(CheckLoginBonus), "user/characters/all")]
    [InlineData(typeof(ShowPresentBoxWindow), "user/presents/all")]
    [InlineData(typeof(ShowAchievementListWindow), "achievements/all")]
    [InlineData(typeof(MenuHelp), "helps/all")]
    public void ScreenWhoseListFailsToLoadReportsTheFailureAndOpensTheConnectionError(Type screenType, string request)
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            // The game controller gets an AppPauseManager here as well as in the event flow.
            GameObject.FindWithTag("GameController").AddComponent<AppPauseManager>();
            game.SetAnswer(request, "{\"error_code\":\"500\"}");

            Component screen = UI("Screen").AddComponent(screenType);
            bool failed = false;
            // Screens that are TransitionPanels report through UpdatePanel's failure callback. The
            // others get no UpdatePanel call, so only the error popup and the loading icon are
            // checked for them.
            if (screen is TransitionPanel) ((TransitionPanel)screen).UpdatePanel(() => Assert.Fail("loaded"), () => failed = true, null);
            else failed = true;

            // The error popup is found by the last segment of its path, which is the object name
            // it gets.
            Assert.True(game.RunUntil(() => Exists(Path.GetFileName(MainScene.ConnectionErrorPopup))));
            Assert.True(failed);
            // The loading icon is expected to be hidden again after the failure.
            Assert.False(GameObject.FindWithTag("LoadingPanel").transform.Find("LoadingIcon").gameObject.activeSelf);
        }
    }

    internal static Badge MakeBadge(string name, Transform parent)
    {
        GameObject go = UI(name, parent);
        // Built inactive and switched on only after its images and text are set, so its start-up
        // sees them.
        go.SetActive(false);
        Badge badge = go.AddComponent<Badge>();
        EngineHost.SetField(badge, "baseImage", UI<Image>("Base", go.transform));
        EngineHost.SetField(badge, "exclamationMark", UI<Image>("Mark", go.transform));
        EngineHost.SetField(badge, "badgeText", UI<Text>("Text", go.transform));
        go.SetActive(true);
        return badge;
    }

    /// <summary>
    /// The success answer, with uid U0777, opens the success popup and stores that uid. Error 301
    /// opens the error popup and leaves no uid stored.
    /// </summary>
    [Theory]
    [InlineData("{\"uid\":\"U0777\",\"access_token\":\"tok\",\"time\":5}", "TransferSuccessPopup", "U0777")]
    [InlineData("{\"error_code\":\"301\"}", "TransferErrorPopup", "")]
    public void DataTransferSendsCodePasswordAndUuidAndTakesOverTheUser(string answer, string popup, string uid)
    {
        using (GameHarness game = new GameHarness())
        {
            game.SetAnswer("auth/migration", answer);
            // A plain boot without a stored uid. Two frames let it settle before the popup is
            // built.
            game.Boot();
            EngineHost.RunFrames(2);

            GameObject go = UI("DataTransferPopup");
            go.SetActive(false);
            DataTransferPopup transfer = go.AddComponent<DataTransferPopup>();
            Text code = UI<Text>("Code", go.transform);
            Text shown = UI<Text>("Password", go.transform);
            Button regist = UI<Button>("Regist", go.transform);
            EngineHost.SetField(transfer, "transferCode", code);
            EngineHost.SetField(transfer, "passWord", shown);
            EngineHost.SetField(transfer, "disableImage", UI("Disable", go.transform));
            EngineHost.SetField(transfer, "registButton", regist);
            // The error and success popups each get an opening transition, set into
            // inputErrorPopup and inputSuccessPopup respectively.
            foreach (string name in new[] { "TransferErrorPopup", "TransferSuccessPopup" })
            {
                TransitionButton b = UI<TransitionButton>(name + "Button", go.transform);
                b.Path = "SamplePanels/Title/Popup/" + name;
                b.TransitionMode = TransitionMode.OpenPopup;
                EngineHost.SetField(transfer, name == "TransferErrorPopup" ? "inputErrorPopup" : "inputSuccessPopup", b);
            }
            go.SetActive(true);
            EngineHost.RunFrames(1);
            // Register stays disabled while no code or password has been entered.
            Assert.False(regist.interactable);

            // The visible password field shows only a mask.
            code.text = "MIG123"; shown.text = "****";
            // ChangePassWordText supplies the real password, which is what gets posted as ps.
            transfer.ChangePassWordText("secret");
            EngineHost.RunFrames(1);
            Assert.True(regist.interactable);
            regist.onClick.AddListener(transfer.OnClickRegistButton);
            regist.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));

            // Which popup opens depends only on the migration answer.
            Assert.True(game.RunUntil(() => Exists(popup)));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "auth/migration");
            // The post carries the code as cd, the password as ps and the device's stored uuid.
            Assert.Equal(new[] { "MIG123", "secret", PlayerPrefs.GetString("uuid") }, new[] { post.Fields["cd"], post.Fields["ps"], post.Fields["uuid"] });
            // On success the uid from the answer replaces the stored one.
            Assert.Equal(uid, PlayerPrefs.GetString("uid"));
        }
    }

    [Fact]
    public void HelpPagesAreReadWithTheirChildren()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            // A null child_helps is accepted: the entry still parses with its title and
            // description.
            game.SetAnswer("helps/all", "{\"helps\":[{\"title\":\"Quests\",\"description\":\"How to play\",\"order_no\":1,\"child_helps\":null}]}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.GetHelpData(ok, fail)));

            HelpData help = DataContainer.Instance.helpListData.Helps.Single();
            Assert.Equal("Quests", help.Title);
            Assert.Equal("How to play", help.Description);
        }
    }

    /// <summary>A help entry prefab; a parent entry has a child area (closed) and a border.</summary>
    private static void RegisterHelpItem(string path, bool parent)
    {
        // The item's LayoutElement preferredHeight is what opening and closing change.
        GameObject item = EngineHost.CreatePrefab("HelpItem", typeof(LayoutElement));
        MenuHelpItem help = item.AddComponent<MenuHelpItem>();
        RectTransform itemRect = UI("Frame", item.transform).GetComponent<RectTransform>();
        RectTransform title = UI<Image>("TitleBG", item.transform).GetComponent<RectTransform>();
        // The title background is 80 high, which the help test expects as the closed height.
        title.sizeDelta = new Vector2(600, 80);
        EngineHost.SetField(help, "itemRect", itemRect);
        EngineHost.SetField(help, "itemLayout", item.GetComponent<LayoutElement>());
        EngineHost.SetField(help, "titleBGRect", title);
        EngineHost.SetField(help, "titleBGImage", title.GetComponent<Image>());
        EngineHost.SetField(help, "descriptionBGRect", UI("DescriptionBG", item.transform).GetComponent<RectTransform>());
        EngineHost.SetField(help, "titleText", UI<Text>("Title", item.transform));
        EngineHost.SetField(help, "descriptionText", UI<Text>("Description", item.transform));
        // The description spacing is set to 10 on every item.
        EngineHost.SetField(help, "descriptionVerticalSpace", 10f);
        // Sprites named close and open let the test read which background is in use.
        EngineHost.SetField(help, "closeBGImage", new Sprite { name = "close" });
        EngineHost.SetField(help, "openBGImage", new Sprite { name = "open" });
        // Only parent entries get a Children area. It holds a Border child and starts hidden.
        if (parent)
        {
            GameObject children = UI("Children", item.transform);
            EngineHost.SetField(help, "childContent", children);
            EngineHost.SetField(help, "childBorder", UI("Border", children.transform));
            children.SetActive(false);
        }
        EngineHost.RegisterAsset(path, item);
    }

    [Fact]
    public void HelpListsTheEntriesInOrderWithTheirChildrenAndAnEntryOpensAndCloses()
    {
        using (GameHarness game = new GameHarness())
        {
            BootHome(game);
            // Battle (order 2) has the children Dice (order 2) and Skills (order 1). Quests (order
            // 1) has no children.
            game.SetAnswer("helps/all", "{\"helps\":[{\"title\":\"Battle\",\"description\":\"Fight\",\"order_no\":2,\"child_helps\":[{\"help\":[{\"title\":\"Dice\",\"description\":\"Roll\",\"order_no\":2},{\"title\":\"Skills\",\"description\":\"Use\",\"order_no\":1}]}]},"
                + "{\"title\":\"Quests\",\"description\":\"Play\",\"order_no\":1,\"child_helps\":null}]}");
            // The item and child item prefabs are registered under the two paths set into the
            // menu's path fields below.
            RegisterHelpItem("Help/HelpItem", true);
            RegisterHelpItem("Help/HelpChildItem", false);

            GameObject screen = UI("MenuHelp");
            screen.SetActive(false);
            MenuHelp menu = screen.AddComponent<MenuHelp>();
            GameObject contents = UI("Contents", screen.transform);
            EngineHost.SetField(menu, "helpItemPath", "Help/HelpItem");
            EngineHost.SetField(menu, "helpChildItemPath", "Help/HelpChildItem");
            EngineHost.SetField(menu, "contentsList", contents);
            // Switching the screen on is enough to start the load. No UpdatePanel call is made.
            screen.SetActive(true);

            // Two top-level entries are expected under Contents.
            Assert.True(game.RunUntil(() => contents.transform.childCount == 2));
            // Only direct children of Contents are kept, so the child entries nested under Battle
            // are excluded.
            MenuHelpItem[] items = contents.GetComponentsInChildren<MenuHelpItem>(true).Where(i => i.transform.parent == contents.transform).ToArray();
            // Entries are sorted by order_no: Quests (1) comes before Battle (2).
            Assert.Equal(new[] { "Quests", "Battle" }, items.Select(i => i.transform.Find("Title").GetComponent<Text>().text));
            Transform children = items[1].transform.Find("Children");
            // The children are sorted the same way, Skills then Dice, with the Border after them.
            Assert.Equal(new[] { "Skills", "Dice", "Border" }, Enumerable.Range(0, children.childCount).Select(i => children.GetChild(i)).Select(c => c.Find("Title") != null ? c.Find("Title").GetComponent<Text>().text : c.name));

            // The first click opens Battle, and three frames let its layout update.
            items[1].OnClickHelpItem();
            EngineHost.RunFrames(3);
            Assert.True(children.gameObject.activeSelf);
            // The title background switches to the sprite named open.
            Assert.Equal("open", items[1].transform.Find("TitleBG").GetComponent<Image>().sprite.name);
            // The open height is the title's 80, plus the fixed 14 and 20, plus the child area's
            // own height.
            Assert.Equal(80f + 14f + 20f + children.GetComponent<RectTransform>().sizeDelta.y, items[1].GetComponent<LayoutElement>().preferredHeight);

            // A second click on the same entry closes it again.
            items[1].OnClickHelpItem();
            EngineHost.RunFrames(3);
            Assert.False(children.gameObject.activeSelf);
            // Closing returns to the title height of 80.
            Assert.Equal(80f, items[1].GetComponent<LayoutElement>().preferredHeight);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void DownloadScreenTipsStartFromTheSavedCardAndTurnOverByThemselves()
    {
        using (GameHarness game = new GameHarness())
        {
            game.SetAnswer("tips/all", "{\"tips\":[{\"title\":\"Dice\",\"tips\":\"Roll high\",\"image1\":\"Tips/tips_001\",\"order_no\":\"1\",\"character_voice\":\"Aki\"},{\"title\":\"Skills\",\"tips\":\"Charge up\",\"image1\":\"Tips/tips_002\",\"order_no\":\"2\",\"character_voice\":\"Mio\"}]}");
            game.Boot();
            EngineHost.RunFrames(2);
            // A start index of 1 makes the first tip shown the second entry, Skills.
            ClientPrefs.Instance.DownloadTipsStartIndex = 1;
            GameObject managerObject = new GameObject("DownloadManager");
            // The download manager is tagged so it can be found by tag.
            managerObject.tag = "DownloadManager";
            managerObject.AddComponent<DownloadManager>();

            GameObject screen = UI("Download");
            screen.SetActive(false);
            DownloadDisp download = screen.AddComponent<DownloadDisp>();
            TipsDisp tips = screen.AddComponent<TipsDisp>();
            Image gauge = UI<Image>("Gauge", screen.transform);
            EngineHost.SetField(download, "downloadGauge", gauge);
            EngineHost.SetField(download, "percentageDisp", UI<Text>("Percent", screen.transform));
            EngineHost.SetField(tips, "characterImage", UI<Image>("Chara", screen.transform));
            foreach (string name in new[] { "characterName", "characterDescription", "characterVoiceName" }) EngineHost.SetField(tips, name, UI<Text>(name, screen.transform));
            // Tips turn over every 3 seconds.
            EngineHost.SetField(tips, "autoChangeTime", 3f);
            screen.SetActive(true);

            bool shown = false;
            download.UpdatePanel(() => shown = true, () => Assert.Fail("tips failed"), null);
            Assert.True(game.RunUntil(() => shown));
            // StartTipsDisp is called by hand after the list has loaded.
            tips.StartTipsDisp();
            Func<string, string> text = name => screen.transform.Find(name).GetComponent<Text>().text;
            // The voice name is shown with a "CV: " prefix.
            Assert.Equal(new[] { "Skills", "Charge up", "CV: Mio" }, new[] { text("characterName"), text("characterDescription"), text("characterVoiceName") });
            // The saved index moves on by one with wrap-around: there are two tips, so 1 becomes
            // 0.
            Assert.Equal(0, ClientPrefs.Instance.DownloadTipsStartIndex);

            // 3.5 seconds is past one 3-second turn, so Dice shows and the saved index moves on to
            // 1.
            EngineHost.RunSeconds(3.5f);
            Assert.Equal("Dice", text("characterName"));
            Assert.Equal(1, ClientPrefs.Instance.DownloadTipsStartIndex);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void AchievementsAreListedAndAReceivedRewardIsPostedByItsUserAchievementId()
    {
        using (GameHarness game = new GameHarness())
        {
            ServerRequest request = BootHome(game);
            game.SetAnswer("achievements/all", "{\"time\":77,\"achievements\":[{\"id\":\"3\",\"achievement_type_id\":\"1\",\"name\":\"First clear\",\"count\":\"1\",\"reward_coin\":\"100\",\"reward_sapphire\":\"0\",\"reward_ablity_stone\":\"0\",\"reward_exp\":\"0\",\"image1\":\"\",\"once_flag\":\"1\",\"release_flag\":\"1\",\"user_achievement_id\":\"91\",\"recieved_flag\":\"0\",\"description\":\"\",\"got_count\":1}]}");

            Assert.Equal("ok", Call(game, (ok, fail) => request.GetAchievementListData(ok, fail)));
            Achievements first = DataContainer.Instance.achievementListData.achievements.Single();
            Assert.Equal(91, first.userAchievementId);
            // The answer's time of 77 becomes the badge data's last achievement list time.
            Assert.Equal(77, DataContainer.Instance.badgeData.LastCallAchievementListTime);

            // Both callbacks are empty, so the test waits for the post itself rather than for a
            // result.
            request.PostAchievementGet(first.userAchievementId.ToString(), () => { }, e => { });
            // The stored uid is appended to the receive path.
            Assert.True(game.RunUntil(() => game.Server.ReceivedPosts.Any(p => p.Path == "user/achievements/receive/U0001")));
            Assert.Equal("91", game.Server.ReceivedPosts.Last().Fields["uaid"]);
        }
    }

    // ---- asset download ----

    [Fact]
    public void AssetDownloadFetchesTheListedBundleOnceAndThenLoadsItFromTheCache()
    {
        using (GameHarness game = new GameHarness())
        {
            // Deleting the cached resource list makes the first cache check find nothing
            // downloaded.
            File.Delete(ConstantValue.Common.CacheResourceListFilePath);
            game.SetAnswer("asset/bundles/all", "{\"bundles\":[{\"id\":\"1\",\"category\":\"2\",\"bundle_name\":\"7\",\"hash\":\"0123456789abcdef0123456789abcdef\",\"memory_resident_flag\":\"0\",\"created_at\":\"\",\"updated_at\":\"\"}]}");
            // The bundle file image7 is written under the harness data directory, below the
            // platform, version and Updatable/images folders.
            Directory.CreateDirectory(Path.Combine(game.DataDir, "Android", "1.0", "Updatable", "images"));
            File.WriteAllText(Path.Combine(game.DataDir, "Android", "1.0", "Updatable", "images", "image7"), "{\"name\":\"7\",\"assets\":[\"Assets/Resources/images/7.png\"]}");
            BootHome(game);

            GameObject managerObject = new GameObject("DownloadManager");
            managerObject.tag = "DownloadManager";
            managerObject.SetActive(false);
            DownloadManager manager = managerObject.AddComponent<DownloadManager>();
            // The manager's bundle root URL is pointed at the test server before the manager is
            // switched on.
            EngineHost.SetField(manager, "productAssetbundlesRootUrl", game.Server.BaseUrl);
            managerObject.SetActive(true);

            // Before any download, the cache check goes on to the download.
            Assert.True(LoadCache(game, manager));
            bool done = false;
            // Both callbacks must be set before StartAllDownload. An error fails the test at once.
            manager.SetFinishedCallBack(() => done = true);
            manager.SetErrorCallBack(() => Assert.Fail("download failed"));
            manager.StartAllDownload();
            Assert.True(game.RunUntil(() => done));
            // A finished download reports 100 percent.
            Assert.Equal(100f, manager.GetDownloadedProgress());

            // A second check finds the bundle cached and does not go to the download.
            Assert.False(LoadCache(game, manager));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>The LoadCacheDisp screen asks for the bundle list and checks the cache; true when it goes on to the download.</summary>
    private static bool LoadCache(GameHarness game, DownloadManager manager)
    {
        GameObject screen = UI("LoadCacheDisp");
        // The screen is built inactive and switched on once all four fields are set.
        screen.SetActive(false);
        LoadCacheDisp disp = screen.AddComponent<LoadCacheDisp>();
        GameObject fade = UI("Fade", screen.transform);
        // The fade image starts almost opaque.
        fade.AddComponent<Image>().color = new Color(0, 0, 0, 0.99f);
        TransitionButton toDownload = UI<TransitionButton>("ToDownload", screen.transform);
        SceneFade toMain = UI<SceneFade>("ToMain", screen.transform);
        EngineHost.SetField(disp, "fadeObject", fade);
        EngineHost.SetField(disp, "toMainSceneTransition", toMain);
        EngineHost.SetField(disp, "toDownloadTransition", toDownload);
        EngineHost.SetField(disp, "failedTransition", UI<TransitionButton>("Failed", screen.transform));
        screen.SetActive(true);
        bool listed = false;
        // UpdatePanel requests the bundle list, and a failure fails the test.
        disp.UpdatePanel(() => listed = true, () => Assert.Fail("bundle list failed"), null);
        Assert.True(game.RunUntil(() => listed));
        // Five frames let the screen finish its cache check after the list arrives.
        EngineHost.RunFrames(5);
        // The result comes from the manager's own check, not from the screen's transitions.
        return manager.CheckNeedDownload();
    }
}
