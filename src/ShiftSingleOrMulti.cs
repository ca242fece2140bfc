/// <summary>
/// Sets the TransitionButton's whole path list from the TransitionSource according to quest type,
/// then fires the transition. The TransitionSource is found by tag in Start, so Start must run
/// before the button handler.
/// </summary>
public class ShiftSingleOrMulti : UnityEngine.MonoBehaviour
{
    private TransitionSource transitionSource;

    private void Start()
    {
        transitionSource = UnityEngine.GameObject.FindWithTag("TransitionSourceManager").GetComponent<TransitionSource>();
    }

    public void SingleOrMultiTopTransition()
    {
        UnityEngine.Debug.Log("ShiftSingleOrMulti::ShingleOrMultiTopTransition() ");

        DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        switch (dataContainer.questData.questType)
        {
            case eQuestType.single:
                this.GetComponent<TransitionButton>().PathList = transitionSource.GetPathList(eTransitionSource.Quest);
                break;
            case eQuestType.multi:
                this.GetComponent<TransitionButton>().PathList = transitionSource.GetPathList(eTransitionSource.MultiQuest);
                break;
            default:
                UnityEngine.Debug.LogError("ShiftSingleOrMulti::ShingleOrMultiTopTransition() range of error. ");
                break;
        }

        // This runs even when the quest type matched neither case, and the button then uses
        // whatever PathList it already had.
        this.GetComponent<TransitionButton>().DoTransition();
    }
}
