/// <summary>
/// One single-play reward item: its id and image name.
/// </summary>
public struct SingleReward
{
    public int singleRewardItemId;           //シングルアイテムID
    public string image1;                   //アイテム画像名
}
