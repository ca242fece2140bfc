/*
 * Drives one enemy's on-screen label in the boss phase: its sized image, HP number and gauge, buff
 * icons, lock-on mark and death fade. A static array set by SetEnemyLabels lets other code fetch
 * labels by index. Clicking the icon sets or clears the BossPhase attack target, but only while
 * dice can be thrown and at least two enemies are alive. UpdateHitpoint animates the shown HP
 * toward a new value over one second. currentHp is written only when that animation ends, so it
 * becomes the starting point of the next update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 敵情報表示ラベル制御クラス
/// </summary>
public class EnemyLabel : MonoBehaviour {
	/// <summary>
	/// Shared by all labels; GetEnemyLabel fails until SetEnemyLabels has stored an array.
	/// </summary>
	private static EnemyLabel[] cashEnemyLabelGroup = null;

	[SerializeField]
	private Image hpGauge;			//HPゲージ
	[SerializeField]
	private Image enemyHpBG;        //HPゲージ背景
	[SerializeField]
	private Image enemyHpFrame;     //HPゲージ枠
	[SerializeField]
	private GameObject enemyHpInfo;	//敵HP枠
	[SerializeField]
	private Text hpText;			//HpWariai
	[SerializeField]
	private Button iconButton;		//targetボタン
	[SerializeField]
	private Image enemyImage;       //敵画像
	[SerializeField]
	private Animation lockOnAnim;
	[SerializeField]
	private GameObject lockOnMark;
	[SerializeField]
	private GameObject buffArea;
	[SerializeField]
	private AffectHpDisp affectHpDisp;

	//敵死亡フラグ
	private bool deadFlag;

	//自分の敵index
	private int thisEnemyLabelIndex;

	private BossPhase bossPhase = null;
	/// <summary>
	/// HP ratio under which a Large enemy plays its low-HP sound.
	/// </summary>
	readonly float underBorderParsent = 0.3f;
	private Image[] buffIconImages;

	//表示HP
	private int currentHp;
	//最大HP
	private int maxHp;

	//解りやすいように座標の数値を敵のサイズの指標にする
	public enum eEnemySize
	{
		/// <summary>
		/// The values are image heights in UI units; SetEnemySize derives the width from the
		/// sprite's aspect ratio.
		/// </summary>
		Little = 250,
		Middle = 350,
		Large = 700,
	}

	private bool isAnimation;
	public bool IsAnimation
	{
		get{ return this.isAnimation;}
	}

	private eEnemySize thisEnemySize;
	public eEnemySize EnemySize
	{
		get{ return this.thisEnemySize;}
	}

	/// <summary>
	/// Limits the low-HP sound to once, until the enemy's HP rises back over the border.
	/// </summary>
	private bool crossBorderSoundFlag;

	private DiceShoot diceShoot;

	private BattleControl battleControl;

	void Start()
	{
		Debug.Log("EnemyLabel::Start()");
		lockOnMark.SetActive(false);

		//バフ・デバフアイコンの初期化
		buffIconImages = new Image[ConstantValue.BossPhase.EnemyBuffMax];
		GameObject targetPrefab;
		// Builds EnemyBuffMax icon instances under buffArea and keeps each one's "Icon" Image for
		// UpdateBuffIcon.
		for(int i = 0; i < ConstantValue.BossPhase.EnemyBuffMax; ++i)
		{
			targetPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Window/Dungeon/BossPhase/BuffIcon");
			targetPrefab.transform.SetParent(this.buffArea.transform, false);
			this.buffIconImages[i] = targetPrefab.transform.Find("Icon").GetComponent<Image>();
		}
		this.deadFlag = false;

		// Both lookups need an object tagged BossPhaseBase with a DiceShootTrigger child.
		this.diceShoot = GameObject.FindWithTag("BossPhaseBase").transform.Find("DiceShootTrigger").gameObject.GetComponent<DiceShoot>();
		this.battleControl = GameObject.FindWithTag("BossPhaseBase").GetComponent<BattleControl>();
	}

	/// <summary>
	/// 敵アイコン押下判定
	/// </summary>
	public Button IconButton
	{
		get
		{
			return this.iconButton;
		}
	}

	/// <summary>
	/// 敵ラベルごとのindex設定
	/// </summary>
	public int EnemyLabelIndex {
		get {
			return this.thisEnemyLabelIndex;
		}
		set {
			this.thisEnemyLabelIndex = value;
		}
	}

	public BossPhase BossPhase {
		get {
			return bossPhase;
		}
		set {
			bossPhase = value;
		}
	}

	public int EnemyMaxHp
	{
		set
		{
			this.maxHp = value;
		}
	}

	/// <summary>
	/// 敵毎を敵レベルラベルへ設定していく
	/// </summary>
	public static void SetEnemyLabels(EnemyLabel[] argsEL)
	{
		EnemyLabel.cashEnemyLabelGroup = argsEL;
	}

	/// <summary>
	/// 指定した配列の敵情報取得
	/// </summary>
	public static EnemyLabel GetEnemyLabel(int enemyLabelIndex)
	{
		return EnemyLabel.cashEnemyLabelGroup[enemyLabelIndex];
	}

	/// <summary>
	/// 敵HP情報設定
	/// </summary>
	public void SetEnemyParam(DungeonMultiData.EnemyStatus enemyStatus)
	{
		
		this.currentHp = enemyStatus.hitpoint;
		// Max HP is taken from the starting HP, so the gauge begins full; EnemyMaxHp can set it
		// separately.
		this.maxHp = this.currentHp;

		//表示HPを設定
		this.hpText.text = this.currentHp.ToString();
	}

	/// <summary>
	/// 敵アイコン選択
	/// </summary>
	public void OnClickIcon()
	{
        int[] hitpoint = this.battleControl.GetFieldData().unitHitpoint;

        if (this.diceShoot.IsDiceEnable) {

            int num = 0;

            for (int i = 0; i < this.battleControl.enemyStatuses.Length; i++) {
                // unitHitpoint holds the players first, so enemy i sits at PlayerMaxNum + i.
                if (0 < hitpoint[ConstantValue.Quest.PlayerMaxNum + i]) {
                    ++num;
                }
            }

            // When only one enemy survives, clicking can't target or untarget it.
            if (2 <= num) { // 残り敵２体以上 ＆ 
                if (0 != hitpoint[ConstantValue.Quest.PlayerMaxNum + this.thisEnemyLabelIndex]) {	// 選択するのが死亡していない敵
                    ChangeTarget(this.thisEnemyLabelIndex);
                }
            }

        }

	}


	/// <summary>
	/// ターゲット切り替え
	/// </summary>
	/// <param name="num"></param>
	private void ChangeTarget(int num)
	{

		// ターゲット切り替え音.
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_28_Targetting", 1.0f, false);

		// Clicking the current target clears it, and clicking any other enemy moves the lock-on
		// there; the sound plays either way.
		if (this.bossPhase.AttackTargetEnemy != num) {
			//以前のターゲットを解除
			this.bossPhase.clearAllEnemyLabelTarget();

			//新ターゲットを設定
			this.bossPhase.AttackTargetEnemy = num;

			//ロックオンマークのアニメーション再生
			TargetAnimationStart();
		}
		else
		{
			//同一ターゲットの場合はターゲット解除
			this.bossPhase.clearAllEnemyLabelTarget();
		}
	}

	/// <summary>
	/// 中央寄せで高さ固定にしたいので、幅の方を調整
	/// </summary>
	/// <param name="size"></param>
	public void SetEnemySize(eEnemySize size)
	{
		int toInt = (int)size;
		Sprite sprite = this.enemyImage.sprite;
		// Height is the enum value and width follows the sprite: Middle (350) with a 200×400
		// sprite gives 175×350.
		this.enemyImage.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(toInt * (sprite.rect.width/sprite.rect.height), toInt);
		
		Vector3 tmpPos = this.enemyImage.GetComponent<RectTransform>().transform.localPosition;

		switch(size){
			case eEnemySize.Large:
				this.enemyHpInfo.transform.localScale = new Vector3(0.7f, 1.0f, 1.0f);
				this.thisEnemySize = eEnemySize.Large;
				break;
			case eEnemySize.Middle:
				this.enemyHpInfo.transform.localScale = new Vector3(0.5f, 1.0f, 1.0f);
				//中くらいの敵は表示位置を下げて微調整
				tmpPos += new Vector3(0, -175, 0);
				this.enemyImage.GetComponent<RectTransform>().transform.localPosition = tmpPos;
				this.thisEnemySize = eEnemySize.Middle;
				break;
			// Any value other than Large or Middle is treated as Little.
			default:
				this.enemyHpInfo.transform.localScale = new Vector3(0.35f, 1.0f, 1.0f);
				//小さい敵は表示位置を下げて微調整
				tmpPos += new Vector3(0, -225, 0);
				this.enemyImage.GetComponent<RectTransform>().transform.localPosition = tmpPos;
				this.thisEnemySize = eEnemySize.Little;
				break;
		}

		// The size is appended to the object's name again on each call.
		this.name += "_" + size.ToString();
	}

	/// <summary>
	/// 選択されました。
	/// </summary>
	public void TargetAnimationStart()
	{
		// 既にアニメーションが再生中ならスルー
		if(!lockOnAnim.IsPlaying("StartLockOn") || !lockOnAnim.IsPlaying("LoopLockOn"))
		{
			// The block runs unless both clips report playing at once; LoopLockOn is queued to
			// follow StartLockOn.
			lockOnMark.SetActive(true);
			this.lockOnAnim.Play("StartLockOn");
			this.lockOnAnim.PlayQueued("LoopLockOn");
		}
	}

	/// <summary>
	/// 選択解除
	/// </summary>
	public void TargetAnimationStop()
	{
		this.lockOnAnim.Stop();
		this.lockOnMark.SetActive(false);
	}

	/// <summary>
	/// アイコンフェードアウト
	/// </summary>
	public void FadeOutAnimationStart()
	{
		// Once a fade has finished, the label is marked dead and further calls do nothing.
		if(!this.deadFlag)
		{
			StartCoroutine(FadeOutAnime());
		}
	}

	private IEnumerator FadeOutAnime()
	{

        Color imageColor = new Color(1f, 1f, 1f);
        //爆発等　おかしなダメージのせいでRayにあたらないことがあったので明示的に押せなくしておく
        iconButton.interactable = false;

        //透明にするまでのループ
        float workAlpha = 1.0f;
        // Alpha drops by 0.02 per frame, so the label goes from opaque to clear in about 50
        // frames.
        while (workAlpha > 0)
        {
            workAlpha -= 0.02f;
            imageColor.a = workAlpha;
            enemyImage.color = imageColor;
            enemyHpBG.color = imageColor;
            enemyHpFrame.color = imageColor;
            hpGauge.color = imageColor;
            hpText.color = imageColor;

            yield return null; 
        }

		this.deadFlag = true;
	}

	/// <summary>
	/// 演出
	/// </summary>
	public void DispDiffHp(bool damage, int num)
	{
		if(damage)
		{
			// The sign of num is dropped; the damage flag alone picks the damage or recovery
			// display.
			this.affectHpDisp.DispDamageNum(Mathf.Abs(num));
		}
		else
		{
			this.affectHpDisp.DispRcouveryNum(Mathf.Abs(num));
		}

	}

	/// <summary>
	/// HP更新
	/// </summary>
	public void UpdateHitpoint(int newHitpoint, bool isGaugeAnim=true)
	{
		// HPを見た目上に表現
		if(0 > newHitpoint)
		{
			// Negative HP is shown as 0.
			newHitpoint = 0;
		}
		this.isAnimation = true;
		StartCoroutine(this.UpdateHitpointAnim(newHitpoint, isGaugeAnim));
	}

	/// <summary>
	/// HP更新アニメーション
	/// </summary>
	/// <param name="newHp"></param>
	/// <param name="isGaugeAnim"></param>
	private IEnumerator UpdateHitpointAnim(int newHp, bool isGaugeAnim=true)
	{
		// アニメーションの減少値.
		int decreaseHp = this.currentHp - newHp;
		float delayTime = 0f;

		int workHp = this.currentHp;

		while(delayTime < 1.0f)
		{
			delayTime += Time.deltaTime;
			
			if(delayTime > 1.0f)
			{
				delayTime = 1.0f;
			}

			// Shown HP moves linearly over one second: going from 1000 toward 400, it shows 1000 -
			// 300 = 700 after 0.5 s.
			workHp = this.currentHp - (int)(decreaseHp * delayTime);
			
			//0以下対策
			if(workHp < newHp)
			{
				workHp = newHp;
			}
			
			//数字上でHPを現在値から現在HP - 回復/ダメージの量にする
			this.hpText.text = workHp.ToString();

			
			// delayTime is clamped to exactly 1.0 on the last pass, so this marks the final frame;
			// with isGaugeAnim false, the gauge jumps there in a single step.
			bool isEnd = (System.Math.Abs(delayTime - 1.0f) < float.Epsilon);

			//ゲージのアニメーションオンであったら（でアニメーション
			if(isGaugeAnim || isEnd)
			{
				// ゲージをパレントの幅を越えないようにアニメーション
				this.hpGauge.transform.localScale = new Vector3((float)workHp / (float)maxHp, 1.0f, 1.0f);
			}

			//アンダーパーセントを超えたら効果音
			if(!this.crossBorderSoundFlag)
			{
				if(this.thisEnemySize == eEnemySize.Large)
				{
					// With a max of 1000, the sound fires on the first frame the shown HP falls
					// below 300.
					if((float)workHp / maxHp < this.underBorderParsent)
					{
						this.crossBorderSoundFlag = true;
						SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_44_Enemy_Hp_Decrease", 1.0f, false);
					}
				}
			}

			yield return null;
		}
		
		//アンダーパーセント効果音判定（回復した際のオフリセット）
		if(this.crossBorderSoundFlag)
		{
			if(this.thisEnemySize == eEnemySize.Large)
			{
				// Resets the flag only after an update that leaves the ratio above the border.
				if((float)workHp / maxHp > this.underBorderParsent)
				{
					this.crossBorderSoundFlag = false;
				}
			}
		}

		this.isAnimation = false;

		//Hit値を書き換える
		this.currentHp = newHp;

	}
	
	/// <summary>
	/// バフ、デバフアイコン情報更新
	/// </summary>
	public void UpdateBuffIcon(BattleControl.FieldData argsFieldDate, int targetUnitIndex)
	{
		//バフ、デバフアイコンの設定
		BossPhaseBuffIconSetter.EraseIcon(ref this.buffIconImages);
		// All icons are erased first, then buffs fill them, then debuffs.
		BossPhaseBuffIconSetter.SetIcon(argsFieldDate.unitBuffs[targetUnitIndex].buffList, ref this.buffIconImages);
		BossPhaseBuffIconSetter.SetIcon(argsFieldDate.unitDebuffs[targetUnitIndex].buffList, ref this.buffIconImages);
	}
	
}
