/*
 * Shows the friend at friendData.selectFriendNum in a popup, with a favorite lock toggle, a
 * details link and a close button. The toggle changes only lockOnImage. On close,
 * OnButtonClosePopup compares it with lockedFlag and posts PostFriendFavorite only when the two
 * differ; RefreshClosePopup then writes the flag back and closes. If the server reports error
 * "902", friend data is reloaded, the FriendList rows are rebuilt and an already-deleted popup
 * opens.
 */
using UnityEngine;
using UnityEngine.UI;

/**********************************************************************
 * Class Name    : ShowFriendSelectPopup
 * 
 * Content       : フレンド機能
 * 
 *********************************************************************/

public class ShowFriendSelectPopup : MonoBehaviour
{
	[SerializeField] Text friendNameParam;
	[SerializeField] Text friendRank;
	[SerializeField] Text friendCharaLevel;
	[SerializeField] Image friendCharaIcon;
	[SerializeField] Image friendFlameIcon;
	[SerializeField] Image friendJobIcon;

	[SerializeField] TransitionButton closeButton;
	[SerializeField] TransitionButton informationButton;

	[SerializeField] Button deleteButton;
	[SerializeField] Button lockButton;

	[SerializeField] GameObject lockOnImage;
	[SerializeField] TransitionButton friendAlreadyDeleteTransition;

	private DataContainer dataContainer;
	private ServerRequest serverRequest;
	private LoadingPanelController loadingPanelController;
	private FriendList friendList;
	private string uid;
	private int userCharacterId;
	private FriendData.FriendList thisFriendListDat;

	//-------------------------------------------------------------------------
	// Method
	//-------------------------------------------------------------------------
	private void Start()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		friendList = GameObject.FindWithTag("MainCanvas").transform.Find("PanelRoot/FriendList").GetComponent<FriendList>();
		// Caches the selected entry. Flag edits below go through this field, and RefreshClosePopup
		// copies the flag back to the list slot.
		thisFriendListDat = dataContainer.friendData.friendList[dataContainer.friendData.selectFriendNum];

		ShowFriendParam();
	}

	//選択したフレンドのデータを表示する
	private void ShowFriendParam()
	{
		string imageNum = dataContainer.friendData.friendList[dataContainer.friendData.selectFriendNum].image2;

		friendNameParam.text = thisFriendListDat.name;
		friendRank.text = thisFriendListDat.rank.ToString();
		friendCharaLevel.text = thisFriendListDat.level.ToString();
		// friendCharaLevel is replaced by the Text that getLevel returns, after the raw level was
		// written on the line above.
		friendCharaLevel = ListCharaBase.getLevel
		(
			friendCharaLevel,
			thisFriendListDat.level,
			thisFriendListDat.characterType
		);
		friendCharaIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageNum);
		friendFlameIcon.sprite = ListCharaBase.getFlame(dataContainer.friendData.friendList[dataContainer.friendData.selectFriendNum].potentialLevelId.ToString());
		friendJobIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.friendData.friendList[dataContainer.friendData.selectFriendNum].jobImage);
		uid = thisFriendListDat.uid;
		userCharacterId = thisFriendListDat.userCharacterId;

		//お気に入り登録済みなら
		if(thisFriendListDat.lockedFlag > 0)
			lockOnImage.SetActive(true);
		else
			lockOnImage.SetActive(false);
		//お気に入りされていたらフレンド解除できない
		deleteButton.interactable = !lockOnImage.GetActive();
	}

	//スクロールで選択したプレイヤーの詳細情報を表示する
	public void OnclickInformationButton()
	{
		dataContainer.charaStatusData.targetUid = uid;
		dataContainer.charaStatusData.targetUserCharacterID = userCharacterId;
		informationButton.DoTransition();
	}

	public void OnclickLockButton()
	{
		lockOnImage.SetActive(!lockOnImage.GetActive());
		// Toggling only flips the image and keeps delete disabled while locked. The server is not
		// told until the popup closes.
		deleteButton.interactable = !lockOnImage.GetActive();
	}

	//ポップアップを閉じる
	public void OnButtonClosePopup()
	{
		Debug.Log("ShowFriendSelectPopup::ClosePopup()");

		// A flag above 0 with the lock off posts "0"; a flag of 0 or below with the lock on posts
		// "1"; matching states close with no request. The local flag is set before posting so
		// RefreshClosePopup can copy it.
		if(thisFriendListDat.lockedFlag > 0 && !lockOnImage.GetActive())//サーバー側0,1,2から0,1に変更 true->falseの処理
		{
			thisFriendListDat.lockedFlag = 0;
			loadingPanelController.EnableLoadingIconAndBackground();
			serverRequest.PostFriendFavorite(thisFriendListDat.id + string.Empty, "0", RefreshClosePopup, FailedClose);
		}
		else if(thisFriendListDat.lockedFlag <= 0 && lockOnImage.GetActive())//サーバー側0,1,2から0,1に変更 false->trueの処理
		{
			thisFriendListDat.lockedFlag = 1;
			loadingPanelController.EnableLoadingIconAndBackground();
			serverRequest.PostFriendFavorite(thisFriendListDat.id + string.Empty, "1", RefreshClosePopup, FailedClose);
		}
		else
			ClosePopup();
	}

	private void FailedClose(string errorCode)
	{
		// Error "902" sets the status to disconnect and reloads friend data. Other codes go to the
		// ServerRequest object's TransitionButton.
		loadingPanelController.DisableLoadingIconAndBackground(false);

		//既にフレンド解除していたら
		if("902" == errorCode)
		{
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			serverRequest.GetFriendData(GetFriendSucceeded, GetFriendFailed);
		}
		else
		{
			serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
		}
	}

	private void GetFriendSucceeded()
	{
		Debug.Log("ShowFriendSelectPopup::GetFriendSucceeded()");

		// Destroys every row in friendList.obj before SetScroll is called.
		loadingPanelController.DisableLoadingIconAndBackground(false);

		//登録されていた枠を解除
		for(int i = 0;i < friendList.obj.Length;i++)
		{
			Destroy(friendList.obj[i]);
		}

		//フレンドリストの再生成前にスクロール位置を初期値にしないとフレンドリストの座標が狂って再生成される
		friendList.Content.transform.localPosition = new Vector3(0, 0, 0);

		friendList.SetScroll();

		//FriendAlreadyDeletePopupを表示
		//先にSetScrollを走らせておくとバグを出しにくい
		friendAlreadyDeleteTransition.DoTransition();
	}

	private void GetFriendFailed(string errorCode)
	{
		Debug.Log("ShowFriendSelectPopup::GetFriendFailed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	public void RefreshClosePopup()
	{
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// Copies the posted flag into the shared friend list entry, so the list shows the new
		// favorite state.
		dataContainer.friendData.friendList[dataContainer.friendData.selectFriendNum].lockedFlag = thisFriendListDat.lockedFlag;
		ClosePopup();
	}

	public void ClosePopup()
	{
		// Hides the loading panel on every close path, including the one with no server call.
		loadingPanelController.DisableLoadingIconAndBackground(false);
		closeButton.DoTransition();
	}
}
