using UnityEngine;

/// <summary>
/// リリースフェイズからボスフェイズへの移行演出
/// Made by ReleasePhaseController under the SubCanvas, so it stays on screen while the panels
/// change. MoveStartAnim covers the screen at the end of the release phase; BossPhase plays
/// MoveEndAnim to uncover the boss stage and then deletes the object.
/// </summary>
public class ReleaseToBoss : MonoBehaviour
{
	[SerializeField]
	private Animation moveAnimation;		// 演出アニメーション
	[SerializeField]
	private string startAnimName = "ReleaseToBossStart";	// 開始（画面を覆う）アニメーション名
	[SerializeField]
	private string endAnimName = "ReleaseToBossEnd";		// 終了（ボス画面を見せる）アニメーション名
	[SerializeField]
	private string beepSEName;				// 失敗・時間切れ時に鳴らす警告音（未設定なら鳴らさない）

	private bool isMoveStartAnim = false;
	private bool isMoveEndAnim = false;
	private bool endAnimPlayed = false;

	/// <summary>
	/// [O] 開始アニメーション再生中ならtrue
	/// </summary>
	public bool IsMoveStartAnim
	{
		get
		{
			if (isMoveStartAnim && !IsPlaying(startAnimName)) {
				isMoveStartAnim = false;
			}
			return isMoveStartAnim;
		}
	}

	/// <summary>
	/// [O] 終了アニメーション再生中ならtrue
	/// </summary>
	public bool IsMoveEndAnim
	{
		get
		{
			if (isMoveEndAnim && !IsPlaying(endAnimName)) {
				isMoveEndAnim = false;
			}
			return isMoveEndAnim;
		}
	}

	void Awake()
	{
		if (moveAnimation == null) {
			moveAnimation = GetComponent<Animation>();
		}
	}

	/// <summary>
	/// 開始演出（画面を覆う）
	/// </summary>
	/// <param name="isPlayBeep">警告音を鳴らすか（地雷・時間切れで終わった時）</param>
	public void MoveStartAnim(bool isPlayBeep)
	{
		Debug.Log("ReleaseToBoss::MoveStartAnim() isPlayBeep:" + isPlayBeep);
		if (isPlayBeep && !string.IsNullOrEmpty(beepSEName)) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(beepSEName, 1.0f, false);
		}
		isMoveStartAnim = Play(startAnimName);
	}

	/// <summary>
	/// 終了演出（ボス画面を見せる）
	/// Plays once; a later call while or after it plays does not start it again.
	/// </summary>
	public void MoveEndAnim()
	{
		Debug.Log("ReleaseToBoss::MoveEndAnim() endAnimPlayed:" + endAnimPlayed);
		if (endAnimPlayed) {
			return;
		}
		endAnimPlayed = true;
		isMoveEndAnim = Play(endAnimName);
	}

	/// <summary>
	/// 演出オブジェクトの破棄
	/// </summary>
	public void DeleteReleaseToBoss()
	{
		Debug.Log("ReleaseToBoss::DeleteReleaseToBoss()");
		DungeonMultiData dungeonMultiData = SingletonMonoBehaviour<DataContainer>.Instance.dungeonMultiData;
		if (dungeonMultiData.ReleaseToBoss == gameObject) {
			dungeonMultiData.ReleaseToBoss = null;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// アニメーション再生。アニメーションが無ければ再生しない（false）
	/// </summary>
	private bool Play(string animName)
	{
		if (moveAnimation == null) {
			return false;
		}
		return moveAnimation.Play(animName);
	}

	private bool IsPlaying(string animName)
	{
		if (moveAnimation == null) {
			return false;
		}
		return moveAnimation.IsPlaying(animName);
	}
}
