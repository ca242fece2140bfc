/*
 * Panel that refreshes friend data from the server each time it is updated, then builds the list
 * through the FriendList on the same object. PanelUpdate keeps the succeeded and failed callbacks
 * and shows the loading overlay; the data callbacks hide the overlay and report back.
 * OnClickSortButton registers FriendList.PublicUpdataList as the sort callback before opening the
 * sort selector.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShowFriendListWindow : TransitionPanel 
{
	[NonSerialized]
    public Transform itemList;
	[SerializeField]
	private GameObject friendOrderSelectButton;

	private ServerRequest serverRequest;
	private Action succeeded;
	private Action failed;
	[NonSerialized]
	public eShowListType showListType;

    private DataContainer dataContainer;

    private LoadingPanelController loadingPanelController;

    void Awake()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    }

    protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj)
	{
		Debug.Log("ShowFriendListWindow::PanelUpdate()");
        loadingPanelController.EnableLoadingIconAndBackground();
		this.succeeded = succeeded;
		this.failed = failed;
		
		serverRequest.GetFriendData(GetFriendDataSucceeded, GetFriendDataFailed);
	}
	
	private void GetFriendDataSucceeded()
	{
		Debug.Log("ShowFriendListWindow::GetFriendDataSucceeded()");
		this.GetComponent<FriendList>().SetScroll();
		if ( dataContainer.friendData.friendList.Length == 0)
			friendOrderSelectButton.SetActive(false);
        loadingPanelController.DisableLoadingIconAndBackground(false);
		succeeded();
	}
	
	private void GetFriendDataFailed(string errorCode)
	{
		Debug.Log("ShowFriendListWindow::GetFriendDataFailed()");
		// Here failed runs before the overlay is hidden and the error transition starts, whereas
		// the success path hides the overlay before calling succeeded.
		failed();
		loadingPanelController.DisableLoadingIconAndBackground(false);
		serverRequest.GetComponent<TransitionButton>().DoTransition();
	}
	
	public void OnClickSortButton()
	{
		Debug.Log("ShowFriendListWindow::OnClickSortButton()");
		// Registered each time the sort button is pressed, so the shared SortUpdateAction points
		// at this list's redraw.
		dataContainer.SortUpdateAction = GetComponent<FriendList>().PublicUpdataList;
		friendOrderSelectButton.GetComponent<TransitionButton>().DoTransition();
	}
}
