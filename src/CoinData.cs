/// <summary>
/// One coin product sold for sapphires.
/// </summary>
public struct CoinData
{
    public int id;                  //コインId
    public string name;             //コイン名
    public int coin;                //コイン数
    public int sapphire;            //必要なサファイア数
    public string image1;           //画像
    public int releaseFlag;         //リリースフラグ
    public string createdAt;        //作成日
    public string updatedAt;        //更新日
    /// <summary>
    /// Pairs with the sapphire price of this product, so change both together.
    /// </summary>
    public string adjustCode;       //課金額確認用のアジャストコード
}
