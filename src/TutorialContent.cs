/*
 * Runs one tutorial sequence as an ordered list of steps configured in stepList, starting at index
 * 0 and moving on each time nextStep is invoked. A step either loads a screen prefab under this
 * object, changes the message or graphic of a mate screen already shown, or fires a
 * TransitionButton. Every loaded screen is kept in currentDisplay so later steps can find or
 * destroy it. Once the index passes the last step, the shown screens are torn down and the
 * TutorialControl found at Start is told to move on through its nextEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class TutorialContent : MonoBehaviour {

	// ステップ情報
	[System.Serializable]
	public class ContentParam
	{
		[SerializeField] 
		public TutorialMode tutorialMode;
		[SerializeField]
		public string displayPath;
		[SerializeField]
		[Tooltip("メイト画面の場合のメイトコメント")]
		[Multiline(3)]
		public string mateComment;
		[SerializeField]
		[Tooltip("背景のグレーアウト有効化")]
		public bool enableBlackGround;
		[SerializeField]
		[Tooltip("コメントをタップした際のイベント")]
		public UnityEvent touchEvent;
		[SerializeField]
		public TransitionButton transitionButton;
		[SerializeField]
		[Tooltip("自動で遷移する際の時間")]
		public float autoTransitionTimer;
		[SerializeField]
		[Tooltip("メイトのグラフィックの差分")]
		public TutorialMateScreen.MateGraphicState mateGraphicState;
		[SerializeField]
		[Tooltip("再生するSEのパス")]
		public string playSEPath;
		[SerializeField]
		[Tooltip("メイト登場時のアニメの無効化")]
		public bool disableMateInAnimation;
		[SerializeField]
		[Tooltip("メイト退出時のアニメの無効化")]
		public bool disableMateOutAnimation;
	}

	public enum TutorialMode
	{
		TutorialScreen	= 0,
		MordalScreen	= 1,
		GameScreen		= 2,
		Connection		= 3,	//未使用
		GameScreenBackground = 4,
		MateMessageUpdate = 5,
		BlankScreen = 6,
		MateGraphicUpdate = 7
	}
	
	[HideInInspector]
	public ContentParam[] stepList;
	[NonSerialized]
	public int currentIndex;
	/// <summary>
	/// Bound in Awake so other components can advance the tutorial through this delegate, as
	/// TutorialGacha does.
	/// </summary>
	[NonSerialized]
	public Action nextStep;
	[NonSerialized]
	public Action forceEnd;
	/// <summary>
	/// Holds every screen StepLoad has shown. Entries are never removed, so destroyed screens stay
	/// in the list and are skipped by the null checks, which Unity's overloaded == makes true for
	/// destroyed objects.
	/// </summary>
	private List<GameObject> currentDisplay;

	private TutorialControl tutorialControl;
	private ButtonBlocker buttonBlocker;

	/// <summary>
	/// Awake runs before any Start, so the delegates and the list exist before the first step loads
	/// or another component calls nextStep.
	/// </summary>
	private void Awake()
	{
		nextStep = NextStepEvent;
		forceEnd = ContentForceEnd;
		currentIndex = 0;
		currentDisplay = new List<GameObject>();
	}

	private void Start()
	{
		// Looked up by tag and by object name respectively; if either object is missing,
		// GetComponent is called on null and throws.
		tutorialControl = GameObject.FindWithTag("TutorialControl").GetComponent<TutorialControl>();
		buttonBlocker = GameObject.Find("ButtonBlocker").GetComponent<ButtonBlocker>();
		StepLoad(currentIndex);
	}

	/// <summary>
	/// 引数に応じて画面を読み込む
	/// </summary>
	/// <param name="loadIndex"></param>
	private void StepLoad(int loadIndex)
	{
		// Only these three modes have a prefab to show; for any other mode, including a first step
		// of another mode, nothing is loaded.
		if((TutorialMode.TutorialScreen == stepList[loadIndex].tutorialMode) ||
		   (stepList[loadIndex].tutorialMode == TutorialMode.MordalScreen) ||
		   (stepList[loadIndex].tutorialMode == TutorialMode.BlankScreen))
		{
			GameObject obj = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(stepList[loadIndex].displayPath);
			obj.transform.SetParent(this.transform, false);
			// Names the instance after the last path segment, e.g. a displayPath of
			// "Folder/Sub/Intro" gives "Intro".
			obj.name = Path.GetFileName(stepList[loadIndex].displayPath);
			TutorialMateScreen mate = obj.GetComponent<TutorialMateScreen>();
			if(null != mate)
			{
				// Screens without a TutorialMateScreen ignore enableBlackGround.
				mate.EnableBlackScreen(stepList[loadIndex].enableBlackGround);
			}

			// メイトの登場アニメを無効化
			if(!stepList[loadIndex].disableMateInAnimation)
			{
				StartCoroutine(StepStartAnimation(obj));
			}
			// Recorded whether or not an animation plays, so ScreenDestroy and the mate update
			// methods can reach it later.
			currentDisplay.Add(obj);
		}
	}

	/// <summary>
	/// Blocks input while the prefab's default clip plays, polling once per frame; with no
	/// Animation component it blocks and unblocks within the same frame.
	/// </summary>
	private IEnumerator StepStartAnimation(GameObject target)
	{
		buttonBlocker.MultiButtonBlock(true);

		Animation startAnim = target.GetComponent<Animation>();
		if(null != startAnim)
		{
			startAnim.Play();
			while(startAnim.isPlaying)
			{
				yield return null;
			}
		}

		buttonBlocker.MultiButtonBlock(false);
	}

	/// <summary>
	/// メイトのメッセージのみ変更する際はこちら
	/// </summary>
	/// <param name="index"></param>
	private void ChangeMateMessage(int index)
	{
		GameObject mateObj = null;
		// Every mate screen found has its block screen turned off, but only the last one in list
		// order receives the new message; with none, nothing changes.
		foreach(GameObject display in currentDisplay)
		{
			if(null != display)
			{
				TutorialMateScreen tutorialMateScreen = display.GetComponent<TutorialMateScreen>();
				if(null != tutorialMateScreen)
				{
					mateObj = display;
					tutorialMateScreen.EnableBlockScreen(false);
				}
			}
		}
		if(null != mateObj)
		{
			mateObj.GetComponent<TutorialMateScreen>().ChangeMessage(stepList[index].mateComment);
		}
	}
	
	/// <summary>
	/// メイトのグラフィックを変更する際はこちら
	/// </summary>
	/// <param name="state"></param>
	private void ChangeMateGraphic(TutorialMateScreen.MateGraphicState state)
	{
		GameObject mateObj = null;
		// Same scan as ChangeMateMessage: the last mate screen found gets the new graphic state.
		foreach(GameObject display in currentDisplay)
		{
			if(null != display)
			{
				TutorialMateScreen tutorialMateScreen = display.GetComponent<TutorialMateScreen>();
				if(null != tutorialMateScreen)
				{
					mateObj = display;
					tutorialMateScreen.EnableBlockScreen(false);
				}
			}
		}
		if(null != mateObj)
		{
			mateObj.GetComponent<TutorialMateScreen>().ChangeMateGraphic(state);
		}
	}

	/// <summary>
	/// ステップを進める場合はこちら
	/// </summary>
	public void NextStepEvent()
	{
		// Example: with 4 steps and currentIndex 3, it becomes 4, which equals Length, so the
		// sequence ends.
		currentIndex++;
		if(stepList.Length <= currentIndex)
		{
			ScreenDestroy();
			ContentEndEvent();
		}
		else
		{
			switch(stepList[currentIndex].tutorialMode)
			{
			case TutorialMode.GameScreen:
				{
					// Replaces the shown screens with the target of this step's TransitionButton.
					ScreenDestroy();
					stepList[currentIndex].transitionButton.DoTransition();
					break;
				}
			case TutorialMode.TutorialScreen:
			case TutorialMode.BlankScreen:
				{
					ScreenDestroy();
					StepLoad(currentIndex);
					break;
				}
			// A modal is stacked on top of the current screens without destroying them, so both
			// stay in currentDisplay.
			case TutorialMode.MordalScreen:
				{
					StepLoad(currentIndex);
					break;
				}
			case TutorialMode.MateMessageUpdate:
				{
					ChangeMateMessage(currentIndex);
					break;
				}
			// Unlike GameScreen, the current screens stay up while the transition runs behind
			// them.
			case TutorialMode.GameScreenBackground:
				{
					stepList[currentIndex].transitionButton.DoTransition();
					break;
				}
			case TutorialMode.MateGraphicUpdate:
				{
					ChangeMateGraphic(stepList[currentIndex].mateGraphicState);
					break;
				}
			// Reached for Connection and any value outside the enum; the index has still advanced.
			default:
				{
					Debug.Log("TutorialContent::NextStepEvent() tutorial mode error=" + stepList[currentIndex].tutorialMode);
					break;
				}
			}
		}
	}

	/// <summary>
	/// グラフィックを強制的に終了する
	/// </summary>
	public void ContentForceEnd()
	{
		// Skips the remaining steps by notifying TutorialControl directly. Unlike the normal end,
		// currentIndex is unchanged and the shown screens are not destroyed here.
		tutorialControl.nextEvent();
	}

	/// <summary>
	/// 表示コンテンツ終了時のイベント
	/// </summary>
	private void ContentEndEvent()
	{
		//チュートリアルコントロールへ通知
		tutorialControl.nextEvent();
	}

	/// <summary>
	/// 画面を廃棄する
	/// </summary>
	private void ScreenDestroy()
	{
		// Each live screen has the coroutines of its first MonoBehaviour stopped and is destroyed,
		// except a screen without TutorialMateScreen that has a MordalOut clip, which only starts
		// that clip and is left in place.
		foreach(GameObject target in currentDisplay)
		{
			if(null != target)
			{
				if(null != target.gameObject)
				{
					Animation outAnim = target.gameObject.GetComponent<Animation>();
					TutorialMateScreen tutorialMateScreen = target.GetComponent<TutorialMateScreen>();
					if(null != tutorialMateScreen)
					{
						// A mate screen plays MordalOut unless it reports its out animation
						// disabled, and is destroyed either way.
						if(!tutorialMateScreen.DisableOutAnimation() && null != outAnim["MordalOut"])
						{
							outAnim.Play("MordalOut");
						}
						target.GetComponent<MonoBehaviour>().StopAllCoroutines();
						Destroy(target.gameObject);
					}
					else if(null != outAnim)
					{
						if(null != outAnim["MordalOut"])
						{
							outAnim.Play("MordalOut");
						}
						else
						{
							target.GetComponent<MonoBehaviour>().StopAllCoroutines();
							Destroy(target.gameObject);
						}
					}
					else
					{
						target.GetComponent<MonoBehaviour>().StopAllCoroutines();
						Destroy(target.gameObject);
					}
				}
			}
		}
	}
}
