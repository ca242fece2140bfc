/*
 * Handles input on one help page. A long enough horizontal flick or a button moves to the next or
 * previous page, and the close button plays the out animation and then ends the help content. The
 * isDone flag lets each page act once, until TutorialHelpContent re-enables it after the next
 * page's in animation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ヘルプ画面用のモーダルスクリプト
/// </summary>
public class TutorialHelpModalScreen : InputTouchBase
{
	private TutorialHelpContent tutorialHelpContent;

	[SerializeField]
	private bool firstModal;
	[SerializeField]
	private bool lastModal;

	private ButtonBlocker buttonBlocker;
	private bool isDone;

	private const float FLICK_THRESHOLD = 100f;

	protected override void Start()
	{
		// The page must be a direct child of the TutorialHelpContent object.
		tutorialHelpContent = transform.parent.GetComponent<TutorialHelpContent>();
		buttonBlocker = GameObject.FindWithTag("ButtonBlocker").GetComponent<ButtonBlocker>();

		base.Start();
	}

	public void SetEnableControl()
	{
		isDone = false;
	}

	public override void OnTouchFlick(TouchInfo info)
	{
		float distance = 0;
		// Only drags longer than 100 count. Example: a drag of 150 with FlickVec.x -40 moves to
		// the next page; when FlickVec.x is 0, DeltaVec.x decides.
		if(info.DragDistance > FLICK_THRESHOLD)
		{
			distance = info.FlickVec.x;
			if(distance == 0)
			{
				distance = info.DeltaVec.x;
			}
		}

		if(distance < 0f)
		{
			OnClickNextModal();
		}
		if(distance > 0f)
		{
			OnClickBackModal();
		}
	}

	public void OnClickNextModal()
	{
		// lastModal and firstModal stop the page from moving past either end of the list.
		if(!isDone && !lastModal)
		{
			isDone = true;

			buttonBlocker.ButtonBlock(true);

			Animation anim = GetComponent<Animation>();
			anim.Play("MordalOut");

			// SE
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Tutorial/Tutorial_73_TransitionPage", 1f, false);

			// Called right after the out clip starts, so the next page's in animation runs
			// alongside it.
			tutorialHelpContent.nextStep();
		}
	}

	public void OnClickBackModal()
	{
		if(!isDone && !firstModal)
		{
			isDone = true;

			buttonBlocker.ButtonBlock(true);

			Animation anim = GetComponent<Animation>();
			anim.Play("BackModalOut");

			// SE
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Tutorial/Tutorial_73_TransitionPage", 1f, false);

			tutorialHelpContent.backStep();
		}
	}

	public void OnClickCloseModal()
	{
		if(!isDone)
		{
			isDone = true;

			buttonBlocker.ButtonBlock(true);
			StartCoroutine(PlayCloseAnimation());
		}
	}

	private IEnumerator PlayCloseAnimation()
	{
		Animation anim = GetComponent<Animation>();

		float duration = 0;
		if(null != anim && null != anim["MordalOut"])
		{
			duration = anim["MordalOut"].length;
			anim.Play("MordalOut");
		}

		// SE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Tutorial/Tutorial_73_TransitionPage", 1f, false);

		// Waits for the length of MordalOut, or zero seconds when that clip is missing.
		yield return new WaitForSeconds(duration);

		buttonBlocker.ButtonBlock(false);
		// onClose runs before endContents, which by default destroys the help content.
		if(tutorialHelpContent.onClose != null)
		{
			tutorialHelpContent.onClose();
		}
		if(tutorialHelpContent.endContents != null)
		{
			tutorialHelpContent.endContents();
		}
	}

	/// <summary>
	/// Hides this page and releases the button block.
	/// </summary>
	public void ScreenOutEvent()
	{
		buttonBlocker.ButtonBlock(false);
		gameObject.SetActive(false);
	}
}
