/// <summary>
/// Counts and new-item flags for badges; the flags are ints, not bools.
/// </summary>
public struct UserBadges
{
    public int newFriendCount;                  //フレンド未読数
    public int newAchievementCount;             //達成数未読数
    public int unreceivedPresentCount;          //未受け取りプレゼント数
    public int newGachaEventFlag;               //ガチャイベントニュー
    public int newQuestFlag;                    //クエストニューフラグ
    public int newShopDiceFlag;                 //新ダイスショップニューフラグ
}
