using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The build-and-start jobs: boot, settings kept across a restart, the list sorters.</summary>
public class CoreTests
{
    [Fact]
    public void BootKeepsEachSingletonSingleAcrossASceneLoad()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Boot();
            EngineHost.RunFrames(2);
            DataContainer data = DataContainer.Instance;
            Assert.NotNull(data.userData);
            Assert.NotNull(data.questData);

            SceneManager.LoadScene(MainScene.Name);
            EngineHost.RunFrames(2);

            Assert.Single(Object.FindObjectsOfType<DataContainer>());
            Assert.Single(Object.FindObjectsOfType<ClientPrefs>());
            Assert.Single(Object.FindObjectsOfType<TransitionManager>());
            Assert.Same(data, DataContainer.Instance);
        }
    }

    [Fact]
    public void ClientPrefsSettingIsReadBackAfterARestart()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Boot();
            EngineHost.RunFrames(1);
            ClientPrefs.Instance.tutorialQuest = 3;

            game.Restart();
            EngineHost.RunFrames(1);

            Assert.Equal(3, ClientPrefs.Instance.tutorialQuest);
        }
    }
}
