/*
 * Tests boot and login by starting the main scene through GameHarness.Boot. A returning player (a
 * uid and a Tutorial value set in PlayerPrefs) gets the access token, and the GameController path
 * is chosen by the daily bonus flag. A new player gets a 32-character uuid that survives a restart
 * on the same PlayerPrefs folder. A server error code moves the connection to failed, shows the
 * error popup and reaches a request's error callback.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The server connection and the login flow, from the start.</summary>
public class LoginTests
{
    /// <summary>
    /// The TransitionButton on the object tagged GameController holds the path login chose; the
    /// theory compares it to MainScene.GameControllerPaths.
    /// </summary>
    private static TransitionButton ControllerButton()
    {
        return GameObject.FindWithTag("GameController").GetComponent<TransitionButton>();
    }

    /// <summary>
    /// True when any found Transform has exactly this name.
    /// </summary>
    private static bool Exists(string name)
    {
        return Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
    }

    /// <summary>
    /// A bonus flag of "true" leads to path index 3 and the daily bonus popup; "false" leads to
    /// index 0 and Home.
    /// </summary>
    [Theory]
    [InlineData("true", 3, "DailyBonusPopup")]
    [InlineData("false", 0, "Home")]
    public void ReturningPlayerGetsATokenAndTheDailyBonusOrHomePath(string bonusFlag, int pathIndex, string screen)
    {
        using (GameHarness game = new GameHarness())
        {
            game.SetAnswer("daily/bonuses/get", "{\"daily_bonus_acquired_flag\":\"" + bonusFlag + "\",\"acquired_daily_bonus\":{\"image1\":\"Item/item_coin\"},\"daily_bonuses_histories\":[],\"special_daily_bonuses\":[]}");
            // PlayerPrefs live in the harness's fresh folder, so these values must be set before
            // Boot reads them.
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", -1);
            game.Boot();

            Assert.True(game.RunUntil(() => Exists(screen)));

            Assert.Equal("sample-access-token-0001", DataContainer.Instance.userData.AccessToken);
            Assert.Equal(MainScene.GameControllerPaths[pathIndex], ControllerButton().Path);
            Assert.NotEmpty(PlayerPrefs.GetString("uuid"));
        }
    }

    [Fact]
    public void NewPlayerKeepsAFreshUuidAndGetsTheTutorial()
    {
        using (GameHarness game = new GameHarness())
        {
            // With no uid stored, boot takes the new-player route into the tutorial.
            game.Boot();
            Assert.True(game.RunUntil(() => Exists("TutorialControl")));

            string uuid = PlayerPrefs.GetString("uuid");
            Assert.Equal(32, uuid.Length);
            Assert.Equal(uuid, DataContainer.Instance.userData.Uuid);

            // Restart reuses PrefsDir, so the stored uuid must still be there after two frames of
            // the new run.
            game.Restart();
            EngineHost.RunFrames(2);
            Assert.Equal(uuid, PlayerPrefs.GetString("uuid"));
        }
    }

    [Fact]
    public void ServerErrorReachesFailedWithItsCodeAndTheErrorPopup()
    {
        using (GameHarness game = new GameHarness())
        {
            // A null answer deletes the file, so only the error answer of users/get takes effect.
            game.SetAnswer("daily/bonuses/get", null);
            game.SetAnswer("users/get", "{\"error_code\":\"121\",\"error_message\":\"refused\"}");
            PlayerPrefs.SetString("uid", "U0001");
            PlayerPrefs.SetInt("Tutorial", -1);
            game.Boot();

            Assert.True(game.RunUntil(() => Exists("ConnectionErrorPopup")));
            Assert.Equal(eServerStatus.failed, ServerConnectionManager.Instance.ServerStatus);

            string code = null;
            ServerRequest request = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
            // A direct call on the same ServerRequest passes the server's error_code to its error
            // callback.
            request.GetUserData(() => code = "succeeded", error => code = error);
            Assert.True(game.RunUntil(() => code != null));
            Assert.Equal("121", code);
        }
    }
}
