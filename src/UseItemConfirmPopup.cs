/*
 * Prepares and confirms the use of the selected item. Start reads the item at
 * itemListData.selectItemListNum, shows before and after potential-level images for items of type
 * 1, and writes the target and item names. The yes handler posts the use request to the server
 * behind a loading panel; success hides the panel and transitions through yesButton, and failure
 * hides it and transitions through the TransitionButton on the ServerRequest's GameObject.
 * GetPotentialSprite maps levels 1 to 6 onto the E, D, C, B, A and S sprites of the UI_Party set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム使用確認ポップアップ
/// </summary>
public class UseItemConfirmPopup : MonoBehaviour {

    /// <summary>
    /// 使用対象者名
    /// </summary>
    [SerializeField]
    private Text targetName;

    /// <summary>
    /// アイテム名
    /// </summary>
    [SerializeField]
    private Text itemName;

    /// <summary>
    /// サーバー通信ボタン(はい)
    /// </summary>
    [SerializeField]
    private TransitionButton yesButton;

    /// <summary>
    /// 潜在レベルの変化を示す画像
    /// </summary>
    [SerializeField]
    private Image beforePotentialImage, afterPotentialImage, potentialArrowImage;

    /// <summary>
    /// 潜在レベルが最大の場合に表示するテキスト
    /// </summary>
    [SerializeField]
    private Text alertText;


    /// <summary>
    /// データ管理クラスのインスタンス
    /// </summary>
    private DataContainer dataContainer;

    /// <summary>
    /// サーバーリクエストクラスのインスタンス
    /// </summary>
    private ServerRequest serverRequest;
    //ローディングパネル管理クラスのインスタンス
    private LoadingPanelController loadingPanelController;

    /// <summary>
    /// 初期化
    /// </summary>
    void Start() {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        // selectItemListNum must be a valid index into userItems; the same entry supplies the item
        // name at the end of Start.
        UserItems userItems = dataContainer.itemListData.userItems[dataContainer.itemListData.selectItemListNum];
        // Only item type 1 uses the potential images; every other type hides them and the alert
        // text.
        if(userItems.itemTypeId == 1) {

            beforePotentialImage.gameObject.SetActive(true);
            potentialArrowImage.gameObject.SetActive(true);
            afterPotentialImage.gameObject.SetActive(true);

            switch(userItems.itemEffectId) {
                case 1:
                    // Effect 1 raises potential by one; at 6 or above nothing is assigned here, so
                    // the images keep whatever sprites they already hold. From 3 the images show C
                    // then B.
                    if(dataContainer.itemListData.beforePotentialLevel < 6) {
                        alertText.gameObject.SetActive(false);
                        beforePotentialImage.sprite = GetPotentialSprite(dataContainer.itemListData.beforePotentialLevel);
                        afterPotentialImage.sprite = GetPotentialSprite(dataContainer.itemListData.beforePotentialLevel + 1);
                    }
                    break;
                case 2:
                    // Effect 2 shows the alert only when the level is already 6 and sets only the
                    // before image, so the after image keeps whatever sprite it held; e.g. level 4
                    // hides the alert and shows B.
                    if(dataContainer.itemListData.beforePotentialLevel == 6) {
                        alertText.gameObject.SetActive(true);
                    }else {
                        alertText.gameObject.SetActive(false);
                    }
                    beforePotentialImage.sprite = GetPotentialSprite(dataContainer.itemListData.beforePotentialLevel);
                    break;
                default:
                    // An unknown effect id only logs; the images stay active with their existing
                    // sprites and the alert text keeps its scene state.
                    Debug.LogWarning("UseItemConfirmPopup::Start() Invalid Item Effect ID : " + userItems.itemEffectId);
                    break;
            }
        }else {
            alertText.gameObject.SetActive(false);
            beforePotentialImage.gameObject.SetActive(false);
            potentialArrowImage.gameObject.SetActive(false);
            afterPotentialImage.gameObject.SetActive(false);
        }

        // The target and item names each get a trailing particle, e.g. an item named Potion
        // becomes "Potion を".
        targetName.text = dataContainer.itemListData.useItemTargetName + " に";
        itemName.text = userItems.name + " を";
    }

    /// <summary>
    /// はいボタンが押されたときに呼ばれる処理
    /// </summary>
    public void OnClickYesButton() {
        // The loading panel is shown before the request so it covers the screen until one of the
        // two callbacks hides it.
        loadingPanelController.EnableLoadingIconAndBackground();
        serverRequest.PostUseItem(dataContainer.itemListData.useItemId, dataContainer.itemListData.useItemTargetId, Succeeded,Failed);
    }

    /// <summary>
    /// サーバーリクエスト成功時に呼ばれる処理
    /// </summary>
    void Succeeded() {
        loadingPanelController.DisableLoadingIconAndBackground(false);
        yesButton.DoTransition();
    }

    /// <summary>
    /// サーバーリクエスト失敗時に呼ばれる処理
    /// </summary>
    /// <param name="errorCode">エラーコード</param>
    void Failed(string errorCode) {
        Debug.LogWarning("UseItemConfirmPopup::Failed() Error Code : " + errorCode);
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>
    /// 潜在レベルに対応する画像を返す
    /// </summary>
    /// <param name="potentialLevel">潜在レベル</param>
    /// <returns>潜在レベルごとの画像情報</returns>
    Sprite GetPotentialSprite(int potentialLevel) {
        Sprite potentialSprite = null;
        // Levels outside 1 to 6, such as 0 or 7, fall through the switch and return null; with
        // effect 1 at level 0, the before image gets null and the after image gets the E sprite.
        switch(potentialLevel) {
            case 1:
                potentialSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevelE");
                break;
            case 2:
                potentialSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevelD");
                break;
            case 3:
                potentialSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevelC");
                break;
            case 4:
                potentialSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevelB");
                break;
            case 5:
                potentialSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevelA");
                break;
            case 6:
                potentialSprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevelS");
                break;
        }
        return potentialSprite;
    }
}
