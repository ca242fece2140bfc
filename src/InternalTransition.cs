/*
 * Plays the attached animation forward when the panel starts and backward when it is closed,
 * blocking button input while each run plays and destroying the object after the reverse run.
 * Start must run before OnClickClose, since it looks up the blocker both use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// 開くと閉じるのアニメーションの再生を行い、閉じる終了後にオブジェクトを破棄する
public class InternalTransition : MonoBehaviour
{
	[SerializeField] private Animation anim;

	private ButtonBlocker buttonBlocker;

	void Start()
	{
		// SubCanvas の SubPanelRoot の子に配置する
		Transform subRootTarnsform = GameObject.FindWithTag("SubCanvas").transform;
		// Passing false keeps the panel's local position, rotation and scale under the new parent.
		transform.SetParent(subRootTarnsform.Find("SubPanelRoot").transform, false);

		// タッチ制御用のコンポーネント取得
		buttonBlocker = GameObject.Find("ButtonBlocker").GetComponent<ButtonBlocker>();

		// 開く
		anim.Play();
		buttonBlocker.ButtonBlock(true);
		StartCoroutine(ActivateAfterAnim());
	}

	public void OnClickClose()
	{
		// 閉じる
		buttonBlocker.ButtonBlock(true);
		StartCoroutine(DestroyObjectAfterAnim());
	}

	// Open完了処理
	private IEnumerator ActivateAfterAnim()
	{
		while(anim.isPlaying)
		{
			yield return null;
		}

		buttonBlocker.ButtonBlock(false);
	}

	// Close完了処理
	private IEnumerator DestroyObjectAfterAnim()
	{
		// 閉じるアニメーションは再生シークポイントを
		// アニメーション最後尾に設定しアニメーションを逆再生させる。
		// アニメーション再生中にオブジェクトを破棄することを防ぐ。
		anim[anim.clip.name].time = anim.clip.length;
		// With time at the clip end and speed -1, the clip plays back to its start.
		anim[anim.clip.name].speed = -1f;
		anim.Play();

		while(anim.isPlaying)
		{
			yield return null;
		}

		// Input is unblocked before the destroy, so it is not left blocked.
		buttonBlocker.ButtonBlock(false);
		Destroy(this.gameObject);
	}
}
