/*
 * Plays two kinds of cut-in, a skill one and a mastery one, as a phase machine that Update steps
 * once per frame. PlayCutInSkill and PlayCutInMastery set up the images, name text and voice ID.
 * Coroutines and Update then move cutInPhase forward: frame sprites flip on a timer, an animation
 * plays, the character voice plays, and when the voice stops the phase becomes CutinFinished. That
 * step hides both cut-in objects and clears the flags. Both paths share currentFrameCount,
 * frameDelayTime, voiceID and isPlayingVoice, and IsCutInPlaying stays true from the Play call
 * until the finish step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カットインコントロールクラス
/// </summary>
public class CutInControl : MonoBehaviour
{
    [SerializeField]
    private GameObject skillCutInObject;            //　スキルカットインオブジェクト
    [SerializeField]
    private GameObject frameObject;                 //　コマオブジェクト
    [SerializeField]
    private GameObject backgroundObject;            //　背景オブジェクト
    [SerializeField]
    private GameObject maskObject;                  //　マスクオブジェクト
    [SerializeField]
    private GameObject characterObject;             //　キャラクターオブジェクト
    /// <summary>
    /// Indexed in step with maskImages by currentFrameCount, so maskImages needs at least as many
    /// entries as frameImages.
    /// </summary>
    [SerializeField]
    private Sprite[] frameImages;                   //　コマ画像リソースリスト
    [SerializeField]
    private Sprite[] maskImages;                    //　マスク画像リソースリスト
    [SerializeField]
    private Sprite backGroundImage;                 //　背景画像
    [SerializeField]
    private Text skillNameText;                     //　スキル名テキスト
    /// <summary>
    /// Seconds each frame sprite stays up before SetFrameData moves to the next one.
    /// </summary>
    [SerializeField]
    private float frameTime;                        //　コマのデフォルト表示時間
    [SerializeField]
    private GameObject masteryCutInObject;          //　マスタリーカットインオブジェクト
    [SerializeField]
    private GameObject masteryFrameObject;          //　マスタリーカットインコマオブジェクト
    [SerializeField]
    private GameObject masteryBackgroundObject;     //　マスタリーカットイン背景オブジェクト
    [SerializeField]
    private GameObject masteryMaskObject;           //　マスタリーカットインマスクオブジェクト
    [SerializeField]
    private GameObject masteryCharacterObject;      //　マスタリーカットインキャラクターオブジェクト
    /// <summary>
    /// Indexed in step with masteryMaskImages, so that array needs at least as many entries.
    /// </summary>
    [SerializeField]
    private Sprite[] masteryFrameImages;            //　マスタリーカットインコマ画像リソースリスト
    [SerializeField]
    private Sprite[] masteryMaskImages;             //　マスタリーカットインマスク画像リソースリスト
    [SerializeField]
    private Sprite masteryAddMaskImage;             //　マスタリーカットインマスク画像
    [SerializeField]
    private Animation masteryFrameBlinkAnim;        //　マスタリーカットインコマが表示完了後にループで再生、点滅するアニメーション
    [SerializeField]
    private Sprite masteryBackGroundImage;          //　マスタリーカットイン背景画像
    [SerializeField]
    private Text masteryNameText;                   //　マスタリー名テキスト
    [SerializeField]
    private float masteryFrameTime;                 //　マスタリーカットインコマのデフォルト表示時間
    [SerializeField]
    private MasteryCutinText masteryCutinText;      //　マスタリー説明文テキスト

    /// <summary>
    /// Shared by both cut-in paths. It is reset to 0 by each initializer and advanced by the frame
    /// timers.
    /// </summary>
    private int currentFrameCount;                  //　コマをめくった数
    private eCutInPhase cutInPhase;                 //　カットインフェーズ
    private Image frameImage;                       //　コマ画像
    private Image backgroundImage1;                 //　背景画像１
    private Image backgroundImage2;                 //　背景画像２
    private Image maskImage;                        //　マスク画像
    private Image characterImage;                   //　キャラクター画像
    private Image masteryFrameImage;                //　マスタリーカットインコマ画像
    private Image masteryBackgroundImage1;          //　マスタリーカットインコマ背景画像１
    private Image masteryBackgroundImage2;          //　マスタリーカットインコマ背景画像２
    private Image masteryMaskImage;                 //　マスタリーカットインコママスク画像
    private Image masteryCharacterImage;            //　マスタリーカットインキャラクター画像
    /// <summary>
    /// Accumulates deltaTime between frame flips and is set back to 0 on each flip.
    /// </summary>
    private float frameDelayTime;                   //　カットインコマが動く為の時間
    /// <summary>
    /// Set to true inside the voice coroutines before their first yield, so the VoicePlaying phases
    /// start the coroutine only once. It is cleared at CutinFinished so the next cut-in can play
    /// its voice.
    /// </summary>
    private bool isPlayingVoice;                    //　音声を再生中か？
    private string voiceID = string.Empty;          //　音声のIndex
    /// <summary>
    /// True from either Play call until the CutinFinished phase runs, so callers can wait on
    /// IsCutInPlaying.
    /// </summary>
    private bool isCutInPlaying;                    //　現在カットイン中か？

    public bool IsCutInPlaying
    {
        get { return isCutInPlaying; }
    }

    /// <summary>
    /// スキルカットインを再生する
    /// </summary>
    /// <param name="imageID">表示するキャラクターの画像ID</param>
    /// <param name="soundID">表示するキャラクターの音声ID</param>
    /// <param name="skillName">スキル名</param>
    public void PlayCutInSkill(string imageID, string soundID, string skillName)
    {
        //　初期化
        InitializeCutIn();
        //　画像の代入
        characterImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageID);
        //　スキル名の代入
        skillNameText.text = skillName;
        //　音声IDの代入
        voiceID = soundID;
        //　フェーズを変更
        cutInPhase = eCutInPhase.Ready;
        //　現在カットイン中か
        isCutInPlaying = true;
    }

    /// <summary>
    /// カットインを初期化する
    /// </summary>
    private void InitializeCutIn()
    {
        //　表示するコマ数を初期化
        currentFrameCount = 0;
        //　フェーズの初期化
        cutInPhase = eCutInPhase.Invalid;
        //　画像コンポネーネントを取得し、代入する
        frameImage = frameObject.GetComponent<Image>();
        backgroundImage1 = backgroundObject.transform.Find("Images/bgImage1").GetComponent<Image>();
        backgroundImage2 = backgroundObject.transform.Find("Images/bgImage2").GetComponent<Image>();
        maskImage = maskObject.GetComponent<Image>();
        // characterImage is resolved here, so PlayCutInSkill must call this initializer before it
        // assigns the sprite.
        characterImage = characterObject.transform.Find("CharaImage").GetComponent<Image>();
        //　カットインオブジェクトを非アクティブに
        skillCutInObject.SetActive(false);
    }

    /// <summary>
    /// カットインのスキル系データをコントロールする
    /// </summary>
    void Update()
    {
        switch (cutInPhase)
        {
            // Skill path: Ready, then CutInAnimation, CutInAnimationWait, ImageAnimation,
            // VoicePlaying and CutinFinished, with each step taking at least one frame.
            case eCutInPhase.Ready:

                //　画像の初期化
                InitializeGifFrame();
                //　アニメーションに移行
                cutInPhase = eCutInPhase.CutInAnimation;
                break;
            // Lasts exactly one frame and only plays the follow-up sound effect.
            case eCutInPhase.CutInAnimation:
                //　アニメーション待機に移行
                cutInPhase = eCutInPhase.CutInAnimationWait;
                //　カットイン後の音声を再生
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_74_SkillCutin_After", 1f, false);
                break;
            // Stays here every frame until the timer has moved currentFrameCount past the last
            // frame sprite. With frameTime 0.1 and about 0.033 s per frame, the count rises every
            // fourth frame.
            case eCutInPhase.CutInAnimationWait:

                //　コマのデータを取得、表示
                SetFrameData();

                //　一定数以上に達したら、段階を次に
                if (frameImages.Length <= currentFrameCount)
                {
                    cutInPhase = eCutInPhase.ImageAnimation;
                }
                break;
            case eCutInPhase.ImageAnimation:
                //　キャラが出てくるアニメーション
                PlayCharaSlidAnim();
                //　音声再生に移行
                cutInPhase = eCutInPhase.VoicePlaying;
                break;
            // After the coroutine starts, this phase does nothing more. The coroutine itself sets
            // CutinFinished when the voice stops.
            case eCutInPhase.VoicePlaying:
                //　音声再生中か
                if (!isPlayingVoice)
                {
                    //　音声待機のコルーチンを開始
                    StartCoroutine(PlayCutInVoice(voiceID));
                }
                break;
            // PlayCutInMastery sets this phase, but WaiteEffect calls InitializeCutInMastery
            // before its first yield, and that sets Invalid. So during the 1.5 s wait Update sees
            // Invalid until WaiteEffect sets MasteryCutInAnimation.
            case eCutInPhase.MasteryEffectWaite:
                // Animationイベントによって駆動する
                break;
            // Starts the mastery animation only if it is not already running, then moves on in the
            // same frame without waiting for it to end.
            case eCutInPhase.MasteryCutInAnimation:
                //　マスタリーカットインアニメーションが再生中でないかをチェック
                if (!masteryCutInObject.GetComponent<Animation>().isPlaying)
                {
                    //　アニメーション終了待機コルーチン
                    StartCoroutine(animetionMasteryCutIn(masteryCutInObject.GetComponent<Animation>()));
                }
                //　音声再生に移行
                cutInPhase = eCutInPhase.MasteryVoicePlaying;
                break;
            // Runs every frame: it keeps flipping mastery frames while the voice plays, and once
            // the last frame has passed it calls the blink animation each frame.
            case eCutInPhase.MasteryVoicePlaying:
                //　コマのデータを取得、表示
                SetMasteryFrameData();
                //　音声再生中か
                if (!isPlayingVoice)
                {
                    //　音声待機のコルーチンを開始
                    StartCoroutine(PlayMasteryCutInVoice(voiceID));
                }
                break;
            // Hides both cut-in objects whichever path ran, then parks the machine in Invalid
            // until the next Play call.
            case eCutInPhase.CutinFinished:
                //　演出終了
                skillCutInObject.SetActive(false);
                masteryCutInObject.SetActive(false);
                //　フラグを鎮めて、演出中ではなくす。
                isCutInPlaying = false;
                isPlayingVoice = false;
                //　演出ステップを、何も処理をしないように
                cutInPhase = eCutInPhase.Invalid;
                break;
            case eCutInPhase.Invalid:

                break;
        }
    }

    /// <summary>
    /// アニメーション終了を捕まえるコルーチン
    /// </summary>
    /// <param name="argsAnime">監視するアニメーション</param>
    /// <returns>コルーチン</returns>
    private IEnumerator animetionMasteryCutIn(Animation argsAnime)
    {
        // Play is called here, and the loop only yields until the animation stops; nothing runs
        // after it.
        argsAnime.Play();
        do
        {
            yield return null;
        } while (argsAnime.isPlaying);
    }

    /// <summary>
    /// ギフコマを初期化する
    /// </summary>
    private void InitializeGifFrame()
    {
        skillCutInObject.SetActive(true);
        backgroundImage1.sprite = backGroundImage;
        backgroundImage2.sprite = backGroundImage;
        // Shows the first frame at once, so the cut-in does not appear with an old sprite for a
        // frame.
        SetFrameData();
        Animation animation = backgroundObject.GetComponent<Animation>();
        animation.Play();
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/ReleasePhase/ReleasePhase_74_CutIn_Skill", 1f, false);

    }

    /// <summary>
    /// 使用する画像リソースと時間を設定し、
    /// フレームを変える処理を行う
    /// </summary>
    private void SetFrameData()
    {
        frameDelayTime += Time.deltaTime;
        // Advances at most one frame per call. A long deltaTime still moves the count by only 1,
        // and any extra time is dropped when the timer resets.
        if (frameTime <= frameDelayTime)
        {
            currentFrameCount++;
            frameDelayTime = 0;
        }
        // Once the count reaches the array length, no sprite is set. The last frame stays visible
        // while Update moves to ImageAnimation.
        if (frameImages.Length > currentFrameCount)
        {
            frameImage.sprite = frameImages[currentFrameCount];
            maskImage.sprite = maskImages[currentFrameCount];
        }
    }

    /// <summary>
    /// ボイスが再生中どうか取得し、フェーズの移動を担う
    /// </summary>
    /// <param name="id">ボイスのID</param>
    /// <returns></returns>
    private IEnumerator PlayCutInVoice(string id)
    {
        //　ボイス再生中フラグ
        isPlayingVoice = true;
        //　ボイス再生
        SingletonMonoBehaviour<AudioManager>.Instance.playCharactorVoice(voiceID);
        //　ボイスが再生中かを判定する
        while (SingletonMonoBehaviour<AudioManager>.Instance.IsCharactorVoicePlayingState())
        {
            // Polls the AudioManager each frame. The phase changes only after voice playback
            // reports it has stopped.
            yield return null;
        }
        //　演出終了
        cutInPhase = eCutInPhase.CutinFinished;
    }

    /// <summary>
    /// キャラがスライドして出てくるアニメーションを制御する
    /// </summary>
    private void PlayCharaSlidAnim()
    {
        Animation animation = characterObject.GetComponent<Animation>();
        animation.Play();
    }

    /// <summary>
    /// マスタリー演出のカットインを制御する
    /// </summary>
    /// <param name="imageID">表示するキャラクターの画像ID</param>
    /// <param name="soundID">表示するキャラクターの音声ID</param>
    /// <param name="masteryName">マスタリー名</param>
    public void PlayCutInMastery(string imageID, string soundID, string masteryName)
    {
        //　演出のステップを進める
        cutInPhase = eCutInPhase.MasteryEffectWaite;
        //　現在演出中か
        isCutInPlaying = true;
        //　説明文の代入
        masteryNameText.text = masteryName;
        //　演出開始
        StartCoroutine(WaiteEffect(imageID, soundID));
    }

    /// <summary>
    /// 演出専用のエフェクトを再生し、1.5秒後に演出を開始する
    /// </summary>
    /// <param name="imageID">表示するキャラクターの画像ID</param>
    /// <param name="soundID">表示するキャラクターの音声ID</param>
    public IEnumerator WaiteEffect(string imageID, string soundID)
    {
        //　カットインの初期化
        InitializeCutInMastery();
        //　画像のコンポネーネントの取得、代入
        masteryCharacterImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageID);
        //　音声のIDを代入
        voiceID = soundID;
        //　演出エフェクトのデータを読む
        Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("BossPhase/CutIn/MateryCutInEffect"), transform);
        //　1.5秒待つ
        yield return new WaitForSeconds(1.5f);
        //　演出の初期化
        InitializeMasteryGifFrame();
        //　ステップをカットインに移行
        cutInPhase = eCutInPhase.MasteryCutInAnimation;
    }

    /// <summary>
    /// ギフコマを初期化する
    /// </summary>
    private void InitializeMasteryGifFrame()
    {
        // Shows the first mastery frame; Update turns the rest while the voice plays, and after
        // the last one the blink loop plays.
        masteryCutInObject.SetActive(true);
        masteryBackgroundImage1.sprite = masteryBackGroundImage;
        masteryBackgroundImage2.sprite = masteryBackGroundImage;
        // The mastery background animation and sound effect begin together with the first frame.
        SetMasteryFrameData();
        Animation animation = masteryBackgroundObject.GetComponent<Animation>();
        animation.Play();
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_75_MasteryCutin", 1f, false);
    }

    /// <summary>
    /// カットインを初期化する
    /// </summary>
    private void InitializeCutInMastery()
    {
        //　表示するコマ数を初期化
        currentFrameCount = 0;
        //　フェーズの初期化
        cutInPhase = eCutInPhase.Invalid;
        //　画像コンポネーネントを取得し、代入する
        masteryFrameImage = masteryFrameObject.GetComponent<Image>();
        masteryBackgroundImage1 = masteryBackgroundObject.transform.Find("Images/bgImage1").GetComponent<Image>();
        masteryBackgroundImage2 = masteryBackgroundObject.transform.Find("Images/bgImage2").GetComponent<Image>();
        masteryMaskImage = masteryMaskObject.GetComponent<Image>();
        // These lookups must run before WaiteEffect assigns masteryCharacterImage.sprite, which is
        // why WaiteEffect calls this initializer first.
        masteryCharacterImage = masteryCharacterObject.transform.Find("CharaImage").GetComponent<Image>();
        //　カットインオブジェクトを非アクティブに
        masteryCutInObject.SetActive(false);
    }

    /// <summary>
    /// 使用する画像リソースと時間を設定し、
    /// フレームを変える処理を行う
    /// </summary>
    private void SetMasteryFrameData()
    {
        frameDelayTime += Time.deltaTime;
        if (masteryFrameTime <= frameDelayTime)
        {
            currentFrameCount++;
            frameDelayTime = 0;
        }
        // Each in-range frame also asks masteryCutinText to show its text. After the last frame,
        // the blink loop takes over instead.
        if (masteryFrameImages.Length > currentFrameCount)
        {
            masteryFrameImage.sprite = masteryFrameImages[currentFrameCount];
            masteryMaskImage.sprite = masteryMaskImages[currentFrameCount];
            masteryCutinText.OnDispText();
        }
        else
        {
            masteryFrameBlinkAnim.Play();
        }
    }

    /// <summary>
    /// ボイスが再生中どうか取得し、フェーズの移動を担う
    /// </summary>
    /// <param name="id">ボイスのID</param>
    /// <returns></returns>
    private IEnumerator PlayMasteryCutInVoice(string id)
    {
        //　ボイス再生中フラグ
        isPlayingVoice = true;
        //　ボイス再生
        SingletonMonoBehaviour<AudioManager>.Instance.playCharactorVoice(voiceID);
        //　ボイスが再生中かを判定する
        while (SingletonMonoBehaviour<AudioManager>.Instance.IsCharactorVoicePlayingState())
        {
            // When the voice ends, the finish phase is set first and then the closing mastery
            // sound effect plays.
            yield return null;
        }
        //　演出終了
        cutInPhase = eCutInPhase.CutinFinished;
        //　音声再生
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_76_MasteryCutin_After", 1f, false);
    }

    /// <summary>
    /// キャラがスライドして出てくるアニメーションを制御する
    /// </summary>
    private void PlayMasteryCharaSlidAnim()
    {
        Animation animation = characterObject.GetComponent<Animation>();
        animation.Play();
    }
    
    /// <summary>
    /// 演出の段取りを管理するENUM
    /// </summary>
    enum eCutInPhase
    {
        /// <summary>
        /// The idle phase: Update does nothing. Both initializers set it, and the finish step
        /// returns to it.
        /// </summary>
        Invalid,
        Ready,                          //　表示前
        CutInAnimation,                 //　カットインアニメーション再生
        CutInAnimationWait,             //　カットインアニメーション終了待ち
        ImageAnimation,                 //　待機→画像のアニメション開始
        VoicePlaying,                   //　ボイス再生中
        MasteryEffectWaite,             //　マスタリー演出用エフェクト再生待ち
        MasteryCutInAnimation,          //　マスタリーカットインアニメーション再生
        MasteryVoicePlaying,            //　マスタリーボイス再生中
        CutinFinished                   //　終了
    }
}
