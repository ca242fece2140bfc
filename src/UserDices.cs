/// <summary>
/// An owned dice: its ids and type, name, job, images, level and count, favorite and selection
/// flags, the level-up cost and its numbered faces. isEquip is a bool while the other flags are
/// ints, and nothing here ties it to selectedFlag.
/// </summary>
public struct UserDices
{
    public int id;                              //Id
    public int diceId;                          //ダイスId
    public int diceTypeId;                      //ダイスタイプID
    public string name;                         //ダイス名
    public int jobId;                           //ジョブID
    public string image1;               //サムネイル
    public string image2;               //リスト用画像
    public int level;                           //レベル
    public int count;                           //所持数
    public int favoriteFlag;                    //お気に入りフラグ
    public int upLevelCoin;                     //レベル上昇金額
    public int selectedFlag;                    //対象ダイスフラグ 
    public bool isEquip;                        //装備中フラグ
    public Numbers[] numbers;                   //ナンバー
}
