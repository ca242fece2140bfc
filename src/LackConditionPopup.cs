/*
 * For event quests, sets the popup's missing-requirement text from the id on the scene's
 * EventDifficultySelect object. For other quests, the text stays as placed in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class LackConditionPopup : MonoBehaviour
{
    [SerializeField]
    private Text lackDescription;

    private void Start()
    {
        //　イベントだった場合、個別に不足内容を取得
        if (SingletonMonoBehaviour<DataContainer>.Instance.questData.isEvent)
        {
            LackConditionEventQuest();
        }
    }

    private void LackConditionEventQuest()
    {
        // Needs a scene object named EventDifficultySelect. Ids 2 and 3 have messages; any other
        // id only logs an error and leaves the text unchanged.
        int id = GameObject.Find("EventDifficultySelect").GetComponent<EventDifficultySelect>().lackConditionId;

        switch (id)
        {
            case 2:
                this.lackDescription.text = "コインが足りません。";
                break;
            case 3:
                this.lackDescription.text = "解放石が足りません。";
                break;
            default:
                Debug.LogError("LackConditionPopup::LackConditionEventQuest() lackConditionId is Error. id = " + id);
                    break;
        }
    }
}
