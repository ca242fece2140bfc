/*
 * Works out which quest screen a button should return to and writes that path into the third entry
 * of a TransitionButton's path list. It also updates the shared TransitionSource paths and the
 * remembered map, world and dungeon indices in DataContainer. SetShiftPath is the entry point:
 * event quests get a fixed event screen, while normal quests walk the progress data of map 0
 * through SetSingleTransitionPath or SetMultiTransitionPath, which return at the first matching
 * case. Start must have run first, and the button's PathList must already hold at least three
 * entries, since only index 2 is written.
 */
using System.Collections.Generic;

public class ShiftQuestTopTransition : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Button whose PathList[2] receives the chosen screen path; the other entries are never
    /// touched by this class.
    /// </summary>
    [UnityEngine.SerializeField]
    private TransitionButton transitionButton;

    /// <summary>
    /// Shared data: questData supplies the quest type, the event flag and the remembered
    /// selections, and questProgressData supplies the open flags and the string cleared and
    /// selectable flags per world, dungeon and stage.
    /// </summary>
    private DataContainer dataContainer;

    /// <summary>
    /// Scene-wide path store; the MapPath, WorldPath and DungeonPath values written here stay on
    /// that component for any other code that reads it.
    /// </summary>
    private TransitionSource transitionSource;

    private string[] pathList;

    /// <summary>
    /// Only map index 0 is ever inspected, so every path built here starts with "Map0".
    /// </summary>
    private const int mapNum = 0;

    private void Start()
    {
        UnityEngine.Debug.Log("ShiftQuestTopTransition::Start() ");

        // Both lookups happen in Start, so calling SetShiftPath before Start has run hits null
        // references.
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        // If no object carries the tag, FindWithTag returns null and the GetComponent call throws.
        transitionSource = UnityEngine.GameObject.FindWithTag("TransitionSourceManager").GetComponent<TransitionSource>();
    }

    //--クエスト画面の遷移パスを設定する
    public void SetShiftPath()
    {
        UnityEngine.Debug.Log("ShiftQuestTopTransition::SetShiftPath() ");

        // This local shadows the pathList field; it is replaced by the GetPathList result in the
        // normal-quest branches and is unused on the event branch.
        List<string> pathList = new List<string>();

        // Event quests skip the progress walk entirely: single and multi go to the same event
        // screen, and the TransitionSource paths and selection indices are left as they were.
        if (dataContainer.questData.isEvent)
        {
            switch (dataContainer.questData.questType)
            {
                case eQuestType.single:
                    // シングルにマップ画面は無い。パスを指定してイベントクエストの画面へ飛ばす。
                    this.transitionButton.PathList[2] = "SamplePanels/Main/Quest/EventQuest/Window/EventQuest";
                    break;
                case eQuestType.multi:
                    // マルチクエストにマップ画面は無い。パスを指定してイベントクエストの画面へ飛ばす。
                    this.transitionButton.PathList[2] = "SamplePanels/Main/Quest/EventQuest/Window/EventQuest";
                    break;
                // Any other quest type only logs, so PathList[2] keeps whatever it held before,
                // possibly an empty placeholder.
                default:
                    UnityEngine.Debug.Log("ShiftQuestTopTransition::SetShiftPath() parameter error. dataContainer.questData.questType:" + dataContainer.questData.questType);
                    break;
            }
        }
        else
        {
            switch (dataContainer.questData.questType)
            {
                case eQuestType.single:
                    // The helper runs first and may write MapPath, but the next two lines
                    // overwrite MapPath with the last entry of the Quest path list; PathList[2]
                    // was already copied inside the helper and keeps the helper's choice.
                    this.SetSingleTransitionPath();
                    // ソースからシングルに遷移する際はマップの更新は行わないので、ここでパスを取得する。
                    pathList = transitionSource.GetPathList(eTransitionSource.Quest);
                    // Needs a non-empty list: with Count 0 the index would be -1 and the indexer
                    // throws. With four entries, for example, index 3 becomes MapPath.
                    transitionSource.MapPath = pathList[pathList.Count - 1];  // 末尾は、transitionSource::MapPath
                    break;
                case eQuestType.multi:
                    // Same order as the single case, but the multi walk runs and the MultiQuest
                    // list supplies the final MapPath.
                    this.SetMultiTransitionPath();
                    // ソースからマルチに遷移する際はマップの更新は行わないので、ここでパスを取得する。
                    pathList = transitionSource.GetPathList(eTransitionSource.MultiQuest);
                    transitionSource.MapPath = pathList[pathList.Count - 1];  // 末尾は、transitionSource::MapPath
                    break;
                default:
                    UnityEngine.Debug.Log("ShiftQuestTopTransition::SetShiftPath() parameter error. dataContainer.questData.questType:" + dataContainer.questData.questType);
                    break;
            }
        }

        // On the event branches MapPath is logged as whatever the TransitionSource last held,
        // since nothing here changed it.
        UnityEngine.Debug.Log("ShiftQuestTopTransition::ShiftTransition/PathList[2]:" + this.transitionButton.PathList[2]);
        UnityEngine.Debug.Log("ShiftQuestTopTransition::ShiftTransition/mapPath:" + transitionSource.MapPath);
    }

    //--シングルクエストの遷移パスを取得する
    private void SetSingleTransitionPath()
    {
        // Walks the worlds of map 0 in order and stops at the first case that picks a screen. It
        // writes the chosen path into PathList[2] and usually into one of the TransitionSource
        // paths as well. The checks read live progress flags, but several endings send the player
        // to the remembered SingleWorldNum and SingleDungeonNum rather than to the world being
        // scanned. If map 0 has no worlds, the loop does not run and nothing is written. Flags are
        // strings compared with "1" or "0"; any other value, null included, fails both
        // comparisons.
        UnityEngine.Debug.Log("ShiftQuestTopTransition::SetSingleTransitionPath() ");

        // (1)マップからワールドへ
        for (int worldCnt = 0; worldCnt < dataContainer.questProgressData.maps[mapNum].worlds.Length; ++worldCnt)
        {
            // mapが開催中
            if (true == dataContainer.questProgressData.isSingleWorldOpen)
            {
                // マップ画面に遷移
                this.transitionSource.MapPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString();
                // The open-map check does not depend on worldCnt, so when it is true the first
                // pass ends here with the path "SamplePanels/Main/Quest/DungeonPrefab/Map0",
                // whatever the world data says.
                dataContainer.questData.SingleMapNum = mapNum;
                this.transitionButton.PathList[2] = this.transitionSource.MapPath;
                //--ここで処理終了--
                return;
            }
            else
            {
                // (2)ワールドからダンジョンへ
                //--ワールドがoffかつ"ワールドの先頭ダンジョンの先頭ステージをクリアしているかつ開催中"がONならダンジョンに遷移
                if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[0].stages[0].singleClearedFlag)
                {
                    //--(1)を含めてここでチェック
                    if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].singleSelectableFlag)
                    {
                        // (3)ダンジョンからステージへ
                        // ダンジョンがON、またはhがOFFかつ"ダンジョンの先頭ステージをクリアしているかつ開催中"がONならステージに遷移
                        for (int dungeonCnt = 0; dungeonCnt < dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons.Length; ++dungeonCnt)
                        {
                            // ダンジョン画面がON
                            if (true == dataContainer.questProgressData.isSingleDungeonOpen)
                            {
                                // (5)ダンジョンからステージへの遷移
                                //--全ステージがclearedFlag:0であるダンジョンを発見
                                if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[dungeonCnt].singleClearedFlag)
                                {
                                    //--world画面に遷移
                                    this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + worldCnt.ToString();
                                    // Example: world 0 has its first stage cleared and is
                                    // selectable, the dungeon screen flag is on, dungeon 0 has
                                    // singleClearedFlag "1" and dungeon 1 has "0". The loop skips
                                    // dungeon 0 and ends here with WorldPath ".../Map0_World0",
                                    // SingleWorldNum 0 and SingleDungeonNum 1. If no dungeon has
                                    // "0", control drops to the last-world check.
                                    dataContainer.questData.SingleWorldNum = worldCnt;
                                    dataContainer.questData.SingleDungeonNum = dungeonCnt;
                                    this.transitionButton.PathList[2] = this.transitionSource.WorldPath;

                                    //--ここで処理終了--
                                    return;
                                }
                            }
                            else
                            {
                                //--先頭ステージがclearedFlag:0である
                                if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[dungeonCnt].stages[0].singleClearedFlag)
                                {
                                    //--先頭ステージがclearedFlag:0であり、worldcntと選択中のworldが異なるなら選択中のworldのステージ選択画面
                                    if (dataContainer.questData.SingleWorldNum != worldCnt)
                                    {
                                        // This branch and the lines after it build the same
                                        // stage-select result for the remembered SingleWorldNum,
                                        // so the outcome does not depend on whether worldCnt
                                        // matches, and the selection indices are not updated.
                                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.SingleWorldNum.ToString();
                                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                        this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;
                                        //--ここで処理終了--
                                        return;
                                    }

                                    //--先頭ステージがclearedFlag:0であり、選択中のworldならステージ選択画面
                                    this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.SingleWorldNum.ToString();
                                    this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                    this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                                                                                                            //--ここで処理終了--
                                    return;
                                }
                                //--ダンジョンの全ステージがclearedFlag:0であるダンジョンを発見
                                if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[dungeonCnt].singleClearedFlag)
                                {
                                    // 選択したワールドじゃないなら
                                    // DataContainer.questData.SingleWorldNumのワールドのダンジョン選択画面に遷移
                                    if (dataContainer.questData.SingleWorldNum != worldCnt)
                                    {
                                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.SingleWorldNum.ToString();
                                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                        this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                                                                                                                //--ここで処理終了--
                                        return;
                                    }

                                    // 選択したワールドで、現在選択しているダンジョンがdungeonCntでないなら
                                    if (dataContainer.questData.SingleDungeonNum != dungeonCnt)
                                    {
                                        // Reaching here means the dungeon's first-stage flag is
                                        // not "0" while the dungeon's own flag is "0", in the
                                        // remembered world, but the remembered dungeon differs.
                                        // That dungeon's selectable flag decides the target.
                                        // Example: SingleWorldNum 1, SingleDungeonNum 0,
                                        // dungeonCnt 2, and dungeon 0 of world 1 marked "1" gives
                                        // the SelectStageWindow path; any other flag value gives
                                        // ".../Map0_World1".
                                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.SingleWorldNum.ToString();
                                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";

                                        // SingleWorldNum and SingleDungeonNum must be valid
                                        // indices into map 0, or this array access throws.
                                        if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[dataContainer.questData.SingleWorldNum].dungeons[dataContainer.questData.SingleDungeonNum].singleSelectableFlag)
                                        {
                                            this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                                            return;
                                        }
                                        else
                                        {
                                            this.transitionButton.PathList[2] = this.transitionSource.WorldPath;  // 選択中のworldの選択中のダンジョンではなく、worldへもどる
                                            return;
                                        }
                                    }

                                    // 選択したワールドかつダンジョン番号なら
                                    // ステージ選択画面
                                    this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + worldCnt.ToString();
                                    this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                    // Within the dungeon-screen-off branch, only this ending saves
                                    // the scanned world and dungeon as the new selection.
                                    dataContainer.questData.SingleWorldNum = worldCnt;
                                    dataContainer.questData.SingleDungeonNum = dungeonCnt;
                                    this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移

                                    //--ここで処理終了--
                                    return;
                                }
                            }
                        }
                    }
                    else  /*(1)の処理のため*/
                    {
                        // world画面へ
                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + worldCnt.ToString();
                        // A world whose first stage is cleared but which is not selectable ends
                        // the walk on that world's screen and becomes the remembered world. The
                        // remembered dungeon index is left as it was.
                        dataContainer.questData.SingleWorldNum = worldCnt;
                        this.transitionButton.PathList[2] = this.transitionSource.WorldPath;

                        //--ここで処理終了--
                        return;
                    }
                }
                else
                {
                    // (6)前ダンジョンが全てクリアしていない
                    //--先頭ワールドの先頭ダンジョンのclearedFlagが0ならmap画面に遷移する。--
                    if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[0].dungeons[0].singleClearedFlag)
                    {
                        // マップへ
                        this.transitionSource.MapPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World0";
                        // The test above reads world 0, not the scanned world, so on any pass
                        // where the scanned world's first stage is not "1", an uncleared first
                        // dungeon of world 0 sends the player to the World0 path. That path is
                        // stored in MapPath, not WorldPath, and SingleWorldNum is reset to 0.
                        dataContainer.questData.SingleWorldNum = 0;
                        this.transitionButton.PathList[2] = this.transitionSource.MapPath;

                        //--ここで処理終了--
                        return;
                    }

                    //--選択中のworldでないなら選択中のworldのステージ選択画面に遷移する
                    if (dataContainer.questData.SingleWorldNum != worldCnt)
                    {
                        // Otherwise a scanned world that is not the remembered one sends the
                        // player to the remembered world's stage-select window. If it is the
                        // remembered world, nothing returns and the loop continues after the
                        // last-world check.
                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.SingleWorldNum.ToString();
                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                        this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移

                        //--ここで処理終了--
                        return;
                    }
                }
            }

            //--最後のワールドまでたどり着けなかったら選択中のworldへ遷移する。
            if (dataContainer.questProgressData.maps[mapNum].worlds.Length - 1 == worldCnt)
            {
                // Reached only on the final world's pass when no earlier case returned; on earlier
                // passes this check just lets the loop move on. It resolves against the remembered
                // selection, so SingleWorldNum 1 gives ".../Map0_World1", and the remembered
                // dungeon's selectable flag picks DungeonPath for "1" or WorldPath otherwise.
                this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + this.dataContainer.questData.SingleWorldNum.ToString();
                this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";

                if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[dataContainer.questData.SingleWorldNum].dungeons[dataContainer.questData.SingleDungeonNum].singleSelectableFlag)
                {
                    this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                    //--ここで処理終了--
                    return;
                }
                else
                {
                    this.transitionButton.PathList[2] = this.transitionSource.WorldPath;  // 選択中のworldへ遷移
                    //--ここで処理終了--
                    return;
                }
            }
        }
    }

    //--マルチクエストの遷移パスを取得する
    private void SetMultiTransitionPath()
    {
        // Mirrors SetSingleTransitionPath case for case, using isMultiWorldOpen,
        // isMultiDungeonOpen, the multi cleared and selectable flags, and the MultiMapNum,
        // MultiWorldNum and MultiDungeonNum selections. The walk order, the early returns and the
        // last-world fallback are the same.
        UnityEngine.Debug.Log("ShiftQuestTopTransition::SetMultiTransitionPath() ");

        // マルチのマップからワールドへ
        for (int worldCnt = 0; worldCnt < dataContainer.questProgressData.maps[mapNum].worlds.Length; ++worldCnt)
        {
            // mapが開催中
            if (true == dataContainer.questProgressData.isMultiWorldOpen)
            {
                this.transitionSource.MapPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString();
                // As in the single walk, an open multi map ends the first pass on the Map0 screen,
                // regardless of world data.
                dataContainer.questData.MultiMapNum = mapNum;
                this.transitionButton.PathList[2] = this.transitionSource.MapPath;
                //--ここで処理終了--
                return;
            }
            else
            {
                // ワールドからダンジョンへ
                //--ワールドがoffかつ"ワールドの先頭ダンジョンの先頭ステージをクリアしているかつ開催中"がONならダンジョンに遷移
                if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[0].stages[0].multiClearedFlag)
                {
                    //--(1)を含めてここでチェック
                    if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].multiSelectableFlag)
                    {
                        // ダンジョンからステージへ
                        // ダンジョンがON、またはhがOFFかつ"ダンジョンの先頭ステージをクリアしているかつ開催中"がONならステージに遷移
                        for (int dungeonCnt = 0; dungeonCnt < dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons.Length; ++dungeonCnt)
                        {
                            // ダンジョン画面がON
                            if (true == dataContainer.questProgressData.isMultiDungeonOpen)
                            {
                                // ダンジョンからステージへの遷移
                                //--全ステージがclearedFlag:0であるダンジョンを発見
                                if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[dungeonCnt].multiClearedFlag)
                                {
                                    //--world画面に遷移
                                    this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + worldCnt.ToString();
                                    // Unlike the single walk, this ending stores only
                                    // MultiWorldNum; MultiDungeonNum keeps its earlier value, and
                                    // the last-world fallback may later read it.
                                    dataContainer.questData.MultiWorldNum = worldCnt;
                                    this.transitionButton.PathList[2] = this.transitionSource.WorldPath;

                                    //--ここで処理終了--
                                    return;
                                }
                            }
                            else
                            {
                                //--先頭ステージがclearedFlag:0である
                                if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[dungeonCnt].stages[0].multiClearedFlag)
                                {
                                    //--先頭ステージがclearedFlag:0であり、worldcntと選択中のworldが異なるなら選択中のworldのステージ選択画面
                                    if (dataContainer.questData.MultiWorldNum != worldCnt)
                                    {

                                        // Both endings for an uncleared first stage point at the
                                        // remembered MultiWorldNum's stage-select window, whether
                                        // or not it equals worldCnt.
                                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.MultiWorldNum.ToString();
                                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                        this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                                                                                                                //--ここで処理終了--
                                        return;
                                    }

                                    //--先頭ステージがclearedFlag:0であり、選択中のworldならステージ選択画面
                                    this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.MultiWorldNum.ToString();
                                    this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                    this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移

                                    //--ここで処理終了--
                                    return;
                                }
                                //--ダンジョンの全ステージがclearedFlag:0であるダンジョンを発見
                                if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[worldCnt].dungeons[dungeonCnt].multiClearedFlag)
                                {
                                    // 選択したワールドじゃないなら
                                    // DataContainer.questData.MultiWorldNumのワールドのダンジョン選択画面に遷移
                                    if (dataContainer.questData.MultiWorldNum != worldCnt)
                                    {
                                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.MultiWorldNum.ToString();
                                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                        this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                                                                                                                //--ここで処理終了--
                                        return;
                                    }

                                    // 選択したワールドで、現在選択しているダンジョンがdungeonCntでないなら
                                    if (dataContainer.questData.MultiDungeonNum != dungeonCnt)
                                    {
                                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.MultiWorldNum.ToString();
                                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";

                                        // MultiWorldNum and MultiDungeonNum must index an existing
                                        // world and dungeon of map 0, or this access throws.
                                        if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[dataContainer.questData.MultiWorldNum].dungeons[dataContainer.questData.MultiDungeonNum].multiSelectableFlag)
                                        {
                                            this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                                            return;
                                        }
                                        else
                                        {
                                            this.transitionButton.PathList[2] = this.transitionSource.WorldPath;  // 選択中のworldの選択中のダンジョンではなく、worldへもどる
                                            return;
                                        }
                                    }

                                    // 選択したワールドかつダンジョン番号なら
                                    // ステージ選択画面
                                    this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + worldCnt.ToString();
                                    this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                                    dataContainer.questData.MultiWorldNum = worldCnt;
                                    dataContainer.questData.MultiDungeonNum = dungeonCnt;
                                    this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移

                                    //--ここで処理終了--
                                    return;
                                }
                            }
                        }
                    }
                    else  // "1"じゃないとき
                    {
                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + worldCnt.ToString();
                        // A cleared but non-selectable world becomes the remembered multi world,
                        // and its screen becomes the target.
                        dataContainer.questData.MultiWorldNum = worldCnt;
                        this.transitionButton.PathList[2] = this.transitionSource.WorldPath;

                        //--ここで処理終了--
                        return;
                    }
                }
                else
                {
                    //--先頭ワールドの先頭ダンジョンのclearedFlagが0ならmap画面に遷移する。--
                    if ("0" == dataContainer.questProgressData.maps[mapNum].worlds[0].dungeons[0].multiClearedFlag)
                    {
                        // マップへ
                        this.transitionSource.MapPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World0";
                        // This reads world 0's first dungeon rather than the scanned world, stores
                        // the World0 path in MapPath and resets MultiWorldNum to 0.
                        dataContainer.questData.MultiWorldNum = 0;
                        transitionButton.PathList[2] = this.transitionSource.MapPath;

                        //--ここで処理終了--
                        return;
                    }

                    //--選択中のworldでないなら選択中のworldのステージ選択画面に遷移する
                    if (dataContainer.questData.MultiWorldNum != worldCnt)
                    {
                        this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.MultiWorldNum.ToString();
                        this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";
                        this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移

                        //--ここで処理終了--
                        return;
                    }
                }
            }

            //--最後のワールドまでたどり着けなかったら選択中のworldへ遷移する。
            if (dataContainer.questProgressData.maps[mapNum].worlds.Length - 1 == worldCnt)
            {
                // Last-world fallback against the remembered multi selection: the remembered
                // dungeon's multiSelectableFlag of "1" picks the stage-select window, and anything
                // else picks the world screen.
                this.transitionSource.WorldPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "Map" + mapNum.ToString() + "_World" + dataContainer.questData.MultiWorldNum.ToString();
                this.transitionSource.DungeonPath = "SamplePanels/Main/Quest/DungeonPrefab/" + "SelectStageWindow";

                if ("1" == dataContainer.questProgressData.maps[mapNum].worlds[dataContainer.questData.MultiWorldNum].dungeons[dataContainer.questData.MultiDungeonNum].multiSelectableFlag)
                {
                    this.transitionButton.PathList[2] = this.transitionSource.DungeonPath;  // 選択中のworldのダンジョン画面へ遷移
                    //--ここで処理終了--
                    return;
                }
                else
                {
                    this.transitionButton.PathList[2] = this.transitionSource.WorldPath;  // 選択中のworldへ遷移
                    //--ここで処理終了--
                    return;
                }
            }
        }
    }
}
