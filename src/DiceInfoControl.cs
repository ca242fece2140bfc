/*
 * Shows the result panel for thrown dice: a face image, a multi-line message and an optional clap
 * highlight for each die. Start builds a lookup of six face sprites and a pool of
 * ConstantValue.BossPhase.ThrowingDiceMax hidden entries from a prefab path. ShowAffectDiceInfo
 * fills and shows the first entries, and RemoveAllDiceInfoDisp hides the whole pool again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ダイスの情報を制御するクラス
/// </summary>
public class DiceInfoControl : MonoBehaviour
{
    [SerializeField]
    private Sprite dice_one;                    //　１　の画像
    [SerializeField]
    private Sprite dice_two;                    //　２　の画像
    [SerializeField]
    private Sprite dice_three;                  //　３　の画像
    [SerializeField]
    private Sprite dice_four;                   //　４　の画像
    [SerializeField]
    private Sprite dice_five;                   //　５　の画像
    [SerializeField]
    private Sprite dice_six;                    //　６　の画像
    [SerializeField]
    private Sprite dice_base;                   //　ダイスコマのベースの画像
    [SerializeField]
    private Sprite dice_background;             //　ダイスコマの背景画像

    private const string resPath = "SamplePanels/Main/Quest/Window/Dungeon/BossPhase/DiceInfoContent"; //　ダイス情報のパス

    private List<GameObject> diceInfoObjectList;    //　ダイス情報オブジェクトのリスト
    private Sprite[] diceNumImages;                 //　ダイスコマ画像のリソースリスト

    /// <summary>
    /// 初期化を行う
    /// </summary>
    private void Start()
    {
        //　数値のSpriteはリソースで持たないのでここで代入する
        diceNumImages = new Sprite[6];
        // The index is the face value minus one, so a roll of 1 maps to slot 0 and a roll of 6
        // maps to slot 5.
        diceNumImages[0] = dice_one;
        diceNumImages[1] = dice_two;
        diceNumImages[2] = dice_three;
        diceNumImages[3] = dice_four;
        diceNumImages[4] = dice_five;
        diceNumImages[5] = dice_six;

        diceInfoObjectList = new List<GameObject>();
        GameObject obj = null;
        // Builds the fixed pool once. ShowAffectDiceInfo reuses these entries by position and
        // creates no new ones.
        for (int i = 0; i < ConstantValue.BossPhase.ThrowingDiceMax; i++)
        {
            obj = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(resPath);
            obj.transform.SetParent(this.transform, false);
            // Entries stay hidden until ShowAffectDiceInfo fills them.
            obj.SetActive(false);
            diceInfoObjectList.Add(obj);
        }
    }

    /// <summary>
    /// 引数を集結させ、最終的に表示情報にして画面に表示
    /// </summary>
    /// <param name="numbers">ダイスの出目</param>
    /// <param name="infoMessages">ダイスの情報メッセージ(数、職業、確率、特定ターン数、状態)</param>
    /// <param name="CLAPflag">ダイスの拍手フラグ</param>
    /// <param name="argsMissFlag">ダイスの空振りフラグ</param>
    public void ShowAffectDiceInfo(int[] numbers, string[][] infoMessages, bool[] CLAPflag, bool argsMissFlag)
    {
        // numbers must have no more entries than the pool and hold only 1..6; a roll of 3 shows
        // dice_three. infoMessages and CLAPflag must have at least as many entries as numbers.
        // Entries past numbers.Length are left as they were, so earlier results should be hidden
        // with RemoveAllDiceInfoDisp first.
        Text diceMessage;
        Image diceImage;
        
        // ダイスの目分処理を
        for(int i=0; i<numbers.Length; i++)
        {
            //　ダイスコマのイメージを取得
            diceImage = diceInfoObjectList[i].transform.Find("DiceBase/DiceNumber").GetComponent<Image>();
            //　イメージ画像を代入
            diceImage.sprite = diceNumImages[numbers[i] - 1];

            //　メッセージコンポネーネント取得
            diceMessage = diceInfoObjectList[i].transform.Find("DiceMessage").GetComponent<Text>();
            //　メッセージ初期化
            diceMessage.text = string.Empty;
            //　情報メッセージの代入
            for (int j = 0; j < infoMessages[i].Length; j++)
            {
                // Joins the lines with CRLF and adds none after the last one. For example, {"a",
                // "b"} becomes "a\r\nb", and an empty inner array leaves the text empty.
                diceMessage.text += infoMessages[i][j] + (j != (infoMessages[i].Length - 1) ? "\r\n" : string.Empty);
            }
            //　表示
            diceInfoObjectList[i].SetActive(true);
            //　拍手表示条件
            if(CLAPflag[i]  && !argsMissFlag)
            {
                //　テキストを太字にして、オレンジ色に
                diceMessage.fontStyle = FontStyle.Bold;
                // A clap is shown only when the die's flag is set and the throw is not a miss; a
                // miss suppresses every clap.
                diceMessage.color = new Color32(255, 165, 0, 255);
                //　拍手表示
                diceInfoObjectList[i].transform.Find("DiceBase/ClapImage").GetComponent<Image>().enabled = true;
            }
            else
            {
                //　拍手非表示
                diceMessage.fontStyle = FontStyle.Normal;
                // Style and color are reset explicitly, because a pooled entry may still carry the
                // bold orange look from an earlier throw.
                diceMessage.color = Color.white;
                diceInfoObjectList[i].transform.Find("DiceBase/ClapImage").GetComponent<Image>().enabled = false;
            }
        }
    }

    /// <summary>
    /// 表示している、ダイス情報をオフに
    /// </summary>
    public void RemoveAllDiceInfoDisp()
    {
        // Hides every pooled entry, including any that were never shown.
        foreach(GameObject item in diceInfoObjectList)
        {
            item.SetActive(false);
        }
    }
}
