/// <summary>
/// Owned-character records: UserCharacter is a detailed view of one character, while UserCharacters
/// is a list entry. Both nest UserCharacterSkills for skills and UserDeckCharacters for the deck
/// slots that use the character. UserDeckCharacters also stands alone as a deck's per-slot entry,
/// with its own dice and job data. The types hold data only: flags are ints, dates are strings, and
/// nested arrays are null in a default value and shared, not copied, when a struct is copied.
/// </summary>
public struct UserCharacter
{
    public int id;                          //キャラクターID
    public int characterId;                 //マスタのキャラクターID
    public string characterName;            //キャラクター名
    public int jobId;                       //ジョブID
    public int baseJobId;                   //ベースジョブID
    public string jobName;                  //ジョブ名
    public string jobImage;                 //ジョブ画像
    public int level;                       //キャラクターレベル
    public int hitpoint;                    //Hp
    public int attack;                      //攻撃力
    public int defense;                     //防御力
    public int heal;                        //回復力
    public int agility;                     //素早さ
    public int potentialLevelId;            //レベルID
    public string potentialLevel;           //レベル
    public int userDiceId;                  //ダイスID
    public string userDiceImage1;           //使用中ダイス
    public string userDiceImage2;           //予備ダイス
    public int useFriendFlag;               //フレンドキャラフラグ
    public int lockedFlag;                  //ロックフラグ
    public string image1;                   //キャラ選択画像
    public string image2;                   //パーティー画像
    public string image3;                   //戦闘表示画像
    public string image4;                   //キャラ詳細
    public string image5;                   //即時演出
    public string description;              //説明文
    /// <summary>
    /// A default UserCharacter has both arrays null, so readers need a null check before iterating.
    /// </summary>
    public UserCharacterSkills[] userCharacterSkills;   // キャラクタースキル
    public UserDeckCharacters[] userDeckCharacters;     // 使用デッキ
    public string sound4;                   //キャラ選択音声
    public string characterVoiceName;       //即時演出台詞
}

/// <summary>
/// Each skill carries two independent int flags, secretFlag and learned_flag, beside its name and
/// description.
/// </summary>
public struct UserCharacterSkills
{
    public int id;                          // Id
    public string name;                     // スキル名
    public string description;              // スキル説明文
    public int secretFlag;                  // シークレットフラグ
    public int learned_flag;                // スキル所持フラグ
}

/// <summary>
/// Unlike UserCharacter it has no job name, level name, dice fields, description or voices, but
/// adds speciesId, giftId, exchangeCoin and gotAt.
/// </summary>
public struct UserCharacters
{
    public int id;                          // キャラクターID
    public int characterId;                 // マスタのキャラクターID
    public int speciesId;                   // 種族ID
    public int jobId;                       // ジョブID
    public int baseJobId;                   // ベースジョブID
    public string jobImage1;                // ジョブ画像
    public int level;                       // キャラクターレベル
    public int hitpoint;                    // Hp
    public int attack;                      // 攻撃力
    public int defense;                     // 防御力
    public int heal;                        // 回復力
    public int agility;                     // 素早さ
    public int potentialLevelId;            //レベルID
    public int giftId;                      //英知ID
    public int lockedFlag;                  // ロックフラグ
    public int useFriendFlag;               //フレンドキャラフラグ
    public int exchangeCoin;                //売却純価格
    public string image1;                   //キャラ選択画像
    public string image2;                   //パーティー画像
    public string image3;                   //戦闘表示画像
    public string image4;                   //キャラ詳細
    public string image5;                   //即時演出
    /// <summary>
    /// The date is a string, so sorting by it compares text unless it is parsed first.
    /// </summary>
    public string gotAt;                    // キャラクター取得日
    public string characterName;            // キャラクター名
    public UserCharacterSkills[] userCharacterSkills;   // キャラクタースキル
    public UserDeckCharacters[] userDeckCharacters;     // 使用デッキ
}

/// <summary>
/// One deck slot: userCharacterId ties it to an owned character, and the slot carries its own
/// level, images, dice and job fields rather than a reference to the character.
/// </summary>
public struct UserDeckCharacters
{
    public int id;                              // デッキキャラクターID
    public int userCharacterId;                 // ユーザー保持キャラクター
    /// <summary>
    /// Slot position comes from orderNo, not from the index in the containing array, which nothing
    /// here keeps sorted.
    /// </summary>
    public int orderNo;                         // 順番
    public int level;                           // キャラクターレベル
    public string name;                         // キャラクター名
    public string potentialLevel;               // レベル名
    public string image1;                       //キャラ選択画像
    public string image2;                       //パーティー画像
    public string image3;                       //戦闘表示画像
    public string image4;                       //キャラ詳細
    public string image5;                       //即時演出
    public int userDiceId;                      // ユーザーダイスID
    public int diceId;                          // ダイスID
    public int diceLevel;                       // ダイスレベル
    public int jobId;                           // 職種ID
    public int baseJobId;                       // 特攻職ID
    public string diceImage1;                   // ダイス画像
    public string jobName;                      // 職種名
    public string jobImage;                     // 職種画像
}
