using System;

/// <summary>
/// Cleared and selectable flags are strings like on Maps and Worlds. stages is null in a default
/// value.
/// </summary>
public struct Dungeons
{
    public int id;                          //Id
    public int worldId;                     //ワールドID
    public string name;                     //ダンジョン名
    public string singleClearedFlag;        //シングルクリアフラグ
    public string multiClearedFlag;         //マルチクリアフラグ
    public string singleSelectableFlag;     //シングル選択可能フラグ
    public string multiSelectableFlag;      //マルチ選択可能フラグ
    public int limitedRemainingTime;        //配布ダンジョン残り時間
    public DateTime limitedRemainingDateTime;   //配布ダンジョン残り日時
    public LimitedDungeonReward limitedDungeonReward;   //期間限定報酬
    public Stages[] stages;                 //ステージ
}
