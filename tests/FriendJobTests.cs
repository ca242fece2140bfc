/*
 * Drives the friend features from the home screen through the GameHarness. Each test starts with
 * FriendTests.Home, registers hand-built screen prefabs under the paths the game loads, sets
 * canned server answers, then clicks or taps screens and checks the texts shown, the posts the
 * server received and that EngineHost recorded no exceptions. The shared helpers (Prefab, Child,
 * Transition, Click, Find, Settled, Open, LastPost) come from FriendTests through the static
 * import. An answer has to be set before the screen or call that reads it runs. The multiplayer
 * test also runs a StandInPhotonServer with three PhotonTestClient room hosts beside the game.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using PhotonServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static FriendTests;

/// <summary>
/// The friends' jobs driven as a user does: the friend top and its guide, the friend request after
/// a single quest, friends' rooms in multiplayer, and the character and die lent to friends.
/// </summary>
public class FriendJobTests
{
    /// <summary>
    /// The same path is the asset registered for the top window and the target of both the home
    /// button and the list's back button, so both transitions reach the one prefab.
    /// </summary>
    private const string FriendTopPath = "SamplePanels/Main/Friend/Window/FriendTop";

    /// <summary>A button the prefab wires to its TransitionButton, going to these panels.</summary>
    private static Button TransitionTo(GameObject parent, string name, params string[] paths)
    {
        // Child adds the Button, and Transition attaches a TransitionButton in Transition mode or
        // reuses one already there.
        GameObject go = Child(parent, name, typeof(Button));
        // PathList is replaced with the given paths in order. For example, (HeaderPanel.Path,
        // FriendListPath) opens the header and then the list window.
        Transition(go, TransitionMode.Transition).PathList = paths.ToList();
        return go.GetComponent<Button>();
    }

    private static void ClickTransition(Button button)
    {
        // DoTransition is added as a listener at the moment of the click, so the button needs no
        // wiring of its own in the prefab.
        Click(button, button.GetComponent<TransitionButton>().DoTransition);
    }

    /// <summary>
    /// On the first visit the guide opens over the friend top. After a trip to the list and back,
    /// no guide appears, and the read flag is left in PlayerPrefs.
    /// </summary>
    [Fact]
    public void FriendTopShowsItsGuideOnTheFirstVisitOnly()
    {
        using (GameHarness game = Home())
        {
            // The guide and the screens below are registered before any click, because the first
            // transition to the top is the one expected to bring the guide up.
            TutorialTests.RegisterHelp("SamplePanels/Tutorial/Guide/FriendGuide", 1);
            HeaderPanel.Register();
            RegisterFriendList();
            // The list window reads this answer when it opens during the round trip below.
            game.SetAnswer("user/friends/all", ThreeFriends);
            GameObject top = Prefab("FriendTop", typeof(FriendTopDisp));
            TransitionTo(top, "FriendListButton", HeaderPanel.Path, FriendListPath);
            EngineHost.RegisterAsset(FriendTopPath, top);
            // This loads the list prefab that RegisterFriendList has just registered, so the back
            // button lands on it. The order of the two calls matters.
            TransitionTo(Resources.Load<GameObject>(FriendListPath), "BackButton", HeaderPanel.Path, FriendTopPath);

            // The friend button is made on the live Home object and clicked at once, and the
            // guide's first page (index 0) is expected to appear.
            ClickTransition(TransitionTo(Find("Home"), "FriendButton", HeaderPanel.Path, FriendTopPath));
            GameObject page = TutorialTests.ShownPage(game, 0);
            Assert.NotNull(Find("FriendTop"));
            // The page's grandparent must be the SubPanelRoot, which shows the guide is placed
            // among the sub panels rather than the main panels.
            Assert.Equal(GameObject.FindWithTag("SubPanelRoot").transform, page.transform.parent.parent);
            Click(page.transform.Find("CloseButton").GetComponent<Button>(), page.GetComponent<TutorialHelpModalScreen>().OnClickCloseModal);
            // The wait lasts until the guide's content object has been destroyed, not only until
            // the close click has been handled.
            Assert.True(game.RunUntil(() => Settled(game) && Object.FindObjectOfType<TutorialHelpContent>() == null));

            ClickTransition(Find("FriendListButton").GetComponent<Button>());
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendList") != null));
            ClickTransition(Find("BackButton").GetComponent<Button>());
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendTop") != null));
            // The extra frames give a second guide time to appear if one were going to, so the
            // null check below is not passed merely by checking too early.
            EngineHost.RunFrames(5);

            Assert.Null(Object.FindObjectOfType<TutorialHelpContent>());
            // The read state is kept under the friend guide key, and that stored value is what
            // stops the guide on later visits.
            Assert.Equal(ClientPrefs.TutorialGuide.READ, PlayerPrefs.GetInt(ConstantValue.TutorialGuide.Friend));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- the friend request after a single quest ----------------------------------------------

    private const string RequestSentPath = "SamplePanels/Main/Quest/Popup/FriendRequestSendPopup";

    /// <summary>The result's friend screens: the helper with a request button, the sent popup, and the friend shown when no request can go.</summary>
    private static void RegisterFriendRequest()
    {
        // The request popup sits at BossScreen.FriendRequestPath and the confirm popup at
        // BossScreen.FriendConfirmPath. The helper_info flags in the result answer decide which of
        // the two the result opens.
        GameObject request = Prefab("FriendRequest", typeof(ShowSingleFriendRequestPopup));
        Battle.Wire(request.GetComponent<ShowSingleFriendRequestPopup>());
        GameObject yes = Child(request, "YesButton", typeof(Button), typeof(SendFriendRequest));
        // selectFriendNum is set before Battle.Wire runs on the same component.
        EngineHost.SetField(yes.GetComponent<SendFriendRequest>(), "selectFriendNum", 0);
        Battle.Wire(yes.GetComponent<SendFriendRequest>());
        // After the request is sent, the yes button opens the sent popup at this quest-side
        // RequestSentPath.
        Transition(yes, TransitionMode.OpenPopup, RequestSentPath);
        EngineHost.RegisterAsset(BossScreen.FriendRequestPath, request);

        GameObject sent = Prefab("FriendRequestSendPopup", typeof(ShowFriendRequestSendPopup));
        // UserNameParam is the text the test reads to check whose name the sent popup shows.
        Child<Text>(sent, "UserNameParam");
        EngineHost.RegisterAsset(RequestSentPath, sent);

        GameObject confirm = Prefab("FriendConfirm", typeof(FriendConfirm));
        Battle.Wire(confirm.GetComponent<FriendConfirm>());
        EngineHost.RegisterAsset(BossScreen.FriendConfirmPath, confirm);
    }

    /// <summary>
    /// Home, helper H2 chosen from the helper list, stage 2 started and its boss (30 HP) felled by
    /// the first throw; the result's next button is clicked once its gauge has run.
    /// </summary>
    private static GameHarness WinWithHelper(int requestable, int isFriend)
    {
        // Every answer is set before the helper list opens, because the screens fetch them while
        // the quest proceeds.
        GameHarness game = Home();
        RegisterHelperList();
        RegisterFriendRequest();
        BossScreen.RegisterResult();
        game.SetAnswer("quests/helpers", ThreeHelpers);
        // The string replace cuts the stage boss from 500 to 30 hitpoints so that one throw fells
        // it. This works only while QuestStartJson holds exactly that text; otherwise Replace
        // changes nothing.
        game.SetAnswer("quests/start", Battle.QuestStartJson.Replace("\"hitpoint\": \"500\"", "\"hitpoint\": \"30\""));
        // helper_info takes is_friend and friend_requestable from the arguments. (requestable 1,
        // isFriend 0) leads to the request popup, and (0, 1) leads to the confirm popup.
        // user_character_id 460 matches what FriendTests.Helper gives H2 for level 60.
        game.SetAnswer("quests/result", "{\"rank_up\":0,\"before_user_exp\":10,\"before_next_rank_exp\":500,\"before_current_rank_exp\":0,"
            + "\"got_rewards\":{\"reward_exp\":\"10\",\"reward_coin\":\"50\",\"reward_ability_stone\":\"1\"},\"cleared_quest\":{\"cleared_stage_id\":\"2\",\"user_stage_id\":\"2\"},"
            + "\"helper_info\":{\"uid\":\"H2\",\"user_name\":\"H2\",\"rank\":\"9\",\"is_friend\":\"" + isFriend + "\",\"friend_requestable\":\"" + requestable + "\","
            + "\"user_character_id\":\"460\",\"job_name\":\"Knight\",\"job_image\":\"Job/j1\",\"image2\":\"Chara/h\",\"potential_level_id\":\"1\",\"level\":\"60\",\"character_type\":\"1\"}}");
        game.SetAnswer("user/friends/request", "{}");
        game.SetAnswer("user/badges/get", "{\"user_badges\":{}}");
        // This opens the helper list and picks row 0. In the default order row 0 is H2, which is
        // the helper named in helper_info.
        Open(game, HelperListPath);
        ChooseHelper(game, 0);
        ClickQuestStart(game);

        BossPhase phase = BossScreen.Build(game);
        // The wait, capped at 1500, lasts until the boss phase is in its Update state and accepts
        // user input; a throw made before that point is not checked here.
        Assert.True(game.RunUntil(() => phase.mainState == BossPhase.BossPhaseMainState.Update && phase.userControls, 1500));
        // Forcing the dice to 1 and 2 makes the throw's outcome the same on every run.
        phase.SetForceDiceNumberDebug(new[] { 1, 2 });
        BossPhaseTests.Throw(phase);
        // The next button is clicked only once it is interactable, the point at which the result's
        // gauge has run.
        Assert.True(game.RunUntil(() => Settled(game) && Find("nextButton") != null && Find("nextButton").GetComponent<Button>().interactable));
        // The pointer click goes straight to the button, so only the listeners the result itself
        // wired on nextButton run.
        Find("nextButton").GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        // The method returns once the result screen is gone, leaving the request or confirm popup
        // open for the caller, who disposes the game.
        Assert.True(game.RunUntil(() => Settled(game) && Find("Result") == null));
        return game;
    }

    [Fact]
    public void AfterASingleQuestTheResultOffersTheHelperAFriendRequestAndSendsIt()
    {
        // The helper can take a request and is not yet a friend.
        using (GameHarness game = WinWithHelper(1, 0))
        {
            GameObject request = Find("FriendRequest");
            // Name, rank and level come from the result's helper_info: "H2", "9" and "60".
            Assert.Equal(new[] { "H2", "9", "60" }, new[] { "friendNameParam", "friendRank", "friendCharaLevel" }.Select(t => request.transform.Find(t).GetComponent<Text>().text));
            Assert.Null(Find("FriendConfirm"));

            SendFriendRequest yes = Find("YesButton").GetComponent<SendFriendRequest>();
            // The path ends in the player's own uid, U0001, which FriendTests.Home stores.
            Click(yes.GetComponent<Button>(), yes.SendFriendRequestRun);
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendRequestSendPopup") != null));

            ReceivedPost post = LastPost(game, "user/friends/request/U0001");
            Assert.Equal("H2", post.Fields["ruid"]);
            // is_after_multi is "0" because the request follows a single quest.
            Assert.Equal("0", post.Fields["is_after_multi"]);
            Assert.Equal("H2", Find("UserNameParam").GetComponent<Text>().text);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void AfterASingleQuestWithAFriendAsHelperTheResultShowsTheFriendAndSendsNothing()
    {
        // The helper is already a friend and cannot take a request.
        using (GameHarness game = WinWithHelper(0, 1))
        {
            Assert.Equal("H2", Find("FriendConfirm").transform.Find("friendNameParam").GetComponent<Text>().text);
            Assert.Null(Find("FriendRequest"));
            // Besides showing the confirm popup, nothing may be posted to the request endpoint.
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("user/friends/request"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    // ---- friends' rooms in multiplayer --------------------------------------------------------

    private const string MultiQuestPath = "SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest";
    private const string FriendSearchingPath = "SamplePanels/Main/Quest/MultiQuest/Window/FriendSearching";
    private const string SelectDeckPath = "SamplePanels/Main/Quest/MultiQuest/Window/MultiPlaySelectDeck";

    /// <summary>The multi quest window with its friends' rooms button, the friends' rooms window with its room label, and the deck choice window.</summary>
    private static void RegisterFriendRooms()
    {
        // FriendRoomButton is the button the test clicks. SearchFriendRoomButton, already in the
        // built prefab, gets the path to the rooms window.
        GameObject quest = CharaScreens.Prefab(MultiQuestPath, typeof(MultiQuest));
        Child(quest, "FriendRoomButton", typeof(Button));
        quest.transform.Find("SearchFriendRoomButton").GetComponent<TransitionButton>().PathList = new List<string> { FriendSearchingPath };
        GameObject rooms = CharaScreens.Prefab(FriendSearchingPath, typeof(FriendSearching), typeof(CommonScroll), typeof(TransitionButton));
        CharaScreens.Scroll(rooms.GetComponent<CommonScroll>());
        // FriendSearching's commonScroll field is pointed at the CommonScroll on the same window.
        EngineHost.SetField(rooms.GetComponent<FriendSearching>(), "commonScroll", rooms.GetComponent<CommonScroll>());
        // The rooms window's own TransitionButton leads on to the deck choice after a room is
        // joined.
        rooms.GetComponent<TransitionButton>().PathList = new List<string> { SelectDeckPath };
        // Each listed room is shown from this label prefab, and its JoinButton is what the test
        // clicks.
        GameObject label = CharaScreens.Prefab("SamplePanels/Main/Quest/MultiQuest/Window/MultiRoomLabel", typeof(MultiRoomLabel));
        Child(label, "JoinButton", typeof(Button));
        GameObject select = CharaScreens.DeckPrefabs(SelectDeckPath, eShowDeckType.multiMember, "MultiDeckMask/MultiDeckList", typeof(MultiPlaySelectDeck));
        Child(select, "JoinButton", typeof(Button));
    }

    /// <summary>Another player (the test's own Photon client) who has made a room, open to friends or not.</summary>
    private static PhotonTestClient RoomOf(StandInPhotonServer photon, string uid, string name, string room, string friendSearch)
    {
        PhotonTestClient host = new PhotonTestClient(photon.Address, uid);
        // The create op makes a room of up to four in the "dratania" lobby. lobbyProps lists the
        // room properties visible from the lobby, and isFriendSearch is "1" or "0" as given.
        host.Send(new JsonObject
        {
            ["op"] = "create", ["room"] = room, ["lobby"] = "dratania", ["max"] = 4, ["name"] = uid,
            ["props"] = new JsonObject { ["userName"] = PhotonTestClient.Str(name), ["userId"] = PhotonTestClient.Str(uid), ["isFriendSearch"] = PhotonTestClient.Str(friendSearch) },
            ["lobbyProps"] = new JsonArray("userName", "userId", "isFriendSearch"), ["pprops"] = PhotonTestClient.PlayerProps(name),
        });
        return host;
    }

    private static bool Until(System.Func<bool> condition)
    {
        // The wait is capped at 5000 and sleeps a millisecond before each check, giving the Photon
        // server and clients time to exchange messages instead of spinning.
        return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(1); return condition(); }, 5000);
    }

    /// <summary>
    /// Of three rooms, only Bob's is shown: Bob is a friend and open to friends. Cara is a friend
    /// whose room is closed to friends, and Dan is not in the friend list, so neither of their
    /// rooms is listed.
    /// </summary>
    [Fact]
    public void FriendsRoomsListsOnlyFriendsRoomsOpenToFriendsAndJoinsThePickedOne()
    {
        StandInPhotonServer photon = new StandInPhotonServer(0);
        photon.Start();
        using (GameHarness game = Home())
        using (PhotonTestClient bob = RoomOf(photon, "F12", "Bob", "24680", "1"))
        using (PhotonTestClient cara = RoomOf(photon, "F13", "Cara", "13579", "0"))
        using (PhotonTestClient stranger = RoomOf(photon, "U0033", "Dan", "33333", "1"))
        {
            PhotonNetwork.PhotonServerSettings.ServerAddress = photon.Address;
            game.SetAnswer("user/friends/all", ThreeFriends);
            game.SetAnswer("user/decks/all", CharaData.Decks(Enumerable.Repeat(CharaData.DeckLine(11, 0, 0), 5).ToArray()));
            RegisterFriendRooms();
            // All three rooms must exist before the multi quest opens, or the list could be read
            // while incomplete.
            Assert.True(Until(() => photon.RoomNames.Length == 3));
            Open(game, MultiQuestPath);

            Click(Find("FriendRoomButton").GetComponent<Button>(), Object.FindObjectOfType<MultiQuest>().OnClickSearchFriendRoomButton);
            Assert.True(Until(() => Settled(game) && Find("FriendSearching") != null && Find("MultiQuest") == null));
            // Only labels active in the hierarchy count, so rows that exist but are hidden are
            // left out.
            MultiRoomLabel[] labels = Object.FindObjectsOfType<MultiRoomLabel>().Where(l => l.gameObject.activeInHierarchy).ToArray();
            // The label text is "ID:" plus the room name, so only room 24680 is listed.
            Assert.Equal(new[] { "ID:24680" }, labels.Select(l => l.transform.Find("roomID").GetComponent<Text>().text));
            Assert.Equal("Bob", labels[0].transform.Find("roomMasterName").GetComponent<Text>().text);

            Click(labels[0].transform.Find("JoinButton").GetComponent<Button>(), labels[0].OnclickJoinRoomButton);
            Assert.True(Until(() => Settled(game) && Find("MultiPlaySelectDeck") != null && Find("FriendSearching") == null));
            PhotonController photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
            Click(Find("MultiPlaySelectDeck").transform.Find("JoinButton").GetComponent<Button>(), Object.FindObjectOfType<MultiPlaySelectDeck>().OnClickDecisionButton);

            // Joining is checked on the client side (InRoom and the room name) and on the host
            // side, where Bob's client must have received an enter message.
            Assert.True(Until(() => photonController.InRoom));
            Assert.Equal("24680", photonController.Room.Name);
            Assert.True(Until(() => bob.Last("enter") != null));
            Assert.Empty(EngineHost.Exceptions);
        }
        // The server is stopped after the using block has disposed the game and the three clients.
        photon.Stop();
    }

    // ---- the character and die lent to friends ------------------------------------------------

    private const string PartyDeckPath = "SamplePanels/Main/Party/Window/PartyDeck";
    private const string ChangeDicePath = "SamplePanels/Main/Party/Window/ChangeDice";
    private const string EquipPopupPath = "SamplePanels/Main/Party/Popup/EquipmentConfirmPopup";

    /// <summary>
    /// The party's deck screen with the friend slot (the lent character and die, each a touch button),
    /// the character list the slot opens with its back button, the change-dice window and its confirm popup.
    /// </summary>
    private static void RegisterLending()
    {
        // The party deck is built with the friend slot. isDispUseFriendChara is switched on in
        // GetDeckData so the deck screen shows the lent character and die.
        GameObject deck = CharaScreens.DeckPrefabs(PartyDeckPath, eShowDeckType.party, "PartyDeckMask/PartyDeckList", typeof(DispUseFriendChara));
        EngineHost.SetField(deck.GetComponent<GetDeckData>(), "isDispUseFriendChara", true);
        GameObject chara = Child(deck, "FriendChara", typeof(FriendCharaButton), typeof(TransitionButton), typeof(SetDeckCharaId));
        GameObject dice = Child(deck, "FriendDice", typeof(FriendDiceButton), typeof(TransitionButton), typeof(SelectDeckDice), typeof(SetDeckDiceId));
        foreach (GameObject slot in new[] { chara, dice })
        {
            // Each slot's TransitionButton gets a three-entry path list.
            slot.GetComponent<TransitionButton>().PathList = new List<string> { "", "", "" };
            // Every SetDeckCharaId, SelectDeckDice or SetDeckDiceId on a slot has its
            // transitionButton field pointed at that slot's own TransitionButton.
            foreach (Component c in slot.GetComponents<Component>().Where(c => c is SetDeckCharaId || c is SelectDeckDice || c is SetDeckDiceId))
                EngineHost.SetField(c, "transitionButton", slot.GetComponent<TransitionButton>());
        }
        // These two texts from the deck prefab are what Shown reads to check the lent character
        // and die.
        EngineHost.SetField(chara.GetComponent<SetDeckCharaId>(), "charaIdParam", deck.transform.Find("charaIdParam").GetComponent<Text>());
        EngineHost.SetField(dice.GetComponent<SetDeckDiceId>(), "diceIdParam", deck.transform.Find("diceIdParam").GetComponent<Text>());

        // The list the character slot opens. Its back button returns to the party deck.
        GameObject list = CharaTests.CharaListPrefabs("SamplePanels/Main/Party/Window/UseFriendCharaSelect", eBaseType.UseFriendCharaSelect);
        Transition(Child(list, "BackButton"), TransitionMode.Transition).PathList = new List<string> { PartyDeckPath };

        CharaTests.ChangeDicePrefabs();
        // ChangeDicePrefabs has to run first, because the change button is found on the prefab it
        // registered. The button opens the confirm popup.
        Transition(Resources.Load<GameObject>(ChangeDicePath).transform.Find("changeButton").gameObject, TransitionMode.OpenPopup, EquipPopupPath);
        GameObject popup = CharaScreens.Prefab(EquipPopupPath, typeof(EquipmentConfirmPopup));
        // The popup closes itself, and its YesButton is what confirms the die.
        Transition(popup, TransitionMode.ClosePopup, null, popup);
        Child(popup, "YesButton", typeof(Button));
    }

    /// <summary>The decks answer with the character and die lent to friends.</summary>
    private static string DecksLending(int userCharacterId, int level, int userDiceId)
    {
        // The null friend character in the decks answer is replaced with a lent one. For example,
        // (31, 10, 5) lends character 31 at level 10 with die 5, and dice_level is "4". If the
        // base answer does not hold that exact text, nothing is lent.
        return CharaData.Decks(Enumerable.Repeat(CharaData.DeckLine(11, 0, 0), 5).ToArray()).Replace("\"use_friend_character\":null", "\"use_friend_character\":{\"user_character_id\":\"" + userCharacterId
            + "\",\"character_id\":\"5\",\"character_name\":\"Gale\",\"job_id\":\"2\",\"base_job_id\":\"0\",\"job_name\":\"Knight\",\"job_image\":\"Job/j1\",\"level\":\"" + level
            + "\",\"character_type\":\"1\",\"hitpoint\":\"1\",\"attack\":\"1\",\"defense\":\"1\",\"heal\":\"1\",\"agility\":\"1\",\"potential_level_id\":\"1\",\"potential_level\":\"E\""
            + ",\"user_dice_id\":\"" + userDiceId + "\",\"dice_type_id\":\"2\",\"image1\":\"\",\"image2\":\"Chara/c\",\"image3\":\"\",\"image4\":\"\",\"image5\":\"\",\"dice_image1\":\"Dice/d\",\"dice_level\":\"4\"}");
    }

    /// <summary>A finger put down on the object and lifted at the same place.</summary>
    private static void Tap(InputTouchBase touch)
    {
        // Down and up land at the same point, (100, 100), so the touch reads as a tap rather than
        // a drag.
        touch.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) });
        touch.OnPointerUp(new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) });
    }

    private static string Shown(string field)
    {
        // Shown reads the text of a named child of the open PartyDeck window.
        return Find("PartyDeck").transform.Find(field).GetComponent<Text>().text;
    }

    /// <summary>
    /// The friend slot sends the chosen character and die to their own endpoints, and the deck
    /// screen then shows what the reloaded decks answer lends.
    /// </summary>
    [Fact]
    public void TheFriendSlotLendsTheChosenCharacterAndDieToFriends()
    {
        using (GameHarness game = Home())
        {
            game.SetAnswer("user/decks/all", DecksLending(31, 10, 5));
            game.SetAnswer("user/characters/all", CharaData.CharaList(CharaData.Chara(31, 10, 1, 0, "2020-01-01"), CharaData.Chara(32, 20, 2, 0, "2020-01-02")));
            game.SetAnswer("user/characters/use_friend", "{}");
            game.SetAnswer("user/dices/all", CharaData.DiceList(CharaData.Dice(5, 1, 1, 0), CharaData.Dice(6, 2, 3, 0)));
            game.SetAnswer("user/characters/use_friend_dice", "{}");
            RegisterLending();
            Open(game, PartyDeckPath);
            // The four texts read "31" and "5" from DecksLending(31, 10, 5), then the level label
            // "Lv." and dice_level "4".
            Assert.Equal(new[] { "31", "5", "Lv.", "4" }, new[] { "charaIdParam", "diceIdParam", "diceLevelText", "diceLevelParam" }.Select(Shown));

            // The character: the lent one cannot be picked again; another is posted and shown.
            Tap(Find("FriendChara").GetComponent<FriendCharaButton>());
            // The wait includes character 32's cell, because the list may settle before its cells
            // are shown.
            Assert.True(game.RunUntil(() => Settled(game) && Find("UseFriendCharaSelect") != null && CharaTests.Cell(32) != null));
            // The character already lent is marked with the useFriendImage.
            Assert.True(CharaTests.Cell(31).transform.Find("useFriendImage").gameObject.activeSelf);
            // Tapping the lent character posts nothing; the single post checked below proves that
            // only 32 was sent.
            Tap(CharaTests.Cell(31));
            // The decks answer is switched before the tap so that the reload after the post shows
            // character 32.
            game.SetAnswer("user/decks/all", DecksLending(32, 20, 5));
            Tap(CharaTests.Cell(32));
            Assert.True(game.RunUntil(() => Settled(game) && Find("PartyDeck") != null && Find("UseFriendCharaSelect") == null));
            Assert.Equal("32", game.Server.ReceivedPosts.Single(p => p.Path.StartsWith("user/characters/use_friend/")).Fields["user_character_id"]);
            Assert.Equal("32", Shown("charaIdParam"));

            // The die: the change-dice window for the friend slot, a die picked and confirmed.
            Tap(Find("FriendDice").GetComponent<FriendDiceButton>());
            // The change-dice window opens for the friend slot, and the wait includes die 6's
            // cell.
            Assert.True(game.RunUntil(() => Settled(game) && Find("ChangeDice") != null && CharaTests.DiceCell(6) != null));
            Tap(CharaTests.DiceCell(6));
            ClickTransition(Find("changeButton").GetComponent<Button>());
            Assert.True(game.RunUntil(() => Settled(game) && Find("EquipmentConfirmPopup") != null));
            // The decks answer is switched before the confirm so that the reload shows die 6.
            game.SetAnswer("user/decks/all", DecksLending(32, 20, 6));
            Click(Find("YesButton").GetComponent<Button>(), Object.FindObjectOfType<EquipmentConfirmPopup>().OnclickYESButton);
            Assert.True(game.RunUntil(() => Settled(game) && Find("EquipmentConfirmPopup") == null));

            // The die goes to the friend-dice endpoint with udid 6. The next check shows that the
            // ordinary deck-dice endpoint is not used for the friend slot.
            Assert.Equal("6", LastPost(game, "user/characters/use_friend_dice/U0001").Fields["udid"]);
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("user/decks/dice"));
            // After the confirm, the change button is no longer interactable.
            Assert.False(Find("changeButton").GetComponent<Button>().interactable);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
