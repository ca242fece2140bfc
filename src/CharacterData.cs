/// <summary>
/// キャラステータス画面の表示データ
/// Built by CharaStatusData from a user, ability board or gacha character. The arrays are null in
/// a default value.
/// </summary>
public struct CharacterData
{
    public EN_STATETYPE dispType;           //表示元
    public int userCharacterID;             //ユーザーキャラクターID
    public int characterLevel;              //キャラクターレベル
    public int baseJobId;                   //ベースジョブID
    public string characterName;            //キャラクター名
    public string jobName;                  //ジョブ名
    /// <summary>
    /// These arrays are shared by every copy of the struct; give a copy its own array before
    /// changing elements that must differ.
    /// </summary>
    public string[] jobImageID;             //ジョブ画像
    public string[] characterImageID;       //キャラ画像(0:立ち絵 1:アイコン)
    public string[] characterVoiceID;       //ボイス
    public string sound4;                   //キャラ選択音声
    public string characterVoiceName;       //声優名
    public bool lockFlag;                   //ロックフラグ

    public int hitpoint;                    //Hp
    public int attack;                      //攻撃力
    public int defense;                     //防御力
    public int heal;                        //回復力
    public int agility;                     //素早さ
    public int potentialLevel;              //ポテンシャルレベルID
    /// <summary>
    /// A bool here, while the related data types carry their flags as ints; convert when filling
    /// this struct.
    /// </summary>
    public bool isStatusUp;                 //ステータス上昇表示
    public int upValue;                     //上昇値

    public string gift;                     //英知
    public string giftDescription;          //英知の説明
    public string skill1;                   //スキル1
    public string skill1Description;        //スキル1の説明
    public string skill2;                   //スキル2
    public string skill2Description;        //スキル2の説明
    public string mastery;                  //奥義
    public string masteryDescription;       //奥義の説明
    public string characterDescription;     //キャラクター説明
}
