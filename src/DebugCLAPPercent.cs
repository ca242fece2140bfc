/*
 * Start finds the BossPhase on the object tagged BossPhaseBase, and SetDebugCLAPPercent passes the
 * input field's raw text to it.
 */
using UnityEngine;

public class DebugCLAPPercent : MonoBehaviour
{
	public	UnityEngine.UI.InputField				inputField;
	
	private		BossPhase	prvBossPhase;
	
	// Use this for initialization
	void Start () {
		prvBossPhase = GameObject.FindGameObjectWithTag("BossPhaseBase").GetComponent<BossPhase>();
	}
	
	public void SetDebugCLAPPercent()
	{
		prvBossPhase.SetDebugUserCLAPValue( inputField.text );
	}
}
