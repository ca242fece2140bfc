/// <summary>
/// Master data of one character as shown in the catalogue, with the characters it can evolve or
/// convert into. afterCharacters is null in a default value.
/// </summary>
public struct Character
{
    public int id;                          //キャラクターID
    public int type;                        //キャラクタータイプ
    public int baseCharacterId;             //ベースキャラクターID
    public int speciesId;                   //種族ID
    public int jobId;                       //ジョブID
    public int baseJobId;                   //ベースジョブID
    public string name;                     //キャラクター名
    public int hitpoint;                    //Hp
    public int attack;                      //攻撃力
    public int defense;                     //防御力
    public int heal;                        //回復力
    public int agility;                     //素早さ
    public int battlePosition;              //戦闘位置
    public int minAbilityLevel;             //最小アビリティレベル
    public int maxAbilityLevel;             //最大アビリティレベル
    public int skillId;                     //スキルID
    public int secretSkillId;               //奥義ID
    public int giftId;                      //英知ID
    public int diceId;                      //ダイスID
    public string image1;                   //キャラ選択画像
    public string image2;                   //パーティー画像
    public string createdAt;                //作成日
    public string updatedAt;                //更新日
    public AfterCharacters[] afterCharacters;   //進化・転化後のキャラクター
}
