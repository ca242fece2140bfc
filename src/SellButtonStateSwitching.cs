/*
 * Keeps the sell and cancel buttons, the selected count label and the total coin label of a sell
 * list window in step with the shared selection in listWindowData. Start registers SwitchRun as
 * SellButtonSwitchAction so other scripts can trigger a refresh, and SwicthRunPublic does the same
 * for callers that hold this component. The first SwitchRun call, made from Start, only resets the
 * window. Later calls enable both buttons when anything is selected and recompute the total, or
 * disable them and show zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SellButtonStateSwitching : MonoBehaviour
{
    [SerializeField] private Button sellButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private GameObject sellButtonDisableImage;
    [SerializeField] private GameObject cancelButtonDisableImage;
    [SerializeField] private Text sellCoinParam;
    [SerializeField] private Text selectedNum;
    /// <summary>
    /// True for the character window, false for the item window; it decides how DispTotalPrice
    /// prices each selected index.
    /// </summary>
    [SerializeField] private bool isChara;

    /// <summary>
    /// Set in Start and cleared by the first SwitchRun, so that call shows the empty state whatever
    /// selectedLength holds.
    /// </summary>
    private bool isInit;
    private DataContainer dataContainer;

    // Use this for initialization
    void Start()
    {
        Debug.Log("SellButtonStateSwitching::Start()" );
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        dataContainer.listWindowData.SellButtonSwitchAction = new UnityAction(SwitchRun);
        dataContainer.listWindowData.totalPrice = 0;
        selectedNum.text = "0";
        sellCoinParam.text = dataContainer.listWindowData.totalPrice.ToString();
        isInit = true;
        SwitchRun();
    }

    private void SwitchRun()
    {
        Debug.Log("SellButtonStateSwitching::SwitchRun()");
        if (!isInit)
        {
            // A selectedLength of zero or below counts as nothing selected.
            if (0 < dataContainer.listWindowData.selectedLength)        //売却対象が選択されている状態
            {
                sellButton.interactable = true;
                sellButtonDisableImage.SetActive(false);
                cancelButton.interactable = true;
                cancelButtonDisableImage.SetActive(false);
                DispTotalPrice();
            }
            else                                                        //売却対象が選択されていない状態
            {
                sellButton.interactable = false;
                sellButtonDisableImage.SetActive(true);
                cancelButton.interactable = false;
                cancelButtonDisableImage.SetActive(true);
                dataContainer.listWindowData.totalPrice = 0;
                sellCoinParam.text = dataContainer.listWindowData.totalPrice.ToString();
            }
            selectedNum.text = dataContainer.listWindowData.selectedLength.ToString();
        }
        else                                                                //はじめて表示されたとき
        {
            sellButton.interactable = false;
            sellButtonDisableImage.SetActive(true);
            cancelButton.interactable = false;
            cancelButtonDisableImage.SetActive(true);
            dataContainer.listWindowData.totalPrice = 0;
            selectedNum.text = "0";
            sellCoinParam.text = dataContainer.listWindowData.totalPrice.ToString();
            isInit = false;
        }
    }

    private void DispTotalPrice()
    {
        Debug.Log("SellButtonStateSwitching::DispTotalPrice()");

        // The total is rebuilt from zero on each call. Items at indexes 0 and 2 with exchangeCoin
        // 10 and 5 and selected counts 3 and 1 give 10*3 + 5*1 = 35.
        dataContainer.listWindowData.totalPrice = 0;

        // isSelected is indexed in parallel with userCharacters, or with userItems and
        // itemSelectedCount, so those arrays must be at least as long.
        for (int i = 0; i < dataContainer.listWindowData.isSelected.Length; i++)
        {
            if (dataContainer.listWindowData.isSelected[i])
            {
                if (isChara)        //キャラ
                {
                    dataContainer.listWindowData.totalPrice = dataContainer.listWindowData.totalPrice + dataContainer.charaListData.userCharacters[i].exchangeCoin;
                }
                else                //アイテム
                {
                    dataContainer.listWindowData.totalPrice = dataContainer.listWindowData.totalPrice + (dataContainer.itemListData.userItems[i].exchangeCoin * dataContainer.listWindowData.itemSelectedCount[i]);
                }
            }
        }
        sellCoinParam.text = dataContainer.listWindowData.totalPrice.ToString();
    }

    /// <summary>
    /// Privateのため他スクリプトから呼び出せるよう用意
    /// </summary>
    public void SwicthRunPublic()
    {
        SwitchRun();
    }
}
