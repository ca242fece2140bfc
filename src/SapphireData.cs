/// <summary>
/// One sapphire product for a platformType. price and sapphire are separate ints, not derived from
/// each other.
/// </summary>
public struct SapphireData
{
    public int id;                  //サファイアId
    public int platformType;        //プラットフォームタイプ
    public string productId;        //プロダクトID
    public string name;             //サファイア名
    public int sapphire;            //サファイア
    public int price;               //金額
    public string image1;           //画像
    public int releaseFlag;         //リリースフラグ
    public string createdAt;        //作成日
    public string updatedAt;        //更新日
    public string adjustCode;       //課金額確認用のアジャストコード
}
