/*
 * Fills the friend-request confirmation popup from the result data in the DataContainer, choosing
 * a layout by quest type. For a single quest, Start looks up the text and image children under
 * ShowFriendBase/, and ShowFriendRequestParam writes the helper's name, rank, level, portrait,
 * potential frame and friend or adventurer badge into them. For a multi quest, Start builds one
 * SendFriendParam per FriendBase1 to FriendBase3 slot, fills one slot per party member, then hides
 * unused slots. The multi path also writes back into resultData.isSendRequestButton so the shared
 * flags match the visible slots.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンド申請確認用のポップアップ
/// </summary>
public class ShowFriendRequestPopup : MonoBehaviour {
    /// <summary>
    /// フレンド最大数(一人プレイの場合1のみ)
    /// </summary>
    private const int friendMaxNum = 3;

    /// <summary>
    /// オブジェクトベースパス
    /// </summary>
    private const string showFriendBase = ("ShowFriendBase/");
    /// <summary>
    /// フレンドネーム
    /// </summary>
    private const string friendNamePath = ("FriendName");
    /// <summary>
    /// フレンドランク
    /// </summary>
    private const string friendRankPath = ("FriendRankParam");
    /// <summary>
    /// フレンドレベル
    /// </summary>
    private const string friendLevelPath = ("FriendLevelParam");
    /// <summary>
    /// フレンドイメージ画像
    /// </summary>
    private const string friendImagePath = ("ImageMask/FriendImage");
    /// <summary>
    /// 潜在レベル枠
    /// </summary>
    private const string friendFlamePath = ("Flame");
    /// <summary>
    /// ジョブ画像
    /// </summary>
    private const string friendJobPath = ("JobIcon");
    /// <summary>
    /// サイコロ画像
    /// </summary>
    private const string friendDicePath = ("DiceIcon");
    /// <summary>
    /// 冒険者タイプ画像
    /// </summary>
    private const string adventurerTypeImage = ("AdventurerTypeImage");
    /// <summary>
    /// フレンドタイプ画像
    /// </summary>
    private const string friendTypeImage = ("FriendTypeImage");

    /// <summary>
    /// フレンド数
    /// </summary>
    private int friendMax = friendMaxNum;
    /// <summary>
    /// フレンド申請パラメータ
    /// </summary>
    public SendFriendParam[] sendFriendParam;
    /// <summary>
    /// データコンテナー
    /// </summary>
    private DataContainer dataContainer;
    /// <summary>
    /// ユーザネーム
    /// </summary>
    private Text[] userName;
    /// <summary>
    /// ユーザランク
    /// </summary>
    private Text[] userRank;
    /// <summary>
    /// キャラのレベル
    /// </summary>
    private Text[] charaLevel;
    /// <summary>
    /// 説明文
    /// </summary>
    private Text descriptionText;

    /// <summary>
    /// フレンドオブジェクトパス
    /// </summary>
    private string friendObjectPath;
    /// <summary>
    /// 申請するフレンド一覧(IDの配列)
    /// </summary>
    public string[] sendFriendUid;
    /// <summary>
    /// ユーザーの画像
    /// </summary>
    private Image userImage;
    /// <summary>
    /// 潜在レベル枠
    /// </summary>
    private Image potentialFlame;
    /// <summary>
    /// ジョブAF画像
    /// </summary>
    private Image jobImage;
    /// <summary>
    /// サイコロ成長値画像
    /// </summary>
    private Image diceImage;
    /// <summary>
    /// 冒険者タイプ画像
    /// </summary>
    private Transform adventurerTypeTransform;
    /// <summary>
    /// フレンドタイプ画像
    /// </summary>
    private Transform friendTypeTransform;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start() {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        // Any quest type other than single or multi only logs, leaving every cached reference
        // null.
        switch (dataContainer.questData.questType) {
            case eQuestType.single:
                userName = new Text[1];
                userRank = new Text[1];
                charaLevel = new Text[1];
                // Paths are built as ShowFriendBase/ plus a child name, e.g.
                // ShowFriendBase/FriendName; Find returns null for a missing child, so a renamed
                // child throws at the GetComponent call.
                userName[0] = transform.Find(showFriendBase + friendNamePath).GetComponent<Text>();
                userRank[0] = transform.Find(showFriendBase + friendRankPath).GetComponent<Text>();
                charaLevel[0] = transform.Find(showFriendBase + friendLevelPath).GetComponent<Text>();
                userImage = transform.Find(showFriendBase + friendImagePath).GetComponent<Image>();
                potentialFlame = transform.Find(showFriendBase + friendFlamePath).GetComponent<Image>();
                adventurerTypeTransform = transform.Find(showFriendBase + adventurerTypeImage);
                friendTypeTransform = transform.Find(showFriendBase + friendTypeImage);
                // Called only after all lookups, because it writes straight into the cached
                // references.
                ShowFriendRequestParam();
                break;
            case eQuestType.multi:
                // A fresh array of friendMax (3) slots is created here, replacing anything
                // assigned to the public field.
                sendFriendParam = new SendFriendParam[friendMax];
                for (int i = 0; i < friendMax; i++) {
                    // Slot i maps to child FriendBase(i+1), so i = 0 finds FriendBase1 and i = 2
                    // finds FriendBase3.
                    friendObjectPath = ("FriendBase" + (i + 1));
                    sendFriendParam[i].friendBase = transform.Find(friendObjectPath).gameObject;
                    // resultData.isSendRequestButton needs at least friendMax entries; a false
                    // entry hides that slot's YesButton before any member data is applied.
                    if (!dataContainer.resultData.isSendRequestButton[i]) {
                        sendFriendParam[i].friendBase.transform.Find("YesButton").gameObject.SetActive(false);
                    }
                }
                // Members fill slots in order from slot 0, so membersInfo must not be longer than
                // friendMax; with two members, slots 0 and 1 are marked active and slot 2 is left
                // unmarked.
                for (int i = 0; i < dataContainer.resultData.membersInfo.Length; i++) {
                    sendFriendParam[i].isActive = true;
                    // The uid is kept on the slot so each slot carries which member it shows.
                    sendFriendParam[i].uid = dataContainer.resultData.membersInfo[i].uid;
                    sendFriendParam[i].friendBase.transform.Find(friendLevelPath).GetComponent<Text>().text = dataContainer.resultData.membersInfo[i].level.ToString();
                    sendFriendParam[i].friendBase.transform.Find(friendRankPath).GetComponent<Text>().text = dataContainer.resultData.membersInfo[i].rank.ToString();
                    sendFriendParam[i].friendBase.transform.Find(friendNamePath).GetComponent<Text>().text = dataContainer.resultData.membersInfo[i].userName;
                    sendFriendParam[i].friendBase.transform.Find(friendImagePath).GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.membersInfo[i].image2);
                    sendFriendParam[i].friendBase.transform.Find(friendFlamePath).GetComponent<Image>().sprite = ListCharaBase.getFlame(dataContainer.resultData.membersInfo[i].potentialLevelId.ToString());
                }
                // Slots that no member filled are hidden, and their isSendRequestButton flag is
                // cleared in the shared data; with two members, slot 2 is hidden and
                // isSendRequestButton[2] becomes false even if it was true.
                for (int i = 0; i < friendMax; i++) {
                    if (!sendFriendParam[i].isActive) {
                        sendFriendParam[i].friendBase.gameObject.SetActive(false);
                        dataContainer.resultData.isSendRequestButton[i] = false;
                    }
                }
                break;
            default:
                Debug.Log("ShowFriendRequestPopup::Start() eQuestType is None");
                break;
        }
    }

    /// <summary>
    /// ソロ用
    /// </summary>
    private void ShowFriendRequestParam() {
        Debug.Log("ShowFriendRequestPopup::ShowFriendRequestParam()");

        // Reads only resultData.helperInfo and relies on Start having cached every Text and Image
        // under ShowFriendBase first.
        userName[0].text = dataContainer.resultData.helperInfo.userName;
        userRank[0].text = dataContainer.resultData.helperInfo.rank.ToString();
        charaLevel[0].text = dataContainer.resultData.helperInfo.level.ToString();
        userImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.resultData.helperInfo.image2);
        potentialFlame.sprite = ListCharaBase.getFlame(dataContainer.resultData.helperInfo.potentialLevelId.ToString());

        // isFriend is compared as an integer: exactly 1 shows the friend badge and hides the
        // adventurer badge, and any other value, including 0, shows the adventurer badge instead.
        if (dataContainer.resultData.helperInfo.isFriend == 1) {
            friendTypeTransform.gameObject.SetActive(true);
            adventurerTypeTransform.gameObject.SetActive(false);
        } else {
            friendTypeTransform.gameObject.SetActive(false);
            adventurerTypeTransform.gameObject.SetActive(true);
        }

        // Applies only when the helper cannot be sent a request (friendRequestable 0) and is not
        // yet a friend (isFriend 0); the DescriptionText child is looked up only in this case and
        // is otherwise left untouched.
        if (dataContainer.resultData.helperInfo.friendRequestable == 0 && dataContainer.resultData.helperInfo.isFriend == 0) {
            descriptionText = transform.Find("DescriptionText").GetComponent<Text>();
            descriptionText.text = "フレンド承認待ちです";
        }
    }

    /// <summary>
    /// マルチ用
    /// </summary>
    private void ShowMultiFriendRequestParam(int num, Transform friendObj) {
        Debug.Log("ShowFriendRequestPopup::ShowMultiFriendRequestParam()");
        sendFriendUid = new string[(dataContainer.dungeonMultiData.PlayerUIds.Length) - 1];
        for (int i = 1; i < sendFriendUid.Length; i++) {
            sendFriendUid[i] = dataContainer.dungeonMultiData.PlayerUIds[i];
        }
    }
}
