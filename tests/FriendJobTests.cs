using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static FriendTests;

/// <summary>
/// The friends' jobs driven as a user does: the friend top and its guide, the friend request after
/// a single quest, friends' rooms in multiplayer, and the character and die lent to friends.
/// </summary>
public class FriendJobTests
{
    private const string FriendTopPath = "SamplePanels/Main/Friend/Window/FriendTop";

    /// <summary>A button the prefab wires to its TransitionButton, going to these panels.</summary>
    private static Button TransitionTo(GameObject parent, string name, params string[] paths)
    {
        GameObject go = Child(parent, name, typeof(Button));
        Transition(go, TransitionMode.Transition).PathList = paths.ToList();
        return go.GetComponent<Button>();
    }

    private static void ClickTransition(Button button)
    {
        Click(button, button.GetComponent<TransitionButton>().DoTransition);
    }

    [Fact]
    public void FriendTopShowsItsGuideOnTheFirstVisitOnly()
    {
        using (GameHarness game = Home())
        {
            TutorialTests.RegisterHelp("SamplePanels/Tutorial/Guide/FriendGuide", 1);
            HeaderPanel.Register();
            RegisterFriendList();
            game.SetAnswer("user/friends/all", ThreeFriends);
            GameObject top = Prefab("FriendTop", typeof(FriendTopDisp));
            TransitionTo(top, "FriendListButton", HeaderPanel.Path, FriendListPath);
            EngineHost.RegisterAsset(FriendTopPath, top);
            TransitionTo(Resources.Load<GameObject>(FriendListPath), "BackButton", HeaderPanel.Path, FriendTopPath);

            ClickTransition(TransitionTo(Find("Home"), "FriendButton", HeaderPanel.Path, FriendTopPath));
            GameObject page = TutorialTests.ShownPage(game, 0);
            Assert.NotNull(Find("FriendTop"));
            Assert.Equal(GameObject.FindWithTag("SubPanelRoot").transform, page.transform.parent.parent);
            Click(page.transform.Find("CloseButton").GetComponent<Button>(), page.GetComponent<TutorialHelpModalScreen>().OnClickCloseModal);
            Assert.True(game.RunUntil(() => Settled(game) && Object.FindObjectOfType<TutorialHelpContent>() == null));

            ClickTransition(Find("FriendListButton").GetComponent<Button>());
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendList") != null));
            ClickTransition(Find("BackButton").GetComponent<Button>());
            Assert.True(game.RunUntil(() => Settled(game) && Find("FriendTop") != null));
            EngineHost.RunFrames(5);

            Assert.Null(Object.FindObjectOfType<TutorialHelpContent>());
            Assert.Equal(ClientPrefs.TutorialGuide.READ, PlayerPrefs.GetInt(ConstantValue.TutorialGuide.Friend));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
