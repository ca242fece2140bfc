using UnityEngine;

/// <summary>
/// リリースフェイズ開始時のカウントダウン
/// Sits on the start count object that the master makes with PhotonNetwork.InstantiateSceneObject
/// (every client of the room gets one). It hands its object to the release phase, which destroys
/// it when the phase ends, and the event at the end of its count clip starts the phase's timer.
/// </summary>
public class ReleasePhaseStartCount : MonoBehaviour
{
	private ReleasePhaseController releasePhaseController;

	void Awake()
	{
		Debug.Log("ReleasePhaseStartCount::Awake() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
		releasePhaseController = GameObject.FindWithTag("ReleasePhase").GetComponent<ReleasePhaseController>();
		releasePhaseController.ReleasePhaseStartCount = gameObject;
	}

	/// <summary>
	/// カウント終了（AnimationEventに設定）
	/// Only the master's call starts the timers, for everybody; the others' calls do nothing.
	/// </summary>
	public void CountEndEvent()
	{
		Debug.Log("ReleasePhaseStartCount::CountEndEvent()");
		releasePhaseController.StartCountEnd();
	}
}
