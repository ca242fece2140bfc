/*
 * Writes the quest type chosen in the Inspector into shared quest data at Start. QuestStart and
 * SetStageId later branch on this value. A value other than single or multi is only logged, and
 * the previous type stays in place.
 */
using UnityEngine;

public class SetQuestType : MonoBehaviour {
	[SerializeField]
	//ソロかマルチかを記憶
	private eQuestType						questType;

	private QuestData questData;

	// Use this for initialization
	void Start ()
	{
		questData = SingletonMonoBehaviour<DataContainer>.Instance.questData;
		Debug.Log ("SetQuestType::Start() questType:" + questType);
		switch(questType)
		{
		case eQuestType.single:
			SetSingle ();
			break;
		case eQuestType.multi:
			SetMulti ();
			break;
		default:
			Debug.Log ("SetQuestType::Start() questType:" + questType + ", is error");
			break;
		}
	}
	
	private void SetSingle ()
	{
		questData.questType = eQuestType.single;
	}

	private void SetMulti ()
	{
		questData.questType = eQuestType.multi;
	}
	
}
