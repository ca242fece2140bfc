/*
 * Runs the start-up sequence. With a stored UID it refreshes the access token. It then either
 * resumes the tutorial or fetches daily bonus data and then quest progress. Finally it moves on
 * through a TransitionButton on this object, whose Path is taken from pathArray. Without a UID it
 * loads the tutorial prefab, and the tutorial later calls TutorialFinished to join the same chain.
 * Any server failure hands off to the TransitionButton on the ServerRequest object instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using com.adjust.sdk;

public class GameController : MonoBehaviour {
    [SerializeField]
    private string[] pathArray;

    private LoadingPanelController loadingPanelController;
    private ServerRequest serverRequest;
    private bool initialized = false;

    private void Start()
    {
        Debug.Log("GameController::Start()");

        // A GameObject tagged LoadingPanel must exist in the scene when Start runs, or this lookup
        // fails before any server call.
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        Input.multiTouchEnabled = false;

        if (ClientPrefs.Instance.userDataKey.CheckUID())
        {
            UpdateAccessToken();
        }
        else
        {
            LoadTutorial();
        }
    }

    private void UpdateAccessToken()
    {
        Debug.Log("GameController::UpdateAccessToken()");

        loadingPanelController.EnableLoadingIconAndBackground();

        DataContainer.Instance.userData.Uuid = GetOrCreateUuid();
        serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
        serverRequest.GetUpdateAccessToken(DataContainer.Instance.userData.Uuid, UpdateAccessTokenSucceeded, UpdateAccessTokenFailed);
    }

    private void UpdateAccessTokenSucceeded()
    {
        Debug.Log("GameController::UpdateAccessTokenSucceeded()");

        loadingPanelController.DisableLoadingIconAndBackground(false);

        // Any tutorialProgress other than -1 resumes the tutorial with fresh start data, and -1
        // continues straight to the daily bonus check.
        if (ClientPrefs.Instance.tutorialProgress != -1)
        {
            DataContainer.Instance.tutorialQuestStartData = new TutorialQuestStartData();
            LoadTutorial();
        }
        else
        {
            CheckAppUID();
            CheckDailyBonus();

        }
    }
    
    private void UpdateAccessTokenFailed(string errorCode)
    {
        Debug.Log("GameController::UpdateAccessTokenFailed()");

        loadingPanelController.DisableLoadingIconAndBackground(false);
        // On failure the transition is done by the ServerRequest object's own TransitionButton,
        // not by this object's path.
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    private void CheckAppUID()
    {
        if (ClientPrefs.Instance.userDataKey.CheckUID())
        {
            this.gameObject.GetComponent<TransitionButton>().Path = pathArray[0];
        }
        else
        {
            this.gameObject.GetComponent<TransitionButton>().Path = pathArray[1];
        }
    }

    private IEnumerator StartTransition()
    {
        while (!initialized) { yield return null; }

        this.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    private void CheckDailyBonus()
    {
        Debug.Log("GameController::CheckDailyBonus()");

        loadingPanelController.DisableLoadingIconAndBackground(false);
        loadingPanelController.EnableLoadingIconAndBackground();

        // This is fetched again here because the tutorial route reaches CheckDailyBonus without
        // UpdateAccessToken having set serverRequest.
        serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
        serverRequest.GetDailyBonusData(GetDailyBonusDataSucceeded, Failed);
    }

    private void LoadTutorial()
    {
        DataContainer.Instance.userData.Uuid = GetOrCreateUuid();

        GameObject nextObject = ResourceManager.Instance.GetPrefab(pathArray[2]);
        // The prefab is renamed to the last segment of its resource path, so "a/b/Tutorial"
        // becomes "Tutorial".
        nextObject.name = Path.GetFileName(pathArray[2]);

    }

    /// <summary>
    /// Public entry used when the tutorial ends. It sends the tracking event and then follows the
    /// same steps as a successful token refresh.
    /// </summary>
    public void TutorialFinished()
    {
		AdjustEvent adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN");
		Adjust.trackEvent(adjustEvent);

		CheckAppUID();
		CheckDailyBonus();
    }

    private void GetDailyBonusDataSucceeded()
    {
        Debug.Log("GameController::Succeeded()");

        serverRequest.GetQuestProgress(Succeeded, Failed);
    }

    private void Succeeded()
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);

        // This replaces the Path that CheckAppUID set earlier: index 3 is used when the bonus flag
        // is set, otherwise index 0.
        if (DataContainer.Instance.dailyBonusData.dailyBonusAcquiredFlag)
        {
            this.gameObject.GetComponent<TransitionButton>().Path = pathArray[3];
            this.gameObject.GetComponent<TransitionButton>().DoTransition();
        }
        else
        {
            this.gameObject.GetComponent<TransitionButton>().Path = pathArray[0];
            this.gameObject.GetComponent<TransitionButton>().DoTransition();
        }
    }

    private void Failed(string errorCode)
    {
        Debug.Log("GameController::Failed()");

        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>
    /// PlayerPrefs.GetString returns an empty string for a missing key, which triggers creation.
    /// The new id is a GUID with hyphens removed (32 hex characters) and is saved so later launches
    /// reuse it.
    /// </summary>
    private string GetOrCreateUuid()
    {
        Debug.Log("InputNickName::GetOrCreateUuid()");

        string uuid = PlayerPrefs.GetString("uuid");
        if (uuid != string.Empty)
        {
            return uuid;
        }

        uuid = System.Guid.NewGuid().ToString().Replace("-", string.Empty);
        PlayerPrefs.SetString("uuid", uuid);
        PlayerPrefs.Save();

        return uuid;
    }
}
