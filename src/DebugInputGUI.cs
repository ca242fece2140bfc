/*
 * Relays debug UI events to the BossPhase found via the BossPhaseBase tag. Start also switches off
 * the child toggle named forceAlive.
 */
using UnityEngine;

public class DebugInputGUI : MonoBehaviour
{
	
	private		BossPhase	prvBossPhase;
	
	void Start()
	{
		prvBossPhase = GameObject.FindGameObjectWithTag("BossPhaseBase").transform.GetComponent<BossPhase>();

		transform.Find ("forceAlive").GetComponent<UnityEngine.UI.Toggle> ().isOn = false;
	}
	
	public void forceAliveFlagPost(bool argsFlag)
	{
		prvBossPhase.setTutorialFlags(argsFlag);
	}

	public void setTutorialUserOperation(bool argsFlag)
	{
		prvBossPhase.setTutorialUserOperation(argsFlag);
	}

	public void OnClickBossPhaseSkip()
	{
		prvBossPhase.DebugSkipBossPhase();
	}

	/// <summary>
	/// Receives the nonzero dice values assembled by DebugDiceSelectCtrl.
	/// </summary>
	public void SetForceDiceNumber(int[] argsStr)
	{
		prvBossPhase.SetForceDiceNumberDebug(argsStr);
	}
}
