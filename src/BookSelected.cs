/*
 * Drives the gacha book-selection screen. Awake caches the three child books and enables their
 * buttons, and Start plays the gacha BGM, then after one second plays a voice chosen from the
 * highest potentialLevelId in the results. Tapping a book calls selectBook, which cuts that voice
 * and plays this object's Animation. An animation event then calls BookAnimationEnd, which
 * destroys the books and runs the TransitionButton on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**********************************************************************
 * Class Name    : BookSelected
 * 
 * Content       : ガチャ登場人物リストの画面
 * 
 * 表示作る
 * 
 *********************************************************************/

public class BookSelected : MonoBehaviour
{
	private const int bookNum = 3;	//本の数

	private GameObject booksMain;	//ガチャ単発10連分
	private Transform[] bookList;

	//-------------------------------------------------------------------------
	// Method
	//-------------------------------------------------------------------------

	//本の数覚える
	void Awake()
	{
		booksMain = gameObject;
		bookList = new Transform[bookNum];

		string bookRoute;

		// Children must be named Book1 to Book3. transform.Find returns null for a missing child,
		// so the GetComponent call below would then throw.
		for(int i = 0; i < bookNum; i++)
		{
			bookRoute = "Book" + (i + 1).ToString();
			bookList[i] = transform.Find(bookRoute);
			bookList[i].GetComponent<Button>().interactable = true;
		}
	}

	void Start()
	{
		StartCoroutine(levelVoice());
	}

	//ガチャの演出に使用するボイスを鳴らす。
	//星5以上が出た場合、約半分の確率でセリフを変えて鳴らす
	private IEnumerator levelVoice()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM/Gacha", true, 0.3f, 0.3f);
		yield return new WaitForSeconds(1);

		int level = 0;
		// rand runs from 0 to 99, so the rand > 50 test below passes for 49 of the 100 values.
		int rand = UnityEngine.Random.Range(0, 100);

		GachaChara[] gachaChara = SingletonMonoBehaviour<DataContainer>.Instance.gachaData.gachaCharaList;

		for(int i = 0; i < gachaChara.Length; i++)
			if(level < gachaChara[i].potentialLevelId)
				level = gachaChara[i].potentialLevelId;

		// Reset first so a value from an earlier draw does not carry over. Only the level 6 branch
		// sets it to true.
		SingletonMonoBehaviour<DataContainer>.Instance.gachaTransitionData.rareVoiceRoot = false;

		if(level >= 5 && rand > 50)
		{
			if(level >= 6)
				SingletonMonoBehaviour<DataContainer>.Instance.gachaTransitionData.rareVoiceRoot = true;

			SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("VOICE/Meito_na5", 1f, false);
		}
		else
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("VOICE/Meito_na4", 1f, false);
	}


	/// <summary>
	///  ガチャの本をタップして開く時のアニメーションを再生
	///  本がタップされた時に、ボイスも停止
	/// </summary>
	public void selectBook()
	{
		// Both voices are stopped when either is playing, because levelVoice may have started
		// either one.
		if(SingletonMonoBehaviour<AudioManager>.Instance.IsSEPlaying("VOICE/Meito_na4") ||
			SingletonMonoBehaviour<AudioManager>.Instance.IsSEPlaying("VOICE/Meito_na5"))
		{
			SingletonMonoBehaviour<AudioManager>.Instance.StopSE("VOICE/Meito_na4");
			SingletonMonoBehaviour<AudioManager>.Instance.StopSE("VOICE/Meito_na5");
		}

		booksMain.GetComponent<Animation>().Play();
	}

	/// <summary>
	/// ガチャの本をタップして開く時のアニメーションが終了したら画面遷移
	/// </summary>
	//AnimationEventに設定
	public void BookAnimationEnd()
	{
		booksMain.GetComponent<Animation>().Play();

		for(int i = 0; i < bookNum; i++)
			Destroy(bookList[i].gameObject);

		gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
