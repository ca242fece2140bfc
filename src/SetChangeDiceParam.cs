/*
 * Copies the character shown in the detail view into the shared dice list data, then moves on to
 * the dice change screen. Start must have cached the DataContainer before SetParamAndTransition
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetChangeDiceParam : MonoBehaviour
{
    private DataContainer dataContainer;


    // Use this for initialization
    void Start()
    {
        Debug.Log("SetChangeDiceParam::Start()");
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }


    public void SetParamAndTransition()
    {
        Debug.Log("SetChangeDiceParam::SetParamAndTransition()");

        dataContainer.diceListData.selectCharaId = dataContainer.charaDetailData.userCharacter.id;     //選択中のキャラID
        dataContainer.diceListData.equipmentDiceId = dataContainer.charaDetailData.userCharacter.userDiceId; //キャラのDiceIdをいったんDataContainerのdiceIdに代入
        dataContainer.diceListData.selectCharaJobId = dataContainer.charaDetailData.userCharacter.jobId;     //使用するジョブを取得
        // A baseJobId of 0 is not copied, so selectCharaBaseJobId keeps whatever value was stored
        // there before.
        if (dataContainer.charaDetailData.userCharacter.baseJobId != 0)
        {
            dataContainer.diceListData.selectCharaBaseJobId = dataContainer.charaDetailData.userCharacter.baseJobId;     //使用する初期ジョブを取得
        }

        this.GetComponent<TransitionButton>().DoTransition();
    }

}
