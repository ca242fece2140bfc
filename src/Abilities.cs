/// <summary>
/// One square of the ability board. learnedFlag is the string "1" once the square is opened.
/// </summary>
public struct Abilities
{
    public int id;                          //マスID
    public int abilityboardRound;           //周回数
    public int abilityTypeId;               //能力タイプ(0:スキル)
    public string abilityName;              //能力名
    public int abilityStone;                //必要アビリティストーン
    public int point;                       //上昇値
    public string learnedFlag;              //解放フラグ
    public string skillName;                //スキル名
    public string skillDescription;         //スキル説明文
}
