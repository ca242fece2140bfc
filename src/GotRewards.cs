/// <summary>
/// Rewards from a play: numeric experience, coin and ability stone, with item and character ids
/// held as strings.
/// </summary>
public struct GotRewards
{
    public int rewardExp;                       //入手経験値
    public int rewardCoin;                      //入手コイン
    public int rewardAbilityStone;              //入手アビリティストーン
    public string rewardItemId;                 //入手アイテムID
    public string rewardItemImageId;            //入手アイテムNO
    public string rewardCharaId;                //入手キャラID
    public string rewardCharaImageId;           //入手キャラ画像No
}
