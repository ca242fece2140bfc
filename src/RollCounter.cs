/*
 * Shows a countdown as four digit images counting hundredths of a second, up to 9999, and runs it
 * per frame. Start loads ten digit sprites and finds each RollNumber image and its NextRollNumber
 * child; until then SetNumber and CountStart do nothing. CountStart runs countDown, which updates
 * changed digits each frame and plays cues at 15 and 10 s. At zero it clears the display and calls
 * the callback. CountStop and CountPause only set flags that countDown reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// カウントダウン描画クラス
/// </summary>
public class RollCounter : MonoBehaviour {

	//主にカウントに伸びて移動する場合の時間
	private const float COUNT_MOVE_TIME = 0.1f;
	private const float imageHeight = 59.0f;
	private Sprite[] numberImage;
	private string[] numberResource = 
	{
		"MultiTimer_0",
		"MultiTimer_1",
		"MultiTimer_2",
		"MultiTimer_3",
		"MultiTimer_4",
		"MultiTimer_5",
		"MultiTimer_6",
		"MultiTimer_7",
		"MultiTimer_8",
		"MultiTimer_9"
	};
	private	const int MAX_NUMBER = 4;
	private Image[] numbers;
	/// <summary>
	/// Each digit's child image shows the digit after the current one, with 9 wrapping to 0.
	/// </summary>
	private Image[] nextNumbers;
	/// <summary>
	/// True whenever no countdown is running. It gates CountStart and makes countDown exit at its
	/// next check.
	/// </summary>
	private bool enableStop = true;
	private float countTime;
	/// <summary>
	/// Last shown digit per position, index 0 being the hundredths, so that only changed digits are
	/// updated.
	/// </summary>
	private int[] beforeCount;
	private bool isInit;
	private bool enablePause;

	private System.Action timeupCallback;
	private Coroutine countCoroutine;

	// Use this for initialization
	void Start () {
		isInit = true;
		numbers = new Image[MAX_NUMBER];
		nextNumbers = new Image[MAX_NUMBER];
		numberImage = new Sprite[numberResource.Length];
		beforeCount = new int[MAX_NUMBER];
		for (int i = 0;i < numberResource.Length; i++) {
			numberImage [i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite ("UI_Bossphase", numberResource [i]);
		}
		for (int i = 0; i < MAX_NUMBER; i++) {
			numbers [i] = gameObject.transform.Find ("Numbers").Find ("RollNumber"+(i+1)).GetComponent<Image> ();
			nextNumbers [i] = gameObject.transform.Find ("Numbers").Find ("RollNumber"+(i+1)).Find ("NextRollNumber"+(i+1)).GetComponent<Image> ();
			numbers [i].sprite = numberImage [0];
			nextNumbers [i].sprite = numberImage [1];
		}
	}

	/// <summary>
	/// 表示するカウントを設定する
	/// </summary>
	/// <param name="num">Number.</param>
	public void SetNumber(float num) {
		if (!isInit) {
			return;
		}

		countTime = num;
		// Seconds become hundredths, least significant digit first. 20f gives 2000, so index 3
		// shows 2 and indices 0 to 2 show 0. Values of 100 s or more clamp to 9999.
		int newNum = (int)(num * 100.0f);
		if (newNum >= 10000) {
			newNum = 9999;
		}

		for (int i = 0; i < MAX_NUMBER; i++) {
			int nextCount = newNum%10;
			newNum = newNum/10;
			numbers [i].sprite = numberImage [nextCount];
			beforeCount [i] = nextCount;
			if (nextCount == 9) {
				nextNumbers [i].sprite = numberImage [0];
			} else {
				nextNumbers [i].sprite = numberImage [nextCount + 1];
				}
			//表示をリセット
			if (enableStop) {
				numbers [i].transform.localPosition = new Vector3 (numbers [i].transform.localPosition.x, 0);
			}
		}
	}
	
	/// <summary>
	/// カウント開始
	/// </summary>
	public void CountStart (System.Action callback) {	
		if (enableStop && isInit) {
			timeupCallback = callback;
			enablePause = false;
			enableStop = false;
			// Only reached after CountStop, so a coroutine still waiting for its stop check is
			// ended here before a new one starts.
			if (countCoroutine != null) {
				StopCoroutine (countCoroutine);
			}
			countCoroutine = StartCoroutine (countDown ());
		}
	}

	/// <summary>
	/// カウント停止
	/// </summary>
	public void CountStop () {
		enablePause = false;
		enableStop = true;
	}

	/// <summary>
	/// カウント一時停止
	/// </summary>
	public void CountPause (bool pause) {
		enablePause = pause;
	}

	/// <summary>
	/// カウントを20にリセット
	/// </summary>
	public void CountReset() {
		SetNumber (20f);
	}

	/// <summary>
	/// 各桁の数字をカウントダウンする
	/// </summary>
	private IEnumerator countDown () {
		bool flagCountDown15s = false;
		bool flagCountDown10s = false;

		while (countTime > 0.0f) {
			int newCount = (int)(countTime * 100.0f);
			if (newCount >= 10000) {
				newCount = 9999;
			}
			for (int i = 0; i < MAX_NUMBER; i++){
				int newNCount = newCount % 10;

				// While paused the coroutine holds here every frame without reducing countTime, so
				// the remaining time resumes unchanged.
				while (enablePause) {
					numbers [0].transform.localPosition = new Vector3 (numbers [0].transform.localPosition.x, (float)newNCount);					
					yield return null;
				}

				if (enableStop) {
					yield break;
				}

				if(beforeCount[i] != newNCount){
					// The hundredths digit changes almost every frame, so it swaps sprites
					// directly; higher digits animate through countMove.
					if (i == 0) {
						numbers [i].sprite = numberImage [newNCount];
						if (newNCount == 9) {
							nextNumbers [i].sprite = numberImage [0];
						} else {
							nextNumbers [i].sprite = numberImage [newNCount + 1];
						}
						if(enableStop){
							numbers[i].transform.localPosition = new Vector3 (numbers [i].transform.localPosition.x, (float)newNCount);
						} else {
							numbers [i].transform.localPosition = new Vector3 (numbers [i].transform.localPosition.x, -11.8f * (newNCount%5), 0);
						}
					} else {
						StartCoroutine (countMove (i, newNCount));
					}
				}
				beforeCount[i] = newNCount;
				newCount = newCount / 10;
			}
			countTime = countTime - Time.deltaTime;


			//15秒
			if (countTime < 15.0f && !flagCountDown15s) {
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_26_CountDown_Yellow", 1.0f);

				flagCountDown15s = true;
			}

			//10秒
			else if (countTime < 10.0f && !flagCountDown10s) {
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_27_CountDown_Green", 1.0f);
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_47_GameOver_Count", 1.0f);

				flagCountDown10s = true;
			}

			yield return null;
		}

		for (int i = 0; i < MAX_NUMBER; i++){
			numbers [i].sprite = numberImage [0];
			nextNumbers [i].sprite = numberImage [0];
			numbers[i].transform.localPosition = new Vector3 (numbers [i].transform.localPosition.x, 0, 0);
			enableStop = true;
		}
		countTime = 0.0f;
		// Runs only when time ran out; a stop through CountStop exits earlier without calling it.
		timeupCallback ();
	}

	/// <summary>
	/// 画像の移動描画コルーチン
	/// </summary>
	private IEnumerator countMove(int selectNum, int refreshNCount){
		float countTime = COUNT_MOVE_TIME;
		numbers [selectNum].transform.localPosition = new Vector3 (numbers [selectNum].transform.localPosition.x, 0, 0);
		while (countTime > 0.0f) {
			// Slides the digit from 0 to -59 over 0.1 s, then sets the new sprites and returns it
			// to 0. The local countTime is separate from the field.
			float distance = -imageHeight * (COUNT_MOVE_TIME-countTime) / COUNT_MOVE_TIME;
			numbers [selectNum].transform.localPosition = new Vector3 (numbers [selectNum].transform.localPosition.x,distance, 0);
			countTime -= Time.deltaTime;
			yield return null;
		}
		numbers [selectNum].sprite = numberImage [refreshNCount];
		if (refreshNCount == 9) {
			nextNumbers [selectNum].sprite = numberImage [0];
		} else {
			nextNumbers [selectNum].sprite = numberImage [refreshNCount + 1];
		}
		numbers [selectNum].transform.localPosition = new Vector3 (numbers [selectNum].transform.localPosition.x,0, 0);
	}
}
