/*
 * Shows the gacha results after the pull movie. Start fades out a white screen, registers
 * RestartListDisp as charaListBack and starts GetCharacterDisp, keeping its enumerator in
 * charaListDispProc. For each card at level 5 or more, or flagged isFirst, the coroutine opens the
 * CharacterStatus screen and stops itself. Coming back calls charaListBack, which resumes the same
 * enumerator. When all cards are placed, highlighted cards get animation state 2 and the buttons
 * become interactable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**********************************************************************
 * Class Name    : GachaCharaListDisp
 * 
 **********************************************************************/
public class GachaCharaListDisp : MonoBehaviour
{
	// リソース
	private const string prefabPath = "SamplePanels/Main/Gacha/Window/GetCharacters";
	private const string charaPath = "AlignmentPanel/CharaList";
	private const string charaPath2 = "AlignmentPanel/CharaListSingle";
	private const string backButtonPath = "AlignmentPanel/BackButton";
	private const string gotoTopButtonPath = "gotoTopButton";
	private const float blankSpace = 100;		// 右と左のスペース
	private float waitTime = 0.5f;				// キャラ一マイ処ごとの描画間隔
	private float delayTime = 0.7f;				// キャラ描画終わった後にボイス演出が出てくるまでの遅延

	private Vector2[] charaPost;				// キャラのモデル出力する座標
	private GameObject[] charaObject;			// 生成したキャラオブジェクトを格納

	private bool[] brilliantIndex;		//キラキラ演出
	private DataContainer dataContainer;
	private IEnumerator charaListDispProc;		// キャラリスト描画コルーチン

	private int charaNum;									// ガチャで出したキャラの数
	/// <summary>
	/// Maps result order to slot names under CharaList: result 0 goes to "Index:3", result 8 to
	/// "Index:11" and result 9 to "Index:1".
	/// </summary>
	private int[] indexArray = new int[10] { 3, 4, 5, 6, 7, 8, 9, 10, 11, 1 };	// インデックス

	[SerializeField] Animation transAnim;
	[SerializeField] string singleMovieFilePath;	// 単発ガチャ用ムービーファイルパス
	[SerializeField] string tenMovieFilePath;		// 10連ガチャ用ムービーファイルパス
	[SerializeField] private GameObject whiteScreen;
	[SerializeField] private GameObject topButton;


	//-------------------------------------------------------------------------
	// Method
	//-------------------------------------------------------------------------
	private IEnumerator Start()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		SingletonMonoBehaviour<AudioManager>.Instance.StopBGM(0f);
		// After this frame charaNum is read from the result list. It must be set before
		// PlayFullScreenMovie, which picks the movie file by it.
		yield return null;

		// 結果を表示するキャラ数を取得
		charaNum = dataContainer.gachaData.gachaCharaList.Length;

		// 画面が表示されたら開始する
		yield return StartCoroutine(PlayFullScreenMovie());

		// ムービー再生後同じ親ないの全体パネルを指定し
		transform.Find(backButtonPath).GetComponent<TransitionButton>().ClosePopup = transform.parent.gameObject;

		yield return null;
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM/Gacha", true, 0.3f, 0.3f);
		yield return null;

		Image whiteImage = whiteScreen.GetComponent<Image>();
		whiteImage.color = Color.white;
		// Fades the white overlay's alpha from 1 down to 0 at 0.5 per second, so the fade lasts
		// about two seconds, then hides the overlay.
		float prog = 1;
		while (prog >= 0)
		{
			prog -= Time.deltaTime * 0.5f;
			whiteImage.color = new Color(1, 1, 1, prog);
			yield return null;
		}
		whiteScreen.SetActive(false);

		dataContainer.gachaTransitionData.charaListBack = RestartListDisp;

		// キャラ結果画面表示関連の配列化
		charaPost = new Vector2[charaNum];
		charaObject = new GameObject[charaNum];
		brilliantIndex = new bool[charaNum];

		for(int i = 0; i < charaNum; i++)
			brilliantIndex[i] = false;

		if(10 <= dataContainer.gachaData.gachaCharaList.Length)
			SortCharacterList();

		//一番高いレベルの結果を最後に表示
		charaListDispProc = GetCharacterDisp();
		// Stored in a field so that GetCharacterDisp can stop it and RestartListDisp can start the
		// same enumerator again.
		StartCoroutine(charaListDispProc);
	}

	// 描画用コルーチン本体
	private IEnumerator GetCharacterDisp()
	{
		// 動画が終わってからすぐに演出に入ると落ちるので1秒遅らせて入る
		yield return new WaitForSeconds(1f);

		GameObject charaParent;

		// charaDispIndex is set on each pass, so GachaCharacterDisp, opened below, reads the card
		// currently being shown.
		for(int i = 0; i < charaNum; i++)
		{
			// 詳細画面へ引き継ぐデータ送信
			dataContainer.gachaTransitionData.charaDispIndex = i;

			//キャラ登録枠の位置が指定されるのを待機
			//待機方法アニメーション使ってますが・・・
			if(charaNum == 1)
			{
				// A single result sits at the origin of CharaListSingle. Otherwise each card is
				// parented to its slot from indexArray and placed at charaPost[i].
				charaParent = transform.Find(charaPath2).gameObject;
				charaObject[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(
					prefabPath, new Vector3(0f, 0f, 0f), Quaternion.identity);
				charaObject[i].transform.SetParent(charaParent.transform, false);
				charaObject[i].transform.localPosition = new Vector3(0, 0, 0);
			}
			else
			{
				charaParent = transform.Find(charaPath + "/Index:" + indexArray[i]).gameObject;
				charaObject[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(
					prefabPath, new Vector3(0f, 0f, 0f), Quaternion.identity);
				charaObject[i].transform.SetParent(charaParent.transform, false);
				charaObject[i].transform.localPosition = charaPost[i];
			}
			// オブジェクトの初期化
			charaObject[i].gameObject.name = "Character:" + i;
			charaObject[i].transform.Find("BackGround/DebugID").GetComponent<Text>().text = dataContainer.gachaData.gachaCharaList[i].id.ToString();
			charaObject[i].transform.Find("BackGround/Name/Text").GetComponent<Text>().text = dataContainer.gachaData.gachaCharaList[i].characterName;
			charaObject[i].transform.Find("BackGround/Job/Image").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.gachaData.gachaCharaList[i].jobImage1);
			charaObject[i].transform.Find("BackGround/Job/Text").GetComponent<Text>().text = dataContainer.gachaData.gachaCharaList[i].jobName;
			charaObject[i].transform.Find("BackGround/ImageMask/Image").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.gachaData.gachaCharaList[i].image2);
			// Scale starts at zero and the Animator's CharaListDisp value 1 takes over from there.
			// Value 2 is set later, only for highlighted cards.
			charaObject[i].transform.localScale = new Vector2(0, 0); // 初期化
																	 // アニメーション切り替えを記述
			charaObject[i].GetComponent<Animator>().SetInteger("CharaListDisp", 1);

			// A card is highlighted when potentialLevelId is 5 or more, or isFirst is true. For
			// example, level 4 with isFirst false gets neither the detail screen nor the
			// highlight.
			yield return new WaitForSeconds(waitTime);

			//☆3以下なら最初に取ったキャラだけ演出
			if((5 <= dataContainer.gachaData.gachaCharaList[i].potentialLevelId) || dataContainer.gachaData.gachaCharaList[i].isFirst)
			{
				brilliantIndex[i] = true;
				Debug.Log("GachaCharaListDisp::GetCharacterDisp Get brilliant Chara  index : " + i);

				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Gacha/Gacha_52_DisplayCharacter", 1f, false);

				transform.Find("TransitionAction/CharacterStatus").GetComponent<TransitionButton>().DoTransition();
				// Stops this coroutine from inside itself after opening the detail screen.
				// Execution continues at the next yield only when RestartListDisp starts the
				// stored enumerator again.
				StopCoroutine(charaListDispProc);

				yield return null;
				// Runs after resuming: stops any sound effect, then waits delayTime before the
				// next card.
				SingletonMonoBehaviour<AudioManager>.Instance.StopSE(null);

				yield return new WaitForSeconds(delayTime);
			}
		}

		BrilliantCharacter();
		OnTouchEnable();
	}

	/// <summary>
	/// 演出対象のキャラに、キラキラ演出を追加
	/// </summary>
	private void BrilliantCharacter()
	{
		for(int i = 0; i < charaNum; i++)
			if(brilliantIndex[i])
				charaObject[i].GetComponent<Animator>().SetInteger("CharaListDisp", 2);
	}

	private void OnTouchEnable()
	{
		// The card buttons and the top and back buttons become interactable only here, after the
		// display loop has finished.
		for(int i = 0; i < charaNum; i++)
			charaObject[i].transform.Find("Button").GetComponent<Button>().interactable = true;

		transform.Find(gotoTopButtonPath).GetComponent<Button>().interactable = true;
		transform.Find(backButtonPath).GetComponent<Button>().interactable = true;
	}

	/// <summary>
	/// 詳細画面から帰って来たときに呼ばれる
	/// </summary>
	public void RestartListDisp()
	{
		StartCoroutine(charaListDispProc);
	}

	/// <summary>
	/// Start時に実行し、結果リストの最後に結果で星が一番高いガチャキャラを入れる
	/// </summary>
	private void SortCharacterList()
	{
		// temp refers to the same array as gachaCharaList, so the reorder happens in place in
		// DataContainer.
		GachaChara[] temp = dataContainer.gachaData.gachaCharaList;
		//結果配列を入れる箱
		GachaChara tempCharaList;

		//星が一番高いガチャキャラがいるラインを探す
		//レアリティの値が大きいほど高いレアリティ
		int recordLevel = 0;
		int num = 0;

		// The strict < keeps the first index when levels tie. For example, levels [3,5,4,5] give
		// num 1; the rest shift left and the list ends as [3,4,5,5], with the former index 1 last.
		for(int i = 0; i < dataContainer.gachaData.gachaCharaList.Length; i++)
		{
			if(recordLevel < dataContainer.gachaData.gachaCharaList[i].potentialLevelId)
			{
				recordLevel = dataContainer.gachaData.gachaCharaList[i].potentialLevelId;
				num = i;
			}
		}

		//箱に結果を代入
		tempCharaList = dataContainer.gachaData.gachaCharaList[num];

		//入れ替え用の処理
		for(int i = num; i < temp.Length - 1; i++)
			temp[i] = temp[i + 1];

		//最後の配列に↑の返信場所に入れておいたものを代入
		temp[temp.Length - 1] = tempCharaList;
	}

	public void SetTopButtonActive(bool isShow)
	{
		topButton.SetActive(isShow);
	}

	private IEnumerator PlayFullScreenMovie()
	{
		yield return null;

		string path;
		// One result plays the single-pull movie; any other count plays the ten-pull movie.
		if(charaNum == 1)
		{
			path = singleMovieFilePath;
		}
		else
		{
			path = tenMovieFilePath;
		}
		Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
	}
}
