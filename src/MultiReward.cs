/// <summary>
/// One multi-play reward item: its id and image name.
/// </summary>
public struct MultiReward
{
    public int multiRewardItemId;           //マルチアイテムID
    public string image1;                   //アイテム画像名
}
