/*
 * Writes the request target's name into the UserNameParam child on Start. For a single quest it
 * takes the helper chosen by helperData.selectNum, and for a multi quest the name stored as
 * resultData.sendFriendName.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンド申請ポップアップの送信者詳細ページ
/// </summary>
public class ShowFriendRequestSendPopup : MonoBehaviour {

    private Text userNameText;

    /// <summary>
    /// 初期処理
    /// </summary>
    private void Start() {
        userNameText = transform.Find("UserNameParam").GetComponent<Text>();

        ShowFriendRequestSendParam();
    }

    /// <summary>
    /// ユーザーネーム生成
    /// </summary>
    private void ShowFriendRequestSendParam() {

        Debug.Log("ShowFriendRequestSendPopup::ShowFriendRequestSendParam()");

        switch (SingletonMonoBehaviour<DataContainer>.Instance.questData.questType) {
            case eQuestType.single:
                // selectNum must be a valid index into helperList at the time this popup starts.
                userNameText.text = SingletonMonoBehaviour<DataContainer>.Instance.helperData.helperList[SingletonMonoBehaviour<DataContainer>.Instance.helperData.selectNum].userName;
                break;
            case eQuestType.multi:
                userNameText.text = SingletonMonoBehaviour<DataContainer>.Instance.resultData.sendFriendName;
                break;
            default:
                // Any other quest type only logs an error and leaves the text as authored in the
                // scene.
                Debug.LogError("ShowFriendRequestSendPopup::ShowFriendRequestSendParam() QuestType is Failed");
                break;
        }
    }
}
