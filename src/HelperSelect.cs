/*
 * Builds the helper selection scroll from DataContainer.helperData and redraws its rows. Start
 * must run before SetScroll, and SetScroll before either update method, since both use the labels
 * it creates.
 */
using UnityEngine;

public class HelperSelect : MonoBehaviour {

    private int allCount;    // 選択数
    private int headCount;
    [SerializeField] private CommonScroll commonScroll; // クエストリストスクロール
    private HelperLabel[] HelperLabel;     // 親オブジェクトの配置用
    private DataContainer dataContainer;    // 共有データ

    // 個別設置
    private int viewCount = 6;     // 表示数


    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start () {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
	}

    /// <summary>
    /// スクロール作用
    /// </summary>
    public void SetScroll()
    {
        // helperList must be non-null; its length caps the rows, so 3 helpers give 3 rows.
        allCount = dataContainer.helperData.helperList.Length;

        // 表示数が総数を超えないための制限付け
        if (viewCount > allCount)
        {
            viewCount = allCount;
        }

        // スクロールの作成
        GameObject[] obj = commonScroll.CreateScroll("SamplePanels/Main/Quest/NormalQuest/Window/HelperLabel", viewCount, allCount, UpdateList);
        HelperLabel = new HelperLabel[obj.Length];

        // スクロール内オブジェクトの初期化
        for (int i = 0; i < obj.Length; i++)
        {
            HelperLabel[i] = obj[i].GetComponent<HelperLabel>();
        }
        //ヘルパー選択ラベルの更新
        this.UpdateList();
    }
    /// <summary>
    ///　リストの表示数を替える
    /// </summary>
    private void UpdateList(int cnt = 0)
    {
        headCount = cnt;
        // Row i shows helper i + headCount. The loop runs viewCount times, so the scroll must have
        // built at least that many rows.
        for (int i = 0; i < viewCount; i++)
        {
            this.HelperLabel[i].UpdateHelper(i + headCount, dataContainer.helperData, allCount);
        }
    }

    /// <summary>
    /// リストの表示更新
    /// </summary>
    public void PublicUpdataList()
    {
        UpdateList(headCount);
    }
}
