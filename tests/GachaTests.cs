/*
 * Tests the gacha flow by building its screens from bare prefabs and driving them through a
 * GameHarness. OpenGacha boots to home and registers the gacha window, its info popup, the card
 * and the ready popup, wiring buttons as an inspector would. It then serves the gacha list and
 * shows the window. Draw clicks the one or ten draw button and waits for whichever popup the check
 * opens. The tests cover the listed characters, a full one-draw with its post, tracked event and
 * detail chart, and the check order: box space is refused before sapphires, including a box
 * already full in the data loaded at boot. Prefab, Route, Child, Click, Show, Settle, Field,
 * Exists and BootToHome come from ShopScreens through the static import.
 */
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ShopScreens;

/// <summary>The gacha job: its list, the box and sapphire checks, the draw and the result screen.</summary>
public class GachaTests
{
    /// <summary>
    /// Prefab path of the info popup; its shown object is named GachaInfoMordal, the name the first
    /// test waits for and finds.
    /// </summary>
    private const string InfoPopup = "SamplePanels/Main/Gacha/Popup/GachaInfoMordal";
    /// <summary>
    /// Answer for "gacha/all": one gacha with id 1, costing 5 sapphires for one draw and 50 for
    /// ten. Its two characters are listed in the order the first test expects in both the data and
    /// the popup.
    /// </summary>
    private const string GachaInfo = "{\"time\":1700000000,\"gachas\":[{\"id\":\"1\",\"name\":\"Draft\",\"sapphire\":\"5\",\"sapphire_ten_times\":\"50\",\"description\":\"d\",\"image1\":\"Gacha/g1\",\"gacha_characters\":[" +
        "{\"character_id\":\"7\",\"character_name\":\"Aria\",\"species_name\":\"Elf\",\"job_id\":\"1\",\"job_name\":\"Knight\",\"job_image1\":\"Job/1\",\"hitpoint\":\"10\",\"attack\":\"5\",\"defense\":\"4\",\"heal\":\"3\",\"agility\":\"2\",\"battle_position\":\"1\",\"image1\":\"C/7a\",\"image2\":\"C/7b\"}," +
        "{\"character_id\":\"8\",\"character_name\":\"Bram\",\"species_name\":\"Human\",\"job_id\":\"2\",\"job_name\":\"Mage\",\"job_image1\":\"Job/2\",\"hitpoint\":\"8\",\"attack\":\"7\",\"defense\":\"2\",\"heal\":\"4\",\"agility\":\"3\",\"battle_position\":\"2\",\"image1\":\"C/8a\",\"image2\":\"C/8b\"}]}]}";

    /// <summary>
    /// Builds one entry of the "gacha/call" got_characters array. The level is appended to "90" for
    /// the id and also used as potential_level_id, so level 6 gives id "906".
    /// </summary>
    internal static string Drawn(string name, int level)
    {
        return "{\"id\":\"90" + level + "\",\"character_id\":\"7\",\"character_name\":\"" + name + "\",\"description\":\"desc\",\"image1\":\"C/7a\",\"image2\":\"C/7b\",\"image3\":\"\",\"image4\":\"\",\"image5\":\"\"," +
            "\"job_id\":\"1\",\"job_name\":\"Knight\",\"job_image1\":\"Job/1\",\"hitpoint\":\"30000\",\"attack\":\"1500\",\"defense\":\"7500\",\"heal\":\"3750\",\"agility\":\"0\",\"potential_level_id\":\"" + level + "\"," +
            "\"user_dice_id\":\"3\",\"dice_count\":\"1\",\"is_new\":true,\"is_first\":false,\"sound4\":\"VOICE/aria\",\"character_voice\":\"Voice Actor\"}";
    }

    /// <summary>The gacha window (top and checks, its one and ten draw buttons, the three outcome buttons), the draw popup and the result screens.</summary>
    internal static GachaExcuteCheck OpenGacha(GameHarness game)
    {
        // The home screen must be up before the prefabs are registered and the gacha screen is
        // shown over it.
        BootToHome(game);
        // The window root carries GachaTopDisp, whose private button fields DrawButton reads, and
        // GachaExcuteCheck, which the clicks call.
        Prefab(Gacha, root =>
        {
            GachaExcuteCheck check = root.GetComponent<GachaExcuteCheck>();
            // The persistent int argument is the draw type: 1 for the one-draw button and 2 for
            // the ten-draw button. The same value later appears as gachaTransitionData.gachaType.
            UnityEventTools.AddIntPersistentListener(DrawButton(root, 1).onClick, check.DefaultGachaCheck, 1);
            UnityEventTools.AddIntPersistentListener(DrawButton(root, 2).onClick, check.DefaultGachaCheck, 2);
            // Each outcome child gets a route that opens its popup: ready to draw, not enough
            // sapphires, or box full.
            Route(Child(root, "ReadyGacha"), TransitionMode.OpenPopup, ReadyGacha);
            Route(Child(root, "NotEnough"), TransitionMode.OpenPopup, NotEnough);
            Route(Child(root, "OverCharacter"), TransitionMode.OpenPopup, OverCharacter);
            RouteButton(root, "InfoButton", TransitionMode.OpenPopup, InfoPopup);
        }, typeof(GachaTopDisp), typeof(GachaExcuteCheck));
        Prefab(InfoPopup, root =>
        {
            // Only builds the Window/CharacterList/Mask/Content chain; the first test reads the
            // listed names from the children placed under Content.
            Child(Child(Child(Child(root, "Window"), "CharacterList"), "Mask"), "Content");
            RouteButton(root, "CloseButton", TransitionMode.ClosePopup, null, root);
        }, typeof(GachaInfoMordal));
        Prefab("SamplePanels/Main/Gacha/Popup/Card", CardFace);
        Prefab(ReadyGacha, root =>
        {
            // Confirming closes the ready popup and opens both the book select and the performance
            // screen; the first test waits for the performance screen.
            Route(Child(root, "ExcuteOK"), TransitionMode.ClosePopupAndTransition, null, root).PathList = new List<string> { GachaBookSelect, GachaPerformance };
            // The execute button always passes 1 to DefaultGachaExcute, whichever draw button led
            // here.
            UnityEventTools.AddIntPersistentListener(Child(root, "ExecuteButton", typeof(Button)).GetComponent<Button>().onClick, root.GetComponent<GachaExcute>().DefaultGachaExcute, 1);
        }, typeof(GachaExcute));
        RegisterGachaResult(HeaderPanel.Path, Gacha);
        // The list answer must exist before Show, because showing the window fetches it.
        game.SetAnswer("gacha/all", GachaInfo);
        Show(game, Gacha);
        Settle(game);
        // Returns the check component of the shown window, found by its object name "Gacha".
        return GameObject.Find("Gacha").GetComponent<GachaExcuteCheck>();
    }

    /// <summary>The gacha window's one (1) or ten (2) draw button.</summary>
    internal static Button DrawButton(GameObject gacha, int type)
    {
        // Reads the private button field by name; 1 picks the one-draw button and any other type
        // picks the ten-draw button.
        return (Button)Field(gacha.GetComponent<GachaTopDisp>(), type == 1 ? "oneGachaButton" : "tenGachaButton");
    }

    /// <summary>Clicks a draw button and waits for the popup it leads to.</summary>
    internal static void Draw(GameHarness game, int type, string popup)
    {
        // The window is looked up again on each call. The assert fails if the expected popup does
        // not appear within RunUntil's frame limit.
        Click(DrawButton(GameObject.Find("Gacha"), type).gameObject);
        Assert.True(game.RunUntil(() => Exists(popup)));
        Settle(game);
    }

    [Fact]
    public void GachaListsItsCharactersDrawsOnceAndShowsTheDrawnCharacter()
    {
        using (GameHarness game = new GameHarness())
        {
            GachaExcuteCheck check = OpenGacha(game);
            // The fetched list is parsed into DataContainer before the screen is used.
            Assert.Equal(new[] { "Aria", "Bram" }, DataContainer.Instance.gachaInfoData.gachaInfo[0].gachaCharacters.Select(c => c.characterName));
            Assert.True(DrawButton(check.gameObject, 1).interactable);

            // The list of characters the gacha gives, in its info popup.
            Click(check.transform.Find("InfoButton").gameObject);
            // Waiting for the transition to end as well matters, because the close click that
            // follows would be dropped during a transition.
            Assert.True(game.RunUntil(() => Exists("GachaInfoMordal") && !TransitionManager.Instance.IsTransitioning));
            Transform info = GameObject.Find("GachaInfoMordal").transform;
            // Each child of Content is one listed character, and its name is read from
            // BackGround/Name/Text.
            Assert.Equal(new[] { "Aria", "Bram" }, info.Find("Window/CharacterList/Mask/Content").Cast<Transform>().Select(c => c.Find("BackGround/Name/Text").GetComponent<Text>().text));
            Click(info.Find("CloseButton").gameObject);
            Assert.True(game.RunUntil(() => !Exists("GachaInfoMordal") && !TransitionManager.Instance.IsTransitioning));

            // One draw with sapphires: box and balance checked, maintenance checked, then the post.
            game.SetAnswer("gacha/call", "{\"got_characters\":[" + Drawn("Aria", 6) + "]}");
            // Clearing the Adjust log leaves only this draw's event to compare.
            Adjust.trackedEvents.Clear();
            Draw(game, 1, "ReadyGachaPopup");
            Click(GameObject.Find("ReadyGachaPopup").transform.Find("ExecuteButton").gameObject);
            Assert.True(game.RunUntil(() => Exists("GachaPerformance")));
            // The post path ends with the uid U0001 from the sample user data. gid is the listed
            // gacha's id, and ctype and ptype are also expected to be "1".
            GameServer.ReceivedPost post = game.Server.ReceivedPosts.Last(p => p.Path == "gacha/call/U0001");
            Assert.Equal(new[] { "1", "1", "1" }, new[] { post.Fields["gid"], post.Fields["ctype"], post.Fields["ptype"] });
            // Exactly one event is tracked, carrying the one-draw token.
            Assert.Equal(new[] { "YOUR_ADJUST_EVENT_TOKEN_ONE" }, Adjust.trackedEvents.Select(e => e.eventToken));
            Assert.Equal(1, DataContainer.Instance.gachaTransitionData.gachaType);

            // The drawn character's card in the result list opens its detail, with the status chart.
            GameObject card = Child(GameObject.Find("GachaPerformance"), "Character:0", typeof(OnTouchCharacter));
            Route(card, TransitionMode.OpenPopup, GachaDetail);
            GameObject button = Child(card, "Button", typeof(Button));
            button.GetComponent<Button>().onClick.AddListener(card.GetComponent<OnTouchCharacter>().OnTouch);
            Settle(game);
            Click(button);
            // The status chart's MeshFilter is the signal that the detail popup has built its
            // content.
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<MeshFilter>() != null));
            GachaCharacterDisp disp = Object.FindObjectOfType<GachaCharacterDisp>();
            Assert.Equal("Aria", ((Text)Field(disp, "characterName")).text);
            Assert.Equal("CV: Voice Actor", ((Text)Field(disp, "characterVoiceText")).text);
            MeshFilter chart = Object.FindObjectOfType<MeshFilter>();
            Assert.Equal((disp.transform.Find("CharacterData/CharacterStatus"), new Vector3(0, 0, -1)), (chart.transform.parent, chart.transform.localPosition));
            // ChartPoints reduces the chart mesh to five (x, y) pairs, compared as given.
            Assert.Equal(new[] { (0d, 180d), (34.2, 11.1), (105.8, -145.6), (-52.9, -72.8), (0d, 0d) }, CharaScreens.ChartPoints(chart));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// With a 5-sapphire one draw against a 30-sapphire balance the draw is ready, and a
    /// 50-sapphire ten draw is short. A count of 100 against a max of 100 refuses even the
    /// affordable one draw, so box space is checked first.
    /// </summary>
    [Theory]
    [InlineData(1, "100", "6", "ReadyGachaPopup")]      // one draw: 5 of 30 sapphires
    [InlineData(2, "100", "6", "NotEnoughPopup")]       // ten draws: 50 of 30 sapphires
    [InlineData(1, "100", "100", "OverCharacterPopup")] // the box is full on the server
    public void DrawIsCheckedForBoxSpaceThenForTheSapphiresOfItsCount(int gachaType, string maxCharacter, string count, string popup)
    {
        using (GameHarness game = new GameHarness())
        {
            // The user answer is changed only after the window is open, so these counts reach the
            // check through users/get being asked again at draw time.
            OpenGacha(game);
            string user = System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users/get.json"));
            // Replace needs the sample file's exact spacing ("key": "value"); if the text differs,
            // nothing is replaced and the defaults stay.
            game.SetAnswer("users/get", user.Replace("\"max_character\": \"100\"", "\"max_character\": \"" + maxCharacter + "\"").Replace("\"user_character_count\": \"6\"", "\"user_character_count\": \"" + count + "\""));

            Draw(game, gachaType, popup);

            // Exactly one of the three outcome popups is open.
            Assert.Equal(1, new[] { "ReadyGachaPopup", "NotEnoughPopup", "OverCharacterPopup" }.Count(Exists));
            // The draw type is recorded even when the draw is refused.
            Assert.Equal(gachaType, DataContainer.Instance.gachaTransitionData.gachaType);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void FullBoxKnownBeforehandIsRefusedWithoutAsking()
    {
        using (GameHarness game = new GameHarness())
        {
            // The box was full when the user data was loaded; the server would now answer with room, so only the local check refuses here.
            string user = System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users/get.json"));
            // The full count is served before OpenGacha, so the user data loaded at boot already
            // holds a full box.
            game.SetAnswer("users/get", user.Replace("\"user_character_count\": \"6\"", "\"user_character_count\": \"100\""));
            OpenGacha(game);
            // The answer is restored, so a fresh users/get would report room; the popup must come
            // from the loaded data alone.
            game.SetAnswer("users/get", user);

            Draw(game, 1, "OverCharacterPopup");

            // The refusal comes before the ready popup is ever opened.
            Assert.False(Exists("ReadyGachaPopup"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
