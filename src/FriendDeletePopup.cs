/*
 * Confirmation popup for removing a friend. It shows the friend at selectFriendNum and, on
 * confirm, posts a delete for that friend's uid under the loading overlay. A successful delete and
 * error 903 both lead to a fresh friend-data fetch, after which the FriendList rows are destroyed
 * and rebuilt from the top. Error 903 also sets isAlreadyDelete, which switches the final step
 * from closing the popup to the already-deleted transition. Other errors hide the overlay and run
 * the ServerRequest object's TransitionButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendDeletePopup : MonoBehaviour 
{
    //Prefab参照
   	[SerializeField]
	private Image friendIcon;
	[SerializeField]
	private Image friendFlame;
	[SerializeField]
	private Text friendName;
	[SerializeField]
	private Text friendRank;
	[SerializeField]
    private Text friendLevel;

	[SerializeField]
	private TransitionButton friendAlreadyDeleteTransition;
	
    private DataContainer dataContainer;
	private LoadingPanelController loadingPanelController;
	private ServerRequest serverRequest;
	private ShowFriendSelectPopup showFriendSelectPopup;
	private FriendList friendListScript;
	private FriendData.FriendList dataFriendList;

	/// <summary>
	/// Set only by error 903 in DeleteFriendFailed, and read in GetFriendSucceeded to pick the
	/// closing path.
	/// </summary>
	private bool isAlreadyDelete = false;
	
	private void Start()
	{
		Debug.Log("FriendDeletePopup::Start()");
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		friendListScript = GameObject.FindWithTag("MainCanvas").transform.Find("PanelRoot/FriendList").GetComponent<FriendList>();
		isAlreadyDelete = false;
		// FriendLabel.OnClickFriendLabel writes this index from its row's friendListIndex entry.
		dataFriendList = dataContainer.friendData.friendList[dataContainer.friendData.selectFriendNum];
		friendName.text = dataFriendList.name;
		friendRank.text = dataFriendList.rank.ToString();
		friendLevel.text = dataFriendList.level.ToString();
		friendIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataFriendList.image2);
        // フラメ設定
        friendFlame.sprite = ListCharaBase.getFlame( dataFriendList.potentialLevelId.ToString() );
	}
	
	public void DeleteFriend()
	{
		Debug.Log("FriendDeletePopup::DeleteFriend()");
        loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		serverRequest.PostFriendDelete(dataContainer.friendData.friendList[dataContainer.friendData.selectFriendNum].uid, DeleteFriendSucceeded, DeleteFriendFailed);
	}
	
	private void DeleteFriendSucceeded()
	{
		Debug.Log("DeleteFriendSucceeded::DeleteFriendSucceeded()");
		serverRequest.GetFriendData(GetFriendSucceeded, GetFriendFailed);
	}
	
	private void DeleteFriendFailed(string errorCode)
	{	
		Debug.Log("FriendDeletePopup::DeleteFriendFailed()");
		if (errorCode == "903") {
			isAlreadyDelete = true;
			// Error 903 joins the success path: the status is set to disconnect, then the friend
			// list is refetched just as after a delete.
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			//再検出
			serverRequest.GetFriendData(GetFriendSucceeded, GetFriendFailed);
		} else {
			loadingPanelController.DisableLoadingIconAndBackground (false);
			serverRequest.GetComponent<TransitionButton>().DoTransition();
		}
	}
	
	private void GetFriendSucceeded()
	{
		Debug.Log("DeleteFriendSucceeded::GetFriendSucceeded()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		//一覧に表示するフレンド情報を取得成功
		for ( int i = 0; i < friendListScript.obj.Length; i++) {
			Destroy(friendListScript.obj[i]);
		}
		friendListScript.Content.transform.localPosition = new Vector3(0f,0f,0f);
		friendListScript.SetScroll();
		if (isAlreadyDelete) {
            friendAlreadyDeleteTransition.DoTransition();			
		} else {
			// This popup is moved under the FriendSelectPopup object with worldPositionStays
			// false, keeping its local transform. That popup's ClosePopup then runs.
			showFriendSelectPopup = GameObject.Find("FriendSelectPopup").GetComponent<ShowFriendSelectPopup>();
			this.transform.SetParent(showFriendSelectPopup.transform, false);
			showFriendSelectPopup.ClosePopup();
		}

	}
	
	private void GetFriendFailed(string errorCode)
	{		
		Debug.Log("FriendDeletePopup::GetFriendFailed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		serverRequest.GetComponent<TransitionButton>().DoTransition();
	}
}
