/// <summary>
/// Ids the quest result reports as newly cleared. Dungeon, world and map ids are only set when
/// the clear reaches that level, otherwise they keep their previous value.
/// </summary>
public struct CleardQuest
{
    public int clearedStageId;              //クリアしたステージID
    public int userStageId;                 //ユーザーステージID
    public int clearedDungeonId;            //クリアしたダンジョンID
    public int userDungeonId;               //ユーザーダンジョンID
    public int clearedWorldId;              //クリアしたワールドID
    public int userWorldId;                 //ユーザーワールドID
    public int clearedMapId;                //クリアしたマップID
    public int userMapId;                   //ユーザーマップID
}
