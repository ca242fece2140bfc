/*
 * Pages through a fixed list of page objects. Each page's in animation plays with buttons blocked,
 * and then that page's TutorialHelpModalScreen is allowed to accept input again. Pages move the
 * content through the nextStep, backStep and endContents delegates bound in Awake; onClose starts
 * null so an owner can set one.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ヘルプモーダルを切り替えて表示するクラス
/// </summary>

public class TutorialHelpContent : MonoBehaviour
{
	[SerializeField]
	private GameObject[] pageList;

	[NonSerialized]
	public int currentIndex;
	[NonSerialized]
	public System.Action nextStep;
	[NonSerialized]
	public System.Action backStep;
	[NonSerialized]
	public System.Action endContents;
	[NonSerialized]
	public System.Action onClose;

	private ButtonBlocker buttonBlocker;

	[SerializeField]
	private bool isAutoStart = true;

	private void Awake()
	{
		nextStep = NextStepEvent;
		backStep = BackStepEvent;
		endContents = EndContens;
		onClose = null;
		currentIndex = 0;
	}

	private void Start()
	{
		buttonBlocker = GameObject.FindWithTag("ButtonBlocker").GetComponent<ButtonBlocker>();
		if(isAutoStart)
		{
			StepLoad(currentIndex);
		}
	}

	public void StartContent()
	{
		currentIndex = 0;
		StepLoad(currentIndex);
	}

	/// <summary>
	/// ヘルプモーダルの表示を切り替える
	/// </summary>
	/// <param name="loadIndex">表示するモーダルのインデックス</param>
	/// <param name="isBack">戻る操作か</param>
	private void StepLoad(int loadIndex, bool isBack = false)
	{
		// Activates the chosen page; previous pages are not deactivated here.
		GameObject obj = pageList[loadIndex];
		// ページ遷移する際のアニメ
		StartCoroutine(StepStartAnimation(obj, isBack));
	}

	private IEnumerator StepStartAnimation(GameObject target, bool isBack)
	{
		buttonBlocker.ButtonBlock(true);

		target.SetActive(true);

		Animation startAnim = target.GetComponent<Animation>();
		if(null != startAnim)
		{
			// Going back uses BackModalIn when the page has that clip, otherwise the default clip.
			if(isBack && null != startAnim["BackModalIn"])
			{
				startAnim.Play("BackModalIn");
			}
			else
			{
				startAnim.Play();
			}

			while(startAnim.isPlaying)
			{
				yield return null;
			}
		}

		var mordal = target.GetComponent<TutorialHelpModalScreen>();
		if(mordal != null)
		{
			// Resets the page's isDone flag so it accepts the next swipe or tap.
			mordal.SetEnableControl();
		}

		buttonBlocker.ButtonBlock(false);
	}

	public void NextStepEvent()
	{
		// Stays on the last page; for example, with 4 pages, index 3 is the limit.
		if(pageList.Length - 1 <= currentIndex)
		{
			//限界
			return;
		}

		currentIndex++;
		StepLoad(currentIndex);
	}

	public void BackStepEvent()
	{
		if(0 >= currentIndex)
		{
			//限界
			return;
		}
		currentIndex--;
		StepLoad(currentIndex, true);
	}

	public void EndContens()
	{
		// Destroys the whole help object together with all its pages.
		Destroy(gameObject);
	}
}
