/*
 * Records a pair of window types, the current window and the next one, in the TransitionSource
 * manager found by tag, and can also start the transition on this object's TransitionButton right
 * afterwards.
 */
using UnityEngine;

public class RegistTransitionSource : MonoBehaviour {

	public eTransitionSource thisWindowType;
	public eTransitionSource nextWindowType;
	
	/// <summary>
	/// This field is set in Start by tag lookup, so calling RegistSource or SetTransitionPathRun
	/// before Start finds it unset.
	/// </summary>
	[System.NonSerialized]
	public TransitionSource transitionSource;

	// Use this for initialization
	private void Start () {
		Debug.Log("RegistTransitionSource::Start() ");
		transitionSource = GameObject.FindWithTag ("TransitionSourceManager").GetComponent<TransitionSource> ();
	}
	
	public void RegistSource(){
		Debug.Log("RegistTransitionSource::RegistPath thisWindow:" + thisWindowType + ", nextWindow:" + nextWindowType);
		transitionSource.SetTransitionSource (thisWindowType, nextWindowType);
	}
	
	public void SetTransitionPathRun(){
		Debug.LogError("RegistTransitionSource::SetTransitionPathRun thisWindow:" + thisWindowType + ", nextWindow:" + nextWindowType);
		transitionSource.SetTransitionSource (thisWindowType, nextWindowType);
		GetComponent<TransitionButton>().DoTransition();
	}
}
