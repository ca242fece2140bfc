/*
 * Present box panel: PanelUpdate publishes the inspector's PresentBoxList into the shared
 * presentBoxData, shows the loader and fetches the box contents. On success the list is refreshed,
 * and the receive-all button is enabled only when userPresents is non-null. Claiming one present
 * runs a chain of server calls: post the claim, reload user data and redraw it, then reload the
 * box. After that, RecieveTransition or LimitTransition runs once no transition is in progress.
 * The loader stays up for the whole chain and is hidden only at its end or in a failure handler,
 * and each failure handler runs the server object's TransitionButton.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShowPresentBoxWindow : TransitionPanel {
	private ServerRequest serverRequest;
	private Action succeeded;
	private Action failed;

	//----ロードサークルの処理
	private LoadingPanelController loadingPanelController = null;

    DataContainer dataContainer;
	//----パネルの挙動
    [SerializeField]
    PresentBoxList presentBoxList;

	//一括受け取りボタン
	[SerializeField] private UnityEngine.UI.Button getPresentAllButton;

    [SerializeField]
    private TransitionButton GetAllTransition;
    [SerializeField]
    private TransitionButton RecieveTransition;
    [SerializeField]
    private TransitionButton LimitTransition;

    private DispUserData userParam = null;

	// Use this for initialization
	void Awake() {
		//----ロードアイコンの初期化
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        //----パネルの挙動
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
	}
	
	#region implemented abstract members of TransitionPanel
	protected override void PanelUpdate (Action succeeded, Action failed,GameObject obj) {
        Debug.Log("ShowPresentBoxWindow::PanelUpdate()");

        // Assigned before the request so that code reaching the list through dataContainer, such
        // as PresentBoxSucceeded, finds this panel's list.
        dataContainer.presentBoxData.presentBoxList = presentBoxList;
		loadingPanelController.EnableLoadingIconAndBackground();
		
		this.succeeded = succeeded;
		this.failed = failed;
        
		serverRequest.GetPresentBoxData(Succeeded, Failed);
	}
	#endregion

    #region "path Server API to PresentBox1"
	private void Succeeded () {
        Debug.Log("ShowPresentBoxWindow::Succeeded()");

        presentBoxList.SetScroll();
        // A null userPresents disables receive-all; an empty but non-null array still enables it.
        if (dataContainer.presentBoxData.userPresents == null)
        {
            getPresentAllButton.interactable = false;
        }
        else
        {
            getPresentAllButton.interactable = true;
        }

		loadingPanelController.DisableLoadingIconAndBackground(false);

        succeeded();
	}
	
	/// <summary>
	/// Only this first load reports back through failed(); the failure handlers of the claim chain
	/// do not call it.
	/// </summary>
	private void Failed (string errorCode) {
        Debug.Log("ShowPresentBoxWindow::Failed()");

        //----========エラー処理11========----//

        failed();
        
		loadingPanelController.DisableLoadingIconAndBackground(false);
        
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
    #endregion

    #region "click path Present to GetPresentMessage2"
    public void GetPresent() {
        Debug.Log("ShowPresentBoxWindow::GetPresent()");

        loadingPanelController.EnableLoadingIconAndBackground();

        // The present to claim is read from sendPresentId in the shared data, so it must be set
        // before this is called.
        serverRequest.PostPresentGet(dataContainer.presentBoxData.sendPresentId.ToString(), PresentGetSucceeded, GetPresentFailed);
    }
    #endregion

    public void OnClickGetPresentAll() 
	{
        Debug.Log("ShowPresentBoxWindow::OnClickGetPresentAll()");

		GetAllTransition.DoTransition();
	}

	#region "path GetPresentMessage2 to PresentBox3"
	public void PresentGetSucceeded() {
        Debug.Log("ShowPresentBoxWindow::PresentGetSucceeded()");

        serverRequest.GetUserData(GetUserDataSucceeded, GetUserDataFailed);
    }
    private void GetUserDataSucceeded()
    {
        // Requires an object tagged UserParam in the scene.
        userParam = GameObject.FindWithTag("UserParam").GetComponent<DispUserData>();
        userParam.DispUserDataRun();

        serverRequest.GetPresentBoxData(PresentBoxSucceeded, PresentBoxFailed);
    }
    private void PresentBoxSucceeded()
    {
        Debug.Log("ShowPresentBoxWindow::PresentBoxSucceeded()");

        loadingPanelController.DisableLoadingIconAndBackground(false);

        dataContainer.presentBoxData.presentBoxList.SetScroll();
        if (dataContainer.presentBoxData.userPresents == null)
        {
            getPresentAllButton.interactable = false;
        }
        else
        {
            getPresentAllButton.interactable = true;
        }

        // The follow-up transition waits in a coroutine because another transition may still be
        // running.
        StartCoroutine(callTransition());
    }
    private IEnumerator callTransition()
    {
        TransitionManager transitionManager = GameObject.Find("TransitionManager").GetComponent<TransitionManager>();
        // Polls each frame until the TransitionManager reports that no transition is in progress.
        while (transitionManager.IsTransitioning)
        {
            yield return null;
        }

        // RecieveTransition needs both received items and SelectAllGetFlg. Otherwise
        // LimitTransition runs if limitItemString is non-empty, and with neither nothing happens.
        // Either branch clears SelectAllGetFlg.
        if (dataContainer.presentBoxData.receivedItemString.Length > 0 && SingletonMonoBehaviour<DataContainer>.Instance.presentBoxData.SelectAllGetFlg)
        {
            SingletonMonoBehaviour<DataContainer>.Instance.presentBoxData.SelectAllGetFlg = false;
            RecieveTransition.DoTransition();
        }
        else if (dataContainer.presentBoxData.limitItemString.Length > 0)
        {
            SingletonMonoBehaviour<DataContainer>.Instance.presentBoxData.SelectAllGetFlg = false;
            LimitTransition.DoTransition();
        }
    }

	public void GetPresentFailed(string errorCode) {
        Debug.Log("ShowPresentBoxWindow::GetPresentFailed()");

        //----========エラー処理12========----//

        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	public void GetUserDataFailed(string errorCode) 
	{
        Debug.Log("ShowPresentBoxWindow::GetUserDataFailed()");

        //----========エラー処理13========----//

		loadingPanelController.DisableLoadingIconAndBackground(false);
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    private void PresentBoxFailed(string errorCode) {
        Debug.Log("ShowPresentBoxWindow::PresentBoxFailed()");

        //----========エラー処理14========----//

        loadingPanelController.DisableLoadingIconAndBackground(false);

        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
    #endregion
}
