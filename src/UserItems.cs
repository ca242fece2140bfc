/// <summary>
/// An owned item stack: ids for the instance, master item, type and effect, plus text, count, sale
/// price and lock state. Every item also carries gachaId, diceId and gainCoin, whatever its type.
/// </summary>
public struct UserItems
{
    public int id;                              //Id
    public int itemId;                          //アイテムID
    public int itemTypeId;                      //アイテム種類
    public int itemEffectId;                    //アイテムエフェクト
    public string name;                         //アイテム名
    public string description;                  //アイテム説明文
    public int count;                           //所持数
    public int gachaId;                         //ガチャID
    public int diceId;                          //ダイスID
    public int gainCoin;                        //獲得コイン
    public int exchangeCoin;                    //売却価格
    public string image1;                       //画像
    public int lockedFlag;                      //ロック済フラグ
}
