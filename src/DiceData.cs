/// <summary>
/// One dice sold in the shop. numberActions is null when the response has no "number_actions".
/// </summary>
public struct DiceData
{
    public int id;                              //ダイスId
    public int diceTypeId;                      //ダイスタイプID
    public string name;                         //ダイス名
    public int coin;                            //価格(コイン)
    public int level;                           //レベル
    public int exchangeCoin;                    //売却額
    public string image1;                       //サムネイル
    public string image2;                       //リスト用画像
    public int maxPurchasableCount;             //最大購入可能数
    public string adjustCode;                   //課金額確認用のアジャストコード
    public DiceNumberActions[] numberActions;   //出目ごとのアクション名
}
