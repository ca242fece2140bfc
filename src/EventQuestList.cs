/*
 * Builds and refreshes the scrolling list of event quests. SetScroll checks that an event is
 * running and that the list for the current quest type, single or multi, has entries; otherwise it
 * shows one of three empty messages. It then has CommonScroll build up to six rows, initialises
 * each EventQuestLabel and fills them. UpdateList is handed to the scroll as the callback taking a
 * new head index. Other code can redraw the current page through the PublicUpdateList action
 * registered in Start, which must run before SetScroll.
 */
using UnityEngine;

public class EventQuestList : MonoBehaviour
{
    [SerializeField] private CommonScroll commonScroll; // クエストリストスクロール
    [SerializeField] private GameObject eventQuestNoneText;
    [SerializeField] private GameObject singleEventQuestNoneText;
    [SerializeField] private GameObject multiEventQuestNoneText;

    private EventQuestLabel[] eventQuestLabel;  // 親オブジェクトの配置用

    private DataContainer dataContainer;        // 共有データ
    /// <summary>
    /// Entry count of the active list; set to 0 when that list is empty or missing.
    /// </summary>
    private int allCount;    // 選択数
    /// <summary>
    /// Index of the first entry the rows show, kept so that PublicUpdateList redraws the same page.
    /// </summary>
    private int headCount;
    [System.NonSerialized]
    public GameObject[] obj;    // 子オブジェクトの配置用
    public GameObject Content;  // スクロールビュー

    // 個別設置
    private int viewCount = 6;     // 表示数

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        // Lets code holding listWindowData redraw these rows after the shared list data changes.
        dataContainer.listWindowData.UpdateEventQuestListAction = PublicUpdateList;
    }

    /// <summary>
    /// スクロール作用
    /// </summary>
    public void SetScroll()
    {
        // イベント開始かどうかの確認
        if (dataContainer.eventQuestListData.isSingleEvent || dataContainer.eventQuestListData.isMultiEvent)
        {
            // リストデータをシングルかマルチどちらかに絞っておく
            if (dataContainer.questData.questType == eQuestType.single)
            {
                // リスト確認
                if (null != dataContainer.eventQuestListData.singleEventQuestList)
                {
                    // リスト数確認
                    if (0 != dataContainer.eventQuestListData.singleEventQuestList.Length)
                    {
                        allCount = dataContainer.eventQuestListData.singleEventQuestList.Length;
                        // Hides every empty message, including any left shown by an earlier call.
                        eventQuestNoneText.SetActive(false);
                        singleEventQuestNoneText.SetActive(false);
                        multiEventQuestNoneText.SetActive(false);
                    }
                    else
                    {
                        // An empty or missing list empties the count, so a later refresh draws no
                        // row (callers destroy the earlier rows), and returns before the scroll is
                        // built.
                        singleEventQuestNoneText.SetActive(true);
                        allCount = 0;
                        return;
                    }
                }
                else
                {
                    singleEventQuestNoneText.SetActive(true);
                    allCount = 0;
                    return;
                }

            }
            else
            {
                // リスト確認
                if (null != dataContainer.eventQuestListData.multiEventQuestList)
                {
                    // リスト数確認
                    if (0 != dataContainer.eventQuestListData.multiEventQuestList.Length)
                    {
                        allCount = dataContainer.eventQuestListData.multiEventQuestList.Length;
                        eventQuestNoneText.SetActive(false);
                        singleEventQuestNoneText.SetActive(false);
                        multiEventQuestNoneText.SetActive(false);
                    }
                    else
                    {
                        // Same handling as the single list, applied to the multi list.
                        multiEventQuestNoneText.SetActive(true);
                        allCount = 0;
                        return;
                    }
                }
                else
                {
                    multiEventQuestNoneText.SetActive(true);
                    allCount = 0;
                    return;
                }
            }

            //　全体数より表示数が多い（合わない）場合に表示数をあわせる
            if (viewCount > allCount)
            {
                // Fewer entries than slots shrinks the row count, so 4 events give 4 rows instead
                // of 6.
                viewCount = allCount;
            }

            // スクロールの作成
            this.obj = commonScroll.CreateScroll("SamplePanels/Main/Quest/EventQuest/Window/EventLabel", viewCount, allCount, UpdateList);
            // Each row object must carry an EventQuestLabel, and EventLabelInit runs before the
            // first UpdateList needs dataContainer.
            eventQuestLabel = new EventQuestLabel[obj.Length];

            // スクロール内オブジェクトの初期化
            for (int i = 0; i < obj.Length; i++)
            {
                eventQuestLabel[i] = obj[i].GetComponent<EventQuestLabel>();
                eventQuestLabel[i].EventLabelInit();
            }

            //イベントクエスト選択ラベルの更新
            this.UpdateList();

            // 個別の場合最後に戻す
            this.viewCount = 6;
        }
        // 本日のクエストなしテキスト
        else
        {
            // No single or multi event is running, so only the general message is shown.
            eventQuestNoneText.SetActive(true);
            singleEventQuestNoneText.SetActive(false);
            multiEventQuestNoneText.SetActive(false);
        }
    }

    /// <summary>
    ///　リストの表示数を替える
    /// </summary>
    private void UpdateList(int cnt = 0)
    {
        headCount = cnt;
        // Min keeps the loop inside both the entries and the rows. Row i shows entry i +
        // headCount, so with head 2, row 0 shows entry 2.
        for (int i = 0; i < Mathf.Min(allCount, eventQuestLabel.Length); i++)
        {
            eventQuestLabel[i].UpdateEventLabel(i + headCount, dataContainer.eventQuestListData, allCount);
        }
    }

    /// <summary>
    /// リストの表示更新
    /// </summary>
    public void PublicUpdateList()
    {
        UpdateList(headCount);
    }
}
