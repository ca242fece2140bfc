/*
 * Builds and drives a ring-shaped ability board screen for one selected character. On a panel
 * update it fetches the board and then the character detail from the server, and lays out a center
 * mass and two rings of eight masses joined by lines, reflecting each ability's learned flag. One
 * index ties it all together: 0 for the center and 1 + ring * 8 + position on the rings, shared by
 * the ability array, the mass and effect grids, the line connection table and the toggle
 * selection. Selecting masses sums their seed cost and enables the action buttons, and the
 * level-up, mastery and rebirth flows run through shared transition data. Start registers
 * callbacks there that other screens invoke, and OnDestroy clears them. A release plays particle
 * effects per mass, lights each line once both its ends are learned, and re-checks the board to
 * choose between the level-up, rebirth and mastery buttons.
 */
using System; //这种using主要是引入.Net Framework类库。Unity是基于.Net Framework的。
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using System.Linq;
///<summary>
///能力板トップ画面挙動管理コントローラ
///</summary>
public class AbilityBoardTopDisp : TransitionPanel
{
    /// <summary>Mass（マス）のリソースパス</summary>
    private const string MASS_PREFAB_PATH = "SamplePanels/Main/AbilityBoard/MassObject";
    /// <summary>MassEffect（マスエフェクト）のリソースパス</summary>
    private const string MASS_EFFECT_PREFAB_PATH = "SamplePanels/Main/AbilityBoard/Effect/MassObjectEffect";
    /// <summary>Line（ライン）のリソースパス</summary>
    private const string LINE_PREFAB_PATH = "SamplePanels/Main/AbilityBoard/LineObject";

    /// <summary>
    /// Shaken as a whole by MasterMasteryEvent and CharacterCompletedEvent.
    /// </summary>
    [SerializeField]
    /// <summary>能力板ゲームオブジェクト</summary>
    private GameObject boardBase;
    /// <summary>
    /// Parent of the mass prefabs. Its ToggleGroup is fetched in Start and every mass toggle is
    /// registered with it, and ChangeBoardEvent destroys all its children before a redraw.
    /// </summary>
    [SerializeField]
    /// <summary>マスの親ゲームオブジェクト</summary>
    private GameObject massBase;
    /// <summary>
    /// Line positions are computed from the masses' local positions under massBase and applied as
    /// local positions under this parent, so the two parents need matching transforms for lines to
    /// meet their masses.
    /// </summary>
    [SerializeField]
    /// <summary>ラインの親ゲームオブジェクト</summary>
    private GameObject lineBase;
    /// <summary>
    /// Parent of the per-mass effect objects, which sit at one hundredth of the mass positions with
    /// z = 5. ChangeBoardEvent keeps only its first child when clearing it.
    /// </summary>
    [SerializeField]
    /// <summary>能力板エフェクトベースのゲームオブジェクト</summary>
    private GameObject abilityboardLayer;
    /// <summary>
    /// Turned on by CheckBoardAndPerform only while all 17 abilities are learned, and turned off
    /// otherwise.
    /// </summary>
    [SerializeField]
    /// <summary>能力板エフェクトのゲームオブジェクト</summary>
    private GameObject boardEffect;
    /// <summary>
    /// Shows the first-board sprite when the center ability's round is 1 and the second-board
    /// sprite otherwise; ChangeBoardEvent forces the second one.
    /// </summary>
    [SerializeField]
    /// <summary>能力板を表示するスプライトレンダラー</summary>
    private SpriteRenderer boardImageRenderer;
    /// <summary>操作をブロックするパネル</summary>
    [SerializeField]
    private GameObject blockPanel;
    /// <summary>キャラ名のテキスト</summary>
    [SerializeField]
    private Text charaNameText;
    /// <summary>キャラレベルのテキスト</summary>
    [SerializeField]
    private Text charaLevelText;
    /// <summary>キャラアイコンのイメージ</summary>
    [SerializeField]
    private Image charaIconImage;
    /// <summary>職種のイメージ</summary>
    [SerializeField]
    private Image jobIconImage;
    /// <summary>職種名のテキスト</summary>
    [SerializeField]
    private Text jobNameText;
    /// <summary>必要な種数のラベル</summary>
    [SerializeField]
    private Text needStoneLabel;
    /// <summary>必要な種数のテキスト</summary>
    [SerializeField]
    private Text needStoneText;
    /// <summary>現在の種数のテキスト</summary>
    [SerializeField]
    private Text currentStoneText;
    /// <summary>レベルアップボタン</summary>
    [SerializeField]
    private Button levelUpButton;
    /// <summary>生まれ変わるボタン</summary>
    [SerializeField]
    private Button changeButton;
    /// <summary>習得ボタン</summary>
    [SerializeField]
    private Button masteryButton;
    /// <summary>ボタンの状態</summary>
    private enum ButtonState
    {
        /// <summary>
        /// Selects which action button SetButtonState shows. SetReleaseData updates interactability
        /// only in the levelUp and mastery states.
        /// </summary>
        levelUp,
        change,
        mastery
    }

    /// <summary>現在表示しているボタンの状態</summary>
    private ButtonState currentButtonState = ButtonState.levelUp;
    /// <summary>マスのトグルグループ</summary>
    private ToggleGroup massToggleGroup;

    /// <summary>マスの表示状態</summary>
    private enum MassSpriteState
    {
        /// <summary>
        /// The numeric value of each state is used directly as the index into a mass sprite array,
        /// so None, Release and Learned pick entries 0, 1 and 2, and each array needs at least
        /// three sprites.
        /// </summary>
        None,
        Release,
        Learned
    }
    /// <summary>マスの種類</summary>
    private enum MassType
    {
        /// <summary>
        /// Values are cast straight from each ability's abilityTypeId. None, and any value outside
        /// the listed ones, falls back to the skill sprites in SetMassImage.
        /// </summary>
        None = -1,
        Skill,
        HitPoint,
        Attack,
        Defence,
        Heal,
        Agility
    }
    /// <summary>Mass（マス）の名前</summary>
    private const string MASS_NAME = "MassObject";
    /// <summary>Line（ライン）の名前</summary>
    private const string LINE_NAME = "LineObject";
    /// <summary>リングの数</summary>
    private const int RING_NUM = 2;
    /// <summary>周回のマス数</summary>
    private const int RING_MASS_NUM = 8;
    /// <summary>マスの最大数</summary>
    private const int MASS_MAX_NUM = RING_NUM * RING_MASS_NUM;
    /// <summary>ラインの最大数</summary>
    private const int LINE_MAX_NUM = MASS_MAX_NUM * 2;
    /// <summary>接続数</summary>
    private const int CONNECT_NUM = 4;
    /// <summary>無効な値</summary>
    private const int INVALID_INDEX = -1;
    /// <summary>
    /// Indices 0 to 15 are radial lines: line i ends at ring mass i (row i / 8, column i % 8) and
    /// starts at the center for the first ring, or at the same column on the inner ring. Indices 16
    /// to 31 join ring mass i - 16 to the next mass clockwise on its ring.
    /// </summary>
    private GameObject[] lineObjectList;
    /// <summary>
    /// Per line, how many of its two end masses are learned. SetLightLine lights a line when its
    /// count reaches 2, and CreateLine resets all counts before a rebuild.
    /// </summary>
    private int[] enableLineLight;
    private int[] centerConnectIndex;
    /// <summary>
    /// Row i lists up to four lines touching ring mass i (ability index i + 1): its radial line,
    /// the ring line to the next mass, the ring line from the previous mass, and, for the inner
    /// ring only, the radial line out to the outer ring. The fourth entry is INVALID_INDEX for the
    /// outer ring.
    /// </summary>
    private int[,] massConnectIndex;
    /// <summary>マスのサイズ</summary>
    private const float MASS_SIZE = 130.0f;
    ///  <summary>リング１周のサイズ</summary>
    private const float MAX_RING_SIZE = 400.0f;

    /// <summary>Massのゲームオブジェクト</summary>
    GameObject[,] massObjectList;
    /// <summary>Massのゲームオブジェクト(中央)</summary>
    GameObject massCenterObject;
    /// <summary>Massの種類</summary>
    MassType[,] massTypeList;
    /// <summary>Massの種類(中央)</summary>
    MassType massCenterType;
    /// <summary>データコンテナ</summary>
    private DataContainer dataContainer;
    /// <summary>ローデイングパネルコントローラー</summary>
    LoadingPanelController loadingPanelController;
    /// <summary>サーバーリクエスト</summary>
    private ServerRequest serverRequest;
    /// <summary>成功した時の動作</summary>
    private System.Action succeeded;
    /// <summary>失敗した時の動作</summary>
    private System.Action failed;
    /// <summary>
    /// Effect objects per [row, column], holding the sprite renderer, particle effects and learned
    /// effect. The center's effect object is kept in the next field, and OnDestroy destroys both.
    /// </summary>
    private GameObject[,] massEffectObjectList;
    private GameObject massEffectCenterObject;
    #region SerializeField
    /// <summary>画面が上下に震える強度</summary>
    private const float VERTICAL_SHAKE = 0.5f;
    /// <summary>画面が左右に震える強度</summary>
    private const float HORIZONTAL_SHAKE = 0.1f;
    /// <summary>震える時間</summary>
    private const float SHAKE_TIME = 3.0f;
    /// <summary>
    /// Shared by the level-up and mastery buttons; isMastery in the transition data tells the two
    /// flows apart.
    /// </summary>
    [SerializeField]
    /// <summary>レベルアップトランジション</summary>
    private TransitionButton levelUpTransition;
    /// <summary>
    /// Run by ReleaseMassList after the last selected mass's release effect has finished.
    /// </summary>
    [SerializeField]
    /// <summary>レベルアップステータストランジション</summary>
    private TransitionButton levelUpStatusTransition;

    /// <summary>
    /// Run by OnClickChangeButton, whose button is shown only after a first board is fully learned.
    /// </summary>
    [SerializeField]
    /// <summary>種の選択トランジション</summary>
    private TransitionButton selectChangeTransition;
    /// <summary>
    /// Run by ShakeTimer once SHAKE_TIME seconds of shaking have elapsed.
    /// </summary>
    [SerializeField]
    /// <summary>習得演出用トランジション</summary>
    private TransitionButton masteryEffectTransition;
    [SerializeField]
    /// <summary>戻るボタン</summary>
    private ReplaceTransitionPath backButton;
    [SerializeField]
    /// <summary>デバック用リリースボタン</summary>
    private GameObject debugReleaseButton;
    /// <summary>
    /// Like the other five arrays below, indexed by (int)MassSpriteState.
    /// </summary>
    [SerializeField]
    /// <summary>マスのスプライト配列（スキル）</summary>
    private Sprite[] massListSkill;
    [SerializeField]
    /// <summary>マスのスプライト配列（HP）</summary>
    private Sprite[] massListHitPoint;
    [SerializeField]
    /// <summary>マスのスプライト配列（攻撃）</summary>
    private Sprite[] massListAttack;
    [SerializeField]
    /// <summary>マスのスプライト配列（守備）</summary>
    private Sprite[] massListDefence;
    [SerializeField]
    /// <summary>マスのスプライト配列（回復）</summary>
    private Sprite[] massListHeal;
    [SerializeField]
    /// <summary>マスのスプライト配列（素早さ）</summary>
    private Sprite[] massListAgility;
    /// <summary>
    /// Swapped onto a line once both its end masses are learned. Only a rebuild of the lines brings
    /// back the prefab's unlit sprite.
    /// </summary>
    [SerializeField]
    /// <summary>ライン</summary>
    private Sprite LineLight;
    #endregion

    #region Material
    // 標準マテリアル
    private Material defaultSpriteMatrial;
    // グレースケールマテリアル
    private Material grayScaleSpriteMatrial;
    #endregion
    #region MonoBehaviour
    /// <summary>
    /// Allocates the fixed-size grids before any data arrives: 2 x 8 masses and effects, a 16 x 4
    /// connection table and 32 lines, matching RING_NUM, RING_MASS_NUM, CONNECT_NUM and
    /// LINE_MAX_NUM.
    /// </summary>
    void Awake()
    {
        massObjectList = new GameObject[RING_NUM, RING_MASS_NUM];
        massEffectObjectList = new GameObject[RING_NUM, RING_MASS_NUM];
        centerConnectIndex = new int[RING_MASS_NUM];
        massConnectIndex = new int[MASS_MAX_NUM, CONNECT_NUM];
        lineObjectList = new GameObject[LINE_MAX_NUM];
        enableLineLight = new int[LINE_MAX_NUM];
    }
    /// <summary>
    /// 画面表示時に取得したデータを反映する（遷移アニメーションの際に自動で呼ばれる）
    /// </summary>
    /// <param name="succeeded">成功した時の動作</param>
    /// <param name="failed">失敗した時の動作</param>
    /// <param name="obj">対象のゲームオブジェクト</param>
    protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
    {
        // ローディングパネルコントローラーの取得
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        // サーバーコネクションマネージャ
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        // Start reads this field to register its handlers, so it depends on PanelUpdate having run
        // before it. Every later callback also uses this reference.
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        //操作制限開始
        FadeManager.Instance.EnableUIBlock(true);
        // Fades to black at once (zero duration) so the board stays hidden while the server calls
        // run. StartAbilityBoardDisp fades back in after building it.
        FadeManager.Instance.StartFadeOut(Color.black, 0f);
        loadingPanelController.EnableLoadingIconAndBackground();

        // Kept so that whichever path ends the request chain, success or ConnectionFailed, can
        // report back to the transition system.
        this.succeeded = succeeded;
        this.failed = failed;

        // Starts a two-step chain: the board request, then on success the character detail
        // request. Both steps share ConnectionFailed for errors.
        serverRequest.GetAbilityboard(dataContainer.abilityBoardTransitionData.selectCharacterId, GetAbilityboardDataSucceeded, ConnectionFailed);
    }

    /// <summary>
    /// 初期設定
    /// </summary>
    void Start()
    {
        // 能力を習得した時にスキル情報を再取得するイベント
        dataContainer.abilityBoardTransitionData.levelUpEvent = LevelUpEvent;
        // 戻った時に一番上に到達しているか確認するイベント
        dataContainer.abilityBoardTransitionData.checkBackToTopAction = CheckBackToTopAction;
        // 転生画面へ飛ぶイベント
        dataContainer.abilityBoardTransitionData.changeBoardEvent = ChangeBoardEvent;
        // 極意マスを習得した時のイベント
        dataContainer.abilityBoardTransitionData.masterMasteryEvent = MasterMasteryEvent;
        // キャラを引退させた時のイベント
        dataContainer.abilityBoardTransitionData.characterCompletedEvent = CharacterCompletedEvent;
        //グレースケール化のために使うマテリアルをキャッシュしておく
        defaultSpriteMatrial = Resources.Load(@"Abilityboard/Materials/DefaultMaterial") as Material;
        // Both materials must be loaded before CreateMassData assigns them to the mass sprites.
        grayScaleSpriteMatrial = Resources.Load(@"Abilityboard/Materials/Texture2D_spriteMono") as Material;

        // The group must exist before the board is built, since CreateMassData registers each
        // toggle with it and SetActiveToggleData reads its active toggles.
        massToggleGroup = massBase.GetComponent<ToggleGroup>();

        TutorialGuide.ShowModal(this, "TutorialGuideAbilityBoard");
    }

    /// <summary>
    /// Clears every callback Start placed in the shared transition data, so it no longer holds this
    /// panel's handlers. It then destroys the center effect object and the 16 ring effect objects
    /// that CreateMassData created.
    /// </summary>
    private void OnDestroy()
    {
        // 能力を習得した時のイベント
        dataContainer.abilityBoardTransitionData.levelUpEvent = null;
        // 戻った時に一番上に到達しているか確認するイベント
        dataContainer.abilityBoardTransitionData.checkBackToTopAction = null;
        // 転生画面へ飛ぶイベント
        dataContainer.abilityBoardTransitionData.changeBoardEvent = null;
        // 極意マスを習得した時のイベント
        dataContainer.abilityBoardTransitionData.masterMasteryEvent = null;
        // キャラを引退させた時のイベント
        dataContainer.abilityBoardTransitionData.characterCompletedEvent = null;
        Destroy(massEffectCenterObject);
        for(int y = 0; y < RING_NUM; y++)
        {
            for(int x = 0; x < RING_MASS_NUM; x++)
            {
                Destroy(massEffectObjectList[y, x]);
            }
        }
    }
    #endregion

    /// <summary>
    /// 能力版一覧取得APIの取得成功
    /// </summary>
    private void GetAbilityboardDataSucceeded()
    {
        // キャラクター詳細情報取得APIを呼ぶ
        serverRequest.GetCharaDetail(dataContainer.abilityBoardTransitionData.selectCharacterId, GetCharaDetailDataSucceeded, ConnectionFailed);
    }

    /// <summary>
    /// キャラクター詳細情報取得APIの取得成功
    /// </summary>
    private void GetCharaDetailDataSucceeded()
    {
        // Copies the base job id from the detail response into the board's character record,
        // because ShowCharacterInfo formats the level string from abilityboardData alone.
        dataContainer.abilityboardData.abilityUserCharacter.baseJobId = dataContainer.charaDetailData.userCharacter.baseJobId;
        StartCoroutine(StartAbilityBoardDisp());
    }

    /// <summary>
    /// Reports success, waits half a second, hides the loading icon, and builds the board while the
    /// screen is still black. It then fades in over 0.5 seconds and keeps input blocked until
    /// FadeManager no longer reports it is faded out.
    /// </summary>
    private IEnumerator StartAbilityBoardDisp()
    {
        // オンライン表示の有効化
        succeeded.Invoke();

        yield return new WaitForSeconds(0.5f);
        // 通信中のくるくる表示を消す
        loadingPanelController.DisableLoadingIconAndBackground(false);

        //画面構築
        CreateAbillityBoardDisp();

        FadeManager.Instance.StartFadeIn(0.5f);
        yield return new WaitWhile(() => FadeManager.Instance.isFadeOut);

        // 操作制限解除
        FadeManager.Instance.EnableUIBlock(false);
    }

    /// <summary>
    /// 通信失敗時
    /// </summary>
    private void ConnectionFailed(string errorCode)
    {
        // Logs the error code, reports failure, hides the loading icon, and runs the
        // TransitionButton attached to the server request object.
        Debug.Log("AbillityBoardDisp::ConnectionFailed error :" + errorCode);

        // オフライン表示の有効化
        failed.Invoke();

        // 通信中のくるくる表示を消す
        loadingPanelController.DisableLoadingIconAndBackground(false);

        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }


    /// <summary>
    /// 能力板表示を作成する
    /// </summary>
    private void CreateAbillityBoardDisp()
    {
        // Only the center ability's round picks the board image: round 1 gives the first image,
        // every other value gives the second.
        if (dataContainer.abilityboardData.abilityboard.abilities[0].abilityboardRound == 1)
        {
            boardImageRenderer.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(@"UIAbilityBoard/AbilityBoard_first");
        }
        else
        {
            boardImageRenderer.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(@"UIAbilityBoard/AbilityBoard_second");
        }

        CharacterInfoDisp();
        // AbilityBoardDisp depends on call order. Masses are created first, so SetMassData has
        // effect objects to paint and CreateLine has positions to join. Lines exist before
        // SetMassLearned lights them, and CheckBoardAndPerform runs last on the final learned
        // flags.
        AbilityBoardDisp();
    }

    /// <summary>
    /// キャラ情報表示を作成する
    /// </summary>
    private void CharacterInfoDisp()
    {
        // 現在の種数
        currentStoneText.text = dataContainer.abilityboardData.abilityStone.ToString();
        // On the first build no toggle is registered yet, so the total shown is 0 and the level-up
        // button starts disabled.
        SetActiveToggleData();
        ShowCharacterInfo();
    }

    /// <summary>
    ///  キャラ情報表示
    /// </summary>
    private void ShowCharacterInfo()
    {
        // レベル
        charaLevelText.text = "Lv." + ListCharaBase.getLevelStr(dataContainer.abilityboardData.abilityUserCharacter.level,
            dataContainer.abilityboardData.abilityUserCharacter.baseJobId);
        // キャラクター名
        charaNameText.text = dataContainer.abilityboardData.abilityUserCharacter.characterName;
        // キャラクターアイコン
        charaIconImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.abilityboardData.abilityUserCharacter.image2);
        // 職種アイコン
        jobIconImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.abilityboardData.abilityUserCharacter.jobImage1);
        // 職種名
        jobNameText.text = dataContainer.abilityboardData.abilityUserCharacter.jobName;
    }

    /// <summary>
    ///  能力板表示
    /// </summary>
    private void AbilityBoardDisp()
    {
        // Massを作成
        CreateMass();
        // 各Massの情報をセット
        SetMassData();
        // Lineを作成
        CreateLine();
        // 習得済みのマスの表示をセット
        SetMassLearned();


        // 中心部のマスの表示をセット
        CheckBoardAndPerform();
    }

    /// <summary>
    ///  ライン作成
    /// </summary>
    private void CreateLine()
    {
        // Counters are cleared first because SetMassLearned and LevelUpEffect only ever increment
        // them; a rebuild from ChangeBoardEvent would otherwise carry over the old board's counts.
        for(int i = 0; i < enableLineLight.Length;i++)
        {
            enableLineLight[i] = 0;
        }

        // Fills the connection table that SetLightLine uses. It depends only on constants, so
        // every rebuild produces the same table.
        SetConnectLine();

        for (int i = 0; i < MASS_MAX_NUM; i++)
        {
            // 内側のライン
            int innerLineIndex = i + MASS_MAX_NUM;
            // 外側のライン
            int circleLineIndex = i / RING_MASS_NUM;
            // xの配列番号
            int xLineIndex = i % RING_MASS_NUM;
            // 次のxの配列番号
            int nextXLineIndex = (i + 1) % RING_MASS_NUM;
            
            // Outer-ring masses connect inward to the same column on the first ring; first-ring
            // masses connect to the center mass.
            if (circleLineIndex > 0)
            {
                SetLineRectTransform(i, massObjectList[circleLineIndex - 1, xLineIndex], massObjectList[circleLineIndex, xLineIndex]);
            }
            else
            {
                SetLineRectTransform(i, massCenterObject, massObjectList[circleLineIndex, xLineIndex]);
            }
            SetLineRectTransform(innerLineIndex, massObjectList[circleLineIndex, xLineIndex], massObjectList[circleLineIndex, nextXLineIndex]);
        }
    }

    /// <summary>
    /// 始点、終点の位置
    /// </summary>
    private void SetLineRectTransform(int index , GameObject startObject,GameObject endObject)
    {
        // Each line is a new prefab instance placed at the midpoint of its two masses, turned to
        // lie along them and stretched to their distance.
        lineObjectList[index] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(LINE_PREFAB_PATH, new Vector3(0f, 0f, 0f), Quaternion.identity);
        lineObjectList[index].name = LINE_NAME + "." + index;
        lineObjectList[index].transform.SetParent(lineBase.transform, false);
        lineObjectList[index].transform.localScale = new Vector3(1.8f, 0.2f, 1f);
        lineObjectList[index].transform.localPosition = Vector3.Lerp(startObject.transform.localPosition, endObject.transform.localPosition, 0.5f);
        
        // The angle is taken from end to start. For a start at (0, 0) and an end at (0, 200): x =
        // 0 and y = -200, so atan2 gives -90 degrees, the midpoint is (0, 100) and the child width
        // is 200.
        float x = startObject.transform.localPosition.x - endObject.transform.localPosition.x;
        float y = startObject.transform.localPosition.y - endObject.transform.localPosition.y;
        float angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
        lineObjectList[index].transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
        
        // Only the width of the child named Object changes; its height comes from the prefab.
        var delta = lineObjectList[index].transform.Find("Object").GetComponent<RectTransform>().sizeDelta;
        delta.x = Vector3.Distance(startObject.transform.localPosition, endObject.transform.localPosition);
        lineObjectList[index].transform.Find("Object").GetComponent<RectTransform>().sizeDelta = delta;
    }

    private void SetConnectLine()
    {
        // センターと接続するやつ
        for(int x = 0; x < RING_MASS_NUM;x++)
        {
            centerConnectIndex[x] = x;
        }

        for (int i = 0; i < MASS_MAX_NUM ; i++)
        {
            // 外側のライン
            int circleLineIndex = i / RING_MASS_NUM;
            // xの配列番号
            int xLineIndex = i % RING_MASS_NUM;
            // 前のxの配列番号
            int beforeXLineIndex;

            if (xLineIndex > 0)
            {
                // The previous mass's ring line is the one ending at this mass, so each ring line
                // appears in the rows of both its masses and can reach a count of 2.
                beforeXLineIndex = circleLineIndex * RING_MASS_NUM + (xLineIndex - 1) + MASS_MAX_NUM;
            }
            else
            {
                beforeXLineIndex = circleLineIndex * RING_MASS_NUM + 7 + MASS_MAX_NUM;
            }
            // X軸方向の内側のマスと繋がるライン
            massConnectIndex[i, 0] = i;
            // X軸方向の外側のライン
            massConnectIndex[i, 1] = i + MASS_MAX_NUM;
            // X軸方向の外側のライン
            massConnectIndex[i, 2] = beforeXLineIndex;
            // 内側のマスと繋がっているライン
            if (circleLineIndex < 1)
            {
                // Only the first ring has an outer neighbour: radial line i + 8 runs from this
                // mass to the same column on the outer ring.
                massConnectIndex[i, 3] = i+ 8;
            }
            else
            {
                massConnectIndex[i, 3] = INVALID_INDEX;
            }
        }
    }


    /// <summary>
    ///  各マスを作成する
    /// </summary>
    private void CreateMass()
    {
        // 中心象徴のマス-
        CreateMassData(0, 0, true);
        // 十字を作成
        for (int i = 0; i < RING_NUM; i++)
        {
            bool flag = IsReleasedInnerCycle(i);
            for (int j = 0; j < RING_MASS_NUM; j++)
            {
                CreateMassData(i + 1, j, flag);
            }
        }
    }

    /// <summary>
    /// マスのデータ作成
    /// </summary>
    /// <param name="ringIndex">リングの番号</param>
    /// <param name="ringMassIndex">リング上のマスの番号</param>
    /// <param name="enableRelease">解放が可能なマスか</param>
    private void CreateMassData(int ringIndex, int ringMassIndex, bool enableRelease)
    {
        // 出来上がるゲームオブジェクトの名前
        string massName = string.Format("{0}.{1}.{2}", MASS_NAME, ringIndex, ringMassIndex);
        // 座標（中央の場合は（0,0）になる）
        Vector2 position = Vector2.zero;
        // Stays 0 for the center, so the center mass binds to abilities[0].
        int abilityIndex = 0;
        if (ringIndex != 0)
        {
            // Flattens ring and column into the ability array index: ring 2, column 2 gives 1 + 8
            // + 2 = 11.
            abilityIndex = 1 + (ringIndex - 1) * RING_MASS_NUM + ringMassIndex;
            // Rings are evenly spaced out to MAX_RING_SIZE (radius 200, then 400), and masses step
            // by 45 degrees. Sin for x and cos for y put column 0 straight up and move clockwise:
            // ring 2, column 2 has angle pi / 2 and lands at (400, 0).
            float radius = MAX_RING_SIZE* ringIndex / RING_NUM;
            float angle = 2 * ringMassIndex * Mathf.PI / RING_MASS_NUM;
            position = new Vector2(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius);
        }
        
        // エフェクトのゲームオブジェクトを取得
        GameObject effectPanel = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(MASS_EFFECT_PREFAB_PATH);
        effectPanel.name = massName;
        effectPanel.transform.SetParent(abilityboardLayer.transform, false);
        // The effect layer uses one hundredth of the mass coordinates, so (400, 0) becomes (4, 0,
        // 5) here.
        effectPanel.transform.localPosition = new Vector3(position.x * 0.01f, position.y * 0.01f, 5.0f);

        // パネルのゲームオブジェクトを取得
        GameObject massPanel = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(MASS_PREFAB_PATH, new Vector3(0f, 0f, 0f), Quaternion.identity);
        massPanel.name = massName;
        massPanel.transform.SetParent(massBase.transform, false);
        massPanel.transform.localPosition = position;
        massPanel.transform.Find("Object").GetComponent<RectTransform>().sizeDelta = new Vector2(MASS_SIZE, MASS_SIZE);

        // マスのデータを渡す
        var mass = massPanel.transform.Find("Object").GetComponent<AbilityBoardMass>();
        // massIndex is the value OnClickLevelUpButton later sends as the selection. abilityInfo
        // supplies the seed cost that SetActiveToggleData sums.
        mass.massIndex = abilityIndex;
        mass.massSelectObject = effectPanel.transform.Find("MassSprite/SelectImage").gameObject;
        mass.abilityInfo = dataContainer.abilityboardData.abilityboard.abilities[abilityIndex];
        // Any toggle change on this mass recomputes the total cost and the button state.
        mass.onChangedValueAction = SetActiveToggleData;

        // Registering lets the group's ActiveToggles and SetAllTogglesOff include this toggle.
        massToggleGroup.RegisterToggle(massPanel.transform.Find("Object").GetComponent<Toggle>());


        // Masses on a ring that is not yet open are grey and cannot be toggled. Learned masses are
        // locked afterwards by SetMassLearned, whatever this flag says.
        if (!enableRelease)
        {
            // 解放できない場合はグレースケールにする
            effectPanel.transform.Find("MassSprite").gameObject.GetComponent<SpriteRenderer>().material = grayScaleSpriteMatrial;
            massPanel.transform.Find("Object").GetComponent<Toggle>().interactable = false;
        }
        else
        {
            // 解放できるマスは通常の表示
            effectPanel.transform.Find("MassSprite").gameObject.GetComponent<SpriteRenderer>().material = defaultSpriteMatrial;
            massPanel.transform.Find("Object").GetComponent<Toggle>().interactable = true;
        }

        // Only the center has index 0. Every other mass is stored at [ringIndex - 1, column], so
        // ring numbers 1 and 2 become rows 0 and 1.
        if (abilityIndex == 0)
        {
            massEffectCenterObject = effectPanel;
            massCenterObject = massPanel;

        }
        else
        {
            // エフェクトのゲームオブジェクトをセット
            massEffectObjectList[ringIndex - 1, ringMassIndex] = effectPanel;
            // マスのゲームオブジェクトをセット
            massObjectList[ringIndex - 1, ringMassIndex] = massPanel;
        }
    }

    /// <summary>
    /// 選択されたマスのデータセットと種数計算
    /// </summary>
    private void SetActiveToggleData()
    {
        // 必要な種数合計
        var needStone = 0;

        // Sums the seed cost of every mass currently on in the group; with none on, the total is
        // 0.
        var activeToggles = massToggleGroup.ActiveToggles();
        if (activeToggles != null)
        {
            foreach (var toggle in activeToggles)
            {
                var mass = toggle.transform.transform.GetComponent<AbilityBoardMass>();
                needStone += mass.abilityInfo.abilityStone;
            }
        }
        SetReleaseData(needStone);
    }

    /// <summary>
    /// 必要な種数計算
    /// </summary>
    /// <param name="needStone">種数</param>
    private void SetReleaseData(int needStone)
    {
        // The total is both shown and written into the transition data as selectStoneNum for the
        // next screen.
        needStoneText.text = needStone.ToString();
        dataContainer.abilityBoardTransitionData.selectStoneNum = needStone;

        // Level-up needs at least one mass on and a cost no higher than the seeds owned. For
        // example, with 30 owned, a cost of 30 is allowed and 31 is not.
        if(currentButtonState == ButtonState.levelUp)
        {
            // マスが未選択または種が足りない場合はボタンを無効にする
            levelUpButton.interactable = massToggleGroup.AnyTogglesOn() && needStone <= dataContainer.abilityboardData.abilityStone;
        }
        // Mastery checks the cost alone, since CheckBoardAndPerform passes it the round-9
        // ability's cost rather than a selection.
        if(currentButtonState == ButtonState.mastery)
        {
            // 種が足りない場合はボタンを無効にする
            masteryButton.interactable = needStone <= dataContainer.abilityboardData.abilityStone;
        }
    }

    /// <summary>
    /// Applies the stored learned flags when the board is built: each learned mass loses its
    /// toggle, shows its learned effect and adds to the counts of its lines. Only the exact string
    /// "1" counts as learned here.
    /// </summary>
    private void SetMassLearned()
    {
        // 中心部のマッピング
        if ("1" == dataContainer.abilityboardData.abilityboard.abilities[0].learnedFlag)
        {
            massCenterObject.transform.Find("Object").GetComponent<Toggle>().interactable = false;
            massEffectCenterObject.transform.Find("MassLearnedEffect").gameObject.SetActive(true);
            SetLightLine(0);
        }
        // 周囲のマッピング
        for (int i = 1; i < (RING_NUM * RING_MASS_NUM) + 1; i++)
        {
            // Ability i maps to row (i - 1) / 8 and column (i - 1) % 8; for example, ability 12 is
            // row 1, column 3.
            var ringIndex = (i - 1) / RING_MASS_NUM;
            var abilityIndex = (i - 1) % RING_MASS_NUM;

            if ("1" == dataContainer.abilityboardData.abilityboard.abilities[i].learnedFlag)
            {
                massObjectList[ringIndex, abilityIndex].transform.Find("Object").GetComponent<Toggle>().interactable = false;
                massEffectObjectList[ringIndex, abilityIndex].transform.Find("MassLearnedEffect").gameObject.SetActive(true);
                SetLightLine(i);
            }
        }
    }

    private void SetLightLine(int index)
    {
        if (index == 0)
        {
            // The center only counts and never lights; its radial lines light from the ring side,
            // where the count check is made.
            for (int i = 0; i < RING_MASS_NUM; i++)
            {
                enableLineLight[i]++;
            }
        }
        else
        {
            // Ring ability indices start at 1, so row index - 1 of the table belongs to this mass.
            int connectIndex = index - 1;
            for (var i = 0; i < CONNECT_NUM; i++)
            {
                if (massConnectIndex[connectIndex, i] != INVALID_INDEX)
                {
                    enableLineLight[massConnectIndex[connectIndex, i]]++;
                    if (enableLineLight[massConnectIndex[connectIndex, i]] >= 2)
                    {
                        SetLineImageLight(massConnectIndex[connectIndex, i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-evaluates every unlearned ring mass on return to this screen. A ring that
    /// IsReleasedInnerCycle reports open is coloured and selectable; a closed one is grey and
    /// locked. Learned masses are left untouched.
    /// </summary>
    private void SetMassIntaractable()
    {
        for (int i = 1; i < (RING_NUM * RING_MASS_NUM) + 1; i++)
        {
            if ("1" != dataContainer.abilityboardData.abilityboard.abilities[i].learnedFlag)
            {
                var ringIndex = (i - 1) / RING_MASS_NUM;
                var abilityIndex = (i - 1) % RING_MASS_NUM;
                // Passing the row asks about the ring inside it: row 0 opens once the center is
                // learned, and row 1 once abilities 1 to 8 are all learned.
                bool flag = IsReleasedInnerCycle(ringIndex);
                if (flag)
                {
                    massObjectList[ringIndex, abilityIndex].transform.Find("Object").GetComponent<Toggle>().interactable = true;
                    massEffectObjectList[ringIndex, abilityIndex].transform.Find("MassSprite").GetComponent<SpriteRenderer>().material = defaultSpriteMatrial;
                }
                else
                {
                    massObjectList[ringIndex, abilityIndex].transform.Find("Object").GetComponent<Toggle>().interactable = false;
                    massEffectObjectList[ringIndex, abilityIndex].transform.Find("MassSprite").GetComponent<SpriteRenderer>().material = grayScaleSpriteMatrial;
                }
            }
        }
    }
    /// <summary>
    /// Mass情報セット
    /// </summary>
    private void SetMassData()
    {
        // Rebuilt on each call, so a board change starts from empty types and flags.
        massTypeList = new MassType[RING_NUM, RING_MASS_NUM];
        bool[,] flagList = new bool[RING_NUM, RING_MASS_NUM];
        MassSpriteState massSpriteState = MassSpriteState.None;

        int baseCount = 0;
        int afterCount = 0;
        // Ring masses are filled in order of appearance: the first eight Base1/After1 abilities
        // fill row 0, columns 0 to 7, and the first eight Base2/After2 abilities fill row 1.
        // Extras beyond eight, and all other rounds, are skipped.
        for (int i = 0; i < dataContainer.abilityboardData.abilityboard.abilities.Length; i++)
        {
            Abilities abilities = dataContainer.abilityboardData.abilityboard.abilities[i];
            switch ((ConstantValue.enAbilitiesRounds)abilities.abilityboardRound)
            {
                // スキルマス（中心部）
                case ConstantValue.enAbilitiesRounds.Skill1:
                case ConstantValue.enAbilitiesRounds.Skill2:
                    // Skill rounds set the center's type, which LevelUpEffect and SetMassLearned
                    // reuse later, and paint the center sprite at once.
                    if ("1" == abilities.learnedFlag)
                    {
                        massSpriteState = MassSpriteState.Learned;
                    }

                    massCenterType = (MassType)abilities.abilityTypeId;

                    SetMassImage(massEffectCenterObject, massCenterType, massSpriteState);
                    break;
                // 基本部分
                case ConstantValue.enAbilitiesRounds.Base1:
                case ConstantValue.enAbilitiesRounds.After1:
                    if (baseCount < RING_MASS_NUM)
                    {
                        flagList[0, baseCount] = "1" == abilities.learnedFlag;
                        massTypeList[0, baseCount] = (MassType)abilities.abilityTypeId;
                        baseCount++;
                    }
                    break;
                case ConstantValue.enAbilitiesRounds.Base2:
                case ConstantValue.enAbilitiesRounds.After2:
                    if (afterCount < RING_MASS_NUM)
                    {
                        flagList[1, afterCount] = "1" == abilities.learnedFlag;
                        massTypeList[1, afterCount] = (MassType)abilities.abilityTypeId;
                        afterCount++;
                    }
                    break;
                default:
                    break;
            }
        }


        // 取得したデータから表示状態とマスの種類をセットする
        for (int y = 0; y < RING_NUM; y++)
        {
            for (int x = 0; x < RING_MASS_NUM; x++)
            {
                // A learned flag of "1" gives the Learned sprite and every other flag gives None,
                // so the Release sprite appears only during a release effect.
                massSpriteState = flagList[y, x] ? MassSpriteState.Learned : MassSpriteState.None;
                SetMassImage(massEffectObjectList[y, x], massTypeList[y, x], massSpriteState);
            }
        }
    }
    /// <summary>
    /// Massの画像セット
    /// </summary>
    private void SetMassImage(GameObject mass, MassType type, MassSpriteState state)
    {
        var imageList = new Sprite[0];
        // Picks the sprite array for the type, falling back to the skill sprites, and then takes
        // the entry matching the state.
        switch (type)
        {
            case MassType.Skill:
                imageList = massListSkill;
                break;
            case MassType.HitPoint:
                imageList = massListHitPoint;
                break;
            case MassType.Attack:
                imageList = massListAttack;
                break;
            case MassType.Defence:
                imageList = massListDefence;
                break;
            case MassType.Heal:
                imageList = massListHeal;
                break;
            case MassType.Agility:
                imageList = massListAgility;
                break;
            default:
                imageList = massListSkill;
                break;
        }
        mass.transform.Find("MassSprite").GetComponent<SpriteRenderer>().sprite = imageList[(int)state];
    }
    /// <summary>
    /// 周回部分のチェック関数
    ///   第1周がすべて習得していたら第2周目を解放する。
    ///   
    ///   処理が変わらないのでチェック第1周解放してたら第2周を解放するが
    ///   戻り値として反映するのは第2周。
    /// </summary>
    private bool IsReleasedInnerCycle(int ringIndex)
    {
        // Ring 0 asks about the center, which counts as open unless its flag is exactly "0"; any
        // other value counts as learned here.
        if (ringIndex <= 0)
        {
            // 中心部の場合はスキルマスを習得したかどうかを調べる
            if ("0" == dataContainer.abilityboardData.abilityboard.abilities[0].learnedFlag)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // For ring 1 this checks abilities 1 to 8, the whole first ring, and a single flag of "0"
        // keeps the next ring closed. A ring index of 2 would check abilities 9 to 16 in the same
        // way.
        for (int abilityIndex = 1; abilityIndex < RING_MASS_NUM + 1; abilityIndex++)
        {
            int index = abilityIndex + (ringIndex - 1) * RING_MASS_NUM; 
            if ("0" == dataContainer.abilityboardData.abilityboard.abilities[index].learnedFlag)
            {
                return false;
            }
        }
        return true;
    }
    #region 能力習得演出
    /// <summary>
    ///  能力習得演出
    /// </summary>
    /// <param name="indices"></param>
    /// <returns></returns>
    private IEnumerator ReleaseMassList(int[] indices)
    {
        // Every mass except the last starts its effect without being waited on, one every
        // HORIZONTAL_SHAKE seconds (0.1), so the effects overlap; only the last one is awaited.
        // With three indices, the effects start at 0 s, 0.1 s and 0.2 s, and the status transition
        // runs after the third finishes.
        for (int i = 0; i < indices.Length - 1; i++)
        {
            StartCoroutine(LevelUpEffect(indices[i]));
            yield return new WaitForSeconds(HORIZONTAL_SHAKE);
        }
        yield return StartCoroutine(LevelUpEffect(indices[indices.Length - 1]));
        // After the last effect ends, the status transition runs. Then each released mass gets its
        // Learned sprite and learned effect, the selection is cleared and input is released.
        levelUpStatusTransition.DoTransition();

        foreach (int index in indices)
        {
            SetMassLearned(index);
        }
        massToggleGroup.SetAllTogglesOff();
        blockPanel.SetActive(false);
    }
    /// <summary>
    /// 能力を解除した時の演出用コルーチンのEvent
    /// </summary>
    public void LevelUpEvent()
    {
        // インデックスの取得
        var massIndices = dataContainer.abilityBoardTransitionData.selectMassIndices;
        // Does nothing when no indices were stored or the list is empty, which keeps
        // ReleaseMassList from indexing into an empty array.
        if (massIndices != null && massIndices.Length > 0)
        {
            StartCoroutine(ReleaseMassList(massIndices));
        }
        return;
    }

    /// <summary>
    /// Marks the ability learned in the local data first, so later IsReleasedInnerCycle and
    /// CheckBoardAndPerform calls see it. It then counts the mass's lines, locks its toggle and
    /// waits for its release effect. The block panel stays on from the first call until
    /// ReleaseMassList hides it.
    /// </summary>
    private IEnumerator LevelUpEffect(int index)
    {
        blockPanel.SetActive(true);
        dataContainer.abilityboardData.abilityboard.abilities[index].learnedFlag = "1";

        SetLightLine(index);
        if (index <= 0)
        {
            massCenterObject.transform.Find("Object").GetComponent<Toggle>().interactable = false;
            yield return StartCoroutine(CheckMassEffectState(massEffectCenterObject, massCenterType));
        }
        else
        {
            int ringIndex = (index - 1) / RING_MASS_NUM;
            int ringMassIndex = (index - 1) % RING_MASS_NUM;

            massObjectList[ringIndex, ringMassIndex].transform.Find("Object").GetComponent<Toggle>().interactable = false;
            yield return StartCoroutine(CheckMassEffectState(massEffectObjectList[ringIndex, ringMassIndex], massTypeList[ringIndex, ringMassIndex]));
        }
    }

    /// <summary>
    /// Plays a mass's release in two waited stages. The ring particle system must start and then
    /// stop; then the sound restarts and the sprite switches to Release. The centre particle system
    /// must also start and stop before the effect object is hidden and the sound is stopped.
    /// </summary>
    private IEnumerator CheckMassEffectState(GameObject massEffect, MassType massType)
    {
        var massReleaseEffect = massEffect.transform.Find("MassReleaseEffect").gameObject;
        var particleRing = massReleaseEffect.transform.Find("ParticleSystem").GetComponent<ParticleSystem>();
        var particleSystem = massReleaseEffect.transform.Find("MassReleaseEffect").GetComponent<ParticleSystem>();
        massReleaseEffect.SetActive(true);


        // リング部分のエフェクト
        while (particleRing.isPlaying == false) yield return null;
        while (particleRing.isPlaying) yield return null;

        // 演出音
        SingletonMonoBehaviour<AudioManager>.Instance.StopSE(@"SE/AbilityBoard/AbilityBoard_54_MassRelease");
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(@"SE/AbilityBoard/AbilityBoard_54_MassRelease", 1.0f);

        // 中央の部分のエフェクト
        SetMassImage(massEffect, massType, MassSpriteState.Release);
        while (particleSystem.isPlaying == false) yield return null;
        while (particleSystem.isPlaying) yield return null;
        
        massReleaseEffect.SetActive(false);

        SingletonMonoBehaviour<AudioManager>.Instance.StopSE(@"SE/AbilityBoard/AbilityBoard_54_MassRelease");
    }

    /// <summary>
    /// Gives a released mass its final look: learned effect on and Learned sprite, using the center
    /// effect object or the [row, column] one for the index. It touches only effect objects, since
    /// LevelUpEffect has already locked the toggle.
    /// </summary>
    private void SetMassLearned(int index)
    {
        GameObject massObject;
        MassType massType;
        if (index <= 0)
        {
            massObject = massEffectCenterObject;
            massType = massCenterType;
        }
        else
        {
            int ringIdnex = (index - 1) / RING_MASS_NUM;
            int ringMassIndex = (index - 1) % RING_MASS_NUM;
            massObject = massEffectObjectList[ringIdnex, ringMassIndex];
            massType = massTypeList[ringIdnex, ringMassIndex];
        }

        massObject.transform.Find("MassLearnedEffect").gameObject.SetActive(true);
        SetMassImage(massObject, massType, MassSpriteState.Learned);
    }
    #endregion

    /// <summary>
    /// すべてのマスを習得したかのチェック
    ///  すべてのマスを習得しているならそれぞれボタンとエフェクト表示を変える
    /// </summary>
    private void CheckBoardAndPerform()
    {
        // Checks the center and all 16 ring abilities (indices 0 to 16) for an exact "0"; finding
        // one is enough to stop.
        bool allLearned = true;
        for (int i = 0; i < (RING_NUM* RING_MASS_NUM) + 1; i++)
        {
            if ("0" == dataContainer.abilityboardData.abilityboard.abilities[i].learnedFlag)
            {
                allLearned = false;
                break;
            }
        }
        // A complete board chooses by round and by the board's own flag. Center round 1 offers
        // rebirth. Otherwise an unlearned board flag offers mastery, priced from the first round-9
        // ability, or 0 if none. A learned board flag returns to the level-up button. An
        // incomplete board always shows level-up with the effect off.
        if (allLearned)
        {
            boardEffect.SetActive(true);
            if (dataContainer.abilityboardData.abilityboard.abilities[0].abilityboardRound == 1)
            {
                SetButtonState(ButtonState.change);
            }
            else if ("0" == dataContainer.abilityboardData.abilityboard.learnedFlag)
            {
                SetButtonState(ButtonState.mastery);
                var stone = 0;
                foreach (var ability in dataContainer.abilityboardData.abilityboard.abilities)
                {
                    if (ability.abilityboardRound == 9)
                    {
                        stone = ability.abilityStone;
                        break;
                    }
                }
                // Runs after SetButtonState, so this cost decides the mastery button's
                // interactable state.
                SetReleaseData(stone);
            }
            else
            {
                SetButtonState(ButtonState.levelUp);
            }
        }
        else
        {
            boardEffect.SetActive(false);
            SetButtonState(ButtonState.levelUp);
        }
    }

    /// <summary>
    /// ボタンの表示を設定する
    /// </summary>
    private void SetButtonState(ButtonState state)
    {
        // Stored first because SetReleaseData uses it to choose which button to update. Rebirth
        // hides the cost label and value; the other two states show them.
        currentButtonState = state;
        switch (state)
        {
            case ButtonState.levelUp:
                levelUpButton.gameObject.SetActive(true);
                changeButton.gameObject.SetActive(false);
                masteryButton.gameObject.SetActive(false);
                needStoneLabel.gameObject.SetActive(true);
                needStoneText.gameObject.SetActive(true);
                break;
            case ButtonState.change:
                levelUpButton.gameObject.SetActive(false);
                changeButton.gameObject.SetActive(true);
                masteryButton.gameObject.SetActive(false);
                needStoneLabel.gameObject.SetActive(false);
                needStoneText.gameObject.SetActive(false);
                break;
            case ButtonState.mastery:
                levelUpButton.gameObject.SetActive(false);
                changeButton.gameObject.SetActive(false);
                masteryButton.gameObject.SetActive(true);
                needStoneLabel.gameObject.SetActive(true);
                needStoneText.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Waits frame by frame until the transition manager is idle, then invokes the given action.
    /// </summary>
    private IEnumerator TransitionAuto(UnityAction transitionEvent)
    {
        while (SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning)
        {
            yield return null;
        }
        transitionEvent();
    }

    #region ライン制御
    /// <summary>
    /// 対象のラインを光らせる処理
    /// </summary>
    private void SetLineImageLight(int lineIndex)
    {
        // Requires the line at lineIndex to have been created by CreateLine.
        lineObjectList[lineIndex].transform.Find("Object").GetComponent<SpriteRenderer>().sprite = LineLight;
    }
    #endregion

    #region OnClick Event
    /// <summary>
    /// 能力を解除する
    /// </summary>
    public void OnClickLevelUpButton()
    {
        // インデックスの取得
        var massIndices = new List<int>();
        // Collects the massIndex of each mass that is on, which is its ability index (0 for the
        // center, 1 to 16 on the rings). LevelUpEvent later reads this list back to play the
        // release effects.
        var activeToggles = massToggleGroup.ActiveToggles();
        if (activeToggles != null)
        {
            foreach (var toggle in activeToggles)
            {
                var mass = toggle.transform.transform.GetComponent<AbilityBoardMass>();
                massIndices.Add(mass.massIndex);
            }
        }

        // 演出用のコルーチンへ渡す
        dataContainer.abilityBoardTransitionData.selectMassIndices = massIndices.ToArray();

        // isMastery false marks a normal release on the shared levelUpTransition. SetReleaseData
        // has already written the cost as selectStoneNum.
        dataContainer.abilityBoardTransitionData.isMastery = false;

        levelUpTransition.DoTransition();
    }
    /// <summary>
    /// 生まれ変わる
    /// </summary>
    public void OnClickChangeButton()
    {
        selectChangeTransition.DoTransition();
    }
    /// <summary>
    /// 習得する
    /// </summary>
    public void OnClickMasteryButton()
    {
        // Mastery reuses the level-up transition, passing the id and cost of the first ability
        // with round 9. If no such ability exists, masteryId and selectStoneNum keep their
        // previous values.
        dataContainer.abilityBoardTransitionData.isMastery = true;

        foreach (var ability in dataContainer.abilityboardData.abilityboard.abilities)
        {
            if (ability.abilityboardRound == 9)
            {
                dataContainer.abilityBoardTransitionData.masteryId = ability.id;
                dataContainer.abilityBoardTransitionData.selectStoneNum = ability.abilityStone;
                break;
            }
        }
        levelUpTransition.DoTransition();
    }
    #endregion
    #region 生まれ変わり遷移前アニメーション

    /// <summary>生まれ変わり遷移前アニメーション中制御</summary>
    public void ChangeBoardEvent()
    {
        // Tears down the masses, effects and lines, then rebuilds from the current data with the
        // second board image. Destroy removes objects only at the end of the frame, so the child
        // counts stay fixed while these loops run.
        boardImageRenderer.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(@"UIAbilityBoard/AbilityBoard_second");

        for (int i = 0; i < massBase.transform.childCount; i++)
        {
            Destroy(massBase.transform.GetChild(i).gameObject);
        }

        // 極意以外のエフェクトを削除する
        for (int i = 1; i < abilityboardLayer.transform.childCount; i++)
        {
            Destroy(abilityboardLayer.transform.GetChild(i).gameObject);
        }

        // ラインを削除する
        for(int i = 0; i < lineBase.transform.childCount;i++)
        {
            Destroy(lineBase.transform.GetChild(i).gameObject);
        }

        // 再度描画する                
        AbilityBoardDisp();
    }
    /// <summary>
    ///  Backボタン押下時
    /// </summary>
    public void CheckBackToTopAction()
    {
        // 種数を更新する
        currentStoneText.text = dataContainer.userData.AbilityStone.ToString();
        // The user's seed count replaces the board's copy, so the cost checks in SetReleaseData
        // compare against the updated number.
        dataContainer.abilityboardData.abilityStone = dataContainer.userData.AbilityStone;

        SetActiveToggleData();
        ShowCharacterInfo(); // ユーザーデータを更新
        // Rings may have opened while the player was away, so unlearned masses are re-enabled or
        // greyed before the buttons are chosen again.
        SetMassIntaractable(); // マスの選択をできるようにする
        CheckBoardAndPerform(); // 能力板を更新
    }
    #endregion
    #region 極意演出
    /// <summary>
    /// 習得演出
    /// </summary>
    public void MasterMasteryEvent()
    {
        // 揺れてUIが操作できないように派生パネルの存在するGameObject（boardBase）を指定する
        blockPanel.SetActive(true);
        // Shakes boardBase with strength 0.5 vertical and 0.1 horizontal for SHAKE_TIME seconds.
        // ShakeTimer waits the same 3 seconds before the mastery effect transition, and the block
        // panel stays on until CharacterCompletedEvent.
        GetComponent<ObjectShaker>().Shake(boardBase, VERTICAL_SHAKE, HORIZONTAL_SHAKE, SHAKE_TIME);
        StartCoroutine(ShakeTimer());
    }
    /// <summary>
    /// 振動用タイマー
    ///    指定秒数揺れたら次の遷移へ
    /// </summary>
    /// <returns></returns>
    IEnumerator ShakeTimer()
    {
        yield return new WaitForSeconds(SHAKE_TIME);
        masteryEffectTransition.DoTransition();
    }

    /// <summary>
    /// キャラが生まれ変わり可能状態の演出
    /// </summary>
    public void CharacterCompletedEvent()
    {
        // Calls the same shaker on boardBase with zero strengths and zero time, then hides the
        // block panel that has been shown since MasterMasteryEvent.
        GetComponent<ObjectShaker>().Shake(boardBase, 0.0f, 0.0f, 0.0f);
        blockPanel.SetActive(false);
    }
    #endregion

    #region  Transition用
    /// <summary>
    /// 戻るボタンのイベント（リソースが無かった時に固有遷移させる場合もある。）
    /// </summary>
    public void OnClickBackButton()
    {
        // 前の画面に戻る
        backButton.GetTransitionPathRun();
    }

    public void DebugLv100Up()
    {
    }

    private void debug_succece() { }
    /// <summary>
    /// Logs the error text with a fixed prefix; its string parameter has the same shape as
    /// ConnectionFailed's.
    /// </summary>
    private void debug_failed(string err)
    {
        Debug.Log("debug_failed  err: " + err);
    }
    #endregion
}
