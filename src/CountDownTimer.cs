/*
 * Runs a two-digit countdown drawn with digit sprites and keeps it in step across Photon clients.
 * Awake loads the sprites and registers with a ReleasePhaseController found by tag. SetTimer fixes
 * the start value before StartTimer launches RunTimer, which lowers the time each frame, redraws
 * through UpdateCountText and calls OnTimeUp after reaching zero. On each whole-second change a
 * client sends its time to the master client, which keeps the lowest value and broadcasts it to
 * all clients.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CountDownTimer : Photon.PunBehaviour
{
	// TimerのImage.
	[SerializeField]
	private Image timerBGLeft;
	[SerializeField]
	private Image timerBGRight;
	[SerializeField]
	private Image timerImageLeft;
	[SerializeField]
	private Image timerImageRight;

	private Sprite[] numberImages;

	[System.NonSerialized]
	public ReleasePhaseController releasePhaseController;

	// タイマーの時間
	private float masterTime;
	private float currentTime;

	// タイマー進行中か
	private bool isCounting = false;
	// 制限時間なし
	private bool isNoTimeLimit = false;

	/// <summary>
	/// Set through EnableCountDown(false); RunTimer keeps looping but skips the decrement, so the
	/// display freezes.
	/// </summary>
	private bool stopCountDown = false;

	private Coroutine timerCoroutine;

	void Awake ()
	{
		isCounting = false;
		var cdbg = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite ("UI_ReleasePhase", "CountDownBG");
		timerBGLeft.sprite = cdbg;
		timerBGRight.sprite = cdbg;

		numberImages = new Sprite[10];
		for (int i = 0; i < numberImages.Length; i++) {
			numberImages [i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite ("UI_ReleasePhase", string.Format ("ReleasePhaseCount_{0}", i));
		}

		// An object tagged ReleasePhase with a ReleasePhaseController must exist when this
		// component wakes.
		releasePhaseController = GameObject.FindWithTag ("ReleasePhase").GetComponent<ReleasePhaseController> ();
		releasePhaseController.InitCountDownTimer (gameObject);
	}

	public float MasterTime {
		get { return masterTime; }
	}

	public void SetTimer (float time)
	{
		// ほぼ無限に。
		currentTime = time;
		// Zero means no limit: the display shows 99 and StartTimer returns without counting.
		if (time == 0) {
			currentTime = 99f;
			isNoTimeLimit = true;
		} else {
			isNoTimeLimit = false;
		}

		masterTime = currentTime;
		// Seeding both with the same ceiling (45.3 gives 46) means the UpdateCountText call below
		// sees no change and sends no RPC.
		oldTime = nowTime = Mathf.CeilToInt (currentTime);
		UpdateCountText ();
	}

	// カウントスタート.
	public void StartTimer ()
	{
		if (isNoTimeLimit) {
			return;
		}

		// isCounting is set in RunTimer's first step and cleared only by StopTimer, so repeated
		// calls start one coroutine.
		if (!isCounting) {
			timerCoroutine = StartCoroutine (RunTimer ());
		}
	}

	// カウントストップ.
	public void StopTimer ()
	{
		isCounting = false;
		if (null != timerCoroutine) {
			StopCoroutine (timerCoroutine);
		}
	}

	public void ReStartTimer (int time)
	{
		currentTime = time;
		masterTime = currentTime;
	}

	// カウントルーチン.
	private IEnumerator RunTimer ()
	{
		isCounting = true;

		// 制限時間まで繰り返す
		while (true) {
			if (stopCountDown) {
				yield return null;
				continue;
			}
			currentTime -= Time.deltaTime;

			// At zero the display shows 00, waits 0.1 s, reports time-up once and ends the
			// coroutine.
			if (currentTime <= 0) {
				currentTime = 0;
				UpdateCountText ();
				yield return new WaitForSeconds (0.1f);
				releasePhaseController.OnTimeUp ();
				yield break;
			} else {
				UpdateCountText ();
				yield return null;
			}
		}
	}

	//秒数表示を更新.
	private int nowTime = -1;
	private int oldTime = -1;

	private enum eSEPhase
	{
		Thirty, Twenty, Ten, End,
	}

	private eSEPhase sePhase = eSEPhase.Thirty;

	void UpdateCountText ()
	{
		oldTime = nowTime;
		nowTime = Mathf.CeilToInt (currentTime);

		// Going from 30.4 (ceiling 31) to 29.9 (ceiling 30) counts as a change, so RPCs go out at
		// most once per displayed second and never at zero.
		if (nowTime > 0 && oldTime != nowTime) {
			photonView.RPC ("UpdateMasterCountTime", PhotonTargets.MasterClient, currentTime);

			if (PhotonNetwork.isMasterClient) {
				photonView.RPC ("UpdateCountTime", PhotonTargets.AllViaServer, masterTime);	
			}
		}

		timerImageLeft.sprite = GetNumberImage (nowTime / 10);
		timerImageRight.sprite = GetNumberImage (nowTime % 10);

		// sePhase only moves forward, letting each cue play at most once, in the order 30, 20, 10.
		switch (nowTime) {
		case 30:
			if (sePhase == eSEPhase.Thirty) {
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/ReleasePhase/ReleasePhase_18_CountDown30");
				sePhase = eSEPhase.Twenty;
			}
			break;

		case 20:
			if (sePhase == eSEPhase.Twenty) {
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/ReleasePhase/ReleasePhase_19_CountDown20");
				sePhase = eSEPhase.Ten;
			}
			break;

		case 10:
			if (sePhase == eSEPhase.Ten) {
				SingletonMonoBehaviour<AudioManager>.Instance.vibration ();
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("SE/ReleasePhase/ReleasePhase_20_CountDown10");
				sePhase = eSEPhase.End;
			}
			break;
		}
	}

	private Sprite GetNumberImage (int num)
	{
		Sprite ret = null;
		if (num < numberImages.Length) {
			ret = numberImages [num];
		} else {
			ret = numberImages [numberImages.Length - 1];
		}

		return ret;
	}

	public void EnableCountDown (bool enable)
	{
		stopCountDown = !enable;
	}

	[PunRPC]
	void UpdateMasterCountTime (float time)
	{
		// Times count down, so keeping the smallest reported value follows whichever client is
		// furthest along.
		if (masterTime > time) {
			masterTime = time;
		}
	}

	// カウント同期.
	[PunRPC]
	void UpdateCountTime (float time)
	{
		// Resetting both second markers to the master's ceiling stops the next UpdateCountText
		// from echoing an RPC unless the second changes again.
		currentTime = time;
		nowTime = oldTime = Mathf.CeilToInt (currentTime);
	}
}
