/*
 * Copies the inspector-chosen list update type into the shared DataContainer on Start.
 */
using UnityEngine;

public class SetSortType : MonoBehaviour {

	public WindowUpdateData.eUpdateListType updateListType;

	// Use this for initialization
	void Start () {
		SingletonMonoBehaviour<DataContainer>.Instance.windowUpdateData.updateListType = updateListType;
	}
}
