/// <summary>
/// One action printed on a dice face.
/// </summary>
public struct DiceActions
{
    public int actionId;                    //行動ID
    public int battleActionTypeId;          //戦闘行動タイプ
    public string actionName;               //行動の名前
    public float actionPoint;               //行動ポイント
    public int useHp;                       //消費HP
    public int turnCount;                   //ターン消費
}
