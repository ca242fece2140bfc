/*
 * Popup for answering one pending friend request, chosen by friendApprovalNum. Start writes the
 * request's name, rank, portrait, frame and level into child objects found by path.
 * SendFriendApprovalRun posts the answer: 1 when isSendApproval is set, 2 otherwise. A successful
 * post is followed by a refetch of the pending list; the list's rows are then destroyed and
 * rebuilt, and this object's TransitionButton is pointed at the done or reject popup. Failures
 * hide the overlay; 114 and 116 open the capacity popups, and other errors use the ServerRequest
 * TransitionButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SendFriendApproval : MonoBehaviour 
{
	[SerializeField]
	private TransitionButton friendCapacityOverTransition;
    [SerializeField]
	private TransitionButton helperCapacityOverTransition;
	
	[NonSerialized]
    public bool isSendApproval = false;

    private DataContainer dataContainer;
	private LoadingPanelController loadingPanelController;
	private ServerRequest serverRequest;
	private FriendData friendData;
	private Text userName;
    private Text userRank;
    private Image userImage;
	private Image userFlame;
	private Text levelText;
	private FriendApprovalPendingList friendApprovalPendingList;

	private int sendId; 
	private int sendResponse;
	
	private void Start()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		// Found by name in the scene at Start. If no active object has that name, Find returns
		// null and this line throws.
		friendApprovalPendingList = GameObject.Find("FriendApprovalPendingList").GetComponent<FriendApprovalPendingList>();

		//ユーザーNameセット
		userName = this.transform.Find("Window/UserName").GetComponent<Text>();
		userName.text = dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].name;
				
		//ユーザーランクセット
		userRank = this.transform.Find("Window/FriendRankParam").GetComponent<Text>();
		userRank.text = dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].rank.ToString();

		//ユーザー画像セット
		userImage = this.transform.Find("Window/CharaImage/mask/Image").GetComponent<Image>();
		userImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].image2);

        // フラメ設定
        userFlame = this.transform.Find("Window/CharaImage/Flame").GetComponent<Image>();
        userFlame.sprite = ListCharaBase.getFlame( dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].potentialLevelId.ToString() );

		//ユーザーlevelセット
		levelText = this.transform.Find("Window/LevelParam").GetComponent<Text>();
		levelText.text = dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].level.ToString();
		levelText = ListCharaBase.getLevel( levelText, dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].level, dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].characterType );
		// BackPattern is shown only for a characterType above 1, the same rule the rows use for
		// their flash effect.
		if ( dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].characterType > 1 )
			this.transform.Find("Window/CharaImage/mask/BackPattern").gameObject.SetActive(true);
		else
			this.transform.Find("Window/CharaImage/mask/BackPattern").gameObject.SetActive(false);
	}
	
	//承認・却下リクエストを送るメソッド
	public void SendFriendApprovalRun()
	{
		Debug.Log("SendFriendApproval::SendFriendApprovalRun()");
        loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();
		// The request's id, not the user's uid, identifies what is being answered.
		sendId = dataContainer.friendData.friendApprovalPendingList[dataContainer.friendData.friendApprovalNum].id;
		// Stored in listWindowData so that Succeeded rebuilds the list through this shared
		// reference.
		dataContainer.listWindowData.friendApprovalPendingList = friendApprovalPendingList;
		if( isSendApproval)
		{
			sendResponse = 1;
        	serverRequest.PostFriendAccept(sendId, sendResponse, SendFriendApprovalSucceeded, Failed);				
		}
		else
		{
			sendResponse = 2;
        	serverRequest.PostFriendAccept(sendId, sendResponse, SendFriendApprovalSucceeded, Failed);	
		}
	}
	
	private void SendFriendApprovalSucceeded()
	{
		Debug.Log("SendFriendApproval::SendFriendApprovalSucceeded()");
		// A successful answer does not end the flow: the overlay stays up until the refreshed
		// pending list arrives.
		serverRequest.GetFriendApprovalPendingList(Succeeded, Failed);
	}
	
	private void Succeeded()
	{
		Debug.Log("SendFriendApproval::Succeeded()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		//承認・却下リクエスト一覧更新
		for ( int i = 0; i < dataContainer.listWindowData.friendApprovalPendingList.obj.Length; i++) {
			Destroy(dataContainer.listWindowData.friendApprovalPendingList.obj[i]);
		}
		//スクロールを上に持ってきときます
		dataContainer.listWindowData.friendApprovalPendingList.Content.transform.localPosition = new Vector3(0f,0f,0f);
		dataContainer.listWindowData.friendApprovalPendingList.SetScroll();

        if ( isSendApproval )
        {
            // Path is set on this object's TransitionButton right before DoTransition, so the same
            // button serves both outcomes.
            this.GetComponent<TransitionButton>().Path = "SamplePanels/Main/Friend/Popup/FriendApprovalDonePopup";
            this.gameObject.GetComponent<TransitionButton>().DoTransition();
        }
        else
        {
            this.GetComponent<TransitionButton>().Path = "SamplePanels/Main/Friend/Popup/FriendApprovalRejectPopup";
            this.gameObject.GetComponent<TransitionButton>().DoTransition();
        }
	}
	
	private void Failed( string errorCode )
	{
		Debug.Log("SendFriendApproval::Failed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// Failed handles both the answer post and the list refetch, so a refetch error also
		// reaches these branches.
		if ("114" == errorCode)
		{
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			friendCapacityOverTransition.DoTransition();
		}
        else if ("116" == errorCode)
		{
			SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
			helperCapacityOverTransition.DoTransition();
		}
		else
		{
			serverRequest.GetComponent<TransitionButton>().DoTransition();
		}

	}
}
