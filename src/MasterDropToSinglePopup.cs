/*
 * On click, restores the panels of the ReleasePhaseController cached at Awake from the
 * ReleasePhase-tagged object; if that object or component was missing, clicking does nothing.
 */
using UnityEngine;

public class MasterDropToSinglePopup : MonoBehaviour
{
	private ReleasePhaseController releasePhaseController;

	void Awake(){
		GameObject tmpObj = null;
		tmpObj = GameObject.FindWithTag("ReleasePhase");
		if (tmpObj != null){
			releasePhaseController = tmpObj.GetComponent<ReleasePhaseController>();
		}
	}

    public void OnButtonClick()
    {
        if (releasePhaseController != null)
        {
			releasePhaseController.restorePanels();
        }
    }
}
