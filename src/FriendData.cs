/*
 * Holds the friend list, pending approvals and a searched user for the friend screens, and
 * FirstSort reorders friendList. FirstSort builds an index permutation and runs
 * ListSorter.BubbleSort five times. Each pass is keyed on one field of the friends in their
 * current order: friendSeq, speciesId, jobId, level, then potentialLevelId. It then copies the
 * friends into a new array in the permutation's order.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendData {
	public struct FriendList {
		public int id;
		public string uid;
		public string name;
		public int rank;
		public int userCharacterId;
		public int level;
		public int  potentialLevelId;
		public int hitpoint;
		public int attack;
		public int defense;
		public int heal;
		public int agility;
		public int speciesId;
		public int jobId;
		public int friendSeq;
		public string image2;
		public string jobName;
		public string jobImage;
		public int lockedFlag;
		public int characterType;
	}

	public struct FriendApprovalPendingList {
		public int id;
		public string uid;
		public string name;
		public int rank;
		public int userCharacterId;
		public int level;
		public int potentialLevelId;
		public string image2;  
		public string jobName;
        public string jobImage;
		public int characterType;
        public string requestedAt;
    }

	public struct SearchedFriend {
		public string uid;
		public string name;
		public int rank;
		public int level;
		public string image2;
		public string jobImage;
		public string potential;
		public int charaType;
		public int friendCode;
		public int untilRequestableHour;
	}

	public FriendList[] friendList;                     //!<  フレンド一覧
	public FriendApprovalPendingList[] friendApprovalPendingList; //!<  フレンド承認待ち一覧
	public SearchedFriend searchedFriend;
	public int[] friendListIndex;                       //!<  フレンド一覧Index

    private int[] firstBasisArray;			            //!<  フレンドの並び替えに使用するリスト
    public int friendApprovalNum;			            //!<  フレンド承認待ち件数
    public int selectFriendNum;
    public string sendFriendCode = null;

	public FriendData() {
	}

    /// <summary> FistSortの実行 </summary>
    public void FirstSort()
    {
		Debug.Log ("FriendData::FirstSort()");

        // friendList must be non-null here. friendListIndex must already hold at least
        // friendList.Length entries, because it is written below but never allocated. With an
        // empty list every loop is skipped and friendList becomes a new empty array.
        firstBasisArray = new int[friendList.Length];
        int[] index = new int[friendList.Length];
        FriendList[] sortFriendList = new FriendList[friendList.Length];

        for (int i = 0; i < friendList.Length; i++)
        {
            firstBasisArray[i] = friendList[i].friendSeq;
            index[i] = i;
            friendListIndex[i] = i;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);


        for (int i = 0; i < friendList.Length;i++ )
        {
            // Keys are read through index, so position i of firstBasisArray holds the key of the
            // friend at position i of the current permutation, the same layout the first pass
            // used.
            firstBasisArray[i] = friendList[index[i]].speciesId;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);

        for (int i = 0; i < friendList.Length; i++)
        {
            firstBasisArray[i] = friendList[index[i]].jobId;
        }

        ListSorter.BubbleSort(index, firstBasisArray, false);

		for (int i = 0; i < friendList.Length; i++)
		{
            firstBasisArray[i] = friendList[index[i]].level;
		}

		ListSorter.BubbleSort(index, firstBasisArray, false);

		for (int i = 0; i < friendList.Length; i++)
		{
            firstBasisArray[i] = friendList[index[i]].potentialLevelId;
		}

		ListSorter.BubbleSort(index, firstBasisArray, false);
        
        for (int i = 0; i < friendList.Length; i++ )
        {
            sortFriendList[i] = friendList[index[i]];
        }
        // friendListIndex keeps the identity order 0..n-1 set above; only friendList itself is
        // reordered.
        friendList = sortFriendList;
    }
}
