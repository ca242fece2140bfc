/*
 * Tests home and menu behaviour built on GameHarness and the ShopScreens helpers. Each test boots
 * to home, registers a bare popup or screen, and clicks it open with an Opener button or the
 * header. Covered are the user name change with its NG-word refusal and header refresh, and the
 * information popup's web view with a close path that depends on whether the header is open. The
 * header's "+" buttons scrolling the shop and the Escape key quitting are also covered.
 */
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ShopScreens;

/// <summary>The home and menu jobs: the user name, the information popup, the header's "+" buttons, the back key.</summary>
public class MenuTests
{
    /// <summary>
    /// Prefab path of the name change popup; its shown object is named UserDataPopup.
    /// </summary>
    private const string UserDataPopup = "SamplePanels/Main/Menu/Popup/UserDataPopup";
    private const string InformationPopup = "SamplePanels/Main/Home/Popup/InformationPopup";

    /// <summary>A button on the current screen whose TransitionButton opens the popup at path, as the menu's buttons do.</summary>
    private static GameObject Opener(string path)
    {
        // Child creates the "Open" button under the current PanelRoot.
        GameObject go = Child(GameObject.FindWithTag("PanelRoot"), "Open", typeof(Button));
        // The route's DoTransition is added as a persistent onClick listener, so Click runs the
        // transition like an inspector-wired button.
        UnityEventTools.AddPersistentListener(go.GetComponent<Button>().onClick, Route(go, TransitionMode.OpenPopup, path).DoTransition);
        return go;
    }

    [Fact]
    public void ChangingTheUserNameRefusesAnNgNameAndPostsAGoodOneShownInTheHeader()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            Prefab(UserDataPopup, root =>
            {
                MenuUserData menu = root.GetComponent<MenuUserData>();
                // LimitStringLength is set to 10 on the popup's script.
                EngineHost.SetField(menu, "LimitStringLength", 10);
                Route(menu, "ngPopupTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Menu/Popup/NgWordPopup");
                Route(menu, "changeUserNameSuccessTransition", TransitionMode.OpenPopup, "SamplePanels/Main/Menu/Popup/ChangeUserNameSuccessPopup");
                // The modify button calls OnClickChangeButton, which either opens the NG popup or
                // posts the rename.
                UnityEventTools.AddPersistentListener(root.transform.Find("modifyButton").GetComponent<Button>().onClick, menu.OnClickChangeButton);
            }, typeof(MenuUserData), typeof(CheckNgWord));
            // The header is opened so its textName shows the name fetched after the rename.
            HeaderPanel.Open(game);
            game.SetAnswer("users/rename", "{}");
            // Every occurrence of the sample user name in the user data is replaced. The users/get
            // that follows the rename then returns the new name, which the header must show.
            game.SetAnswer("users/get", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "users/get.json")).Replace("Tester", "Rika"));
            Click(Opener(UserDataPopup));
            Settle(game);
            Transform popup = GameObject.Find("UserDataPopup").transform;
            InputField field = popup.Find("afterUserNameField").GetComponent<InputField>();
            field.onValueChanged.AddListener(popup.GetComponent<MenuUserData>().OnValueChanged);   // the field's dynamic (string) entry

            // This name is refused locally: the NG popup opens, the field is emptied, and no
            // rename is posted.
            field.text = "Hero69";
            Click(popup.Find("modifyButton").gameObject);
            Settle(game);
            Assert.True(Exists("NgWordPopup"));
            Assert.Equal("", field.text);
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("users/rename"));

            // The trailing tab is removed before posting, since the posted name is expected
            // without it.
            field.text = "Rika\t";
            Click(popup.Find("modifyButton").gameObject);
            Assert.True(game.RunUntil(() => Exists("ChangeUserNameSuccessPopup")));
            Assert.Equal("Rika", game.Server.ReceivedPosts.Single(p => p.Path == "users/rename/U0001").Fields["name"]);
            Assert.Equal("Rika", GameObject.FindWithTag("UserParam").transform.Find("textName").GetComponent<Text>().text);
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// The close button closes the popup alone when the header is open. Otherwise it goes home
    /// through the footer, header and home path.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void InformationPopupLoadsTheNoticePageAndClosesAloneUnderTheHeaderOrElseGoesHome(bool headerOpen)
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            Prefab(InformationPopup, root =>
            {
                InformationPopup info = root.GetComponent<InformationPopup>();
                // Route returns the TransitionButton set in the script's field, and its ClosePopup
                // is pointed at the popup root.
                Route(info, "closeButton", TransitionMode.ClosePopup, null).ClosePopup = root;
                TransitionButton home = Route(info, "homeTransitionButton", TransitionMode.ClosePopupAndTransition, null);
                home.ClosePopup = root;
                home.PathList = new System.Collections.Generic.List<string> { "SamplePanels/Main/Footer", HeaderPanel.Path, "SamplePanels/Main/Home/Window/Home" };
                // The Close child calls OnClickCloseButton, which picks between the close-only and
                // go-home transitions.
                UnityEventTools.AddPersistentListener(Child(root, "Close", typeof(Button)).GetComponent<Button>().onClick, info.OnClickCloseButton);
            }, typeof(InformationPopup));
            if (headerOpen) HeaderPanel.Open(game);
            Click(Opener(InformationPopup));
            Settle(game);

            GameObject popup = GameObject.Find("InformationPopup");
            // The web view loads asynchronously, so frames run until WebViewController reports it
            // loaded.
            Assert.True(game.RunUntil(() => popup.GetComponent<WebViewController>().IsLoaded));
            DrataniaWebView view = popup.GetComponent<DrataniaWebView>();
            // Boot registers the server's base URL plus "web/" as the web root, and the info page
            // path is appended to it.
            Assert.Equal(game.Server.BaseUrl + "web/" + ConstantValue.WebUrl.InfoPath, view.url);
            Assert.True(view.IsShown);
            Assert.False(popup.transform.Find("BackButton").gameObject.activeSelf);

            Click(popup.transform.Find("Close").gameObject);
            Settle(game);
            Assert.False(Exists("InformationPopup"));
            Assert.NotNull(GameObject.FindWithTag("Header"));
            // The footer appears only when the popup went home, which is the case without the
            // header.
            Assert.Equal(!headerOpen, Exists("Footer"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void HeadersCoinAndSapphirePlusOpenTheShopAtThatSection()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            RegisterShop();
            // An empty shop list is enough for the shop screen to open and scroll.
            game.SetAnswer("shop/all", "{\"age_type\":1,\"monthly_purchase\":0,\"sapphires\":[],\"coins\":[],\"dices\":[],\"dice_levels\":[],\"extensions\":[]}");
            HeaderPanel.Open(game);

            Click(GameObject.FindWithTag("Header").transform.Find("CoinPlus").gameObject);
            Settle(game);
            RectTransform content = (RectTransform)Field(GameObject.Find("Shop").GetComponent<Shop>(), "contentRectTransform");
            // The coin "+" scrolls the content to y 1400. The wait is capped at 300 frames because
            // the scroll animates.
            Assert.True(game.RunUntil(() => content.anchoredPosition.y == 1400f, 300));

            Click(GameObject.FindWithTag("Header").transform.Find("SapphirePlus").gameObject);
            // The sapphire "+" scrolls the same content back to y 0.
            Assert.True(game.RunUntil(() => content.anchoredPosition.y == 0f, 300));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void TheBackKeyQuitsTheGame()
    {
        using (GameHarness game = new GameHarness())
        {
            BootToHome(game);
            // The scene object the quit script sits on.
            new GameObject("QuitOnEscapeOrBack").AddComponent<QuitOnEscapeOrBack>();
            // Two frames let the script start, and no quit is requested without a key.
            EngineHost.RunFrames(2);
            Assert.False(Application.quitRequested);

            // Escape is held down for the next frame, which is when the script is expected to
            // request the quit.
            EngineHost.SetKey(KeyCode.Escape, true);
            EngineHost.RunFrames(1);

            Assert.True(Application.quitRequested);
        }
    }
}
