/*
 * Runs the friend search screen: shows the player's friend code, copies it, and searches for a
 * typed code. A search first reloads friend data with GetFriendData, checks the friend limit, then
 * posts PostSearchFriend. Each server callback hides the loading panel before opening a popup or
 * transition. ErrorTransitionButton is shared by all error popups, with its mode and path set just
 * before each DoTransition.
 */
using UnityEngine;
using UnityEngine.UI;

/**********************************************************************
 * Class Name    : ShowFriendSearch
 * 
 * Content       : フレンド機能
 * 
 *********************************************************************/

public class ShowFriendSearch : MonoBehaviour
{
	[SerializeField] private Text friendCode;
	[SerializeField] private Text inputFriendCode;
	[SerializeField] private TransitionButton copyButton;	//コピー用のボタン
	[SerializeField] private TransitionButton friendSearchButton;	//フレンド検索用ボタン
	[SerializeField] private TransitionButton ErrorTransitionButton;	//フレンドコード　RejectPopupを表示させるボタン
	private DataContainer dataContainer;
	private ServerRequest serverRequest;
	private LoadingPanelController loadingPanelController;

	[System.NonSerialized] public string friendErrorMessage; //APIExtendError.jsonのMessageを格納する
	[System.NonSerialized] public int rejectHour; //フレンド検索が否された場合の拒否時間を格納する

	private void Start()
	{
		Debug.Log("ShowFriendSearch::Start()");

		// The search button starts disabled below; ChangePassWordText enables it only when the
		// input has exactly nine characters.
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		//フレンドコードを表示
		friendCode.text = dataContainer.userData.FriendCode.ToString("### ### ###");

		//押せないようにわざと行(コンポーネントがないと落ちるため入れてあるのみ)
		friendSearchButton.GetComponent<DrataniaButton>().interactable = false;
	}

	//インスペクター側から呼ぶ
	public void OnClickCopyButton()
	{
		Debug.Log("ShowFriendSearch::OnClickCopyButton()");
		// Copies the plain number, without the spaces used in the display format.
		UniClipboard.SetText(dataContainer.userData.FriendCode.ToString());
		copyButton.DoTransition();
	}

	//インスペクター側から呼ぶ
	public void ChangePassWordText(string text)
	{	
		//9桁で検索ボタン有効化
		if(text.Length == 9)
			friendSearchButton.GetComponent<DrataniaButton>().interactable = true;
		else
			friendSearchButton.GetComponent<DrataniaButton>().interactable = false;
	}

	//検索ボタンを押したとき
	public void OnClickSearchButton()
	{
		Debug.Log("ShowFriendSearch::OnClickSearchButton()");

		// Only an input of exactly nine characters is searched; any other length just clears the
		// field. The player's own code opens MyIdErrorPopup with no server call.
		if(inputFriendCode.text.Length == 9)
		{
			if(dataContainer.userData.FriendCode.ToString() != inputFriendCode.text)
			{
				loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();
				// Friend data is fetched first, so the friend-limit check in GetFriendSucceeded
				// uses the current list.
				serverRequest.GetFriendData(GetFriendSucceeded, GetFriendFailed);
			}
			else
			{
				ErrorTransitionButton.TransitionMode = TransitionMode.OpenPopup;
				ErrorTransitionButton.Path = "SamplePanels/Main/Friend/Popup/MyIdErrorPopup";
				ErrorTransitionButton.DoTransition();
			}
		}
		else
		{
			Debug.Log("ShowFriendSearch::OnClickSearchButton() inputFriendCode is error inputFriendCode:" + inputFriendCode.text);
			inputFriendCode.text = string.Empty;
		}
	}

	private void GetFriendSucceeded()
	{
		Debug.Log("ShowFriendSearch::GetFriendSucceeded()");

		// The search is posted only while friendList has fewer entries than MaxFriend. For
		// example, with MaxFriend 30 and 30 friends, MaxFriendErrorPopup opens instead.
		if(dataContainer.userData.MaxFriend > dataContainer.friendData.friendList.Length)
		{
			dataContainer.friendData.sendFriendCode = inputFriendCode.text;
			serverRequest.PostSearchFriend(dataContainer.friendData.sendFriendCode, Succeeded, Failed);
		}
		else
		{
			loadingPanelController.DisableLoadingIconAndBackground(false);
			ErrorTransitionButton.TransitionMode = TransitionMode.OpenPopup;
			ErrorTransitionButton.Path = "SamplePanels/Main/Friend/Popup/MaxFriendErrorPopup";
			ErrorTransitionButton.DoTransition();
		}
	}

	private void GetFriendFailed(string errorCode)
	{
		Debug.Log("ShowFriendSearch::GetFriendFailed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// A failed reload of friend data hands off to the TransitionButton on the ServerRequest
		// object.
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	private void Succeeded()
	{
		Debug.Log("ShowFriendSearch::Succeeded()");

		// An untilRequestableHour of -1 moves on through the search button's transition; any other
		// value opens FriendSearchRejectPopup.
		loadingPanelController.DisableLoadingIconAndBackground(false);

		//否されていないなら
		if(dataContainer.friendData.searchedFriend.untilRequestableHour == -1)
			friendSearchButton.DoTransition();
		else//否されていたら
		{
			ErrorTransitionButton.TransitionMode = TransitionMode.OpenPopup;
			ErrorTransitionButton.Path = "SamplePanels/Main/Friend/Popup/FriendSearchRejectPopup";
			ErrorTransitionButton.DoTransition();
		}
	}

	private void Failed(string errorCode)
	{
		Debug.Log("ShowFriendSearch::Failed()");

		bool isFriendError = true;
		loadingPanelController.DisableLoadingIconAndBackground(false);

		// Listed codes set friendErrorMessage, set the server status to disconnect and open
		// FriendCommonErrorPopup. Unlisted codes skip the message and use the ServerRequest
		// object's TransitionButton, as GetFriendFailed does.
		switch(errorCode)
		{
			case "116":
				friendErrorMessage = "相手のフレンド枠が上限に達しています。\n申請できませんでした。";
				break;

			case "901":
			case "902":
				friendErrorMessage = "無効な数値です。\n再検索してください。";
				break;

			case "903":
				friendErrorMessage = "自分のIDです。";
				break;

			case "904":
				friendErrorMessage = "フレンド登録済みです";
				break;

			case "905":
			case "906":
				friendErrorMessage = "フレンドを検索することができませんでした。";
				break;

			default:
				isFriendError = false;
				break;
		}

		if(isFriendError)
		{
			ErrorTransitionButton.TransitionMode = TransitionMode.OpenPopup;
			ErrorTransitionButton.Path = "SamplePanels/Main/Friend/Popup/FriendCommonErrorPopup";
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			ErrorTransitionButton.DoTransition();
		}
		else
		{
			//エラーポップアップだけ出す
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}
	}
}
