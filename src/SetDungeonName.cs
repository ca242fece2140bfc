/*
 * Copies the selected world and dungeon names from shared quest data into the two text labels
 * once, at Start. Later changes to those names are not shown unless DispName runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetDungeonName : MonoBehaviour {
	[SerializeField]
	private Text worldName;
	[SerializeField]
	private Text dungeonName;

	// Use this for initialization
	void Start () {
		Debug.Log ("SetDungeonName::Start()");
		DispName ();
	}
	
	private void DispName()
	{
		Debug.Log ("DispName::Start()");
		worldName.text = SingletonMonoBehaviour<DataContainer>.Instance.questData.selectWorldName;
		dungeonName.text = SingletonMonoBehaviour<DataContainer>.Instance.questData.selectDungeonName;
	}
}
