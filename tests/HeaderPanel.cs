using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The header panel "SamplePanels/Main/Header" as its prefab holds it: GetUserData and Header on
/// the root (tagged Header), DispUserData with the user's numbers on its child UserParam (tagged
/// UserParam). Scripts find both by tag while the panel is open. Use Register() when a transition of
/// the test lists HeaderPanel.Path itself, or Open(game) to open the header on its own (after boot);
/// Text(field) reads one of DispUserData's texts, e.g. "textCoin". Its coin and sapphire "+" buttons
/// (CoinPlus, SapphirePlus) open the shop (ShopScreens.Shop) at that section.
/// </summary>
public static class HeaderPanel
{
    public const string Path = "SamplePanels/Main/Header";

    public static void Register()
    {
        GameObject header = EngineHost.CreatePrefab("Header", typeof(RectTransform), typeof(GetUserData), typeof(Header));
        header.layer = LayerMask.NameToLayer("UI");
        header.tag = "Header";
        EngineHost.SetField(header.GetComponent<Header>(), "HeaderButtonBlocker", EngineHost.CreateUIObject("HeaderButtonBlocker", header.transform));
        GameObject param = EngineHost.CreateUIObject("UserParam", header.transform);
        param.tag = "UserParam";
        EngineHost.SetField(header.GetComponent<GetUserData>(), "UserParam", param);
        DispUserData disp = param.AddComponent<DispUserData>();
        foreach (string name in new[] { "textRank", "textCoin", "textSapphire", "textExp", "textStamina", "textMaxStamina", "textStaminaMaxDate" })
            EngineHost.SetField(disp, name, EngineHost.CreateUIObject(name, param.transform).AddComponent<TextMeshProUGUI>());
        EngineHost.SetField(disp, "textName", EngineHost.CreateUIObject("textName", param.transform).AddComponent<Text>());
        foreach (string name in new[] { "expGauge", "StaminaGauge" })
            EngineHost.SetField(disp, name, EngineHost.CreateUIObject(name, param.transform).AddComponent<Image>());
        Header handler = header.GetComponent<Header>();
        PlusButton(handler, "CoinPlus", "coinButtonTransition", handler.OnClickCoinPlus);
        PlusButton(handler, "SapphirePlus", "sapphireButtonTransition", handler.OnClickSapphirePlus);
        EngineHost.RegisterAsset(Path, header);
    }

    /// <summary>A "+" button: its onClick runs Header's handler, whose TransitionButton (the field) opens the shop.</summary>
    private static void PlusButton(Header header, string name, string field, UnityEngine.Events.UnityAction onClick)
    {
        GameObject plus = EngineHost.CreateUIObject(name, header.transform);
        TransitionButton transition = plus.AddComponent<TransitionButton>();
        transition.TransitionMode = TransitionMode.Transition;
        transition.PathList = new System.Collections.Generic.List<string> { "SamplePanels/Main/Footer", Path, ShopScreens.Shop };
        EngineHost.SetField(header, field, transition);
        UnityEditor.Events.UnityEventTools.AddPersistentListener(plus.AddComponent<Button>().onClick, onClick);
    }

    /// <summary>Registers the header and opens it by a button's screen transition, which fetches the user's data.</summary>
    public static void Open(GameHarness game)
    {
        Register();
        game.RunUntil(() => !TransitionManager.Instance.IsTransitioning);   // a click during a transition is dropped
        GameObject button = EngineHost.CreateUIObject("ToHeader", GameObject.FindWithTag("PanelRoot").transform);
        TransitionButton transition = button.AddComponent<TransitionButton>();
        transition.TransitionMode = TransitionMode.Transition;
        transition.PathList = new System.Collections.Generic.List<string> { Path };
        button.AddComponent<Button>().onClick.AddListener(transition.DoTransition);
        button.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        game.RunUntil(() => !TransitionManager.Instance.IsTransitioning);
    }

    public static string Text(string field)
    {
        return GameObject.FindWithTag("UserParam").transform.Find(field).GetComponent<TextMeshProUGUI>().text;
    }
}
