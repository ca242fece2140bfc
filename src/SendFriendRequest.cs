/*
 * Sends a friend request from the quest result screen, either to the helper or to the party member
 * at selectFriendNum. Each Run method shows the loading overlay, stores the target uid and name in
 * resultData and calls ServerRequest.SendFriendRequest. The success callback updates multi-quest
 * state and transitions on, and the failure callback picks a modal from the error code.
 */
using UnityEngine;


/// <summary>
/// フレンド申請送信
/// </summary>
public class SendFriendRequest : TransitionPanel
{
	/// <summary>
	/// These three are filled in by the Run methods and used by the callbacks, so a callback only
	/// works after a Run method has set them.
	/// </summary>
	ServerRequest serverRequest;
	DataContainer dataContainer;
	LoadingPanelController loadingPanelController;
	[SerializeField]
	int selectFriendNum; // 選択されたフレンド添え字
	[SerializeField]
	TransitionButton friendCapacityOverTransition = null;
	[SerializeField]
	TransitionButton helperCapacityOverTransition = null;

    /// <summary>
    /// フレンド申請送信処理
    /// </summary>
    public void SendFriendRequestRun()
	{
		Debug.Log("SendFriendRequest::SendFriendRequestRun()");

		// ロード暗転用
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		loadingPanelController.EnableLoadingIconAndBackground();

		// サーバーリクエスト取得
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		// データコンテナ取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		// フレンド申請送るユーザー登録uid
		dataContainer.resultData.sendFriendUid = 
			dataContainer.resultData.helperInfo.uid;
		// フレンド申請送るユーザー登録uidユーザーネーム登録
		dataContainer.resultData.sendFriendName =
			dataContainer.resultData.helperInfo.userName;

		// フレンド申請送信
		serverRequest.SendFriendRequest(
			dataContainer.resultData.sendFriendUid,
			"0",
			SendFriendRequestSucceeded,
			SendFriendRequestFailed);
	}

	/// <summary>
	/// フレンド申請送信処理
	/// </summary>
	public void SendMultiFriendRequestRun()
	{
		// Same flow as SendFriendRequestRun, except that the target comes from
		// membersInfo[selectFriendNum] and the second argument is "1" instead of "0".
		Debug.Log("SendFriendRequest::SendMultiFriendRequestRun()");

		// ロード暗転用
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		loadingPanelController.EnableLoadingIconAndBackground();

		// サーバーリクエスト取得
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		// データコンテナ取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		
		// フレンド申請送るユーザー登録uid
		dataContainer.resultData.sendFriendUid = 
			dataContainer.resultData.membersInfo[selectFriendNum].uid;
		// フレンド申請送るユーザー登録uidユーザーネーム登録
		dataContainer.resultData.sendFriendName =
			dataContainer.resultData.membersInfo[selectFriendNum].userName;

		// フレンド申請送信
		serverRequest.SendFriendRequest(
			dataContainer.resultData.sendFriendUid,
			"1",
			SendFriendRequestSucceeded,
			SendFriendRequestFailed);
	}

	#region コールバック
	/// <summary>
	/// フレンド申請送信成功
	/// </summary>
	void SendFriendRequestSucceeded()
	{
		Debug.Log("SendFriendRequest::GetUserDeckSucceeded()");

		// ロード暗転OFF
		loadingPanelController.DisableLoadingIconAndBackground(false);

		// Only a multi quest updates state here: that member's button flag and friendRequestable
		// are cleared so the request shows as sent. Other quest types go straight to the
		// transition.
		switch(dataContainer.questData.questType)
		{
		case eQuestType.multi:
			// 申請済みにする
			dataContainer.resultData.isSendRequestButton[selectFriendNum] = false;

			// 表示中のフレンドも申請可能状態であれば表示更新
			dataContainer.resultData.membersInfo[selectFriendNum].friendRequestable = 0;
			break;
		}

		GetComponent<TransitionButton>().DoTransition();
	}

	/// <summary>
	/// フレンド申請送信失敗
	/// </summary>
	void SendFriendRequestFailed(string errorCode)
	{
		Debug.Log("SendFriendRequest::SendFriendRequestFailed()");

		// ロード暗転OFF
		loadingPanelController.DisableLoadingIconAndBackground(false);

		// Code 114 opens the friend capacity modal and 116 opens the helper capacity modal, both
		// after marking the server as disconnected. Any other code opens the common communication
		// error modal on the ServerRequest object.
		if("114" == errorCode)
		{
			// 切断状態にしてモーダルを開く
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			friendCapacityOverTransition.DoTransition();
		}
		else if("116" == errorCode)
		{
			// 切断状態にしてモーダルを開く
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			helperCapacityOverTransition.DoTransition();
		}
		else
		{
			// 通信エラーモーダル
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}
	}
	#endregion
}
