using UnityEngine;

/// <summary>
/// 強化選択画面の遷移元を登録するオブジェクトに付けるスクリプト。
/// 
/// ダイスアイコンの上にバッジを表示する
/// </summary>
public class StrengtheningSelect : MonoBehaviour {
    /// <summary>
    /// リンクされたバッジパス
    /// </summary>
    [SerializeField]
    Badge diceBadge;

    /// <summary>
    /// リンクされたソースパス
    /// </summary>
    [SerializeField]
    private RegistTransitionSource registTransitionSource;

    /// <summary>
    /// 強化選択シーンに移ったときのゲームオブジェクト起動時の処理
    /// </summary>
    void Start () {
        // The transition source must be assigned before RegistSource, which registers it.
        registTransitionSource.transitionSource = GameObject.FindWithTag("TransitionSourceManager").GetComponent<TransitionSource>();
        registTransitionSource.RegistSource();
        // The badge starts hidden until showStrengthBadge is called for a dice that can be
        // strengthened.
        diceBadge.HideBadge();
    }

    /// <summary>
    /// 強化できるダイスがあるだけ、ダイスアイコン上にバッジをつける
    /// </summary>
    public void showStrengthBadge()
    {
        diceBadge.SetExclamationMark();
    }

    /// <summary>
    /// 強化できるダイスがないので、ダイスアイコン上にバッジをつけない
    /// </summary>
    public void hideStrengthBadge()
    {
        diceBadge.HideBadge();
    }
}
