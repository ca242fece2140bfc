/*
 * Exercises the friends area against a GameHarness whose server replies with answers set per
 * endpoint and records every post. Screens are built in code: Prefab and Child make objects,
 * Fields and Objects fill a component's serialized fields with same-named children, and Transition
 * or TransitionChild wire TransitionButtons. Each screen is then registered with
 * EngineHost.RegisterAsset under the path the game loads. Field names passed as strings must match
 * the components' own fields, and child names matter because tests later look objects up by name
 * with Find. The internal helpers and answers are shared with FriendJobTests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The friends area: friend list, search and request, pending requests, deletion and helpers
/// (the other friends' jobs are in FriendJobTests). Screens are the prefabs of the missing scene, built here
/// as the prefab files would hold them and registered under the paths the game loads.
/// </summary>
public class FriendTests
{
    // ---- the game, logged in, on the home screen ----------------------------------------------

    internal static GameHarness Home()
    {
        // The daily bonus answer is set before Boot, since the way home reads it; the flag says no
        // bonus is due.
        GameHarness game = new GameHarness();
        game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"false\",\"acquired_daily_bonus\":{},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
        // U0001 is the uid that ends every post path the tests check, such as
        // "user/friends/delete/U0001".
        PlayerPrefs.SetString("uid", "U0001");
        PlayerPrefs.SetInt("Tutorial", -1);
        game.Boot();
        // Booting is finished once Home exists and no transition is running.
        Assert.True(game.RunUntil(() => Find("Home") != null && !TransitionManager.Instance.IsTransitioning));
        // The header's GetUserData panel loads the user (friend code, friend limit) on the way home.
        bool loaded = false;
        // GetUserData is called directly and waited on through a flag; its error callback does
        // nothing, so a failure shows up only as the wait below failing.
        ServerConnectionManager.Instance.GetComponent<ServerRequest>().GetUserData(() => loaded = true, e => { });
        Assert.True(game.RunUntil(() => loaded));
        return game;
    }

    internal static GameObject Find(string name)
    {
        // Every Transform is scanned for an exact name match, and the first one found is used.
        // Unity's FindObjectsOfType skips inactive objects, so an inactive object counts as not
        // found. When two objects share a name, which one is returned depends on the search order.
        Transform t = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(x => x.name == name);
        return t == null ? null : t.gameObject;
    }

    internal static bool Settled(GameHarness game)
    {
        // Idle means no panel transition and no server connection in progress. Most waits pair it
        // with a check for a given screen.
        return !TransitionManager.Instance.IsTransitioning && !ServerConnectionManager.Instance.IsConnecting;
    }

    internal static void Open(GameHarness game, string path)
    {
        // The transition starts with a single path and a null second argument, and the test then
        // waits for it to settle.
        TransitionManager.Instance.StartTransition(new List<string> { path }, null);
        Assert.True(game.RunUntil(() => Settled(game)));
    }

    internal static void Click(Button button, UnityAction handler)
    {
        // Each call adds the handler again. Clicking the same button twice through Click therefore
        // runs the handler twice on the second click, alongside any listeners the button already
        // had.
        button.onClick.AddListener(handler);
        button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    internal static ReceivedPost LastPost(GameHarness game, string path)
    {
        // Returns the latest post whose path starts with the given prefix. LINQ's Last throws when
        // no post matches, so a missing call fails the test there.
        return game.Server.ReceivedPosts.Last(p => p.Path.StartsWith(path));
    }

    private static string Texts(IEnumerable<Component> rows, string child)
    {
        // Joins one child text per row with commas, for example "Cara,Bob,Alice".
        return string.Join(",", rows.Select(r => r.transform.Find(child).GetComponent<Text>().text));
    }

    // ---- prefabs ------------------------------------------------------------------------------

    internal static GameObject Prefab(string name, params Type[] components)
    {
        // The RectTransform comes first, so the UI components that follow find it, and the object
        // is put on the UI layer.
        GameObject go = EngineHost.CreatePrefab(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        go.layer = LayerMask.NameToLayer("UI");
        return go;
    }

    internal static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = EngineHost.CreateUIObject(name, parent.transform);
        // Components are added in the order given, so one that needs another on the same object
        // has to come after it.
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    internal static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>Sets each named serialized field of component to a new child holding type T.</summary>
    internal static void Fields<T>(Component component, params string[] names) where T : Component
    {
        // Each child takes the field's name, which is why tests can later reach it with Find, for
        // example Find("friendNum").
        foreach (string name in names) EngineHost.SetField(component, name, Child<T>(component.gameObject, name));
    }

    internal static void Objects(Component component, params string[] names)
    {
        foreach (string name in names) EngineHost.SetField(component, name, Child(component.gameObject, name));
    }

    internal static TransitionButton Transition(GameObject go, TransitionMode mode, string path = null, GameObject close = null)
    {
        // An existing TransitionButton is reused. path and closePopup are written only when given,
        // so earlier values stay otherwise.
        TransitionButton button = go.GetComponent<TransitionButton>() ?? go.AddComponent<TransitionButton>();
        EngineHost.SetField(button, "transitionMode", mode);
        if (path != null) EngineHost.SetField(button, "path", path);
        if (close != null) EngineHost.SetField(button, "closePopup", close);
        return button;
    }

    private static TransitionButton TransitionChild(Component component, string field, TransitionMode mode, string path = null)
    {
        // In ClosePopup mode the button closes the component's own object; in other modes nothing
        // is set to close.
        TransitionButton button = Transition(Child(component.gameObject, field), mode, path, mode == TransitionMode.ClosePopup ? component.gameObject : null);
        EngineHost.SetField(component, field, button);
        return button;
    }

    /// <summary>A CommonScroll with its scroll rect, mask, content and spacers, as the list windows hold it.</summary>
    private static CommonScroll Scroll(GameObject root)
    {
        // Builds root/Scroll/Content with Top and Bottom spacer children. The list windows rely on
        // the "Scroll/Content" path to find the content.
        CommonScroll scroll = root.GetComponent<CommonScroll>() ?? root.AddComponent<CommonScroll>();
        ScrollRect rect = Child<ScrollRect>(root, "Scroll");
        GameObject content = Child(rect.gameObject, "Content", typeof(VerticalLayoutGroup));
        rect.content = content.GetComponent<RectTransform>();
        EngineHost.SetField(scroll, "commonScrollRect", rect);
        EngineHost.SetField(scroll, "maskRectTransform", rect.GetComponent<RectTransform>());
        EngineHost.SetField(scroll, "contentRectTransform", content.GetComponent<RectTransform>());
        EngineHost.SetField(scroll, "topSpaceElement", Child<LayoutElement>(content, "Top"));
        EngineHost.SetField(scroll, "bottomSpaceElement", Child<LayoutElement>(content, "Bottom"));
        return scroll;
    }

    internal const string FriendListPath = "SamplePanels/Main/Friend/Window/FriendList";
    private const string FriendLabelPath = "SamplePanels/Main/Friend/Window/FriendLabel";
    private const string FriendOrderPopupPath = "SamplePanels/Main/Friend/Popup/FriendOrderSelectPopup";
    private const string FriendSelectPopupPath = "SamplePanels/Main/Friend/Popup/FriendSelectPopup";
    private const string FriendDeletePopupPath = "SamplePanels/Main/Friend/Popup/FriendDeletePopup";

    /// <summary>The friend list window, its row, the sort popup and the friend's popup.</summary>
    internal static void RegisterFriendList()
    {
        // The window carries both ShowFriendListWindow and FriendList, and both receive the same
        // order button in their friendOrderSelectButton fields.
        GameObject window = Prefab("FriendList", typeof(ShowFriendListWindow), typeof(FriendList));
        FriendList list = window.GetComponent<FriendList>();
        CommonScroll scroll = Scroll(window);
        EngineHost.SetField(list, "commonScroll", scroll);
        // Rows are placed under Content, which is where Rows and HelperRows look for them.
        list.Content = scroll.transform.Find("Scroll/Content").gameObject;
        Child(window, "FriendNoneBack");
        // friendNum is the friend count the tests read; friendMaxNum sits beside it.
        Fields<Text>(list, "friendNum", "friendMaxNum");
        GameObject order = Child(window, "OrderButton");
        Transition(order, TransitionMode.OpenPopup, FriendOrderPopupPath);
        EngineHost.SetField(list, "friendOrderSelectButton", order);
        EngineHost.SetField(window.GetComponent<ShowFriendListWindow>(), "friendOrderSelectButton", order);
        EngineHost.RegisterAsset(FriendListPath, window);

        // Each friend row is a button that opens the friend's popup.
        GameObject row = Prefab("FriendLabel", typeof(FriendLabel), typeof(Button));
        FriendLabel label = row.GetComponent<FriendLabel>();
        Fields<Image>(label, "friendIcon", "friendFlame", "jobImage");
        Fields<Text>(label, "friendName", "friendRank", "friendLevel");
        Objects(label, "flashAnime");
        EngineHost.SetField(label, "transitionButton", Transition(row, TransitionMode.OpenPopup, FriendSelectPopupPath));
        EngineHost.RegisterAsset(FriendLabelPath, row);

        GameObject popup = Prefab("FriendOrderSelectPopup", typeof(FriendOrderSelectButtonShifter));
        Transition(popup, TransitionMode.ClosePopup, null, popup);
        // Each of the eleven sort keys gets a KEYButton field holding a same-named child with
        // Image and Button, so a test can reach a key with Find, for example "LEVELButton".
        foreach (string key in new[] { "HP", "ATK", "DEF", "HEAL", "AGI", "JOB", "REGIST", "SPECIES", "LEVEL", "POTENTIAL", "RANK" })
            EngineHost.SetField(popup.GetComponent<FriendOrderSelectButtonShifter>(), key + "Button", Child(popup, key + "Button", typeof(Image), typeof(Button)));
        EngineHost.RegisterAsset(FriendOrderPopupPath, popup);

        GameObject select = Prefab("FriendSelectPopup", typeof(ShowFriendSelectPopup));
        ShowFriendSelectPopup show = select.GetComponent<ShowFriendSelectPopup>();
        Fields<Text>(show, "friendNameParam", "friendRank", "friendCharaLevel");
        Fields<Image>(show, "friendCharaIcon", "friendFlameIcon", "friendJobIcon");
        // deleteButton and lockButton are real Buttons, which lets tests check whether delete is
        // interactable after locking.
        Fields<Button>(show, "deleteButton", "lockButton");
        Objects(show, "lockOnImage");
        TransitionChild(show, "closeButton", TransitionMode.ClosePopup);
        TransitionChild(show, "informationButton", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/FriendInformation");
        TransitionChild(show, "friendAlreadyDeleteTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/FriendAlreadyDeletePopup");
        // The TransitionButton goes onto the deleteButton child that Fields created above, so
        // pressing delete opens the delete popup.
        TransitionButton delete = Transition(show.transform.Find("deleteButton").gameObject, TransitionMode.OpenPopup, FriendDeletePopupPath);
        EngineHost.RegisterAsset(FriendSelectPopupPath, select);

        GameObject deletePopup = Prefab("FriendDeletePopup", typeof(FriendDeletePopup));
        FriendDeletePopup del = deletePopup.GetComponent<FriendDeletePopup>();
        Fields<Image>(del, "friendIcon", "friendFlame");
        Fields<Text>(del, "friendName", "friendRank", "friendLevel");
        TransitionChild(del, "friendAlreadyDeleteTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/FriendAlreadyDeletePopup");
        EngineHost.RegisterAsset(FriendDeletePopupPath, deletePopup);

        // The already-deleted popup is registered once at the path that both the friend popup and
        // the delete popup open.
        EngineHost.RegisterAsset("SamplePanels/Main/Friend/Popup/FriendAlreadyDeletePopup", Prefab("FriendAlreadyDeletePopup", typeof(FriendAlreadyDeletePopup)));
    }

    private const string FriendSearchPath = "SamplePanels/Main/Friend/Window/FriendSearch";
    private const string SearchConfirmPath = "SamplePanels/Main/Friend/Popup/FriendSearchConfirmPopup";
    private const string RequestSentPath = "SamplePanels/Main/Friend/Popup/FriendSearchAndRequestSendPopup";

    /// <summary>The search window, the searched player's popup, the request-sent, reject and common error popups.</summary>
    private static void RegisterFriendSearch()
    {
        // The search window holds the player's own code, the typed code and the buttons for copy,
        // search and error.
        GameObject window = Prefab("FriendSearch", typeof(ShowFriendSearch));
        ShowFriendSearch search = window.GetComponent<ShowFriendSearch>();
        Fields<Text>(search, "friendCode", "inputFriendCode");
        TransitionChild(search, "copyButton", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/CopyPopup");
        // The search button also gets a DrataniaButton, which Search clicks instead of a plain
        // Button.
        TransitionChild(search, "friendSearchButton", TransitionMode.OpenPopup, SearchConfirmPath).gameObject.AddComponent<DrataniaButton>();
        TransitionChild(search, "ErrorTransitionButton", TransitionMode.OpenPopup);
        EngineHost.RegisterAsset(FriendSearchPath, window);

        GameObject confirm = Prefab("FriendSearchConfirmPopup", typeof(FriendSearchConfirmPopup));
        FriendSearchConfirmPopup popup = confirm.GetComponent<FriendSearchConfirmPopup>();
        Fields<Image>(popup, "friendIcon", "friendFlame", "jobImage");
        Fields<Text>(popup, "friendName", "friendLevel", "friendRank");
        Objects(popup, "flashAnime");
        // Yes goes to the request-sent popup and closes the confirm popup, which is why the
        // confirm popup is gone after a successful request.
        EngineHost.SetField(popup, "yesButtonTransition", Transition(Child(confirm, "Yes"), TransitionMode.TransitionPopup, RequestSentPath, confirm));
        TransitionChild(popup, "friendCapacityOverTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/FriendCapacityOverPopup");
        TransitionChild(popup, "helperCapacityOverTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/HelperCapacityOverPopup");
        EngineHost.RegisterAsset(SearchConfirmPath, confirm);

        GameObject sent = Prefab("FriendSearchAndRequestSendPopup", typeof(FriendSearchAndRequestSendPopup));
        // userNane is the field's name as it stands on the component.
        Fields<Text>(sent.GetComponent<FriendSearchAndRequestSendPopup>(), "userNane");
        EngineHost.RegisterAsset(RequestSentPath, sent);

        GameObject reject = Prefab("FriendSearchRejectPopup", typeof(FriendSearchRejectPopup));
        // rejectHour shows the until_requestable_hour of the answer, for example "5" from
        // Searched(5).
        Fields<Text>(reject.GetComponent<FriendSearchRejectPopup>(), "rejectHour");
        EngineHost.RegisterAsset("SamplePanels/Main/Friend/Popup/FriendSearchRejectPopup", reject);

        GameObject error = Prefab("FriendCommonErrorPopup", typeof(FriendCommonErrorPopup));
        Fields<Text>(error.GetComponent<FriendCommonErrorPopup>(), "ErrorMessage");
        EngineHost.RegisterAsset("SamplePanels/Main/Friend/Popup/FriendCommonErrorPopup", error);
    }

    /// <summary>
    /// untilHour -1 is used for a player who can be asked, and 5 for the reject case. The searched
    /// player is F77, "Dora", with code 987654321.
    /// </summary>
    private static string Searched(int untilHour)
    {
        return "{\"searched_user\":{\"uid\":\"F77\",\"name\":\"Dora\",\"rank\":\"8\",\"level\":\"12\",\"potential_level_id\":\"2\",\"character_type\":\"1\""
            + ",\"image2\":\"Chara/c77\",\"friend_code\":\"987654321\",\"until_requestable_hour\":" + untilHour + ",\"job_image\":\"Job/j2\"}}";
    }

    /// <summary>Opens the search window and searches for code as typed.</summary>
    private static ShowFriendSearch Search(GameHarness game, string code)
    {
        Open(game, FriendSearchPath);
        ShowFriendSearch search = Find("FriendSearch").GetComponent<ShowFriendSearch>();
        // The typed text is written into the field and passed to ChangePassWordText, so the window
        // sees the code as if it had been typed in.
        Find("inputFriendCode").GetComponent<Text>().text = code;
        search.ChangePassWordText(code);
        // After the click, the test waits for the window to settle, whichever popup then opens.
        Click(Find("friendSearchButton").GetComponent<DrataniaButton>(), search.OnClickSearchButton);
        Assert.True(game.RunUntil(() => Settled(game)));
        return search;
    }

    private const string PendingListPath = "SamplePanels/Main/Friend/Window/FriendApprovalPendingList";
    private const string ApprovalPopupPath = "SamplePanels/Main/Friend/Popup/FriendApprovalPopup";

    /// <summary>The pending-requests window, its row and the accept-or-refuse popup.</summary>
    private static void RegisterPendingList()
    {
        // The window loads the requests itself through GetFriendApprovalPendingData when it opens.
        GameObject window = Prefab("FriendApprovalPendingList", typeof(GetFriendApprovalPendingData), typeof(FriendApprovalPendingList));
        FriendApprovalPendingList list = window.GetComponent<FriendApprovalPendingList>();
        CommonScroll scroll = Scroll(window);
        EngineHost.SetField(list, "commonScroll", scroll);
        list.Content = scroll.transform.Find("Scroll/Content").gameObject;
        // ApprovalNoneText is the object that shows when there are no requests.
        Child(window, "ApprovalNoneText");
        Fields<Text>(list, "listLengthParam");
        EngineHost.RegisterAsset(PendingListPath, window);

        // A row opens the approval popup, and SetFriendApprovalNum marks which request it is for.
        GameObject row = Prefab("FriendApprovalBase", typeof(FriendApprovalParam), typeof(SetFriendApprovalNum), typeof(Button));
        FriendApprovalParam param = row.GetComponent<FriendApprovalParam>();
        Fields<Text>(param, "charaLevel", "userRank", "userName", "requestedAt");
        Fields<Image>(param, "friendImage", "friendFlame", "jobImage");
        Objects(param, "flashAnime");
        Transition(row, TransitionMode.OpenPopup, ApprovalPopupPath);
        EngineHost.RegisterAsset("SamplePanels/Main/Friend/Window/FriendApprovalBase", row);

        GameObject popup = Prefab("FriendApprovalPopup", typeof(SendFriendApproval));
        SendFriendApproval send = popup.GetComponent<SendFriendApproval>();
        Transition(popup, TransitionMode.TransitionPopup, null, popup);
        // The Window/UserName tree is built by hand because the popup finds these children by
        // path; tests read Window/UserName after a row is clicked.
        GameObject w = Child(popup, "Window");
        Child<Text>(w, "UserName");
        Child<Text>(w, "FriendRankParam");
        Child<Text>(w, "LevelParam");
        GameObject chara = Child(w, "CharaImage");
        Child<Image>(chara, "Flame");
        GameObject mask = Child(chara, "mask");
        Child<Image>(mask, "Image");
        Child(mask, "BackPattern");
        TransitionChild(send, "friendCapacityOverTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/FriendCapacityOverPopup");
        TransitionChild(send, "helperCapacityOverTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Friend/Popup/HelperCapacityOverPopup");
        // AcceptButton (isApproval true) and RefuseButton (false) both send through the popup's
        // one SendFriendApproval.
        foreach (bool approve in new[] { true, false })
        {
            SwitchFriendApprovalResponse response = Child<SwitchFriendApprovalResponse>(popup, approve ? "AcceptButton" : "RefuseButton");
            response.gameObject.AddComponent<Button>();
            EngineHost.SetField(response, "isApproval", approve);
            EngineHost.SetField(response, "sendFriendApproval", send);
        }
        EngineHost.RegisterAsset(ApprovalPopupPath, popup);
    }

    private static string Pending(params string[] names)
    {
        // Pending gives request ids from 501 and uids "R" plus the index. For example,
        // Pending("Eve", "Finn") gives Finn id 502, the rid the approval test expects.
        return "{\"user_friend_requests\":[" + string.Join(",", names.Select((n, i) => "{\"id\":\"" + (501 + i) + "\",\"uid\":\"R" + i + "\",\"name\":\"" + n
            + "\",\"rank\":\"3\",\"user_character_id\":\"9\",\"level\":\"7\",\"potential_level_id\":\"1\",\"image2\":\"Chara/c9\",\"job_name\":\"Mage\""
            + ",\"job_image\":\"Job/j3\",\"character_type\":\"1\",\"requested_at\":\"2017-05-0" + (i + 1) + "\"}")) + "]}";
    }

    internal const string HelperListPath = "SamplePanels/Main/Quest/NormalQuest/Window/HelperSelect";
    private const string HelperOrderPopupPath = "SamplePanels/Main/Quest/NormalQuest/Popup/HelperOrderSelectPopup";

    /// <summary>The helper list window, its row, the sort popup and the chosen helper's popup.</summary>
    internal static void RegisterHelperList()
    {
        // The helper list has its own CommonScroll and an order button that opens the helper sort
        // popup.
        GameObject window = Prefab("HelperSelect", typeof(ShowHelperListWindow), typeof(HelperSelect));
        EngineHost.SetField(window.GetComponent<HelperSelect>(), "commonScroll", Scroll(window));
        GameObject order = Child(window, "OrderButton");
        Transition(order, TransitionMode.OpenPopup, HelperOrderPopupPath);
        EngineHost.SetField(window.GetComponent<ShowHelperListWindow>(), "helperOrderSelectButton", order);
        EngineHost.RegisterAsset(HelperListPath, window);

        GameObject row = Prefab("HelperLabel", typeof(HelperLabel), typeof(Button));
        HelperLabel label = row.GetComponent<HelperLabel>();
        Fields<Text>(label, "charaLevel", "userRank", "userName");
        Fields<Image>(label, "charaFrame", "helperIcon", "jobIcon", "diceIcon");
        Objects(label, "adventurerImage", "friendImage", "flashAnime");
        // The row opens a popup with no path of its own, and the character image button carries a
        // Transition-mode button.
        Transition(row, TransitionMode.OpenPopup);
        Transition(Child(row, "CharaImageButton", typeof(HelperCharaButton)), TransitionMode.Transition);
        EngineHost.RegisterAsset("SamplePanels/Main/Quest/NormalQuest/Window/HelperLabel", row);

        GameObject popup = Prefab("HelperOrderSelectPopup", typeof(HelperOrderSelectButtonShifter));
        Transition(popup, TransitionMode.ClosePopup, null, popup);
        // The same eleven KEYButton children as the friend sort popup, here on
        // HelperOrderSelectButtonShifter.
        foreach (string key in new[] { "HP", "ATK", "DEF", "HEAL", "AGI", "JOB", "REGIST", "SPECIES", "LEVEL", "POTENTIAL", "RANK" })
            EngineHost.SetField(popup.GetComponent<HelperOrderSelectButtonShifter>(), key + "Button", Child(popup, key + "Button", typeof(Image), typeof(Button)));
        EngineHost.RegisterAsset(HelperOrderPopupPath, popup);

        // The chosen helper's popup shows icon, name and level. Tests read helperName to check
        // which helper was picked.
        GameObject chosen = Prefab("HelperSelectPopup", typeof(ShowSelectHelperPopup));
        ShowSelectHelperPopup show = chosen.GetComponent<ShowSelectHelperPopup>();
        Fields<Image>(show, "helperIcon");
        Fields<Text>(show, "helperName", "helperLevel");
        TransitionChild(show, "informationButton", TransitionMode.OpenPopup, "SamplePanels/Main/Quest/NormalQuest/Popup/HelperInformation");
        EngineHost.RegisterAsset("SamplePanels/Main/Quest/NormalQuest/Popup/HelperSelectPopup", chosen);
    }

    private static string Helper(string uid, int isFriend, int level, int hp, int dice)
    {
        // The name repeats the uid, and user_character_id is "4" followed by the level. For
        // example, level 60 gives "460".
        return "{\"uid\":\"" + uid + "\",\"user_name\":\"" + uid + "\",\"rank\":\"9\",\"is_friend\":\"" + isFriend + "\",\"friend_seq\":\"0\",\"user_character_id\":\"4" + level
            + "\",\"species_id\":\"1\",\"species_name\":\"Human\",\"job_id\":\"1\",\"job_name\":\"Knight\",\"image2\":\"Chara/h\",\"potential_level_id\":\"1\",\"level\":\"" + level
            + "\",\"character_type\":\"1\",\"hitpoint\":\"" + hp + "\",\"attack\":\"5\",\"defense\":\"5\",\"heal\":\"5\",\"agility\":\"5\",\"user_dice_id\":\"" + dice
            + "\",\"dice_id\":\"2\",\"dice_level\":\"3\",\"dice_image1\":\"Dice/d\",\"dice_image2\":\"Dice/d2\",\"job_image\":\"Job/j1\"}";
    }

    /// <summary>
    /// H1 is a friend at level 20 with HP 300, H2 a non-friend at level 60 with HP 100, and H3 a
    /// non-friend at level 40 with HP 200. The default order is therefore H2, H3, H1, and sorting
    /// by HP gives H1, H3, H2.
    /// </summary>
    internal static readonly string ThreeHelpers = "{\"helpers\":[" + Helper("H1", 1, 20, 300, 71) + "," + Helper("H2", 0, 60, 100, 72) + "," + Helper("H3", 0, 40, 200, 73) + "]}";

    private static HelperLabel[] HelperRows()
    {
        // Rows are the HelperLabels under the object that Find returns for "Content".
        return Find("Content").GetComponentsInChildren<HelperLabel>();
    }

    /// <summary>Taps the helper shown in row of the open helper list; its popup opens.</summary>
    internal static void ChooseHelper(GameHarness game, int row)
    {
        // row is an index into the list as currently sorted, so after a sort the same index may
        // pick another helper.
        HelperLabel label = HelperRows()[row];
        Click(label.GetComponent<Button>(), label.OnClickButton);
        Assert.True(game.RunUntil(() => Settled(game) && Find("HelperSelectPopup") != null));
    }

    /// <summary>The party screen's start button for stage 2 with deck 7 (what the quest and party screens leave), clicked until the start is posted.</summary>
    internal static void ClickQuestStart(GameHarness game)
    {
        // The single quest, stage 2 and deck 7 are set on DataContainer. These are the values the
        // start post carries as sid and udid.
        DataContainer data = DataContainer.Instance;
        data.questData.questType = eQuestType.single;
        data.questData.stageId = 2;
        data.deckData.userDecks = new[] { new UserDecks { id = 7 } };
        // The start button is built under PanelRoot with Button, TransitionButton and QuestStart.
        GameObject start = EngineHost.CreateUIObject("QuestStartButton", GameObject.FindWithTag("PanelRoot").transform);
        start.AddComponent<Button>();
        start.AddComponent<TransitionButton>();
        QuestStart questStart = start.AddComponent<QuestStart>();
        // One frame lets the added components start before the click.
        EngineHost.RunFrames(1);
        Click(start.GetComponent<Button>(), questStart.QuestStartRun);
        // The test waits for the start post as well as the settle, since the click alone only
        // begins the request.
        Assert.True(game.RunUntil(() => game.Server.ReceivedPosts.Any(p => p.Path.StartsWith("quests/start")) && Settled(game)));
    }

    private static string Friend(int id, string name, int level, int rank, int hp, int seq, int locked = 0)
    {
        // uid is "F" plus the id, and the character id is 100 plus the id. For example, Friend(11,
        // …) gives uid F11 and character 111. locked defaults to 0.
        return "{\"id\":\"" + id + "\",\"uid\":\"F" + id + "\",\"name\":\"" + name + "\",\"rank\":\"" + rank + "\",\"user_character_id\":\"" + (100 + id)
            + "\",\"level\":\"" + level + "\",\"potential_level_id\":\"1\",\"hitpoint\":\"" + hp + "\",\"attack\":\"10\",\"defense\":\"10\",\"heal\":\"10\",\"agility\":\"10\""
            + ",\"species_id\":\"1\",\"job_id\":\"1\",\"friend_seq\":\"" + seq + "\",\"image2\":\"Chara/c" + id + "\",\"job_name\":\"Knight\",\"job_image\":\"Job/j1\""
            + ",\"locked_flag\":\"" + locked + "\",\"character_type\":\"1\"}";
    }

    private static string Friends(params string[] friends)
    {
        // The time value is what the list stores as the last friend-list call time.
        return "{\"time\":1700000000,\"user_friends\":[" + string.Join(",", friends) + "]}";
    }

    /// <summary>
    /// Alice is id 11 at level 30, Bob id 12 at level 50 and Cara id 13 at level 40. By id, highest
    /// first, that gives Cara, Bob, Alice; by level it gives Bob, Cara, Alice.
    /// </summary>
    internal static readonly string ThreeFriends = Friends(Friend(11, "Alice", 30, 10, 300, 1), Friend(12, "Bob", 50, 20, 100, 2), Friend(13, "Cara", 40, 15, 200, 3));

    private static FriendLabel[] Rows()
    {
        // Rows come from FriendList.obj in list order.
        return Find("FriendList").GetComponent<FriendList>().obj.Select(o => o.GetComponent<FriendLabel>()).ToArray();
    }

    /// <summary>Opens the friend list and the popup of the friend shown in row.</summary>
    private static ShowFriendSelectPopup SelectFriend(GameHarness game, int row)
    {
        // The list is opened first, so row indexes follow its default order; row 1 is Bob.
        Open(game, FriendListPath);
        FriendLabel label = Rows()[row];
        Click(label.GetComponent<Button>(), label.OnClickFriendLabel);
        Assert.True(game.RunUntil(() => Settled(game) && Find("FriendSelectPopup") != null));
        return Find("FriendSelectPopup").GetComponent<ShowFriendSelectPopup>();
    }

    private static void DeleteSelected(GameHarness game)
    {
        // The delete button's TransitionButton opens the delete popup; DeleteFriend is then called
        // directly rather than through a button.
        Button delete = Find("deleteButton").GetComponent<Button>();
        Click(delete, delete.GetComponent<TransitionButton>().DoTransition);
        Assert.True(game.RunUntil(() => Settled(game) && Find("FriendDeletePopup") != null));
        Find("FriendDeletePopup").GetComponent<FriendDeletePopup>().DeleteFriend();
    }

    private static string RowNames()
    {
        return Texts(Rows(), "friendName");
    }

    // ---- jobs ---------------------------------------------------------------------------------

    [Fact]
    public void FriendListLoadsSortsByTheChosenOrderAndSendsAFavourite()
    {
        // The list sorts by the stored order, which is saved in PlayerPrefs. Locking a friend is
        // sent when the popup closes.
        using (GameHarness game = Home())
        {
            RegisterFriendList();
            game.SetAnswer("user/friends/all", ThreeFriends);
            game.SetAnswer("user/friends/lock", "{}");
            Open(game, FriendListPath);

            // No stored order: the list goes by friend id, highest first.
            Assert.Equal("Cara,Bob,Alice", RowNames());
            Assert.Equal("3", Find("friendNum").GetComponent<Text>().text);
            // The time from the friends answer is kept as the last friend-list call time.
            Assert.Equal(1700000000, DataContainer.Instance.badgeData.LastCallFriendListTime);

            Find("FriendList").GetComponent<ShowFriendListWindow>().OnClickSortButton();
            Assert.True(game.RunUntil(() => Settled(game)));
            FriendOrderSelectButtonShifter order = Find("FriendOrderSelectPopup").GetComponent<FriendOrderSelectButtonShifter>();
            // Sorting by level puts Bob (50) before Cara (40) and Alice (30); the popup closes
            // after the choice.
            Click(Find("LEVELButton").GetComponent<Button>(), order.SortLEVEL);
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendOrderSelectPopup") == null));
            Assert.Equal("Bob,Cara,Alice", RowNames());
            Assert.Equal(WindowUpdateData.eSortType.LEVEL, (WindowUpdateData.eSortType)PlayerPrefs.GetInt("FriendSortConditions"));

            // Alice's row, then the lock toggle and close: the favourite goes to the server.
            FriendLabel alice = Rows()[2];
            // After the level sort, row 2 is Alice.
            Click(alice.GetComponent<Button>(), alice.OnClickFriendLabel);
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendSelectPopup") != null));
            ShowFriendSelectPopup popup = Find("FriendSelectPopup").GetComponent<ShowFriendSelectPopup>();
            Assert.Equal("Alice", Find("friendNameParam").GetComponent<Text>().text);
            Click(Find("lockButton").GetComponent<Button>(), popup.OnclickLockButton);
            // Once locked, the friend cannot be deleted, so the delete button turns
            // non-interactable.
            Assert.False(Find("deleteButton").GetComponent<Button>().interactable);
            // The lock is posted only on close, not on the toggle.
            popup.OnButtonClosePopup();
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendSelectPopup") == null));

            ReceivedPost post = LastPost(game, "user/friends/lock/U0001");
            // ufids is Alice's friend id, 11, and flags 1 marks her as locked; the stored friend
            // list is updated to match.
            Assert.Equal("11", post.Fields["ufids"]);
            Assert.Equal("1", post.Fields["flags"]);
            FriendData data = DataContainer.Instance.friendData;
            Assert.Equal(1, data.friendList.Single(f => f.uid == "F11").lockedFlag);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void SearchByFriendCodeShowsThePlayerAndSendsTheRequest()
    {
        // Searching a valid code opens the searched player's popup. Sending from there posts the
        // request and swaps the popup for the sent popup.
        using (GameHarness game = Home())
        {
            RegisterFriendSearch();
            game.SetAnswer("user/friends/all", ThreeFriends);
            game.SetAnswer("user/friends/search", Searched(-1));
            game.SetAnswer("user/friends/request", "{}");

            Search(game, "987654321");

            // The window shows the player's own code in groups of three digits.
            Assert.Equal("123 456 789", Find("friendCode").GetComponent<Text>().text);
            Assert.Equal("987654321", LastPost(game, "user/friends/search/U0001").Fields["fc"]);
            Assert.Equal("Dora", Find("FriendSearchConfirmPopup").transform.Find("friendName").GetComponent<Text>().text);

            // SendFriendRequest is called directly on the confirm popup.
            Find("FriendSearchConfirmPopup").GetComponent<FriendSearchConfirmPopup>().SendFriendRequest();
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendSearchAndRequestSendPopup") != null));

            ReceivedPost request = LastPost(game, "user/friends/request/U0001");
            // ruid is the searched player's uid from the answer, and is_after_multi is "0" outside
            // multiplayer.
            Assert.Equal("F77", request.Fields["ruid"]);
            Assert.Equal("0", request.Fields["is_after_multi"]);
            Assert.Null(Find("FriendSearchConfirmPopup"));
            Assert.Equal("Dora", Find("userNane").GetComponent<Text>().text);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Each search error code opens its own popup with its message. Code 500 shows the connection
    /// error without a text check, and REJECTED stands for a found player with hours still to wait.
    /// </summary>
    [Theory]
    [InlineData("{\"error_code\":\"904\"}", "FriendCommonErrorPopup", "フレンド登録済みです")]
    [InlineData("{\"error_code\":\"116\"}", "FriendCommonErrorPopup", "相手のフレンド枠が上限に達しています。\n申請できませんでした。")]
    [InlineData("{\"error_code\":\"901\"}", "FriendCommonErrorPopup", "無効な数値です。\n再検索してください。")]
    [InlineData("{\"error_code\":\"903\"}", "FriendCommonErrorPopup", "自分のIDです。")]
    [InlineData("{\"error_code\":\"906\"}", "FriendCommonErrorPopup", "フレンドを検索することができませんでした。")]
    [InlineData("{\"error_code\":\"500\"}", "ConnectionErrorPopup", null)]
    [InlineData("REJECTED", "FriendSearchRejectPopup", "5")]
    public void SearchAnswerOpensThePopupForItsCode(string answer, string popup, string text)
    {
        using (GameHarness game = Home())
        {
            RegisterFriendSearch();
            game.SetAnswer("user/friends/all", ThreeFriends);
            // REJECTED is swapped for a found player who cannot be asked for 5 more hours.
            game.SetAnswer("user/friends/search", answer == "REJECTED" ? Searched(5) : answer);

            Search(game, "987654321");

            GameObject shown = Find(popup);
            Assert.NotNull(shown);
            Assert.Null(Find("FriendSearchConfirmPopup"));
            // Single requires the popup to hold exactly one Text.
            if (text != null) Assert.Equal(text, shown.GetComponentsInChildren<Text>().Single().text);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// No search is posted for the player's own code, for a friend list already at its limit (three
    /// friends against a maximum of 3), or for a code of eight digits, which leaves the search
    /// button disabled.
    /// </summary>
    [Theory]
    [InlineData("123456789", 30, "MyIdErrorPopup")]
    [InlineData("987654321", 3, "MaxFriendErrorPopup")]
    [InlineData("98765432", 30, null)]
    public void SearchIsNotSentForTheOwnCodeAFullListOrAShortCode(string code, int maxFriend, string popup)
    {
        using (GameHarness game = Home())
        {
            RegisterFriendSearch();
            game.SetAnswer("user/friends/all", ThreeFriends);
            // MaxFriend is set after Home, since Home's user load would otherwise replace it.
            DataContainer.Instance.userData.MaxFriend = maxFriend;

            Search(game, code);

            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("user/friends/search"));
            if (popup != null) Assert.NotNull(Find(popup));
            else Assert.False(Find("friendSearchButton").GetComponent<Button>().interactable);
        }
    }

    /// <summary>
    /// When the server refuses a request, the capacity or error popup opens, no sent popup appears,
    /// and the loading panel is released.
    /// </summary>
    [Theory]
    [InlineData("114", "FriendCapacityOverPopup")]
    [InlineData("116", "HelperCapacityOverPopup")]
    [InlineData("500", "ConnectionErrorPopup")]
    public void RefusedRequestOpensTheCapacityOrErrorPopup(string code, string popup)
    {
        using (GameHarness game = Home())
        {
            RegisterFriendSearch();
            game.SetAnswer("user/friends/all", ThreeFriends);
            game.SetAnswer("user/friends/search", Searched(-1));
            game.SetAnswer("user/friends/request", "{\"error_code\":\"" + code + "\"}");
            Search(game, "987654321");

            Find("FriendSearchConfirmPopup").GetComponent<FriendSearchConfirmPopup>().SendFriendRequest();
            Assert.True(game.RunUntil(() => Settled(game) && Find(popup) != null));

            Assert.Null(Find("FriendSearchAndRequestSendPopup"));
            // The loading panel must be released on this error path too.
            Assert.False(GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>().IsLoading);
        }
    }

    /// <summary>
    /// Answering a pending request posts its id and the answer, opens the result popup, and reloads
    /// the list and the count.
    /// </summary>
    [Theory]
    [InlineData("AcceptButton", "1", "FriendApprovalDonePopup")]
    [InlineData("RefuseButton", "2", "FriendApprovalRejectPopup")]
    public void PendingRequestIsAnsweredAndTheListAndCountRefresh(string button, string response, string resultPopup)
    {
        using (GameHarness game = Home())
        {
            RegisterPendingList();
            game.SetAnswer("user/friend/requests/all", Pending("Eve", "Finn"));
            game.SetAnswer("user/friend/requests/response", "{}");
            Open(game, PendingListPath);

            Assert.Equal("2", Find("listLengthParam").GetComponent<Text>().text);
            FriendApprovalPendingList list = Find("FriendApprovalPendingList").GetComponent<FriendApprovalPendingList>();
            Assert.Equal("Eve,Finn", Texts(list.obj.Select(o => o.transform), "userName"));

            SetFriendApprovalNum finn = list.obj[1].GetComponent<SetFriendApprovalNum>();
            // Row 1 is Finn, whose request id is 502.
            Click(finn.GetComponent<Button>(), finn.SetFriendApproval);
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendApprovalPopup") != null));
            Assert.Equal("Finn", Find("FriendApprovalPopup").transform.Find("Window/UserName").GetComponent<Text>().text);

            // The reload answer is switched before the reply so the refreshed list holds only Eve.
            game.SetAnswer("user/friend/requests/all", Pending("Eve"));
            SwitchFriendApprovalResponse answer = Find(button).GetComponent<SwitchFriendApprovalResponse>();
            Click(answer.GetComponent<Button>(), answer.SendFriendApproval);
            Assert.True(game.RunUntil(() => Settled(game) && Find(resultPopup) != null));

            ReceivedPost post = LastPost(game, "user/friend/requests/response/U0001");
            Assert.Equal("502", post.Fields["rid"]);
            // rf is "1" for accept and "2" for refuse.
            Assert.Equal(response, post.Fields["rf"]);
            Assert.Null(Find("FriendApprovalPopup"));
            Assert.Equal("1", Find("listLengthParam").GetComponent<Text>().text);
            // Destroyed rows stay in obj and compare equal to null under Unity, so they are
            // filtered out before the names are read.
            Assert.Equal("Eve", Texts(list.obj.Where(o => o != null).Select(o => o.transform), "userName"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// A null request list and an empty one are both handled as zero requests.
    /// </summary>
    [Theory]
    [InlineData("{\"user_friend_requests\":null}")]
    [InlineData("{\"user_friend_requests\":[]}")]
    public void NoPendingRequestShowsTheNoneTextAndACountOfZero(string answer)
    {
        using (GameHarness game = Home())
        {
            RegisterPendingList();
            game.SetAnswer("user/friend/requests/all", answer);
            Open(game, PendingListPath);

            Assert.True(Find("ApprovalNoneText").activeSelf);
            Assert.Equal("0", Find("listLengthParam").GetComponent<Text>().text);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// Deleting a friend closes the delete popup and the friend popup and reloads the list without
    /// that friend.
    /// </summary>
    [Fact]
    public void DeletedFriendLeavesTheListAndBothPopupsClose()
    {
        using (GameHarness game = Home())
        {
            RegisterFriendList();
            game.SetAnswer("user/friends/all", ThreeFriends);
            game.SetAnswer("user/friends/delete", "{}");
            // Row 1 in the default order is Bob.
            SelectFriend(game, 1);
            Assert.Equal("Bob", Find("friendNameParam").GetComponent<Text>().text);

            // The reload answer is swapped in before the delete, so the list after it lacks Bob.
            game.SetAnswer("user/friends/all", Friends(Friend(11, "Alice", 30, 10, 300, 1), Friend(13, "Cara", 40, 15, 200, 3)));
            DeleteSelected(game);
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendSelectPopup") == null));

            // fuid is Bob's uid, F12.
            Assert.Equal("F12", LastPost(game, "user/friends/delete/U0001").Fields["fuid"]);
            Assert.Null(Find("FriendDeletePopup"));
            Assert.Equal("Cara,Alice", RowNames());
            Assert.Equal("2", Find("friendNum").GetComponent<Text>().text);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// A friend already gone (delete answers 903, favourite answers 902) reloads the list and tells
    /// so; any other code shows the connection error and keeps the list.
    /// </summary>
    [Theory]
    [InlineData("delete", "903", "FriendAlreadyDeletePopup", "Cara,Alice")]
    [InlineData("delete", "500", "ConnectionErrorPopup", "Cara,Bob,Alice")]
    [InlineData("lock", "902", "FriendAlreadyDeletePopup", "Cara,Alice")]
    [InlineData("lock", "500", "ConnectionErrorPopup", "Cara,Bob,Alice")]
    public void FriendAlreadyGoneReloadsTheListOtherCodesShowTheError(string action, string code, string popup, string rows)
    {
        // The list answer is swapped only after the popup opens. Rows without Bob can therefore
        // only come from a reload after the failed call.
        using (GameHarness game = Home())
        {
            RegisterFriendList();
            game.SetAnswer("user/friends/all", ThreeFriends);
            game.SetAnswer("user/friends/" + action, "{\"error_code\":\"" + code + "\"}");
            ShowFriendSelectPopup selected = SelectFriend(game, 1);
            game.SetAnswer("user/friends/all", Friends(Friend(11, "Alice", 30, 10, 300, 1), Friend(13, "Cara", 40, 15, 200, 3)));

            if (action == "delete") DeleteSelected(game);
            else { selected.OnclickLockButton(); selected.OnButtonClosePopup(); }
            Assert.True(game.RunUntil(() => Settled(game) && Find(popup) != null));

            Assert.Equal(rows, RowNames());
            // The loading panel must be released on each of these error paths.
            Assert.False(GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>().IsLoading);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// The helper list sorts by the chosen order, and the helper picked is sent with the quest
    /// start.
    /// </summary>
    [Fact]
    public void HelperListSortsAndTheChosenHelperGoesWithTheQuestStart()
    {
        using (GameHarness game = Home())
        {
            RegisterHelperList();
            game.SetAnswer("quests/helpers", ThreeHelpers);
            Open(game, HelperListPath);

            // No stored order: the chain of tie-breakers leaves the highest level first.
            Assert.Equal("H2,H3,H1", Texts(HelperRows(), "userName"));
            // H1 is the friend among the helpers, and its row shows the friend image.
            Assert.True(HelperRows()[2].transform.Find("friendImage").gameObject.activeSelf);

            Find("HelperSelect").GetComponent<ShowHelperListWindow>().OnClickSortButton();
            Assert.True(game.RunUntil(() => Settled(game)));
            HelperOrderSelectButtonShifter order = Find("HelperOrderSelectPopup").GetComponent<HelperOrderSelectButtonShifter>();
            // Sorting by HP puts H1 (300) first and H2 (100) last.
            Click(Find("HPButton").GetComponent<Button>(), order.SortHP);
            Assert.True(game.RunUntil(() => Settled(game) && Find("HelperOrderSelectPopup") == null));
            Assert.Equal("H1,H3,H2", Texts(HelperRows(), "userName"));

            // After the HP sort, row 1 is H3.
            ChooseHelper(game, 1);
            Assert.Equal("H3", Find("helperName").GetComponent<Text>().text);

            // The party screen's start button sends the chosen helper with the quest start.
            ClickQuestStart(game);

            ReceivedPost post = LastPost(game, "quests/start/U0001");
            // huid is H3 and isf is "0" because H3 is not a friend. sid 2 and udid 7 are the
            // values ClickQuestStart set.
            Assert.Equal("H3", post.Fields["huid"]);
            Assert.Equal("0", post.Fields["isf"]);
            Assert.Equal("2", post.Fields["sid"]);
            Assert.Equal("7", post.Fields["udid"]);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
