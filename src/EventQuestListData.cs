/*
 * Carries event quest lists for single and multi play plus the current selection; the constructor
 * sets only the selected ID to 0 and the detail URL to empty, and leaves both lists null.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventQuestListData {

	public EventList[] singleEventQuestList;    //!<  シングルのイベントクエスト情報
	public EventList[] multiEventQuestList;     //!<  マルチのイベントクエスト情報
    public int selectEventQuestId;              //!<  選択中イベントクエストID
    public string eventDetailUrl;               //!<  イベント詳細URL
    public bool isSingleEvent;                  //!<  シングルイベント開催中フラグ
    public bool isMultiEvent;                   //!<  マルチイベント開催中フラグ

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public EventQuestListData() {

        this.selectEventQuestId = 0;
        this.eventDetailUrl = string.Empty;
	}
}
