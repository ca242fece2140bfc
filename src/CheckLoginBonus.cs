/*
 * Runs as a transition panel step that shows the loading overlay and asks the server, through the
 * shared ServerRequest, for the character list. The success and failure callbacks passed to
 * PanelUpdate are kept in fields because the server answers later, in CheckLoginBonusSucceeded or
 * CheckLoginBonusFailed, which hide the overlay and report the outcome.
 */
using UnityEngine;

public class CheckLoginBonus : TransitionPanel
{
	private ServerRequest serverRequest;
	private System.Action succeeded;
	private System.Action failed;
	//ロードアイコン
	private LoadingPanelController loadingPanelController = null;
	
	// Use this for initialization
	void Awake()
	{
        Debug.Log("CheckLoginBonus::Awake()");

		// Awake fills this before PanelUpdate uses it, so the scene must hold an object tagged
		// LoadingPanel.
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
	}

	#region implemented abstract members of TransitionPanel
	protected override void PanelUpdate (System.Action succeeded, System.Action failed,GameObject obj)
	{
        Debug.Log("CheckLoginBonus::PanelUpdate()");

		loadingPanelController.EnableLoadingIconAndBackground();

        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		this.succeeded = succeeded;
		this.failed = failed;
		
        serverRequest.GetCharaList(CheckLoginBonusSucceeded, CheckLoginBonusFailed);

    }
	
	#endregion
	
	#region "path Server API"
	private void CheckLoginBonusSucceeded()
    {
        Debug.Log("CheckLoginBonus::CheckLoginBonusSucceeded()");

        loadingPanelController.DisableLoadingIconAndBackground(false);

        succeeded();
    }
	
	private void CheckLoginBonusFailed(string errorCode)
    {
        Debug.Log("CheckLoginBonus::CheckLoginBonusFailed()");

		failed();
        
		loadingPanelController.DisableLoadingIconAndBackground(false);
        
		// On failure the TransitionButton on the server connection object is run once the overlay
		// is hidden.
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
	#endregion
}
