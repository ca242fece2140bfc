/*
 * Handles the skip button. A guest's transition button gets a fresh path list of header, footer
 * and multi-quest window, while a host has ShiftQuestTopTransition set the path. In both cases the
 * header's button blocker is turned off before the transition runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiFriendRequestSkip : MonoBehaviour
{
    [SerializeField]
    private ShiftQuestTopTransition shiftQuestTopTransition;

    [SerializeField]
    private TransitionButton        transitionButton;

    private Header header;

    public void OnClickSkipButton()
    {
        DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        
        if(dataContainer.questData.isHost == false)
        {
            transitionButton.PathList = new System.Collections.Generic.List<string>();
            transitionButton.PathList.Add("SamplePanels/Main/Header");
            transitionButton.PathList.Add("SamplePanels/Main/Footer");
            transitionButton.PathList.Add("SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest");
        }
        else
        {
            shiftQuestTopTransition.SetShiftPath();
        }
        header = GameObject.FindWithTag("Header").GetComponent<Header>();
        header.SetButtonBlocker(false);
        transitionButton.DoTransition();
    }
}
