/*
 * Fills one row of the event quest scroll list from the shared DataContainer and keeps its
 * remaining-time text counting down. EventLabelInit must run before UpdateEventLabel.
 * UpdateEventLabel picks the single or multi event entry at the given index and sets the
 * backgrounds, counts, clear mark and button state, then restarts the countdown coroutine. The
 * coroutine and UpdateEventLabel share isSelect and eventList, so a refresh for a new index stops
 * the old countdown before a new one starts. The click handlers write the chosen id, dungeon name
 * or detail path into DataContainer before transitioning.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EventQuestLabel : MonoBehaviour
{
    [SerializeField] private Text EndTime;          // 終了日
    [SerializeField] private Text limitCount;       // 残り回数
    [SerializeField] private GameObject clearImage; // クリアスクロール画像オブジェクト
    [SerializeField] private GameObject disableImage;      // 利用不能
    [SerializeField] private Button eventButton;     // 選択ボタン
    [SerializeField] private TransitionButton transitionButton;  // 遷移ボタン
    [SerializeField] private TransitionButton detailTransitionButton;  // 遷移ボタン
    [SerializeField] private Image background;      // 背景用
    [SerializeField] private GameObject limitClearBackground;   // 制限用
    [SerializeField] private GameObject limitPlayBackground;    // 制限用
    [SerializeField] private Text eventNote;        // 備考欄

    /// <summary>
    /// Copied from eventList so OnClickLabelButton can publish the id of the row's current entry.
    /// </summary>
    private int eventQuestId;       // 選択したイベントID
    /// <summary>
    /// Day, hour and minute parts of the time left, stored by EventCountDownDisp as positive
    /// numbers.
    /// </summary>
    private int eventLimitDay;      // 日付進行
    private int eventLimitHour;     // 時刻
    private int eventLimitMinutes;  // 分
    /// <summary>
    /// True while the current time is before eventEndDateTime; the countdown loop keeps running
    /// only while it holds.
    /// </summary>
    private bool isSelect;          // 制限
    /// <summary>
    /// Appended to "notice/detail/" in OnClickDetailButton.
    /// </summary>
    private string webViewId;        // 詳細Id

    private DataContainer dataContainer;    // 共有データ
    /// <summary>
    /// OnClickLabelButton reads the name from this entry, so UpdateEventLabel must have run before
    /// a click.
    /// </summary>
    private EventList eventList;            // 選択中リスト情報

    /// <summary>
    /// 設定初期化
    /// </summary>
    public void EventLabelInit()
    {
        // Must run before UpdateEventLabel, which dereferences dataContainer straight away.
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }

    /// <summary>
    ///　表示更新
    /// </summary>
    /// <param name="count">現在の表示位置</param>
    /// <param name="eventQuestListData">DataContainer共有データ</param>
    public void UpdateEventLabel(int count, EventQuestListData eventQuestListData, int allCount)
    {
        // リストデータをシングルかマルチどちらかに絞っておく
        if (dataContainer.questData.questType == eQuestType.single)
        {
            // count is an absolute index (scroll head plus slot), so it must be below the array
            // length or the lookup throws.
            eventList = dataContainer.eventQuestListData.singleEventQuestList[count];
        }
        else
        {
            eventList = dataContainer.eventQuestListData.multiEventQuestList[count];
        }

        // 備考欄があれば表示
        if ("0" != eventList.note)
        {
            // A note equal to "0" counts as no note and clears the text.
            this.eventNote.text = eventList.note;
        }
        else
        {
            this.eventNote.text = string.Empty;
        }

        // イベント回数制限有りマルチと制限無しのマルチで背景を分ける
        // クリア用
        if (0 < eventList.clearCount)
        {
            // スクロール用
            this.limitClearBackground.SetActive(true);
            // A positive clearCount takes priority over a challenge cap, so only one of the two
            // limit backgrounds is shown.
            this.limitPlayBackground.SetActive(false);

            // 残り回数
            this.limitCount.text = eventList.clearableCount.ToString();
            // No clears left disables the row. For example, clearCount 3 with clearableCount 0
            // shows 0 and greys the row out.
            if (0 >= eventList.clearableCount)
            {
                // 選択不可
                disableImage.SetActive(true);
                eventButton.interactable = false;
            }
            else
            {
                // 選択可能
                disableImage.SetActive(false);
                eventButton.interactable = true;
            }

        }

        // チャレンジ用
        else if (0 < eventList.challengeCount)
        {
            // スクロール用
            this.limitClearBackground.SetActive(false);
            this.limitPlayBackground.SetActive(true);

            // 残り回数
            this.limitCount.text = eventList.challengeableCount.ToString();
            // Checked only when clearCount is not positive. The same rule applies to challenges: 0
            // or fewer left disables the row.
            if (0 >= eventList.challengeableCount)
            {
                // 選択不可
                disableImage.SetActive(true);
                eventButton.interactable = false;
            }
            else
            {
                // 選択可能
                disableImage.SetActive(false);
                eventButton.interactable = true;
            }

        }

        // それ以外の場合は一旦全て未表示
        else
        {
            // スクロール表示なし
            this.limitClearBackground.SetActive(false);
            this.limitPlayBackground.SetActive(false);

            // 選択不可表示なし
            disableImage.SetActive(false);
            // With neither cap, the row starts out selectable. The challengeable flag and the end
            // time below can still disable it.
            eventButton.interactable = true;

            // 残り回数
            this.limitCount.text = string.Empty;
        }

        //　リソースマネージャーからスクロール用背景画像を設定
        background.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(eventList.image1);
        //　選択イベント番号を取得
        eventQuestId = eventList.eventQuestId;
        //　詳細URL取得
        webViewId = eventList.webViewId;

        // クリア記録があればクリアスクロール画像を表示
        if (eventList.cleardFlag == 1)
        {
            // Only the value 1 shows the clear mark; any other value hides it.
            clearImage.SetActive(true);
        }
        else
        {
            clearImage.SetActive(false);
        }

        //　終了時刻前かどうかの判定
        TimeSpan timeSpan = DateTime.Now - eventList.eventEndDateTime;
        // Negative seconds mean the end is still ahead. For example, now 10:00 and end 12:30 gives
        // -9000, so isSelect becomes true.
        double ts = timeSpan.TotalSeconds;
        if (ts < 0)
        {
            isSelect = true;
        }
        else
        {
            isSelect = false;
        }

        // Stops the countdown left over from the entry this row showed before, so only the
        // coroutine started below writes EndTime.
        StopAllCoroutines();

        // 挑戦フラグが1でなければ選択不可
        if (1 != eventList.isChallengeable)
        {
            // 選択不可
            disableImage.SetActive(true);
            // A row not flagged challengeable stays disabled but still starts the countdown
            // coroutine.
            eventButton.interactable = false;

            // カウント開始
            StartCoroutine(EventCountDownDisp());
        }

        // 終了時刻を過ぎている場合
        else if (false == isSelect)
        {
            // 選択不可
            disableImage.SetActive(true);
            // Past the end time no coroutine runs, so the fixed end text is set here once.
            eventButton.interactable = false;

            // 終了テキストを配置
            this.EndTime.text = "終了";
        }
        else
        {
            // カウント開始
            StartCoroutine(EventCountDownDisp());
        }
    }

    /// <summary>
    /// 制限時間の表示とそのカウントダウン
    /// </summary>
    /// <returns></returns>
    private IEnumerator EventCountDownDisp()
    {
        // Each pass re-reads the clock, so the text does not drift even if a wait runs late. The
        // loop ends at the end time or as soon as isSelect is false.
        while (true)
        {
            //　終了時刻内ならカウントを動かす
            if (isSelect)
            {
                //　DateTimeの取得
                DateTime dateTime = DateTime.Now;
                TimeSpan timeSpan = dateTime - eventList.eventEndDateTime;
                double sec = timeSpan.TotalSeconds;

                //　秒数の取得
                if (0f > sec)
                {
                    // The span is negative before the end, so each part is negated. For example, 1
                    // day 5 h 7 min left gives parts -1, -5, -7, which become 1, 5 and 7.
                    this.eventLimitDay = timeSpan.Days * -1;          // 日付進行
                    this.eventLimitHour = timeSpan.Hours * -1;        // 時間進行
                    this.eventLimitMinutes = timeSpan.Minutes * -1;   // 分数進行

                    // ある程度まで行ったら日付進行へ
                    if (0 < eventLimitDay)
                    {
                        // At least one whole day left shows the day count alone. For example, 1
                        // day 5 h shows 1 day.
                        this.EndTime.text = "残り" + this.eventLimitDay + "日";
                        // Redraws every 10 seconds, so the shown minute can lag by up to that
                        // long.
                        yield return new WaitForSeconds(10f);
                    }
                    else
                    {
                        // Under a day shows hours and minutes padded to two digits, so 5 h 7 min
                        // becomes 05:07. Seconds are dropped, so the last minute reads 00:00.
                        this.EndTime.text = "残り" + string.Format("{0:D2}", eventLimitHour) + ":" + string.Format("{0:D2}", eventLimitMinutes);
                        yield return new WaitForSeconds(10f);
                    }
                }

                //　終了時刻になった場合にテキストを変更する
                else
                {
                    // 選択不可
                    isSelect = false;
                    // Reaching the end while shown disables the row on the spot. isSelect false
                    // also makes any later pass end at once.
                    this.EndTime.text = "終了";
                    disableImage.SetActive(true);
                    eventButton.interactable = false;
                    yield break;
                }
            }
            //　制限時間が終わっているならループを終了(毎フレーム動かさない為に)
            else
            {
                yield break;
            }
        }
    }

    /// <summary>
    /// スクロールラベルでの選択クエストの選択時
    /// </summary>
    public void OnClickLabelButton()
    {
        //　選択ダンジョンの取得
        dataContainer.eventQuestListData.selectEventQuestId = this.eventQuestId;
        //　共通データに選択したダンジョンネームを反映
        dataContainer.questData.selectDungeonName = eventList.name;
        //　画面遷移
        this.transitionButton.DoTransition();
    }

    /// <summary>
    /// 詳細ボタン選択時
    /// </summary>
    public void OnClickDetailButton()
    {
        //　共通データに選択したURLを反映
        string url = "notice/detail/" + this.webViewId;
        // The detail popup reads this as its web view address. For example, webViewId 12 gives
        // notice/detail/12.
        dataContainer.eventQuestListData.eventDetailUrl = url;
        this.detailTransitionButton.DoTransition();
    }
}
