/// <summary>
/// Gacha data: GachaInfo describes one draw option and lists its characters as a GachaCharacters
/// array. GachaChara holds one drawn character in full, with stats, five images, job, dice, skills,
/// voice names and isNew and isFirst markers. All three are field-only structs.
/// </summary>
public struct GachaChara
{
    public int id;                              //id
    public int characterId;                     //キャラクターID
    public string characterName;                //キャラクター名
    public string description;                  //キャラクター説明文
    public string image1;                       //キャラ選択画像
    public string image2;                       //パーティー画像
    public string image3;                       //戦闘表示画像
    public string image4;                       //キャラ詳細画像
    public string image5;                       //即時演出、アバター、カードガラ
    public int jobId;                           //ジョブID
    public string jobName;                      //ジョブ名
    public string jobImage1;                    //ジョブ画像
    public int hitpoint;                        //HP
    public int attack;                          //攻撃力
    public int defense;                         //防御力
    public int heal;                            //回復力
    public int agility;                         //素早さ
    public int potentialLevelId;                //レベルID
    public int userDiceId;                      //ユーザーダイスID
    public int diceCount;                       //ダイス数
    public int giftId;                          //英知ID
    /// <summary>
    /// Skills are bare strings here, not UserCharacterSkills records.
    /// </summary>
    public string[] userCharacterSkills;        //ユーザーキャラクタースキル
    public bool isNew;                          //新規登録キャラ
    public bool isFirst;                        //最初の５キャラ
    public string sound4;                       //選択キャラボイス
    public string characterVoiceName;           //即時演出ボイス
}

public struct GachaInfo
{
    public string id;                                   //ガチャID
    public string name;                                 //ガチャ名
    /// <summary>
    /// Costs and the id are strings, so callers parse them before comparing or doing arithmetic;
    /// the ten-draw cost is stored, not computed from sapphire.
    /// </summary>
    public string sapphire;                             //サファイア数
    public string sapphireTenTimes;                     //サファイア数（10回分）
    public string description;                          //説明
    public string image1;                               //画像
    /// <summary>
    /// Null in a default GachaInfo.
    /// </summary>
    public GachaCharacters[] gachaCharacters;           //キャラ一覧
}

/// <summary>
/// A lighter listing than GachaChara: it adds speciesName and battlePosition but has no dice,
/// skills or voices.
/// </summary>
public struct GachaCharacters
{
    public int characterId;         //キャラID
    public string characterName;    //キャラ名
    public string speciesName;      //種族名
    public int jobId;               //ジョブID
    public string jobName;          //ジョブ名
    public string jobImage1;        //ジョブ画像
    public int hitpoint;            //HP
    public int attack;              //攻撃力
    public int defense;             //防御力
    public int heal;                //回復力
    public int agility;             //素早さ
    public int battlePosition;      //バトルポジション
    public string image1;           //キャラ画像
    public string image2;           //画像２
}
