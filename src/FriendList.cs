/*
 * Builds the friend list screen. It writes the counts in the header, then shows either the
 * empty-state text with the sort button hidden, or a CommonScroll of pooled FriendLabel rows.
 * UpdateList is CommonScroll's callback and stores its start index in headCount, so
 * PublicUpdataList, which ShowFriendListWindow registers as the sort callback, can redraw the same
 * window. obj and Content are public because FriendDeletePopup destroys the rows and resets
 * Content before calling SetScroll again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class FriendList : MonoBehaviour 
{
    [NonSerialized]
    public GameObject[] obj;
    public GameObject Content;
    [SerializeField]
    private CommonScroll commonScroll;
    [SerializeField]
    private GameObject friendOrderSelectButton;
    [SerializeField]
    private Text friendNum;
    [SerializeField]
    private Text friendMaxNum;

    /// <summary>
    /// Shrunk to the friend count when there are fewer friends, and never grown back.
    /// </summary>
    private int viewCount = 6;
    private int allCount;
    private int headCount;
    private FriendLabel[] friendLabel;

    private DataContainer dataContainer;
    private GameObject friendNoneText;

    /// <summary>
    /// friendList is read here before SetScroll's null check, so a null friendList is shown as zero.
    /// </summary>
    private void Init()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
        friendNoneText = this.transform.Find("FriendNoneBack").gameObject;

        friendNum.text = (dataContainer.friendData.friendList != null ? dataContainer.friendData.friendList.Length : 0).ToString();
        friendMaxNum.text = dataContainer.userData.MaxFriend.ToString();
    }

    public void SetScroll()
    {
        Init();

        if ( dataContainer.friendData.friendList != null )
        {
            if ( dataContainer.friendData.friendList.Length != 0 )
            {
                friendNoneText.SetActive(false);

                allCount = dataContainer.friendData.friendList.Length;
                if ( viewCount > allCount )
                    viewCount = allCount;

				obj = commonScroll.CreateScroll("SamplePanels/Main/Friend/Window/FriendLabel", viewCount, allCount, UpdateList);
                friendLabel = new FriendLabel[obj.Length];
                for (int i = 0; i < obj.Length; i++)
                    friendLabel[i] = obj[i].GetComponent<FriendLabel>();

                UpdateList();
            }
            else
            {
                friendNoneText.SetActive(true);
                friendOrderSelectButton.SetActive(false);
            }
        }
        else
        {
            friendNoneText.SetActive(true);
            friendOrderSelectButton.SetActive(false);
        }
    }

    private void UpdateList(int cnt = 0)
    {
        // Remembered so PublicUpdataList redraws from the same first entry. For example, cnt 10
        // with 6 rows shows display positions 10 to 15.
        headCount = cnt;
        for ( int i = 0; i < viewCount; i++ )
            friendLabel[i].UpdateFriend(i + headCount ,dataContainer.friendData, allCount);
    }

    public void PublicUpdataList()
    {
        UpdateList(headCount);
    }
}
