/*
 * Plays a sequence of cut-in panels one after another, driven by a phase machine in Update.
 * PlayCutIn caches the images of every entry in cutInObjectList, hides each entry, gives all of
 * them the same character sprite and sets the phase to Ready. Each panel is then shown, steps
 * through frameImages and maskImages on a timer and plays its character animation. It then hands
 * over to the next panel through FinishEffect. After the last panel, all panels are hidden and
 * IsCutInPlaying turns false.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EvolutionCutInControl : MonoBehaviour
{
	private enum eCutInPhase			// カットインフェイズ
	{
		Invalid = 0,					// 無効
		Ready,							// 準備
		CutInAnimation,                 // カットインアニメーション
		CutInAnimationWait,             // カットインアニメーション終了待ち
		ImageAnimation,					// 絵のGIFアニメーション
		VoicePlaying,					// 演出再生中
		CutinFinished,                  // カットイン終了
	};
	[System.Serializable]
	public class CutInObject
	{
		[SerializeField] public GameObject		BaseObject;
		[SerializeField] public Image			FrameImage;
		[SerializeField] public GameObject		BackgroundObject;
		[SerializeField] public Image			MaskImage;
		[SerializeField] public Image			CharacterImage;
		[SerializeField] public Animation		CharacterAnimation;
	}
	[SerializeField] CutInObject[] cutInObjectList;				// カットインのオブジェクトリスト
	[SerializeField] Sprite[] frameImages;						// フレーム画像
	[SerializeField] Sprite[] maskImages;						// マスク画像
	[SerializeField] Sprite backGroundImage;					// 背景画像
	[SerializeField] float frameTime;							// GIFアニメーションを前のフレームまでの時間
	[SerializeField] Image fadeImage;                           // フェーズ間フェードイメージ

	// 変数
	private int currentFrameCount;								// 現在何枚目のフレームを再生中か
	private eCutInPhase cutInPhase;								// カットインフェイズ
	private Image[] frameImageList;								// フレーム格納するためのリスト
	private Image[] backgroundImage1List;						// 背景画像格納するためのリスト
	private Image[] backgroundImage2List;						// 背景画像格納するためのリスト
	private Image[] maskImageList;								// マスク画像格納するためのリスト
	private Image[] characterImageList;							// キャラクター画像を格納するためのリスト
	private float frameDelayTime;								// フレーム表示までの時間
	private bool isCutInPlaying;								// カットインアニメーション中か
	private int currentPlayCutInIndex;							// カットインリストのインデックス
	/// <summary>
	/// Keeps FinishEffect from being started again on every frame while it waits in the
	/// CutinFinished phase.
	/// </summary>
	private bool isProcessFinish;
    private float animationDuration;                             // キャラクターアニメーションの再生時間
    private const string animationName = "EvolutionCutInAnim";   // キャラクターアニメーションのアニメーション名

    public Image FadeImage { get { return fadeImage; } }
	public bool IsCutInPlaying { get { return isCutInPlaying; } }

	public void PlayCutIn(string imageID)
	{
		// The cache arrays are rebuilt on every call, sized to cutInObjectList.
		frameImageList = new Image[cutInObjectList.Length];
		backgroundImage1List = new Image[cutInObjectList.Length];
		backgroundImage2List = new Image[cutInObjectList.Length];
		maskImageList = new Image[cutInObjectList.Length];
		characterImageList = new Image[cutInObjectList.Length];
		for (int i = 0; i < cutInObjectList.Length; ++i)
		{
			InitializeCutIn(i);
			characterImageList[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(imageID);
		}

		currentPlayCutInIndex = 0;
		cutInPhase = eCutInPhase.Ready;
		isCutInPlaying = true;
	}

	private void InitializeCutIn(int index)
	{
		CutInObject cutInObject = cutInObjectList[index];
		// Holding the phase at Invalid keeps Update idle until PlayCutIn sets Ready once every
		// entry is set up.
		cutInPhase = eCutInPhase.Invalid;
		frameImageList[index] = cutInObject.FrameImage;
        backgroundImage1List[index] = cutInObject.BackgroundObject.transform.Find("Images/bgImage1").GetComponent<Image>();
        backgroundImage2List[index] = cutInObject.BackgroundObject.transform.Find("Images/bgImage2").GetComponent<Image>();
        maskImageList[index] = cutInObject.MaskImage;
		characterImageList[index] = cutInObject.CharacterImage;
		cutInObject.BaseObject.SetActive(false);
	}

	private void Update()
	{
		switch (cutInPhase)
		{
			case eCutInPhase.Ready:					InitializeGifFrame(currentPlayCutInIndex);	cutInPhase = eCutInPhase.CutInAnimation; break;
			case eCutInPhase.CutInAnimation:			cutInPhase = eCutInPhase.CutInAnimationWait;
                                                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_74_SkillCutin_After", 1, false);            break;
			// Stays in this phase until currentFrameCount reaches frameImages.Length. With 4
			// frames and a frameTime of 0.1, that takes about 0.4 seconds of accumulated frame
			// time.
			case eCutInPhase.CutInAnimationWait:		SetFrameData(currentPlayCutInIndex); if (frameImages.Length <= currentFrameCount) { cutInPhase = eCutInPhase.ImageAnimation; }	break;
			case eCutInPhase.ImageAnimation:			PlayCharaSlidAnim(currentPlayCutInIndex);	cutInPhase = eCutInPhase.CutinFinished;	break;
			case eCutInPhase.CutinFinished:			if (isProcessFinish == false) { StartCoroutine(FinishEffect()); }	break;
			case eCutInPhase.Invalid:																							break;
		}
	}

	// Gif初期化
	private void InitializeGifFrame(int index)
	{
		// 初期化
		currentFrameCount = 0;

		// 格納用
		CutInObject cutInObject = cutInObjectList[index];
		cutInObject.BaseObject.SetActive(true);

		// 背景設定
		backgroundImage1List[index].sprite = backGroundImage;
        backgroundImage2List[index].sprite = backGroundImage;

		// フレーム、マスク設定
		SetFrameData(index);

		// アニメーション
		Animation backgroundAnimation = cutInObject.BackgroundObject.GetComponent<Animation>();
		backgroundAnimation.Play();
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/ReleasePhase/ReleasePhase_74_CutIn_Skill", 1, false);
	}

	// Gifフレームデータ設定
	private void SetFrameData(int index)
	{
		// Time accumulates across calls, and the count advances by at most one per call however
		// long the frame was. frameDelayTime is reset to zero on each advance.
		frameDelayTime += Time.deltaTime;
		if (frameTime <= frameDelayTime)
		{
			currentFrameCount++;
			frameDelayTime = 0.0f;
		}

		// Once the count passes the last frame, the sprites are left as they are. maskImages is
		// indexed with the same count as frameImages.
		if (frameImages.Length > currentFrameCount)
		{
            // フレーム切り替え
            frameImageList[index].sprite = frameImages[currentFrameCount];
            maskImageList[index].sprite = maskImages[currentFrameCount];
		}
	}
	
	// スライドイン
	private void PlayCharaSlidAnim(int index)
	{
		// 格納用
		CutInObject cutInObject = cutInObjectList[index];

		// アニメーション設定
		Animation objectAnimation = cutInObject.CharacterAnimation;
		// animationDuration changes only when a clip with that name exists; otherwise it keeps its
		// previous value, which starts at zero.
		if (null != objectAnimation[animationName])
		{
			animationDuration = objectAnimation[animationName].length;
		}
		objectAnimation.Play();
	}

	private IEnumerator FinishEffect()
	{
		isProcessFinish = true;

        // Every panel but the last moves on after 0.1 seconds. The last waits for its character
        // animation plus 0.1 seconds, and then all panels are hidden and the flag clears.
        if (currentPlayCutInIndex < cutInObjectList.Length - 1)
        {
            yield return new WaitForSeconds(0.1f);
            currentPlayCutInIndex++;
            cutInPhase = eCutInPhase.Ready;
        }
        else
        {
            // アニメーション終了まで待つ
            yield return new WaitForSeconds(animationDuration);
			yield return new WaitForSeconds(0.1f);
			foreach (var d in cutInObjectList)
			{
				d.BaseObject.SetActive(false);
			}
			isCutInPlaying = false;
            cutInPhase = eCutInPhase.Invalid;
		}

		// Cleared at the end so that the next panel's CutinFinished phase can start FinishEffect
		// again.
		isProcessFinish = false;
	}
}
