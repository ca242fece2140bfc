/*
 * Popup that shows the player found by a friend search and sends them a friend request. Start
 * fills the card from friendData.searchedFriend. SendFriendRequest posts that uid with the loading
 * overlay up, and the callbacks hide the overlay and pick a transition. Errors 114 and 116 set the
 * connection status to disconnect and open the friend-capacity or helper-capacity popup. Any other
 * error uses the ServerRequest object's TransitionButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendSearchConfirmPopup : MonoBehaviour
{
	//Prefab参照
    [SerializeField]
    private Image friendIcon;
	[SerializeField]
	private Image friendFlame;
	[SerializeField]
    private Text friendName;
	[SerializeField]
    private Text friendLevel;
	[SerializeField]
    private Text friendRank;
	[SerializeField]
    private TransitionButton yesButtonTransition;
	[SerializeField]
	private TransitionButton friendCapacityOverTransition;
    [SerializeField]
	private TransitionButton helperCapacityOverTransition;
	[SerializeField]
	private Image jobImage;
	[SerializeField]
	private GameObject flashAnime;

    private DataContainer dataContainer;
    private LoadingPanelController loadingPanelController;
    private ServerRequest serverRequest;

    private void Start()
    {
        Debug.Log("FriendSearchConfirmPopup::Start()");
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        friendName.text = dataContainer.friendData.searchedFriend.name;
        friendRank.text = dataContainer.friendData.searchedFriend.rank.ToString();
        friendLevel.text = dataContainer.friendData.searchedFriend.level.ToString();
        // getLevel gets the Text already holding the plain level and returns the Text kept in
        // friendLevel. searchedFriend uses charaType where the list entries use characterType.
        friendLevel = ListCharaBase.getLevel( friendLevel, dataContainer.friendData.searchedFriend.level, dataContainer.friendData.searchedFriend.charaType );
        friendIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.friendData.searchedFriend.image2);

        // フラメ設定
        friendFlame.sprite = ListCharaBase.getFlame( dataContainer.friendData.searchedFriend.potential );

        jobImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.friendData.searchedFriend.jobImage);
        if ( dataContainer.friendData.searchedFriend.charaType > 1 )
            flashAnime.SetActive(true);
        else
            flashAnime.SetActive(false);
    }

	public void SendFriendRequest()
	{
		Debug.Log("FriendSearchConfirmPopup::SendFriendRequest()");
		loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();
		
		string uid = dataContainer.friendData.searchedFriend.uid;
		// The flag is fixed at "0" for every request sent from this popup.
		string favoriteFriendFlg = "0";
		
		serverRequest.SendFriendRequest(uid, favoriteFriendFlg, Succeeded, Failed);
	}
	
	private void Succeeded()
	{
		Debug.Log("FriendSearchConfirmPopup::Succeeded()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
        yesButtonTransition.DoTransition();
	}

	private void Failed( string errorCode)
	{
		Debug.Log("FriendSearchConfirmPopup::Failed()");	
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// Both capacity errors mark the connection as disconnect before showing their popup; the
		// generic branch leaves the status alone.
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
