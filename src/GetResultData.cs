/*
 * Reports a finished quest to the server and chains the requests that the result screen needs.
 * PanelUpdate turns the result flags into "1"/"0" strings. It sends a tutorial result while
 * tutorialProgress is not -1, otherwise a single or multi quest result chosen by questType. The
 * normal path then sends analytics events, refreshes user data through the header's GetUserData,
 * and fetches quest progress and badge data in turn. GetQuestBadgeSucceeded opens the result
 * window, sets the multi request buttons and the badge flag, hides the loading icon and reports
 * success.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using com.adjust.sdk;

public class GetResultData : TransitionPanel
{
  private ServerRequest serverRequest;  // サーバーリクエスト.
  private System.Action succeeded;
  private System.Action failed;
  private string multiUids;
  private LoadingPanelController loadingPanelController;
  private DataContainer dataContainer;
  private DungeonMultiData dungeonMultiData;
  private QuestData questData;
  private DispUserData userParam;
  private QuestStartData questStartData;
  private GetUserData getUserData;
  private GameObject headerObject;
  private Header header;


  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    Debug.Log("GetResultData::PanelUpdate()");

    this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    this.questStartData = this.dataContainer.questStartData;

    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

    this.headerObject = GameObject.FindWithTag("Header");
    this.getUserData = this.headerObject.GetComponent<GetUserData>();
    this.header = this.headerObject.GetComponent<Header>();

    // 通信用マルチデータ取得.
    this.dungeonMultiData = this.dataContainer.GetComponent<DataContainer>().dungeonMultiData;

    // クエストデータ取得.
    this.questData = this.dataContainer.GetComponent<DataContainer>().questData;

    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();

    // パラメータ設定
    string questCode = this.questStartData.questCode;   // クエスト単位のコード.
    // The quest is always reported as completed; only the bonus conditions below vary.
    string questResult = "1";                           // クエスト完了状況.
    // Each bool flag becomes the string "1" or "0" before it is passed to the request methods.
    string itemGetFlag = this.dataContainer.questData.questResultParam.itemGetFlag == true ? "1" : "0";     // ドロップアイテム.
    string perfectFlag = this.dataContainer.questData.questResultParam.perfectFlag == true ? "1" : "0";     // 完全勝利.
    string allCharaAliveFlag = this.dataContainer.questData.questResultParam.allCharaAliveFlag == true ? "1" : "0";     // 全滅なし.
    string oneCharaAliveFlag = this.dataContainer.questData.questResultParam.oneCharaAliveFlag == true ? "1" : "0";     // 1人生存(生存キャラ: 1人以下）.
    string allTigersEysFlag = this.dataContainer.questData.questResultParam.allTigersEysFlag == true ? "1" : "0";     // 眼の回収(虎の子の眼 : 回収数/総数）.

    // Stays empty unless the multi branch fills it with the comma-joined Uids of the other
    // players.
    string otherUids = string.Empty;  // 自分以外のユーザーのUid.

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
    this.succeeded = succeeded;
    this.failed = failed;

    // APIリクエスト.
    if (SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress != -1)
    {
      // A tutorialProgress other than -1 takes precedence over questType. Its success skips
      // GetResultDataSucceeded and goes straight to GetQuestProgressSucceeded, so no analytics
      // event, user data refresh or progress request is sent.
      this.serverRequest.PostTutorialResult(1, () => this.GetQuestProgressSucceeded(), (error) => this.GetResultDataFailed(error));
    }
    // シングルクエスト.
    else if (this.questData.questType == eQuestType.single)
    {
      this.serverRequest.PostSingleResultData(questCode, questResult, itemGetFlag, perfectFlag, allCharaAliveFlag, oneCharaAliveFlag, allTigersEysFlag,
          () => this.GetResultDataSucceeded(), (error) => this.GetResultDataFailed(error));
    }
    // マルチクエスト.
    else if (this.questData.questType == eQuestType.multi)
    {
      Debug.Log("GetResultData::PanelUpdate() dungeonMultiData.IsMaster:" + this.dungeonMultiData.IsMaster);
      // マスター側はAPI要求渡すデータが異なるためここで分ける.
      otherUids = this.JoinMultiUids();
      // The master flag is sent together with the other players' Uids, which leave out the local
      // player.
      this.serverRequest.PostMultiResultData(questCode, questResult, itemGetFlag, otherUids, this.dungeonMultiData.IsMaster,
          perfectFlag, allCharaAliveFlag, oneCharaAliveFlag, allTigersEysFlag, () => this.GetResultDataSucceeded(), (error) => this.GetResultDataFailed(error));
    }
    else
    {
      // No request is sent for any other questType, so neither callback is invoked and the loading
      // icon stays shown.
      Debug.LogError("GetResultData::PanelUpdate() is Error! IsMaster Failed");
    }
  }
  
  /// <summary>
  /// リザルトユーザー群のUidを連結する.
  /// 自分以外.
  /// </summary>
  /// <returns>自分以外を連結したUid.</returns>
  private string JoinMultiUids()
  {
    // リザルトUids自分を除いた配列数を試算して作成.
    int resultUidsLength = 0;
    // Works in two passes. The first counts the entries that differ from the player's own Uid to
    // size the array; the second copies them in order. For example, ResultUids a, b, c with own
    // Uid b give "a,c". If every entry is the player's own Uid, the result is an empty string.
    for (int i = 0; i < this.dungeonMultiData.ResultUids.Length; i++)
    {
      if (dataContainer.userData.Uid != this.dungeonMultiData.ResultUids[i])
      {
        resultUidsLength++;
      }
    }
    string[] multiUidsNotOneself = new string[resultUidsLength];

    // 自分を除いたリザルトUidsを作成.
    resultUidsLength = 0;
   for (int i = 0; i < this.dungeonMultiData.ResultUids.Length; i++)
    {
      if (dataContainer.userData.Uid != this.dungeonMultiData.ResultUids[i])
      {
        multiUidsNotOneself[resultUidsLength] = this.dungeonMultiData.ResultUids[i];
        resultUidsLength++;
      }
    }

    return string.Join(",", multiUidsNotOneself);
  }

  /// <summary>
  /// Sends the Adjust events first, then has the header's GetUserData issue the user data request.
  /// This class still manages the loading icon and the stored callbacks.
  /// </summary>
  private void GetResultDataSucceeded()
  {
    Debug.Log("GetResultData::GetResultDataSucceeded()");

    // A token of "0" is treated as no event; any other value is passed to Adjust as the event
    // token.
    if ("0" != dataContainer.resultData.rankEventToken)
    {
      // プレイヤーがランクアップした場合.
      var levelUpEvent = new AdjustEvent(dataContainer.resultData.rankEventToken);
      Adjust.trackEvent(levelUpEvent);
    }

    if ("0" != dataContainer.resultData.stageEventToken)
    {
      // クエストをクリアした場合.
      var clearQuestEvent = new AdjustEvent(dataContainer.resultData.stageEventToken);
      Adjust.trackEvent(clearQuestEvent);
    }

    // ユーザーデータ取得.
    this.getUserData.GetUserDataStart(this.serverRequest, () => this.GetUserDataSucceeded(), (error) => this.GetUserDataFailed(error));
  }

  private void GetResultDataFailed(string errorCode)
  {
    Debug.Log("GetResultData::GetResultDataFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    TransitionButton transitionButton = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<TransitionButton>();
    // The TransitionButton comes from the ServerConnectionManager instance, the same GameObject
    // the ServerRequest component was taken from.
    transitionButton.DoTransition();
  }

  protected override void ErrorHandling()
  {
    Debug.Log("GetResultData::ErrorHandling()");
   }

  private void GetUserDataSucceeded()
  {
    Debug.Log("GetSingleResultData::GetUserDataSucceeded()");

    // 任務進捗データ取得.
    this.serverRequest.GetQuestProgress(() => this.GetQuestProgressSucceeded(), (error) => this.GetQuestProgressFailed(error));
  }

  private void GetUserDataFailed(string errorCode)
  {
    Debug.Log("GetSingleResultData::GetUserDataFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }

  /// <summary>
  /// Also reached directly from the tutorial result. In that case the badge request is skipped, and
  /// the later newQuestFlag check reads whatever badgeData already holds. The badge request passes
  /// LastCallQuestInfoTime and -1 for every other argument.
  /// </summary>
  private void GetQuestProgressSucceeded()
  {
    // チュートリアル中の場合は、バッジ更新処理は通さない.
    if (SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress != -1)
    {
      this.GetQuestBadgeSucceeded();
    }
    else
    {
      //バッジ情報を要求する
      this.serverRequest.GetBadgeData(-1, -1, -1, -1, this.dataContainer.badgeData.LastCallQuestInfoTime, -1, () => GetQuestBadgeSucceeded(), (error) => GetQuestBadgeFailed(error));
    }

  }

  private void GetQuestProgressFailed(string errorCode)
  {
    Debug.Log("GetSingleResultData::GetQuestProgressFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }

  private void GetQuestBadgeSucceeded()
  {
    Debug.Log("GetSingleResultData::GetQuestBadgeSucceeded()");

    switch (this.dataContainer.questData.questType)
    {
      case eQuestType.single:
        // シングルリザルトを表示.
        this.GetComponent<DispResult>().DispSingleResultWindow();
        break;

      case eQuestType.multi:
        // マルチリザルトを表示.
        this.GetComponent<DispResult>().DispMultiResultWindow(this.dungeonMultiData.IsMaster);
        // Holds one slot per other player, sized PlayerMaxNum - 1. The first membersInfo.Length
        // slots are true and the rest false; for example, three slots with two members give true,
        // true, false. Entries in membersInfo beyond the slot count are ignored.
        this.dataContainer.resultData.isSendRequestButton = new bool[ConstantValue.Quest.PlayerMaxNum - 1];
        for (int i = 0; i < this.dataContainer.resultData.isSendRequestButton.Length; i++)
        {
          if (i < this.dataContainer.resultData.membersInfo.Length)
          {
            this.dataContainer.resultData.isSendRequestButton[i] = true;
          }
          else
          {
            this.dataContainer.resultData.isSendRequestButton[i] = false;
          }
        }
        break;
    }
    // Found by tag each time, so an object tagged UserParam must exist in the scene.
    this.userParam = GameObject.FindWithTag("UserParam").GetComponent<DispUserData>();

    // ユーザーデータ表示.
    this.userParam.DispUserDataRun();
    // Passes true here, whereas GetUserData passes false after its own refresh.
    this.header.SetButtonBlocker(true);

    // ユーザー最新クエスト達成数をチェックして、リザルトバッジの表示・非表示を設定します.
    if (this.dataContainer.badgeData.userBadges.newQuestFlag > 0)
    {
      // Any positive newQuestFlag sets recordQuestBadgeState; zero or a negative value clears it.
      SingletonMonoBehaviour<DataContainer>.Instance.badgeData.recordQuestBadgeState = true;
    }
    else
    {
      SingletonMonoBehaviour<DataContainer>.Instance.badgeData.recordQuestBadgeState = false;
    }

    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    this.succeeded.Invoke();
  }

  private void GetQuestBadgeFailed(string errorCode)
  {
    Debug.Log("GetSingleResultData::GetQuestProgressFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }
}
