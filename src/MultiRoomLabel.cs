/*
 * Shows one room entry in the random-matching scroll and reports that room's index when clicked.
 * RandomMatching's UpdateList calls UpdateRoomLabel with an index into the room array, and a click
 * hands that same index back through roomJoinAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>マルチルームラベルクラス</summary>
public class MultiRoomLabel : MonoBehaviour {

    /// <summary>RandomMatching.</summary>
    [System.NonSerialized]
    public RandomMatching randomMatching;

    /// <summary>roomJoinAction.</summary>
    [System.NonSerialized]
    public UnityAction<int> roomJoinAction;


    [SerializeField]
    private Text roomName;
    [SerializeField]
    private Text roomMasterName;
    [SerializeField]
    private Text dungeonName;

    [SerializeField]
    private Text roomID;

    private int roomLabelNum;

    /// <summary>Start.</summary>
    private void Start() {
        Debug.Log("MultiRoomLabel::Start() ");
    }

    public void SetLabelNum(int num) {

        Debug.Log("MultiRoomLabel::SetLabelNum() num:" + num );

        roomLabelNum = num;
    }

    /// <summary>クリックされた時</summary>
    public void OnclickJoinRoomButton() {

        Debug.Log("MultiRoomLabel::OnclickJoinRoomButton() " );

        if (roomJoinAction != null) {
            // roomLabelNum holds the index last set by UpdateRoomLabel or SetLabelNum; a click
            // does nothing while no action is set.
            roomJoinAction(roomLabelNum);
        }
    }

    /// <summary>ラベルを更新</summary>
    public void UpdateRoomLabel(int count, DungeonMultiData.RoomInfo[] roomInfo, UnityAction<int> action) {

        Debug.Log("MultiRoomLabel::UpdateRoomLabel() " );

        //参照しているアクション
        if (roomJoinAction == null) {
            // Once an action is stored, later calls keep it and ignore the action they pass.
            roomJoinAction = action;
        }

        roomLabelNum = count;//何回目かの数値

        roomName.text = roomInfo[count].roomName;
        roomMasterName.text = roomInfo[count].roomMasterName;
        dungeonName.text = roomInfo[count].dungeonName;
        // count must be a valid index into roomInfo. For example, count 7 shows the eighth room,
        // with its ID as "ID:" followed by its roomId.
        roomID.text = "ID:" + roomInfo[count].roomId;
    }
}
