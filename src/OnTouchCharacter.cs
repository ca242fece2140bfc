/*
 * Stores the index taken from the touched object's name, then fires its transition.
 */
using UnityEngine;

public class OnTouchCharacter : MonoBehaviour {
	
	public void OnTouch(){

		//押されたキャラクタを特定するための名前の分解（GechaCharaIndex)
		string[] characterSplitArray = gameObject.name.Split(':');
		
		SingletonMonoBehaviour<DataContainer> .Instance.gachaTransitionData.charaDispIndex 
			= int.Parse(characterSplitArray[characterSplitArray.Length - 1]);
		
		transform.GetComponent<TransitionButton>().DoTransition();
	}
}
