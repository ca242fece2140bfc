using UnityEngine;

/// <summary>
/// フレンドリクエスト承認用のボタンに取り付けられているスクリプト
/// ※条件しだいでは不承認にもなる
/// </summary>
public class SwitchFriendApprovalResponse : MonoBehaviour {

    /// <summary>
    /// 承認か非承認かを格納している変数
    /// </summary>
    [SerializeField]
    bool isApproval;
    /// <summary>
    /// 承認か非承認かをサーバーに送信する処理をしているクラスのインスタンス
    /// </summary>
    [SerializeField]
    SendFriendApproval sendFriendApproval;

    /// <summary>
    /// 承認か非承認かをサーバーに送信する処理
    /// </summary>
    public void SendFriendApproval() {

        // The flag is set before the send so the request carries this button's approve or reject
        // choice.
        sendFriendApproval.isSendApproval = isApproval;
        sendFriendApproval.SendFriendApprovalRun();
    }
}
