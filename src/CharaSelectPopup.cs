/*
 * Shows the selected character's name, level, image and lock toggle from the DataContainer. When
 * the popup is left by any of its three exits, it sends a lock change to the server if the toggle
 * differs from the stored flag. Each exit first sets transitionButton, then calls
 * ChangeLockStateAndTransition. That method either transitions at once, or posts the lock and
 * transitions in Succeeded after updating the stored flag, re-sorting and invoking the shared list
 * refresh action. On failure only the loading panel is hidden and no transition fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class CharaSelectPopup : MonoBehaviour
{
    private DataContainer dataContainer;
    private LoadingPanelController loadingPanelController;
    private ServerRequest serverRequest;
    private CharaListSorter charaListSorter;

    /// <summary>
    /// Chosen by whichever exit handler runs. It must be set before ChangeLockStateAndTransition,
    /// which dereferences it.
    /// </summary>
    private TransitionButton transitionButton;

    [SerializeField] private Text charaNameParam;
    [SerializeField] private Text charaLevelParam;
    [SerializeField] private Toggle lockState;
    [SerializeField] private CharaLock CharaLock;
    [SerializeField] private TransitionButton informationTransition;
    [SerializeField] private TransitionButton changeDiceTransition;
    [SerializeField] private Image charaImage;
 
    /// <summary>
    /// Index into charaListData.userCharacters, read from the shared selection in
    /// ShowSelectCharaPopupParam.
    /// </summary>
    private int selectCharaListNum;

    private int imageIdParam;

    /// <summary>
    /// Pending lock state, 1 for locked and 0 otherwise. The toggle edits it, and it is compared
    /// with the stored lockedFlag on exit.
    /// </summary>
    private int lockFlag;

    [NonSerializedAttribute] public int userCharaId;

    /// <summary>
    /// ChangeLockStateAndTransition declares a local with the same name, so that method does not
    /// write this field.
    /// </summary>
    [NonSerializedAttribute]public int sendLockFlag;

    // Use this for initialization
    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        charaListSorter = GameObject.FindWithTag("DataContainer").GetComponent<CharaListSorter>();
        // Tells the shared list data that this popup is open.
        dataContainer.listWindowData.isCharaSelectPopup = true;
        ShowSelectCharaPopupParam();
 
    }

    /// <summary>
    /// It is displayed in the selected character, about the information of a character of
    /// </summary>
    private void ShowSelectCharaPopupParam()
    {
        Debug.Log("CharaSelectPopup::ShowSelectCharaPopupParam()");
        selectCharaListNum = dataContainer.charaListData.selectCharaListNum;
        charaNameParam.text = dataContainer.charaListData.userCharacters[selectCharaListNum].characterName;
        charaLevelParam.text = dataContainer.charaListData.userCharacters[selectCharaListNum].level.ToString();
        userCharaId = dataContainer.charaListData.userCharacters[selectCharaListNum].id;
        charaImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaListData.userCharacters[selectCharaListNum].image2);
        lockFlag = dataContainer.charaListData.userCharacters[selectCharaListNum].lockedFlag;
        // Any stored flag other than 1 shows the toggle as off.
        lockState.isOn = (lockFlag == 1) ? (true) : (false);
    }

    /// <summary>
    /// Callback onValueChanged for locket state toggle.
    /// </summary>
    /// <param name="changed">change value.</param>
    public void OnClickLockState(bool changed)
    {
        Debug.Log("CharaSelectPopup::OnClickLockState() changed:" + changed);
        // Only records the choice; nothing is sent until an exit handler runs.
        lockFlag = (changed) ? 1 : 0;
    }

    /// <summary>
    /// Change the lock state and transition.
    /// </summary>
    private void ChangeLockStateAndTransition()
    {
        Debug.Log("CharaSelectPopup::ChangeLockStateAndTransition()");
        // Compares against the stored flag, so toggling twice back to the original state sends no
        // request.
        if (dataContainer.charaListData.userCharacters[selectCharaListNum].lockedFlag != lockFlag)
        {
            int sendLockFlag = lockFlag;
            // Set true when a request goes out and false otherwise. OnClickInformation sets it
            // true again after this method returns.
            dataContainer.listWindowData.isUpdateListAction = true;
            loadingPanelController.EnableLoadingIconAndBackground();
            serverRequest.PostCharaLock(dataContainer.charaListData.userCharacters[selectCharaListNum].id, sendLockFlag, Succeeded, Failed);
        }
        else {
            dataContainer.listWindowData.isUpdateListAction = false;
            transitionButton.DoTransition();
        }
    }

    /// <summary>
    /// Succeeded.
    /// </summary>
    private void Succeeded()
    {
        Debug.Log("CharaSelectPopup::Succeeded()");
        loadingPanelController.DisableLoadingIconAndBackground(false);
        OnClickLockState((lockFlag == 1) ? (true) : (false));
        // Updating the local copy makes later comparisons match the server state without
        // refetching the list.
        dataContainer.charaListData.userCharacters[selectCharaListNum].lockedFlag = lockFlag;
        // Sorting must happen before UpdateListAction, because the refresh rebinds rows from the
        // sorted array.
        charaListSorter.DoSort(dataContainer.windowUpdateData.CharaSortType);
        dataContainer.listWindowData.UpdateListAction();
        transitionButton.DoTransition();
    }

    /// <summary>
    /// Failed.
    /// </summary>
    /// <param name="errorCode">Error content.</param>
    private void Failed(string errorCode)
    {
        Debug.Log("CharaSelectPopup::Failed()");
        // On failure the popup stays open with the user's toggle choice, so the exit can be tried
        // again.
        loadingPanelController.DisableLoadingIconAndBackground(false);
        Debug.Log("CharaSelectPopup::Failed() errorCode=" + errorCode);
    }

    /// <summary>
    /// Callback the information button.
    /// </summary>
    public void OnClickInformation()
    {
        Debug.Log("CharaSelectPopup::OnClickInformation()");
        dataContainer.charaStatusData.targetUserCharacterID = userCharaId;
        // Lets other code redraw this popup through the shared data; CloseWindow clears it again.
        dataContainer.listWindowData.UpdateSelectPopupAction = ShowSelectCharaPopupParam;
        transitionButton = informationTransition;
        ChangeLockStateAndTransition();
        // Runs after ChangeLockStateAndTransition, so it overrides the false that method sets when
        // nothing changed.
        dataContainer.listWindowData.isUpdateListAction = true;
    }

    public void OnClickChangeDice()
    {
        Debug.Log("CharaSelectPopup::OnClickChangeDice()");
        dataContainer.diceListData.selectCharaId = dataContainer.charaListData.userCharacters[selectCharaListNum].id;
        dataContainer.diceListData.selectCharaJobId = dataContainer.charaListData.userCharacters[selectCharaListNum].jobId;

        // A baseJobId of 0 leaves the previously stored selectCharaBaseJobId unchanged.
        if(dataContainer.charaListData.userCharacters[selectCharaListNum].baseJobId != 0)
        {
            dataContainer.diceListData.selectCharaBaseJobId = dataContainer.charaListData.userCharacters[selectCharaListNum].baseJobId;
        }

        transitionButton = changeDiceTransition;
        ChangeLockStateAndTransition();
        // ChangeDice.OnDestroy resets this flag to false unless that screen is left through one of
        // its buttons.
        dataContainer.listWindowData.isOpenCharaSelectPopup = true;
    }

    /// <summary>
    /// Close window.
    /// </summary>
    public void CloseWindow()
    {
        Debug.Log("CharaSelectPopup::CloseWindow()");
        // Closing uses this object's own TransitionButton as the exit.
        transitionButton = gameObject.GetComponent<TransitionButton>();      
        ChangeLockStateAndTransition();
        // Cleared right after the call. If a lock request is pending, Succeeded still runs later
        // and transitions.
        dataContainer.listWindowData.UpdateSelectPopupAction = null;
    }
}
