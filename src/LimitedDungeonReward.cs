/// <summary>
/// A limited-time dungeon's id and name, with start and end dates kept as strings.
/// </summary>
public struct LimitedDungeonReward
{
    public int id;                      //Id
    public string startDate;            //開始日
    public string endDate;              //終了日
    public string name;                 //ダンジョン名
}
