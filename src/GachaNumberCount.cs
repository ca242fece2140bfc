/*
 * Plays the three-digit rolling counter of a gacha draw. Start picks the final number from the
 * highest potential level among the drawn characters and builds two sprites per digit: the shown
 * digit and the one above it. CountStart eases the value toward three below the target over three
 * seconds, and LowSpeedCount then eases through the last steps over one second. CountEnd cuts the
 * fast roll short and stops three past wherever the counter was. When the stop is reached the
 * screen fades to black and the card list screen is loaded; the shared enableRoll flag keeps the
 * slow phase from starting twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GachaNumberCount : MonoBehaviour {

	private const float limitTime = 3f;	//ローリング開始からx秒
	private const float LowSpeedTime = 1f;
	private const int numberNumMax = 10;	//0～9
	private const int countNumMax = 3;		//0～999
	private const float numberInterval = 0f;	//数字と数字の隙間
	private const float numberImageWidth = 190;
	private const float numberImageHeight = 260;
	private float numberOffsetPosY = 0;

	private const string numberPath = "Performance/Counter/Numbers";
	private const string prefabPath = "SamplePanels/Main/Gacha/Popup/CountNumber";
	[SerializeField]
	private Sprite[] numberImage = null;						//数字の数
	private bool enableRoll;
	
	private GameObject[,] countNumList;							//スプライト本体と次の数字のスプライト
	private RectTransform numberTrans;
	private AudioSource playing; 

	private int[] nextNum;
	private float currentNumber;
	private float[] currentNumList;
	private const int lowSpeedCountNum = 3;
	public int rollDirection = 1;
	private int stopNumber = 200;
	/// <summary>
	/// Index 0 is the units digit on the right at x 190, and index 2 is the hundreds digit on the
	/// left at x -190, which fills the 570-wide counter.
	/// </summary>
	private float[] digitPosX = new float[] { 190, 0, -190 };
	/// <summary>
	/// Row potentialLevel-1 gives the range for that level; the upper bound is exclusive, so level
	/// 2 yields 300 to 399.
	/// </summary>
	private int[,] randomRangeNum = new int[,] { {200,300},{300,400},{400,500},{500,600},{600,777} };//ランダムの範囲
	private int[] highestPotentialNum = new int[] {111,222,333,444,555,666,777}; //神、神、神、神、神、神、神
	
	private GachaChara[] gachaChara;

	//フェードイン・アウト用
	[SerializeField]
	private GameObject fadeScreen;

	/// <summary>
	/// The per-digit arrays and the character list are set up in Awake so they already exist when
	/// Start builds the counter.
	/// </summary>
	void Awake () {
		nextNum = new int[countNumMax];
		currentNumList = new float[countNumMax];
		countNumList = new GameObject[countNumMax,2];
		numberTrans = transform.GetComponent<Transform> ().Find (numberPath).GetComponent<RectTransform>();

		gachaChara = SingletonMonoBehaviour<DataContainer>.Instance.gachaData.gachaCharaList;
	}

	void Start () {
		SetStopNum ();							//抽選結果格納
		Debug.Log ("GachaNumberCount::Start() StopNum = " + stopNumber);
		Initialize();
	}

	//抽選結果を数字にする
	void SetStopNum()
	{
		// The search starts at 1, so an empty character list uses the first range, 200 to 299.
		int potentialLevel = 1;

		//Gacha_Chara[余分]の最大潜在値を探す
		foreach (GachaChara charas in gachaChara) {
			if(potentialLevel < charas.potentialLevelId)
				potentialLevel = charas.potentialLevelId;
		}

		// Level 6 picks one of the seven repdigits, since Random.Range(0, 7) returns 0 to 6.
		if (potentialLevel == 6) {
			stopNumber = highestPotentialNum [Random.Range (0, 7)];
		} else {
			int randStopNumberStart = 0;
			int randStopNumberEnd = 0;

			bool loopEndFlag = false;
			while(!loopEndFlag)
			{
				//ゾロ目対策
				loopEndFlag = true;

				randStopNumberStart = randomRangeNum[potentialLevel-1,0];
				randStopNumberEnd = randomRangeNum[potentialLevel-1,1];

				stopNumber = Random.Range(randStopNumberStart, randStopNumberEnd);

				// The loop draws again whenever the result equals a repdigit, for example 222 in
				// the 200 to 299 range, so those numbers only appear at level 6.
				for(int i=0; i < highestPotentialNum.Length; i++)
				{
					if(highestPotentialNum[i] == stopNumber)
						loopEndFlag = false;
				}
			}
		}
	}

	void Initialize () {

		transform.Find ("Performance").Find ("Book").GetComponent<Button> ().interactable = true;

		Transform myParent = transform.Find(numberPath);
		// With rollDirection 1 the next digit sits 260 above the current one; with -1 it sits 260
		// below.
		numberOffsetPosY = numberImageHeight * rollDirection;

		Vector2 sizeDelta = new Vector2 (570, numberImageHeight);//カウンターの大きさ
		numberTrans.sizeDelta = sizeDelta;

		// Set RollNumber
		for (int i=0; i < countNumMax; i++) {
			countNumList[i,0] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab (prefabPath, new Vector3 (0, 0, 0), Quaternion.identity);
			countNumList[i,1] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab (prefabPath, new Vector3 (0, numberOffsetPosY, 0), Quaternion.identity);
			
			countNumList[i,0].transform.SetParent(myParent,false);
			countNumList[i,1].transform.SetParent(myParent,false);
			
			countNumList[i,0].transform.Find("Image").GetComponent<Image>().sprite = numberImage[0];
			countNumList[i,1].transform.Find("Image").GetComponent<Image>().sprite = numberImage[1];
			nextNum[i] = 1;
			
			countNumList[i,0].transform.localPosition = new Vector3(digitPosX[i], 0, 0);
			countNumList[i,1].transform.localPosition = new Vector3(digitPosX[i], numberOffsetPosY, 0);
			currentNumList[i] = 0;
		}
		
		currentNumber = 0;
		enableRoll = true;
		StartCoroutine(levelVoice());
	}

	//レアな彼女が来た時のボイスを読み込む
	IEnumerator levelVoice()
	{
		yield return new WaitForSeconds(0.7f);
		int rand = Random.Range (0,100);
		// rand > 60 holds for 61 to 99, so when rareVoiceRoot is set the first clip plays about 39
		// times in 100.
		if (SingletonMonoBehaviour<DataContainer> .Instance.gachaTransitionData.rareVoiceRoot && rand > 60) {
			playing = SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("VOICE/Meito_na7");
		}else{
			playing = SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("VOICE/Meito_na6");
		}

		transform.Find ("Performance").Find ("Book").GetComponent<Button> ().interactable = true;
	}

	public void CountStart () {
		if (enableRoll) {
			StartCoroutine (CountRollStart ());
		}
	}
	public void CountEnd () {
		if (enableRoll) {
			enableRoll = false;
			StopCoroutine (CountRollStart ());
			StartCoroutine (LowSpeedCount ());
		}
	}

	private IEnumerator CountRollStart () {
		float currentTime = 0;
		// The fast phase stops three short of the target, leaving the last three steps to the slow
		// phase.
		float highSpeedNum = stopNumber - lowSpeedCountNum;

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/Gacha/Gacha_50_Counter");
		while (enableRoll) {
			currentTime += Time.deltaTime;
			// currentTime is clamped so the progress passed to getCurrentNum never exceeds 1.
			if (limitTime < currentTime) {
				currentTime = limitTime;
			}
			
			currentNumber = getCurrentNum (currentTime/(limitTime), 0, highSpeedNum);
			setCounterDisp ();
			
			if (currentNumber >= highSpeedNum) {
				break;
			}
			
			yield return null;
		}
		
		// If CountEnd already cleared enableRoll, it has started the slow phase itself, so the
		// slow phase is not started again here.
		if(enableRoll){
			StartCoroutine (LowSpeedCount());
		}
	}

	//速度計算
	private float getCurrentNum (float progressRate, float firstNum, float lastNum) {
		float currentNum = 0;
		
		Vector2 fromPos = new Vector2(0, lastNum);
		Vector2 toPos = new Vector2(0, firstNum);
		
		fromPos.x = progressRate;
		toPos.y = (lastNum - firstNum) * progressRate + firstNum;
		
		currentNum = Vector2.Lerp(toPos, fromPos, progressRate).y;
		return currentNum;
	}

	//表示の数字処理
	private void setCounterDisp () {
		// Splits the value into digits and keeps the fraction on the units: 147.75 gives hundreds
		// 1, tens 4 and units 7.75.
		currentNumList[2] = (int)(currentNumber/100);
		currentNumList[1] = (int)(currentNumber/10%10);
		currentNumList[0] = (currentNumber%10);

		// While the units pass from 9 to 10, their fraction is added to the tens so both digits
		// roll together: 149.5 gives tens 4.5.
		if(currentNumList[0] > (numberNumMax - 1))
		{
			currentNumList[1] += currentNumList[0] %1;
		}

		if(currentNumList[1] > (numberNumMax - 1))
		{
			currentNumList[2] += currentNumList[1] %1;
		}

		for (int i=0; i < countNumMax; i++) {
			
			// The integer part picks the sprite, and the digit above it wraps from 9 back to 0.
			int currentNumberTemp = ((int)(currentNumList[i]/1));
			int nextNumberTemp = 0;				// 今ローリングする数字の１つ上の数字
			if((currentNumberTemp + 1) >= numberNumMax)
			{
				nextNumberTemp = 0;
			}else
			{
				nextNumberTemp = currentNumberTemp +1 ;// 今ローリングする数字の１つ上の数字
			}

			countNumList[i,0].transform.Find("Image").GetComponent<Image>().sprite = numberImage[currentNumberTemp];
			countNumList[i,1].transform.Find("Image").GetComponent<Image>().sprite = numberImage[nextNumberTemp];
			
			// The fraction times 260 slides both sprites down, so units of 7.75 move them by 195.
			// Offsets of 1 or less snap them back to the rest positions.
			float currentNumberDecimal=(currentNumList[i]%1);	//小数点を抜き出し
			currentNumberDecimal *= numberImageHeight;			// 画像のサイズ分かける
			
			if (currentNumberDecimal <= 1){
				countNumList[i,0].transform.localPosition = new Vector3 (digitPosX[i], 0, 0);
				countNumList[i,1].transform.localPosition = new Vector3 (digitPosX[i], numberOffsetPosY, 0);
			}
			else {
				countNumList[i,0].transform.localPosition = new Vector3(digitPosX[i], -currentNumberDecimal, 0);
				countNumList[i,1].transform.localPosition = new Vector3(digitPosX[i], numberOffsetPosY - currentNumberDecimal, 0);
			}
		}
	}
	
	private IEnumerator LowSpeedCount () {
		
		float currentTime = 0;
		float startNum = currentNumber;
		// Only when CountEnd cleared enableRoll is the target replaced by three past the current
		// value; 123.4 then stops at 126.
		if (!enableRoll) {
			stopNumber = (int)currentNumber + lowSpeedCountNum;
		}
		enableRoll = false;
		
		while (true) {
			currentTime += Time.deltaTime;
			if (LowSpeedTime < currentTime) {
				currentTime = limitTime;
			}
			
			// Eases from the point where the fast phase ended to stopNumber, and the value is
			// clamped so it cannot pass the stop.
			currentNumber = getCurrentNum (currentTime/LowSpeedTime, startNum, stopNumber);
			if (stopNumber < currentNumber) {
				currentNumber = stopNumber;
			}
			setCounterDisp ();
			
			if (stopNumber <= currentNumber) {
				// The final number stays on screen for half a second before the fade begins.
				yield return new WaitForSeconds (0.5f);
				SingletonMonoBehaviour<AudioManager>.Instance.StopSE ("SE/Gacha/Gacha_50_Counter");

				//ガチャ確定演出を再生
				StartCoroutine(FadeOutScreen());

				yield break;
			}
			
			yield return null;
		}
	}

	//次の画面（カード表示画面）にフェイドアウトで移行する
	private IEnumerator FadeOutScreen()
	{
		fadeScreen.SetActive (true);

		Image fadeColor = fadeScreen.GetComponent<Image> ();
		if(playing != null) {
			playing.Stop ();
		}

		// フェードスクリーンを徐々に黒くする
		float prog = 0f;
		while( prog <= 1f) {
			// Alpha rises by 0.5 per second, so the fade takes about two seconds.
			prog += Time.deltaTime * 0.5f;
			fadeColor.color = new Color (0,0,0,prog);
			yield return null;
		}

		// ガチャカード表示画面の準備

		GameObject loadScreen = SingletonMonoBehaviour<ResourceManager> .Instance.GetPrefab (GetComponent<TransitionButton> ().PathList [0]);
		loadScreen.transform.SetParent (transform, false);

		GameObject mainCanvas = GameObject.FindWithTag ("MainCanvas") as GameObject;
		// The counter is moved under PanelRoot/GachaBookSelect of the main canvas, and the new
		// screen moves with it as its child.
		transform.SetParent(mainCanvas.transform.Find("PanelRoot/" + "GachaBookSelect"), false);

		loadScreen.name = "GachaCharaList";
	}
}
