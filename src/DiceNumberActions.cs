/// <summary>
/// Action names of one dice face in the shop view. actionNames is null when the face has none.
/// </summary>
public struct DiceNumberActions
{
    public string[] actionNames;        //アクション名
}
