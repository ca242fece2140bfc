using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many hours remain before this player can be sent a request again.
/// </summary>
public class FriendSearchRejectPopup : MonoBehaviour 
{
	[SerializeField]
	private Text rejectHour;
	
	
	private void Start() 
	{
        rejectHour.text = SingletonMonoBehaviour<DataContainer>.Instance.friendData.searchedFriend.untilRequestableHour.ToString();
    }
}
