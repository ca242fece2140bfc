/*
 * Item detail popup that freezes flicking on the list window while it is open, and releases it
 * when the popup is closed or an item is used.
 */
using UnityEngine;

public class ItemSelectPopup : MonoBehaviour {
    private DataContainer dataContainer;
    [SerializeField]
    private DispItemDetail dispItemDetail;

    private void Start() {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        if(GameObject.Find("ListWindow")) {
            GameObject.Find("ListWindow").GetComponent<ShowListWindow>().shiftListWindow.SetFlickStop(true);
        }
    }

    public void CloseWindow() {
        Debug.Log("ItemSelectPopup::CloseWindow()");
        if(GameObject.Find("ListWindow")) {
            GameObject.Find("ListWindow").GetComponent<ShowListWindow>().shiftListWindow.SetFlickStop(false);  
        }
        dispItemDetail.ChangeLockStateAndTransition(0);
    }

    public void UseButtonAction() {
        Debug.Log("ItemSelectPopup::UseButtonAction()");
        // Only items of type 1 can be used; for any other type the button does nothing and the
        // flick lock stays on. selectItemListNum must index into userItems.
        if(dataContainer.itemListData.userItems[dataContainer.itemListData.selectItemListNum].itemTypeId == 1) {
            dataContainer.itemListData.useItemId = dataContainer.itemListData.userItems[dataContainer.itemListData.selectItemListNum].id;
            dispItemDetail.ChangeLockStateAndTransition(1);
            if(GameObject.Find("ListWindow")) {
                GameObject.Find("ListWindow").GetComponent<ShowListWindow>().shiftListWindow.SetFlickStop(false);
            }
        }
    }

    public void CallSellItemSucceeded() {
        Debug.Log("ItemSelectPopup::CallSellItemSucceeded()");
        // Clears the popup flag before closing, and closing also releases the flick lock.
        dataContainer.listWindowData.isItemSelectPopup = false;
        CloseWindow();
    }
}
