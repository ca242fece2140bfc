/*
 * Shows the helper selected in helperData (helperList[selectNum]) with name, level and portrait,
 * and remembers that helper's uid and character id. The info button later copies those two values
 * into charaStatusData before running its transition, so the next screen reads the selection made
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 選択したヘルパーの情報を見るポップアップ
/// </summary>
public class ShowSelectHelperPopup : MonoBehaviour {

    /// <summary>
    /// 表示するヘルパーのアイコン画像
    /// </summary>
    [SerializeField]
    private Image helperIcon;
    /// <summary>
    /// 表示するヘルパーの名前
    /// </summary>
    [SerializeField]
    private Text helperName;
    /// <summary>
    /// 表示するヘルパーのレベル
    /// </summary>
    [SerializeField]
    private Text helperLevel;

    /// <summary>
    /// データクラスのインスタンス
    /// </summary>
    private DataContainer dataContainer;
    /// <summary>
    /// 表示するヘルパーのユーザーID
    /// </summary>
    private string uid;
    /// <summary>
    /// 表示するヘルパーのキャラクターID
    /// </summary>
    private int userCharacterId;
    /// <summary>
    /// TransitionButtonのインスタンス
    /// </summary>
    [SerializeField]
    private TransitionButton informationButton;

    /// <summary>
    /// selectHelperPopupをロードした際に呼ばれる初期化処理
    /// </summary>
    void Start() {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        ShowHelperParam();
    }

    /// <summary>
    /// helperDataから表示するヘルパー情報を取得する
    /// </summary>
    void ShowHelperParam() {
        Debug.Log("ShowSelectHelperPopup::ShowHelperParam()");

        // Each line re-indexes helperList with selectNum, which must be a valid index when the
        // popup starts.
        helperName.text = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].userName;
        helperLevel.text = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].level.ToString();
        helperIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.helperData.helperList[dataContainer.helperData.selectNum].image2);
        // Cached now rather than read on click, so the info button targets the helper shown even
        // if selectNum changes afterwards.
        uid = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].uid;
        userCharacterId = dataContainer.helperData.helperList[dataContainer.helperData.selectNum].userCharacterId;
    }

    /// <summary>
    /// キャラ情報ボタンが押されたときに呼ばれる処理
    /// </summary>
    public void OnclickInformationButton() {
        // Both target fields are set before DoTransition so they are in place when the next screen
        // opens; a click before Start has run would hit a null dataContainer.
        dataContainer.charaStatusData.targetUid = uid;
        dataContainer.charaStatusData.targetUserCharacterID = userCharacterId;
        informationButton.DoTransition();
    }
}
