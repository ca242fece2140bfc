/// <summary>
/// One numbered dice face with its current actions and next-level unlocks.
/// </summary>
public struct Numbers
{
    public int number;                          //ダイス番号
    public int diceNumberId;                    //ダイスナンバーID
    public DiceActions[] diceActions;           //ダイスアクション
    public DiceActions[] nextLevelActions;      //次のレベル開放アクションカード
}        
