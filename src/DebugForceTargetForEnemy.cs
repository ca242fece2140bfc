/*
 * Sets BossPhase.DebugTargetForEnemy from an input field: a parsable integer is stored as it is,
 * and any other text stores -1.
 */
using UnityEngine;

public class DebugForceTargetForEnemy : MonoBehaviour
{
	public	UnityEngine.UI.InputField				inputField;
	
	private		BossPhase	prvBossPhase;
	
	// Use this for initialization
	void Start () {
		prvBossPhase = GameObject.FindGameObjectWithTag("BossPhaseBase").GetComponent<BossPhase>();
	}
	
	public void DebugForceTargetValue()
	{
		int tmp;

		if( int.TryParse( inputField.text, out tmp ) )
		{
			prvBossPhase.DebugTargetForEnemy = tmp;
		}
		else
		{
			prvBossPhase.DebugTargetForEnemy = -1;
		}
	}
}
