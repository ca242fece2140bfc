/// <summary>
/// キャラクタータイプ
/// The server's character types at or above the second evolution: the list screens treat a type
/// of 1 or less as not yet evolved twice and anything above as evolved.
/// </summary>
public enum eCharacterType
{
    sinka = 2,      // 進化
    tenka = 3       // 転化
}
