/*
 * Prepares the gacha top panel. PanelUpdate shows the loading panel, keeps the transition
 * callbacks it was given and requests gacha info. On success the gacha buttons are set from the
 * maintenance flag and succeeded is invoked; on failure failed is invoked and the ServerRequest's
 * transition fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.adjust.sdk;

public class GachaTopDisp : TransitionPanel {

	[SerializeField]
	private Button oneGachaButton = null;

	[SerializeField]
	private Button tenGachaButton = null;

	ServerRequest serverRequest;

	private Action succeeded;
	private Action failed;
	LoadingPanelController loadingPanelController;

	protected override void PanelUpdate(Action succeeded, Action failed, GameObject obj) {

		loadingPanelController = GameObject.FindWithTag ("LoadingPanel").GetComponent<LoadingPanelController> ();
		loadingPanelController.EnableLoadingIconAndBackground();

		serverRequest = SingletonMonoBehaviour<ServerConnectionManager> .Instance.GetComponent<ServerRequest>();

		// The callbacks are stored in fields because the server callbacks run later and invoke
		// them from there.
		this.succeeded = succeeded;
		this.failed = failed;

		//Gacha情報のDataContaierのデータ更新（サーバにガチャ情報値を問いにいく）
		serverRequest.GetGachaInfo ( GetGachaInfoDataSucceeded, GetGachaInfoDataFaild );

	}

	private void GetGachaInfoDataSucceeded() {

		loadingPanelController.DisableLoadingIconAndBackground (false);

		ShiftGachaButtonStatus ();
		
		//移行遷移
		succeeded.Invoke();
	}

	private void GetGachaInfoDataFaild(string errorCode) {
		failed.Invoke();
		
		loadingPanelController.DisableLoadingIconAndBackground (false);
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}


	//BGM再生
	void Start () {

		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM ("BGM/MainTheme");

	}

	//ガチャボタンの状態を遷移
	public void ShiftGachaButtonStatus(){

		// Only a gachaFlg of 1 disables both buttons, and any other value enables them.
		// GachaExcute also calls this when the server reports maintenance.
		if (SingletonMonoBehaviour<DataContainer> .Instance.maintenanceData.maintenanceStatus.gachaFlg == 1) {
			
			oneGachaButton.interactable = false;
			tenGachaButton.interactable = false;

		} else {
			
			oneGachaButton.interactable = true;
			tenGachaButton.interactable = true;
		}
	}
}
