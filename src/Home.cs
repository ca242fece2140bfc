/*
 * Sets up the home screen. On start it switches the BGM, caches the DataContainer and the
 * ServerRequest from the connection manager, and asks the server for badge data using the
 * last-call times stored in badgeData. The request reports back through RefreshBadgeSucceeded,
 * which draws the badges and the footer's new-quest flag, or through RefreshBadgeFailed, which
 * marks the server as disconnected. Start also launches a coroutine that waits for any screen
 * transition to finish before it either runs this object's transition or opens the tutorial guide
 * modal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Home : MonoBehaviour {
	//ホーム画面
	//一部のステータス表示と、ページ遷移の導線となるボタン群が用意される、基本的に遷移先で短時間だけ情報更新処理を行い
	//ホームに戻った際にまた一部情報だけ更新されるという流れになっている
    [SerializeField]
    private TransitionButton multiQuestButton;

    private DataContainer dataContainer;
    private ServerRequest serverRequest;

    // Use this for initialization
    void Start () {
		//bGM変更
		SingletonMonoBehaviour<AudioManager>.Instance.TransitionBGM("BGM/MainTheme", true, 0.3f, 0.3f);
		
		//DataContainerの格納
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		// Must be set before RefreshBadgeInfo below, which sends its request through it.
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

        //バッチファイ
        RefreshBadgeInfo();

		//モーダル起動機能
		StartCoroutine(ShowGuidePopup());
	}

    /// <summary>
    /// バッチファイ軽減にともなうバッジ情報のリフレッシュ。
    /// </summary>
    private void RefreshBadgeInfo()
    {
        //フレンド一覧、実績一覧、ガチャ、ショップ、クエスト情報1を取得。
        serverRequest.GetBadgeData(
            dataContainer.badgeData.LastCallFriendListTime,     //フレンド
            dataContainer.badgeData.LastCallAchievementListTime,//実績
            dataContainer.badgeData.LastCallGachaInfoTime,      //ガチャ
            dataContainer.badgeData.LastCallShopListTime,       //アイテムショップ
            dataContainer.badgeData.LastCallQuestInfoTime,      //クエスト
            1, //対象クエスト区分はメインクエストのみ
            RefreshBadgeSucceeded, RefreshBadgeFailed);
        //最終更新日時の更新はDataContainerに処理してもらう。

    }

	/// <summary>
	/// Waits until TransitionManager reports no transition in progress, then checks the saved flag.
	/// With no TakeOverFlg key, it runs this object's TransitionButton and saves the key as 1, so
	/// on later visits the key exists and the tutorial guide modal opens instead.
	/// </summary>
	private IEnumerator ShowGuidePopup() {
		
		//遷移演出が終わるのを待つ
		yield return new WaitWhile( () => SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning );

		//以下演出
        //チュートリアルパスワードが入力されたかどうかを格納するセーブデータが無ければ演出を行う
        if (!PlayerPrefs.HasKey(ConstantValue.Common.TakeOverFlg)) {
			
			//最初のチュートリアルへ遷移するのでbuttontransitionを使用
			
			GetComponent<TransitionButton>().DoTransition();
			//決定したらフラグも更新
			PlayerPrefs.SetInt(ConstantValue.Common.TakeOverFlg, 1);
			
		} else {
			//こちらはモーダル起動なので、モーダルでButtonTransition使用するとき用のメソッドを呼ぶ
			ShowTutorialGuide();
		}

		
	}
	/// <summary>
	/// Public so it can also be called from outside this class; it opens the modal named
	/// TutorialGuideHome and passes this component.
	/// </summary>
	public void ShowTutorialGuide() {
		TutorialGuide.ShowModal(this, "TutorialGuideHome");
	}
    #region バッジ周りここから

    /// <summary>
    /// 成功時
    /// </summary>
    private void RefreshBadgeSucceeded()
    {
        //バッジ表示
        GetComponent<HomeBadgeController>().DispBadge(dataContainer.badgeData);

        //フッターのバッジ
        GameObject footerObject = GameObject.Find("Footer");
        // The footer is found by object name on each success and skipped when absent, so the home
        // badges still update without it.
        if (footerObject != null)
        {
            footerObject.GetComponent<Footer>().setNewQuestBadge(dataContainer.badgeData.userBadges.newQuestFlag);
        }
        
    }

    /// <summary>
    /// 失敗時
    /// </summary>
    /// <param name="errorCode"></param>
    private void RefreshBadgeFailed(string errorCode)
    {
        // No retry is made here; the failure only sets the shared server status to disconnect.
        Debug.Log("HomeAPIError");
        //サーバーステータス切断
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
    }
    #endregion

    /// <summary>
    /// マルチクエストトランジションボタン
    /// </summary>
    public void OnClickMultiQuestButton()
    {
        // Cleared before the transition so the next screen reads questData as a non-event quest;
        // the flag lives in the shared DataContainer and outlasts this screen.
        dataContainer.questData.isEvent = false;
        this.multiQuestButton.DoTransition();
    }

}
