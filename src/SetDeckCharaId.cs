/*
 * Points the character status popup either at the selected helper from the helper list or at the
 * character whose id is shown in a label, then opens the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetDeckCharaId : MonoBehaviour
{
    [SerializeField]
    private TransitionButton transitionButton;
    [SerializeField]
    private Text charaIdParam;
    [SerializeField]
    private bool isHelper;

    private DataContainer dataContainer;

    // Use this for initialization
    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }

    public void SetId()
    {
        Debug.Log("SetDeckCharaId::SetId()");

        transitionButton.TransitionMode = TransitionMode.OpenPopup;
        transitionButton.Path = "SamplePanels/Main/Party/Popup/CharaStatusPopup";

        // The helper path also records the helper's uid. The own-character path leaves targetUid
        // as it was.
        if (isHelper)
        {
            dataContainer.charaStatusData.targetUserCharacterID = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].userCharacterId;
            dataContainer.charaStatusData.targetUid = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].uid;
        }
        else
        {
            // int.Parse throws if the label is empty or not a number.
            dataContainer.charaStatusData.targetUserCharacterID = int.Parse(charaIdParam.text);
        }

        transitionButton.DoTransition();
    }
}
