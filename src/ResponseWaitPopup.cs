/*
 * Looks up BattleEffectControl on the object tagged BossPhaseBase once in Awake. A button click
 * asks it to destroy its existing effect objects. If no tagged object was found, the click does
 * nothing.
 */
using UnityEngine;

/// <summary>
/// サーバーの返事を待っている間に出るポップアップを管理する
/// </summary>
public class ResponseWaitPopup : MonoBehaviour {

	/// <summary>
	/// ボスフェイズのエフェクトのインスタンス
	/// </summary>
	private BattleEffectControl battleEffectControl;

	void Awake() {
		GameObject bossPhaseBaseObject = GameObject.FindWithTag ("BossPhaseBase");
		if (bossPhaseBaseObject != null) {
			battleEffectControl = bossPhaseBaseObject.GetComponent<BattleEffectControl> ();
		}
	}

	/// <summary>
	/// ポップアップ内ボタンのクリック処理
	/// 特定のゲームオブジェクトのエフェクトを強制的に削除する
	/// </summary>
	public void OnButtonClick (){
		if (battleEffectControl != null) {
			battleEffectControl.DestoryExistObjects ();
		}
	}
}
