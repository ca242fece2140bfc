/*
 * Full-screen modal tutorial step that advances the tutorial on a click anywhere. Start finds the
 * parent TutorialContent and the ButtonBlocker, plays the opening animation with buttons blocked,
 * and plays the page SE. A click plays MordalOut and invokes nextStep. ScreenOutEvent unblocks the
 * buttons and destroys the object once the animation stops.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 赤背景クリックテキスト
/// </summary>
public class TutorialMordalScreen : MonoBehaviour
{
  TutorialContent tutorialContent;

  [SerializeField]
  bool lastMordal = false;

  const string mateScreenlName = "MateScreen";

  ButtonBlocker buttonBlocker = null;

  /// <summary>
  /// Lets OnClickMordalEvent act only once, so repeated clicks cannot invoke nextStep twice.
  /// </summary>
  bool isDone = false;

  // Use this for initialization
  void Start()
  {
    isDone = false;

    tutorialContent = transform.parent.GetComponent<TutorialContent>();
    buttonBlocker = GameObject.Find("ButtonBlocker").GetComponent<ButtonBlocker>();

    StartCoroutine(StepStartAnimation(this.gameObject));

    // 表示SE
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Tutorial/Tutorial_73_TransitionPage");
  }

  IEnumerator StepStartAnimation(GameObject target)
  {
    // Buttons stay blocked for 0.1 s plus the opening animation, or only 0.1 s if there is no
    // Animation component.
    buttonBlocker.MultiButtonBlock(true);

    yield return new WaitForSeconds(0.1f);
    var startAnim = target.GetComponent<Animation>();
    if (null != startAnim)
    {
      startAnim.Play();

      while (startAnim.isPlaying)
      {
        yield return null;
      }
    }

    buttonBlocker.MultiButtonBlock(false);
  }

  /// <summary>
  /// クリック位置に関係なくプログレスを進める
  /// </summary>
  public void OnClickMordalEvent()
  {
    if (!isDone)
    {
      isDone = true;

      buttonBlocker.MultiButtonBlock(true);

      Animation anim = GetComponent<Animation>();

      anim.Play("MordalOut");

      if (lastMordal)
      {
        // 表示SE
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Tutorial/Tutorial_73_TransitionPage");
      }

      tutorialContent.nextStep.Invoke();
    }
  }

  /// <summary>
  /// 画面からいなくなるタイミングでアニメーション終了後に破棄
  /// </summary>
  public void ScreenOutEvent()
  {
    Debug.Log("TutorialMateScreen::ScreenOutEvent()");

    buttonBlocker.MultiButtonBlock(false);

    // Buttons are unblocked right away, but the object is destroyed only after MordalOut has
    // stopped playing.
    StartCoroutine(AnimationWaitDestory());
  }

  private IEnumerator AnimationWaitDestory()
  {
    var startAnim = this.GetComponent<Animation>();
    if (null != startAnim)
    {
      while (startAnim.isPlaying)
      {
        yield return null;
      }
    }

    Destroy(this.gameObject);
  }
}
