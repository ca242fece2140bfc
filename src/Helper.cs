/// <summary>
/// A helper candidate with full stats and dice. It spells defence and character_type, while
/// HelperInfo uses characterType and other structs use defense, so copy fields across by hand.
/// </summary>
public struct Helper
{
    public string uid;                      //UID
    public string userName;                 //ユーザー名
    public int rank;                        //ランク
    public int isFriend;                    //フレンドフラグ
    /// <summary>
    /// Keep this value as received; a friend request sends it back.
    /// </summary>
    public int friendSeq;                   //フレンドSEQ(リクエスト時に設定する値)
    public int userCharacterId;             //ユーザーキャラクターID
    public int speciesId;                   //種族ID
    public string speciesName;              //種族名
    public int jobId;                       //ジョブID
    public string jobName;                  //ジョブ名
    public string image2;                   //キャラクター画像
    public int potentialLevelId;            //レベルID
    public int level;                       //レベル
    public int character_type;              //キャラクタータイプ
    public int hitpoint;                    //HP
    public int attack;                      //攻撃力
    public int defence;                     //防御力
    public int heal;                        //回復力
    public int agility;                     //素早さ
    public int userDiceId;                  //ユーザーダイスID
    public int diceId;                      //ダイスID
    public int diceLevel;                   //ダイスレベル
    public string diceImage1;               //ダイス画像
    public string diceImage2;               //ダイス予備画像
    public string jobImage;                 //ジョブ画像（役職文字）
}
    
/// <summary>
/// A lighter helper view with no stats or dice. friendRequestable is tracked separately from
/// isFriend.
/// </summary>
public struct HelperInfo
{
    public string uid;                      //UID
    public string userName;                 //ユーザー名
    public int rank;                        //ランク
    public int isFriend;                    //フレンドフラグ
    public int friendRequestable;           //フレンド申請可能フラグ
    public int userCharacterId;             //ユーザーキャラクターID
    public string jobName;                  //ジョブ名
    public string jobImage;                 //ジョブ画像
    public string image2;                   //キャラクター画像
    public int potentialLevelId;            //レベルID
    public int level;                       //レベル
    public int characterType;               //キャラクタータイプ
}
