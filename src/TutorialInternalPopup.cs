/*
 * Shows an in-screen tutorial popup, blocking buttons while its clip plays in. On close it plays
 * the same clip backwards, then unblocks buttons and destroys itself.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面内チュートリアルのための処理。停止中の操作を不可にして操作を促す
/// </summary>
public class TutorialInternalPopup : MonoBehaviour 
{
	[SerializeField]
	private Animation anim;

	private ButtonBlocker buttonBlocker;
	
	private void Start()
	{
		buttonBlocker = GameObject.Find("ButtonBlocker").GetComponent<ButtonBlocker>();
		anim.Play();
		buttonBlocker.ButtonBlock(true);
		StartCoroutine(ActivateAfterAnim());
	}
	
	public void OnClickClose()
	{
		buttonBlocker.ButtonBlock(true);
		StartCoroutine(DestroyObjectAfterAnim());
	}
	
	private IEnumerator ActivateAfterAnim()
	{
		while(anim.isPlaying)
		{
			yield return null;
		}
		buttonBlocker.ButtonBlock(false);
	}
	
	private IEnumerator DestroyObjectAfterAnim()
	{
		// Starting at the clip's end with speed -1 plays the clip in reverse.
		anim[anim.clip.name].time = anim.clip.length;
		anim[anim.clip.name].speed = -1.0F;
		anim.Play();
		while(anim.isPlaying)
		{
			yield return null;
		}
		buttonBlocker.ButtonBlock(false);
		Destroy(gameObject);
	}
}
