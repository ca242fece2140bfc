/*
 * Loads the event quest list from the server when the panel is shown, then lets the user switch
 * the list between single and multi play. PanelUpdate registers pause actions, shows the loading
 * overlay and keeps the success and failure callbacks. The request handlers build the list, hide
 * the overlay and call those callbacks. The EventQuestList on this object is also stored in the
 * shared DataContainer, so ResumeAction can rebuild it after the app resumes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventListWindow : TransitionPanel
{
    private ServerRequest serverRequest;
    private System.Action succeeded;
    private System.Action failed;
    private LoadingPanelController loadingPanelController;
    private DataContainer dataContainer;
    private EventQuestList eventQuestList;
    private AppPauseManager appPauseManager;

    [SerializeField] private Button singlePlayButton;
    [SerializeField] private Button multiPlayButton;
    [SerializeField] private GameObject singlePlayDisableImage;
    [SerializeField] private GameObject multiPlayDisableImage;

    protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
    {
        appPauseManager = GameObject.FindWithTag("GameController").GetComponent<AppPauseManager>();
        appPauseManager.AddAction(SuspendAction, ePauseActionType.suspend);
        appPauseManager.AddAction(ResumeAction, ePauseActionType.resume);
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        loadingPanelController.EnableLoadingIconAndBackground();

        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        this.succeeded = succeeded;
        this.failed = failed;
        serverRequest.GetEventQuestListData(GetEventQuestDataSucceeded, GetEventQuestDataFailed);
    }

    private void GetEventQuestDataSucceeded()
    {
        // Each successful load starts in single mode, whatever mode was active before.
        dataContainer.questData.questType = eQuestType.single;

        eventQuestList = this.GetComponent<EventQuestList>();
        dataContainer.listWindowData.eventQuestList = this.eventQuestList;

        eventQuestList.SetScroll();
        ShiftButtonView();

        loadingPanelController.DisableLoadingIconAndBackground(false);
        succeeded();
    }

    /// <summary>
    /// Reports the failure to the caller first, then hides the overlay and fires the
    /// TransitionButton on the server connection object.
    /// </summary>
    private void GetEventQuestDataFailed(string errorCode)
    {
        failed();

        loadingPanelController.DisableLoadingIconAndBackground(false);

        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    private void ShiftButtonView()
    {
        // The active mode's button is made non-clickable with its disable image hidden; the other
        // mode's button is clickable with its disable image shown.
        if(dataContainer.questData.questType == eQuestType.single)
        {
            singlePlayButton.interactable = false;
            singlePlayDisableImage.SetActive(false);
            multiPlayButton.interactable = true;
            multiPlayDisableImage.SetActive(true);
        }
        else
        {
            singlePlayButton.interactable = true;
            singlePlayDisableImage.SetActive(true);
            multiPlayButton.interactable = false;
            multiPlayDisableImage.SetActive(false);
        }
    }

    /// <summary>
    /// Maps 1 to single and 2 to multi. Any other value logs an error and becomes None, which
    /// differs from a real mode, so the list is still rebuilt. Choosing the mode already shown
    /// returns without rebuilding.
    /// </summary>
    public void OnClickSwitchPlayModeButton(int questType)
    {
        eQuestType changedQuestType;
        switch(questType)
        {
            case 1:
                changedQuestType = eQuestType.single;
                break;
            case 2:
                changedQuestType = eQuestType.multi;
                break;
            default:
                Debug.LogError("EventListWindow::OnClickSwitchPlayModeButton() questType is Error");
                changedQuestType = eQuestType.None;
                break;
        }

        if (changedQuestType == dataContainer.questData.questType)
        {
            return;
        }

        dataContainer.questData.questType = changedQuestType;
        ShiftButtonView();

        // Old entries are destroyed and the content is moved back to its origin before SetScroll
        // rebuilds, so the new list starts at the top without leftovers.
        if(eventQuestList.obj != null)
        {
            for (int i = 0; i < eventQuestList.obj.Length; ++i)
            {
                Destroy(eventQuestList.obj[i]);
            }
        }

        eventQuestList.Content.transform.localPosition = new Vector3(0f, 0f, 0f);
        eventQuestList.SetScroll();
    }

    private void SuspendAction()
    {
    }

    private void ResumeAction()
    {
        // Rebuilds the list through the shared reference after resume, once the list has been set.
        if (dataContainer.listWindowData.eventQuestList == null)
        {
            return;
        }

        // obj is null when no entries have been built; then the scroll is only reset and rebuilt.
        if (dataContainer.listWindowData.eventQuestList.obj != null)
        {
            for (int i = 0; i < dataContainer.listWindowData.eventQuestList.obj.Length; ++i)
            {
                Destroy(dataContainer.listWindowData.eventQuestList.obj[i]);
            }
        }

        dataContainer.listWindowData.eventQuestList.Content.transform.localPosition = new Vector3(0f, 0f, 0f);
        dataContainer.listWindowData.eventQuestList.SetScroll();
    }

    /// <summary>
    /// Unregisters the actions that PanelUpdate added.
    /// </summary>
    private void OnDestroy()
    {
        appPauseManager.RemoveAction(SuspendAction, ePauseActionType.suspend);
        appPauseManager.RemoveAction(ResumeAction, ePauseActionType.resume);
    }
}
