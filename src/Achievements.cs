/// <summary>
/// One achievement. nowCount is the progress and count the goal; a userAchievementId of 0 means
/// the reward cannot be received yet.
/// </summary>
public struct Achievements
{
    public int id;                          //アチーブメントID
    public int achievementTypeId;           //アチーブメントタイプ
    public string name;                     //名前
    public string description;              //説明
    public int count;                       //目標回数
    public int nowCount;                    //現在の達成回数
    public int rewardCoin;                  //報酬コイン
    public int rewardSapphire;              //報酬サファイア
    public int rewardAbilityStone;          //報酬アビリティストーン
    public int rewardExp;                   //報酬経験値
    public string image1;                   //画像
    public int onceFlag;                    //一回限りフラグ
    public int releaseFlag;                 //リリースフラグ
    public int userAchievementId;           //ユーザーアチーブメントID
    public int recievedFlag;                //受取済みフラグ
}
