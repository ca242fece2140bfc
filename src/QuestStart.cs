/*
 * Start button of the quest start screen, which sends the quest-start request for single or
 * multiplayer play. Start caches the singletons and the stage id, resets the quest result data
 * and, for single play, reads the helper's uid and friend flag from the selected helper. On
 * non-master multiplayer clients the button is hidden. QuestStartRun disables the button, blocks
 * the UI and dispatches by quest type. Single success fades to black and then transitions.
 * Multiplayer success fetches the member list and, after the fade, tells the Photon manager to
 * start. Error code "141" marks the server as disconnected and takes the event-failure route.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class QuestStart : MonoBehaviour {
	[SerializeField]
	private TransitionButton	eventQuestFailedTransition;

	private DataContainer				dataContainer				= null;
	private ServerRequest				serverRequest				= null;
	private PhotonController			photonController			= null;
	private DungeonMultiData		dungeonMultiData			= null;
	private Button								startButton						= null;

	/// <summary>
	/// Captured once in Start. The multiplayer path sets it to 0 after its first use.
	/// </summary>
	private int				sendStageId		= 0;
	private string			sendHuid;
	private int				sendIsFriend	= 0;
	private int				sendPlayerDeckId;
	private string			multiUids;
	private string			multiDeckIds;

	private void Start ()
	{
		// データコンテナの取得
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

		// ServerRequestコンポーネントの取得
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

		// PhotonContollerコンポーネントの取得
		photonController = GameObject.FindWithTag("PhotonController").GetComponent <PhotonController> ();

		//　クエストに挑戦するstageIdを記憶（報酬受け取りデータを送る為に必要)
		sendStageId = dataContainer.questData.stageId;

		// クエスト関連情報
		dungeonMultiData	= dataContainer.dungeonMultiData;

		// クエスト結果情報の初期化
		dataContainer.questData.questResultParam = new QuestData.QuestResultParam ();

		//ボタンの取得
		startButton = GetComponent<Button>();

		// Helper data is read only for single play. The selected helper index must be valid in
		// helperList.
		if (dataContainer.questData.questType == eQuestType.single) {
			// ヘルパーDataContainerから送出情報を取得
			sendHuid = dataContainer.helperData.helperList [dataContainer.helperData.selectNum].uid;
			sendIsFriend = dataContainer.helperData.helperList [dataContainer.helperData.selectNum].isFriend;
		}
		// マルチの場合、
		else {
			// Only the master client keeps the start button, so only it sends the start request.
			if (!photonController.IsMasterClient) {
				// 開始ボタンを非表示に変更
				gameObject.SetActive(false);
			}
		}
	}

	//　開始ボタンクリック
	public void QuestStartRun ()
	{
		// The button is disabled and the UI blocked before any request. Nothing in this class
		// re-enables them, even on failure.
		startButton.interactable = false;

		FadeManager.Instance.EnableUIBlock (true);

		// Records the single world index as the last played one, whatever the quest type.
		dataContainer.questData.LastPlayWorldNum = dataContainer.questData.SingleWorldNum;
		switch (dataContainer.questData.questType) {
		// ソロ
		case eQuestType.single:
			SingleQuestStartRun ();
			break;

		// マルチ
		case eQuestType.multi:
			MultiQuestStartRun ();
			break;

		// その他
		default:
			break;
		}
	}

	// 挑戦送信
	private void SingleQuestStartRun ()
	{
		sendPlayerDeckId = dataContainer.deckData.userDecks [dataContainer.deckData.SelectDeckNum].id;
		serverRequest.PostSingleQuestStart (sendStageId, sendHuid, sendIsFriend, sendPlayerDeckId, new Action (SingleQuestStartSucceeded), new Action<string> (QuestStartFailed));
	}

	private void MultiQuestStartRun ()
	{
		Debug.Log("QuestStart::MultiQuestStartRun()");
		// 一つ上のシーンのメニューが取得出来たので、消しに行く
		if( null != photonController.menuHandle)
		{
			Debug.Log("QuestStart::MultiQuestStartSucceeded:MenuClose");
			// Adds a new TransitionButton at run time in ClosePopup mode to close the menu held by
			// photonController. Each run adds another component.
			TransitionButton transitionButton = gameObject.AddComponent<TransitionButton>();
			transitionButton.TransitionMode = TransitionMode.ClosePopup;
			transitionButton.ClosePopup = photonController.menuHandle;
			transitionButton.DoTransition();
		}

		//共有データにフェーズ移行を送信
		photonController.photonManager.SetSharedMultiData (QuestToReleasePhase);

		//一人でも抜けたらマルチクエストに参加していない人とみなし、ベースにもどす
		photonController.ResetLeaveMemberList ();

		// マスタークライアントだった場合、クエスト開始の通信を発行する
		if( photonController.IsMasterClient ) {
			// マスターが送信時、マスター以外の全員のIDをつなげる。先頭はマスターを除くため、1を指定
			multiUids = string.Join(",", dungeonMultiData.PlayerUIds, 1, dungeonMultiData.PlayerUIds.Length - 1);

			// 多重送信防止用に送信ｘＩＤを初期化
			int tmpSendStageId = sendStageId;
			// The fields are copied into locals and cleared before sending, so any later run would
			// send stage id 0 and empty lists.
			sendStageId = 0;
			string tmpMultiUids = multiUids;
			multiUids = string.Empty;

			// マスターが送信時、マスター以外の全員の選択したデッキIDをつなげる。先頭はマスターを除くため、1を指定
			sendPlayerDeckId = dataContainer.deckData.userDecks [dataContainer.deckData.SelectDeckNum].id;
			multiDeckIds = string.Join(",", dungeonMultiData.PlayerDecks, 1, dungeonMultiData.PlayerDecks.Length - 1);
			string tmpMultiDeckIds = multiDeckIds;
			multiDeckIds = string.Empty;

			// 一人でも抜けたらマルチクエストに参加していない人とみなし、ベースにもどす
			photonController.ResetLeaveMemberList ();

			serverRequest.PostMultiQuestStart (tmpSendStageId, sendPlayerDeckId, tmpMultiUids, tmpMultiDeckIds, new Action (MultiQuestStartSucceeded), new Action<string> (QuestStartFailed));
		}
		else
		{
			// A non-master reaching this point sends nothing and only clears the stage id.
			sendStageId = 0;
		}
	}

	private void SingleQuestStartSucceeded ()
	{
		FadeManager.Instance.StartFadeOut(Color.black, 0.5f);
		StartCoroutine (WaitSingleTransition ());
	}

	//トランジション終了待ち
	private IEnumerator WaitSingleTransition ()
	{
		// Waits until FadeManager reports the fade-out as finished, so the scene switch happens
		// behind the black screen.
		yield return new WaitUntil (() => FadeManager.Instance.isFadeOut);
		gameObject.GetComponent<TransitionButton>().DoTransition ();
	}

	private void MultiQuestStartSucceeded() {
		// マルチ参加のメンバーリスト取得
		photonController.photonManager.GetMultiQuestMemberList();

		FadeManager.Instance.StartFadeOut(Color.black, 0.5f);
		StartCoroutine (WaitMultiTransition ());
	}

	//トランジション終了待ち
	private IEnumerator WaitMultiTransition ()
	{
		yield return new WaitUntil (() => FadeManager.Instance.isFadeOut);
		photonController.photonManager.SndSharedMultiDataStart();
	}

	//　続いてフェーズ移行
	private void QuestToReleasePhase ()
	{
		gameObject.GetComponent<TransitionButton>().DoTransition ();
	}

	private void QuestStartFailed(string errorCode)
	{
		// Code "141" is the only error handled apart. It flags the connection as disconnected and
		// uses the serialized event-failure transition instead of the shared error display.
		if ("141" == errorCode)
		{
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			eventQuestFailedTransition.DoTransition ();
		}
		else
		{
			//エラー発生時の表示
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition ();
		}
	}
}
