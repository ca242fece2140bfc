/*
 * Holds quest result data for the result screen: rewards, the cleared quest, helper and member
 * info, friend-request button flags, and rank and experience values from before the quest. It has
 * no constructor, so arrays and references start null.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultData {
	public GotRewards gotRewards;
	public CleardQuest cleardQuest;
	public HelperInfo helperInfo;
	public MembersInfo[] membersInfo;
	public bool[] isSendRequestButton;				//!< 友達申請ボタンを表示させるフラグ
    public int rankUp;								//!< ランクが上がったかどうか
	public int beforeRank;							//!< ランクアップ前のランク
    public int boforeExp;							//!< 経験値
    public int beforeNextExp;						//!< 次のレベルに行くまでの経験値
    public int beforeCurrentExp;					//!< 今のレベルの最低経験値
    public string sendFriendUid;					//!< 送る相手のUID
    public string sendFriendName;					//!< 送る相手の名前
    public string rankEventToken;					//!< ランクイベントのトークン
    public string stageEventToken;					//!< ステージ攻略イベントのトークン
}
