/*
 * Fills one row of the pending friend-request list from the entry at a given index of
 * friendApprovalPendingList: level, rank, name, request time, portrait, frame and job sprites. The
 * index is kept in friendCount and the uid in uid, so other components on the same row can read
 * which request the row shows; SetFriendApprovalNum copies friendCount into the shared friend
 * data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendApprovalParam : UIBehaviour
{
    [SerializeField]
    private Text charaLevel;

    [SerializeField]
    private Text userRank;

    [SerializeField]
    private Text userName;

    [SerializeField]
    private Text requestedAt;

    [SerializeField]
    private Image friendImage;

    [SerializeField]
    private Image friendFlame;

    [SerializeField]
    private Image jobImage;

    [SerializeField]
    private GameObject flashAnime;

    [NonSerialized]
    public string uid;

    public int friendCount = 0;

    public void UpdateFriendApproval( int count, FriendData friendData )
    {
        friendCount = count;
        // The plain level text is written first. getLevel then receives that Text together with
        // the level and characterType, and the Text it returns replaces the charaLevel reference.
        charaLevel.text = friendData.friendApprovalPendingList[count].level.ToString();
        charaLevel = ListCharaBase.getLevel( charaLevel, friendData.friendApprovalPendingList[count].level, friendData.friendApprovalPendingList[count].characterType );
		userRank.text = friendData.friendApprovalPendingList[count].rank.ToString();
        userName.text = friendData.friendApprovalPendingList[count].name;
        uid = friendData.friendApprovalPendingList[count].uid;
        friendImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( friendData.friendApprovalPendingList[count].image2 );
        // フラメ設定
        friendFlame.sprite = ListCharaBase.getFlame( friendData.friendApprovalPendingList[count].potentialLevelId.ToString() );
        jobImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite( friendData.friendApprovalPendingList[count].jobImage );
        requestedAt.text = friendData.friendApprovalPendingList[count].requestedAt;
        // The flash effect is shown only when characterType is above 1. For example, 2 turns it
        // on, and 0 or 1 turn it off.
        if ( friendData.friendApprovalPendingList[count].characterType > 1 )
            flashAnime.SetActive( true );
        else
            flashAnime.SetActive( false );
    }
}
