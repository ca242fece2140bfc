/// <summary>
/// A friend's character as lent for play. It carries ids for the user's copy and the master
/// character, job and base job, level and type, and combat stats. It also holds level id and name,
/// dice id, type and level, and five images. Fields are public with no logic, and the stats are
/// stored ready-made rather than derived from level here.
/// </summary>
public struct UseFriendCharacter
{
    public int userCharacterId;                 //ユーザーキャラクターId
    public int characterId;                     //キャラクターID
    public string characterName;                //キャラクターネーム
    public int jobId;                           //ジョブID
    /// <summary>
    /// baseJobId is kept next to jobId, so the two can differ.
    /// </summary>
    public int baseJobId;                       //ベースジョブID
    public string jobName;                      //ジョブ名
    public string jobImage;                     //ジョブ画像
    public int level;                           //レベル
    public int character_type;                  //キャラクタータイプ
    public int hitpoint;                        //HP
    public int attack;                          //攻撃力
    public int defense;                         //防御力
    public int heal;                            //回復力
    public int agility;                         //素早さ
    /// <summary>
    /// The level appears three ways: numeric level, potentialLevelId and its text form
    /// potentialLevel.
    /// </summary>
    public int potentialLevelId;                //レベルID
    public string potentialLevel;               //レベルネーム
    public int userDiceId;                      //ユーザーダイスID
    public int userDiceTypeId;                  //ユーザーダイスタイプID
    public string image1;                       //キャラ選択画像
    public string image2;                       //パーティー画像
    public string image3;                       //戦闘表示画像
    public string image4;                       //キャラ詳細
    public string image5;                       //即時演出
    public int diceLevel;                       //ダイスレベル
    public string diceImage1;                   //ダイス画像
}
