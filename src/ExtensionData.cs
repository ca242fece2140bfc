public struct ExtensionData
{
    public int id;                      //拡張ID
    public int extendType;              //拡張タイプ
    public string name;                 //名称
    public int extendNumber;            //拡張数
    public int sapphire;                //必要なサファイア数
    public int releaseFlag;             //リリースフラグ
    public string createdAt;            //作成日
    public string updatedAt;            //更新日
    public string image1;               //画像
    /// <summary>
    /// A default-constructed value holds 0 here, which is neither 1 nor 2.
    /// </summary>
    public int purchasable_flg;         //購入可能フラグ 1:購入可能 2:購入不可
    public string adjustCode;           //課金額確認用のアジャストコード
}
