/// <summary>
/// ステータス画面の表示元
/// Which source CharaStatusData last filled charaData from; only AbilityBord lets the lock state
/// be stored.
/// </summary>
public enum EN_STATETYPE
{
    Invalid,        // 未設定
    Party,          // パーティー・進化後キャラ
    AbilityBord,    // アビリティボード
    Gacha           // ガチャ
}
