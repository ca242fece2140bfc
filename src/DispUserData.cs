/*
 * Shows the player's header values (rank, coin, name, sapphire, experience, stamina, ability
 * stones) from the shared UserData and runs a live stamina recovery countdown. DispUserDataRun
 * fills the labels and gauges and seeds the countdown state, resetDate and staminaMaxCount, from
 * the server's reset time. Update then ticks that state each frame through
 * StaminaTimeUpdateChaeck, which adds stamina and redraws through StaminaGaugeUpdate. ResumeAction
 * is registered with AppPauseManager in Start and removed in OnDestroy; it rebuilds the same state
 * from the clock when the app comes back from the background. In standAlone mode the values are
 * loaded once at Start and the countdown is not ticked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DispUserData : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textRank;
    [SerializeField]
    private TextMeshProUGUI textCoin;
    [SerializeField]
    private Text textName;
    [SerializeField]
    private TextMeshProUGUI textSapphire;
    [SerializeField]
    private TextMeshProUGUI textExp; // Exp %(経験値の割合)
    [SerializeField]
    private TextMeshProUGUI textStamina;
    [SerializeField]
    private TextMeshProUGUI textMaxStamina;
    [SerializeField]
    private TextMeshProUGUI textAbilityStone; // 個数
    [SerializeField]
    private GameObject imageAbilityStoneArea; // 背景のWidth変更用
    [SerializeField]
    private TextMeshProUGUI textStaminaMaxDate; // スタミナMAXになるまでの日数
    [SerializeField]
    private Image expGauge;
    [SerializeField]
    private Image StaminaGauge;
    [SerializeField]
    private bool standAlone; // アチーブメント,プレゼントBoxから飛んだ時にサーバと通信し最新の値にするため

    private UserData userData;
    private AppPauseManager appPauseManager;
    // 経験値ゲージ用
    private float expLength;
    // スタミナゲージの割合
    private float staminaLength;
    // スタミナ回復までの残り時間
    private float countTime;
    /// <summary>
    /// Seconds left until the next single stamina point, kept within one 180-second interval; when
    /// this and staminaMaxCount are both zero or below, no countdown is shown.
    /// </summary>
    private int resetDate;
    // スタミナの減っている数
    private int staminaMaxCount;
    // ポーズ時に過去の数を参照するための一時代入
    private int saveStaminaMaxCount;

    /// <summary>
    /// A ratio of 0 maps to width 40 and a ratio of 1 to width 612 through Mathf.Lerp, which clamps
    /// the ratio into 0..1.
    /// </summary>
    private const float GAUGE_MIN_WIDTH = 40f;
    private const float GAUGE_MAX_WIDTH = 612f;

    private void Awake()
    {
        // Read in Awake so userData is already set when Start calls DispUserDataRun.
        userData = SingletonMonoBehaviour<DataContainer>.Instance.userData;
    }

    private void Start()
    {
        appPauseManager = GameObject.FindWithTag("GameController").GetComponent<AppPauseManager>();
        // Each AddAction here is paired with a RemoveAction in OnDestroy, so the pause manager
        // stops calling into this component once it is destroyed.
        appPauseManager.AddAction(SuspendAction, ePauseActionType.suspend);
        appPauseManager.AddAction(ResumeAction, ePauseActionType.resume);

        resetDate = 0;

        if (standAlone)
        {
            // 単体画面(アチーブメント、プレゼント)なら最新の値をとるため、メソッドを回す
            DispUserDataRun();
        }
        else
        {
            // Outside standAlone, both gauges start at the minimum width until DispUserDataRun is
            // called from another object, for example after a user data fetch.
            expGauge.rectTransform.sizeDelta = new Vector2(GAUGE_MIN_WIDTH, expGauge.rectTransform.sizeDelta.y);
            StaminaGauge.rectTransform.sizeDelta = new Vector2(GAUGE_MIN_WIDTH, expGauge.rectTransform.sizeDelta.y);
        }
    }

    private void Update()
    {
        if (!standAlone)
        {
            // The countdown label is hidden only when no seconds remain and no further points are
            // pending; otherwise it is shown and the timer is advanced.
            if (0 >= resetDate && 0 >= staminaMaxCount)
            {
                if (textStaminaMaxDate.gameObject.GetActive())
                {
                    textStaminaMaxDate.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!textStaminaMaxDate.gameObject.GetActive())
                {
                    textStaminaMaxDate.gameObject.SetActive(true);
                }

                // スタミナ MAXになるまでの時間表示
                StaminaTimeUpdateChaeck();
            }
        }
    }

    /// <summary>
    /// Formats resetDate as minutes:seconds; for 125 seconds, view_1 is 2 and view_2 is 5, giving
    /// "あと2:05".
    /// </summary>
    private void StaminaTimeViewUpdate()
    {
        // 分表示
        int view_1 = (resetDate % 3600) / 60;
        // 秒表示
        int view_2 = resetDate % 60;
        string date = "あと" + view_1.ToString("0") + ":" + view_2.ToString("00");
        textStaminaMaxDate.text = date;
    }

    // スタミナ回復の時間と回復カウントチェック
    private void StaminaTimeUpdateChaeck()
    {
        // Frame times accumulate until more than one second has passed; then only the whole
        // seconds are taken off resetDate. For example, at 1.3 seconds resetDate drops by 1 and
        // countTime keeps 0.3.
        countTime += Time.deltaTime;
        if (1f < countTime && 0 <= resetDate)
        {
            resetDate -= (int)countTime;
            // When the interval runs out, one stamina point is added in both branches. If more
            // points are pending, another 180 seconds is started; otherwise the countdown stops
            // and its label is hidden.
            if (0 >= resetDate)
            {
                if (0 < staminaMaxCount)
                {
                    //　次の回復時間の設定
                    Debug.Log("DispUserData::StaminaTimeUpdateCheck() staminaMaxCount:" + staminaMaxCount);
                    // Adding rather than assigning keeps any overshoot: a resetDate of -1 becomes
                    // 179.
                    resetDate += 180;
                    staminaMaxCount--;
                }
                else
                {
                    Debug.Log("DispUserData::StaminaTimeUpdateCheck() staminaMaxCount:" + staminaMaxCount);
                    resetDate = 0;
                    textStaminaMaxDate.gameObject.SetActive(false);
                }

                // スタミナ回復
                userData.Stamina++;
                // ゲージの見た目処理更新
                StaminaGaugeUpdate();
            }
            // 余りの部分を追加(マイナス残り時間を参照してバグを起こさないように)
            countTime %= 1f;
            // 回復時間の表示
            StaminaTimeViewUpdate();
        }
    }

    /// <summary>
    /// Each label is optional and is skipped when null, so one component can serve headers that
    /// show only some of the values.
    /// </summary>
    public void DispUserDataRun()
    {
        // ランク
        if (null != textRank)
        {
            textRank.text = userData.Level.ToString();
        }

        // コイン
        if (null != textCoin)
        {
            textCoin.text = userData.Coin.ToString();
            // 所持数が0なら赤文字に変更
            if (textCoin.text == "0")
            {
                textCoin.color = Color.red;
            }
            else
            {
                textCoin.color = Color.white;
            }
        }

        // プレイヤー名
        if (null != textName)
        {
            textName.text = userData.UserName.ToString();
        }

        // スタピー
        if (null != textSapphire)
        {
            textSapphire.text = userData.Sapphire.ToString();
            // 所持数が0なら赤文字に変更
            if (textSapphire.text == "0")
            {
                textSapphire.color = Color.red;
            }
            else
            {
                textSapphire.color = Color.white;
            }
        }

        // 経験値
        if (null != textExp)
        {

            // Progress within the current rank: with Exp 150, CurrentRankExp 100 and NextRankExp
            // 300, expLength is 0.25, the gauge width is 40 + 0.25 × 572 = 183, and the label
            // shows 25.
            expLength = ((float)userData.Exp - (float)userData.CurrentRankExp) / ((float)userData.NextRankExp - (float)userData.CurrentRankExp);
            expGauge.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(GAUGE_MIN_WIDTH, GAUGE_MAX_WIDTH, expLength), expGauge.rectTransform.sizeDelta.y);

            int per = (int)Mathf.Floor(expLength * 100);
            textExp.text = per.ToString();
        }

        // スタミナ
        if (null != textStamina && null != textMaxStamina)
        {
            // The current time is converted to UTC and counted in whole seconds from
            // ConstantValue.Common.UTCDate, so it can be subtracted from
            // userData.ResetStaminaTime.
            System.DateTime now = System.DateTime.Now;
            now = now.ToUniversalTime();
            long current_unix_time = (long)now.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
            Debug.Log("DispUserData::DispUserDataRun() Now UnixTime:" + current_unix_time);

            // Seconds until ResetStaminaTime, reduced below to the part inside the current
            // 180-second interval; 400 seconds left gives 40. C#'s % keeps the sign, so a reset
            // time already passed gives zero or less.
            resetDate = (int)userData.ResetStaminaTime - (int)current_unix_time;
            Debug.Log("DispUserData::DispUserDataRun() resetDate:" + resetDate);
            resetDate = resetDate % 180;

            // The interval that resetDate is already timing is not counted in staminaMaxCount, so
            // one is taken off UntilResetStamina.
            staminaMaxCount = userData.UntilResetStamina - 1;
            Debug.Log("DispUserData::DispUserDataRun() staminaMaxCount:" + staminaMaxCount);

            // ゲージの見た目の処理
            StaminaGaugeUpdate();
        }

        if (null != textAbilityStone)
        {
            textAbilityStone.text = "×" + userData.AbilityStone.ToString();
            // The background widens by 28 units per digit. With 12 stones, the width is 136 + 56 =
            // 192 and x is 354 + (360 - 192) / 2 = 438, using integer division; the height and y
            // stay fixed.
            var width = 136 + 28 * userData.AbilityStone.ToString().Length;
            imageAbilityStoneArea.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 85);
            imageAbilityStoneArea.GetComponent<RectTransform>().localPosition = new Vector3((354 + ((360 - width) / 2)), -460, 0);
        }
    }

    // スタミナ数値のゲージ更新
    private void StaminaGaugeUpdate()
    {
        textStamina.text = userData.Stamina.ToString();
        textMaxStamina.text = "/" + userData.MaxStamina.ToString();

        // Stamina above the maximum fills the gauge and clears both countdown fields, so Update
        // hides the timer label on the next frame. At exactly the maximum, the else branch already
        // gives a ratio of 1.
        if (userData.Stamina > userData.MaxStamina)
        {
            staminaLength = 1f;
            staminaMaxCount = 0;
            resetDate = 0;
            textStamina.color = new Color(1f, 0.9411765f, 0f);
        }
        else
        {
            staminaLength = (float)userData.Stamina / (float)userData.MaxStamina;
            textStamina.color = Color.white;
        }
        StaminaGauge.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(GAUGE_MIN_WIDTH, GAUGE_MAX_WIDTH, staminaLength), StaminaGauge.rectTransform.sizeDelta.y);
    }

    private void SuspendAction()
    {
        Debug.Log("DispUserData::SuspendAction()");
    }

    /// <summary>
    /// Rebuilds the countdown from the clock, since Time.deltaTime does not cover the time spent in
    /// the background.
    /// </summary>
    private void ResumeAction()
    {
        Debug.Log("DispUserData::ResumeAction()");
        // 経過時間から回復時間を計算
        System.DateTime now = System.DateTime.Now;
        now = now.ToUniversalTime();
        long unixTime = (long)now.Subtract(ConstantValue.Common.UTCDate).TotalSeconds;
        Debug.Log("DispUserData::SuspendAction() Now UnixTime:" + now);

        resetDate = (int)userData.ResetStaminaTime - (int)unixTime;
        Debug.Log("DispUserData::SuspendAction() resetDate:" + resetDate);
        int line = resetDate / 180;
        resetDate = resetDate % 180;     

        // サーバ値とバトル値を比較し回復時間を制作
        if (0 >= resetDate)
        {
            // If the remainder is not positive, stamina is raised to the maximum unless it already
            // exceeds it.
            if (userData.Stamina <= userData.MaxStamina)
            {
                userData.Stamina = userData.MaxStamina;
            }
        }
        else
        {
            userData.Stamina = userData.Stamina + staminaMaxCount - line;
        }
        // The pending count is replaced by the clock-based value, so later ticks continue from it.
        staminaMaxCount = line;
        Debug.Log("DispUserData::SuspendAction() staminaMaxCount:" + staminaMaxCount);

        // スタミナゲージの見た目の処理
        StaminaGaugeUpdate();
    }

    private void OnDestroy()
    {
        Debug.Log("DispUserData::OnDestroy()");
        appPauseManager.RemoveAction(SuspendAction, ePauseActionType.suspend);
        appPauseManager.RemoveAction(ResumeAction, ePauseActionType.resume);
    }
}
