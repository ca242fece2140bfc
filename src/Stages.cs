/// <summary>
/// Reward icon ids are strings. singleReward and multiReward are null in a default value, so check
/// before iterating.
/// </summary>
public struct Stages
{
    public int id;                          //ステージID
    public int dungeonId;                   //ダンジョンID
    public int difficultyLevel;             //難易度
    public int stamina;                     //スタミナ
    public string image1;                   //画像
    public string name;                     // ステージ名
    public string singleClearedFlag; //シングルクリアフラグ
    public string multiClearedFlag; //マルチクリアフラグ
    public string singleSelectableFlag; //シングル選択可能フラグ
    public string multiSelectableFlag; //マルチ選択可能フラグ
    public string[] rewardIconIds;          //報酬アイコン
    public SingleReward[] singleReward;     //シングル報酬
    public MultiReward[] multiReward;       //マルチ報酬
}
