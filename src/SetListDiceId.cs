/*
 * Opens the dice detail popup for the dice list entry this component sits on. It reads the list
 * index and dice id from a StrengtheningDiceBase or a ListDiceBase on the same object, chosen by
 * listWindowData.diceBaseType. It also marks the list for refresh and marks the detail as not
 * fetched from the server. Before the transition it stops flicking on whichever list window is
 * present.
 */
using UnityEngine;

public class SetListDiceId : MonoBehaviour
{
    private DataContainer dataContainer;
    private TransitionButton transitionButton;
    private ListDiceBase listDiceBase;
    private StrengtheningDiceBase strengtheningDiceBase;

    // Use this for initialization
    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }

    public void SetId()
    {
        Debug.Log("SetListDiceId::SetId()");
        
        transitionButton = this.GetComponent<TransitionButton>();
        // Only the Strengthening type reads StrengtheningDiceBase; every other type expects a
        // ListDiceBase on this object.
        if (dataContainer.listWindowData.diceBaseType == eBaseType.Strengthening)
        {
            strengtheningDiceBase = this.GetComponent<StrengtheningDiceBase>();
            transitionButton.TransitionMode = TransitionMode.OpenPopup;
            transitionButton.Path = "SamplePanels/Main/Party/Popup/DiceDetailPopup";
            dataContainer.diceListData.selectDiceListNum = strengtheningDiceBase.diceListNum;   //選択されたダイスのリスト内での番号を取得 
            dataContainer.diceListData.selectDiceId = strengtheningDiceBase.userDiceId;   //選択されたダイスのIDを取得 
        }
        else
        {
            listDiceBase = this.GetComponent<ListDiceBase>();
            transitionButton.TransitionMode = TransitionMode.OpenPopup;
            transitionButton.Path = "SamplePanels/Main/Party/Popup/DiceDetailPopup";
            dataContainer.diceListData.selectDiceListNum = listDiceBase.diceListNum;   //選択されたダイスのリスト内での番号を取得 
            dataContainer.diceListData.selectDiceId = listDiceBase.userDiceId;   //選択されたダイスのIDを取得 
        }

        dataContainer.listWindowData.isUpdateListAction = true;     //ダイス詳細から戻ってきた時にリストを再表示する設定
        // No detail request is made on this path, unlike SetDeckDiceId, which sets the flag true
        // after its request succeeds.
        dataContainer.diceListData.isConnected = false;

        //スクロール制御
        if(GameObject.Find("ListWindow") != null)
        {
            // ListWindow is checked first. StrengtheningSelect is used only when no active
            // ListWindow is found, and if neither is found flicking is left unchanged.
            GameObject.Find("ListWindow").GetComponent<ShowListWindow>().shiftListWindow.SetFlickStop(true);
        }else if(GameObject.Find("StrengtheningSelect") != null)
        {
            GameObject.Find("StrengtheningSelect").GetComponent<ShowListWindow>().shiftListWindow.SetFlickStop(true);
        }
        

        transitionButton.DoTransition();
    }
}
