/*
 * Logs each touch start's position and the picked object's name, if any, while enabled.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {
	
	void OnEnable(){
		HedgehogTeam.EasyTouch.EasyTouch.On_TouchStart += On_TouchStart;
	}
	
	void OnDisable(){
		HedgehogTeam.EasyTouch.EasyTouch.On_TouchStart -= On_TouchStart;
	}

	/// <summary>
	/// Also removed on destroy; removing a handler that is not subscribed has no effect.
	/// </summary>
	void OnDestroy(){
		HedgehogTeam.EasyTouch.EasyTouch.On_TouchStart -= On_TouchStart;
	}

	public void On_TouchStart(HedgehogTeam.EasyTouch.Gesture gesture){
		Debug.Log("Touch in " + gesture.position);
		if (gesture.pickedObject != null) {
			Debug.Log(gesture.pickedObject.name);
		}
	}
}
