/*
 * Contract for touch receivers. The implementer supplies a priority, tap, hold and distance
 * thresholds, and a Collider2D for hit testing. It then receives press, release, drag, flick,
 * double-tap and hold callbacks, each given a TouchInfo.
 */
using UnityEngine;

public interface IInputTouch
{
	/// <summary>優先度を取得します。</summary>
	int Priority { get; }
	/// <summary>ダブルタップ判定に使用する時間バッファを取得します。</summary>
	float DoubleTapTime{ get; }
	/// <summary>ホールド判定に使用する時間を取得します。</summary>
	float HoldTime{ get; }
	/// <summary>ホールド判定に使用する距離を取得します。</summary>
	float HoldCheckDistance{ get; }
	/// <summary>判定を行うCollider2Dを取得します。</summary>
	Collider2D TouchCollider2d{ get; }


	/// <summary>タッチが有効かどうかを返します。</summary>
	bool IsTouchEnable(TouchInfo info);

	/// <summary>タッチした際に呼ばれます。</summary>
	void OnTouchPress(TouchInfo info);
	/// <summary>タッチを離した際に呼ばれます。</summary>
	void OnTouchRelease(TouchInfo info);
	/// <summary>タッチ中、毎フレーム呼ばれます。</summary>
	void OnTouchDrag(TouchInfo info);
	/// <summary>素早くタッチを離した際に呼ばれます。</summary>
	void OnTouchFlick(TouchInfo info);
	/// <summary>ダブルタップ時に呼ばれます。</summary>
	void OnDoubleTap(TouchInfo info);
	/// <summary>タッチ中、HoldTime時間で呼ばれます。</summary>
	void OnTouchHold(TouchInfo info);
}
