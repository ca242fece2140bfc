/*
 * Shows the name of searchedFriend once, in Start; later changes to that data do not update the
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendSearchAndRequestSendPopup : MonoBehaviour 
{
	[SerializeField]
	private Text userNane;
	
	private DataContainer dataContainer;
	
	
	private void Start()
	{
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
		userNane.text = dataContainer.friendData.searchedFriend.name;
	}
}
