/*
 * Builds the scrolling list of pending friend requests and refreshes its pooled rows. SetScroll
 * first hooks PublicUpdateList into listWindowData so other screens can trigger a refresh. It then
 * either shows the empty-state text or asks CommonScroll for viewCount rows over allCount entries,
 * caching each row's FriendApprovalParam. UpdateList, which is also CommonScroll's callback, fills
 * the visible rows from a start index.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class FriendApprovalPendingList : MonoBehaviour
{
    [NonSerialized]
    public GameObject[] obj;
    public GameObject Content;
    [SerializeField]
    private CommonScroll commonScroll;
    [SerializeField]
    private Text listLengthParam;

    /// <summary>
    /// This is the number of rows created. SetScroll lowers it to the entry count when there are
    /// fewer entries; for example, 3 requests give 3 rows. Nothing raises it again, so a later
    /// SetScroll with more entries keeps the smaller value.
    /// </summary>
    private int viewCount = 6;
    private int allCount;
    private FriendApprovalParam[] friendApprovalParam;

    private DataContainer dataContainer;
    private GameObject approvalNoneText;

    void Init()
    {
        approvalNoneText = this.transform.Find("ApprovalNoneText").gameObject;
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        dataContainer.listWindowData.UpdateFriendApprovalPendingListAction = PublicUpdateList;
    }

    public void SetScroll()
    {
        Init();

        if ( dataContainer.friendData.friendApprovalPendingList != null )
        {
            listLengthParam.text = dataContainer.friendData.friendApprovalPendingList.Length.ToString();
            if ( dataContainer.friendData.friendApprovalPendingList.Length != 0 )
            {
                approvalNoneText.SetActive(false);
                
                allCount = dataContainer.friendData.friendApprovalPendingList.Length;
                if ( viewCount > allCount )
                    viewCount = allCount;

                obj = commonScroll.CreateScroll("SamplePanels/Main/Friend/Window/FriendApprovalBase", viewCount, allCount, UpdateList);
                friendApprovalParam = new FriendApprovalParam[obj.Length];
                for (int i = 0; i < obj.Length; i++)
                    friendApprovalParam[i] = obj[i].GetComponent<FriendApprovalParam>();

                UpdateList();
            }
            else
            {
                approvalNoneText.SetActive( true );
                listLengthParam.text = "0";
            }
        }
        else
        {
            approvalNoneText.SetActive(true);
            listLengthParam.text = "0";
        }
    }
    /// <summary>
    /// Row i shows entry cnt + i, so cnt 4 with 6 rows shows entries 4 to 9. SetScroll must have
    /// built friendApprovalParam first.
    /// </summary>
    private void UpdateList(int cnt = 0)
    {
        for ( int i = 0; i < viewCount; i++ )
            friendApprovalParam[i].UpdateFriendApproval(cnt + i, dataContainer.friendData);
    }

    /// <summary>
    /// Always redraws from entry 0, not from the current scroll position.
    /// </summary>
    public void PublicUpdateList()
    {
        UpdateList();
    }
}
