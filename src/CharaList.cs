/*
 * Builds and drives a recycling scroll list in which each row shows four characters. SetScroll
 * sizes the list from the DataContainer and asks CommonScroll for a pool of row objects. It
 * registers UpdateListReuse as the scroll callback and PublicUpdateList as the shared refresh
 * action. While scrolling, UpdateListReuse moves pooled rows between the top and the bottom and
 * rebinds them. It tracks the ring position upperPositionIndex and the next row to bind,
 * upCharaCount. UpdateList rebinds every pooled row from the current head.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class CharaList : MonoBehaviour
{
    [SerializeField] private Text charaListLengthParam;
    [SerializeField] private Text charaListMaxParam;
    [SerializeField] private eBaseType baseType;
    [SerializeField] private CommonScroll commonScroll;
    [SerializeField] private IconFlashControl flashControl;

    public GameObject Content;

    /// <summary>
    /// Pool size. SetScroll lowers it when the list has fewer rows than this.
    /// </summary>
    private int viewCount = 8;

    private DataContainer dataContainer;

    private CharaParam[] charaParam;

    //全キャラクター数
    private int allCount;
    private int fewListNum;

    //見えている位置の番号
    [NonSerialized] public int headCount;
    //全キャラの中でいくつ目のキャラから表示しているか
    private int upCharaCount;
    //前回構築位置呼び出しの時の見えている位置の番号
    [NonSerialized] public int beforeheadCount;
    //今見えているキャラリストの上部分の位置
    private int upperPositionIndex;
    [NonSerialized] public GameObject[] obj;

    void Init()
    {
        // Initialize
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        // Other screens call this shared action to rebind the list at its current position. For
        // example, CharaSelectPopup invokes listWindowData.UpdateListAction after a lock change.
        dataContainer.listWindowData.UpdateListAction = new UnityEngine.Events.UnityAction(PublicUpdateList);
    }

    public void SetScroll()
    {
        Init();
        if (dataContainer.charaListData.userCharacters != null) {
            // A character count above the user's maximum is shown in red.
            if (dataContainer.charaListData.userCharacters.Length > dataContainer.userData.MaxCharacter) {
                charaListLengthParam.color = Color.red;
            } else {
                charaListLengthParam.color = Color.white;
            }

            charaListLengthParam.text = dataContainer.charaListData.userCharacters.Length.ToString();
            // allCount is the number of rows, the ceiling of characters divided by four. For
            // example, 10 characters give 2 and then 3 after the remainder check.
            allCount = dataContainer.charaListData.userCharacters.Length/4;

            if (dataContainer.charaListData.userCharacters.Length%4 != 0) {
                allCount++;
            }
            if (viewCount > allCount) {
                // With fewer rows than the pool, the pool becomes one more than the row count: 3
                // rows give viewCount 4. The scroll is also created with allCount + 1 slots.
                viewCount = allCount+1;
            }
            // charaParam is sized from what CreateScroll returns. The update methods index it from
            // 0 to viewCount - 1.
            obj = commonScroll.CreateScroll("SamplePanels/Main/Party/Window/CharaListBase", viewCount, allCount + 1, UpdateListReuse);
            charaParam = new CharaParam[obj.Length];
            for (int i = 0; i < obj.Length; i++) {
                charaParam[i] = obj[i].GetComponent<CharaParam>();
                charaParam[i].CharaParamInit(flashControl);
            }
            UpdateList();
        } else {
            charaListLengthParam.text = "0";
        }
        charaListMaxParam.text = dataContainer.userData.MaxCharacter.ToString();
    }

    //上部分以外の更新
    private void UpdateListReuse(int cnt = 0)
    {
        //見えている位置の更新
        headCount = cnt;
        //スクロールが下む場合
        if (beforeheadCount < headCount) {
            //表示順を下の上部にSwitchもしくはUpdateを行う
            for (int i = beforeheadCount; i < headCount; i++) {
                //表示すキャラがある場合
                if (upCharaCount < allCount) {
                    // Scrolling down: the topmost pooled row moves to sibling index viewCount (the
                    // bottom) and is rebound to row upCharaCount. The ring index then advances and
                    // wraps, so with viewCount 8, index 7 becomes 0.
                    charaParam[upperPositionIndex].transform.SetSiblingIndex(viewCount);
                    charaParam[upperPositionIndex].UpdateChara(upCharaCount, allCount ,baseType);
                    upCharaCount++;
                    upperPositionIndex++;

                    if (upperPositionIndex == viewCount) {
                        upperPositionIndex = 0;
                    }
                }
            }
        } else {
            // Scrolling up: each step moves the ring index back, wrapping 0 to viewCount - 1. That
            // row moves to sibling index 1 (the top) and is rebound to row upCharaCount -
            // (viewCount + 1), or to row 0 when i reaches 1. For example, viewCount 8 and
            // upCharaCount 12 bind row 3.
            for (int i = beforeheadCount; i > headCount; i--) {
                if (0 < i) {
                    if (upperPositionIndex == 0) {
                        upperPositionIndex = viewCount - 1;
                    } else {
                        upperPositionIndex--;
                    }
                    charaParam[upperPositionIndex].transform.SetSiblingIndex(1);
                    if (i == 1) {
                        charaParam[upperPositionIndex].UpdateChara(0, allCount, baseType);
                    } else {
                        charaParam[upperPositionIndex].UpdateChara(upCharaCount - (viewCount + 1), allCount, baseType);
                    }
                    upCharaCount--;
                }
            }
        }
        // Stored so the next callback only processes the rows scrolled since this one.
        beforeheadCount = headCount;
    }

    //リストの更新
    private void UpdateList(int cnt = 0)
    {
        // A full rebind, so the ring position restarts at the first pooled row.
        headCount = cnt;
        //リストの先頭から表示更新を開始するので、リストの位置を初期化
        upperPositionIndex = 0;
        //見えている位置の番号が先頭なら更新
        //Switchする理由は見えている位置より下にある時に更新するとスクロールが滑らかじゃないように見えるから
        if (headCount == 0) {
            //最大人数以下の場合は、そのままリスト表示
            if (viewCount <= allCount) {
                // In this branch pooled row 0 and pooled row 1 both receive row 0, and pooled rows
                // 1 to viewCount - 1 receive rows 0 to viewCount - 2. With viewCount 8,
                // upCharaCount ends at 7.
                charaParam[0].UpdateChara(0, allCount, baseType);
                for (int i = 0; i < viewCount - 1; i++) {
                    charaParam[i + 1].UpdateChara(i, allCount, baseType);
                    upCharaCount = i + 1;
                }
            } else {
                // This branch is reached when SetScroll set viewCount to allCount + 1. Pooled row
                // i gets sibling index i + 1; row 0 shows row 0 and every other row i shows row i
                // - 1, leaving upCharaCount at viewCount - 1.
                for (int i = 0; i < viewCount; i++) {
                    charaParam[i].transform.SetSiblingIndex(i + 1);
                    if (i == 0) {
                        charaParam[i].UpdateChara(i + headCount , allCount ,baseType);
                        upCharaCount = i + headCount;
                    } else {
                        charaParam[i].UpdateChara(i - 1 + headCount, allCount, baseType);
                        upCharaCount = i + headCount;
                    }
                }
            }
        } else {
            // At a non-zero head, pooled row i shows row headCount + i - 1. With headCount 5 and
            // viewCount 8 that is rows 4 to 11, and upCharaCount ends at 12.
            for (int i = 0; i < viewCount; i++) {
                charaParam[i].transform.SetSiblingIndex(i + 1);
                if (i == 0) {
                    charaParam[i].UpdateChara(i - 1 + headCount, allCount ,baseType);
                    upCharaCount = i + headCount;
                } else {
                    charaParam[i].UpdateChara(i - 1 + headCount, allCount, baseType);
                    upCharaCount = i + headCount;
                }
            }
        }
    }

    public void PublicUpdateList()
    {
        // Rebinds at the current scroll position without moving it.
        UpdateList(headCount);
    }
}
