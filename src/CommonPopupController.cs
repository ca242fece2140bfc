/*
 * Holds inspector-configured popup definitions, fills in missing values, and builds popup windows
 * from them. At Start, PopupInitialize fills in default widths, button names and button sizes and
 * marks popups available. OpenCommonPopup hands this GameObject and a popup index to
 * TransitionManager, but only when that popup is marked available. CommonPopupOpen, given such a
 * GameObject and index, reads the same commonPopupParam entry back. From it, CommonPopupOpen sets
 * the window text, width, offset and margins and instantiates one button prefab per button entry.
 * The EditCommonPopup overloads rewrite a popup's message and buttons at runtime and then rerun
 * initialization.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


// ↓↓↓↓ 必要ッ!必要ッ! ↓↓↓↓

// CommonPopupController //

// ↓↓↓↓ 必要ッ!必要ッ! ↓↓↓↓


// このスクリプトは、Popupを生成するための情報を管理、保持するスクリプトです
public class CommonPopupController : MonoBehaviour
{

    // ↓↓↓ 初期値、システムデフォルト値 ↓↓↓

    // 初期値（ウィンドウの横幅）
    private const int defaultWindowWidth = 850;

    // 初期値（ボタンの横幅）
    private const int defaultButtonSizeX = 240;

    // 初期値（ボタンの縦幅）
    private const int defaultButtonSizeY = 120;

    // 初期値（ウィンドウ上段のマージン）
    private const int defaultMarginTop = 100;

    // 初期値（ウィンドウ中段のマージン）
    private const int defaultMarginMiddle = 100;

    // 初期値（ウィンドウ下段のマージン）
    private const int defaultMarginBottom = 20;

    // 未入力時のデフォルト値（ボタンの名前）
    private const string defaultButtonNameClose = "閉じる";

    // 未入力時のデフォルト値（ボタンの名前）
    private const string defaultButtonNameNon = "未設定";

    // 未入力時のデフォルト値（ウィンドウ上の文章）
    private const string defaultMessage = "説明文を記述する";

    // ↑↑↑ 初期値、システムデフォルト値 ↑↑↑


    // ↓↓↓ インスペクターへ公開する変数群 ↓↓↓

    // ポップアップの設定　配列形式で複数設定することができます
    [SerializeField, Header("ポップアップ設定")]
    public CommonPopupParam[] commonPopupParam;

    // ↑↑↑ インスペクターへ公開する変数群 ↑↑↑


    // デフォルトのボタンサイズ
    private readonly Vector2 defaultButtonSize = new Vector2(defaultButtonSizeX, defaultButtonSizeY);

    // ポップアップウィンドウの"/Resource"からのパス
    private string CommonPopupPath = "GeneralPopup/CommonBasePopup";

    //ボタンプレハブのパス
    [NonSerialized]
    public string CommonButtonPath = "GeneralPopup/CommonBaseButton";


    // ポップアップウィンドウを表示する前に初期化を行います。
    void Start()
    {
        Debug.Log("CommonPopupController::Start() ");

        // Popups stay unavailable to OpenCommonPopup until this pass has marked them; the boolean
        // result is discarded here.
        PopupInitialize();
    }





    // ポップアップの初期化　ポップアップの要素に足らない部分を補う処理です。
    bool PopupInitialize()
    {
        Debug.Log("CommonPopupController::PopupInitialize() ");

        // The result is false if the array is empty, if any popup has an empty message, or if any
        // popup's button array is empty; the remaining popups are still processed.
        bool isRet = true;
        if (commonPopupParam.Length == 0) { 
            isRet = false; 
        } 
        else { 
            for (int i = 0; i < commonPopupParam.Length; i++) 
            {
                // 文言初期化
                if (string.Empty == commonPopupParam[i].message) {
                    // A popup with an empty message gets no defaults and no availability in this
                    // pass; a null message does not equal string.Empty and is processed normally.
                    isRet = false; continue;
                }

                // 横幅初期化
                if (0 >= commonPopupParam [i].width) {
                    // A zero or negative width falls back to 850; the inspector range of 0 to 1080
                    // makes 0 the unset value.
                    commonPopupParam [i].width = defaultWindowWidth;
                }

                // ボタン初期化
                if (ButtonInitialize(commonPopupParam[i].commonButtonParam)) {
                    // This method only ever sets availability to true and never clears it.
                    commonPopupParam [i].available = true;
                } else {
                    isRet = false;
                }
            }
        }
        return isRet;
    }


    // ボタンの初期化　ボタンの要素に足らない部分を補う処理です。
    bool ButtonInitialize(CommonButtonParam[] commonButtonParam)
    {
        Debug.Log("CommonPopupController::ButtonInitialize() ");

        bool isRet = true;
        // An empty button array makes the check fail, which keeps PopupInitialize from marking the
        // popup available.
        if (commonButtonParam.Length == 0) {
            isRet = false;
        } else {
            for (int i = 0; i < commonButtonParam.Length; i++) {
                
                // ボタン名が設定されていなかったら
                if (string.Empty == commonButtonParam [i].name) {

                    // イベントが何もセットされていなかったら
                    if (commonButtonParam [i].unityEvent.GetPersistentEventCount () == 0) {
                        // Only an empty name is replaced, not null. A button with no inspector-set
                        // listeners gets the close label, and one with such listeners gets the
                        // not-set label. Listeners added with AddListener are not counted by
                        // GetPersistentEventCount.
                        commonButtonParam [i].name = defaultButtonNameClose;
                    } else {
                        commonButtonParam [i].name = defaultButtonNameNon;
                    }
                }

                // ボタンのサイズが設定されていなかったら
                if (0 >= commonButtonParam[i].size.x || 0 >= commonButtonParam[i].size.y) {
                    // If either axis is zero or negative, both are replaced, so a size of (300, 0)
                    // becomes (240, 120).
                    commonButtonParam[i].size = defaultButtonSize;
                }
                // Each button is marked available whichever defaults were applied.
                commonButtonParam[i].available = true;
            }
        }
        return isRet;
    }


    // ポップアップを表示する
    public void OpenCommonPopup(int popupNum)
    {
        Debug.Log("CommonPopupController::OpenCommonPopup() popupNum:" + popupNum);

        // The index must be below the array length. An unavailable popup is silently not opened,
        // with no log line.
        if (commonPopupParam.Length > popupNum) {
            if (commonPopupParam [popupNum].available) {
                // This GameObject and index are the pair that CommonPopupOpen's UpdatePopupWindow
                // uses to find this component and its entry.
                SingletonMonoBehaviour<TransitionManager>.Instance.OpenCommonPopup (CommonPopupPath, this.gameObject, popupNum);
            }
        }
        else {
            Debug.Log("CommonPopupController::OpenCommonPopup() Out of range error popupNum:" + popupNum);
        }
    }

    // [UBX] ポップアップの情報を再構築する　ボタンナシ
    public void EditCommonPopup(int popupId, string popupText)
    {
        // With empty arrays the button loop in the four-argument overload does nothing, so only
        // the message changes before reinitializing.
        string[] text = new string[0];
        UnityEvent[] events = new UnityEvent[0];
        EditCommonPopup (popupId, popupText, text, events);
    }

    // [UBXE] ポップアップの情報を再構築する
    public void EditCommonPopup(int popupId, string popupText, UnityEvent[] buttonEvent)
    {
        // The text array holds only nulls, so existing button names are kept and only the events
        // are replaced.
        string[] text = new string[buttonEvent.Length];
        EditCommonPopup (popupId, popupText, text, buttonEvent);
    }

    // [UBT] ポップアップの情報を再構築する
    public void EditCommonPopup(int popupId, string popupText, string[] buttonText)
    {
        // The event array holds only nulls, so existing events are kept and only the names are
        // replaced.
        UnityEvent[] events = new UnityEvent[buttonText.Length];
        EditCommonPopup (popupId, popupText, buttonText, events);
    }


    // [UBTE] ポップアップの情報を再構築する
    // popupId 初期作成時に生成されたポップアップ情報の配列番号
    // popupText ポップアップウィンドウに表示する説明文
    // buttonText ポップアップウィンドウに表示するボタン名　ボタン数　空白や全角で初期化される。長すぎる文は後ろが隠れる
    // buttonEvent ポップアップウィンドウが表示するボタンが押されたときのTransitionManagerに設定されるイベント　ボタン数　要素内容の間にカンマ必須
    public void EditCommonPopup(int popupId, string popupText, string[] buttonText, UnityEvent[] buttonEvent)
    {
        Debug.Log("CommonPopupController::EditCommonPopup() popupId:" + popupId + ", popupText:" + popupText);

        // 存在しないポップアップウィンドウの変更
        if (commonPopupParam.Length <= popupId)
        {
            Debug.Log("CommonPopupController::EditCommonPopup() popup is non error ");
            return;
        }
        // 文言とイベントの数が異なる
        if (buttonText.Length != buttonEvent.Length) {
            // A length mismatch is only logged, and processing continues.
            Debug.Log("CommonPopupController::EditCommonPopup() LengthMissMatch error buttonText:" + buttonText.Length + ", buttonEvent:" + buttonEvent.Length);
        }

        // 文言の設定
        commonPopupParam[popupId].message = popupText;

        // Entries are written by index into the popup's existing button array, so it must hold at
        // least buttonText.Length buttons; a null entry leaves that button's name or event
        // unchanged.
        for (int i = 0; i < buttonText.Length; i++) {

            // 文言（Nullの場合はスルー）
            if (buttonText [i] != null) {
                commonPopupParam [popupId].commonButtonParam [i].name = buttonText [i];
            }

            // イベントの上書き（Nullの場合はスルー）
            if (buttonEvent [i] != null) {
                commonPopupParam [popupId].commonButtonParam [i].unityEvent = buttonEvent [i];
            }
        }

        // Defaults are reapplied to every popup, so an empty button name given here becomes a
        // default label; an empty popupText makes this pass skip the popup.
        PopupInitialize ();
    }





    // [UBTE] スクリプトから直接呼び出す用　実装省略ッ!
    public void OpenCommonPopup(string popupText, string[] buttonText)
    {
        Debug.Log("CommonPopupController::OpenCommonPopup() popupText:" + popupText);

    }
}




// ↓↓↓↓ 必要ッ!必要ッ! ↓↓↓↓

// CommonPopupOpen //

// ↓↓↓↓ 必要ッ!必要ッ! ↓↓↓↓



// [class NOTE] ポップアップウィンドウの開くアニメーションを行います
public class CommonPopupOpen : TransitionPanel
{

    // ↓↓↓ 参照が必要なオブジェクト ↓↓↓

    [SerializeField]
    private RectTransform window;

    [SerializeField]
    private Text mainText;

    [SerializeField]
    private Transform horizontal;

    [SerializeField]
    private LayoutElement marginTop;

    [SerializeField]
    private LayoutElement marginMiddle;

    [SerializeField]
    private LayoutElement marginBottom;

    // ↑↑↑ 参照が必要なオブジェクト ↑↑↑


    // CommonPopupController から呼び出し
    protected override void CommonPopupUpdate (Action succeeded, Action failed, GameObject obj, int popupNum)
    {
        // The window and buttons are built synchronously, then success is reported; failed is not
        // called here.
        UpdatePopupWindow (obj, popupNum);
        succeeded ();
    }




    protected override void ErrorHandling ()
    {
        Debug.Log ("遷移失敗");
    }


    // とりあえずボタンの作成だけ行います
    // gameOobject CommonPopupController を持つ参照元オブジェクト
    void UpdatePopupWindow(GameObject gameOobject, int popupNum)
    {
        // The object must carry a CommonPopupController. popupNum is not range-checked here and
        // relies on checks such as the one in OpenCommonPopup.
        CommonPopupController popupController = gameOobject.GetComponent<CommonPopupController> ();

        // ポップアップのボタンのパラメータが存在したら
        if (popupController.commonPopupParam.Length != 0)
        {
            // 引数で指定された配列番号の情報
            int target = popupNum ;

            // Text, width, offset and margins are applied before any buttons are added.
            InitializeWindow (popupController.commonPopupParam[target]);

            // ボタンのパラメーター数分ボタンを生成する
            for (int i = 0; i < popupController.commonPopupParam [target].commonButtonParam.Length; i++) {

                // ボタンオブジェクトを生成する
                GameObject obj = (GameObject)Instantiate (Resources.Load (popupController.CommonButtonPath), this.transform.position, Quaternion.identity);
                // With worldPositionStays false the prefab keeps its local layout under the
                // horizontal group instead of its spawn position.
                obj.transform.SetParent (horizontal, false);

                // ボタンコンポーネント
                Button button = obj.transform.Find ("Button").GetComponent<Button> ();

                // ボタンオブジェクトのスクリプトを参照する
                CommonButton commonButton = obj.GetComponent<CommonButton> ();

                // The click handlers below read commonButton.unityEvent, which is whatever
                // InitializeButton leaves on the component.
                commonButton.InitializeButton (popupController.commonPopupParam [target].commonButtonParam [i], i);

                // ボタン押下した際のイベントを設定する
                if (popupController.commonPopupParam [target].commonButtonParam [i].unityEvent.GetPersistentEventCount () == 0) { // OnlyCloseButton
                    // With no inspector-set listeners, a click runs the event and then the
                    // TransitionButton on this panel. Events holding only AddListener listeners
                    // also count as zero and take this path.
                    button.onClick.AddListener (() => {
                        commonButton.unityEvent.Invoke ();
                        GetComponent<TransitionButton> ().DoTransition ();
                    }
                    );
                } else { // CommonButton.unityEvent, Same As GetPersistentEvent
                    // With inspector-set listeners a click only runs the event, and no transition
                    // is started from here.
                    button.onClick.AddListener (() => {
                        commonButton.unityEvent.Invoke (); }
                                                     );
                }
            }
        }
        else
        {
        }
    } // ここまで_UpdatePopupWindow()


    // ポップアップウィンドウ初期化ッ!
    private void InitializeWindow(CommonPopupParam commonPopupParam)
    {
        mainText.text = commonPopupParam.message;
        // Only the width comes from the parameters; the height keeps the prefab's current value.
        window.sizeDelta = new Vector2(commonPopupParam.width, window.sizeDelta.y);
        // windowOffset becomes the local position, so it is measured from the parent's origin.
        window.localPosition = commonPopupParam.windowOffset;

        // Margins feed LayoutElement preferred heights, which the layout group uses to space the
        // text and buttons.
        marginTop.preferredHeight = commonPopupParam.marginTop;
        marginMiddle.preferredHeight = commonPopupParam.marginMiddle;
        marginBottom.preferredHeight = commonPopupParam.marginBottom;
    }
}
