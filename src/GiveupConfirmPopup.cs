/*
 * Handles the give-up confirmation popup's two buttons and picks the screen transition by the
 * player's role in the quest. Giving up clears the pull effect. The master client then fires the
 * quest's giveup event before moving on, while other clients transition and force-close sub
 * canvases. Declining returns to the single-play, host or client screen.
 */
using UnityEngine;

public class GiveupConfirmPopup : MonoBehaviour {

	[SerializeField]
    private TransitionButton giveupTransition;

    [SerializeField]
    private TransitionButton notGiveupTransitionHost;

    [SerializeField]
    private TransitionButton notGiveupTransitionClient;

    [SerializeField]
    private TransitionButton notGiveupTransitionSinglePlay;

    [SerializeField]
    private TransitionButton giveupMultiPlayClient;

    private BossPhase bossPhase;

    void Start()
    {
        // Requires a BossPhase at PanelRoot/BossPhase under the object tagged MainCanvas.
        bossPhase = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("PanelRoot/BossPhase").
                    GetComponent<BossPhase>();
    }

	//ギブアップボタンチェッカー＆ギブアップボタン処理
	public void OnClickGiveUp()
	{
        bossPhase.ErasePullEffect();
        if(PhotonNetwork.isMasterClient)
        {
			//Hostはアイテムの使用などの都合で少しだけ早く呼ぶ
			SingletonMonoBehaviour<DataContainer>.Instance.questStartData.giveupEvent.Invoke();
			this.giveupTransition.DoTransition();
			return;
        }
        else
        {
            giveupMultiPlayClient.DoTransition();
            bossPhaseUserOperationControler.ForceCloseSubCanvasObj(true);
            return;
        }


    }

    //ギブアップしないボタン、クエストのフェーズ状態によって遷移できるキャンバスが違う
    public void OnClickNotGiveup()
    {
        // Single play is checked before the master-client test, so it takes priority even if that
        // test would also pass.
        if (bossPhase.phaseStatus == BossPhase.ePhaseStatus.SinglePlay)
        {
            notGiveupTransitionSinglePlay.DoTransition();
            return;
        }
        else if (PhotonNetwork.isMasterClient)
        {
            notGiveupTransitionHost.DoTransition();
            return;
        }
        else
        {
            notGiveupTransitionClient.DoTransition();
            return;
        }
    }
}
