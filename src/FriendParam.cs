/*
 * Fills one row from friendList at a given index with level, rank and name. It keeps that index in
 * friendCount and the friend's uid in uid. Unlike FriendLabel, it uses the index directly, without
 * friendListIndex.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendParam : UIBehaviour
{
    [SerializeField]
    private Text charaLevel;

    [SerializeField]
    private Text userRank;

    [SerializeField]
    private Text userName;

    [NonSerialized]
	public string uid;

    public int friendCount = 0;

    public void UpdateFriend( int count, FriendData friendData )
    {
        friendCount = count;
        charaLevel.text = friendData.friendList[count].level.ToString();
        userRank.text = friendData.friendList[count].rank.ToString();
        userName.text = friendData.friendList[count].name;
        uid = friendData.friendList[count].uid;
    }
}
