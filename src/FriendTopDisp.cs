using UnityEngine;

/// <summary>
/// Shows the friend tutorial guide when the friend top screen opens.
/// </summary>
public class FriendTopDisp : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
        TutorialGuide.ShowModal(this, "TutorialGuideFriend");
	}
}
