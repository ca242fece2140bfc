/// <summary>
/// アビリティ画面用のユーザーキャラクターデータ
/// Filled from "user_character" of the ability board and from "after_user_character" of an
/// opened ability. abilityUserCharacterSkills is null in a default value.
/// </summary>
public struct AbilityUserCharacter
{
    /// <summary>
    /// id names one owned character; characterId is the master entry it was made from, so two owned
    /// copies of the same character share characterId but never id.
    /// </summary>
    public int id;                          //ユーザーキャラクターID
    public int characterId;                 //マスタのキャラクターID
    public string characterName;            //キャラクター名
    public string description;              //説明文
    public int characterType;               //キャラクタータイプ
    public int jobId;                       //ジョブID
    public int baseJobId;                   //ベースジョブID
    public string jobName;                  //ジョブ名
    public string jobImage1;                //ジョブ画像
    public string image1;                   //キャラ選択画像
    public string image2;                   //パーティー画像
    public string image3;                   //戦闘表示画像
    public string image4;                   //キャラ詳細
    public string image5;                   //即時演出
    public int level;                       //キャラクターレベル
    public int hitpoint;                    //Hp
    public int attack;                      //攻撃力
    public int defense;                     //防御力
    public int heal;                        //回復力
    public int agility;                     //素早さ
    public int potentialLevelId;            //ポテンシャルレベルID
    public string potentialLevel;           //ポテンシャルレベル
    public int userDiceId;                  //ダイスID
    public int diceCount;                   //ダイスの個数
    public int diceTypeId;                  //ダイスのジョブID
    public int useFriendFlag;               //フレンドキャラフラグ
    public int lockedFlag;                  //ロックフラグ
    /// <summary>
    /// An array is a reference, so copies of this struct share one skills array, and writing an
    /// element through one copy shows in every copy.
    /// </summary>
    public AbilityUserCharacterSkills[] abilityUserCharacterSkills;    //スキル
}
