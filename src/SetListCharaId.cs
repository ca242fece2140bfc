/*
 * Opens the character status popup for the list entry this component sits on, reading the entry's
 * list index and character id from the ListCharaBase on the same object.
 */
using UnityEngine;

public class SetListCharaId : MonoBehaviour
{
    private DataContainer dataContainer;
    private TransitionButton transitionButton;
    private ListCharaBase listCharaBase;

    // Use this for initialization
    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }

    public void SetId()
    {
        Debug.Log("SetListCharaId::SetId()");

        // Components are fetched at click time, so TransitionButton and ListCharaBase must both be
        // on this GameObject.
        transitionButton = this.GetComponent<TransitionButton>();
        listCharaBase = this.GetComponent<ListCharaBase>();

        transitionButton.TransitionMode = TransitionMode.OpenPopup;
        transitionButton.Path = "SamplePanels/Main/Party/Popup/CharaStatusPopup";
        dataContainer.charaListData.selectCharaListNum = listCharaBase.sendCharaListNum;    //選択されたキャラクターのリスト内での番号を取得 
        dataContainer.charaStatusData.targetUserCharacterID = listCharaBase.userCharacterId;//表示するキャラクターを指定
        dataContainer.listWindowData.isUpdateListAction = true;     //キャラ詳細から戻ってきた時にリストを再表示する設定
        transitionButton.DoTransition();
    }
}
