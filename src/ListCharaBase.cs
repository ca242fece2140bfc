/*
 * Drives one character tile in a list window. CharaBaseInit caches scene services and hides every
 * overlay. SetCharaBaseParam then reads one owned character from the shared DataContainer through
 * charaListIndex and sets the sprites, level text, frame and the disable, lock, friend, equipped
 * and selected overlays to suit the eBaseType screen mode. The stored mode and flags decide what a
 * touch does: release calls CharaBaseAction, which toggles selections in shared counters, posts
 * deck or friend requests, or starts transitions, and a long hold opens a status popup in five
 * modes. Server callbacks hide the loading panel and navigate, and static helpers pick frame
 * sprites and level text colours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ListCharaBase : InputTouchBase
{
    #region StaticField
    /// <summary> 白レベルカラー </summary>
    private static readonly string hexTextColorNomal = "#fff4be";
    /// <summary> 進化可能カラー </summary>
    private static readonly string hexTextColorSinka = "#ff7e00";
    /// <summary> MAXレベルレベルカラー </summary>
    private static readonly string hexTextColorMAX = "#ffde00";
    #endregion StaticField

    #region SerializeField
    /// <summary>
    /// Overlay and display objects assigned in the inspector; CharaBaseInit and SetCharaBaseParam
    /// dereference them without null checks, so each must be wired.
    /// </summary>
    [SerializeField] private GameObject disableImage = null;
    [SerializeField] private GameObject equipmentMark = null;
    [SerializeField] private Text levelParam = null;
    [SerializeField] private Image charaImage = null;
    [SerializeField] private GameObject lockImage = null;
    [SerializeField] private GameObject useFriendImage = null;
    /// <summary>
    /// Also read by the flash coroutine, which needs iconFlashCtrl from CharaBaseInit.
    /// </summary>
    [SerializeField] private RawImage iconLight = null;
    [SerializeField] private Image frame = null;
    [SerializeField] private GameObject selectedImage = null;
    [SerializeField] private Image jobIcon = null;
    /// <summary>
    /// Shown only for characters whose baseJobId is above zero.
    /// </summary>
    [SerializeField] private GameObject flashAnime = null;
    #endregion SerializeField

    #region NonSerializedField
    /// <summary>
    /// Copied from setId in SetCharaBaseParam and passed to the status screens, the friend request
    /// and the party selection callbacks.
    /// </summary>
    [NonSerialized] public int userCharacterId = 0;
    /// <summary>
    /// Holds the resolved index into userCharacters, not the tile's display position, so screens
    /// opened from this tile read the same record.
    /// </summary>
    [NonSerialized] public int sendCharaListNum = 0;
    #endregion NonSerializedField

    #region Field
    /// <summary>
    /// Fetched in CharaBaseInit from the ServerConnectionManager singleton; its object also carries
    /// the TransitionButton used on request failure.
    /// </summary>
    private ServerRequest serverRequest = null;
    private DataContainer dataContainer = null;
    private TransitionButton transitionButton = null;
    /// <summary>
    /// Assigned only in the success callback, from the object named BackButton.
    /// </summary>
    private ReplaceTransitionPath getTransitionPath = null;
    /// <summary>
    /// Set in the inspector; its transitionSource is filled just before each status transition, so
    /// the source is registered before the screen changes.
    /// </summary>
    [SerializeField] private RegistTransitionSource registTransitionSource = null;
    private LoadingPanelController loadingPanelController = null;

    /// <summary>
    /// Set by SetCharaBaseParam and read by every touch handler; before the first binding it holds
    /// the enum default, list.
    /// </summary>
    private eBaseType charaBaseType;

    /// <summary>
    /// Index into userCharacters and into listWindowData.isSelected for this tile.
    /// </summary>
    private int indexNum;
    /// <summary> フレンドキャラ使用不可フラグ 0:通常、1:使用不可 </summary>
    private int useFriendFlag = 0;
    /// <summary> キャラクタID </summary>
    /// <remarks>
    /// ・ IDを取りに行く。
    /// ・ データセットしないとIDは取得できない。
    /// </remarks>
    private int setId = 0;
    /// <summary> キャラクタ画像 </summary>
    private Image viewImage = null;
    private UnityAction<int> onClickAction = null;

    // 実行する通信リクエスト確定時のみ初期化
    private string sendCharaId = string.Empty;
    /// <summary>
    /// Handed to the item screen as the target name when an item is used.
    /// </summary>
    private string characteraName = string.Empty;
    /// <summary>
    /// Image id sent to CharaSelectAction in party selection mode.
    /// </summary>
    private string iconImage = string.Empty;

    /// <summary> 変換用、デッキ編成用パーティキャラIDリスト </summary>
    private string[] setDeckCharaId = null;

    /// <summary> 選択可能不可切り替え用bool </summary>
    private bool isAction = true;

    /// <summary> 選択中フラグ </summary>
    [NonSerialized] public bool isSelect = false;

    /// <summary>
    /// Supplies FlashGain, which the flash coroutine writes into the light's UV rect each frame.
    /// </summary>
    private IconFlashControl iconFlashCtrl;
    #endregion Field

    /// <summary>
    /// Looks the collider up on every access instead of caching it.
    /// </summary>
    public override Collider2D TouchCollider2d => gameObject.GetComponent<Collider2D>();

    /// <summary>
    /// 長押しの判定が有効かを返します。
    /// </summary>
    public override bool IsHoldTouchEnable()
    {
        // trueを返した場合、OnTouchRelease, OnTouchHold共に通知されます。
        return true;
    }

    /// <summary>
    /// ドラッグ解除してキャンセルされたとき通知を受け取れます。
    /// </summary>
    public override void OnTouchRelease(TouchInfo info)
    {
        // A normal tap arrives here, so all tap behaviour is dispatched by charaBaseType inside
        // CharaBaseAction.
        CharaBaseAction();
    }

    /// <summary>
    /// ドラッグ解除して長押しが成功したとき通知を受け取れます。
    /// </summary>
    public override void OnTouchHold(TouchInfo info)
    {
        // list and ItemUseCharaSelect have no case, so a long hold does nothing in those modes.
        switch (charaBaseType)
        {
            case eBaseType.Strengthening:
            case eBaseType.Sell:
            case eBaseType.SingleDeckCharaSelect:
            case eBaseType.MultipleDeckCharaSelect:
            case eBaseType.UseFriendCharaSelect:
                //  キャラクターステータスの表示
                transitionButton = gameObject.GetComponent<TransitionButton>();
                // OpenPopup overlays the status popup on the current screen instead of replacing
                // it.
                transitionButton.TransitionMode = TransitionMode.OpenPopup;
                transitionButton.Path = "SamplePanels/Main/Party/Popup/CharaStatusPopup";
                // The source must be registered before DoTransition so the popup can return to
                // this list.
                registTransitionSource.transitionSource =
                GameObject.FindWithTag("TransitionSourceManager").GetComponent<global::TransitionSource>();
                registTransitionSource.RegistSource();

                //  情報引継ぎ
                dataContainer.charaListData.selectCharaListNum = sendCharaListNum;
                // Written before DoTransition so the status popup finds the chosen character when
                // it opens; isUpdateListAction asks the list to refresh afterwards.
                dataContainer.charaStatusData.targetUserCharacterID = userCharacterId;
                dataContainer.listWindowData.isUpdateListAction = true;
                transitionButton.DoTransition();
                break;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void CharaBaseInit(IconFlashControl flashCtrl)
    {
        // Must run before SetCharaBaseParam, which relies on dataContainer, viewImage and the
        // overlay references set here.
        Debug.Log("ListCharaBase::CharaBaseInit()");

        // Stored so the flash coroutine can read the shared gain value.
        iconFlashCtrl = flashCtrl;

        // フレンドキャラ使用不可フラグ初期化
        useFriendFlag = 0;

        //  行動不能フラグ管理初期化
        isSelect = false;

        // 選択可能不可切り替え用bool初期化 
        isAction = true;



        // Requires an object tagged LoadingPanel in the scene; if FindWithTag returns null,
        // calling GetComponent on it throws.
        loadingPanelController =
            GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        // データコンテナの取得
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        // 通信クラスの取得
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        //  キャラクタ画像取得
        viewImage = GetComponent<Image>();

        //  使用不可項目の非表示
        disableImage.SetActive(false);
        //  ロック中の項目の非表示
        lockImage.SetActive(false);
        //  フレンド使用不可画像非表示
        useFriendImage.SetActive(false);
        // 選択画像非表示
        selectedImage.SetActive(false);
        // 装備インジケータ
        equipmentMark.SetActive(false);
    }

    private IEnumerator IEIconFlash()
    {
        bool isLoop = true;

        while (isLoop)
        {
            iconLight.uvRect = new Rect(
               iconLight.uvRect.x,
               iconFlashCtrl.FlashGain,
               iconLight.uvRect.width,
               iconLight.uvRect.height);


            yield return null;
        }
    }



    /// <summary>
    /// index is a display position mapped through charaListIndex; for example, if charaListIndex[0]
    /// is 7, tile 0 shows userCharacters[7]. The sprites, level text, flash, lock mark and frame
    /// are set for every mode; the switch then adjusts overlays and selection per mode.
    /// </summary>
    public void SetCharaBaseParam(eBaseType baseType, int index)
    {
        //  DataContainerに保存してる所持キャラクタ情報を取得
        indexNum = dataContainer.charaListData.charaListIndex[index];
        // setId comes from the record reached through the index map, so sorting the list only
        // changes charaListIndex.
        setId = dataContainer.charaListData.userCharacters[indexNum].id;
        //  キャラクタのロック状態状態を取得
        int isLock = dataContainer.charaListData.userCharacters[indexNum].lockedFlag;
        //  キャラクタレベルを取得
        int useLevel = dataContainer.charaListData.userCharacters[indexNum].level;
        //  フレンド使用不可の状態を取得
        int setUseFriendFlag = dataContainer.charaListData.userCharacters[indexNum].useFriendFlag;
        //  潜在開放状況、成長段階で覚醒状況を見る為に取得
        int potentialLevelId = dataContainer.charaListData.userCharacters[indexNum].potentialLevelId;
        // The same image id is kept in iconImage for the party selection callback.
        string imageId = dataContainer.charaListData.userCharacters[indexNum].image2;
        string setCharaName = dataContainer.charaListData.userCharacters[indexNum].characterName;
        UserDeckCharacters[] deckList = dataContainer.charaListData.userCharacters[indexNum].userDeckCharacters;

        // Logs every value the tile is built from, which helps when a tile shows the wrong
        // character.
        Debug.Log($"ListCharaBase::SetCharaBaseParam() baseType:{baseType}, index:{index}, indexNum:{indexNum}, setId:{setId}, setCharaName:{setCharaName}, lockedFlag:{isLock}, imageID:{imageId}, level:{useLevel}, setuseFriendFlag:{setUseFriendFlag}");

        //  キャラクタ画像
        charaImage.sprite = ResourceManager.Instance.GetSprite(imageId);
        // The job icon sprite is loaded from the character's jobImage1 resource id.
        jobIcon.sprite = ResourceManager.Instance.GetSprite(dataContainer.charaListData.userCharacters[indexNum].jobImage1);

        //  他でデータをさわれないように移しておく
        sendCharaListNum = indexNum;
        charaBaseType = baseType;
        userCharacterId = setId;
        characteraName = setCharaName;
        iconImage = imageId;
        //  キャラクタレベル
        levelParam.text = useLevel.ToString();

        //  フレンド使用不可フラグを保存
        useFriendFlag = setUseFriendFlag;

        // 転職可能キャラクタ使用。
        if (dataContainer.charaListData.userCharacters[indexNum].baseJobId <= 0)
        {                
            // A baseJobId of zero or less hides the flash; any positive value shows it.
            flashAnime.SetActive(false);
        }
        else
        {
            flashAnime.SetActive(true);
        }

        //  所持キャラクタがロック状態の時
        if (isLock == 1)
        {
            //  ロック画像を表示
            lockImage.SetActive(true);
        }
        else
        {
            //  ロック表示を非表示
            lockImage.SetActive(false);
        }

        // レアリティ表示
        frame.sprite = getFlame(potentialLevelId.ToString());
        // Sliced with fillCenter off draws only the nine-slice border of the frame sprite, leaving
        // the character image visible inside.
        frame.type = Image.Type.Sliced;
        frame.fillCenter = false;


        // Records that a lock or the friend flag already made the tile unusable, so the later
        // reset branch does not undo those overlays.
        bool lockAction = false;
        //   ベースタイプ毎に処理を分ける
        switch (baseType)
        {
            //  売却機能用の処理
            case eBaseType.Sell:
                // getLevelJobId changes the passed Text in place and returns the same object, so
                // this assignment keeps the same reference.
                levelParam = getLevelJobId(
                    levelParam, 
                    dataContainer.charaListData.userCharacters[indexNum].level, dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                //  デッキ編成情報にキャラクタIDが存在しているのか確認
                if (deckList != null)
                {
                    //  該当キャラクタ使用不可
                    disableImage.SetActive(true);
                    // A non-null userDeckCharacters array is treated as being in a deck: the tile
                    // cannot be sold, is tinted red and shows the equipped mark.
                    isAction = false;
                    viewImage.color = Color.red;

                    //  装備中インジケータ
                    equipmentMark.SetActive(true);

                    //  デッキ編成に登録がないので、変数を初期化
                    dataContainer.listWindowData.isSelected[indexNum] = false;
                    // The selection flag was cleared just above, so this hides the selected mark.
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);
                }
                else
                {
                    //  該当キャラクタがロック中の時
                    if (isLock == 1)
                    {
                        //  キャラクタ使用不可
                        disableImage.SetActive(true);

                        //  キャラクタ選択不可
                        isAction = false;

                        // A character locked after it was selected is deselected here,
                        // selectedLength goes down by one and SellButtonSwitchAction is invoked so
                        // the sell button matches the new count.
                        lockAction = true;

                        //  キャラクタを呼び出されたタイミングでロックを掛けられたものだった場合は、
                        //  選択解除
                        if (dataContainer.listWindowData.isSelected[indexNum])
                        {
                            //  フラグを下ろす
                            dataContainer.listWindowData.isSelected[indexNum] = false;
                            //  選択数をデクリメント
                            dataContainer.listWindowData.selectedLength--;
                            //  閾値のチェック
                            dataContainer.listWindowData.SellButtonSwitchAction.Invoke();
                        }
                    }

                    //  フレンド使用不可フラグが使用不可の時
                    if (useFriendFlag == 1)
                    {
                        //  キャラクタ使用不可
                        disableImage.SetActive(true);

                        // フレンド使用不可マスクを表示
                        useFriendImage.SetActive(true);

                        // A character marked unusable by the friend flag is tinted red like an
                        // equipped one.
                        viewImage.color = Color.red;

                        //  キャラクタ選択不可
                        isAction = false;

                        // The friend flag blocks selling just as a lock does.
                        lockAction = true;
                    }

                    // In sell mode disableImage doubles as the selected marker, matching
                    // CharaBaseAction, which switches it together with isSelected.
                    if(lockAction == false)
                    {
                        //　フラグをもとにマスクを制御。
                        disableImage.SetActive(dataContainer.listWindowData.isSelected[indexNum]);

                        // フレンド使用不可マスクを非表示
                        useFriendImage.SetActive(false);

                        //  キャラクタ選択可
                        isAction = true;

                        // The equipped mark is cleared only on this path; the locked and friend
                        // paths leave it as it was before.
                        equipmentMark.SetActive(false);
                    }

                    // 選択中マスクを制御 
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);
                }
                // End of sell mode; the selected mark was synced from isSelected on both the deck
                // and non-deck paths.
                break;

            //  キャラクタ編成画面からの呼び出し
            case eBaseType.SingleDeckCharaSelect:
                //  フレンド使用不可マスクを制御
                useFriendCheck();
                //  レベル表示を設定
                levelParam = getLevelJobId(
                    levelParam,
                    dataContainer.charaListData.userCharacters[indexNum].level, dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                // 途中でIDチェック
                for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
                {

                    // Checks each slot of the currently selected deck. A match disables the tile
                    // and breaks; each non-matching slot resets it to usable, so with the id in
                    // slot 2, slots 0 and 1 reset and slot 2 disables.
                    if ((setId == dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[i].userCharacterId))
                    {
                        //  キャラクタ使用不可
                        disableImage.SetActive(true);

                        //  キャラクタ選択不可
                        isAction = false;

                        // Red tint marks a character already placed in the deck being edited.
                        viewImage.color = Color.red;

                        // The equipped mark is shown only when the id matches a slot.
                        equipmentMark.SetActive(true);
                        break;
                    }


                    //  キャラクタ使用可
                    disableImage.SetActive(false);

                    //  キャラクタ選択可
                    isAction = true;
                    // Color.clear makes the tile image fully transparent, removing any earlier red
                    // tint.
                    viewImage.color = Color.clear;

                    equipmentMark.SetActive(false);


                }
                // End of single deck mode; the last iteration leaves the tile usable unless a slot
                // matched.
                break;

            //  ギルド機能
            case eBaseType.MultipleDeckCharaSelect:

                //  パーティ参加チェック用仮変数
                bool partyCheck = false;

                //  レベル表示を設定
                levelParam = getLevelJobId(
                    levelParam, 
                    dataContainer.charaListData.userCharacters[indexNum].level,
                    dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                //  フレンド使用不可マスクを制御
                useFriendCheck();
                //  同じキャラクタをリストに追加出来ないようにチェック
                for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
                {
                    // multipleSelectChara stores ids as strings, so setId is converted before
                    // comparing.
                    if (setId.ToString() == dataContainer.deckData.multipleSelectChara[i])
                    {
                        // Lets the reset block below be skipped when the character is already
                        // chosen.
                        partyCheck = true;
                        //  パーティ参加中にすることで、キャラクタ使用可否挙動を抑止
                        disableImage.SetActive(true);
                        //  トレードセンター選択状態に設定
                        dataContainer.listWindowData.isSelected[indexNum] = true;
                        // 選択中マスクを制御 
                        SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);
                        // Stops at the first match; the tile is marked selected in isSelected and
                        // shown with the disable overlay.
                        break;
                    }
                }

                // No slot holds this character, so its shared selection flag is cleared and the
                // tile made selectable.
                if (partyCheck == false)
                {
                    //  パーティ参加中にすることで、キャラクタ使用可否挙動を抑止
                    disableImage.SetActive(false);
                    //  トレードセンター選択状態に設定
                    dataContainer.listWindowData.isSelected[indexNum] = false;
                    // 選択中マスクを制御 
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);
                    // isAction is set here only; the matched path leaves it unchanged.
                    isAction = true;
                }
                // End of party selection mode; either path leaves isSelected[indexNum] and the
                // selected mark in agreement.
                break;

            //  キャラクタ成長画面からの呼び出し
            case eBaseType.Strengthening:
                //  レベル表示を設定
                levelParam = getLevelJobId(
                    levelParam, 
                    dataContainer.charaListData.userCharacters[indexNum].level,
                    dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                //  デッキ編成情報にキャラクタIDが存在しているのか確認
                if (deckList != null)
                {
                    // プレイヤーデータやユーザデータと関わってくるのは、この個所なので、不定期に機能しない場合
                    // strengthensceneから入った際の制御の確認

                    //  デッキ編成に登録がないので、変数を初期化
                    dataContainer.listWindowData.isSelected[indexNum] = false;

                    //  装備インジケータ
                    equipmentMark.SetActive(true);

                    // 選択中マスクを制御 
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);

                }
                else
                {
                    //  該当キャラクタがロック中の時
                    if (isLock == 1)
                    {
                        // In growth mode a lock only clears a material selection and keeps the
                        // equipped mark; it does not set isAction or disableImage.
                        lockAction = true;

                        //  強化素材として選択の解除
                        if (dataContainer.listWindowData.isSelected[indexNum])
                        {
                            //  フラグを下ろす
                            dataContainer.listWindowData.isSelected[indexNum] = false;
                        }
                    }

                    //  フレンド使用不可フラグが使用不可の時
                    if (useFriendFlag == 1)
                    {
                        //  キャラクタ使用不可
                        useFriendImage.SetActive(true);

                        // The friend flag shows its mask and, like a lock, keeps the equipped mark
                        // from being cleared.
                        lockAction = true;

                    }

                    if (lockAction == false)
                    {
                        // The equipped mark is cleared only when neither a lock nor the friend
                        // flag applies.
                        equipmentMark.SetActive(false);
                    }

                    // 選択中マスクを制御 
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);
                }
                // End of growth mode; taps here go to the ability board whatever the overlay
                // state.
                break;
            //  所持キャラ一覧機能
            case eBaseType.list:

                //  レベル表示を設定
                levelParam = getLevelJobId(
                    levelParam, 
                    dataContainer.charaListData.userCharacters[indexNum].level,
                    dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                //  デッキ編成情報にキャラクタIDが存在しているのか確認
                if (deckList != null)
                {
                    // プレイヤーデータやユーザデータと関わってくるのは、この個所なので、不定期に機能しない場合
                    // strengthensceneから入った際の制御の確認

                    //  デッキ編成に登録がないので、変数を初期化
                    dataContainer.listWindowData.isSelected[indexNum] = false;

                    //  装備インジケータ
                    equipmentMark.SetActive(true);

                    // 選択中マスクを制御 
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);

                }
                else
                {
                    //  該当キャラクタがロック中の時
                    if (isLock == 1)
                    {
                        // The owned list mode repeats the growth mode rules: a lock clears any
                        // selection without disabling the tile.
                        lockAction = true;

                        //  強化素材として選択の解除
                        if (dataContainer.listWindowData.isSelected[indexNum])
                        {
                            //  フラグを下ろす
                            dataContainer.listWindowData.isSelected[indexNum] = false;
                        }
                    }

                    //  フレンド使用不可フラグが使用不可の時
                    if (useFriendFlag == 1)
                    {
                        //  キャラクタ使用不可
                        useFriendImage.SetActive(true);

                        // The friend flag only shows its mask in this mode.
                        lockAction = true;

                    }

                    if (lockAction == false)
                    {
                        // Clears the equipped mark only when neither a lock nor the friend flag
                        // applied.
                        equipmentMark.SetActive(false);
                    }

                    // 選択中マスクを制御 
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);
                }


                // End of owned list mode; a tap here opens the character status screen.
                break;
            //  フレンドキャラ選択機能
            case eBaseType.UseFriendCharaSelect:

                //  レベル表示を設定
                levelParam = getLevelJobId(
                    levelParam, 
                    dataContainer.charaListData.userCharacters[indexNum].level,
                    dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                //  サーバに設定されているフレンドキャラクタIDと一致している場合。
                if (setId == dataContainer.deckData.userFriendCharacter.userCharacterId)
                {
                    //  キャラクタ使用不可にクロスゲージ表示
                    disableImage.SetActive(true);

                    // フレンド使用不可マスクを表示。
                    useFriendImage.SetActive(true);

                    //  キャラクタ選択不可
                    isAction = false;

                    //  赤く表示
                    viewImage.color = Color.red;
                }
                else
                {
                    //  キャラクタ使用可
                    disableImage.SetActive(false);

                    // フレンド使用不可マスクを非表示。
                    useFriendImage.SetActive(false);

                    //  キャラクタ選択可
                    isAction = true;

                    //  透明
                    viewImage.color = Color.clear;
                }
                // Usability in friend selection depends only on whether this character is the
                // friend character already set on the server, which is disabled, masked and tinted
                // red.
                break;
            //  アイテム使用時
            case eBaseType.ItemUseCharaSelect:

                //  レベル表示を設定
                levelParam = getLevelJobId(
                    levelParam,
                    dataContainer.charaListData.userCharacters[indexNum].level, dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                //  経験値上昇アイテムを選択した場合は、全キャラクターは選択可
                if (dataContainer.itemListData.userItems[dataContainer.itemListData.selectItemListNum].itemEffectId == 1)
                {
                    //  ここから制限処理
                    //  進化まで解放済みで、成長段階がen(最大であること)
                    if (potentialLevelId >= 5)
                    {
                        //  キャラクタ使用不可にクロスゲージ表示
                        disableImage.SetActive(true);

                        //  赤く表示
                        viewImage.color = Color.red;

                        //  キャラクタ選択不可
                        isAction = false;
                    }
                    else
                    {
                        //  キャラクタ使用不可にクロスゲージ消す
                        disableImage.SetActive(false);

                        //  透明にする
                        viewImage.color = Color.clear;

                        //  キャラクタ選択可
                        isAction = true;
                    }


                }
                else
                {
                    //  キャラクタ使用不可にクロスゲージ全て消す
                    disableImage.SetActive(false);

                    //  透明にする
                    viewImage.color = Color.clear;

                    //  キャラクタ選択可
                    isAction = true;
                }
                // Only an item whose itemEffectId is 1 restricts targets: a potentialLevelId of 5
                // or more disables the tile, so 4 stays selectable and 5 does not. Any other item
                // leaves every tile selectable.
                break;

            default:
                // An unknown mode only logs; the sprites, frame, level and lock mark set before
                // the switch stay, and the overlays keep their earlier state.
                Debug.Log("ListCharaBase::SetCharaBaseParam() ouf of range, baseType:" + baseType);
                break;
        }
    }

    /// <summary>
    /// Shows the friend mask only when useFriendFlag is exactly 1; any other value hides it.
    /// </summary>
    private void useFriendCheck()
    {
        //  フレンド使用不可であれば表示する。
        if (useFriendFlag == 1)
        {
            //  フレンド使用不可マスクを制御
            useFriendImage.SetActive(true);
        }
        else
        {
            //  フレンド使用不可マスクを制御
            useFriendImage.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the public isSelect field and the selected mark in step with the value passed in,
    /// which callers take from listWindowData.isSelected.
    /// </summary>
    private void SelectedSwitch(bool selected)
    {
        Debug.Log("ListCharaBase::SelectedSwitch() selected:" + selected);
        // isSelect is public, so other objects can read the tile's selection state from here.
        isSelect = selected;

        if (isSelect)
        {
            selectedImage.SetActive(true);
        }
        else
        {
            selectedImage.SetActive(false);
        }
    }

    /// <summary>
    /// 行動不能フラグ管理メソッド
    /// </summary>
    public void CharaBaseAction()
    {
        // Dispatches on the mode stored by SetCharaBaseParam; a tile touched before it is bound
        // has the default mode list and opens the status screen.
        Debug.Log("ListCharaBase::CharaBaseAction() charaBaseType:" + charaBaseType);
        switch (charaBaseType)
        {
            //  所持キャラ一覧用
            case eBaseType.list:

                Debug.Log("id:" + setId);
                // The owned list ignores isAction, so locked or equipped characters can still be
                // viewed.
                ShowCharaDetail();

                break;

            case eBaseType.Strengthening:
                // Growth mode does not check isAction; the ability board receives the id through
                // the shared container before the transition.
                dataContainer.abilityBoardTransitionData.selectCharacterId = setId;
                transitionButton = gameObject.GetComponent<TransitionButton>();
                transitionButton.TransitionMode = TransitionMode.Transition;
                // Only the first path entry is replaced; the rest of PathList stays as set on the
                // component.
                transitionButton.PathList[0] = "SamplePanels/Main/AbilityBoard/AbilityBoard";
                transitionButton.DoTransition();
                break;

            //  売却機能用
            case eBaseType.Sell:
                // Tiles disabled by a deck, lock or the friend flag ignore taps.
                if (isAction == true)
                {
                    // Tapping a selected tile always deselects it; an unselected tile is added
                    // only while selectedLength is below sellCharaMaxNum, so at the limit the tap
                    // leaves the state unchanged.
                    if (dataContainer.listWindowData.isSelected[indexNum] == true)
                    {
                        //  選択を解除
                        dataContainer.listWindowData.isSelected[indexNum] = false;
                        //  呼び出し元のoff表示を消す
                        disableImage.SetActive(false);
                        //  選択数をデクリメント
                        dataContainer.listWindowData.selectedLength--;


                    }
                    else if (ConstantValue.Party.sellCharaMaxNum > dataContainer.listWindowData.selectedLength)
                    {
                        //  選択を追加
                        dataContainer.listWindowData.isSelected[indexNum] = true;
                        //  呼び出し元のoff表示をつける
                        disableImage.SetActive(true);
                        //  選択数をインクリメント
                        dataContainer.listWindowData.selectedLength++;
                    }

                    // Logs the shared count after the toggle, before the sell button is updated.
                    Debug.Log("ListCharaBase::CharaBaseAction() selectedLength:" + dataContainer.listWindowData.selectedLength);

                    // Syncs the selected mark with the shared flag, which is still updated when
                    // the limit blocked the selection.
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);

                    //  売却ボタンのロールをかける処理
                    dataContainer.listWindowData.SellButtonSwitchAction.Invoke();
                }

                break;

            //  キャラクタ編成画面からの呼び出し
            case eBaseType.SingleDeckCharaSelect:
                // The request carries one id per deck slot, with only the slot being edited
                // filled.
                Debug.Log("id:" + setId);
                //  行動不能フラグ管理
                if (isAction == true)
                {
                    //  送信情報を初期化 送信情報取得と戻り画面指定
                    setDeckCharaId = new string[ConstantValue.Party.deckCharaMaxNum];
                    // With three slots, selectDeckBaseNum 1 and id 42, the array is empty, "42",
                    // empty, and the join below gives ",42,".
                    for (int i = 0; i < ConstantValue.Party.deckCharaMaxNum; i++)
                    {
                        if (i == dataContainer.deckData.selectDeckBaseNum)
                        {
                            setDeckCharaId[i] = setId.ToString();
                        }
                        else
                        {
                            setDeckCharaId[i] = string.Empty;
                        }
                    }

                    //  デッキ編成処理
                    sendCharaId = string.Join(",", setDeckCharaId, 0, ConstantValue.Party.deckCharaMaxNum);

                    //  ロードアイコン表示
                    loadingPanelController.EnableLoadingIconAndBackground();
                    //  パーティ編成処理
                    serverRequest.PostDeckOrganize(dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].id, sendCharaId, CharaBaseActionSucceeded, CharaBaseActionFailed);
                }
                // The screen stays under the loading panel until CharaBaseActionSucceeded or
                // CharaBaseActionFailed runs.
                break;

            //  パーティ編成画面からの呼び出し
            case eBaseType.MultipleDeckCharaSelect:
                // Party selection keeps its count in deckData.selectedLength, not the sell counter
                // in listWindowData.
                if (isAction == true)
                {
                    // Deselecting has no limit; selecting is allowed only while fewer than
                    // deckCharaMaxNum characters are chosen.
                    if (dataContainer.listWindowData.isSelected[indexNum] == true)
                    {
                        //  選択を解除
                        dataContainer.listWindowData.isSelected[indexNum] = false;
                        //  選択数をデクリメント
                        dataContainer.deckData.selectedLength--;
                        //  Offイメージを消す
                        disableImage.SetActive(false);
                        // CharaSelectAction and CharaSelectAddAction get the same arguments for
                        // deselecting and selecting; the updated shared flag is the only
                        // difference between the two calls.
                        dataContainer.deckData.CharaSelectAction.Invoke(userCharacterId, iconImage,dataContainer.charaListData.userCharacters[indexNum].jobImage1);
                        //  情報の追加
                        dataContainer.deckData.CharaSelectAddAction.Invoke(
                            userCharacterId,
                            dataContainer.charaListData.userCharacters[indexNum].potentialLevelId,
                            dataContainer.charaListData.userCharacters[indexNum].level, 
                            dataContainer.charaListData.userCharacters[indexNum].baseJobId);

                    }
                    else if (ConstantValue.Party.deckCharaMaxNum > dataContainer.deckData.selectedLength)
                    {
                        //  選択をつける
                        dataContainer.listWindowData.isSelected[indexNum] = true;
                        //  選択数をインクリメント
                        dataContainer.deckData.selectedLength++;
                        //  Offイメージをつける
                        disableImage.SetActive(true);
                        // The image ids are sent so the receiving screen can draw the chosen
                        // character.
                        dataContainer.deckData.CharaSelectAction.Invoke(userCharacterId, iconImage, dataContainer.charaListData.userCharacters[indexNum].jobImage1);

                        //  情報の追加
                        dataContainer.deckData.CharaSelectAddAction.Invoke(
                             userCharacterId,
                             dataContainer.charaListData.userCharacters[indexNum].potentialLevelId,
                             dataContainer.charaListData.userCharacters[indexNum].level,
                             dataContainer.charaListData.userCharacters[indexNum].baseJobId);
                        
                    }

                    // Logs the party count after the toggle.
                    Debug.Log("ListCharaBase::CharaBaseAction() selectedLength:" + dataContainer.deckData.selectedLength);

                    // Brings the selected mark in line with the flag, including when the limit
                    // blocked a new selection.
                    SelectedSwitch(dataContainer.listWindowData.isSelected[indexNum]);
                }
                // End of party selection taps; blocked taps change nothing and send no callbacks.
                break;

            //  フレンドキャラ使用選択時
            case eBaseType.UseFriendCharaSelect:

                //  行動不能フラグ管理
                if (isAction == true)
                {
                    //  ロードアイコン表示
                    loadingPanelController.EnableLoadingIconAndBackground();
                    //  フレンドキャラ使用設定処理
                    serverRequest.PostFriendUseChara(userCharacterId.ToString(), CharaBaseActionSucceeded, CharaBaseActionFailed);
                }
                // Only a selectable tile sends the request; the loading panel stays up until a
                // callback hides it.
                break;

            //  アイテム使用時
            case eBaseType.ItemUseCharaSelect:
                //  行動不能フラグ管理
                if (isAction == true)
                {
                    // The target's id, name, list index and current potential level are stored
                    // before the confirmation popup opens, so the popup and later item screens can
                    // use them.
                    Debug.Log("id:" + setId);
                    //  アイテム使用キャラID
                    dataContainer.itemListData.useItemTargetId = userCharacterId;

                    //  アイテム使用キャラ名
                    dataContainer.itemListData.useItemTargetName = characteraName;

                    //  アイテム使用時のキャラクタリストのインデックス番号
                    dataContainer.itemListData.useItemTargetCharacterIndex = indexNum;

                    //  アイテム使用前の進化レベル
                    dataContainer.itemListData.beforePotentialLevel =
                        dataContainer.charaListData.userCharacters[indexNum].potentialLevelId;

                    

                    //  使用確認ポップアップ表示処理
                    transitionButton = gameObject.GetComponent<TransitionButton>();
                    // The confirmation opens as a popup over the list.
                    transitionButton.TransitionMode = TransitionMode.OpenPopup;
                    transitionButton.Path = "SamplePanels/Main/Party/Popup/UseItemConfirmPopup";
                    transitionButton.DoTransition();

                }
                // A blocked tile opens no popup and changes no item data.
                break;

            // Unlisted modes ignore taps.
            default:
                break;
        }
    }

    /// <summary>
    /// Opens the character status window under the header, using the same hand-off fields as the
    /// long hold popup.
    /// </summary>
    private void ShowCharaDetail()
    {
        Debug.Log("SetListCharaId::SetId()");
        //  キャラクタリストからキャラクタのステータス確認用画面に遷移するための処理
        transitionButton = gameObject.GetComponent<TransitionButton>();
        // A full transition replacing the current screen, with two path entries to show.
        transitionButton.TransitionMode = TransitionMode.Transition;
        transitionButton.PathList[0] = "SamplePanels/Main/Header";
        transitionButton.PathList[1] = "SamplePanels/Main/Party/WIndow/CharaStatus";
        // The transition source must be registered before DoTransition so the status window can
        // return here.
        registTransitionSource.transitionSource =
            GameObject.FindWithTag("TransitionSourceManager").GetComponent<global::TransitionSource>();
        registTransitionSource.RegistSource();

        //  画面遷移時にデータを持たせる
        dataContainer.charaListData.selectCharaListNum = sendCharaListNum;
        // Set before the transition so the status window reads this character.
        dataContainer.charaStatusData.targetUserCharacterID = userCharacterId;
        // Asks the list to refresh when the user comes back.
        dataContainer.listWindowData.isUpdateListAction = true;
        //  画面遷移処理（キャラクタリストからキャラクタのステータス確認用画面）
        transitionButton.DoTransition();
    }

    /// <summary>
    /// 通信成功時のメソッド
    /// </summary>
    private void CharaBaseActionSucceeded()
    {
        // Called by ServerRequest after the deck or friend request succeeds.
        Debug.Log("ListCharaBase::CharaBaseActionSucceeded()");
        // The loading panel is hidden before any navigation starts.
        loadingPanelController.DisableLoadingIconAndBackground(false);
        Debug.Log("ListCharaBase::CharaBaseActionSucceeded() baseType:" + charaBaseType);
        // Only the two modes that send requests here need work after success; the other cases do
        // nothing.
        switch (charaBaseType)
        {
            case eBaseType.list:
                break;
            case eBaseType.Strengthening:
                break;
            case eBaseType.Sell:

                break;

            case eBaseType.SingleDeckCharaSelect:
                // Requires an object named CharaSelect with SingleCharaSelect; isPhaseShift is set
                // before the back button's path is replaced and run.
                GameObject.Find("CharaSelect").GetComponent<SingleCharaSelect>().isPhaseShift = true;

                //  戻るボタンの遷移先のホームをキャラ編成に変更して戻る
                getTransitionPath = GameObject.Find("BackButton").GetComponent<ReplaceTransitionPath>();
                // Runs the back button's path replacement so the user returns to deck editing.
                getTransitionPath.GetTransitionPathRun();

                break;

            case eBaseType.UseFriendCharaSelect:


                // After the friend character is set, the back button's transition returns to the
                // previous screen.
                GameObject.Find("BackButton").GetComponent<TransitionButton>().DoTransition();

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 通信失敗時のメソッド
    /// </summary>
    private void CharaBaseActionFailed(string errorCode)
    {
        // errorCode is not used; every failure is handled the same way.
        Debug.Log("ListCharaBase::CharaBaseActionFailed()");

        //  ロードアイコン非表示
        loadingPanelController.DisableLoadingIconAndBackground(false);

        // Navigates with the TransitionButton on the server request object.
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }



    /// <summary>
    /// Accepts the potential level as a digit or a rank letter, so 1 to 6 match E, D, C, B, A and
    /// S; for example potentialLevelId 3 becomes "3" and loads CharaBaseFrameC.
    /// </summary>
    public static Sprite getFlame(string potentialId)
    {
        // Remains null for unmatched input, which the caller assigns to the frame sprite.
        Sprite result = null;
        switch (potentialId)
        {
            case "1":
            case "E":
                result = ResourceManager.Instance.GetSprite("UI_Party", "CharaBaseFrameE");
                break;
            case "2":
            case "D":
                result = ResourceManager.Instance.GetSprite("UI_Party", "CharaBaseFrameD");
                break;
            case "3":
            case "C":
                result = ResourceManager.Instance.GetSprite("UI_Party", "CharaBaseFrameC");
                break;
            case "4":
            case "B":
                result = ResourceManager.Instance.GetSprite("UI_Party", "CharaBaseFrameB");
                break;
            case "5":
            case "A":
                result = ResourceManager.Instance.GetSprite("UI_Party", "CharaBaseFrameA");
                break;
            case "6":
            case "S":
                result = ResourceManager.Instance.GetSprite("UI_Party", "CharaBaseFrameS");
                break;
            default:
                // Any other string, such as "0" or "7", logs an error and returns null.
                Debug.LogError("SetSelectDeckChara::DispSellCharaFrame() potentialLevelId:" + potentialId);
                break;
        }

        // Returns the sprite chosen by the switch, or null for unmatched input.
        return result;
    }





    /// <summary>
    /// charalistとcharaselect用
    /// </summary>
    /// <param name="baseText"></param>
    /// <param name="Level"></param>
    /// <param name="characterType"></param>
    /// <remarks>
    /// eBaseType 表記を汎用性を持たせる為、ボツ
    /// </remarks>
    public static Text getLevel(Text baseText, int Level,int characterType = 0)
    {
        // The returned Text is the same object passed in, so the caller's label is changed
        // directly.
        Text result = baseText;
        // This start value is always replaced, because every branch passes textColor as an out
        // argument.
        Color textColor = baseText.color;
        // characterType 0 or 1 keeps the existing text in the normal colour; at 2 or more, level
        // 100 becomes "MAX" and other levels use the orange colour, so getLevel(t, 100, 2) gives
        // MAX and getLevel(t, 100, 1) keeps the number.
        if (characterType <= 1)
        {
            // ２進化未満
            ColorUtility.TryParseHtmlString(hexTextColorNomal, out textColor);
        }
        else if (Level == 100)
        {
            result.text = "MAX";
            // MAXレベル
            ColorUtility.TryParseHtmlString(hexTextColorMAX, out textColor);
        }
        else
        {
            // ２進化以上
            ColorUtility.TryParseHtmlString(hexTextColorSinka, out textColor);
        }
        // The colour is applied in every branch; the text changes only at MAX.
        result.color = textColor;
        return result;
    }


    /// <summary>
    /// stregthen,listステータス表示用 
    /// </summary>
    /// <param name="Level"></param>
    /// <param name="baseJobId"></param>
    public static string getLevelStr(int Level, int baseJobId = 0)
    {
        // Only a character with a positive baseJobId at level 100 reads MAX, so (100, 3) gives
        // "MAX" and (100, 0) gives "100".
        string result = Level.ToString();
        if (baseJobId > 0 && Level == 100)
        {
            result = "MAX";
        }
        return result;
    }

    /// <summary>
    /// stregthen,listレベル用
    /// </summary>
    /// <param name="baseText"></param>
    /// <param name="Level"></param>
    /// <param name="baseJobId"></param>
    /// <remarks>
    /// eBaseTyp表記を汎用性を持たせる為、ボツ
    /// </remarks>
    public static Text getLevelJobId(Text baseText, int Level, int baseJobId = 0)
    {
        // Changes and returns the same Text; SetCharaBaseParam writes the number first, so only
        // the MAX case replaces it.
        Text result = baseText;
        Color textColor = baseText.color;
        // Only baseJobId 0 uses the normal colour; negative values reach the other branches,
        // unlike getLevelStr, which needs a positive id.
        if (baseJobId == 0)
        {
            ColorUtility.TryParseHtmlString(hexTextColorNomal, out textColor);
        }
        else if (Level == 100)
        {
            // For example level 100 with baseJobId 5 shows MAX in the MAX colour, while level 80
            // with baseJobId 5 keeps "80" in orange.
            result.text = "MAX";
            ColorUtility.TryParseHtmlString(hexTextColorMAX, out textColor);
        }
        else
        {
            ColorUtility.TryParseHtmlString(hexTextColorSinka, out textColor);
        }
        // Whatever branch ran, the parsed colour is written back to the Text.
        result.color = textColor;
        return result;
    }
    

    public static Sprite getJobIcon()
    {
        Sprite result = null;


        return result;
    }




}
