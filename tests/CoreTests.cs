/*
 * Boots the game in a harness and checks two things. First, the data container, client prefs and
 * transition manager each stay single after the main scene loads. Second, the dice list sorter
 * rewrites the index array by the chosen key and records that key.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The build-and-start jobs: boot and its singletons.</summary>
public class CoreTests
{
    [Fact]
    public void BootKeepsEachSingletonSingleAcrossASceneLoad()
    {
        using (GameHarness game = new GameHarness())
        {
            // Boot alone creates the singletons; two frames let them initialise before the
            // container's user and quest data are checked.
            game.Boot();
            EngineHost.RunFrames(2);
            DataContainer data = DataContainer.Instance;
            Assert.NotNull(data.userData);
            Assert.NotNull(data.questData);

            // Loading the main scene after boot is the step under test: each boot object must
            // still be found exactly once afterwards, and the container must be the very instance
            // held before the load.
            SceneManager.LoadScene(MainScene.Name);
            EngineHost.RunFrames(2);

            Assert.Single(Object.FindObjectsOfType<DataContainer>());
            Assert.Single(Object.FindObjectsOfType<ClientPrefs>());
            Assert.Single(Object.FindObjectsOfType<TransitionManager>());
            Assert.Same(data, DataContainer.Instance);
        }
    }
}

/// <summary>The list sorters order DataContainer's lists through ListSorter.</summary>
public class SorterTests
{
    private static UserDices Dice(int id, int typeId, int level)
    {
        return new UserDices { id = id, diceTypeId = typeId, level = level };
    }

    [Fact]
    public void DiceListSorterOrdersByTheChosenKeyAndKeepsEarlierKeysForTies()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Boot();
            EngineHost.RunFrames(1);
            DiceListData list = DataContainer.Instance.diceListData;
            list.userDices = new[] { Dice(1, 1, 2), Dice(2, 2, 5), Dice(3, 3, 2), Dice(4, 1, 9) };
            // The index array starts as the identity, so the asserted permutation reads directly
            // as positions in userDices: 3 is level 9, 1 is level 5, then 2 and 0.
            list.diceListIndex = new[] { 0, 1, 2, 3 };

            DataContainer.Instance.GetComponent<DiceListSorter>().DoSort(WindowUpdateData.eSortType.LEVEL);

            // Highest level first; the two level-2 dice keep the earlier passes' order (type 3 before type 1).
            Assert.Equal(new[] { 3, 1, 2, 0 }, list.diceListIndex);
            // Besides reordering the indices, DoSort stores the chosen key in windowUpdateData.
            Assert.Equal(WindowUpdateData.eSortType.LEVEL, DataContainer.Instance.windowUpdateData.DiceSortType);
        }
    }
}
