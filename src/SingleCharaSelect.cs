/*
 * Keeps the Photon connection alive only across a back transition taken while connected. OnDestroy
 * disconnects unless isPhaseShift is set. The back handler sets that flag when the controller
 * reports a connection, then replaces the back path and transitions.
 */
using UnityEngine;

public class SingleCharaSelect : MonoBehaviour {
	/// <summary>
	/// 自分自身のキャラ選択からヘルパー選択に遷移したらTrue→遷移先で
    /// 回線切断されない。
	/// </summary>
	[System.NonSerialized]
	public bool isPhaseShift;
	private PhotonController photonController;
	/// <summary>
	/// 戻るボタン
	/// </summary>
	[SerializeField]
	TransitionButton backButton;

	/// <summary>
	/// シーン遷移した際に、photonControllerの取得と
    /// isPhaseShiftの初期化をします。
	/// </summary>
	void Start () {
		Debug.Log("SingleCharaSelect::Start() ");

		// Start resets the flag, so a value set by another script before Start is discarded.
		isPhaseShift = false;
		photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
	}

	/// <summary>
	/// 破棄されるときに、遷移中でなければphotonControllerの回線切断をします。
	/// </summary>
	void OnDestroy() {
		Debug.Log("SingleCharaSelect::OnDestroy() ");

		if (!isPhaseShift) {
			photonController.Disconnect();
		} else {
			// 遷移してしまうので回線は切断しない
		}
	}
	/// <summary>
	/// 戻るボタンが押された時　の処理
	/// </summary>
	public void OnClickBackButton() {
		Debug.Log("SingleCharaSelect::OnClickBackButton() ");

		if (photonController.IsConnect) {
			// Set before the transition starts, so the flag is already in place whenever OnDestroy
			// runs.
			isPhaseShift = true;
		}
		backButton.gameObject.GetComponent<ReplaceTransitionPath>().ReplacePath();
		backButton.DoTransition();
	}
}
