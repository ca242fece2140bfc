/*
 * Runs one gacha draw. DefaultGachaExcute records the draw parameters and asks the server for
 * maintenance status, and only when that succeeds does successMaintenanceStatus post the draw
 * using those stored fields. A successful post reports an Adjust event for the draw type, saves
 * the type for the next screen and fires the ExcuteOK transition. Every failure hides the loading
 * panel and fires the TransitionButton on the ServerRequest object.
 */
using UnityEngine;

public class GachaExcute : MonoBehaviour {

	//gachaType
	public enum gachaExecuteType: int
	{
		One = 1,	//単発ガチャ
		Ten			//10連ガチャ
	}

	private ServerRequest serverRequest;
	private DataContainer dataContainer;
	private LoadingPanelController loadingPanelController;
	
	private int gachaKind;
	private gachaExecuteType gachaType;
	private int useType;

	void Start () {
		dataContainer = SingletonMonoBehaviour<DataContainer> .Instance;
		loadingPanelController = GameObject.FindWithTag ("LoadingPanel").GetComponent<LoadingPanelController> ();
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

		gachaKind = 0;
		useType = 0;
	}

	/// <summary>
	/// The argument is cast straight to the enum; a value other than 1 or 2 is still posted, but no
	/// Adjust event is tracked for it.
	/// </summary>
	public void DefaultGachaExcute(int type){
		gachaKind = 1;
		gachaType = (gachaExecuteType)type;
		useType = 1;

		serverRequest.GetMaintenanceStatus 
			(successMaintenanceStatus, 
				maintenanceStatusFailed, 
			false, true);

		loadingPanelController.EnableLoadingIconAndBackground();
	}

	/// <summary>
	/// Reads gachaKind, gachaType and useType as set by DefaultGachaExcute, so it only makes sense
	/// after that call.
	/// </summary>
	private void successMaintenanceStatus()
	{
		serverRequest.PostGachaCall(gachaKind,
			(int)gachaType,
			useType,
			successGachaExcute,
			failGachaExcute);
	}

	//ガチャ成功
	public void successGachaExcute(){

		string eventToken = null;
		switch (gachaType) {

		case gachaExecuteType.One:
			//広告
			eventToken = "YOUR_ADJUST_EVENT_TOKEN_ONE";
			break;

		case gachaExecuteType.Ten:
			//広告
			eventToken = "YOUR_ADJUST_EVENT_TOKEN_TEN";
			break;
		}
		// When no case matched, the token stays null and tracking is skipped.
		if (!string.IsNullOrEmpty (eventToken)) {
			var adjEvent = new com.adjust.sdk.AdjustEvent (eventToken);
			com.adjust.sdk.Adjust.trackEvent (adjEvent);
		}
		
		dataContainer.gachaTransitionData.gachaType = (int)gachaType;

		loadingPanelController.DisableLoadingIconAndBackground (false);
		transform.Find ("ExcuteOK").GetComponent<TransitionButton> ().DoTransition ();

	}

	private void maintenanceStatusFailed(string error)
	{
		loadingPanelController.DisableLoadingIconAndBackground (false);

		// On a maintenance error the top screen's buttons are first refreshed from the maintenance
		// flag; both branches then fire the same error transition.
		if ("maintenance" == error) {
			GameObject.Find("Gacha").GetComponent<GachaTopDisp>().ShiftGachaButtonStatus();
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}else
		{
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}
	}

	//ガチャ失敗
	public void failGachaExcute(string error){

		Debug.Log("GachaExcute::failGachaExcute error : "+error);

		loadingPanelController.DisableLoadingIconAndBackground (false);
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
