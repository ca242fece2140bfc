/*
 * Three xUnit tests each drive a GameHarness and check their screens: a gacha draw through its
 * performance screen and back, a refused continue that leads on to the quest's sapphire shop, and
 * a held die in the shop. Each test gives canned server answers with SetAnswer, clicks objects
 * found by name and waits with RunUntil until objects exist and no transition is running. Each
 * test ends by requiring EngineHost.Exceptions to be empty. The sapphire test calls
 * RegisterSapphireShop before it builds the boss screen, so the continue popup and the screens it
 * leads to are set up when the popup opens.
 */
using System;
using System.IO;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static ShopScreens;

/// <summary>The shop's jobs off its main screen: the gacha's result, the quest's sapphire shop after a refused continue, a die's detail.</summary>
public class ShopJobTests
{
    [Fact]
    public void TheDrawsBookRollsTheCounterThenTheCardIsDealtWithItsDetail()
    {
        using (GameHarness game = new GameHarness())
        {
            GachaTests.OpenGacha(game);
            // The canned gacha/call answer holds exactly one character, made by GachaTests.Drawn
            // from "Aria" and 6. The card and detail checks below expect this name.
            game.SetAnswer("gacha/call", "{\"got_characters\":[" + GachaTests.Drawn("Aria", 6) + "]}");
            GachaTests.Draw(game, 1, "ReadyGachaPopup");
            // Draw only reaches the ready popup; the draw itself starts from that popup's
            // ExecuteButton.
            Click(GameObject.Find("ReadyGachaPopup").transform.Find("ExecuteButton").gameObject);

            // The draw leaves the gacha for its performance; the book starts the counter, which stops on a repeated number for a top-level character.
            Assert.True(game.RunUntil(() => Exists("GachaPerformance") && !Exists("Gacha") && !TransitionManager.Instance.IsTransitioning));
            Transform performance = GameObject.Find("GachaPerformance").transform;
            Click(performance.Find("Performance/Book").gameObject);
            Assert.True(game.RunUntil(() => Exists("GachaCharaList")));
            // The performance must sit under the GachaBookSelect panel of the PanelRoot-tagged
            // object, so the last wait's !Exists("GachaBookSelect") shows that the whole
            // performance has closed.
            Assert.Same(GameObject.FindWithTag("PanelRoot").transform.Find("GachaBookSelect"), performance.parent);
            Sprite[] digits = (Sprite[])Field(performance.GetComponent<GachaNumberCount>(), "numberImage");
            Transform numbers = performance.Find("Performance/Counter/Numbers");
            // Children 0, 2 and 4 of Numbers are the three digits, and each digit's sprite is
            // turned back into its index in the counter's numberImage array; a sprite not found in
            // the array gives -1. Example: sprites at index 7, 7 and 7 give {7,7,7}, which passes,
            // while {0,0,0} fails the shown[0] > 0 check.
            int[] shown = Enumerable.Range(0, 3).Select(i => Array.IndexOf(digits, numbers.GetChild(2 * i).Find("Image").GetComponent<Image>().sprite)).ToArray();
            // On failure, the message shows the digits joined, such as "707".
            Assert.True(shown[0] > 0 && shown.All(d => d == shown[0]), string.Join("", shown));

            // The card is dealt; a top-level character opens its detail at once, and the list waits for the detail's back button.
            Assert.True(game.RunUntil(() => Exists("GachCharacterDisp") && !TransitionManager.Instance.IsTransitioning));
            Transform card = performance.Find("GachaCharaList/AlignmentPanel/CharaListSingle/Character:0");
            Assert.Equal(("Aria", "Knight"), (card.Find("BackGround/Name/Text").GetComponent<Text>().text, card.Find("BackGround/Job/Text").GetComponent<Text>().text));
            Assert.Equal("Aria", ((Text)Field(UnityEngine.Object.FindObjectOfType<GachaCharacterDisp>(), "characterName")).text);
            Button cardButton = card.Find("Button").GetComponent<Button>();
            // The card's button stays disabled while the detail is open. The wait below needs it
            // to become interactable again after the detail's back button is pressed.
            Assert.False(cardButton.interactable);
            Click(GameObject.Find("GachCharacterDisp").transform.Find("BackButton").gameObject);
            Assert.True(game.RunUntil(() => !Exists("GachCharacterDisp") && cardButton.interactable));

            // The list's back button returns to the gacha.
            Settle(game);
            // The list's back button is reached through the performance transform kept from
            // before, not looked up again by name.
            Click(performance.Find("GachaCharaList/AlignmentPanel/BackButton").gameObject);
            Assert.True(game.RunUntil(() => Exists("Gacha") && !Exists("GachaBookSelect") && !TransitionManager.Instance.IsTransitioning));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    /// <summary>
    /// The asset path of the guide; its root object's name is what Exists and GameObject.Find look
    /// for.
    /// </summary>
    private const string SapphireEmpty = "SamplePanels/Main/Quest/Popup/SapphireEmpty";
    private const string QuestShop = "SamplePanels/Main/Quest/Popup/QuestSapphireShop";

    /// <summary>
    /// The continue popup's yes button and its way to the guide (over the popup), the guide with its shop button
    /// and the way on to the quest's sapphire shop, and that shop with its six slots.
    /// </summary>
    private static void RegisterSapphireShop()
    {
        // The continue popup is registered first, because the next line loads its prefab from
        // Resources to add to it.
        QuestContinueTests.RegisterPopups();
        GameObject popup = Resources.Load<GameObject>(BossScreen.ContinuePath);
        Transform yes = popup.transform.Find("Window/YesButton");
        // YesButton gets a new Button, and a persistent listener wires it to the popup's
        // OnClickContinue, so a click on it reaches the popup's own handler.
        UnityEventTools.AddPersistentListener(yes.gameObject.AddComponent<Button>().onClick, popup.GetComponent<ContinueCheckPopup>().OnClickContinue);
        // OpenPopup opens the guide on top, which is why the test still finds ContinueCheckPopup
        // afterwards.
        Route(yes.Find("GotoSappireEmptyGuide").gameObject, TransitionMode.OpenPopup, SapphireEmpty);
        Prefab(SapphireEmpty, root =>
        {
            GameObject window = Child(root, "Window");
            GameObject anchor = Child(window, "TransitionAnchor");
            Child(anchor, "OldLimitCheck", typeof(TransitionButton));
            // TransitionPopup is given the guide's root, so the shop replaces the guide; the test
            // checks that SapphireEmpty is gone.
            Route(Child(anchor, "QuestShop"), TransitionMode.TransitionPopup, QuestShop, root);
            // The ShopButton's click goes to the guide's gotoShop.
            UnityEventTools.AddPersistentListener(Child(window, "ShopButton", typeof(Button)).GetComponent<Button>().onClick, root.GetComponent<SapphireEmpty>().gotoShop);
        }, typeof(SapphireEmpty));
        Prefab(QuestShop, root =>
        {
            // Six slots, numbered 1 to 6. Each has its texts, image and button, plus a
            // DisableImage of the same number directly under the root.
            for (int i = 1; i <= 6; i++)
            {
                GameObject slot = Child(root, "SellingItemPanel" + i);
                Child(slot, "ItemText", typeof(Text));
                Child(slot, "PriceText", typeof(Text));
                Child(slot, "PanelImage", typeof(Image));
                Child(slot, "ItemButton", typeof(ExtButton));
                Child(root, "DisableImage" + i);
            }
        }, typeof(QuestSapphireShop), typeof(CompleteProject.Purchaser));
    }

    [Fact]
    public void AContinueWithTooFewSapphiresIsRefusedAndTheGuideLeadsToTheQuestsSapphireShop()
    {
        using (GameHarness game = new GameHarness())
        {
            // The stock users/get.json has its sapphire count of 30 replaced by 2. The Replace
            // needs the exact text with its spacing; if the text differs, nothing changes and the
            // user keeps 30.
            game.SetAnswer("users/get", File.ReadAllText(Path.Combine(game.DataDir, "users/get.json")).Replace("\"sapphire\": \"30\"", "\"sapphire\": \"2\""));
            game.SetAnswer("shop/sapphire", ShopTests.ShopAnswer());
            Battle.StartQuest(game, BossPhaseTests.LosingQuest);
            // Registration comes before BossScreen.Build, so the popup loaded from Resources
            // already has the yes button's listener and route when it opens.
            RegisterSapphireShop();
            BossPhase phase = BossScreen.Build(game);
            Assert.True(game.RunUntil(() => Exists("ContinueCheckPopup") && !TransitionManager.Instance.IsTransitioning));
            Transform popup = GameObject.Find("ContinueCheckPopup").transform;
            // The popup's first Text shows the user's current count of 2.
            Assert.Equal("2 sapphires", popup.GetComponentInChildren<Text>().text);

            // Three are needed: nothing is posted, the quest stays lost, and the guide opens over the popup.
            Click(popup.Find("Window/YesButton").gameObject);
            Assert.True(game.RunUntil(() => Exists("SapphireEmpty") && !TransitionManager.Instance.IsTransitioning));
            Assert.DoesNotContain(game.Server.ReceivedPosts, p => p.Path.StartsWith("quests/continue"));
            Assert.Equal(BossPhase.ePhaseStatus.BossPhaseLost, phase.phaseStatus);
            Assert.True(Exists("ContinueCheckPopup"));

            // The guide's button loads the sapphires for sale and opens the quest's shop in its place.
            Click(GameObject.Find("SapphireEmpty").transform.Find("Window/ShopButton").gameObject);
            Assert.True(game.RunUntil(() => Exists("QuestSapphireShop") && !Exists("SapphireEmpty") && !TransitionManager.Instance.IsTransitioning));
            Transform shop = GameObject.Find("QuestSapphireShop").transform;
            // Only active slots that have a PriceText are counted, each read as "item:price". The
            // two offers in ShopTests.ShopAnswer fill two slots, so exactly these two strings are
            // expected, in slot order.
            Assert.Equal(new[] { "Sapphire x10:120", "Sapphire x100:1200" }, shop.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.Find("PriceText") != null)
                .Select(t => t.Find("ItemText").GetComponent<Text>().text + ":" + t.Find("PriceText").GetComponent<Text>().text));
            Assert.True(Exists("ContinueCheckPopup"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }

    [Fact]
    public void HoldingADieInTheShopOpensItsDetailWithItsActionNames()
    {
        using (GameHarness game = new GameHarness())
        {
            Shop shop = ShopTests.OpenShop(game, ShopTests.ShopAnswer());
            // The first entry of the shop's diceContent section.
            GameObject die = ShopTests.Section(shop, "diceContent", 0);

            // Pressed, held past a second, released: the click that follows counts as a hold.
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            // The handlers are called directly, not through an input module, in the order down,
            // wait, up, click.
            foreach (IPointerDownHandler handler in die.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(pointer);
            EngineHost.RunSeconds(1.2f);
            foreach (IPointerUpHandler handler in die.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(pointer);
            die.GetComponent<Button>().OnPointerClick(pointer);

            Assert.True(game.RunUntil(() => Exists("DiceDetailPopup") && !TransitionManager.Instance.IsTransitioning));
            Transform row = GameObject.Find("DiceDetailPopup").transform.Find("Window/DiceDescription/DescriptionText1");
            Assert.Equal("Slash", row.Find("Param0").GetComponent<Text>().text);
            // Only the first action name is shown; Param1 and Param2 must both be inactive.
            Assert.False(row.Find("Param1").gameObject.activeSelf || row.Find("Param2").gameObject.activeSelf);
            // A hold opens the detail and not the purchase confirmation, and nothing at all is
            // posted to the server.
            Assert.False(Exists("DicePurchaseConfirmationPopup"));
            Assert.Empty(game.Server.ReceivedPosts);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
