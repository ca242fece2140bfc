/*
 * On click, clears existing battle objects through the BattleEffectControl cached at Awake from
 * the BossPhaseBase-tagged object and force-closes the sub canvas; otherwise clicking does
 * nothing.
 */
using UnityEngine;

public class MasterAwayPopup : MonoBehaviour
{
	private BattleEffectControl battleEffectControl;

	void Awake(){
		GameObject tmpObj = null;
		tmpObj = GameObject.FindWithTag("BossPhaseBase");
		if (tmpObj != null){
			battleEffectControl = tmpObj.GetComponent<BattleEffectControl>();
		}
	}

    public void OnButtonClick()
    {
        if (battleEffectControl != null)
        {
            battleEffectControl.DestoryExistObjects();
            bossPhaseUserOperationControler.ForceCloseSubCanvasObj(true);
        }
    }
}
