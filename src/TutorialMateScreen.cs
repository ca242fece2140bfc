/*
 * Shows the tutorial character's message for the current step of the parent TutorialContent,
 * typing it one character at a time. Start reads the step's animation flags, graphic state,
 * comment and voice path, plays the voice, and starts CommentDisplay. Holding the window speeds up
 * typing and releasing restores normal speed. Once typing has finished, a press followed by a
 * release blocks input, stops audio and invokes nextStep. ChangeMessage restarts typing with new
 * text for the same step.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チュートリアルメッセージウィンドウ
/// </summary>
public class TutorialMateScreen : MonoBehaviour
{
  public enum MateGraphicState
  {
    normal,
    diff1,
    diff2,
    diff3
  }

  /// <summary>
  /// outputting while typing, finished once CommentDisplay ends, and trasitionReady after a press
  /// on finished text; only a release in trasitionReady advances the step.
  /// </summary>
  enum MessageState
  {
    outputting,
    finished,
    trasitionReady
  }

  TutorialContent tutorialContent = null;

  /// <summary>
  /// Multiplier on the per-character delays: 1.0 normally and 0.1 while the window is held, read
  /// again before each wait.
  /// </summary>
  float messageSpeed = 0.0f;
  [SerializeField]
  Text messageText = null;
  /// <summary>
  /// Characters after which typing pauses longer and the default tick SE stops.
  /// </summary>
  char[] stepWord = { '\n', '。', '！' };

  [SerializeField]
  Sprite[] mateSprites = null;

  [SerializeField]
  GameObject debugSkipButton = null;

  /// <summary>
  /// Voice path for the current step; when it is empty, CommentDisplay plays the default tick SE
  /// instead.
  /// </summary>
  string mateSEPath = null;

  MessageState messageState = MessageState.outputting;
  MateGraphicState mateGraphicState = MateGraphicState.normal;

  /// <summary>
  /// Read from the current step in Start and exposed through the two getters below.
  /// </summary>
  bool disableInAnimation = false;
  bool disableOutAnimation = false;

  public bool DisableInAnimation()
  {
    return disableInAnimation;
  }

  public bool DisableOutAnimation()
  {
    return disableOutAnimation;
  }

  // Use this for initialization
  void Start()
  {
    tutorialContent = transform.parent.GetComponent<TutorialContent>();

    // メイトインアニメーションなしフラグ
    disableInAnimation = tutorialContent.stepList[tutorialContent.currentIndex].disableMateInAnimation;
    // メイトアウトアニメーションなしフラグ
    disableOutAnimation = tutorialContent.stepList[tutorialContent.currentIndex].disableMateOutAnimation;

    // Without the in-animation, the image and text are placed straight at their resting positions:
    // image x and text y are set to 0.
    if (disableInAnimation)
    {
      // X座標を0.0fに
      Transform matePos = transform.Find("MateImage");
      matePos.localPosition = new Vector3(0.0f, matePos.localPosition.y, matePos.localPosition.z);

      // y座標を0.0fに
      Transform textPos = transform.Find("TextMessage");
      textPos.localPosition = new Vector3(textPos.localPosition.x, 0.0f, textPos.localPosition.z);
    }

    // mateGraphicState starts as normal, so a step that requests normal leaves the Image's
    // existing sprite in place.
    ChangeMateGraphic(tutorialContent.stepList[tutorialContent.currentIndex].mateGraphicState);

    // コメントを取得
    string comment = tutorialContent.stepList[tutorialContent.currentIndex].mateComment;

    // コメント音を取得
    mateSEPath = tutorialContent.stepList[tutorialContent.currentIndex].playSEPath;

    // コメント音を再生
    if (false == string.IsNullOrEmpty(mateSEPath))
    {
      SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(mateSEPath);
    }

    // 表示状態
    messageState = MessageState.outputting;

    // 表示速度
    messageSpeed = 1.0f;
    StartCoroutine(CommentDisplay(comment, messageText));
  }

  /// <summary>
  /// メッセージウィンドウ押下中
  /// </summary>
  public void OnClickDownMessage()
  {
    // A press while text is still typing only speeds it up, so advancing needs both a press and a
    // release after typing has finished.
    if (messageState == MessageState.finished)
    {
      // メッセージ表示完了の状態で押下したら次のステップへの遷移準備
      messageState = MessageState.trasitionReady;
    }
    else
    {
      // 表示中に押下したら、表示速度を速める
      messageSpeed = 0.1f;
    }
  }

  /// <summary>
  /// メッセージウィンドウ押下後
  /// </summary>
  public void OnClickUpMessage()
  {
    if (messageState == MessageState.trasitionReady)
    {
      // メッセージ表示完了の状態で押下したら次のステップへの遷移
      EnableBlockScreen(true);

      // 実行中のSEを停止
      SingletonMonoBehaviour<AudioManager>.Instance.StopSE(null);

      // 実行中のVoiceを停止
      SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null);

      // Input is blocked and audio stopped before nextStep so the current voice or tick does not
      // carry into the next step.
      tutorialContent.nextStep.Invoke();
    }
    else
    {
      // もとにもどす
      messageSpeed = 1.0f;
    }
  }

  // 一文字ずつ表示する
  IEnumerator CommentDisplay(string comment, Text dispArea)
  {
    char[] dispChara = comment.ToCharArray();

    dispArea.text = string.Empty;
    
    // After this 0.7 s pause, each character waits 0.1 s times messageSpeed, or 0.4 s after a
    // stepWord character, so "はい。" takes 0.7 + 0.1 + 0.1 + 0.4 = 1.3 s at normal speed.
    yield return new WaitForSeconds(0.7f);

    foreach (char addChara in dispChara)
    {
      dispArea.text += addChara;

      // The tick SE is restarted whenever it is no longer playing, giving a continuous sound while
      // characters appear.
      if (string.IsNullOrEmpty(mateSEPath)
        && !SingletonMonoBehaviour<AudioManager>.Instance.IsSEPlaying("SE/Tutorial/Tutorial_72_ProgressChara"))
      {
        // デフォルトの文章送りSEを再生
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Tutorial/Tutorial_72_ProgressChara");
      }

      if (stepWord.Contains(addChara))
      {
        if (string.IsNullOrEmpty(mateSEPath))
        {
          // デフォルトの文章送りSEを停止する
          SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/Tutorial/Tutorial_72_ProgressChara");
        }

        yield return new WaitForSeconds(0.4f * messageSpeed);

      }
      else
      {
        yield return new WaitForSeconds(0.1f * messageSpeed);
      }
    }

    if (string.IsNullOrEmpty(mateSEPath))
    {
      // デフォルトの文章送りSEを停止する
      SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/Tutorial/Tutorial_72_ProgressChara");
    }

    // メッセージ表示完了
    messageState = MessageState.finished;
  }

  /// <summary>
  /// メッセージ変更
  /// </summary>
  public void ChangeMessage(string msg)
  {
    // Resets state and speed the same way Start does, so the new text types at normal speed and
    // must finish before a click can advance.
    Text dispArea = transform.Find("TextMessage/MessageArea/Text").GetComponent<Text>();
    dispArea.text = string.Empty;

    // 表示状態
    messageState = MessageState.outputting;

    // 表示速度
    messageSpeed = 1.0f;

    // コメント音を取得
    mateSEPath = tutorialContent.stepList[tutorialContent.currentIndex].playSEPath;

    // コメント音を再生
    if (false == string.IsNullOrEmpty(mateSEPath))
    {
      SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(mateSEPath);
    }

    StartCoroutine(CommentDisplay(msg, dispArea));
  }

  /// <summary>
  /// メイトの画像を差し替え
  /// </summary>
  public void ChangeMateGraphic(MateGraphicState state)
  {
    Image mateGraphic = transform.Find("MateImage").GetComponent<Image>();
    // The sprite changes only on a new state; an index outside mateSprites keeps the old sprite
    // but still records the state.
    if (mateGraphicState != state)
    {
      int index = (int)state;
      if (index >= 0
          && index < mateSprites.Length)
      {
        mateGraphic.sprite = mateSprites[index];
      }

      mateGraphicState = state;
    }
  }

  /// <summary>
  /// 画面からいなくなるタイミングで破棄する
  /// </summary>
  public void ScreenOutEvent()
  {
    Debug.Log("TutorialMateScreen::ScreenOutEvent()");

    // Destroying the window's object also ends any CommentDisplay still running on it.
    Destroy(this.gameObject);
  }

  /// <summary>
  /// ターン中クリック防止用画面のオン・オフ
  /// </summary>
  public void EnableBlockScreen(bool enable)
  {
    Transform blockScreen = transform.Find("BlockScreen");
    blockScreen.gameObject.SetActive(enable);
  }

  /// <summary>
  /// ターン中黒クリア画面のオン・オフ
  /// </summary>
  public void EnableBlackScreen(bool enable)
  {
    // Only alpha changes, to 0.5 for half dimming or 0 for transparent, and the colour channels
    // are kept.
    Color color = transform.Find("BlackScreen").GetComponent<Image>().color;
    if (enable)
    {
      color.a = 0.5f;
    }
    else
    {
      color.a = 0.0f;
    }

    transform.Find("BlackScreen").GetComponent<Image>().color = color;
  }

  /// <summary>
  /// デバッグ用スキップボタン
  /// </summary>
  public void OnSkip()
  {

  }
}
