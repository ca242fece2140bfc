/*
 * Fills a character status screen from the shared DataContainer: potential rank image, job, name
 * and level, lock toggle, portrait, stat radar chart, skill names and dice icon, mostly from
 * charaStatusData.charaData plus skill and dice data from charaDetailData. Start caches the
 * singletons and registers two delegates on charaStatusData, so a fill can run at startup or later
 * from transition code. Toggling the lock only changes a local flag. When the user leaves through
 * the back or enhancement buttons, a changed flag is posted to the server behind the loading
 * panel, and the callbacks update the shared data before the transition runs once the connection
 * is idle. Skill descriptions appear in a question frame placed next to the skill row, shown by
 * taps or pointer enter and exit, and a press-and-hold mini window prefab can be opened near the
 * pointer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MainContent.Struct;

/// <summary>
/// Child objects are looked up either directly under this object or under a "Window" child, so the
/// same component serves layouts with and without that wrapper.
/// </summary>
public class CharacterStatusDisp : MonoBehaviour
{
    /// <summary>
    /// Pointer state kept in holdState. OnPointerEnterEvent sets Pressing, and PressTimerDetection
    /// promotes Pressing to Holding once the hold time passes. OnPointerExitEvent returns it to
    /// Invalid, which also ends the timer and mini window loops.
    /// </summary>
    private enum EN_HOLDSTATE
    {
        Invalid = 0,    // 無効
        Pressing = 1,   // 押下中
        Holding = 2,	// 長押し
    }

    [SerializeField] private Text characterLevelText;       // キャラクターレベルのテキスト
    [SerializeField] private Text characterNameText;        // キャラクター名のテキスト
    [SerializeField] private Text jobNameText;              // 職業名のテキスト
    [SerializeField] private Image characterImage;          // 全身絵
    [SerializeField] private Image characterIconImage;      // キャラクターアイコン
    [SerializeField] private Image jobIconImage;            // 職業アイコン
    [SerializeField] private Image diceIconImage;           // ダイスアイコン
    [SerializeField] private GameObject lockStateObject;    // ロック状態
    [SerializeField] private GameObject statusChartObject;  // ステータスチャートのオブジェクト
    [SerializeField] private Text giftNameText;             // 加護のテキスト
    [SerializeField] private GameObject giftButton;
    [SerializeField] private Text skill1NameText;           // スキル1のテキスト
    [SerializeField] private GameObject skill1Button;
    [SerializeField] private Text skill2NameText;           // スキル2のテキスト
    [SerializeField] private GameObject skill2Button;
    [SerializeField] private Text masteryNameText;          // 派生スキルのテキスト
    [SerializeField] private GameObject masteryButton;
    [SerializeField] private GameObject backButtonObject;   // 戻るボタンオブジェクト
    [SerializeField] private GameObject strengtheningButtonObject;  // 強化ボタンオブジェクト
    [SerializeField] private GameObject miniWindowObject;   // ミニウインドウオブジェクト
    [SerializeField] private GameObject QuestionFlameObject;    // 長押しで表示するフレームオブジェクト
    /// <summary>
    /// Read in SuccessChangeLock to decide whether the shared character list and any popup card
    /// list are refreshed after a lock change.
    /// </summary>
    [SerializeField] private bool popupRefresh;             // ポップアップ時にリフレッシュ処理を行うフラグ
    [SerializeField] private GameObject VoiceObject;            // ボイス再生のオブジェクト

    private const string miniWindowPath = "SamplePanels/Main/AbilityBoard/MiniWindow";
    private const float vertexSize = 180.0f;        // 頂点の長さ(半径)
    /// <summary>
    /// SetStatusChart fills indices 0 to 4 and maps ability type ids 1 to 5 onto them, so this must
    /// be at least five.
    /// </summary>
    private readonly int vertexNum = ConstantValue.commonCharacterParamNum;     // 頂点の数
    /// <summary>
    /// Starts from charaData.lockFlag in SetLockState and is then changed only by the toggle.
    /// BackTransition and NextTransition send it to the server only when it differs from lockFlag.
    /// </summary>
    private bool lockState;                         // 選択中のキャラクターのロック状態
    private DataContainer dataContainer;            // 各シーン間のデータを保持するデータコンテナ
    private ServerRequest serverRequest;            // サーバーとリクエスト処理を行うクラス
    private LoadingPanelController loadingPanelController;  // ロードのローディングパネルコントローラー
    GameObject[] SkillQuestionButton;           // スキルの詳細のボタン
    /// <summary>
    /// Set by NextTransition before any server call, so ExecuteNextTransition can still read it
    /// after the lock update. Any other value logs an error there.
    /// </summary>
    private int nextTransitionType; // 強化ボタンから遷移するパスのタイプ 1:キャラ強化 2:ダイス強化
    /// <summary>
    /// 0 means no description frame is shown. Values 1 to 3 select skill 1, skill 2 and mastery,
    /// and calling ShowSkillDescription again with the same number hides the frame.
    /// </summary>
    private int selectQuestionNumber;   // 長押しでスキル説明文を表示しているときの選択しているスキル番号
    /// <summary>
    /// Prefix of the skill rows under this object, chosen in Start. It ends with a slash, so row
    /// names are appended directly.
    /// </summary>
    string basePath;
    /// <summary>
    /// Passed through unchanged to UseStatusChart.CreateCharacterStatus.
    /// </summary>
    [SerializeField] private bool isShowSubCanvas;
    /// <summary>
    /// While true, statusChartWaitCor keeps postponing the chart drawing started by SetDisplayData.
    /// SetDisplayDataWithMask does not wait for it.
    /// </summary>
    public bool isPauseStatusChart;
    // ミニウインドウ
    EN_HOLDSTATE holdState;
    /// <summary>
    /// Skill row 1 to 3 most recently entered by the pointer. ShowMiniWindow builds its message
    /// from it.
    /// </summary>
    int selectKind;
    /// <summary>
    /// Instance created by ShowMiniWindow and parented to this object.
    /// </summary>
    GameObject miniWindow;


    // Use this for initialization
    void Start()
    {
        // アビリティボードステータスの場合は、ステータスの変化する過程や、ダイヤルを回すアニメーションが必要なのでクラスを追加しておく
        gameObject.AddComponent<UseStatusChart>();

        // The singletons cached here are used by every later method, so the public entry points
        // depend on Start having run first.
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        // サーバーとの通信処理を管理しているクラスをサーバーマネージャーから持ってきている
        serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        // ローディングパネルの取得と生成
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

        // 0 means no next transition has been requested yet.
        nextTransitionType = 0;
        selectQuestionNumber = 0;

        // 初期化
        if (QuestionFlameObject != null)
        {
            // The description frame starts hidden, matching selectQuestionNumber 0.
            QuestionFlameObject.SetActive(false);
        }

        // 遷移中に呼ばれるように、デリゲートを作っておく
        dataContainer.charaStatusData.StartDisplay = new System.Action(SetDisplayData);
        dataContainer.charaStatusData.StartDisplayWithMask = new System.Action<bool>(SetDisplayDataWithMask);

        // Slots 0, 1 and 2 hold the question marks of skill 1, skill 2 and mastery. A slot stays
        // null when its path does not exist, and SetCharacterAbility checks for that.
        SkillQuestionButton = new GameObject[3];

        // 各シーンにごとにスキルの説明ボタンのパスを取得してあげる
        if (gameObject.transform.Find("Window")) { basePath = "Window/CharacterData/CharacterAbility/"; }
        else { basePath = "CharacterData/CharacterAbility/"; }
        // Find is called a second time to take the object once it is known to exist.
        if (gameObject.transform.Find(basePath + "Skill1/QuestionMark"))
        { SkillQuestionButton[0] = gameObject.transform.Find(basePath + "Skill1/QuestionMark").gameObject; }
        if (gameObject.transform.Find(basePath + "Skill2/QuestionMark"))
        { SkillQuestionButton[1] = gameObject.transform.Find(basePath + "Skill2/QuestionMark").gameObject; }
        if (gameObject.transform.Find(basePath + "Mastery/QuestionMark"))
        { SkillQuestionButton[2] = gameObject.transform.Find(basePath + "Mastery/QuestionMark").gameObject; }

        // When forbidDisplay is set, the first fill is skipped and left to the delegates
        // registered above.
        if (!dataContainer.charaStatusData.forbidDisplay)
        {
            // 初期表示
            SetDisplayData();
        }
    }

    // 遷移中に表示する内容を設定するメソッド
    public void SetDisplayData()
    {
        

        // Potential levels 1 to 6 become the rank letters E, D, C, B, A and S, appended to the
        // sprite name. For example, level 4 requests "PotensialLevelB" with "UI_Party" as the
        // first argument.
        int potensialLevel = dataContainer.charaStatusData.charaData.potentialLevel;

        string potensialStr = string.Empty;
        
        // Any level outside 1 to 6 adds no letter to the name.
        switch(potensialLevel)
        {
            case 1:
                potensialStr = "E";
                break;
            case 2:
                potensialStr = "D";
                break;
            case 3:
                potensialStr = "C";
                break;
            case 4:
                potensialStr = "B";
                break;
            case 5:
                potensialStr = "A";
                break;
            case 6:
                potensialStr = "S";
                break;
        }

        //どっちか
        if( this.transform.Find("Potential/LevelImage") != null )
        {
            transform.Find("Potential/LevelImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevel" + potensialStr);
        }
        else if( this.transform.Find("Window/Potential/LevelImage") != null )
        {
            transform.Find("Window/Potential/LevelImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevel" + potensialStr);
        }
        

        // Voice playback is optional and starts only when a VoiceObject is assigned.
        if(null != VoiceObject )
        {
            VoiceObject.GetComponent<VoicePlay>().StartVoice();
        }

        // Each step below writes to its own UI parts. The chart is the exception: it is drawn by a
        // coroutine one or more frames later.
        SetJobIcon();
        SetCharacterName();
        SetLockState();
        // With no argument, C# picks the parameterless overload, so a portrait color set by an
        // earlier masked display is left unchanged here.
        SetCharacterImage();
        StartCoroutine(statusChartWaitCor());
        SetCharacterAbility();
        SetDiceImage();

    }

    /// <summary>
    /// Because of the do-while, this always waits at least one frame, then keeps waiting for as
    /// long as isPauseStatusChart stays true before drawing the chart. If the flag is false from
    /// the start, the chart is drawn on the next frame.
    /// </summary>
    IEnumerator statusChartWaitCor()
    {
        do
        {
            yield return null;
        } while (isPauseStatusChart);

        SetStatusChart();
    }

    // マスク
    public void SetDisplayDataWithMask(bool isMask = false)
    {
        // Runs the same steps as SetDisplayData but without the potential image or voice, and the
        // chart is drawn at once rather than through statusChartWaitCor.
        SetJobIcon();
        SetCharacterName();
        SetLockState();
        // Passing the flag selects the bool overload, which tints the portrait and icon black when
        // masked and white otherwise.
        SetCharacterImage(isMask);
        SetStatusChart();
        SetCharacterAbility();
        SetDiceImage();
    }

    // 職業系のステータスをセットするメソッド
    private void SetJobIcon()
    {
        // Index 0 of jobImageID is the job icon sprite. The job name is set even when the id array
        // is null.
        if (dataContainer.charaStatusData.charaData.jobImageID != null)
        {
            jobIconImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaStatusData.charaData.jobImageID[0]);
        }
        jobNameText.text = dataContainer.charaStatusData.charaData.jobName;
    }

    // キャラクターのステータスをセットするメソッド
    private void SetCharacterName()
    {
        characterNameText.text = dataContainer.charaStatusData.charaData.characterName;
        // The level text comes from ListCharaBase.getLevelStr using both the level and the base
        // job id, prefixed with "Lv.".
        characterLevelText.text = "Lv." + ListCharaBase.getLevelStr( dataContainer.charaStatusData.charaData.characterLevel, dataContainer.charaStatusData.charaData.baseJobId );
    }

    // キャラクターの画像をセットするメソッド
    private void SetCharacterImage()
    {
        // characterImageID holds the full portrait at index 0 and the icon at index 1. Nothing
        // changes when the array is null.
        if (dataContainer.charaStatusData.charaData.characterImageID != null)
        {
            characterImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaStatusData.charaData.characterImageID[0]);
            if (null != characterIconImage)
            {
                characterIconImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaStatusData.charaData.characterImageID[1]);
            }
        }
    }

    /// <summary>
    /// The color is written before the sprite, and both only when characterImageID is not null. A
    /// masked call therefore shows the character as a black silhouette, and an unmasked call
    /// restores white.
    /// </summary>
    private void SetCharacterImage(bool isMaskChara = false)
    {

        Color color = Color.white;
        if (isMaskChara)
        {
            color = Color.black;
        }
        if (dataContainer.charaStatusData.charaData.characterImageID != null)
        {
            characterImage.color = color;
            characterImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaStatusData.charaData.characterImageID[0]);
            if (null != characterIconImage)
            {
                characterIconImage.color = color;
                characterIconImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaStatusData.charaData.characterImageID[1]);
            }
        }
    }

    /// <summary>
    /// Reads the dice image from charaDetailData rather than charaStatusData. The icon is set only
    /// when both the image name and the Image reference are present.
    /// </summary>
    private void SetDiceImage()
    {
        if (dataContainer.charaDetailData.userCharacter.userDiceImage1 != null)
        {
            if (null != diceIconImage)
            {
                diceIconImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dataContainer.charaDetailData.userCharacter.userDiceImage1);
            }
        }
    }

    /// <summary>
    /// Draws the radar chart from the five base stats through UseStatusChart. For characters
    /// flagged isStatusUp, it then sums the points of opened abilities per stat and shows them as
    /// an increase. Each call also starts chartElaser, which hides the chart once this screen
    /// starts closing.
    /// </summary>
    private void SetStatusChart()
    {
        UseStatusChart useStatusChart = transform.GetComponent<UseStatusChart>();

        float[] vertexData = new float[ConstantValue.commonCharacterParamNum];
        for (int i = 0; i < vertexNum; i++)
        {
            vertexData[i] = vertexSize;
        }

        // The chart is placed one unit toward negative z from the chart object's local position.
        Vector3 pos = statusChartObject.transform.localPosition;
        pos += new Vector3(0.0f, 0.0f, -1.0f);
        // The index order fixes which vertex shows which stat: hit points, attack, defense, heal,
        // agility.
        int[] statusData = new int[vertexNum];
        statusData[0] = dataContainer.charaStatusData.charaData.hitpoint;
        statusData[1] = dataContainer.charaStatusData.charaData.attack;
        statusData[2] = dataContainer.charaStatusData.charaData.defense;
        statusData[3] = dataContainer.charaStatusData.charaData.heal;
        statusData[4] = dataContainer.charaStatusData.charaData.agility;
        // The path from GetObjectPath tells UseStatusChart where the chart object sits below this
        // object.
        useStatusChart.CreateCharacterStatus(statusData, vertexSize, pos, GetObjectPath(statusChartObject) ,isShowSubCanvas);
        StartCoroutine(chartElaser());

        if (dataContainer.charaStatusData.charaData.isStatusUp)
        {
            int[] upStatusData = new int[vertexNum];
            for (int i = 0; i < vertexNum; i++)
            {
                upStatusData[i] = 0;
            }

            // Each abilityTypeId from 1 to 5 adds its upAbilityPoint to stat index id minus 1. For
            // example, two opened abilities of type 2 with 10 and 5 points give upStatusData[1] =
            // 15. Other ids are ignored, and a null or empty array leaves all increases at 0.
            OpenedAbilityData[] openedAbilities = dataContainer.abilityboardData.abilityboard.openAbility.openedAbilities;
            if (openedAbilities != null && openedAbilities.Length > 0)
            {
                for (int i = 0; i < openedAbilities.Length; i++)
                {
                    if (1 <= openedAbilities[i].abilityTypeId && openedAbilities[i].abilityTypeId <= 5)
                    {
                        upStatusData[openedAbilities[i].abilityTypeId - 1] += openedAbilities[i].upAbilityPoint;
                    }
                }
            }

            useStatusChart.SetUpStatusValue(upStatusData, GetObjectPath(statusChartObject));
        }
    }



    /// <summary>
    /// Polls TransitionAnimation.Closing every frame and hides the chart as soon as it turns true,
    /// so the chart disappears together with the closing transition.
    /// </summary>
    IEnumerator chartElaser()
    {
        UseStatusChart statusChart = this.transform.GetComponent<UseStatusChart>();
        TransitionAnimation transitionAnime = this.gameObject.GetComponent<TransitionAnimation>();

        while(!transitionAnime.Closing)
        {
            yield return null;
        }

        statusChart.HideChart();
    }

    // キャラクターのアビリティを適応するメソッド
    private void SetCharacterAbility()
    {
        // 加護の設定
        if (string.Empty != dataContainer.charaStatusData.charaData.gift)
        {
            // An empty gift leaves whatever text was there before.
            giftNameText.text = dataContainer.charaStatusData.charaData.gift;
            // 加護はスキル説明ボタンがないのでここで名前色を変更する処理を入れていない
        }
        // スキル1,2,派生スキルの設定
        // まずスキル1
        if (string.Empty != dataContainer.charaStatusData.charaData.skill1)
        {
            // Skill 1, skill 2 and mastery follow the same rules. A non-empty name is shown, its
            // question mark is enabled and the row button turns white. The name is greyed when the
            // learned_flag of the matching userCharacterSkills entry is 0 or less.
            skill1NameText.text = dataContainer.charaStatusData.charaData.skill1;
            if (SkillQuestionButton[0] != null)
            {
                SkillQuestionButton[0].SetActive(true);
                // The button color changes only when a question mark exists, so rows without one
                // keep their color.
                skill1Button.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            // スキルが開かれていない場合はテキスト色を暗くする
            if (dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].learned_flag > 0)
            {
                skill1NameText.color = new Color(1, 1, 1, 1);
            }
            else
            {
                skill1NameText.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }
        else
        {
            // An empty name clears the text, hides the question mark and darkens the button. The
            // learned check is skipped here, so userCharacterSkills is indexed only for skills
            // that have a name.
            skill1NameText.text = string.Empty;
            if (SkillQuestionButton[0] != null)
            {
                SkillQuestionButton[0].SetActive(false);
                skill1Button.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 1);
            }

        }

        // スキル2
        if (string.Empty != dataContainer.charaStatusData.charaData.skill2)
        {
            // Same rules as skill 1, using slot 1 and userCharacterSkills[1].
            skill2NameText.text = dataContainer.charaStatusData.charaData.skill2;
            if (SkillQuestionButton[1] != null)
            {
                SkillQuestionButton[1].SetActive(true);
                skill2Button.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            // スキルが開かれていない場合はテキスト色を暗くする
            if (dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].learned_flag > 0)
            {
                skill2NameText.color = new Color(1, 1, 1, 1);
            }
            else
            {
                skill2NameText.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }
        else
        {
            skill2NameText.text = string.Empty;
            if (SkillQuestionButton[1] != null)
            {
                SkillQuestionButton[1].SetActive(false);
                skill2Button.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 1);
            }
        }

        // 派生スキル
        if (string.Empty != dataContainer.charaStatusData.charaData.mastery)
        {
            // Same rules as skill 1, using slot 2 and userCharacterSkills[2].
            masteryNameText.text = dataContainer.charaStatusData.charaData.mastery;
            if (SkillQuestionButton[2] != null)
            {
                SkillQuestionButton[2].SetActive(true);
                masteryButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            // スキルが開かれていない場合はテキスト色を暗くする
            if (dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].learned_flag > 0)
            {
                masteryNameText.color = new Color(1, 1, 1, 1);
            }
            else
            {
                masteryNameText.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }
        else
        {
            masteryNameText.text = string.Empty;
            if (SkillQuestionButton[2] != null)
            {
                SkillQuestionButton[2].SetActive(false);
                masteryButton.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f, 1);
            }
        }
    }

    // ロック状態に関するメソッド
    private void SetLockState()
    {
        // ロックステータスを設定する
        lockState = dataContainer.charaStatusData.charaData.lockFlag;

        // 敵キャラクターなら情報が届かないので非表示にしておく
        if (string.Empty != dataContainer.charaStatusData.targetUid)
        {
            // The toggle is hidden, and targetUid is cleared so the hidden state does not carry
            // over to the next display of an owned character.
            lockStateObject.SetActive(false);
            dataContainer.charaStatusData.targetUid = string.Empty;
        }
        else
        {
            // The toggle starts at the stored flag, so leaving without touching it causes no
            // server call.
            lockStateObject.GetComponent<Toggle>().isOn = lockState;
        }
    }

    // ロック状態を切り替えた場合に呼び出されるメソッド
    public void ChangeLockState(bool changed)
    {
        // Only the local lockState changes here. The server is updated on leaving, through
        // BackTransition or NextTransition.
        Debug.Log("CharacterStatusDisp::EnableLock() changed=" + changed);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Sounds/SE/Common/Common_61_ButtonTap", 1f, false);

        // 一端ロック状態に変更があったのを反映させてから行う
        lockState = changed;
    }

    // スキル説明文を表示するメソッド
    public void ShowSkillDescription(int num)
    {
        // すでにそのスキルの説明文を出していたら消す
        if (selectQuestionNumber == num)
        {
            // A second tap on the same skill closes the frame and resets the selection to 0.
            QuestionFlameObject.SetActive(false);
            selectQuestionNumber = 0;
        }
        // そのスキルの説明文を出していなかったらスキルを設定して出す
        else
        {
            selectQuestionNumber = num;

            GameObject skill = null;

            switch (num)
            {
                case 1:
                    skill = gameObject.transform.Find(basePath+"Skill1").gameObject;
                    QuestionFlameObject.transform.Find("Title").GetComponent<Text>().text = dataContainer.charaStatusData.charaData.skill1;
                    QuestionFlameObject.transform.Find("Description").GetComponent<Text>().text = dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].description;
                    break;
                case 2:
                    skill = gameObject.transform.Find(basePath + "Skill2").gameObject;
                    QuestionFlameObject.transform.Find("Title").GetComponent<Text>().text = dataContainer.charaStatusData.charaData.skill2;
                    QuestionFlameObject.transform.Find("Description").GetComponent<Text>().text = dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].description;
                    break;
                case 3:
                    skill = gameObject.transform.Find(basePath + "Mastery").gameObject;
                    QuestionFlameObject.transform.Find("Title").GetComponent<Text>().text = dataContainer.charaStatusData.charaData.mastery;
                    QuestionFlameObject.transform.Find("Description").GetComponent<Text>().text = dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].description;
                    break;
                default:
                    Debug.Log("CharacterStatusDisp::ShowMiniWindow() kind : " + selectKind);
                    break;
            }
            // Places the frame 160 units right of and 360 units below the skill row's local
            // position, at z = -12.
            Vector3 flamePos = new Vector3(skill.transform.localPosition.x + 160, skill.transform.localPosition.y - 360, -12);

            QuestionFlameObject.transform.localPosition = flamePos;
            QuestionFlameObject.SetActive(true);
        }
    }

    // 戻る遷移
    public void BackTransition()
    {
        // 再生中のボイスを停止する処理
        if( !string.IsNullOrEmpty(dataContainer.charaStatusData.charaData.sound4) )
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(dataContainer.charaStatusData.charaData.sound4);
        }
        // The chart is hidden at once, whether or not a server call follows.
        UseStatusChart useStatusChart = transform.GetComponent<UseStatusChart>();
        useStatusChart.HideChart();

        // 値の変更の必要性がなければ変更を行わず遷移を行う
        if (dataContainer.charaStatusData.charaData.lockFlag != lockState)
        {
            // The server takes the lock as 1 for locked and 0 for unlocked.
            int lockVal = lockState ? 1 : 0;

            // The loading panel stays up until SuccessChangeLock or FailedConnection closes it.
            loadingPanelController.EnableLoadingIconAndBackground();

            serverRequest.PostCharaLock(
                dataContainer.charaStatusData.charaData.userCharacterID,
                lockVal,
                SuccessChangeLock,
                FailedConnection);
        }
        else
        {
            // Even with no lock change, the transition goes through ExecuteBackTransition, so it
            // still waits for any other connection to finish.
            StartCoroutine(ExecuteBackTransition());
        }
    }

    // ロック状態の送信が成功した場合
    private void SuccessChangeLock()
    {
        // Shared data is updated only after the server accepts the change. On failure the stored
        // flag keeps its old value.
        loadingPanelController.DisableLoadingIconAndBackground(false);
        // ポップアップの場合
        if (popupRefresh)
        {
            // ロック状態を切り替えておく
            dataContainer.charaStatusData.ChangeLockState(lockState);

            // リスト情報を更新している場合
            if (dataContainer.listWindowData.isUpdateListAction)
            {
                // 所持キャラリストのロックフラグを更新データに更新しておいて上げる
                dataContainer.charaListData.userCharacters[dataContainer.charaListData.selectCharaListNum].lockedFlag = lockState ? 1 : 0;

                // リストアクションを起こして選択中のリスト情報を更新する
                dataContainer.listWindowData.UpdateListAction();

                // ポップアップカードリストを表示している場合
                if (dataContainer.listWindowData.UpdateSelectPopupAction != null)
                {
                    dataContainer.listWindowData.UpdateSelectPopupAction();
                }
            }

            // Both list flags are cleared after use in the popup case, so a later lock change
            // refreshes the list only if they are set again.
            dataContainer.listWindowData.isUpdateListAction = false;
            dataContainer.listWindowData.UpdateSelectPopupAction = null;

        }
        // アビリティボードの場合
        else if (dataContainer.charaStatusData.charaData.dispType == EN_STATETYPE.AbilityBord)
        {
            // ロック状態を切り替えておく
            dataContainer.charaStatusData.ChangeLockState(lockState);
        }
        // Any other display type updates no shared data and only transitions back.
        StartCoroutine(ExecuteBackTransition());
    }

    // ロック状態の送信が失敗した場合
    private void FailedConnection(string error)
    {
        // Also passed as the failure callback by NextTransition, so a failed lock update there
        // starts the back transition rather than the next one.
        loadingPanelController.DisableLoadingIconAndBackground(false);
        Debug.Log("CharacterStatusDisp::FailedConnection() error=" + error);
        StartCoroutine(ExecuteBackTransition());
    }

    // 戻る遷移を行うメソッド
    private IEnumerator ExecuteBackTransition()
    {
        // 通信中は待機する
        yield return new WaitWhile(() => SingletonMonoBehaviour<ServerConnectionManager>.Instance.IsConnecting == true);

        // A ReplaceTransitionPath on the back button takes precedence over its TransitionButton.
        ReplaceTransitionPath replaceTransitionPath = backButtonObject.GetComponent<ReplaceTransitionPath>();
        if (null != replaceTransitionPath)
        {
            replaceTransitionPath.GetTransitionPathRun();
        }
        else
        {
            backButtonObject.GetComponent<TransitionButton>().DoTransition();
        }
    }

    // 付属ボタンからの遷移(キャラ強化 or ダイス強化)
    public void NextTransition(int transitionType)
    {
        // 再生中のボイスを停止する処理
        if (!string.IsNullOrEmpty(dataContainer.charaStatusData.charaData.sound4))
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(dataContainer.charaStatusData.charaData.sound4);
        }
        transform.GetComponent<UseStatusChart>().HideChart();


        // Stored first, because the transition may start only later, from
        // SuccessNextTransitionChangeLock.
        nextTransitionType = transitionType;

        // ロック状態に変更があれば変更した後に遷移を行う
        if (dataContainer.charaStatusData.charaData.lockFlag != lockState)
        {
            int lockVal = lockState ? 1 : 0;

            loadingPanelController.EnableLoadingIconAndBackground();
            serverRequest.PostCharaLock(
                dataContainer.charaStatusData.charaData.userCharacterID,
                lockVal,
                SuccessNextTransitionChangeLock,
                FailedConnection);
        }
        else
        {
            StartCoroutine(ExecuteNextTransition());
        }
    }

    // ロック状態の送信が成功した場合
    private void SuccessNextTransitionChangeLock()
    {
        // Unlike SuccessChangeLock, this updates the character data regardless of popupRefresh.
        // The list action is not invoked; only the list entry's lockedFlag is rewritten.
        loadingPanelController.DisableLoadingIconAndBackground(false);
        // キャラクター情報を更新する
        dataContainer.charaStatusData.ChangeLockState(lockState);

        // リスト情報を更新している場合
        if (dataContainer.listWindowData.isUpdateListAction)
        {
            // 所持キャラリストのロックフラグを更新データに更新しておいて上げる
            dataContainer.charaListData.userCharacters[dataContainer.charaListData.selectCharaListNum].lockedFlag = lockState ? 1 : 0;
        }

        dataContainer.listWindowData.isUpdateListAction = false;
        dataContainer.listWindowData.UpdateSelectPopupAction = null;

        StartCoroutine(ExecuteNextTransition());
    }

    // ロック状態の送信が失敗した場合
    private void FailedNextTransitionChangeLock(string errorCode)
    {
        // Clears only isUpdateListAction and then runs the TransitionButton found on the server
        // request object.
        loadingPanelController.DisableLoadingIconAndBackground(false);
        Debug.Log("CharacterStatusDisp::FailedNextTransitionChangeLock() errorCode=" + errorCode);
        dataContainer.listWindowData.isUpdateListAction = false;
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    // 次の遷移を実行する
    private IEnumerator ExecuteNextTransition()
    {
        // 通信中は待機する
        yield return new WaitWhile(() => SingletonMonoBehaviour<ServerConnectionManager>.Instance.IsConnecting == true);

        // 1 goes to character enhancement through the strengthening button, and 2 goes to dice
        // enhancement through SetChangeDiceParam.
        switch (nextTransitionType)
        {
            case 1:
                strengtheningButtonObject.GetComponent<TransitionButton>().DoTransition(); //キャラクター強化へ遷移
                break;
            case 2:
                GetComponent<SetChangeDiceParam>().SetParamAndTransition();   // ダイス強化へ遷移
                break;
            default:
                Debug.LogError("CharacterStatusDisp::ExecuteNextTransition() error nextTransitionType : " + nextTransitionType);
                break;
        }
    }

    /// <summary>
    /// When the pointer enters skill row kind (1 to 3), shows the description frame at once,
    /// provided that row's question mark is active and userCharacterSkills has an entry for it. It
    /// sets holdState to Pressing and selectQuestionNumber to kind, so a following
    /// ShowSkillDescription with the same number hides the frame. The frame is moved to the row's
    /// world position, then shifted 100 left and 150 up in local space.
    /// </summary>
    public void OnPointerEnterEvent(int kind)
    {
        // 解放されていなければ何も表示しない
        if(!SkillQuestionButton[kind - 1].GetActive()) { return; }

        // 長押し表示の方法から即座に説明文表示へ変更
        selectKind = kind;
        holdState = EN_HOLDSTATE.Pressing;
        selectQuestionNumber = kind;

        GameObject skill = null;
        bool isVaild = false;

        switch (kind)
        {
            case 1:
                if (1 <= dataContainer.charaDetailData.userCharacter.userCharacterSkills.Length)
                {
                    isVaild = true;
                    skill = gameObject.transform.Find(basePath + "Skill1").gameObject;
                    QuestionFlameObject.transform.Find("Title").GetComponent<Text>().text = dataContainer.charaStatusData.charaData.skill1;
                    QuestionFlameObject.transform.Find("Description").GetComponent<Text>().text = dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].description;
                }
                break;
            case 2:
                if (2 <= dataContainer.charaDetailData.userCharacter.userCharacterSkills.Length)
                {
                    isVaild = true;
                    skill = gameObject.transform.Find(basePath + "Skill2").gameObject;
                    QuestionFlameObject.transform.Find("Title").GetComponent<Text>().text = dataContainer.charaStatusData.charaData.skill2;
                    QuestionFlameObject.transform.Find("Description").GetComponent<Text>().text = dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].description;
                }
                break;
            case 3:
                if (3 <= dataContainer.charaDetailData.userCharacter.userCharacterSkills.Length)
                {
                    isVaild = true;
                    skill = gameObject.transform.Find(basePath + "Mastery").gameObject;
                    QuestionFlameObject.transform.Find("Title").GetComponent<Text>().text = dataContainer.charaStatusData.charaData.mastery;
                    QuestionFlameObject.transform.Find("Description").GetComponent<Text>().text = dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].description;
                }
                break;
            default:
                Debug.Log("CharacterStatusDisp::ShowMiniWindow() kind : " + selectKind);
                break;
        }

        if (isVaild)
        {
            QuestionFlameObject.transform.position = skill.transform.position;
            QuestionFlameObject.transform.localPosition = new Vector3(QuestionFlameObject.transform.localPosition.x - 100, QuestionFlameObject.transform.localPosition.y + 150, QuestionFlameObject.transform.localPosition.z);

            QuestionFlameObject.SetActive(true);
        }

    }
    /// <summary>
    /// Adds deltaTime * 1000 each frame, so a 0.016 s frame counts as 16 ms. Once the total exceeds
    /// ConstantValue.CharaState.holdTime, it sets Holding and runs callback once. If holdState
    /// leaves Pressing first, for example through OnPointerExitEvent, the loop ends without calling
    /// it.
    /// </summary>
    IEnumerator PressTimerDetection(System.Action callback)
    {
        float elapsedTimer = 0;
        while (holdState == EN_HOLDSTATE.Pressing)
        {
            // mS単位に
            elapsedTimer += Time.deltaTime * 1000;

            if (ConstantValue.CharaState.holdTime < elapsedTimer)
            {
                holdState = EN_HOLDSTATE.Holding;
                callback();
                yield break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Starts ShowMiniWindow, which builds its message from selectKind, so OnPointerEnterEvent must
    /// already have set selectKind.
    /// </summary>
    public void HoldDetection()
    {
        Debug.Log("CharacterStatusDisp::HoldDetection() ");
        StartCoroutine(ShowMiniWindow());
    }
    /// <summary>
    /// Creates the mini window prefab under this object and positions it up and to the left of the
    /// pointer in canvas units. It fills the window with the skill name and description from
    /// charaStatusData, then keeps running as long as holdState stays Holding.
    /// </summary>
    IEnumerator ShowMiniWindow()
    {
        // ミニウインドウの生成
        miniWindow = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(miniWindowPath,
                                                                        new Vector3(0, 0, 0),
                                                                        Quaternion.identity
                                                                        );
        // Passing false keeps the prefab's local values, so the localPosition set below is
        // relative to this object.
        miniWindow.transform.SetParent(this.transform, false);

        // ウインドウのサイズ取得
        Vector2 miniWindowSize = miniWindow.transform.Find("Window").GetComponent<RectTransform>().sizeDelta;

        // 表示位置の取得
        RectTransform CanvasRect = GameObject.FindWithTag("MainCanvas").GetComponent<RectTransform>();
        Vector3 screenPos = Input.mousePosition;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
        Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(worldPos);
        // Viewport coordinates from 0 to 1 are scaled to the MainCanvas size and shifted so the
        // canvas center is 0. For example, viewport (0.75, 0.5) on a 1080 by 1920 canvas gives
        // (270, 0).
        Vector3 miniWindowPosition = new Vector2(ViewportPosition.x * CanvasRect.sizeDelta.x - CanvasRect.sizeDelta.x * 0.5f, ViewportPosition.y * CanvasRect.sizeDelta.y - CanvasRect.sizeDelta.y * 0.5f);
        // Shifts the window left by half its width plus 60 and up by half its height plus 60. A
        // 400 by 200 window moves by (-260, 160).
        miniWindowPosition.x -= miniWindowSize.x / 2 + 60;
        miniWindowPosition.y += miniWindowSize.y / 2 + 60;
        miniWindowPosition.z = -12;
        miniWindow.transform.localPosition = miniWindowPosition;

        // メッセージの設定
        string message = string.Empty;
        switch (selectKind)
        {
            case 1:
                // Name and description are joined with a newline. These descriptions come from
                // charaStatusData, while the question frame reads userCharacterSkills.
                message = dataContainer.charaStatusData.charaData.skill1 + '\n' + dataContainer.charaStatusData.charaData.skill1Description;
                break;
            case 2:
                message = dataContainer.charaStatusData.charaData.skill2 + '\n' + dataContainer.charaStatusData.charaData.skill2Description;
                break;
            case 3:
                message = dataContainer.charaStatusData.charaData.mastery + '\n' + dataContainer.charaStatusData.charaData.masteryDescription;
                break;
            default:
                Debug.Log("CharacterStatusDisp::ShowMiniWindow() kind : " + selectKind);
                break;
        }
        miniWindow.transform.Find("Window/Message").GetComponent<Text>().text = message;

        while (holdState == EN_HOLDSTATE.Holding)
        {
            yield return null;
        }
    }
    // アクションから呼び出し
    public void OnPointerExitEvent()
    {
        // Setting Invalid ends the waits in PressTimerDetection and ShowMiniWindow. The frame is
        // hidden no matter which row was entered.
        holdState = EN_HOLDSTATE.Invalid;
        QuestionFlameObject.SetActive(false);
    }
    private void test()
    {
    }
    IEnumerator SetAlphaAnim(MeshRenderer meshrender)
    {
        float alpha = 1;
        while (0 < alpha)
        {
            meshrender.material.color = new Color(1, 1, 1, alpha);
            yield return null;
        }
    }
    /// <summary>
    /// Builds a slash-separated path down to obj by recursing on the parent first, stopping at the
    /// ancestor whose parent has this object's name. With Window/CharacterData/Chart below this
    /// object, the result is "Window/CharacterData/Chart". Matching is by name, so an ancestor
    /// whose parent is named like this object ends the walk there.
    /// </summary>
    private string GetObjectPath(GameObject obj)
    {
        string path = string.Empty;

        if (this.name != obj.transform.parent.name)
        {
            path += GetObjectPath(obj.transform.parent.gameObject);
            path += "/" + obj.name;
        }
        else
        {
            path += obj.name;
        }

        return path;
    }
}
