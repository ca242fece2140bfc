/*
 * Drives one character's status label in the boss phase: name, job icon, level, HP text and gauge,
 * buff icons, turn frame, and damage or recovery effects. A static array registered through
 * SetCharaLabels lets other code reach each label by index. SetCharaParam seeds the HP values.
 * UpdateHitpoint clamps a new HP and hands it to a coroutine that counts the text and gauge toward
 * it over about one second; only when that finishes is currentHp committed and IsAnimation
 * cleared. DispDiffHp shows the change number and, for damage only, shakes the character image and
 * tints it red before it fades back to white.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharaLabel : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and filled only by SetCharaLabels. GetCharaLabel indexes it
    /// directly, so it must be registered before any lookup, and the index must lie inside the
    /// registered array.
    /// </summary>
    private static CharaLabel[] cashCharaLabelGroup;

    [SerializeField] private Image hpGauge;           // HPゲージ
    [SerializeField] private Text hpText;             // HP表示テキスト
    [SerializeField] private Text diceNameText;       // ダイス名
    [SerializeField] private Image iconImage;         // アイコン
    [SerializeField] private Button iconButton;       // アイコンのボタン
    [SerializeField] private TransitionButton transitionButton;       // 遷移用ボタン
    [SerializeField] private GameObject buffArea;       // バフ表示エリア
    [SerializeField] private GameObject turnFrame;      // ターン枠
    [SerializeField] private Image jobIcon;             // 職業アイコン
    [SerializeField] private Text charaName;            // キャラ名前    
    [SerializeField] private Image charaLevelImage;     // レベル(画像)
    [SerializeField] private Text charaLevel;           // レベル(数値)
    [SerializeField] private AffectHpDisp affectHpDisp; // ダメージ表示

    /// <summary>
    /// Used both to gray out a dead character's icon and as a marker in charaDamageColorChange,
    /// which stops fading once it sees this exact color.
    /// </summary>
    private readonly Color GrayOutColor = new Color(0.3f, 0.3f, 0.3f, 1f);

    int charaNumber;                     // キャラ番号
	private BossPhase bossPhase;         // BossPhaseのクラス

    private Image[] buffIconImages;     // バフアイコン画像

    /// <summary>
    /// Holds the HP the label last settled on. UpdateHitpointAnim counts from this value and
    /// overwrites it only after the animation ends.
    /// </summary>
    private int currentHp;   // 現在のHP
    /// <summary>
    /// Upper bound for clamping and the divisor for the gauge fill, so it must be positive before
    /// UpdateHitpoint runs.
    /// </summary>
    private int maxHp;       // 最大HP

    /// <summary>
    /// Set to true by UpdateHitpoint and cleared at the end of UpdateHitpointAnim, so callers can
    /// poll IsAnimation to wait for the HP count to finish.
    /// </summary>
    private bool isAnimation;   // アニメーション中かどうか

    /// <summary>
    /// CharaLabelのクラスの参照をセットします。
    /// </summary>
    public static void SetCharaLabels(CharaLabel[] argsEL)
    {
        cashCharaLabelGroup = argsEL;
    }

    /// <summary>
    /// インデックスで指定されたCharaLabelのクラスの参照を返します。
    /// </summary>
    /// <param name="charaLabelIndex">0～3</param>
    /// <returns></returns>
    public static CharaLabel GetCharaLabel(int charaLabelIndex)
    {
        return cashCharaLabelGroup[charaLabelIndex];
    }

    /// <summary>
    /// キャラクラベルのインスタンスを全て返します。
    /// </summary>
    /// <returns></returns>
    public static CharaLabel[] GetAllCharaLabel()
    {
        return cashCharaLabelGroup;
    }

    /// <summary>
    /// [I]最大HP
    /// </summary>
    public int CharaMaxHp
    {
        // Write-only. SetCharaParam also overwrites maxHp with the status hitpoint, so a different
        // maximum must be set after that call.
        set { maxHp = value; }
    }

    /// <summary>
    /// [O] アニメーション中かどうか
    /// </summary>
    public bool IsAnimation
    {
        get { return isAnimation; }
    }

    /// <summary>
    /// [O]アイコン画像を返します。
    /// </summary>
    public Image IconImage
    {
        get{ return iconImage; }
    }

    /// <summary>
    /// [O]アイコンのボタンを返します。
    /// </summary>
    public Button IconButton
    {
        get { return iconButton; }
    }

    /// <summary>
    /// [I/O] キャラ番号
    /// </summary>
    public int CharaNumber
    {
        get { return charaNumber; }
        set { charaNumber = value; }
    }
    
    /// <summary>
    /// [I/O] BossPhaseのクラス
    /// </summary>
    public BossPhase BossPhase
    {
        get { return bossPhase; }

        set { bossPhase = value; }
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    void Start()
    {
        Debug.Log("CharaLabel::Start()");
        // Creates one icon slot per possible buff. Each object returned for the prefab path is
        // parented under buffArea, and its child "Icon" Image is kept for BossPhaseBuffIconSetter.
        buffIconImages = new Image[ConstantValue.BossPhase.CharaBuffMax];
        GameObject buffIconPrefab;
        for (int i = 0; i < ConstantValue.BossPhase.CharaBuffMax; i++)
        {
            buffIconPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Window/Dungeon/BossPhase/BuffIcon");
            buffIconPrefab.transform.SetParent(buffArea.transform, false);
            buffIconImages[i] = buffIconPrefab.transform.Find("Icon").GetComponent<Image>();
        }
    }

    /// <summary>
    /// キャラステータスの値をセット
    /// </summary>
    /// <param name="charaStatus">バトルの初期化で返されたキャラステータス情報</param>
    public void SetCharaParam(DungeonMultiData.CharaStatus charaStatus)
    {
        jobIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(charaStatus.jobImage);
        charaName.text = charaStatus.name;
        charaLevel.text = charaStatus.level.ToString();
        this.currentHp = charaStatus.hitpoint;
        hpText.text = this.currentHp.ToString();
        // The starting hitpoint is taken as the maximum, so the label begins at full HP.
        this.maxHp = this.currentHp;
    }

    /// <summary>
    /// キャラクター生存状態セット(画像をモノクロに変更)
    /// </summary>
    /// <param name="alive">true:生存 false:死亡</param>
    public void SetCharaAlive(bool alive)
    {
        if (alive)
        {
            this.iconImage.color = Color.white;
        }
        else
        {
            this.iconImage.color = GrayOutColor;
            // A dead character's buff icons are cleared along with the gray-out. The alive branch
            // does not restore them; UpdateBuffIcon must be called to redraw them.
            BossPhaseBuffIconSetter.EraseIcon(ref buffIconImages);
        }
    }
    
	/// <summary>
	/// アイコンが押された時の処理
	/// </summary>
	public void OnClickIcon()
    {
        Debug.Log("CharaLabel::OnClickIcon()");
        // bossPhase must be assigned through the BossPhase property first, because this call
        // dereferences it.
        bossPhase.OnClickCharaIcon(transitionButton);
    }

    /// <summary>
    /// ターンフレームのEnable切り替え
    /// </summary>
    public void EnableTurn(bool enable, bool enableSkill)
    {
        turnFrame.SetActive(enable);
        // Visibility and clickability are set separately, so the frame can show the turn while its
        // Button stays disabled when a skill is not allowed.
        turnFrame.GetComponent<Button>().interactable = enableSkill;
    }

    /// <summary>
    /// The sign of affectValue is dropped. damageFlag alone chooses the damage or recovery display,
    /// and only damage also shakes and tints the image.
    /// </summary>
    public void DispDiffHp(bool damageFlag, int affectValue)
    {
        if (damageFlag)
        {
            affectHpDisp.DispDamageNum(Mathf.Abs(affectValue));
            damageAndShake();
        }
        else
        {
            affectHpDisp.DispRcouveryNum(Mathf.Abs(affectValue));
        }
    }

    /// <summary>
    /// ダメージを受けたアイコンを揺らす
    /// </summary>
    private void damageAndShake()
    {
        const float envTime = 0.5f;
        // Looks up the image by the child path CharaInfo/CharaImage, so that hierarchy and its
        // ObjectShaker component must exist under this label.
        Transform trans = transform.Find("CharaInfo/CharaImage");
        trans.GetComponent<ObjectShaker>().Shake(trans.gameObject, 0.2f, 0.2f, envTime);
        // The red tint runs as a separate coroutine, so it overlaps the 0.5 second shake instead
        // of following it.
        StartCoroutine(charaDamageColorChange(trans.GetComponent<Image>()));
    }

    /// <summary>
    /// キャラダメージ色変更
    /// </summary>
    /// <param name="argsCharaImage">変更したいキャラクター</param>
    /// <returns>コルーチン</returns>
    private IEnumerator charaDamageColorChange(Image argsCharaImage)
    {
        // 赤くする時間(変化させる時間=秒)
        float redOutSec = 0.1f;
        // まず何秒待ってから赤くするか(待機時間=秒)
        float waitTime = 0.2f;
        // ループ前に初期化
        float loopTimeCounter = 0f;
        // 赤くする
        argsCharaImage.color = Color.red;
        // まず最初に指定秒数待つ
        yield return new WaitForSeconds(waitTime);
        // ループ前に初期化
        loopTimeCounter = 0f;
        // After the 0.2 s red hold, green and blue rise together from 0 to 1 over 0.1 s. For
        // example, at 0.05 s the color is (1, 0.5, 0.5).
        while (loopTimeCounter < redOutSec)
        {
            if (GrayOutColor == argsCharaImage.color)
            {
                // 戻そうとしたがグレーに戻っていたらループから抜ける(途中で他の処理に入ってグレーになる可能性がある為)
                // 例：擬似ダイスロール演出中に 呪い付与→通常ダイス移動 で ダイスコマがグレー表示→赤→白 となり見た目が破綻する
                yield break;
            }
            // 少しづつ白に戻す
            argsCharaImage.color = new Color(1f, Mathf.Lerp(0f, 1f, loopTimeCounter / redOutSec), Mathf.Lerp(0f, 1f, loopTimeCounter / redOutSec));
            // 次の処理の為にフレーム間の時間を足す
            loopTimeCounter += Time.deltaTime;
            // 次のフレームで処理再開
            yield return null;
        }
        // 完全に白に戻す
        argsCharaImage.color = Color.white;
    }

    /// <summary>
    /// キャラのヒットポイントを更新
    /// </summary>
    /// <param name="newHitpoint">更新したいHP</param>
    /// <param name="isGaugeAnim">ゲージを変化アニメーションさせるかどうか</param>
    public void UpdateHitpoint(int newHitpoint, bool isGaugeAnim = true)
    {
        // The flag is raised before clamping and before the coroutine starts, so IsAnimation reads
        // true as soon as this method returns.
        isAnimation = true;

        // HPがマイナスにならないように
        if(newHitpoint < 0)
        {
            // Clamps the new HP into 0..maxHp. With maxHp 100, an input of -5 becomes 0 and an
            // input of 130 becomes 100.
            newHitpoint = 0;
        }

        // MAXHPを超えないように
        if(newHitpoint > maxHp)
        {
            newHitpoint = maxHp;
        }

        // currentHp is left unchanged here. The coroutine reads the old value as its starting
        // point and commits newHitpoint only when it finishes.
        StartCoroutine(UpdateHitpointAnim(newHitpoint, isGaugeAnim));
    }

    /// <summary>
    /// HP変動演出
    /// </summary>
    /// <param name="newHp">新しいHP</param>
    /// <param name="isGaugeAnim">ゲージを変化アニメーションさせるかどうか</param>
    private IEnumerator UpdateHitpointAnim(int newHp, bool isGaugeAnim)
    {
        // Positive for damage and negative for healing. For example, 100 → 40 gives 60, and 40 →
        // 100 gives -60.
        int diffHp = currentHp - newHp;

        float delayTime = 0;
        int workHp = currentHp;

        // delayTime runs from 0 to 1 in real seconds, so the count always takes about one second,
        // whatever the size of the change.
        while (delayTime < 1)
        {
            delayTime += Time.deltaTime; // ゲージの変化時間
            if(delayTime > 1)
            {
                // Clamping to 1 makes the last pass land exactly on newHp. With current 100 and
                // diff 60, workHp = 100 - 60 = 40.
                delayTime = 1;
            }

            // A linear step truncated to int. With current 100, diff 60 and delayTime 0.5, workHp
            // = 100 - 30 = 70.
            workHp = currentHp - (int)(diffHp * delayTime);

            // ダメージ
            if (0 <= diffHp)
            {
                // Keeps the damage count from passing below the target on any frame.
                if (workHp < newHp)
                {
                    workHp = newHp;
                }
            }
            // 回復
            else
            {
                // The recovery count is capped at maxHp only; the clamp in UpdateHitpoint already
                // keeps newHp within it.
                if (workHp > maxHp)
                {
                    workHp = maxHp;
                }
            }

            hpText.text = workHp.ToString();

            // ゲージ変化アニメーションが必要な場合か、終了の場合にHPゲージを更新する
            bool isEnd = (System.Math.Abs(delayTime - 1f) < float.Epsilon);
            // isEnd is true only on the pass where delayTime was clamped to 1. When isGaugeAnim is
            // false, the gauge jumps once to the final value while the text still counts.
            if (isGaugeAnim || isEnd)
            {
                // Fill is the HP ratio. For example, 70 / 100 gives 0.7.
                hpGauge.fillAmount = (float)workHp / (float)maxHp;
            }

            yield return null;
        }

        // The HP is committed only after the last frame, so a later UpdateHitpoint call made
        // mid-count starts from the old value.
        currentHp = newHp;
        isAnimation = false;
    }

    /// <summary>
    /// キャラにバフアイコンを表示．
    /// </summary>
    /// <param name="argsFieldDate">バトル情報</param>
    /// <param name="targetUnitIndex">対象キャラ</param>
    public void UpdateBuffIcon(BattleControl.FieldData argsFieldDate, int targetUnitIndex)
    {
        // 一旦消す
        BossPhaseBuffIconSetter.EraseIcon(ref buffIconImages);

        // バフ表示
        BossPhaseBuffIconSetter.SetIcon(argsFieldDate.unitBuffs[targetUnitIndex].buffList, ref buffIconImages);
        // After erasing the icons, buffs are written first and then debuffs into the same icon
        // array; targetUnitIndex selects this character's entry in both lists.
        BossPhaseBuffIconSetter.SetIcon(argsFieldDate.unitDebuffs[targetUnitIndex].buffList, ref buffIconImages);
    }
}
