/// <summary>
/// One member's public profile: user id, name, rank, friend and request flags as ints, and a
/// character summary with type, level, job and images.
/// </summary>
public struct MembersInfo
{
    public string uid;                      //UID
    public string userName;                 //ユーザー名
    public int rank;                        //ランク
    public int isFriend;                    //フレンドフラグ
    public int friendRequestable;           //フレンド申請可能フラグ
    public int userCharacterId;             //ユーザーキャラクターID
    public int characterType;               //キャラクタータイプ
    public string jobName;                  //ジョブ名
    public string image2;                   //キャラクター画像
    public string jobImage;                 //ジョブ画像
    public int potentialLevelId;            //レベルID
    public int level;                       //レベル
}
