/*
 * Exercises the chara area's screens end to end in a GameHarness. Every test boots to the home
 * screen, queues the server's answers per endpoint with SetAnswer, registers the prefabs its
 * screens load, opens a screen through the TransitionManager, and waits with RunUntil until a
 * condition holds and the transition has ended. It then calls the screens' handlers as a tap
 * would. It checks the posted form fields, the redrawn cells, the values left in DataContainer
 * and, in most tests, that EngineHost recorded no exceptions. Answers and prefabs must be in place
 * before the call that reads them, and an answer set again later serves the next request to that
 * endpoint.
 */
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static CharaScreens;

/// <summary>The chara area's jobs: characters, dice, items, decks, the ability board, stamina.</summary>
public class CharaTests
{
    /// <summary>
    /// Registers a prefab at path that holds a RectTransform and the single component T, with T's
    /// empty serialized UI fields filled with child objects. It returns the prefab so callers can
    /// add more parts before it is opened.
    /// </summary>
    private static GameObject Prefab<T>(string path) where T : Component
    {
        return CharaScreens.Prefab(path, typeof(T));
    }

    /// <summary>
    /// Path shared by the character list, the dice list and the status tests; each of them
    /// registers its own window under it.
    /// </summary>
    internal const string ListWindow = "SamplePanels/Main/Party/Window/ListWindow";

    /// <summary>The character list window prefab and its row and cell prefabs.</summary>
    internal static GameObject CharaListPrefabs(string path = ListWindow, eBaseType baseType = eBaseType.list, params System.Type[] more)
    {
        // The cell prefab gets an Image and a TransitionButton, and the row prefab a CharaParam,
        // which the cell readers find by type. The window's components are the four listed plus
        // any passed in more, such as SellButtonStateSwitching for the sell window.
        GameObject cell = Prefab<ListCharaBase>("SamplePanels/Main/Party/Window/CharaBase");
        cell.AddComponent<Image>();
        cell.AddComponent<TransitionButton>();
        Prefab<CharaParam>("SamplePanels/Main/Party/Window/CharaListBase");
        GameObject window = CharaScreens.Prefab(path, new[] { typeof(ShowCharaListWindow), typeof(CharaList), typeof(CommonScroll), typeof(MultipleSelectClear) }.Concat(more).ToArray());
        // Scroll gives the CommonScroll its content and spacers. The CharaList then gets that same
        // scroll and the base type chosen per test: list, Sell or SingleDeckCharaSelect.
        Scroll(window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<CharaList>(), "commonScroll", window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<CharaList>(), "baseType", baseType);
        return window;
    }

    /// <summary>
    /// Matches on the private setId, unboxed as int. Inactive cells are skipped, and First throws
    /// InvalidOperationException when no active cell has the id, which fails the test at once.
    /// </summary>
    internal static ListCharaBase Cell(int userCharacterId)
    {
        return Object.FindObjectsOfType<ListCharaBase>().First(c => c.gameObject.activeInHierarchy && (int)Field(c, "setId") == userCharacterId);
    }

    /// <summary>The main scene's sound sources for effects (MainScene.cs gives the AudioManager none).</summary>
    internal static void SoundSources()
    {
        // Must run after boot, when the AudioManager exists; otherwise FindObjectOfType returns
        // null and audio.gameObject throws. The single AudioSource is added to the manager's own
        // object.
        AudioManager audio = Object.FindObjectOfType<AudioManager>();
        EngineHost.SetField(audio, "seSourceList", new[] { audio.gameObject.AddComponent<AudioSource>() });
    }

    /// <summary>Levels and lock marks of the shown cells, in the order shown.</summary>
    internal static string[] Cells()
    {
        // The list's first two row objects both show row 0 (the scroll's header slot).
        return Object.FindObjectsOfType<CharaParam>().OrderBy(r => r.transform.GetSiblingIndex())
            .Select(r => string.Join(",", r.GetComponentsInChildren<ListCharaBase>().OrderBy(c => c.transform.GetSiblingIndex())
                .Select(c => Text(c, "levelParam") + (((GameObject)Field(c, "lockImage")).activeSelf ? "L" : ""))))
            .Distinct().SelectMany(r => r.Split(',')).Where(c => c != "").ToArray();
    }

    /// <summary>
    /// Searches the object's own type first, then each base type, for a public or private instance
    /// field. DeclaredOnly at each level is needed because GetField on a derived type does not
    /// return a base class's private fields. The most derived match wins, and a name found nowhere
    /// throws ArgumentException carrying the name.
    /// </summary>
    internal static object Field(object o, string name)
    {
        for (System.Type t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(o);
        }
        throw new System.ArgumentException(name);
    }

    /// <summary>
    /// Handles a legacy Text or a TextMeshProUGUI. Any other component makes the cast throw
    /// InvalidCastException. A null field fails the Text check, falls to the TMPro cast and throws
    /// NullReferenceException on .text.
    /// </summary>
    internal static string Text(object o, string field)
    {
        object t = Field(o, field);
        return t is Text ? ((Text)t).text : ((TMPro.TextMeshProUGUI)t).text;
    }

    /// <summary>
    /// Loads three characters, shows them sorted by level, then picks date order in the sort popup.
    /// The levels are 3, 9 and 5, with character 2 locked, so level order reads 9L, 5, 3. By date,
    /// newest first, it reads 5, 9L, 3, and that choice is stored in the SortConditions preference.
    /// </summary>
    [Fact]
    public void CharaListOpensFromTheServerAndItsSortPopupReordersIt()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // As the assertions read it, the second argument is the level shown and a 1 in the
            // fourth shows the lock mark.
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01"), CharaData.Chara(2, 9, 2, 1, "2020-01-02"), CharaData.Chara(3, 5, 6, 0, "2020-01-03")));
            GameObject window = CharaListPrefabs();
            const string sortPath = "SamplePanels/Main/Party/Popup/CharaOrderSelectPopup";
            // Made on the window prefab before Open, so the opened window carries this sort button
            // pointed at the popup path.
            GameObject sortButton = EngineHost.CreateUIObject("CharaOrderSelectButton", window.transform);
            SetPath(sortButton.AddComponent<TransitionButton>(), sortPath);
            // The popup closes through its own TransitionButton. The children Fill made for its
            // GameObject fields act as its sort buttons, and each gets a Button and an Image.
            GameObject sortPopup = ClosingPopup<CharaOrderSelectButtonShifter>(sortPath);
            foreach (Transform button in sortPopup.transform) { button.gameObject.AddComponent<Button>(); button.gameObject.AddComponent<Image>(); }
            // Level order is the starting order that the first assertion checks.
            DataContainer.Instance.windowUpdateData.CharaSortType = WindowUpdateData.eSortType.LEVEL;

            Open(ListWindow);
            // Waits for all three cells and for the opening transition to end before the sort
            // button is pressed.
            Assert.True(game.RunUntil(() => Cells().Length == 3 && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal(new[] { "9L", "5", "3" }, Cells());
            // The count label shows all three characters.
            Assert.Equal("3", Text(Object.FindObjectOfType<CharaList>(), "charaListLengthParam"));
            Object.FindObjectOfType<ShowCharaListWindow>().OnClickSortButton();
            // The popup is an instance that can be found only after its opening transition has
            // ended.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<CharaOrderSelectButtonShifter>() != null && !TransitionManager.Instance.IsTransitioning));
            Object.FindObjectOfType<CharaOrderSelectButtonShifter>().SortDATE();

            // The popup closes itself after the sort, and by then the list has been redrawn in
            // date order.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<CharaOrderSelectButtonShifter>() == null));
            Assert.Equal(new[] { "5", "9L", "3" }, Cells());
            // The chosen sort is stored under SortConditions as the enum's integer value.
            Assert.Equal((int)WindowUpdateData.eSortType.DATE, PlayerPrefs.GetInt("SortConditions"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// The mode is given by name. Enum.Parse throws ArgumentException for a name that
    /// TransitionMode lacks. OpenPopup is the default.
    /// </summary>
    internal static void SetPath(TransitionButton button, string path, string mode = "OpenPopup")
    {
        button.Path = path;
        button.TransitionMode = (TransitionMode)System.Enum.Parse(typeof(TransitionMode), mode);
    }

    /// <summary>
    /// Confirms a stamina recovery. It checks that one post reaches the recover endpoint and that
    /// the success popup shows the answer's before and after values, 3 and 25.
    /// </summary>
    [Fact]
    public void StaminaRecoveryPostsThenShowsBeforeAndAfterStamina()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            game.SetAnswer("user/stamina/recover", "{\"before_stamina\":3,\"after_stamina\":25}");
            HeaderPanel.Open(game);
            Prefab<StaminaRecovSuccessPopup>("SamplePanels/Main/Header/Popup/StaminaRecovSuccessPopup");
            // Build fills the popup's fields while it is inactive. The callback then replaces
            // yesButton with a child whose TransitionButton opens the success popup, all before
            // the popup first activates and reads its fields.
            RecoveryStaminaConfirmPopup popup = Build<RecoveryStaminaConfirmPopup>("RecoveryStaminaConfirmPopup", null, p =>
            {
                GameObject yes = EngineHost.CreateUIObject("yesButton", p.transform);
                SetPath(yes.AddComponent<TransitionButton>(), "SamplePanels/Main/Header/Popup/StaminaRecovSuccessPopup");
                EngineHost.SetField(p, "yesButton", yes);
            });
            // Lets one frame pass between building the popup and clicking it.
            EngineHost.RunFrames(1);

            popup.OnClickRecovStamina();

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<StaminaRecovSuccessPopup>() != null));
            StaminaRecovSuccessPopup shown = Object.FindObjectOfType<StaminaRecovSuccessPopup>();
            // One more frame passes after the success popup appears before its texts are read.
            EngineHost.RunFrames(1);
            // Each post path ends in the uid that BootToHome stored, U0001, so the checks match on
            // the endpoint plus that uid.
            Assert.Single(game.Server.ReceivedPosts, p => p.Path == "user/stamina/recover/U0001");
            Assert.Equal(new[] { "3", "25" }, new[] { Text(shown, "beforeStamina"), Text(shown, "afterStamina") });
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Picks character 1 in the sell window and sells it. It checks the posted id, the list redrawn
    /// with only character 2 (level 9), and the pick count back at 0.
    /// </summary>
    [Fact]
    public void SellingAPickedCharacterPostsItsIdAndRedrawsTheShorterList()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            HeaderPanel.Open(game);
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01"), CharaData.Chara(2, 9, 2, 0, "2020-01-02")));
            game.SetAnswer("user/characters/sell", "{\"before_coin\":1200,\"after_coin\":1220}");
            // The sell window reuses the character list prefabs, with Sell as base type and
            // SellButtonStateSwitching added. isChara is set on the prefab before Open so the
            // opened copy has it.
            GameObject window = CharaListPrefabs("SamplePanels/Main/Party/Window/SellCharaWindow", eBaseType.Sell, typeof(SellButtonStateSwitching));
            EngineHost.SetField(window.GetComponent<SellButtonStateSwitching>(), "isChara", true);
            // The run button's TransitionButton points at the sell popup; the test then reaches
            // that popup through OnClickSellButton.
            GameObject sellButton = EngineHost.CreateUIObject("SellCharaRunButton", window.transform);
            SetPath(sellButton.AddComponent<TransitionButton>(), "SamplePanels/Main/Party/Popup/SellCharaPopup");
            // The prefab for one sold character's entry in the popup, with its images, level text
            // and back pattern at the child paths given.
            GameObject sellBase = CharaScreens.Prefab("SamplePanels/Main/Party/Popup/SellCharaBase");
            foreach (string image in new[] { "ImageMask/SellCharaImage", "JobImage", "CharaBackground" }) Child(sellBase.transform, image, typeof(Image));
            Child(sellBase.transform, "LevelParam", typeof(Text));
            Child(sellBase.transform, "ImageMask/BackPattern");
            ClosingPopup<SellChara>("SamplePanels/Main/Party/Popup/SellCharaPopup");
            Open("SamplePanels/Main/Party/Window/SellCharaWindow");
            Assert.True(game.RunUntil(() => Cells().Length == 2 && !TransitionManager.Instance.IsTransitioning));
            // Set after the window is drawn. The first load saw both characters, and the reload
            // after the sale sees only character 2.
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(2, 9, 2, 0, "2020-01-02")));

            // With the Sell base type, a tap picks the cell for selling.
            Cell(1).CharaBaseAction();
            Object.FindObjectOfType<ShowCharaListWindow>().OnClickSellButton();
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SellChara>() != null && !TransitionManager.Instance.IsTransitioning));
            // Runs the sale; the post's ucids field carries the picked id.
            Object.FindObjectOfType<SellChara>().SellCharaRun();

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SellChara>() == null));
            Assert.Equal("1", game.Server.ReceivedPosts.Single(p => p.Path == "user/characters/sell/U0001").Fields["ucids"]);
            Assert.Equal(new[] { "9" }, Cells());
            Assert.Equal(0, DataContainer.Instance.listWindowData.selectedLength);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>A popup prefab whose own TransitionButton closes it, as the sell popups' buttons do.</summary>
    private static GameObject ClosingPopup<T>(string path) where T : Component
    {
        // The close button is a TransitionButton in ClosePopup mode whose target is the popup
        // object itself; nothing else is wired.
        GameObject popup = Prefab<T>(path);
        TransitionButton close = popup.AddComponent<TransitionButton>();
        close.TransitionMode = TransitionMode.ClosePopup;
        close.ClosePopup = popup;
        return popup;
    }

    /// <summary>
    /// Runs a callback-style request to completion. done flips in the success callback, the error
    /// callback throws InvalidOperationException with the message, and the assertion fails if
    /// RunUntil gives up before done is set.
    /// </summary>
    internal static void Run(GameHarness game, System.Action<System.Action, System.Action<string>> request)
    {
        bool done = false;
        request(() => done = true, e => { throw new System.InvalidOperationException(e); });
        Assert.True(game.RunUntil(() => done));
    }

    /// <summary>
    /// Picks a character for a deck slot from the chara select list. It checks that the deck's new
    /// line-up is posted and that the game goes back to the party window. The decks are loaded
    /// through GetUserDecks first, so the screen edits decks already held in DataContainer.
    /// </summary>
    [Fact]
    public void PickingACharacterForADeckSlotPostsTheLineUpAndGoesBackToTheParty()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01"), CharaData.Chara(2, 9, 2, 0, "2020-01-02")));
            game.SetAnswer("user/decks/all", CharaData.Decks(CharaData.DeckLine(1, 0, 0), CharaData.DeckLine(2, 0, 0)));
            game.SetAnswer("user/decks/organize", "{}");
            Run(game, (ok, ng) => Request().GetUserDecks(ok, ng));
            // The second deck (index 1) and its third slot (index 2) are edited; the posted line
            // below has the picked character in that third place.
            DataContainer.Instance.deckData.SelectDeckNum = 1;
            DataContainer.Instance.deckData.selectDeckBaseNum = 2;
            // The party window prefab, found by name once the select list goes back to it.
            CharaScreens.Prefab("SamplePanels/Main/Party/Window/Party");
            TransitionSource source = TransitionSource.Instance;
            // The transition source learns where Party lives, and Party is recorded as the window
            // the single chara select came from, so leaving the select leads back to that path.
            EngineHost.SetField(source, "sourcePathList", new System.Collections.Generic.List<TransitionSource.SourcePath> {
                new TransitionSource.SourcePath { windowType = eTransitionSource.Party, pathList = new System.Collections.Generic.List<string> { "SamplePanels/Main/Party/Window/Party" } } });
            source.SetTransitionSource(eTransitionSource.Party, eTransitionSource.SingleCharaSelect);
            // The select screen and its back button exist before the list opens.
            // ReplaceTransitionPath marks the back button as the SingleCharaSelect window's way
            // back.
            Build<SingleCharaSelect>("CharaSelect");
            TransitionButton back = Build<TransitionButton>("BackButton");
            back.TransitionMode = TransitionMode.Transition;
            back.gameObject.AddComponent<ReplaceTransitionPath>().ThisWindowType = eTransitionSource.SingleCharaSelect;
            CharaListPrefabs(ListWindow, eBaseType.SingleDeckCharaSelect);
            Open(ListWindow);
            Assert.True(game.RunUntil(() => Cells().Length == 2 && !TransitionManager.Instance.IsTransitioning));

            // With the SingleDeckCharaSelect base type, a tap on character 1 organizes the deck
            // directly, with no confirm popup.
            Cell(1).CharaBaseAction();

            Assert.True(game.RunUntil(() => GameObject.Find("Party") != null));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/decks/organize/U0001");
            // user_deck_id is 2, and user_character_ids is two empty places followed by 1: the
            // deck's three slots, with only the edited one set.
            Assert.Equal(new[] { "2", ",,1" }, new[] { post.Fields["user_deck_id"], post.Fields["user_character_ids"] });
            // Passes whether the select screen has been destroyed or is still in its phase-shift
            // state as it leaves.
            Assert.True(Object.FindObjectOfType<SingleCharaSelect>() == null || Object.FindObjectOfType<SingleCharaSelect>().isPhaseShift);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Path of the change-dice window that ChangeDicePrefabs registers.
    /// </summary>
    internal const string ChangeDicePath = "SamplePanels/Main/Party/Window/ChangeDice";

    /// <summary>The change-dice window prefab with its dice list rows and cells, and its back button to the window it was opened from.</summary>
    internal static void ChangeDicePrefabs(eBaseType baseType = eBaseType.DiceSelect)
    {
        // Registers the dice cell and row prefabs, then the window with the five components the
        // change-dice screen uses.
        GameObject cell = Prefab<ListDiceBase>("SamplePanels/Main/Party/Window/DiceBase");
        cell.AddComponent<TransitionButton>();
        cell.AddComponent<Image>();
        Prefab<DiceParam>("SamplePanels/Main/Party/Window/DiceListBase");
        GameObject window = CharaScreens.Prefab(ChangeDicePath, typeof(ShowChangeDiceWindow), typeof(DiceList), typeof(CommonScroll), typeof(ChangeDiceAction), typeof(ChangeDice));
        // This is the child Fill made for a serialized GameObject field named backButton. Find
        // returns null without it, and .gameObject then throws.
        GameObject back = window.transform.Find("backButton").gameObject;
        back.AddComponent<ReplaceTransitionPath>().ThisWindowType = eTransitionSource.ChangeDice;
        // The handler replaces the button's path and then makes its transition itself.
        UnityEventTools.AddPersistentListener(back.AddComponent<Button>().onClick, window.GetComponent<ChangeDice>().OnClickBackButton);
        // Same scroll wiring as the character list: the DiceList gets the CommonScroll and the
        // base type, which is DiceSelect by default.
        Scroll(window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<DiceList>(), "commonScroll", window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<DiceList>(), "baseType", baseType);
    }

    /// <summary>
    /// Matches on the public userDiceId among active cells; First throws InvalidOperationException
    /// when none matches.
    /// </summary>
    internal static ListDiceBase DiceCell(int userDiceId)
    {
        return Object.FindObjectsOfType<ListDiceBase>().First(c => c.gameObject.activeInHierarchy && c.userDiceId == userDiceId);
    }

    /// <summary>
    /// Loads dice 5, 6 and 7 and one deck into DataContainer, then marks deck id 1, slot 1 and die
    /// 5 as the equipped die. Tests call it after BootToHome and before building screens that read
    /// these values.
    /// </summary>
    private static void DeckAndDice(GameHarness game)
    {
        game.SetAnswer("user/dices/all", CharaData.DiceList(CharaData.Dice(5, 1, 1, 0), CharaData.Dice(6, 2, 3, 0), CharaData.Dice(7, 2, 2, 0, 9)));
        game.SetAnswer("user/decks/all", CharaData.Decks(CharaData.DeckLine(1, 2, 0)));
        Run(game, (ok, ng) => Request().GetUserDecks(ok, ng));
        DataContainer.Instance.deckData.selectDeckId = 1;
        DataContainer.Instance.deckData.selectDeckBaseNum = 1;
        DataContainer.Instance.diceListData.equipmentDiceId = 5;
    }

    /// <summary>
    /// Tries to equip die 7 and gets error code 121 back. The connection error popup must open, the
    /// equipped die must stay 5, and the loading panel must not be left loading.
    /// </summary>
    [Fact]
    public void RefusedDieChangeWithCode121OpensTheConnectionErrorAndKeepsTheDecks()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            DeckAndDice(game);
            game.SetAnswer("user/decks/dice", "{\"error_code\":\"121\",\"error_message\":\"not equippable\"}");
            DataContainer.Instance.diceListData.selectDiceId = 7;
            // selectDiceId is set before the confirm popup is built, and one frame passes before
            // the click.
            EquipmentConfirmPopup popup = Build<EquipmentConfirmPopup>("EquipmentConfirmPopup");
            EngineHost.RunFrames(1);
            int gets = game.Server.ReceivedPosts.Count;

            popup.OnclickYESButton();

            // Exists scans every Transform by name, so it finds the popup wherever it was created.
            Assert.True(game.RunUntil(() => Exists("ConnectionErrorPopup")));
            // The refused post still carried udid 7.
            Assert.Equal("7", game.Server.ReceivedPosts.Single(p => p.Path == "user/decks/dice/U0001").Fields["udid"]);
            Assert.Equal(5, DataContainer.Instance.diceListData.equipmentDiceId);
            // The loading panel is found by its LoadingPanel tag; IsLoading false means the error
            // path ended the loading state.
            Assert.False(GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>().IsLoading);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>The party list window (ShowListWindow) with its dice tab only, and the dice detail popup.</summary>
    internal static void DiceListPrefabs()
    {
        // The cell keeps a TransitionButton, an Image and SetListDiceId. The window's scroll and
        // DiceList are wired as for the character list, with base type list.
        GameObject cell = Prefab<ListDiceBase>("SamplePanels/Main/Party/Window/DiceBase");
        cell.AddComponent<TransitionButton>();
        cell.AddComponent<Image>();
        cell.AddComponent<SetListDiceId>();   // a held tile opens the detail
        Prefab<DiceParam>("SamplePanels/Main/Party/Window/DiceListBase");
        GameObject window = CharaScreens.Prefab(ListWindow, typeof(ShowListWindow), typeof(DiceList), typeof(CommonScroll), typeof(TransitionButton));
        Scroll(window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<DiceList>(), "commonScroll", window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<DiceList>(), "baseType", eBaseType.list);
        ShowListWindow show = window.GetComponent<ShowListWindow>();
        // With the character and item lists set to null, the dice list is the window's only list.
        show.charaList = null;
        show.itemList = null;
        GameObject offset = EngineHost.CreateUIObject("ListOffset", window.transform);
        // The shift component is added and wired while its object is inactive. In Unity a
        // component added to an inactive object does not run Awake or OnEnable until the object is
        // activated, so it wakes with showListWindow already set and the item parts cleared.
        offset.SetActive(false);
        show.shiftListWindow = offset.AddComponent<ShiftListWindow>();
        Fill(show.shiftListWindow);
        EngineHost.SetField(show.shiftListWindow, "showListWindow", show);
        // Fill made children for itemScroll and itemNum. They are set back to null so the shift
        // component has no item parts to drive.
        EngineHost.SetField(show.shiftListWindow, "itemScroll", null);
        EngineHost.SetField(show.shiftListWindow, "itemNum", null);
        offset.AddComponent<TouchEvent>();
        offset.SetActive(true);
        // The sort button calls ShowListWindow.OnClickSortButton and the dice tab calls
        // ShiftListWindow.ShiftDiceList. AddPersistentListener stores each call in the onClick
        // event as the inspector would.
        GameObject order = EngineHost.CreateUIObject("OrderSelectButton", window.transform);
        order.AddComponent<TransitionButton>().TransitionMode = TransitionMode.OpenPopup;
        UnityEventTools.AddPersistentListener(order.AddComponent<Button>().onClick, show.OnClickSortButton);
        GameObject diceTab = Child(window.transform, "DiceTabButton", typeof(Image));
        UnityEventTools.AddPersistentListener(diceTab.AddComponent<Button>().onClick, show.shiftListWindow.ShiftDiceList);

        // The detail popup gets one description face with three Text params, a back button that
        // closes the popup, a DiceSelectPopup tied to the detail, and a CloseButton that calls
        // CloseWindow.
        GameObject detail = Prefab<DispDiceDetail>("SamplePanels/Main/Party/Popup/DiceDetailPopup");
        GameObject face = EngineHost.CreateUIObject("Face1", detail.transform);
        for (int j = 0; j < 3; j++) EngineHost.CreateUIObject("Param" + j, face.transform).AddComponent<Text>();
        EngineHost.SetField(detail.GetComponent<DispDiceDetail>(), "descriptionObj", new[] { face });
        ((TransitionButton)Field(detail.GetComponent<DispDiceDetail>(), "backButton")).TransitionMode = TransitionMode.ClosePopup;
        ((TransitionButton)Field(detail.GetComponent<DispDiceDetail>(), "backButton")).ClosePopup = detail;
        DiceSelectPopup select = detail.AddComponent<DiceSelectPopup>();
        EngineHost.SetField(select, "dispDiceDetail", detail.GetComponent<DispDiceDetail>());
        UnityEventTools.AddPersistentListener(Child(detail.transform, "CloseButton", typeof(Button)).GetComponent<Button>().onClick, select.CloseWindow);
        // What was added above belongs to the prefabs too: nothing of it wakes before they open.
        EngineHost.RegisterAsset(ListWindow, window);
        EngineHost.RegisterAsset("SamplePanels/Main/Party/Popup/DiceDetailPopup", detail);
    }

    /// <summary>Levels of the shown dice cells in order, "F" marking a favourite.</summary>
    internal static string[] DiceCells()
    {
        // FindObjectsOfType and GetComponentsInChildren both leave out inactive objects, so only
        // shown rows and cells count, read in sibling order. Unlike the character reader there is
        // no Distinct step, so two rows with the same contents both count.
        return Object.FindObjectsOfType<DiceParam>().OrderBy(r => r.transform.GetSiblingIndex())
            .SelectMany(r => r.GetComponentsInChildren<ListDiceBase>().OrderBy(c => c.transform.GetSiblingIndex()))
            .Select(c => Text(c, "diceLevelParam") + (((GameObject)Field(c, "favoriteImage")).activeSelf ? "F" : "")).ToArray();
    }

    /// <summary>
    /// Opens the dice list sorted by level, switches to favourite order, then favours die 5 from
    /// its detail. Levels 2, 4 and 3 read 4, 3, 2. The post carries udid 5 and flag 1, and the
    /// resorted list starts with die 5 shown as 2F.
    /// </summary>
    [Fact]
    public void DiceListShowsTheSortedDiceAndADiesDetailWhereFavouringItIsPostedAndResorted()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01")));
            game.SetAnswer("user/dices/all", CharaData.DiceList(CharaData.Dice(5, 2, 2, 0), CharaData.Dice(6, 2, 4, 0), CharaData.Dice(7, 2, 3, 0)));
            game.SetAnswer("user/dices/favorite", "{}");
            DiceListPrefabs();
            // The list type and the dice sort are set before Open, because the window reads them
            // when it opens.
            DataContainer.Instance.listWindowData.showListType = eShowListType.dice;
            DataContainer.Instance.windowUpdateData.DiceSortType = WindowUpdateData.eSortType.LEVEL;
            Open(ListWindow);
            Assert.True(game.RunUntil(() => DiceCells().Length == 3 && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal(new[] { "4", "3", "2" }, DiceCells());
            // Favourite order is chosen now, so the redraw after the favourite is posted puts die
            // 5 first.
            DataContainer.Instance.GetComponent<DiceListSorter>().DoSort(WindowUpdateData.eSortType.FAVORITE);

            DiceCell(5).DiceBaseAction();
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispDiceDetail>() != null && !TransitionManager.Instance.IsTransitioning));
            DispDiceDetail detail = Object.FindObjectOfType<DispDiceDetail>();
            Assert.Equal(new[] { "Dice5", "2" }, new[] { Text(detail, "diceName"), Text(detail, "diceLevel") });
            // The favourite toggle is switched on and then committed; the commit posts the flag
            // and closes the detail.
            detail.OnClickFavoriteState(true);
            detail.ChangeFavoriteStateAndTransition(0);

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispDiceDetail>() == null));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/dices/favorite/U0001");
            Assert.Equal(new[] { "5", "1" }, new[] { post.Fields["udid"], post.Fields["flag"] });
            Assert.Equal("2F", DiceCells()[0]);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>The item list window (ShowItemListWindow) at path with its rows and cells.</summary>
    internal static GameObject ItemListPrefabs(string path, eBaseType baseType, params System.Type[] more)
    {
        // The cell gets a TransitionButton and the row an ItemParam for the reader to find. The
        // window's components are the four listed plus any passed in more, and its scroll and base
        // type are wired as for the other lists.
        GameObject cell = Prefab<ListItemBase>("SamplePanels/Main/Party/Window/ItemBase");
        cell.AddComponent<TransitionButton>();
        cell.AddComponent<SetListItemId>();   // a held tile of the sell list opens the detail
        Prefab<ItemParam>("SamplePanels/Main/Party/Window/ItemListBase");
        GameObject window = CharaScreens.Prefab(path, new[] { typeof(ShowItemListWindow), typeof(ItemList), typeof(CommonScroll), typeof(MultipleSelectClear) }.Concat(more).ToArray());
        Scroll(window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<ItemList>(), "commonScroll", window.GetComponent<CommonScroll>());
        EngineHost.SetField(window.GetComponent<ItemList>(), "baseType", baseType);
        return window;
    }

    /// <summary>
    /// Matches on the cell's itemIdParam text against the id in decimal. Inactive cells are
    /// skipped, and no match throws InvalidOperationException.
    /// </summary>
    internal static ListItemBase ItemCell(int userItemId)
    {
        return Object.FindObjectsOfType<ListItemBase>().First(c => c.gameObject.activeInHierarchy && Text(c, "itemIdParam") == userItemId.ToString());
    }

    /// <summary>Count of each shown item cell in order, "L" marking a lock.</summary>
    internal static string[] ItemCells()
    {
        // As with the dice reader, only active rows and cells count, in sibling order. Here
        // favoriteImage is an Image field, so its object's activity gives the L.
        return Object.FindObjectsOfType<ItemParam>().OrderBy(r => r.transform.GetSiblingIndex())
            .SelectMany(r => r.GetComponentsInChildren<ListItemBase>().OrderBy(c => c.transform.GetSiblingIndex()))
            .Select(c => Text(c, "itemCountParam") + (((Image)Field(c, "favoriteImage")).gameObject.activeSelf ? "L" : "")).ToArray();
    }

    /// <summary>
    /// Sells from the item sell window. Item 2 (one held, locked) is not picked by its tap, and
    /// item 1 (three held) is tapped twice to pick two of them for a total of 100. The post carries
    /// uiids 1 and uics 2. After the reload item 1 shows 1 left and item 2 still shows 1L.
    /// </summary>
    [Fact]
    public void SellingItemsSendsTheUnlockedPicksWithTheirCountsAndRedrawsTheList()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            HeaderPanel.Open(game);
            // As the assertions read it, the third argument is the count shown and a 1 in the
            // fourth is the lock mark.
            game.SetAnswer("user/items/all", CharaData.ItemList(CharaData.Item(1, 2, 3, 0), CharaData.Item(2, 2, 1, 1)));
            game.SetAnswer("user/items/sell", "{\"before_coin\":1200,\"after_coin\":1300}");
            GameObject window = ItemListPrefabs("SamplePanels/Main/Party/Window/SellItemWindow", eBaseType.Sell, typeof(SellButtonStateSwitching));
            // The window's sellButtonTransition, a child Fill made, is pointed at the sell popup.
            SetPath((TransitionButton)Field(window.GetComponent<ShowItemListWindow>(), "sellButtonTransition"), "SamplePanels/Main/Party/Popup/SellItemPopup");
            // The prefab for a sold item's entry in the popup: an image under ImageMask and a
            // count text.
            GameObject sellBase = CharaScreens.Prefab("SamplePanels/Main/Party/Popup/SellItemBase");
            EngineHost.CreateUIObject("ItemImage", EngineHost.CreateUIObject("ImageMask", sellBase.transform).transform).AddComponent<Image>();
            EngineHost.CreateUIObject("ItemCountParam", sellBase.transform).AddComponent<Text>();
            ClosingPopup<SellItem>("SamplePanels/Main/Party/Popup/SellItemPopup");
            // The item detail popup is registered without a use button.
            EngineHost.SetField(Prefab<DispItemDetail>("SamplePanels/Main/Party/Popup/ItemDetailPopup").GetComponent<DispItemDetail>(), "useButton", null);
            Open("SamplePanels/Main/Party/Window/SellItemWindow");
            Assert.True(game.RunUntil(() => ItemCells().Length == 2 && !TransitionManager.Instance.IsTransitioning));
            // Read on the reload after the sale, this answer leaves item 1 with one in stock.
            game.SetAnswer("user/items/all", CharaData.ItemList(CharaData.Item(1, 2, 1, 0), CharaData.Item(2, 2, 1, 1)));

            ItemCell(2).ItemBaseAction();
            ItemCell(1).ItemBaseAction();
            ItemCell(1).ItemBaseAction();
            // Two picks of item 1 make a total price of 100.
            Assert.Equal(100, DataContainer.Instance.listWindowData.totalPrice);
            Object.FindObjectOfType<ShowItemListWindow>().OnClickSellButton();
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SellItem>() != null && !TransitionManager.Instance.IsTransitioning));
            Object.FindObjectOfType<SellItem>().SellItemRun();

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SellItem>() == null));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/items/sell/U0001");
            Assert.Equal(new[] { "1", "2" }, new[] { post.Fields["uiids"], post.Fields["uics"] });
            Assert.Equal(new[] { "1", "1L" }, ItemCells());

            // Holding an item shows its detail and leaves it unpicked.
            PointerEventData finger = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) };
            ItemCell(1).OnPointerDown(finger);
            // The pointer stays down for 1.2 seconds between down and up.
            EngineHost.RunSeconds(1.2f);
            ItemCell(1).OnPointerUp(finger);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispItemDetail>() != null && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal(new[] { "Item1", "1" }, new[] { Text(Object.FindObjectOfType<DispItemDetail>(), "itemName"), Text(Object.FindObjectOfType<DispItemDetail>(), "itemCount") });
            // The hold did not mark the cell for selling.
            Assert.False(((GameObject)Field(ItemCell(1), "sellMark")).activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Opens a 40-item list, scrolls it by dragging, then opens item 30's detail and locks it. The
    /// post carries uiids 30 and flags 1, and the list is redrawn at the same scroll position with
    /// 30 marked L.
    /// </summary>
    [Fact]
    public void LockingAnItemFromItsDetailPostsTheFlagAndMarksItInTheList()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // 40 items (count = id) fill 10 rows of four, more than the list's 6 row panels.
            game.SetAnswer("user/items/all", CharaData.ItemList(Enumerable.Range(1, 40).Select(i => CharaData.Item(i, 2, i, 0)).ToArray()));
            game.SetAnswer("user/items/lock", "{}");
            GameObject window = ItemListPrefabs("SamplePanels/Main/Party/Window/ItemListWindow", eBaseType.list);
            // The window gets a ScrollRect over the CommonScroll's content, and the CommonScroll
            // gets that ScrollRect, so a drag moves the content that the scroll lays out.
            ScrollRect scrollRect = window.AddComponent<ScrollRect>();
            scrollRect.content = (RectTransform)Field(window.GetComponent<CommonScroll>(), "contentRectTransform");
            EngineHost.SetField(window.GetComponent<CommonScroll>(), "commonScrollRect", scrollRect);
            GameObject detail = Prefab<DispItemDetail>("SamplePanels/Main/Party/Popup/ItemSelectPopup");
            // The detail popup has no use button, and its back button closes it.
            EngineHost.SetField(detail.GetComponent<DispItemDetail>(), "useButton", null);
            ((TransitionButton)Field(detail.GetComponent<DispItemDetail>(), "backButton")).TransitionMode = TransitionMode.ClosePopup;
            ((TransitionButton)Field(detail.GetComponent<DispItemDetail>(), "backButton")).ClosePopup = detail;
            Open("SamplePanels/Main/Party/Window/ItemListWindow");
            // Six row panels of four cells show 24 cells, items 1 to 24.
            Assert.True(game.RunUntil(() => ItemCells().Length == 24 && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal(Enumerable.Range(1, 24).Select(i => i.ToString()), ItemCells());

            // Drag the list up by two and a half rows (100 each), hold, and let go: the panels show rows 2 to 7.
            ScrollRect shownScroll = Object.FindObjectOfType<ItemList>().GetComponent<ScrollRect>();
            PointerEventData finger = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) };
            shownScroll.OnBeginDrag(finger);
            finger.position = new Vector2(100, 350);
            shownScroll.OnDrag(finger);
            EngineHost.RunSeconds(1f);
            shownScroll.OnEndDrag(finger);
            EngineHost.RunSeconds(0.5f);
            // Rows 2 to 7 hold items 9 to 32; Range(9, 24) starts at 9 and yields 24 values.
            Assert.Equal(Enumerable.Range(9, 24).Select(i => i.ToString()), ItemCells());

            // Item 30 sits in row 7, the last shown panel, which holds items 29 to 32.
            ItemCell(30).ItemBaseAction();
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispItemDetail>() != null && !TransitionManager.Instance.IsTransitioning));
            DispItemDetail shown = Object.FindObjectOfType<DispItemDetail>();
            Assert.Equal(new[] { "Item30", "30" }, new[] { Text(shown, "itemName"), Text(shown, "itemCount") });
            // The lock is switched on and then committed; the commit posts the flag and closes the
            // detail.
            shown.OnClickLockState(true);
            shown.ChangeLockStateAndTransition(0);

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispItemDetail>() == null));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/items/lock/U0001");
            Assert.Equal(new[] { "30", "1" }, new[] { post.Fields["uiids"], post.Fields["flags"] });
            // Redrawn at the same scroll position, item 30 marked.
            Assert.Equal(Enumerable.Range(9, 24).Select(i => i == 30 ? "30L" : i.ToString()), ItemCells());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Path of the ability board screen. The test also loads it back with Resources.Load to wire
    /// the level-up status transition.
    /// </summary>
    internal const string BoardPath = "SamplePanels/Main/AbilityBoard/AbilityBoard";

    /// <summary>The ability board screen with its square, effect and line prefabs, and the level-up popup.</summary>
    internal static void AbilityBoardPrefabs()
    {
        // Registers the square prefab, with AbilityBoardMass and a Toggle on a child named Object,
        // the square effect prefab, the line prefab and the board. The learned and release effects
        // start inactive, and the release effect holds two particle systems.
        GameObject mass = CharaScreens.Prefab("SamplePanels/Main/AbilityBoard/MassObject");
        GameObject massObject = EngineHost.CreateUIObject("Object", mass.transform);
        massObject.AddComponent<AbilityBoardMass>();
        massObject.AddComponent<Toggle>();
        GameObject effect = CharaScreens.Prefab("SamplePanels/Main/AbilityBoard/Effect/MassObjectEffect");
        GameObject sprite = EngineHost.CreateUIObject("MassSprite", effect.transform);
        sprite.AddComponent<SpriteRenderer>();
        EngineHost.CreateUIObject("SelectImage", sprite.transform);
        EngineHost.CreateUIObject("MassLearnedEffect", effect.transform).SetActive(false);
        GameObject release = EngineHost.CreateUIObject("MassReleaseEffect", effect.transform);
        EngineHost.CreateUIObject("ParticleSystem", release.transform).AddComponent<ParticleSystem>();
        EngineHost.CreateUIObject("MassReleaseEffect", release.transform).AddComponent<ParticleSystem>();
        release.SetActive(false);
        GameObject line = CharaScreens.Prefab("SamplePanels/Main/AbilityBoard/LineObject");
        EngineHost.CreateUIObject("Object", line.transform).AddComponent<SpriteRenderer>();
        GameObject board = Prefab<AbilityBoardTopDisp>(BoardPath);
        // massBase, a child Fill made, gets a ToggleGroup with allowSwitchOff, so every square may
        // be off at once.
        AbilityBoardTopDisp top = board.GetComponent<AbilityBoardTopDisp>();
        ((GameObject)Field(top, "massBase")).AddComponent<ToggleGroup>().allowSwitchOff = true;
        // Each of the board's six square sprite lists holds three null entries, and the level-up
        // popup's massSprites holds six.
        foreach (string sprites in new[] { "massListSkill", "massListHitPoint", "massListAttack", "massListDefence", "massListHeal", "massListAgility" })
            EngineHost.SetField(top, sprites, new Sprite[3]);
        // The level-up button's transition opens the level-up popup, and the popup's OK transition
        // closes it again.
        SetPath((TransitionButton)Field(top, "levelUpTransition"), "SamplePanels/Main/AbilityBoard/Popup/LevelUpPopUp");
        GameObject popup = Prefab<LevelUpPopUpDisp>("SamplePanels/Main/AbilityBoard/Popup/LevelUpPopUp");
        EngineHost.SetField(popup.GetComponent<LevelUpPopUpDisp>(), "massSprites", new Sprite[6]);
        TransitionButton ok = (TransitionButton)Field(popup.GetComponent<LevelUpPopUpDisp>(), "okTransition");
        ok.TransitionMode = TransitionMode.ClosePopup;
        ok.ClosePopup = popup;
    }

    /// <summary>
    /// Returns the Toggle of the square with the given massIndex. Setting isOn fires
    /// onValueChanged, which the test links to the square's own handler.
    /// </summary>
    private static Toggle Square(int index)
    {
        return Object.FindObjectsOfType<AbilityBoardMass>().First(m => m.massIndex == index).GetComponent<Toggle>();
    }

    /// <summary>
    /// Opens the board for character 3 with 25 stones, picks squares 1 and 2 for 20 stones, and
    /// opens them. The post carries the two ability ids, 5 stones remain, the character reaches
    /// level 6, square 1 locks as learned, and the level-up status screen draws both charts.
    /// </summary>
    [Fact]
    public void AbilityBoardOpensTheChosenSquaresWithStonesAndPostsTheirIds()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // The board answer gives the 25 stones the stone text shows. The character answer
            // gives level 5, and the open answer gives level 6.
            game.SetAnswer("user/abilityboards/get", CharaData.Abilityboard(25, 3));
            game.SetAnswer("user/characters/get", "{\"user_character\":" + CharaData.UserChara(3, 5, 0) + "}");
            // The two squares (attack and defence) gave 750 and 1500; the values after hold the gains.
            string after = CharaData.UserChara(3, 6, 0).Replace("\"hitpoint\":\"100\",\"attack\":\"20\",\"defense\":\"10\",\"heal\":\"5\",\"agility\":\"7\"", "\"hitpoint\":\"15000\",\"attack\":\"3750\",\"defense\":\"3600\",\"heal\":\"1950\",\"agility\":\"7500\"");
            // opened_abilities lists types 2 and 3 with 750 and 1500. The front chart below
            // subtracts these from attack and defence.
            game.SetAnswer("user/abilityboards/open", "{\"ability_stone\":5,\"abilityboard_round\":1,\"after_user_character\":" + after
                + ",\"opened_abilities\":[{\"ability_type_id\":\"2\",\"ability_name\":\"Up1\",\"up_ability_point\":\"750\"},{\"ability_type_id\":\"3\",\"ability_name\":\"Up2\",\"up_ability_point\":\"1500\"}]}");
            AbilityBoardPrefabs();
            // The level-up status screen that the board opens once the squares' effects end.
            const string levelUpStatusPath = "SamplePanels/Main/AbilityBoard/Window/LevelUpCharacterStatus";
            // The registered board prefab is loaded back through Resources.Load, and its
            // levelUpStatusTransition is pointed at the status screen.
            SetPath((TransitionButton)Field(((GameObject)Resources.Load(BoardPath)).GetComponent<AbilityBoardTopDisp>(), "levelUpStatusTransition"), levelUpStatusPath);
            // LevelUpCharacterStatus holds the CharacterStatusDisp. The display has no voice
            // object, and its lock object gets a Toggle.
            GameObject levelUpStatus = CharaScreens.Prefab(levelUpStatusPath, typeof(LevelUpCharacterStatus), typeof(CharacterStatusDisp), typeof(TransitionAnimation), typeof(Animation));
            EngineHost.SetField(levelUpStatus.GetComponent<LevelUpCharacterStatus>(), "charaStatusDisp", levelUpStatus.GetComponent<CharacterStatusDisp>());
            EngineHost.SetField(levelUpStatus.GetComponent<CharacterStatusDisp>(), "VoiceObject", null);
            ((GameObject)Field(levelUpStatus.GetComponent<CharacterStatusDisp>(), "lockStateObject")).AddComponent<Toggle>();
            SoundSources();
            // The board shows the character whose id is set here.
            DataContainer.Instance.abilityBoardTransitionData.selectCharacterId = 3;
            Open(BoardPath);
            // The board is ready once all 17 squares are drawn and the transition is over.
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<AbilityBoardMass>().Length == 17 && !TransitionManager.Instance.IsTransitioning));
            AbilityBoardTopDisp board = Object.FindObjectOfType<AbilityBoardTopDisp>();
            // The square prefab's inspector-wired toggle event.
            foreach (AbilityBoardMass mass in Object.FindObjectsOfType<AbilityBoardMass>()) mass.GetComponent<Toggle>().onValueChanged.AddListener(mass.OnChangeMassSelect);
            Assert.Equal(new[] { "Chara3", "25" }, new[] { Text(board, "charaNameText"), Text(board, "currentStoneText") });
            // Ring one opens after the learned centre; ring two waits for all of ring one.
            Assert.Equal(new[] { false, true, false }, new[] { Square(0).interactable, Square(1).interactable, Square(9).interactable });

            // Squares 1 and 2 together need 20 stones, within the 25 held, so level-up turns on.
            // Adding square 3 turns it off, and removing it again restores the two-square pick.
            Square(1).isOn = true;
            Square(2).isOn = true;
            Assert.Equal("20", Text(board, "needStoneText"));
            Assert.True(((Button)Field(board, "levelUpButton")).interactable);
            Square(3).isOn = true;
            Assert.False(((Button)Field(board, "levelUpButton")).interactable);
            Square(3).isOn = false;
            board.OnClickLevelUpButton();
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<LevelUpPopUpDisp>() != null && !TransitionManager.Instance.IsTransitioning));
            // The popup's stone count shows the same 20 the board asked for.
            Assert.Equal("×20個", Text(Object.FindObjectOfType<LevelUpPopUpDisp>(), "abilityStoneCountText"));
            Object.FindObjectOfType<LevelUpPopUpDisp>().OnClickOK();

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<LevelUpPopUpDisp>() == null));
            // uaaids joins the opened squares' ability ids with a comma: 501 and 502.
            Assert.Equal("501,502", game.Server.ReceivedPosts.Single(p => p.Path == "user/abilityboards/open/U0001").Fields["uaaids"]);
            // 5 stones remain, as the open answer's ability_stone gives.
            Assert.Equal(5, DataContainer.Instance.userData.AbilityStone);
            Assert.Equal(6, DataContainer.Instance.abilityboardData.abilityUserCharacter.level);
            // abilities[2] learned and blockPanel inactive together show that the opening has
            // finished.
            Assert.True(game.RunUntil(() => DataContainer.Instance.abilityboardData.abilityboard.abilities[2].learnedFlag == "1" && !((GameObject)Field(board, "blockPanel")).activeSelf));
            Assert.False(Square(1).interactable);
            // The status screen's gains chart, behind, reaches the values; the character's chart, in front, the values less the gains.
            Assert.True(game.RunUntil(() => GameObject.Find("UpStatusChart") != null && !TransitionManager.Instance.IsTransitioning));
            Assert.NotNull(Object.FindObjectOfType<LevelUpCharacterStatus>());
            // With limits of 30000 and 7500 and a full radius of 180, hit points 15000 give 90 at
            // the top. Attack 3750 is 0.5, which is 90 at 72 degrees clockwise, (85.6, 27.8).
            // Defence 3600 is 0.48, which is 86.4 at 144 degrees, (50.8, -69.9).
            Assert.Equal(new[] { (0d, 90d), (85.6, 27.8), (50.8, -69.9), (-27.5, -37.9), (-171.2, 55.6) }, ChartPoints(GameObject.Find("UpStatusChart").GetComponent<MeshFilter>()));
            // Less the gains, attack is 3000, which is 0.4, 72 at 72 degrees, (68.5, 22.2).
            // Defence is 2100, which is 0.28, 50.4 at 144 degrees, (29.6, -40.8). Heal and agility
            // are unchanged.
            Assert.Equal(new[] { (0d, 90d), (68.5, 22.2), (29.6, -40.8), (-27.5, -37.9), (-171.2, 55.6) }, ChartPoints(GameObject.Find("StatusChart").GetComponent<MeshFilter>()));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>The character list whose cells open a character's status screen, the header and the status screen prefab.</summary>
    internal static CharacterStatusDisp CharaStatusPrefabs()
    {
        // Uses the character list window, then gives its cell prefab a two-entry PathList and a
        // RegistTransitionSource that records ListWindow as the source of CharaStatus, so a tap
        // opens the status screen with its way back known.
        CharaListPrefabs();
        ListCharaBase cellPrefab = ((GameObject)Resources.Load("SamplePanels/Main/Party/Window/CharaBase")).GetComponent<ListCharaBase>();
        cellPrefab.GetComponent<TransitionButton>().PathList = new System.Collections.Generic.List<string> { "", "" };
        RegistTransitionSource regist = cellPrefab.gameObject.AddComponent<RegistTransitionSource>();
        regist.thisWindowType = eTransitionSource.ListWindow;
        regist.nextWindowType = eTransitionSource.CharaStatus;
        EngineHost.SetField(cellPrefab, "registTransitionSource", regist);
        // Registers the header prefab and the status screen prefab. The voice object gets a filled
        // VoicePlay and the lock object a Toggle.
        CharaScreens.Prefab("SamplePanels/Main/Header");
        GameObject statusPrefab = CharaScreens.Prefab("SamplePanels/Main/Party/WIndow/CharaStatus", typeof(Animation), typeof(CharaStatusDisp), typeof(CharacterStatusDisp), typeof(TransitionAnimation));
        Fill(((GameObject)Field(statusPrefab.GetComponent<CharacterStatusDisp>(), "VoiceObject")).AddComponent<VoicePlay>());
        ((GameObject)Field(statusPrefab.GetComponent<CharacterStatusDisp>(), "lockStateObject")).AddComponent<Toggle>();
        return statusPrefab.GetComponent<CharacterStatusDisp>();
    }

    /// <summary>
    /// Taps character 3 in the list and checks the status screen: the name, level 7 from the detail
    /// answer rather than the list's 5, the job, the first skill, the chart at the chart object's
    /// place, the lock toggle on, ListWindow recorded as the source, and the character's voice
    /// playing.
    /// </summary>
    [Fact]
    public void TappingAListedCharacterOpensItsStatusScreenWithTheServersDetailAndChart()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // The chart's limits are 30000 hit points and 7500 of the others: half, full, half, none, full.
            const string stats = "\"hitpoint\":\"100\",\"attack\":\"20\",\"defense\":\"10\",\"heal\":\"5\",\"agility\":\"7\"";
            const string chart = "\"hitpoint\":\"15000\",\"attack\":\"7500\",\"defense\":\"3750\",\"heal\":\"0\",\"agility\":\"7500\"";
            // Replace swaps the default stats in both answers. The detail answer also gets a voice
            // path, an actor name and one learned skill.
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(3, 5, 2, 1, "2020-01-01")).Replace(stats, chart));
            game.SetAnswer("user/characters/get", "{\"user_character\":" + CharaData.UserChara(3, 7, 1).Replace(stats, chart).Replace("\"sound4\":\"\",\"character_voice\":\"\"", "\"sound4\":\"Voice/c3\",\"character_voice\":\"Rin\"").Replace("\"description\"", "\"skills\":[{\"id\":\"1\",\"name\":\"Guard\",\"description\":\"\",\"secret_flag\":\"0\",\"learned_flag\":\"1\"}],\"description\"") + "}");
            CharaStatusPrefabs();
            Open(ListWindow);
            Assert.True(game.RunUntil(() => Cells().Length == 1 && !TransitionManager.Instance.IsTransitioning));

            Cell(3).CharaBaseAction();

            // The first MeshFilter found is taken as the chart.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<MeshFilter>() != null && !TransitionManager.Instance.IsTransitioning));
            CharacterStatusDisp status = Object.FindObjectOfType<CharacterStatusDisp>();
            Assert.Equal(new[] { "Chara3", "Lv.7", "Knight", "Guard" }, new[] { Text(status, "characterNameText"), Text(status, "characterLevelText"), Text(status, "jobNameText"), Text(status, "skill1NameText") });
            // The chart sits at the place of the screen's chart object, just before it; its points go clockwise from the top.
            GameObject place = (GameObject)Field(status, "statusChartObject");
            MeshFilter drawn = Object.FindObjectOfType<MeshFilter>();
            // The drawn chart shares the chart object's parent and sits one unit lower on z.
            Assert.Equal((place.transform.parent, place.transform.localPosition + new Vector3(0, 0, -1)), (drawn.transform.parent, drawn.transform.localPosition));
            // Half, full, half, none and full give radii 90, 180, 90, 0 and 180 at 0, 72, 144, 216
            // and 288 degrees clockwise. For example, attack at 72 degrees is (180 sin 72, 180 cos
            // 72), which is (171.2, 55.6).
            Assert.Equal(new[] { (0d, 90d), (171.2, 55.6), (52.9, -72.8), (0d, 0d), (-171.2, 55.6) }, ChartPoints(drawn));
            // The list and detail answers both set the lock, and the toggle shows it.
            Assert.True(((GameObject)Field(status, "lockStateObject")).GetComponent<Toggle>().isOn);
            Assert.Equal(eTransitionSource.ListWindow, TransitionSource.Instance.GetTransitionSource(eTransitionSource.CharaStatus));
            // The character's voice plays once the screen is in, its actor named.
            Assert.Equal("Rin", Text(((GameObject)Field(status, "VoiceObject")).GetComponent<VoicePlay>(), "VoiceActerNameText"));
            // Playback is checked by the voice path from the detail answer.
            Assert.True(game.RunUntil(() => AudioManager.Instance.IsVoicePlaying("Voice/c3")));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Path of the party deck screen.
    /// </summary>
    private const string DeckPath = "SamplePanels/Main/Party/Window/PartyDeck";

    /// <summary>First slot's user character id on each of the three deck prefabs, left to right.</summary>
    private static string[] DeckStrip()
    {
        // The first three deck objects are the strip's previous, current and next decks. The
        // reader takes each one's first-slot character id text.
        return Object.FindObjectOfType<DispDeckData>().decks.Take(3).Select(d => d.transform.Find("DeckBase1/CharaButton/CharaIdParam").GetComponent<Text>().text).ToArray();
    }

    /// <summary>
    /// Five decks whose first slots hold 11 to 15. At index 0 the strip shows 15, 11, 12, wrapping
    /// round the start. LeftShift moves to index 4 (14, 15, 11), and RightShift comes back to 0,
    /// wrapping round the end.
    /// </summary>
    [Fact]
    public void DeckScreenShowsTheChosenDeckBetweenItsNeighboursAndShiftsRoundTheEnds()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            game.SetAnswer("user/decks/all", CharaData.Decks(CharaData.DeckLine(11, 0, 0), CharaData.DeckLine(12, 0, 0), CharaData.DeckLine(13, 0, 0), CharaData.DeckLine(14, 0, 0), CharaData.DeckLine(15, 0, 0)));
            // DeckPrefabs builds the party deck screen, with its strip at
            // PartyDeckMask/PartyDeckList.
            DeckPrefabs(DeckPath, eShowDeckType.party, "PartyDeckMask/PartyDeckList");
            DataContainer.Instance.deckData.SelectDeckNum = 0;
            Open(DeckPath);
            // decks is filled once the answer arrives, so the test waits for it as well as for the
            // screen.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispDeckData>() != null && Object.FindObjectOfType<DispDeckData>().decks != null && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal(new[] { "15", "11", "12" }, DeckStrip());
            ShiftDeckList shift = Object.FindObjectOfType<ShiftDeckList>();

            shift.LeftShift();
            // The shift is done when SelectDeckNum changes; one more frame lets the strip redraw.
            Assert.True(game.RunUntil(() => DataContainer.Instance.deckData.SelectDeckNum == 4));
            EngineHost.RunFrames(1);
            Assert.Equal(new[] { "14", "15", "11" }, DeckStrip());
            // The page title numbers decks from one, so index 4 shows the number 5.
            Assert.Equal("デッキ5", shift.transform.Find("PageTitle/Text").GetComponent<Text>().text);
            shift.RightShift();
            Assert.True(game.RunUntil(() => DataContainer.Instance.deckData.SelectDeckNum == 0));
            EngineHost.RunFrames(1);

            Assert.Equal(new[] { "15", "11", "12" }, DeckStrip());
            // After coming back, the selected deck id is 1 and LastUseDeckNum stores index 0.
            Assert.Equal(1, DataContainer.Instance.deckData.selectDeckId);
            Assert.Equal(0, PlayerPrefs.GetInt("LastUseDeckNum"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Two refusals. With 26 stamina and 30 sapphires only the maximum notice shows. With 25
    /// stamina and no sapphires the yes button shows, and pressing it goes to the sapphire shop.
    /// Neither case posts a recovery.
    /// </summary>
    [Theory]
    [InlineData(26, 30, "notice")]   // above the maximum: only the notice and its OK button
    [InlineData(25, 0, "shop")]      // no sapphires: off to the sapphire shop, nothing posted
    public void StaminaRecoveryIsRefusedAboveTheMaximumOrWithoutSapphires(int stamina, int sapphire, string expected)
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            DataContainer.Instance.userData.Stamina = stamina;
            DataContainer.Instance.userData.Sapphire = sapphire;
            // The shop prefab is registered, and buySapphireTransition is pointed at it before the
            // popup first activates.
            CharaScreens.Prefab("SamplePanels/Main/Header/Popup/SapphireShop");
            RecoveryStaminaConfirmPopup popup = Build<RecoveryStaminaConfirmPopup>("RecoveryStaminaConfirmPopup", null,
                p => SetPath((TransitionButton)Field(p, "buySapphireTransition"), "SamplePanels/Main/Header/Popup/SapphireShop"));
            EngineHost.RunFrames(1);
            // After a frame, exactly one of the two buttons is active, depending on stamina.
            bool notice = ((GameObject)Field(popup, "maxStaminaOKButton")).activeSelf;
            Assert.Equal(expected == "notice", notice);
            Assert.Equal(!notice, ((GameObject)Field(popup, "yesButton")).activeSelf);

            if (!notice) popup.OnClickRecovStamina();

            // 120 bounds the wait. In the notice case the shop never appears, so RunUntil must
            // return false.
            Assert.Equal(expected == "shop", game.RunUntil(() => GameObject.Find("SapphireShop") != null, 120));
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("user/stamina/recover"));
        }
    }

    /// <summary>
    /// Picks both characters in the sell window and checks 2 picked for 30 coins. It then clears
    /// the picks and checks that every flag is false, both labels read 0, the sell button is off
    /// and no active cell is selected.
    /// </summary>
    [Fact]
    public void ClearingTheSellPicksUnmarksEveryCharacterAndDisablesSelling()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01"), CharaData.Chara(2, 9, 2, 0, "2020-01-02")));
            GameObject window = CharaListPrefabs("SamplePanels/Main/Party/Window/SellCharaWindow", eBaseType.Sell, typeof(SellButtonStateSwitching));
            EngineHost.SetField(window.GetComponent<SellButtonStateSwitching>(), "isChara", true);
            Open("SamplePanels/Main/Party/Window/SellCharaWindow");
            Assert.True(game.RunUntil(() => Cells().Length == 2 && !TransitionManager.Instance.IsTransitioning));
            Cell(1).CharaBaseAction();
            Cell(2).CharaBaseAction();
            SellButtonStateSwitching buttons = Object.FindObjectOfType<SellButtonStateSwitching>();
            Assert.Equal(new[] { "2", "30" }, new[] { Text(buttons, "selectedNum"), Text(buttons, "sellCoinParam") });

            Object.FindObjectOfType<ShowCharaListWindow>().OnClickMultipleSelectClearButton();

            // isSelected holds one flag per listed character, and both are false.
            Assert.Equal(new[] { false, false }, DataContainer.Instance.listWindowData.isSelected);
            Assert.Equal(new[] { "0", "0" }, new[] { Text(buttons, "selectedNum"), Text(buttons, "sellCoinParam") });
            Assert.False(((Button)Field(buttons, "sellButton")).interactable);
            Assert.All(Object.FindObjectsOfType<ListCharaBase>().Where(c => c.gameObject.activeInHierarchy), c => Assert.False(c.isSelect));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
