/*
 * Fills one friend-list row and records which friend it shows, so a tap can select that friend.
 * UpdateFriend maps the row's display position through friendListIndex to the real friendList
 * index, so the list can be shown in an order other than friendList's own. OnClickFriendLabel
 * stores that real index in selectFriendNum and runs the row's transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendLabel : MonoBehaviour 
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
	private TransitionButton transitionButton;
	[SerializeField]
	private Image jobImage;

	[SerializeField]
	private GameObject flashAnime;

	
	private int friendNum;

	public void UpdateFriend( int count, FriendData friendData, int allCount )
	{
		Debug.Log ("FriendLabel::UpdateFriend()");

		// count is a display position. For example, if friendListIndex is {2,0,1}, count 0 shows
		// friendList[2] and friendNum becomes 2.
		friendNum = friendData.friendListIndex[count];
		friendName.text = friendData.friendList[friendData.friendListIndex[count]].name;
		friendRank.text = friendData.friendList[friendData.friendListIndex[count]].rank.ToString();
		friendLevel.text = friendData.friendList[friendData.friendListIndex[count]].level.ToString();
		friendLevel = ListCharaBase.getLevel( friendLevel, friendData.friendList[friendData.friendListIndex[count]].level, friendData.friendList[friendData.friendListIndex[count]].characterType );
        // フラメ設定
        friendFlame.sprite = ListCharaBase.getFlame( friendData.friendList[friendData.friendListIndex[count]].potentialLevelId.ToString() );
		friendIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(friendData.friendList[friendData.friendListIndex[count]].image2);
		jobImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(friendData.friendList[friendData.friendListIndex[count]].jobImage);
		// Same rule as the pending rows: a characterType above 1 turns the flash effect on.
		if ( friendData.friendList[friendData.friendListIndex[count]].characterType > 1 )
			flashAnime.SetActive(true);
		else
			flashAnime.SetActive(false);
	}		
	
	public void OnClickFriendLabel()
	{
		Debug.Log ("FriendLabel::OnClickFriendLabel()");
		SingletonMonoBehaviour<DataContainer>.Instance.friendData.selectFriendNum = friendNum;	
		transitionButton.DoTransition();
	}
}
