/*
 * Asks the TransitionSource manager, found by tag, which window was recorded as the source for
 * this window type, then loads that source's path list into this object's TransitionButton,
 * optionally starting the transition.
 */
using UnityEngine;

public class ReplaceTransitionPath : MonoBehaviour {

	[SerializeField]
	private eTransitionSource thisWindowType;
	public eTransitionSource ThisWindowType{
		get{
			return thisWindowType;
		}
		set{
			thisWindowType = value;
		}
	}
	
	private TransitionSource transitionSource;

	private TransitionButton transitionButton;
	
	// Use this for initialization
	private void Start () {
		Debug.Log("ReplaceTransitionPath::Start() ");
		transitionSource = GameObject.FindWithTag ("TransitionSourceManager").GetComponent<TransitionSource> ();
		transitionButton = GetComponent<TransitionButton>();
	}
	
	public void ReplacePath(){
		Debug.Log("ReplaceTransitionPath::ReplacePath() thisWindow:" + thisWindowType);
		// The returned window type, not thisWindowType itself, is the key passed to GetPathList.
		eTransitionSource eTransitionSource = transitionSource.GetTransitionSource(thisWindowType);
		transitionButton.PathList = transitionSource.GetPathList (eTransitionSource);
	}
	
	public void GetTransitionPathRun(){
		Debug.Log("ReplaceTransitionPath::GetTransitionPathRun() ");
		eTransitionSource eTransitionSource = transitionSource.GetTransitionSource(thisWindowType);
		transitionButton.PathList = transitionSource.GetPathList (eTransitionSource);

		// Reads the last entry, so PathList must hold at least one path at this point.
		Debug.Log("GetTransitionPath::GetTransitionPathRun Path:" + transitionButton.PathList[transitionButton.PathList.Count-1]);
		
		GetComponent<TransitionButton>().DoTransition();
	}
}
