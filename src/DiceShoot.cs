/*
 * Handles slingshot-style dice throwing on the boss phase screen and the dice roll animation that
 * follows. Pointer events move a pull fulcrum relative to a rest point cached in Start. A release
 * below the pull threshold eases the fulcrum back and passes the pull distance to
 * BossPhase.ThrowDice, while a short pull cancels. If the player waits too long, a RollCounter
 * time limit throws automatically with distance 0. PlayDiceAnimation then spawns one dice prefab
 * per value and turns it to show that face, and a coroutine clears isDiceAnimation once every
 * Animator's clip has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiceShoot : MonoBehaviour
{
	[SerializeField]
	private GameObject diceShootTrigger;
	[SerializeField]
	private GameObject diceShootArea;
	[SerializeField]
	private BossPhase bossPhase;
	[SerializeField]
	private BattleEffectControl battleEffectControl;
	[SerializeField]
	private BattleControl battleControl;
	[SerializeField]
	private float limitSecond;
	[SerializeField]
	private RollCounter rollCounter;
	[SerializeField]
	private string createDicePathList;
	[System.NonSerialized]
	public bool isDiceAnimation = false;

	/// <summary>
	/// Playback speed applied to each dice Animator at the start of every roll; the speed buttons
	/// change it in steps of 0.05, so a change takes effect on the next roll.
	/// </summary>
	private float diceAnimationSpeed = 1.3f;	// サイコロアニメーションの再生速度.
	[SerializeField]
	private Vector3[] diceNumRatations;			// サイコロアニメーションの回転角度配置.
	[SerializeField]
	private float diceHorizonAngle;					// サイコロ同士ののズレの角度.

	[SerializeField]
	private GameObject limitCounterObj;

	private GameObject[] diceObjectList = null;

	/// <summary>
	/// World-space y thresholds: element 0 is compared with the pointer's y to decide whether a
	/// pull counts, and elements 1 and 2 set the animation bands in PlayDiceAnimation.
	/// </summary>
	private readonly float[] pullLengthThreshold = new [] { -4f, -6f, -8f };

	// 画面上でタップした所
	private Vector3 screenPoint = Vector3.zero;
	// ディスプレイ座標シフト量
	private Vector3 offset = Vector3.zero;

	// ドラッグフラグ
	private bool isDraging = false;
	// サイコロ発射可能フラグ（攻撃アニメーション終了まで発射が無い）
	private bool isDiceEnable;
	// マルチフラグ
	private bool isMultiQuest;

	/// <summary>
	/// Handle of the looping pull sound; it is non-null only while a pull is held past the
	/// threshold, and it is stopped on release, throw or cleanup.
	/// </summary>
	private AudioSource pullingEffectSound = null;

	// サイコロを投げたかフラグ
	[System.NonSerialized]
	public bool diceThrowFlag = false;

	private PullEffectControl pullEffectControl = null;
	/// <summary>
	/// Rest position of the pull effect, captured in Start; every pull and release is measured from
	/// it.
	/// </summary>
	private Vector3 default_diceTargetWorldPosition = Vector3.zero;

	public void PlayDiceAnimation(int throwChara, int[] diceNum, float pullLength)
	{
		if(diceNum == null || diceNum.Length == 0) return;
		// A first face of 0 is treated as no roll, so nothing is spawned.
		if(diceNum[0] == 0) return;
		
		// プロジェクタイル演出のタイプ.
		int animeType = 0;
		// Pull distance picks the animation type: with the rest point at y 0, a pull under 6 gives
		// type 3, 6 up to under 8 gives type 2, and 8 or more gives type 1.
		if(Mathf.Abs(this.pullLengthThreshold[1] - this.default_diceTargetWorldPosition.y) > pullLength) {
			animeType = 3;
		} else if(Mathf.Abs(this.pullLengthThreshold[1] - this.default_diceTargetWorldPosition.y) <= pullLength
		    && pullLength < Mathf.Abs(this.pullLengthThreshold[2] - this.default_diceTargetWorldPosition.y)) {
			animeType = 2;
		} else {
			animeType = 1;
		}

		isDiceAnimation = true;

		this.diceObjectList = new GameObject[diceNum.Length];
		Animator[] animes = new Animator[diceNum.Length];
		Material mat = null;
		Vector3 rotation_angle = Vector3.zero;

		// Faces are looked up as diceNumRatations[face - 1], so each face must lie between 1 and
		// the array length; the y angle is then randomized so a face doesn't always land the same
		// way.
		for (int cnt = 0; cnt < diceNum.Length; cnt++) {
			// ダイスオブジェクトをキャッシュから取得する.
			this.diceObjectList[cnt] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(this.createDicePathList);
            //ダイスオブジェクトのTransform位置をバトル画面の指定キャラの子階層にSetParentでセットする
            this.diceObjectList[cnt].transform.SetParent(battleEffectControl.diceField.transform.GetChild(throwChara), false);
			// 角度がズレるため横位置毎に角度の調整入れる.
			Quaternion rot = this.diceObjectList[cnt].transform.localRotation;
			// Spreads the dice symmetrically by adding an offset to the rotation's y component:
			// with three dice and an angle of 10, the offsets are -10, 0 and +10.
			rot.y += cnt * this.diceHorizonAngle - this.diceHorizonAngle * (diceNum.Length - 1) / 2;
			this.diceObjectList[cnt].transform.localRotation = rot;
			// ダイスにキャラの属性がないか判定.
			if("0" != this.battleControl.charaStatuses[throwChara].diceStatus.imageId2) {
				
				// An imageId2 of "0" means the character has no dice texture, so the prefab keeps
				// its default look.
				mat= this.diceObjectList[cnt].transform.Find("dice_001").GetComponent<Renderer>().material;
	            mat.mainTexture = SingletonMonoBehaviour<ResourceManager>.Instance.GetTexture(this.battleControl.charaStatuses[throwChara].diceStatus.imageId2);
			}
			// 出目の角度を取得.
			rotation_angle = diceNumRatations[diceNum[cnt]-1];
			// 出目を0～360度の間でランダムに回転.
			rotation_angle.y = Random.Range(0, 360);
			// ローカルの角度を適用.
			this.diceObjectList[cnt].transform.Find("joint1/joint2").localRotation = Quaternion.Euler(rotation_angle);
			// プレファブをアニメーションを制御する.
			animes[cnt] = this.diceObjectList[cnt].GetComponent<Animator>();
		}

		// 引っ張りサウンドを止める
		if(this.pullingEffectSound != null)
		{
			// The held pull sound is ended before the release sound plays.
			this.pullingEffectSound.Stop();
			this.pullingEffectSound = null;
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_31_PullEffect_Release", 1.0f, false);

		// コルーチンスタート.
		StartCoroutine(this.WaitDiceAnimationEnd(animes, animeType));
	}

	/// <summary>
	/// アニメーションコルーチン
	/// </summary>
	/// <returns>The dice animation end.</returns>
	/// <param name="animes">Animes.</param>
	private IEnumerator WaitDiceAnimationEnd(Animator[] animes, int animeType)   {
		int cnt = 0;

		bool endFlag = false;

		// Waits one frame after spawning before touching the Animators.
		yield return null;

		// シリアライズ値でアニメー速度を更新する
		for(cnt = 0; cnt < animes.Length; cnt++) {
			animes[cnt].speed = this.diceAnimationSpeed;
		}

		// アニメーションを再生する.
		for(cnt = 0; cnt < animes.Length; cnt++) {	
			animes[cnt].SetInteger("isStart", animeType);
		}
		// One more frame lets the Animators act on isStart before normalizedTime is polled.
		yield return null;

		// Checks layer 0 of each Animator every frame and clears isDiceAnimation only once all of
		// them report a normalizedTime of 1 or more.
		while (!endFlag) {
			// 終了フラグ
			endFlag = true;

			for(cnt = 0; cnt < animes.Length; cnt++) {
				// 現在のアニメーションのステートを取得する.
				AnimatorStateInfo animeState = animes[cnt].GetCurrentAnimatorStateInfo(0);
				if(animeState.normalizedTime < 1.0f)
				{
					endFlag = false;
				}
			}

			yield return null;
		}

		isDiceAnimation = false;
	}

	/// <summary>
	/// 生成したダイスを削除する
	/// </summary>
	public void DestoryDiceObjects() {
		if(this.pullingEffectSound != null)
		{
			this.pullingEffectSound.Stop();
			this.pullingEffectSound = null;
		}
		if (this.diceObjectList != null) {
			for (int cnt = 0; cnt < this.diceObjectList.Length; cnt++) {
				// Unity's null comparison also skips dice already destroyed, so a repeated call
				// leaves them alone.
				if(null != this.diceObjectList[cnt]) 
				{
					Destroy(this.diceObjectList[cnt]);
				}
			}
		}
	}

	public void StartLimitCountDown() {
		rollCounter.SetNumber(limitSecond);
		// LimitTimerOverAction runs when the count ends, and it does nothing if throwing has been
		// disabled since.
		rollCounter.CountStart(LimitTimerOverAction);
	}

	public void PauseLimitCountDown(bool pause) {
		rollCounter.CountPause(pause);
	}

	public void StopLimitCountDown() {
		rollCounter.CountStop();
	}

	public bool IsDiceEnable {
		get {
			return isDiceEnable;
		}
		set {
			isDiceEnable = value;
			// Disabling throws also stops the time limit, so a turn that ends early can't trigger
			// an automatic throw.
			if (!value) {
				//リミットオーバーカウント停止
				rollCounter.CountStop();
			}
		}
	}

	//制限時間経過時のアクション
	private void LimitTimerOverAction() {
		if (!isDiceEnable) {
			return;
		}

		//操作禁止発動
		bossPhaseUserOperationControler.staticInstance.setSystemUserOperationPause(true,false);

		//サイコロを投げる
		diceThrowFlag = true;
		// The automatic throw passes a pull distance of 0, and diceThrowFlag is true only around
		// this call.
		bossPhase.ThrowDice(0.0f);

		//サイコロ投擲エリアの機能を無効に
		isDiceEnable = false;
		
		//ドラッグ終了
		isDraging = false;
		
		//演出の表示を消す
		MoveObjectDelete();
		
		//サイコロを投げたフラグリセット
		diceThrowFlag = false;
	}

	//ターンが変わってカウンターリセット
	public void CountRollReset() {
		// Only multiplayer quests, as marked by EnableLimitCountDisp, reset the counter between
		// turns.
		if (isMultiQuest) {
			rollCounter.CountReset();
			rollCounter.CountStop();
		}
	}

	// Use this for initialization
	void Start () {
		isDraging = false;
		isDiceEnable = false;
		diceShootArea.SetActive(false);
		// Caches the pull effect's starting position as the rest point before any drag can happen.
		this.default_diceTargetWorldPosition = this.battleEffectControl.pullEffectObject.transform.position;
		this.pullEffectControl = this.battleEffectControl.pullEffectObject.GetComponent<PullEffectControl>();
	}
	
	/// <summary>
	/// Runs on every drag event. Once the pointer rises above the rest point, the pull is released.
	/// Otherwise MoveStart tries to begin, which succeeds only while throwing is enabled, no skill
	/// is running and it is the player's turn. While dragging, the fulcrum follows the pointer.
	/// </summary>
	public void Drag()
	{
		// 画面上の上限を越えているかチェック
		if(this.CheckUpperLimit())
		{
			// ドラッグ終了し、プロジェクタイル設定を反映しサイコロを投げる.
			this.MoveEnd();
		}
		else
		{
			// ドラッグ開始.
			this.MoveStart();
		}

		if(this.isDraging) {
			// ドラッグ中.
			this.MoveNow();
		}
	}

	/// <summary>
	/// サイコロ投擲エリアドラック終了処理
	/// </summary>
	public void EndDrag()
	{
		//ドラッグ終了
		this.MoveEnd();
	}

	public void PointerExit()
	{
		if(isDraging)
		{
			// ドラッグ監視してない対策.
			this.MoveEnd();
		}
	}

	public void PointerUp()
	{
		if(isDraging)
		{
			// ドラッグイベントに伴わないプロジェクタイルの未発射対策
			this.MoveEnd();
		}
	}

	/// <summary>
	/// 画面上部を越えて引っ張っているかチェック.
	/// </summary>
    private bool CheckUpperLimit()
    {
        // Converts the pointer to world space with the main camera and compares only y.
        if (Camera.main.ScreenToWorldPoint(Input.mousePosition).y > this.default_diceTargetWorldPosition.y)
        {
            return true;
        }
        return false;
	}

	/// <summary>
	/// サイコロ投げ開始
	/// </summary>
	private void MoveStart()
	{
		if(this.isDiceEnable == true && this.bossPhase.isSkillRunning == false && this.bossPhase.IsPlayerTurn == true) {
			isDraging = true;
			diceShootArea.SetActive(true);
		}
	}


    /// <summary>
    /// サイコロ投げている最中
    /// </summary>
    private void MoveNow()
	{
		// マウス座標変換
		Vector3 tmpVect3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector3 movePos = new Vector3(tmpVect3.x, tmpVect3.y, this.default_diceTargetWorldPosition.z);
		
		this.pullEffectControl.UpdateFulcrumPos(movePos);

		// タップした位置に物体を描画する
		if(this.pullLengthThreshold[0] > movePos.y)
		{
			// The sound starts once the pointer goes below threshold 0 (world y -4) and stops if
			// it comes back above.
			if(this.pullingEffectSound == null)
			{
				// 設定した引っ張りから再生.
				this.pullingEffectSound = SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_30_PullEffect_Pull", 1.0f, true);
			}
		}
		else
		{
			if(this.pullingEffectSound != null)
			{
				// 指定した引っ張りの状態から閾値を越えて指定した量未満なら再生を止める.
				this.pullingEffectSound.Stop();
				this.pullingEffectSound = null;
			}
		}
	}


    /// <summary>
    /// 弾いて飛ばす
    /// </summary>
    private void MoveEnd()
	{
		// Does nothing unless a pull is in progress, so all the release paths can call it.
		if(isDraging)
		{
			//ドラッグ終了
			Vector3 tmpVect3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3 movePos = new Vector3(tmpVect3.x, tmpVect3.y, this.default_diceTargetWorldPosition.z);

			// A release below y -4 throws; a release any higher cancels and resets the fulcrum
			// without throwing.
			if(this.pullLengthThreshold[0] > movePos.y)
			{
				// サイコロUserOperation停止
				bossPhaseUserOperationControler.staticInstance.setSystemUserOperationPause(false, true);

				// ドラッグを終了しサイコロを投げる
				isDraging = false;
				// Throwing is disabled before the coroutine starts, so a new drag can't begin
				// during the 0.2 s return.
				this.isDiceEnable = false;

				StartCoroutine(this.IEShootDice());
			}
			else
			{
				isDraging = false;
				
				//演出の表示を消す
				MoveObjectDelete();

				//サイコロを投げたフラグをリセット
				diceThrowFlag = false;
			}
		}
	}

	/// <summary>
	/// サイコロを飛ばす
	/// </summary>
	private IEnumerator IEShootDice()
	{
        Debug.Log("DiceShoot::IEShootDice() ");

		float animationTime = 0.2f;
		float titalDeltaTime = 0;

		// 現在のタップ位置を取得.
		Vector3 tmpVct3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector3 releasePos = new Vector3(tmpVct3.x, tmpVct3.y, this.default_diceTargetWorldPosition.z);
		// Eases the fulcrum from the release point back to rest over 0.2 s with SmoothStep, ending
		// on the first frame whose accumulated time reaches 0.2.
		while ((titalDeltaTime / animationTime) < 1.0f)
		{
			titalDeltaTime += Time.deltaTime;
			float lerpTime = Mathf.SmoothStep(0.0f, 1.0f, titalDeltaTime / animationTime);

			// リリース時の位置と初期位置を線形補間して、補間値でプロジェクタイル位置を更新する.
			this.pullEffectControl.UpdateFulcrumPos(Vector3.Slerp(releasePos, this.default_diceTargetWorldPosition, lerpTime));

			yield return null;
		}

		diceThrowFlag = true;

		// The distance from rest to release is the throw strength: a release at (0, -7) with the
		// rest point at (0, 0) gives 7.
		float dist = Vector3.Distance(this.default_diceTargetWorldPosition, releasePos);
		this.bossPhase.ThrowDice(dist);

		MoveObjectDelete();
	}

	private void MoveObjectDelete()
	{
		// Hides the shoot area and snaps the fulcrum back to rest.
		diceShootArea.SetActive(false);
		this.pullEffectControl.UpdateFulcrumPos(this.default_diceTargetWorldPosition);
	}

	/// <summary>
	/// サイコロアニメーション再生速度を速める.
	/// </summary>
	public void OnClickDiceSpeedUp() {
		// 上限速度に達していたら何もしない.
		if(5f <= this.diceAnimationSpeed) {
			return;
		}

		// The check runs before adding, so the speed can end at most one step past 5.
		this.diceAnimationSpeed += 0.05f;
	}

	/// <summary>
	/// サイコロアニメーション再生速度を下げる.
	/// </summary>
	public void OnClickDiceSpeedDown() {
		// 下限速度に達していたら何もしない.
		if(0.05f >= this.diceAnimationSpeed) {
			return;
		}

		// The check runs before subtracting, so the speed never goes below about 0.
		this.diceAnimationSpeed -= 0.05f;
	}

	/// <summary>
	/// 残り時間カウンター表示切り替え
	/// </summary>
	/// <param name="enable"></param>
	public void EnableLimitCountDisp(bool enable)
	{
		// Showing the counter also marks the quest as multiplayer, and CountRollReset depends on
		// that mark.
		limitCounterObj.SetActive(enable);
		//マルチかどうかの判定処理
		isMultiQuest = enable;
	}
}
