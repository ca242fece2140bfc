/// <summary>
/// Coin price of a dice at one level.
/// </summary>
public struct DiceLevels
{
    public int level;                   //レベル
    public int coin;                    //必要コイン
}
