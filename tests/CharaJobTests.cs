/*
 * Drives the chara area's jobs through their own screens' buttons inside a GameHarness whose fake
 * server replies with answers preset by SetAnswer. Each test first builds the screen prefabs and
 * wires their clicks as persistent listeners, the way the inspector would. It then navigates with
 * transition buttons, running frames until a condition holds and no transition is running before
 * each next click. Assertions read the posts the fake server received, the texts and sprites
 * shown, and check that EngineHost recorded no exceptions. The small helpers here do taps, wiring,
 * menu transitions and source-path registration; the other helpers come in through the static
 * imports.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static CharaScreens;
using static CharaTests;

/// <summary>The chara area's jobs driven from their screens' own buttons: locking, the deck line-up, rebirth, using an item.</summary>
public class CharaJobTests
{
    /// <summary>A finger's tap on a list tile: down and up on the same spot.</summary>
    private static void Tap(InputTouchBase tile)
    {
        // Both calls get the same event object, so down and up happen at one position.
        PointerEventData e = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) };
        tile.OnPointerDown(e);
        tile.OnPointerUp(e);
    }

    /// <summary>A button on the prefab whose inspector-wired click calls handler.</summary>
    private static GameObject Wire(GameObject button, UnityEngine.Events.UnityAction handler)
    {
        // AddPersistentListener stores the handler the way an inspector-wired listener is stored,
        // so copies made from the prefab keep it; a runtime AddListener would not carry over. The
        // existing Button is reused, and one is added only if there is none. The method returns
        // the button so callers can chain GetComponent.
        UnityEventTools.AddPersistentListener((button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick, handler);
        return button;
    }

    /// <summary>Goes to the window at path with the footer and header, as the home screen's menu buttons do.</summary>
    private static void GoTo(string path)
    {
        // The path list is footer, header, then target. Callers wait for IsTransitioning to turn
        // false before using the new window.
        TransitionButton button = EngineHost.CreateUIObject("MenuButton").AddComponent<TransitionButton>();
        button.PathList = new List<string> { "SamplePanels/Main/Footer", HeaderPanel.Path, path };
        button.TransitionMode = TransitionMode.Transition;
        button.DoTransition();
    }

    /// <summary>Adds the scene's path list that opens window (TransitionSource's sourcePathList).</summary>
    private static void SourcePath(eTransitionSource window, string path)
    {
        // Reads the private sourcePathList of the TransitionSource singleton by reflection. The
        // field holds a reference type, so adding to the returned list changes the singleton's own
        // list.
        var list = (List<TransitionSource.SourcePath>)typeof(TransitionSource).GetField("sourcePathList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(TransitionSource.Instance);
        // The lock test's back button (ReplaceTransitionPath for CharaStatus) returns through this
        // entry for the list window.
        list.Add(new TransitionSource.SourcePath { windowType = window, pathList = new List<string> { "SamplePanels/Main/Footer", HeaderPanel.Path, path } });
    }

    /// <summary>Home, with the list holding character 3 (level 5, unlocked) and the status screen's prefabs.</summary>
    private static CharacterStatusDisp StatusPrefab(GameHarness game)
    {
        // Answers are set after booting but before anything loads them. The list shows one
        // character with id 3, level 5, potential 2 and lock 0.
        BootToHome(game);
        game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(3, 5, 2, 0, "2020-01-01")));
        // The detail answer says level 7, while the list cell shows the list's level 5.
        game.SetAnswer("user/characters/get", "{\"user_character\":" + CharaData.UserChara(3, 7, 0) + "}");
        return CharaStatusPrefabs();
    }

    /// <summary>The character list from the menu, then character 3's status screen by a tap on its tile.</summary>
    private static CharacterStatusDisp ToStatusScreen(GameHarness game)
    {
        GoTo(ListWindow);
        // Exactly one cell must be shown and the transition must be over; its text "5" comes from
        // the list answer's level.
        Assert.True(game.RunUntil(() => Cells().Length == 1 && !TransitionManager.Instance.IsTransitioning));
        Assert.Equal(new[] { "5" }, Cells());
        // Tapping the tile opens the status screen. The wait then requires the screen to exist and
        // the transition to be done before it is used.
        Tap(Cell(3));
        Assert.True(game.RunUntil(() => Object.FindObjectOfType<CharacterStatusDisp>() != null && !TransitionManager.Instance.IsTransitioning));
        return Object.FindObjectOfType<CharacterStatusDisp>();
    }

    /// <summary>
    /// The lock state is flipped on the status screen, the back button is pressed, then the lock
    /// post and the list cell's locked text are checked.
    /// </summary>
    [Fact]
    public void FlippingTheStatusScreensLockAndGoingBackPostsTheLockAndShowsItInTheList()
    {
        using (GameHarness game = new GameHarness())
        {
            CharacterStatusDisp statusPrefab = StatusPrefab(game);
            // The lock post is answered with an empty object.
            game.SetAnswer("user/characters/lock", "{}");
            // Wiring goes on the prefab's back button, so the instance opened later carries
            // BackTransition.
            GameObject back = Wire((GameObject)Field(statusPrefab, "backButtonObject"), statusPrefab.BackTransition);
            back.AddComponent<TransitionButton>().TransitionMode = TransitionMode.Transition;
            // This, together with the SourcePath entry below, is what gives the back button the
            // list window's path.
            back.AddComponent<ReplaceTransitionPath>().ThisWindowType = eTransitionSource.CharaStatus;
            SourcePath(eTransitionSource.ListWindow, ListWindow);
            CharacterStatusDisp status = ToStatusScreen(game);
            Toggle lockToggle = ((GameObject)Field(status, "lockStateObject")).GetComponent<Toggle>();
            // A runtime AddListener on the live instance is enough here, since it targets that
            // instance's ChangeLockState.
            lockToggle.onValueChanged.AddListener(status.ChangeLockState);   // the toggle's inspector-wired event
            Assert.False(lockToggle.isOn);
            // OnPointerClick turns the toggle on, which fires onValueChanged and so
            // ChangeLockState.
            lockToggle.OnPointerClick(new PointerEventData(EventSystem.current));
            // The list answer is changed only after the click, so the list reloaded on return
            // shows the locked state.
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(3, 5, 2, 1, "2020-01-01")));   // the server now holds the lock
            Click(GameObject.Find("CharaStatus").transform.Find("backButtonObject").gameObject);

            // The wait requires the status screen to be gone and the list to be back with its one
            // cell.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<CharacterStatusDisp>() == null && Cells().Length == 1 && !TransitionManager.Instance.IsTransitioning));
            // Single fails if there is no lock post or more than one.
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/characters/lock/U0001");
            // ucids carries user character 3 and flags carries "1" for locked.
            Assert.Equal(new[] { "3", "1" }, new[] { post.Fields["ucids"], post.Fields["flags"] });
            // The same cell now reads "5L" where it read "5" before the lock.
            Assert.Equal(new[] { "5L" }, Cells());
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Opens the change-dice list from the status screen and checks which dice it shows and how it
    /// marks them.
    /// </summary>
    [Fact]
    public void TheStatusScreensDiceButtonOpensTheChangeDiceListForItsCharacter()
    {
        using (GameHarness game = new GameHarness())
        {
            CharacterStatusDisp statusPrefab = StatusPrefab(game);
            // Its die 5, another die for its job (2) and one for job 9.
            game.SetAnswer("user/dices/all", CharaData.DiceList(CharaData.Dice(5, 2, 2, 0), CharaData.Dice(6, 2, 3, 0, 2), CharaData.Dice(7, 2, 1, 0, 9)));
            // The decks, as the party screens load them: the dice list checks each die against the chosen deck.
            game.SetAnswer("user/decks/all", CharaData.Decks(CharaData.DeckLine(3, 0, 0)));
            // Loads the decks into the client before any screen opens, so the dice list can read
            // the chosen deck.
            Run(game, (ok, ng) => Request().GetUserDecks(ok, ng));
            statusPrefab.gameObject.AddComponent<SetChangeDiceParam>();
            // The transition button and SetChangeDiceParam sit on the status prefab itself, next
            // to the component whose NextTransition is called.
            TransitionButton toDice = statusPrefab.gameObject.AddComponent<TransitionButton>();
            toDice.PathList = new List<string> { "SamplePanels/Main/Footer", HeaderPanel.Path, ChangeDicePath };
            // AddIntPersistentListener stores the argument 2, so each click of DiceButton calls
            // NextTransition(2).
            UnityEventTools.AddIntPersistentListener(Child(statusPrefab.transform, "DiceButton", typeof(Button)).GetComponent<Button>().onClick, statusPrefab.NextTransition, 2);
            ChangeDicePrefabs();
            CharacterStatusDisp status = ToStatusScreen(game);

            Click(status.transform.Find("DiceButton").gameObject);

            // Its own die marked worn and its job's die to pick; the other job's die is left out.
            Assert.True(game.RunUntil(() => GameObject.Find("ChangeDice") != null && !TransitionManager.Instance.IsTransitioning));
            Assert.Null(Object.FindObjectOfType<CharacterStatusDisp>());
            // Only active cells count. Dice 5 and 6 are shown, and die 7 (job 9) is not.
            Assert.Equal(new[] { 5, 6 }, Object.FindObjectsOfType<ListDiceBase>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.userDiceId).OrderBy(id => id));
            // equipmentText is on only for die 5, the one the character wears.
            Assert.Equal(new[] { true, false }, new[] { 5, 6 }.Select(id => ((GameObject)Field(DiceCell(id), "equipmentText")).activeSelf));
            // disableImage being off for die 6 means it can be picked.
            Assert.False(((GameObject)Field(DiceCell(6), "disableImage")).activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Uses an item from its detail popup on a chosen character, then checks the use post and the
    /// popup that shows the old and new potential.
    /// </summary>
    [Fact]
    public void UsingAnItemFromItsDetailPicksACharacterThenPostsTheUseAndShowsTheOldAndNewPotential()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // There is one item with user id 1, type 1 and count 2, unlocked.
            game.SetAnswer("user/items/all", CharaData.ItemList(CharaData.Item(1, 1, 2, 0)));
            // Chara1 has potential 5 and Chara2 has potential 2. The use answer raises the
            // potential from 2 to 3.
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 5, 0, "2020-01-01"), CharaData.Chara(2, 9, 2, 0, "2020-01-02")));
            game.SetAnswer("user/items/use", "{\"before_coin\":1200,\"after_coin\":1200,\"before_pl_level\":2,\"after_pl_level\":3,\"user_dice_id\":0}");
            const string listPath = "SamplePanels/Main/Party/Window/ItemListWindow", confirmPath = "SamplePanels/Main/Party/Popup/UseItemConfirmPopup", changedPath = "SamplePanels/Main/Party/Popup/PotentialLevelChangePopup";
            ItemListPrefabs(listPath, eBaseType.list);
            GameObject detail = Prefab("SamplePanels/Main/Party/Popup/ItemSelectPopup", typeof(DispItemDetail), typeof(ItemSelectPopup));
            // Links the popup's dispItemDetail field to the detail component on the same object.
            EngineHost.SetField(detail.GetComponent<ItemSelectPopup>(), "dispItemDetail", detail.GetComponent<DispItemDetail>());
            // useButton is a TransitionButton field, and its object's click is wired to
            // UseButtonAction.
            Wire(((TransitionButton)Field(detail.GetComponent<DispItemDetail>(), "useButton")).gameObject, detail.GetComponent<ItemSelectPopup>().UseButtonAction);
            // The character list is opened in ItemUseCharaSelect mode at this path.
            CharaListPrefabs("SamplePanels/Main/Party/Window/ItemUseCharaSelect", eBaseType.ItemUseCharaSelect);
            UseItemConfirmPopup confirmPrefab = Prefab(confirmPath, typeof(UseItemConfirmPopup)).GetComponent<UseItemConfirmPopup>();
            // The confirm popup's yes button leads to the potential-change popup.
            SetPath((TransitionButton)Field(confirmPrefab, "yesButton"), changedPath);
            Wire(((TransitionButton)Field(confirmPrefab, "yesButton")).gameObject, confirmPrefab.OnClickYesButton);
            PotentialLevelChangePopup changed = Prefab(changedPath, typeof(PotentialLevelChangePopup)).GetComponent<PotentialLevelChangePopup>();
            // Each grade field gets a sprite named after it, so the assertion can tell by name
            // which grade the popup picked.
            foreach (string grade in new[] { "potentialE", "potentialD", "potentialC", "potentialB", "potentialA", "potentialS" })
            {
                Sprite sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
                sprite.name = grade;
                EngineHost.SetField(changed, grade, sprite);
            }
            GoTo(listPath);
            // Exactly one item cell must be shown before tapping it.
            Assert.True(game.RunUntil(() => ItemCells().Length == 1 && !TransitionManager.Instance.IsTransitioning));

            Tap(ItemCell(1));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<DispItemDetail>() != null && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal("Item1", Text(Object.FindObjectOfType<DispItemDetail>(), "itemName"));
            Click(GameObject.Find("ItemSelectPopup").transform.Find("useButton").gameObject);
            // The wait requires both characters listed and the detail popup closed.
            Assert.True(game.RunUntil(() => Cells().Length == 2 && Object.FindObjectOfType<DispItemDetail>() == null && !TransitionManager.Instance.IsTransitioning));
            Tap(Cell(1));   // potential A: this item cannot raise it
            // Absence cannot be waited for, so the test runs a fixed five frames and then checks
            // that no confirm popup opened.
            EngineHost.RunFrames(5);
            Assert.Null(Object.FindObjectOfType<UseItemConfirmPopup>());
            Tap(Cell(2));
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<UseItemConfirmPopup>() != null && !TransitionManager.Instance.IsTransitioning));
            UseItemConfirmPopup confirm = Object.FindObjectOfType<UseItemConfirmPopup>();
            // The texts are compared exactly, including the suffix each field appends to the name.
            Assert.Equal(new[] { "Chara2 に", "Item1 を" }, new[] { Text(confirm, "targetName"), Text(confirm, "itemName") });
            Click(confirm.transform.Find("yesButton").gameObject);

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<PotentialLevelChangePopup>() != null && !TransitionManager.Instance.IsTransitioning));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/items/use/U0001");
            // uiid is user item 1 and ucid is user character 2.
            Assert.Equal(new[] { "1", "2" }, new[] { post.Fields["uiid"], post.Fields["ucid"] });
            PotentialLevelChangePopup shown = Object.FindObjectOfType<PotentialLevelChangePopup>();
            // before_pl_level 2 maps to potentialD and after_pl_level 3 to potentialC, matching
            // the E, D, C order in which the fields were filled.
            Assert.Equal(new[] { "potentialD", "potentialC" }, new[] { ((Image)Field(shown, "beforePotentialLevel")).sprite.name, ((Image)Field(shown, "afterPotentialLevel")).sprite.name });
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>A square past the board's rings: round 4 is the evolution, round 5 the class change.</summary>
    private static string ChangeSquare(int id, int round, int stones)
    {
        return "{\"id\":\"" + id + "\",\"abilityboard_round\":\"" + round + "\",\"ability_type_id\":\"0\",\"ability_name\":\"Change\",\"ability_stone\":\"" + stones + "\",\"point\":\"0\",\"learned_flag\":\"0\",\"skill_name\":\"\",\"skill_description\":\"\"}";
    }

    /// <summary>
    /// With the board full, picks evolution on the change screen, confirms it, then checks the
    /// posted square and the new character's status.
    /// </summary>
    [Fact]
    public void RebirthFromTheFullBoardsChangeButtonPostsTheChosenChangeAndShowsTheNewCharacter()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // Every square of the first board learned; the evolution costs 30 stones, the class change 200 (the user has 150).
            string board = CharaData.Abilityboard(150, 3).Replace("\"learned_flag\":\"0\",\"skill_name\"", "\"learned_flag\":\"1\",\"skill_name\"");
            // The board's text ends in "]}}", so this appends squares 517 (round 4, 30 stones) and
            // 518 (round 5, 200 stones) as the last abilities.
            game.SetAnswer("user/abilityboards/get", board.Replace("]}}", "," + ChangeSquare(517, 4, 30) + "," + ChangeSquare(518, 5, 200) + "]}}"));
            game.SetAnswer("user/characters/get", "{\"user_character\":" + CharaData.UserChara(3, 5, 0) + "}");
            game.SetAnswer("characters/get", "{\"character\":{\"id\":\"103\",\"name\":\"Chara3\",\"after_characters\":[{\"id\":\"104\",\"name\":\"Sage\",\"image1\":\"Chara/sage1\",\"image2\":\"Chara/sage2\"},{\"id\":\"105\",\"name\":\"Monk\",\"image1\":\"Chara/monk1\",\"image2\":\"Chara/monk2\"}]}}");
            // Copies character 9 at level 1 and renames it: the name becomes Sage and the job
            // becomes Wizard.
            string sage = CharaData.UserChara(9, 1, 0).Replace("Chara9", "Sage").Replace("Knight", "Wizard");
            game.SetAnswer("user/abilityboards/open", "{\"ability_stone\":120,\"abilityboard_round\":4,\"after_user_character\":" + sage + "}");
            const string selectPath = "SamplePanels/Main/AbilityBoard/Popup/SelectCharacterStatus", confirmPath = "SamplePanels/Main/AbilityBoard/Popup/SelectCharacterConfirmPopup";
            const string changedPath = "SamplePanels/Main/AbilityBoard/Window/ChangedCharacterStatus";
            AbilityBoardPrefabs();
            // Wiring is done on the board asset loaded from Resources, so the shown instance
            // carries the change button's handler.
            AbilityBoardTopDisp top = ((GameObject)Resources.Load(BoardPath)).GetComponent<AbilityBoardTopDisp>();
            Wire(((Button)Field(top, "changeButton")).gameObject, top.OnClickChangeButton);
            SetPath((TransitionButton)Field(top, "selectChangeTransition"), selectPath);
            // The change screen opens its confirm popup from its own object, which the popup's OK acts on.
            GameObject select = Prefab(selectPath, typeof(SelectCharacterStatus), typeof(TransitionButton));
            SelectCharacterStatus change = select.GetComponent<SelectCharacterStatus>();
            SetPath(select.GetComponent<TransitionButton>(), confirmPath);
            // Execute does not act by itself: it runs the select object's transition to the
            // confirm popup.
            Wire(((Button)Field(change, "executeButton")).gameObject, select.GetComponent<TransitionButton>().DoTransition);
            Wire(((Button)Field(change, "evolutionButton")).gameObject, change.EvolutionInfoDisp);
            Wire(((Button)Field(change, "conversionButton")).gameObject, change.ConversionInfoDisp);
            // The change transition opens the result screen as a popup and closes the select
            // popup, which the result wait checks.
            TransitionButton changed = (TransitionButton)Field(change, "changeTransition");
            SetPath(changed, changedPath, "TransitionPopup");
            changed.ClosePopup = select;
            GameObject confirm = Prefab(confirmPath, typeof(SelectCharacterConfirmDisp));
            Wire(Child(confirm.transform, "OKButton"), confirm.GetComponent<SelectCharacterConfirmDisp>().OnClickOK);
            GameObject result = Prefab(changedPath, typeof(ChangedCharacterStatus), typeof(CharacterStatusDisp), typeof(TransitionAnimation), typeof(Animation));
            EngineHost.SetField(result.GetComponent<ChangedCharacterStatus>(), "charaStatusDisp", result.GetComponent<CharacterStatusDisp>());
            EngineHost.SetField(result.GetComponent<CharacterStatusDisp>(), "VoiceObject", null);
            ((GameObject)Field(result.GetComponent<CharacterStatusDisp>(), "lockStateObject")).AddComponent<Toggle>();
            // The board screen reads which character to show from DataContainer, so this must be
            // set before GoTo.
            DataContainer.Instance.abilityBoardTransitionData.selectCharacterId = 3;
            GoTo(BoardPath);
            // 17 masses means only the 17 ring squares are drawn; the two change squares are not.
            Assert.True(game.RunUntil(() => Object.FindObjectsOfType<AbilityBoardMass>().Length == 17 && !TransitionManager.Instance.IsTransitioning));
            AbilityBoardTopDisp shownBoard = Object.FindObjectOfType<AbilityBoardTopDisp>();
            // With every square learned, the level-up button is hidden.
            Assert.False(((Button)Field(shownBoard, "levelUpButton")).gameObject.activeSelf);

            Click(((Button)Field(shownBoard, "changeButton")).gameObject);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SelectCharacterStatus>() != null && !TransitionManager.Instance.IsTransitioning));
            SelectCharacterStatus shown = Object.FindObjectOfType<SelectCharacterStatus>();
            Button execute = (Button)Field(shown, "executeButton");
            // Evolution is the default: it needs 30 stones against the user's 150, so execute is
            // enabled.
            Assert.Equal(new[] { "30", "150" }, new[] { Text(shown, "needStoneText"), Text(shown, "currentStoneText") });
            Assert.True(execute.interactable);
            Click(((Button)Field(shown, "conversionButton")).gameObject);
            Assert.Equal("200", Text(shown, "needStoneText"));
            // Class change needs 200 stones, more than 150, so execute turns off.
            Assert.False(execute.interactable);
            // Switching back to evolution makes the chosen change square 517.
            Click(((Button)Field(shown, "evolutionButton")).gameObject);
            Click(execute.gameObject);
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SelectCharacterConfirmDisp>() != null && !TransitionManager.Instance.IsTransitioning));
            Assert.Equal("本当に進化してもよろしいですか？", Text(Object.FindObjectOfType<SelectCharacterConfirmDisp>(), "description"));
            Click(Object.FindObjectOfType<SelectCharacterConfirmDisp>().transform.Find("OKButton").gameObject);

            Assert.True(game.RunUntil(() => Object.FindObjectOfType<ChangedCharacterStatus>() != null && Object.FindObjectOfType<SelectCharacterStatus>() == null && !TransitionManager.Instance.IsTransitioning));
            // uaaids carries the evolution square's id, 517.
            Assert.Equal("517", game.Server.ReceivedPosts.Single(p => p.Path == "user/abilityboards/open/U0001").Fields["uaaids"]);
            CharacterStatusDisp status = Object.FindObjectOfType<ChangedCharacterStatus>().GetComponent<CharacterStatusDisp>();
            // The result screen shows the open answer's after_user_character: Sage, Wizard, and
            // level 1 shown as "Lv.1".
            Assert.Equal(new[] { "Sage", "Wizard", "Lv.1" }, new[] { Text(status, "characterNameText"), Text(status, "jobNameText"), Text(status, "characterLevelText") });
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// The line-up window's path, shared by LineUpPrefabs and the standby test.
    /// </summary>
    private const string LineUpPath = "SamplePanels/Main/Party/Window/MultipleCharaSelect";

    /// <summary>
    /// The line-up picker: the character list in its multiple-pick mode with the deck's three slots above it
    /// (each slot's button takes its character out), the OK button and the back button to where it was opened from.
    /// </summary>
    private static void LineUpPrefabs()
    {
        // The character list prefab in multiple-pick mode also carries the slot display and the
        // multiple-select component.
        GameObject window = CharaListPrefabs(LineUpPath, eBaseType.MultipleDeckCharaSelect, typeof(SetSelectDeckChara), typeof(MultipleCharaSelect));
        SetSelectDeckChara slots = window.GetComponent<SetSelectDeckChara>();
        string[] images = { "selectCharaImage", "selectCharaBackImage", "selectFlameImage", "selectJobImage" }, texts = { "selectLevelText", "selectLevelParam" };
        // Maps each slot-display field name to a three-element array of that field's element type.
        // IList lets the loop fill them by index.
        var parts = new Dictionary<string, System.Collections.IList> { ["selectChara"] = new Button[3], ["selectFlash"] = new GameObject[3] };
        foreach (string name in images) parts[name] = new Image[3];
        foreach (string name in texts) parts[name] = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            // The slots are children named SelectChara1 to SelectChara3, while charaButtonNum
            // counts them from 0.
            GameObject slot = Child(window.transform, "SelectChara" + (i + 1));
            RemoveMultipleSelectChara remove = slot.AddComponent<RemoveMultipleSelectChara>();
            EngineHost.SetField(remove, "charaButtonNum", i);
            EngineHost.SetField(remove, "setSelectDeckChara", slots);
            // A click on a slot calls Remove, which takes that slot's character out.
            parts["selectChara"][i] = Wire(slot, remove.Remove).GetComponent<Button>();
            parts["selectFlash"][i] = Child(slot.transform, "Flash");
            foreach (string name in images) parts[name][i] = Child(slot.transform, name, typeof(Image)).GetComponent<Image>();
            foreach (string name in texts) parts[name][i] = Child(slot.transform, name, typeof(Text)).GetComponent<Text>();
        }
        // Each filled array goes into the field of the same name.
        foreach (var part in parts) EngineHost.SetField(slots, part.Key, part.Value);
        EngineHost.SetField(slots, "charaList", window.GetComponent<CharaList>());
        EngineHost.SetField(slots, "multipleCharaSelect", window.GetComponent<MultipleCharaSelect>());
        Wire(((Button)Field(slots, "okButton")).gameObject, slots.CallSetDeck);
        TransitionButton back = (TransitionButton)Field(window.GetComponent<MultipleCharaSelect>(), "backButton");
        back.TransitionMode = TransitionMode.Transition;
        // The back button is marked as leaving MultipleCharaSelect, so it can return to whichever
        // window registered itself as the source.
        back.gameObject.AddComponent<ReplaceTransitionPath>().ThisWindowType = eTransitionSource.MultipleCharaSelect;
    }

    /// <summary>
    /// In a multiplayer standby room, edits deck 1's line-up by taking out one character and adding
    /// another, then checks the post and that the room is unchanged.
    /// </summary>
    [Fact]
    public void TheStandbysDeckEditPicksANewLineUpThenPostsItAndReturnsToTheSameRoom()
    {
        PhotonServer.StandInPhotonServer photon = new PhotonServer.StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = MultiTests.Boot(photon))
        {
            // There are five identical decks, each lined up with characters 1, 2 and 3.
            game.SetAnswer("user/decks/all", CharaData.Decks(Enumerable.Repeat(CharaData.DeckLine(1, 2, 3), 5).ToArray()));
            // The four characters have levels 3, 9, 5 and 7.
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(1, 3, 1, 0, "2020-01-01"), CharaData.Chara(2, 9, 2, 0, "2020-01-02"), CharaData.Chara(3, 5, 1, 0, "2020-01-03"), CharaData.Chara(4, 7, 3, 0, "2020-01-04")));
            game.SetAnswer("user/decks/organize", "{}");
            GameObject standby = DeckPrefabs(MultiTests.StandbyPath, eShowDeckType.multiHost, "MultiDeckMask/MultiDeckList", typeof(MultiPlayStandby));
            GameObject edit = Child(standby.transform, "DeckEditButton");
            TransitionButton toLineUp = edit.AddComponent<TransitionButton>();
            toLineUp.PathList = new List<string> { "SamplePanels/Main/Footer", HeaderPanel.Path, LineUpPath };
            toLineUp.TransitionMode = TransitionMode.Transition;
            // The edit button registers the standby window as the source of the line-up window,
            // which the return to the same room relies on.
            RegistTransitionSource regist = edit.AddComponent<RegistTransitionSource>();
            regist.thisWindowType = eTransitionSource.MultiPlayStandby;
            regist.nextWindowType = eTransitionSource.MultipleCharaSelect;
            SetMultipleSelectChara setLineUp = edit.AddComponent<SetMultipleSelectChara>();
            EngineHost.SetField(setLineUp, "multipleSelectButton", toLineUp);
            EngineHost.SetField(standby.GetComponent<MultiPlayStandby>(), "deckEditButton", setLineUp);
            Wire(edit, standby.GetComponent<MultiPlayStandby>().OnClickDeckEditButton);
            LineUpPrefabs();
            // isPhaseShift is static, so it keeps its value between tests and is reset here before
            // the standby opens.
            MultiPlayStandby.isPhaseShift = false;
            GoTo(MultiTests.StandbyPath);   // as the stage's button opens it
            // Returns null while the standby window is absent, thanks to the ?. operator.
            System.Func<string> code = () => GameObject.Find("MultiPlayStandby")?.transform.Find("RoomCodeText").GetComponent<Text>().text;
            Assert.True(MultiTests.Until(() => code() != null && code().StartsWith("部屋ID:") && !TransitionManager.Instance.IsTransitioning));
            // The room code is kept to check that the same room is shown after the edit.
            string room = code();

            Click(GameObject.Find("MultiPlayStandby").transform.Find("DeckEditButton").gameObject);
            Assert.True(MultiTests.Until(() => Cells().Length == 4 && GameObject.Find("MultiPlayStandby") == null && !TransitionManager.Instance.IsTransitioning));
            Transform lineUp = GameObject.Find("MultipleCharaSelect").transform;
            Button ok = (Button)Field(lineUp.GetComponent<SetSelectDeckChara>(), "okButton");
            Click(lineUp.Find("SelectChara2").gameObject);   // takes Chara2 out of the middle slot
            // With the middle slot empty, OK is disabled.
            Assert.False(ok.interactable);
            // Tapping character 4 fills the empty middle slot, which then shows its level, 7.
            Tap(Cell(4));
            Assert.True(ok.interactable);
            Assert.Equal("7", lineUp.Find("SelectChara2/selectLevelParam").GetComponent<Text>().text);
            Click(ok.gameObject);

            // The wait requires the same room code and the line-up window to be closed.
            Assert.True(MultiTests.Until(() => code() == room && GameObject.Find("MultipleCharaSelect") == null && !TransitionManager.Instance.IsTransitioning));
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Single(p => p.Path == "user/decks/organize/U0001");
            // Deck 1 is posted with character 4 in the middle: "1,4,3".
            Assert.Equal(new[] { "1", "1,4,3" }, new[] { post.Fields["user_deck_id"], post.Fields["user_character_ids"] });
            Assert.True(MultiTests.Photon.InRoom);
            Assert.Empty(EngineHost.Exceptions);
        }
        // Runs after the using block, so the harness is disposed before the server stops.
        photon.Stop();
    }
}
