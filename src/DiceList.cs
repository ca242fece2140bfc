/*
 * Builds a pooled scroll of dice rows with four dice per row, for either the normal or the
 * strengthening list chosen by the serialized baseType. Init stores baseType and a refresh
 * callback in the shared listWindowData and picks the row prefab path. SetScroll sizes the list
 * from all owned dice, while SetEquipScroll sizes it from equipNum. Both create the pooled rows
 * and bind them through UpdateList. UpdateList rebinds each pooled row from the given head and
 * shows or hides the strengthening badge depending on whether any visible die can level up.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

public class DiceList : MonoBehaviour
{
    public Text diceListLengthParam;
    [SerializeField] private eBaseType baseType;
    [SerializeField] private CommonScroll commonScroll;
    [SerializeField] private IconFlashControl flashControl;
    private int allCount;
    private int fewListNum;
    private int headCount;
    private int viewCount = 6;
    private string diceListBasePath;
    private DiceParam[] diceParam;
    private DataContainer dataContainer;

    void Init()
    {
        // Initialize
        viewCount = 6;
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        dataContainer.listWindowData.diceBaseType = baseType;
        // Other screens call this to rebind the list in place, for example
        // DiceStrengtheningConfirmPopup after a level-up.
        dataContainer.listWindowData.UpdateDiceListAction = new UnityEngine.Events.UnityAction(PublicUpdateList);
        if(dataContainer.listWindowData.diceBaseType == eBaseType.Strengthening)
        {
             diceListBasePath = "SamplePanels/Main/Party/Window/StrengtheningDiceListBase";
        }
        else
        {
            diceListBasePath = "SamplePanels/Main/Party/Window/DiceListBase";
        }
    }

    //ボタン以外の初期化
    public void SetScroll()
    {
        Init();
        //ユーザーが持っているサイコロが無ければスクロールをしない
        if (dataContainer.diceListData.userDices != null) {
            diceListLengthParam.text = dataContainer.diceListData.userDices.Length.ToString();
            //人数を変数に置く
            allCount = dataContainer.diceListData.userDices.Length / 4;
            //剰余が0以外ならリスト表示数をプラス
            if (dataContainer.diceListData.userDices.Length % 4 != 0) {
                allCount++;
            }
            //表示するキャラが最大人数以下の場合は人数を制限
            if (viewCount > allCount) {
                // The pool shrinks to exactly the row count, so 2 rows create 2 pooled objects.
                viewCount = allCount;
            }
            // CommonScroll calls UpdateList with the new head row index as the list scrolls.
            GameObject[] obj = commonScroll.CreateScroll(diceListBasePath, viewCount, allCount, UpdateList);
            diceParam = new DiceParam[obj.Length];
            for (int i = 0; i < obj.Length; i++) {
                diceParam[i] = obj[i].GetComponent<DiceParam>();
                diceParam[i].DiceParamInit(flashControl,dataContainer.listWindowData.diceBaseType);
            }
            UpdateList();
        } else {
            diceListLengthParam.text = "0";
        }

    }
    //ボタン以外の初期化
    public void SetEquipScroll()
    {
        Init();
        //ユーザーが持っているサイコロが無ければスクロールをしない
        if (dataContainer.diceListData.userDices != null) {
            diceListLengthParam.text = dataContainer.diceListData.userDices.Length.ToString();
            //植える数を変数に置く
            allCount = (int)(Mathf.Ceil(dataContainer.diceListData.equipNum /(float) 4));

            //表示するキャラが最大人数以下の場合は人数を制限
            if (viewCount > allCount) {
                viewCount = allCount;
            }
            GameObject[] obj = commonScroll.CreateScroll(diceListBasePath, viewCount, allCount, UpdateList);
            diceParam = new DiceParam[obj.Length];
            for (int i = 0; i < obj.Length; i++) {
                diceParam[i] = obj[i].GetComponent<DiceParam>();
                diceParam[i].DiceParamInit(flashControl, dataContainer.listWindowData.diceBaseType);
            }
            UpdateList();
        } else {
            diceListLengthParam.text = "0";
        }

    }

    //リストの更新
    private void UpdateList(int cnt = 0)
    {
        headCount = cnt;
        //レベルUP可能なサイコロがいるかどうか
        bool canLevelUp = false;
        dataContainer.diceListData.equipSelectCount = 0;
        for (int i = 0; i < viewCount; i++) {
            // Pooled row i always shows row cnt + i; rows are rebound in place rather than rotated
            // as in CharaList.
            diceParam[i].UpdateDice(i + cnt ,dataContainer.diceListData, allCount, dataContainer.listWindowData.diceBaseType);
            if (diceParam[i].levelUpFlg) {
                canLevelUp = true;
            }
        }
        // The badge is updated only when an active object named StrengtheningSelect exists;
        // otherwise this step is skipped.
        GameObject StrengtheningSelect = GameObject.Find("StrengtheningSelect");
        if(StrengtheningSelect != null)
        {
            if (canLevelUp)
            {
                StrengtheningSelect.gameObject.GetComponent<StrengtheningSelect>().showStrengthBadge();
            }
            else
            {
                StrengtheningSelect.gameObject.GetComponent<StrengtheningSelect>().hideStrengthBadge();
            }
        }
    }

    public void PublicUpdateList()
    {
        // Rebinds at the current head without moving the scroll.
        UpdateList(headCount);
    }
}
