/// <summary>
/// アビリティボード
/// learnedFlag is the string "1" or "0" as the server sends it. openAbility holds the answer of
/// the last opening request.
/// </summary>
public struct Abilityboard
{
    public int id;                          //アビリティボードID
    public int userCharacterId;             //ユーザーキャラクターID
    public int abilityboardNo;              //アビリティボード番号
    public int potentialLevelId;            //ポテンシャルレベルID
    public int abilityLevel;                //アビリティレベル
    public string learnedFlag;              //奥義修得フラグ
    public Abilities[] abilities;           //マス
    public OpenAbility openAbility;         //解放結果
}
