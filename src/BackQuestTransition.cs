/*
 * Points the back button at the right screen and then fires its transition. It rewrites the third
 * path entry of the TransitionButton on the same GameObject to either the event difficulty page or
 * the map, world or dungeon path held by a shared TransitionSource. Start caches that
 * TransitionSource from the object tagged TransitionSourceManager, along with the DataContainer
 * singleton, so BackWindow must not run before Start. The event flag in the quest data takes
 * precedence over the serialized backToPath.
 */
using UnityEngine;

/// <summary>
/// クエスト画面からの遷移パスを変更できるオブジェクトに付けるスクリプト。
/// 戻るボタンを押した時に、設定された戻り先(地図・ワールド・ダンジョン)へ遷移するように
/// 戻る遷移先の設定を変更する。イベントの場合はイベント専用ページに戻る。
/// </summary>
public class BackQuestTransition : MonoBehaviour {

    /// <summary>
    /// バックの遷移させたい場所
    /// </summary>
    [SerializeField]
    eCheckQuestPath backToPath;

    /// <summary>
    /// 遷移させられるパス格納クラスのインスタンス
    /// </summary>
    TransitionSource transitionSource;

    /// <summary>
    /// データを保持するコンテナ
    /// </summary>
    DataContainer dataContainer;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start() {
        // The object tagged TransitionSourceManager must exist when this starts, since its
        // component supplies the map, world and dungeon paths used later.
        transitionSource = GameObject.FindWithTag("TransitionSourceManager").GetComponent<TransitionSource>();
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }

    /// <summary>
    /// 戻るボタンを押した時の処理。バックの遷移させたい場所が何かを拾ってそこへ戻る。
    /// なおイベントの場合は、専用ページに戻る
    /// </summary>
    public void BackWindow()
    {
        Debug.Log("BackQuestTransition::BackWindow()");

        if (dataContainer.questData.isEvent)
        {
            //クエスト選択ページを飛ばしてイベントページに戻る
            GetComponent<TransitionButton>().PathList[2] = "SamplePanels/Main/Quest/EventQuest/Window/EventDifficultySelect";
        }
        else
        {
            switch (backToPath)
            {
                case eCheckQuestPath.Map:       // 地図
                    GetComponent<TransitionButton>().PathList[2] = transitionSource.MapPath;
                    break;
                case eCheckQuestPath.World:     // World
                    GetComponent<TransitionButton>().PathList[2] = transitionSource.WorldPath;
                    break;
                case eCheckQuestPath.Dungeon:   // ダンジョン
                    GetComponent<TransitionButton>().PathList[2] = transitionSource.DungeonPath;
                    // Going back to the dungeon also resets questType from the top-screen button
                    // that was pressed, e.g. multiButton sets questType to multi; any other button
                    // only logs an error and questType keeps its old value.
                    switch (dataContainer.questData.questTopButton)
                    {
                        case eQuestTopButton.singleButton:
                            dataContainer.questData.questType = eQuestType.single;
                            break;
                        case eQuestTopButton.multiButton:
                            dataContainer.questData.questType = eQuestType.multi;
                            break;
                        default:
                            Debug.LogError("BackQuestTransition::BackWindow() range of error. dataContainer.questData.questTopButton:" + dataContainer.questData.questTopButton);
                            break;
                    }
                    break;
                default:
                    Debug.LogError("BackQuestTransition::BackWindow() range of error. backToPath:" + backToPath);
                    break;
            }
        }

        // Runs in every branch, including both error cases, where PathList[2] keeps whatever it
        // held before; PathList needs at least three entries.
        GetComponent<TransitionButton>().DoTransition();
    }
}
