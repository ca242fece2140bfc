/*
 * Fills a popup describing the dice of the character whose turn is next. On Start it reads that
 * character's dice status from the shared DataContainer, using BossPhase.nextChara as the index.
 * It then writes the dice name, level, icon and the action names for each of the six faces.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ダイス情報
/// </summary>
public class DiceInfoPopup : MonoBehaviour
{
    [SerializeField]
    private Text NameInfo;                  // 職業名
    [SerializeField]
    private Text LevelInfo;                 // 職業レベル
    [SerializeField]
    private Image DiceImage;                // ダイスのアイコン
    [SerializeField]
    private Text DiceInfo_One;              // ０号ダイスの情報
    [SerializeField]
    private Text DiceInfo_Two;              // １号ダイスの情報
    [SerializeField]
    private Text DiceInfo_Three;            // ２号ダイスの情報
    [SerializeField]
    private Text DiceInfo_Four;             // ３号ダイスの情報
    [SerializeField]
    private Text DiceInfo_Five;             // ４号ダイスの情報
    [SerializeField]
    private Text DiceInfo_Six;              // ５号ダイスの情報

    private BossPhase bossPhase;            // BossPhaseのスクリプト

    [SerializeField]
    private Text Lv_Caption;                    // 武器レベルのキャプション

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        // Relies on a scene object named exactly "BossPhase" that carries the BossPhase component.
        bossPhase = GameObject.Find("BossPhase").GetComponent<BossPhase>();
        // nextChara selects the entry in CharaStatuses, so it must be a valid index when the popup
        // opens.
        DungeonMultiData.CharaStatus.Dice data = SingletonMonoBehaviour<DataContainer>.Instance.dungeonMultiData.CharaStatuses[bossPhase.nextChara].diceStatus;

        NameInfo.text = data.name;
        //　データベースに武器レベルを入れてないので、
        //　IDが1以下の場合は空白
        if (1 >= data.id)
        {
            LevelInfo.text = string.Empty;
            Lv_Caption.text = string.Empty;
        }
        else
        {
            LevelInfo.text = data.level.ToString();
            Lv_Caption.text = "Lv.";
        }

        // The icon comes from imageId1, resolved through ResourceManager.
        DiceImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(data.imageId1);
        // numbers must hold at least six entries, one for each face in order.
        DiceInfo_One.text = GetDiceActionString(data.numbers[0]);
        DiceInfo_Two.text = GetDiceActionString(data.numbers[1]);
        DiceInfo_Three.text = GetDiceActionString(data.numbers[2]);
        DiceInfo_Four.text = GetDiceActionString(data.numbers[3]);
        DiceInfo_Five.text = GetDiceActionString(data.numbers[4]);
        DiceInfo_Six.text = GetDiceActionString(data.numbers[5]);
    }

    /// <summary>
    /// 各アクションを生成
    /// </summary>
    /// <param name="numberData">何号ダイスのデータ番号</param>
    /// <returns></returns>
    private string GetDiceActionString(DungeonMultiData.CharaStatus.Dice.Number numberData)
    {
        string funcString = string.Empty;

        for (int i = 0; i < numberData.actions.Length; i++)
        {
            // Each action name is followed by "\n\r". For example, names "a" and "b" give
            // "a\n\rb\n\r" before trimming.
            funcString += numberData.actions[i].actionName + "\n\r";
        }

        // Removing the last two characters drops only the final separator, so "a\n\rb\n\r" becomes
        // "a\n\rb". actions must be non-empty: with none, the string is empty and Substring(0, -2)
        // throws ArgumentOutOfRangeException.
        return funcString.Substring(0,funcString.Length-2);
    }
}
