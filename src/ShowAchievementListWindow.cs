/*
 * Panel for the achievement window. PanelUpdate shows the loading cover, registers the
 * AchievementList in DataContainer and fetches the achievements. On success the scroll is filled
 * and the caller's succeeded callback runs; on failure the failed callback runs. Claiming a reward
 * chains PostAchievementGet, an Adjust event, a fresh achievement list that replaces the old
 * labels, and then the user data. After that, the header DispUserData is redrawn and the reward
 * confirmation opens. Any failure hides the loading cover and triggers the TransitionButton on the
 * ServerRequest object.
 */
using UnityEngine;
using System;
using com.adjust.sdk;
using UnityEngine.UI;

public class ShowAchievementListWindow : TransitionPanel {
	ServerRequest serverRequest;
	Action succeeded;
	Action failed;
	LoadingPanelController loadingPanelController;
	DataContainer dataContainer;
	DispUserData userParam;
	[SerializeField]
	AchievementList achievementList;
	[SerializeField]
	TransitionButton achievementRewardConfirmTransition;
	private void Awake () {
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }

    protected override void PanelUpdate (System.Action succeeded, System.Action failed, GameObject obj) {
		//アチーブメント一覧スクロールに渡す
		Debug.Log("ShowAchievementListWindow::PanelUpdate()");
		// Stored so AchievementListSucceeded can reach the list through DataContainer.
		dataContainer.achievementListData.achievementList = achievementList;
		loadingPanelController.EnableLoadingIconAndBackground();
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		// Kept for Succeeded and Failed, which run when the request finishes.
		this.succeeded = succeeded;
		this.failed = failed;
		//アチーブメント取得
		serverRequest.GetAchievementListData(Succeeded,Failed);
    }

    private void Start() {
		TutorialGuide.ShowModal(this, "TutorialGuideTrophy");
    }

    void Succeeded() {
		Debug.Log("ShowAchievementListWindow::Succeeded()");
		// The list is built before the loading cover is removed and success is reported.
		achievementList.SetScroll();
		loadingPanelController.DisableLoadingIconAndBackground();
		succeeded();
	}

	void Failed(string errorCode) {
		Debug.Log("ShowAchievementListWindow::Failed()");
		failed();
		loadingPanelController.DisableLoadingIconAndBackground();
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	//達成報酬受取処理
	public void GetReward() {
		Debug.Log("ShowAchievementListWindow::GetReward()");
		loadingPanelController.EnableLoadingIconAndBackground();
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		//アチーブメントIDを利用してアチーブメント達成報酬受取API
		serverRequest.PostAchievementGet(dataContainer.achievementListData.sendAchievementId.ToString(), AchievementGetSucceeded, AchievementGetFailed);
	}

	void AchievementGetSucceeded() {
		Debug.Log("ShowAchievementListWindow::AchievementGetSucceeded()");

		// trophyAchievement target:アチーブメント 報酬受取成功時
		AdjustEvent adjustEvent = new AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
		Adjust.trackEvent(adjustEvent);

		//ユーザデータ取得
		serverRequest.GetAchievementListData(AchievementListSucceeded, AchievementListFailed);
	}

	void AchievementListSucceeded() {
		Debug.Log("ShowAchievementListWindow::AchievementListSucceeded()");
		//アチーブメントスクロールの高さ初期化
		for(int i = 0; i < dataContainer.achievementListData.achievementList.obj.Length; i++) {
			Destroy(dataContainer.achievementListData.achievementList.obj[i]);
		}
		dataContainer.achievementListData.achievementList.Content.transform.localPosition = new Vector3(0, 0, 0);
		//アチーブメントスクロール再更新
		dataContainer.achievementListData.achievementList.SetScroll();
		//ユーザデータ取得
		serverRequest.GetUserData(UserDataSucceeded, UserDataFailed);
	}

	void UserDataSucceeded() {
		Debug.Log("ShowAchievementListWindow::UserDataSucceeded()");
		loadingPanelController.DisableLoadingIconAndBackground();
		// The header is found by its UserParam tag and redrawn, so the new totals show before the
		// confirmation popup opens.
		userParam = GameObject.FindWithTag("UserParam").GetComponent<DispUserData>();
		userParam.DispUserDataRun();
		achievementRewardConfirmTransition.DoTransition();
	}

	void AchievementGetFailed(string errorCode) {
		Debug.Log("ShowAchievementListWindow::AchievementGetFailed()");
		loadingPanelController.DisableLoadingIconAndBackground();
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	void AchievementListFailed(string errorCode) {
		Debug.Log("ShowAchievementListWindow::AchievementListFailed()");
		loadingPanelController.DisableLoadingIconAndBackground();
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	void UserDataFailed(string errorCode) {
		Debug.Log("ShowAchievementListWindow::UserDataFailed()");
		loadingPanelController.DisableLoadingIconAndBackground();
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
