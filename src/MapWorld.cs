using System;

/// <summary>
/// Cleared and selectable flags are strings, unlike the int flags on event types, so compare them
/// as text.
/// </summary>
public struct Maps
{
    public int id;                  //Id
    public string name;             //マップ名
    public string image1;           //画像１
    public string singleClearedFlag; //シングルクリアフラグ
    public string multiClearedFlag; //マルチクリアフラグ
    public string singleSelectableFlag; //シングル選択可能フラグ
    public string multiSelectableFlag; //マルチ選択可能フラグ
    public int limitedRemainingTime; //配布マップ残り時間
    public DateTime limitedRemainingDateTime; //配布マップ残り日時
    
    /// <summary>
    /// This is null in a default value. Maps nest Worlds, which nest Dungeons.
    /// </summary>
    public Worlds[] worlds;     //ワールド
}

public struct Worlds
{
    public int id;                  //Id
    public int mapId;               //マップID
    public string name;             //ワールド名
    public string singleClearedFlag; //シングルクリアフラグ
    public string multiClearedFlag; //マルチクリアフラグ
    public string singleSelectableFlag; //シングル選択可能フラグ
    public string multiSelectableFlag; //マルチ選択可能フラグ
    public int limitedRemainingTime; //配布ワールド残り時間
    public DateTime limitedRemainingDateTime; //配布ワールド残り日時
    
    public Dungeons[] dungeons; //ダンジョン
}
