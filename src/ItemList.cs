/*
 * Builds a scrolling grid of the user's items, four per row, and shows the item count against the
 * item cap. SetScroll must be called to set it up. It registers a refresh callback, sizes and
 * creates the row objects through CommonScroll, and draws the first rows. Scrolling calls
 * UpdateList with a new head row, and PublicUpdateList redraws from the last head.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemList : MonoBehaviour {
    [System.NonSerialized]
    public GameObject[] obj;
    public Text itemListLengthParam;
    public Text itemListMaxParam;
    public Transform itemNoneText;
    public GameObject Content;

    private int viewCount = 6;
    [SerializeField]
    private eBaseType baseType;

    [SerializeField]
    private CommonScroll commonScroll;
    
    private int allCount, fewListNum, headCount;
    private ItemParam[] itemParam;
    private DataContainer dataContainer;
    [SerializeField]
    private IconFlashControl flashControl;

    private void Init() {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        // Lets other code redraw the list in place through the shared listWindowData without
        // resetting the scroll position.
        dataContainer.listWindowData.UpdateItemListAction = PublicUpdateList;
    }

    public void SetScroll() {
        Init();
        if(dataContainer.itemListData.userItems != null) {
            if(dataContainer.itemListData.userItems.Length != 0) {
                itemNoneText.gameObject.SetActive(false);

                // The count turns red once it reaches or exceeds MaxItem.
                if(dataContainer.itemListData.userItems.Length >= dataContainer.userData.MaxItem) {
                    itemListLengthParam.color = Color.red;
                } else {
                    itemListLengthParam.color = Color.white;
                }
                itemListLengthParam.text = dataContainer.itemListData.userItems.Length.ToString();

                // Rows are the item count divided by four, rounded up: 10 items give 2 full rows
                // plus one for the remainder, so 3.
                allCount = dataContainer.itemListData.userItems.Length / 4;

                if(dataContainer.itemListData.userItems.Length % 4 != 0) {
                    allCount++;
                }

                // With fewer rows than six, only that many row objects are shown and updated.
                if(viewCount > allCount) {
                    viewCount = allCount;
                }

                obj = commonScroll.CreateScroll("SamplePanels/Main/Party/Window/ItemListBase", viewCount, allCount, UpdateList);

                itemParam = new ItemParam[obj.Length];

                for(int i = 0; i < obj.Length; i++) {
                    itemParam[i] = obj[i].GetComponent<ItemParam>();
                    itemParam[i].ItemParamInit(flashControl);
                }
                UpdateList();
            } else {
                itemListLengthParam.text = "0";
                itemNoneText.gameObject.SetActive(true);
            }
        } else {
            itemListLengthParam.text = "0";
            itemNoneText.gameObject.SetActive(true);
        }
        itemListMaxParam.text = dataContainer.userData.MaxItem.ToString();
    }

    private void UpdateList(int cnt = 0) {
        headCount = cnt;
        // Row i of the visible window shows data row cnt + i, so itemParam needs at least
        // viewCount entries.
        for(int i = 0 ; i < viewCount ; i++) {
            itemParam[i].UpdateItem(cnt + i, dataContainer.itemListData, allCount, baseType);
        }
    }

    public void PublicUpdateList() {
        UpdateList(headCount);
    }
}
