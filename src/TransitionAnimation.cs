using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the legacy Animation clip forward to open and backward to close, each after its own delay.
/// </summary>
public class TransitionAnimation : MonoBehaviour
{	
	/// <summary>
	/// Seconds to wait before the open animation starts.
	/// </summary>
	[SerializeField]
	private float openDelayTime;
	/// <summary>
	/// Seconds to wait before the close animation starts.
	/// </summary>
	[SerializeField]
	private float closeDelayTime;

	// アニメーションコンポーネント
	private Animation anim;
	// プレイタイム
	private float playtime;
	// アニメーションが再生中か
	private bool playing;
	// アニメーションが閉じるアニメーションか
	private bool closing;

	/// <summary>
	/// Set true when opening starts and never reset in this class.
	/// </summary>
	public bool Playing{
		get{return playing;}
	}

	/// <summary>
	/// Set true when closing starts and never reset in this class.
	/// </summary>
	public bool Closing{
		get{ return closing;}
	}

	/// <summary>
	/// Read-only in effect: values assigned here are discarded. The value is fixed in Awake as the
	/// longest clip length.
	/// </summary>
	public float Playtime{
		set{ }
		get{ return playtime;}
	}

	/// <summary>
	/// Changes apply to the next open call only, because the coroutine reads the value after it
	/// starts.
	/// </summary>
	public float OpenDelayTime{
		set{ openDelayTime = value;}
		get{ return openDelayTime;}
	}

	/// <summary>
	/// Changes apply to the next close call only.
	/// </summary>
	public float CloseDelayTime{
		set{ closeDelayTime = value;}
		get{ return closeDelayTime;}
	}

	/// <summary>
	/// 生成時処理
	/// </summary>
	private void Awake(){
		// アニメーションを取得
		anim = gameObject.GetComponent<Animation>();
		//長い方に更新
		float longer = 0.0f;
		// アニメーションの数だけ回す
		foreach(AnimationState state in anim){
			// 終了までの最長の時間を取得
			longer = Mathf.Max (longer, state.length);
		}
		// プレイ時間の指定
		playtime = longer;
		//最初のフレームに戻しておく
		MoveToFirstFlame();
	}

	/// <summary>
	/// 開始時処理
	/// </summary>
	private void Start(){
		// 再生中ではない
		playing = false;
		// 閉じ中ではない
		closing = false;
	}

	/// <summary>
	/// 外部から呼び出される開きアニメーションのスタート
	/// </summary>
	/// <param name="animationSpeed">Animation speed.</param>
	public void StartOpenAnimation(float animationSpeed){
		// 再生中
		playing = true;
		// アニメーション開始
		StartCoroutine (_StartOpenAnimation (animationSpeed));
	}

	/// <summary>
	/// 外部から呼び出される閉じるアニメーションのスタート
	/// </summary>
	/// <param name="animationSpeed">Animation speed.</param>
	public void StartCloseAnimation(float animationSpeed){
		// 閉じ中
		closing = true;
		// アニメーション開始
		StartCoroutine (_StartCloseAnimation (animationSpeed));
	}

	/// <summary>
	/// 開きアニメーションを開始する
	/// </summary>
	/// <returns>The start animation.</returns>
	/// <param name="animationSpeed">Animation speed.</param>
	private IEnumerator _StartOpenAnimation(float animationSpeed){
		// アニメーションコンポーネントがnullなら
		if (anim == null) {
			// 終了
			yield break;
		}

		// アニメーション開始までの時間
		yield return new WaitForSeconds(OpenDelayTime);

		// アニメーションの再生
		anim.Play ();
		// アニメーションのスピードを一旦0にする
		anim[anim.clip.name].speed = 0f;
		// アニメーションの速度を変更
		anim[anim.clip.name].speed = animationSpeed;
	}

	/// <summary>
	/// 閉じるアニメーションの開始
	/// </summary>
	/// <returns>The start animation.</returns>
	/// <param name="animationSpeed">Animation speed.</param>
	private IEnumerator _StartCloseAnimation(float animationSpeed){
		// アニメーションコンポーネントがnullなら
		if (anim == null) {
			// 終了
			yield break;
		}

		// アニメーション開始までの時間
		yield return new WaitForSeconds(CloseDelayTime);

		// アニメーションの実行方向を反転させるため、速度をマイナスにしている。
		anim[anim.clip.name].speed = animationSpeed * -1;

		// すでにアニメーションが再生されていない場合
		if (!anim.isPlaying) {
			// アニメーションの時間を最後の時間にしておく。
			anim[anim.clip.name].time = anim[anim.clip.name].length;
		}

		// アニメーションの再生
		anim.Play ();
	}

	/// <summary>
	/// 最初のフレームに移動する
	/// </summary>
	private void MoveToFirstFlame(){
		// アニメーションがなければ終了
		if (anim == null) {
			// Without an Animation component nothing can play, and both coroutines exit at once.
			return;
		}
		// Play followed by speed 0 freezes the clip on frame 0, so the panel stays in its closed
		// pose until it opens.
		anim.Play ();
		anim[anim.clip.name].speed = 0f;
		anim[anim.clip.name].time = 0f;
	}

	/// <summary>
	/// 最後のフレームに移動する
	/// </summary>
	private void MoveToLastFlame(){
		// アニメーションがなければ終了
		if (anim == null) {
			return;
		}
		// Freezes the clip on its last frame, the fully open pose.
		anim.Play ();
		anim[anim.clip.name].speed = 0f;
		anim[anim.clip.name].time = anim[anim.clip.name].length;
	}
}
