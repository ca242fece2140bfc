/*
 * Runs a multiplayer boss battle over Photon, with the master client as the only place where dice,
 * skill and enemy-attack outcomes are worked out. Each public request method either calls the
 * matching RPC handler directly when the local player is master, or sends that RPC to the master.
 * A non-master drops the request quietly once the master has been marked disconnected. The master
 * broadcasts results to every client with AllViaServer RPCs, and clients report back through
 * PhaseSyncSet. The master tracks these reports per player slot in syncStatus, and when every slot
 * is Done it either advances the phase according to the armed waitType or broadcasts the win/loss
 * result held in endType. Initialize must run first, since it finds BossPhase and BattleControl
 * and sizes the arrays every other method indexes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BossPhoton : Photon.PunBehaviour
{
    /// <summary>
    /// PhotonView on this object that carries most outgoing RPCs; a few calls use the inherited
    /// photonView instead.
    /// </summary>
    PhotonView bossPhotonView;
    BossPhase bossPhase;
    BattleControl battleControl;
    /// <summary>
    /// On the master, slots are filled in the order PhotonConnectingClient calls arrive. A null
    /// slot means not yet registered or removed by deletePlayer. Slot i pairs with syncStatus[i].
    /// </summary>
    PhotonPlayer[] photonPlayer;

    public enum eSyncStatus
    {
        None = 0,
        Waiting,
        Done,
    }
    /// <summary>
    /// Per-slot acknowledgement state for the wait currently armed, read and written only by the
    /// master's PhotonPhaseSyncSet and PhaseSyncReset.
    /// </summary>
    eSyncStatus[] syncStatus;

    public enum eWaitType
    {
        None = 0,
        AllDataSync,
        DataSync,
        AnimSync,
        EnemyAttackSync,
    }
    /// <summary>
    /// Which synchronized step the master is waiting on. None means no step is armed.
    /// PhotonPhaseSyncSet sets it back to None when a step completes.
    /// </summary>
    eWaitType waitType;
    /// <summary>
    /// Number of registered slots, which is also the next free index in photonPlayer.
    /// </summary>
    int syncNum;
    /// <summary>
    /// Set by SetBossPhaseWon/Lost and cleared by SndBossPhaseContinue. When set, a completed sync
    /// sends the win/loss result instead of advancing the phase.
    /// </summary>
    bool isBossPhaseEnd;

    enum eEndType
    {
        None = 0,
        CharaDecAll,  //キャラ側のHPが0になった
        EnemyDecAll,  //ボス側(Enemy)のHPが0になった
    }
    eEndType endType;
    /// <summary>
    /// Cleared by MasterDisconnected; after that, every non-master request method returns without
    /// sending anything.
    /// </summary>
    bool isMasterAlive;

    /// <summary>
    /// Master-side count of PhotonBossPhaseHostSyncCheck acknowledgements, reset to 0 once
    /// SyncWaitHostWait sees everyone.
    /// </summary>
    int syncWaitMemberCount;

    //InstantiateのonPhotonSerializeViewに該当
    void OnPhotonInstantiate()
    {
        // Photon calls this as the object is network-instantiated, so each client runs the setup
        // once when the object appears.
        Initialize();
    }

    void Initialize()
    {
        Debug.Log("BossPhoton::Initialize() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        bossPhotonView = GetComponent<PhotonView>();
        // BossPhase and BattleControl are both taken from the one GameObject named "BossPhase".
        bossPhase = GameObject.Find("BossPhase").GetComponent<BossPhase>();
        battleControl = GameObject.Find("BossPhase").GetComponent<BattleControl>();

        // Back-reference so BossPhase can call into this component.
        bossPhase.bossPhoton = this;
        bossPhase.userPId = PhotonNetwork.player.ID;

        // Both arrays are sized by playerCount, which bounds every slot loop below.
        photonPlayer = new PhotonPlayer[bossPhase.playerCount];
        syncNum = 0;
        syncStatus = new eSyncStatus[bossPhase.playerCount];
        waitType = eWaitType.None;
        isBossPhaseEnd = false;
        endType = eEndType.None;
        isMasterAlive = true;
        for (int i = 0; i < bossPhase.playerCount; i++)
        {
            syncStatus[i] = eSyncStatus.None;
        }

        if (PhotonNetwork.isMasterClient)
        {//MasterClient
            bossPhase.isMasterClient = true;
            for(int i = 0; i < bossPhase.playerCount; i++)
            {
                photonPlayer[i] = null;
            }
        }
        else
        {//ClientClient
            //PhotonConnectingClient RPC funcを呼んで自分が接続・インスタンス化したことを
            //マスターに通達する
        }
        Debug.Log("BossPhoton::Initialize() player.ID:" + PhotonNetwork.player.ID + ", PhotonNetwork.offlineMode:" + PhotonNetwork.offlineMode);
        // player.ID にはオンライン内でのクライアントを一意に示すIDが入っている
        photonView.RPC("PhotonConnectingClient", PhotonTargets.MasterClient, PhotonNetwork.player.ID);

        //前Phaseでクリア・ゲームオーバーを検知していた
        switch (bossPhase.phaseStatus)
        {
            case BossPhase.ePhaseStatus.BossPhaseWon:
                SetBossPhaseWon();
                break;
            case BossPhase.ePhaseStatus.BossPhaseLost:
                SetBossPhaseLost();
                break;
        }

    }

    //送り元の変数を初期化し、同時OPを防ぐ
    public void PhaseSyncReset(eWaitType type )
    {
        Debug.Log("BossPhoton::PhaseSyncReset() waitType:" + waitType + ", type:" + type);

        // Arms only when idle, so a second reset while a wait is pending keeps the first type and
        // the Done marks already collected.
        if (waitType == eWaitType.None)
        {//連続使用の場合はReset処理しない
            waitType = type;
            for(int i = 0; i < bossPhase.playerCount; i++)
            {
                syncStatus[i] = eSyncStatus.None;
            }
        }

    }


    // 現在、入室しているキャラ操作者であるかを確認する
    // true : そのキャラの操作者
    // false: そのキャラの操作者ではない
    bool CheckThisTurnMoveChara(int pid, int charaNum)
    {
        Debug.Log("BossPhoton::CheckThisTurnMoveChara() pid:" + pid);

        bool CheckBool = false;

        // 担当キャラが退室済みか確認
        // -> true の場合、masterが代理制御
        if (!bossPhase.CheckUserAlive(pid))
        {
            if (PhotonNetwork.isMasterClient)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // Both conditions must hold: charaNum is the character whose turn it is, and that
        // character's stored owner is pid.
        if (charaNum == bossPhase.nextChara && // キャラ行動の進行中か確認
            battleControl.charaStatuses[bossPhase.nextChara].userPId == pid)// キャラステータスの操作者か確認
        {
            CheckBool = true;
        }

        return CheckBool;
    }

    public void BossPhaseAllDataSync(int id)
    {
        Debug.Log("BossPhoton::BossPhaseAllDataSync() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        if (PhotonNetwork.isMasterClient)
        {
            // Collects the owning player ID of each of the playerMaxNum characters to send as a
            // plain int array.
            int[] userPId = new int[bossPhase.playerMaxNum];
            for (int i = 0; i < bossPhase.playerMaxNum; i++)
            {
                userPId[i] = battleControl.charaStatuses[i].userPId;
            }
            //呼びかけ元が自分か確認
            if (PhotonNetwork.player.ID == PhotonPlayer.Find(id).ID)
            {
                PhaseSyncReset(eWaitType.AllDataSync);
                bossPhotonView.RPC("PhotonBossPhaseAllDataSync", PhotonTargets.AllViaServer, userPId, bossPhase.nextChara);
            }
            else
            {
                bossPhotonView.RPC("PhotonBossPhaseAllDataSync", PhotonPlayer.Find(id), userPId, bossPhase.nextChara);
            }
        }
    }

    public void BossPhaseDataSync(int pid)
    {
        Debug.Log("BossPhoton::BossPhaseDataSync() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient + ", pid:" + pid);

        if (PhotonNetwork.isMasterClient)
        {
            // 呼びかけ元が自分か確認
            if (PhotonNetwork.player.ID == PhotonPlayer.Find(pid).ID)
            {
                PhaseSyncReset(eWaitType.DataSync);
                bossPhotonView.RPC("PhotonBossPhaseDataSync", PhotonTargets.AllViaServer, battleControl.enemyStatuses, battleControl.charaStatuses, bossPhase.nextChara);
            }
            else
            {
                bossPhotonView.RPC("PhotonBossPhaseDataSync", PhotonPlayer.Find(pid), battleControl.enemyStatuses, battleControl.charaStatuses, bossPhase.nextChara);
            }
        }


    }

    public void RequestBossPhaseAllDataSync()
    {
        Debug.Log("BossPhoton::RequestBossPhaseAllDataSync()");

        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::RequestBossPhaseAllDataSync() is Master Error");
            // The master runs the handler locally instead of sending an RPC to itself.
            PhotonRequestBossPhaseAllDataSync(PhotonNetwork.player.ID);
        }
        else
        {
            if (isMasterAlive == false)
                return;

            bossPhotonView.RPC("PhotonRequestBossPhaseAllDataSync", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
        }
    }

    public void RequestBossPhaseDataSync()
    {
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::RequestBossPhaseDataSync() is Master Error");
            PhotonRequestBossPhaseDataSync(PhotonNetwork.player.ID);
        }
        else
        {
            if (isMasterAlive == false)
                return;

            Debug.Log("BossPhoton::RequestBossPhaseDataSync() client");
            bossPhotonView.RPC("PhotonRequestBossPhaseDataSync", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
        }
    }

    public void UseSkillOugi(int skillNum, int useChara, int selectEnemy)
    {
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::UseSkillOugi() master PhotonNetwork.player.ID:" + PhotonNetwork.player.ID + ", skillNum:" + skillNum);

            // The sender's own ID goes along so the handler can log who asked.
            PhotonUseSkillOugi(PhotonNetwork.player.ID, skillNum, useChara, selectEnemy);
        }
        else
        {
            if (isMasterAlive == false)
                return;

            Debug.Log("BossPhoton::UseSkillOugi() client PhotonNetwork.player.ID:" + PhotonNetwork.player.ID + ", skillNum:" + skillNum);
            bossPhotonView.RPC("PhotonUseSkillOugi", PhotonTargets.MasterClient, PhotonNetwork.player.ID, skillNum, useChara, selectEnemy);

        }

    }

    public void DiceThrow(int charaNum, int[] diceNum, float dicePower, int selectEnemy, bool[] CLAPflag)
    {
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::DiceThrow() master");
            // The master runs the handler directly; CheckThisTurnMoveChara still decides whether
            // the throw is accepted.
            PhotonDiceThrow(PhotonNetwork.player.ID, charaNum, diceNum, dicePower, selectEnemy, CLAPflag);
        }
        else
        {
            if (isMasterAlive == false)
                return;

            Debug.Log("BossPhoton::DiceThrow() client, diceNum:" + diceNum);
            bossPhotonView.RPC("PhotonDiceThrow", PhotonTargets.MasterClient, PhotonNetwork.player.ID, charaNum, diceNum, dicePower, selectEnemy, CLAPflag);
        }
    }


    public void EnemyAttack()
    {
        Debug.Log("BossPhoton::EnemyAttack() ");

        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::EnemyAttack() master");
            // The master computes the enemy attack and broadcasts it; a client only asks the
            // master to do so.
            PhotonEnemyAttack();
        }
        else
        {
            if (isMasterAlive == false)
                return;

            Debug.Log("BossPhoton::EnemyAttack() client");
            bossPhotonView.RPC("PhotonEnemyAttack", PhotonTargets.MasterClient);
        }
    }

    public void PhaseSyncSet(int pid)
    {

        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::PhaseSyncSet() master, pid:" + pid);
            // pid is the player reporting that it has finished the current step.
            PhotonPhaseSyncSet(pid);
        }
        else
        {
            if (isMasterAlive == false)
                return;

            Debug.Log("BossPhoton::PhaseSyncSet() client, pid:" + pid);
            bossPhotonView.RPC("PhotonPhaseSyncSet", PhotonTargets.MasterClient, pid);
        }
    }

    public void SetBossPhaseWon()
    {
        Debug.Log("BossPhoton::SetBossPhaseWon() ");

        // Only records the outcome. The broadcast happens in PhotonPhaseSyncSet once every slot is
        // Done, so all clients finish the current animation first.
        isBossPhaseEnd = true;
        endType = eEndType.EnemyDecAll;

        //全体通知->SndBossPhaseWon
    }

    public void SetBossPhaseLost()
    {
        Debug.Log("BossPhoton::SetBossPhaseLost() ");

        isBossPhaseEnd = true;
        endType = eEndType.CharaDecAll;

        //全体通知->SndBossPhaseLost
    }

    void SndBossPhaseWon()
    {
        // Sends only on the master; on other clients the call does nothing.
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::SndBossPhaseWon() ");
            bossPhotonView.RPC("PhotonBossPhaseWon", PhotonTargets.AllViaServer);
        }
    }

    void SndBossPhaseLost()
    {
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("BossPhoton::SndBossPhaseLost() ");
            bossPhotonView.RPC("PhotonBossPhaseLost", PhotonTargets.AllViaServer);
        }
    }

    public void SndBossPhaseContinue()
    {
        // Clears the end flag on whoever calls it, but only the master tells the other clients to
        // continue.
        isBossPhaseEnd = false;

        if (PhotonNetwork.isMasterClient)
        {
            bossPhotonView.RPC("PhotonBossPhaseContinue", PhotonTargets.AllViaServer);
        }
    }

    public void MasterDisconnected()
    {
        isMasterAlive = false;
    }

    //これ以降、クライアント側から呼ばれるRPC関数

    [PunRPC]
    void PhotonConnectingClient(int pid)
    {
        Debug.Log("BossPhoton::PhotonConnectingClient() pid:" + pid);

        if (PhotonNetwork.isMasterClient)
        {
            // Registers a client only while registered plus departed guests is below playerCount.
            // Example: playerCount 3, syncNum 2, LeaveGuestCount 1 gives 3 > 3, which is false, so
            // the arrival is logged and dropped.
            if (bossPhase.playerCount > syncNum+bossPhase.LeaveGuestCount() )
            {
                Debug.Log("BossPhoton::PhotonConnectingClient() playerCount:" + bossPhase.playerCount + " SyncNum:" + syncNum);
                photonPlayer[syncNum] = PhotonPlayer.Find(pid);
                syncNum++;
            }
            else
            {
                Debug.Log("BossPhoton::PhotonConnectingClient pid:" + pid + ", playerCount:" + bossPhase.playerCount + ", syncNum:" + syncNum + " range over Error");
            }

            // When registered plus departed equals playerCount, every client is told the RPC link
            // is ready. Example: playerCount 3, syncNum 3, no departures.
            if (bossPhase.playerCount == syncNum + bossPhase.LeaveGuestCount())
            {//Player人数分の管理準備が完了しているか確認
                //trueだったら全員に準備完了したことを通知
                //以後、RPC通信可能
                bossPhotonView.RPC("PhotonObjectInstantiatedNotification", PhotonTargets.AllViaServer);
            }

        }
        else
        {
            Debug.Log("BossPhoton::PhotonConnectingClient not Master Error");
        }

    }

    //対クライアントRPC処理

    [PunRPC]
    void PhotonObjectInstantiatedNotification()
    {
        // Each client moves BossPhase out of initialization once the master has seen every player.
        bossPhase.initState = BossPhase.BossPhaseInitState.PhotonObjectInstantiated;

    }

    [PunRPC]
    void PhotonRequestBossPhaseAllDataSync(int pid)
    {
        Debug.Log("BossPhoton::PhotonRequestBossPhaseAllDataSync() pid:" + pid);
        BossPhaseAllDataSync(pid);
    }

    [PunRPC]
    void PhotonRequestBossPhaseDataSync(int pid)
    {
        Debug.Log("BossPhoton::PhotonRequestBossPhaseDataSync() pid:" + pid);
        BossPhaseDataSync(pid);
    }

    [PunRPC]
    void PhotonBossPhaseAllDataSync(int[] pid, int nextChara)
    {
        Debug.Log("BossPhoton::PhotonBossPhaseAllDataSync()");
        // Owner IDs are copied by index, so charaStatuses must have at least as many entries as
        // the sender's array.
        for (int i = 0; i < pid.Length; i++)
        {
            battleControl.charaStatuses[i].userPId = pid[i];
        }

        bossPhase.nextChara = nextChara;

        // Every receiver, the master included, acknowledges to the master and says whether it is
        // the master.
        bossPhotonView.RPC("PhotonBossPhaseHostSyncCheck", PhotonTargets.MasterClient, PhotonNetwork.isMasterClient);

    }


    [PunRPC]
    void PhotonBossPhaseHostSyncCheck(bool masterFlag)
    {
        // Every acknowledgement is counted, but only the master's own acknowledgement starts the
        // waiting coroutine, which then polls each frame.
        syncWaitMemberCount++;

        //Host側の処理
        if (masterFlag)
        {
            StartCoroutine(SyncWaitHostWait());
        }

    }

    IEnumerator SyncWaitHostWait()
    {
        PhotonController photonController = GameObject.FindWithTag("PhotonController").transform.GetComponent<PhotonController>();

        while (true)
        {
            //全員の待機が終わり次第、実行へ移行
            if (DataContainer.Instance.dungeonMultiData.PlayerCount <= syncWaitMemberCount + photonController.LeaveMemberCount)
            {//全員揃った

                syncWaitMemberCount = 0;

                // Broadcasts so that every client, the master included, switches to DoUpdate.
                bossPhotonView.RPC("PhotonBossPhaseHostSyncWait", PhotonTargets.AllViaServer);
                break;
            }
            Debug.Log("host waiting ...");
            yield return null;
        }

    }

    [PunRPC]
    void PhotonBossPhaseHostSyncWait()
    {

        // An online master delays its own switch by 0.8 s using Invoke by method name. Clients,
        // and an offline master, switch at once.
        if(PhotonNetwork.isMasterClient && !PhotonNetwork.offlineMode)
        {
            //タイミングをずらす
            Invoke("InvokeStatusChange", 0.8f);
        }
        else
        {
            InvokeStatusChange();
        }

    }
    void InvokeStatusChange()
    {
        bossPhase.mainState = BossPhase.BossPhaseMainState.DoUpdate;
    }

    [PunRPC]
    void PhotonBossPhaseDataSync(DungeonMultiData.EnemyStatus[] enemyStatuses, DungeonMultiData.CharaStatus[] charaStatuses, int nextChara)
    {
        Debug.Log("BossPhoton::PhotonBossPhaseDataSync()");
        // Only hitpoint and move are copied for enemies, plus userPId for characters; other local
        // fields stay as they were.
        for (int i = 0; i < enemyStatuses.Length; i++)
        {
            battleControl.enemyStatuses[i].hitpoint = enemyStatuses[i].hitpoint;
            battleControl.enemyStatuses[i].move = enemyStatuses[i].move;
        }

        for (int i = 0; i < charaStatuses.Length; i++)
        {
            battleControl.charaStatuses[i].hitpoint = charaStatuses[i].hitpoint;
            battleControl.charaStatuses[i].move = charaStatuses[i].move;
            battleControl.charaStatuses[i].userPId = charaStatuses[i].userPId;
        }

        bossPhase.nextChara = nextChara;

        // A phase already marked done is not pulled back into DoSync.
        if (bossPhase.mainState != BossPhase.BossPhaseMainState.done)
        {
            bossPhase.mainState = BossPhase.BossPhaseMainState.DoSync;
        }
    }

    [PunRPC]
    void PhotonSendDamage()
    {
        Debug.Log("BossPhoton::PhotonSendDamage()");
    }

    [PunRPC]
    void PhotonUseSkillOugi(int id, int skillNum, int charaNum, int selectEnemy)
    {
        Debug.Log("BossPhoton::PhotonUseSkillOugi() id:" + id + ", skillNum:" + skillNum + ", charaNum:" + charaNum);

        if (PhotonNetwork.isMasterClient)
        {
            // A request for a character other than the current one is ignored without any reply.
            if (charaNum == bossPhase.nextChara)//サーバがクライアントのパケット取りこぼしを拾ったような状態
            {
                // 使用済み確認
                if (battleControl.charaStatuses[charaNum].skillUsed[skillNum])
                {
                    Debug.Log("BossPhoton::PhotonUseSkillOugi() skill is Used");
                    return;
                }

                BattleControl.PhotonTurnData photonTurnData = battleControl.ConvertTurnDataToPhoton(battleControl.GetSkillAffect(charaNum, skillNum, selectEnemy));

                // AnimSync is armed before the broadcast, so every client's later PhaseSyncSet
                // counts toward this animation.
                PhaseSyncReset(eWaitType.AnimSync);
                bossPhotonView.RPC("PhotonResultSkillOugi", PhotonTargets.AllViaServer, skillNum, charaNum, photonTurnData);
            }

        }
        else
        {
            Debug.Log("BossPhoton::PhotonUseSkillOugi() is not master Error");
        }

    }

    [PunRPC]
    void PhotonResultSkillOugi(int useSkill, int charaNum, BattleControl.PhotonTurnData photonTurnData)
    {
        Debug.Log("BossPhoton::PhotonResultSkillOugi() useSkill:" + useSkill + ", charaNum:" + charaNum);

        // Each client converts the network form back to turn data and plays the same skill result.
        BattleControl.TurnActionData turnData = battleControl.ConvertPhotonToTurnData(photonTurnData);

        bossPhase.UseSkillAnimation(useSkill, charaNum, turnData);

    }

    [PunRPC]
    void PhotonDiceThrow(int pid, int charaNum, int[] diceNum, float diceLength, int selectEnemy, bool[] CLAPflag)
    {
        Debug.Log("BossPhoton::PhotonDiceThrow() pid:" + pid + ", charaNum:" + charaNum + ", diceNum.Length:" + diceNum.Length + ", diceLength:" + diceLength);

        // Throws from a player who does not own the current character are dropped, unless that
        // owner has left and this is the master.
        if (CheckThisTurnMoveChara(pid, charaNum))
        {
            bossPhase.userControls = true;
            PhaseSyncReset(eWaitType.AnimSync);
            BattleControl.PhotonTurnData photonTurnData = battleControl.ConvertTurnDataToPhoton(battleControl.GetTurnAffect(charaNum, diceNum, selectEnemy, CLAPflag));
            // The original dice values and length are rebroadcast with the computed result, so
            // every client animates the same throw.
            bossPhotonView.RPC("PhotonDiceResult", PhotonTargets.AllViaServer, pid, charaNum, diceNum, diceLength, photonTurnData, CLAPflag);
        }
    }
    
    [PunRPC]
    void PhotonDiceResult(int pid, int charaNum, int[] diceNum, float diceLength, BattleControl.PhotonTurnData photonTurnData, bool[] CLAPflag)
    {
        BattleControl.TurnActionData turnData = battleControl.ConvertPhotonToTurnData(photonTurnData);

        StartCoroutine(bossPhase.CharaTurnMove(charaNum, diceNum, diceLength, true, turnData, CLAPflag));
    }

    [PunRPC]
    void PhotonEnemyAttack()
    {
        Debug.Log("BossPhoton::PhotonEnemyAttack() ");

        PhaseSyncReset(eWaitType.EnemyAttackSync);
        // The enemy turn is computed for nextChara with no dice, enemy index 0 and no flags.
        BattleControl.PhotonTurnData photonTurnData = battleControl.ConvertTurnDataToPhoton(battleControl.GetTurnAffect(bossPhase.nextChara, null, 0, null));
        bossPhotonView.RPC("PhotonEnemyAttackAll", PhotonTargets.AllViaServer, photonTurnData);

    }

    [PunRPC]
    void PhotonEnemyAttackAll(BattleControl.PhotonTurnData photonTurnData)
    {
        Debug.Log("BossPhoton::PhotonEnemyAttackAll() ");
        BattleControl.TurnActionData turnData = battleControl.ConvertPhotonToTurnData(photonTurnData);
        // Each client plays the enemy turn from the same master-computed data.
        StartCoroutine(bossPhase.EnemyTurnMove(turnData));
    }

    public void deletePlayer(int pid, int[] leaveList)
    {
        //退室リストを,photon網から削除

        for(int i = 0; i < bossPhase.playerCount; i++)
        {
            if(photonPlayer[i] == null)
            {//未入室
                continue;
            }

            // A slot is cleared if its ID appears among the first LeaveGuestCount entries of
            // leaveList, so leaveList needs at least that many entries.
            for(int k = 0; k < bossPhase.LeaveGuestCount(); k++)
            {
                if(photonPlayer[i].ID == leaveList[k])
                {//photon網から削除する
                    photonPlayer[i] = null;
                }
            }
        }
    }

    [PunRPC]
    void PhotonPhaseSyncSet(int pid)
    {
        bool isDone = true;  //全員同期完了したかのフラグ

        Debug.Log("BossPhoton::PhotonPhaseSyncSet() pid:" + pid + ", PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        // Only the master keeps sync state; on other clients this RPC has no effect.
        if (!PhotonNetwork.isMasterClient)
        {//Cliant側の行動
            return;
        }

        Debug.Log("BossPhoton::PhotonPhaseSyncSet() playerCount:" + bossPhase.playerCount + "photon player size:" + photonPlayer.Length);
        int photonID;
        for (int i = 0; i < bossPhase.playerCount; i++)
        {

            // An empty slot (never registered or removed) counts as Done, so it never blocks
            // completion.
            if (photonPlayer[i] == null)
            {
                photonID = bossPhase.userPId;
                syncStatus[i] = eSyncStatus.Done;
            }
            else
            {
                photonID = photonPlayer[i].ID;

                // A player who has left counts as Done for the same reason.
                if (!bossPhase.CheckUserAlive(photonID))
                {//退室済み
                    Debug.Log("BossPhoton::PhotonPhaseSyncSet():photonPlayer[" + i + "].ID=" + photonID + "is Leaved.");

                    syncStatus[i] = eSyncStatus.Done;
                    continue;
                }
                else
                {
                    Debug.Log("BossPhoton::PhotonPhaseSyncSet() i:" + i + ", photonPlayer[i].ID:" + photonID);

                    // Only the slot belonging to the reporting player is marked; the others keep
                    // their earlier state.
                    if (photonID == pid)
                    {
                        syncStatus[i] = eSyncStatus.Done;
                    }
                }
            }
        }

        for (int i = 0; i < bossPhase.playerCount; i++)
        {
            Debug.Log("BossPhoton::PhotonPhaseSyncSet() i:" + i + ", syncStatus[i]:" + Enum.GetName(typeof(eSyncStatus), syncStatus[i]));
            // A single slot still at None means the step is not finished yet.
            if (syncStatus[i] == eSyncStatus.None)
            {
                isDone = false;
                break;
            }

        }


        if (isDone == true)
        {
            Debug.Log("BossPhoton::PhotonPhaseSyncSet() waitType:" + Enum.GetName(typeof(eWaitType), waitType));

            // A recorded win/loss takes priority over whatever step was being waited on.
            if (isBossPhaseEnd)
            {//ゲーム終了だったら

                Debug.Log("BossPhoton::PhotonPhaseSyncSet() endType:" + endType);
                switch (endType)
                {
                    //ゲーム終了の処理を行う
                    case eEndType.CharaDecAll:
                        SndBossPhaseLost();
                        break;

                    case eEndType.EnemyDecAll:
                        SndBossPhaseWon();
                        break;
                }

            }
            else
            {
                switch (waitType)
                {
                    //----------------------
                    //通常のフェイズ同期完了
                    //----------------------
                    case eWaitType.None:

                        // With no step armed, a full round of reports only moves a phase that
                        // isn't finished into DoSync.
                        if (bossPhase.mainState != BossPhase.BossPhaseMainState.done)
                        {
                            bossPhase.mainState = BossPhase.BossPhaseMainState.DoSync;
                        }
                        break;
                    //---------------------
                    //全データ同期完了
                    //---------------------
                    case eWaitType.AllDataSync:

                        waitType = eWaitType.None;

                        // waitType is cleared before UpdateComplete, so anything UpdateComplete
                        // triggers can arm a new wait.
                        bossPhase.UpdateComplete();

                        break;
                    //---------------------
                    //データ同期完了
                    //---------------------
                    case eWaitType.DataSync:

                        waitType = eWaitType.None;

                        // nextChara covers characters first, then enemies. Example: playerMaxNum
                        // 4, enemyCount 2: nextChara 5 gives 5 - 4 = 1 < 2, an enemy turn, so the
                        // master starts EnemyAttack. nextChara 6 matches neither range, so nothing
                        // happens here.
                        if (bossPhase.playerMaxNum > bossPhase.nextChara)
                        {//キャラ行動

                        }
                        else if (bossPhase.enemyCount > (bossPhase.nextChara - bossPhase.playerMaxNum))
                        {//敵行動
                            bossPhase.userControls = false;
                            EnemyAttack();
                        }
                        else
                        { //敵行動後 キャラ操作

                        }

                        break;
                    //----------------------
                    //アニメ同期完了
                    //----------------------
                    case eWaitType.AnimSync:

                        // In either the character range or the enemy range, the wait is cleared
                        // and the phase advances. Outside both, waitType stays AnimSync.
                        if (bossPhase.playerMaxNum > bossPhase.nextChara)
                        {//キャラ行動

                            waitType = eWaitType.None;
                            bossPhase.UpdateComplete();
                        }
                        else if (bossPhase.enemyCount > (bossPhase.nextChara - bossPhase.playerMaxNum))
                        {//敵行動

                            waitType = eWaitType.None;
                            bossPhase.UpdateComplete();
                        }
                        else
                        { //キャラ操作

                        }

                        break;
                    //----------------------
                    //敵攻撃アニメ 同期完了
                    //----------------------
                    case eWaitType.EnemyAttackSync:
                        // Advances only while nextChara is still within the enemy range; otherwise
                        // EnemyAttackSync stays armed.
                        if (bossPhase.enemyCount > (bossPhase.nextChara - bossPhase.playerMaxNum))
                        {//敵行動

                            waitType = eWaitType.None;

                            bossPhase.UpdateComplete();
                        }

                        break;

                    default:
                        break;
                }
            }


        }

    }

    [PunRPC]
    void PhotonBossPhaseLost()
    {
        Debug.Log("BossPhoton::PhotonBossPhaseLost()");
        // Runs on every client after the master sees all slots Done with a loss recorded.
        bossPhase.BossPhaseLose();
    }

    [PunRPC]
    void PhotonBossPhaseWon()
    {
        Debug.Log("BossPhoton::PhotonBossPhaseWon()");
        // The winning counterpart of PhotonBossPhaseLost, run on every client.
        bossPhase.BossPhaseWon();
    }

    [PunRPC]
    void PhotonBossPhaseContinue()
    {
        Debug.Log("BossPhoton::PhotonBossPhaseContinue()");
        // Every client hands the continue request to BossPhase.
        bossPhase.RecieveContinueReq();
    }

    void TestTimeCount()
    {

    }

    public void SndTurnDebuffState( int unitIndex )
    {
        // Debuff data is built for bossPhase.nextChara whatever unitIndex is; unitIndex only
        // travels along to the receivers.
        BattleControl.PhotonTurnBuffData TurnDebuffData = battleControl.ConverTurnDebuffDataToPhoton(battleControl.GetTurnBuffData(bossPhase.nextChara));

        if (PhotonNetwork.isMasterClient)
        {
            // Master and clients both broadcast to everyone; a client simply stops once the master
            // is marked disconnected.
            photonView.RPC("PhotonTurnDebuffStateAll", PhotonTargets.AllViaServer, TurnDebuffData, unitIndex);
        }
        else
        {
            if (isMasterAlive == false)
                return;

            photonView.RPC("PhotonTurnDebuffStateAll", PhotonTargets.AllViaServer, TurnDebuffData, unitIndex);
        }


    }

    [PunRPC]
    void PhotonTurnDebuffStateAll(BattleControl.PhotonTurnBuffData photonTurnDebuffData, int unitIndex)
    {
        BattleControl.TurnBuffData TurnDebuffData = battleControl.ConvertPhotonToTurnBuffData(photonTurnDebuffData);

        // Each receiver arms AnimSync locally, but only the master's copy decides completion in
        // PhotonPhaseSyncSet.
        PhaseSyncReset(eWaitType.AnimSync);

        // BossPhase's charaSwitchFlag decides whether the debuff is played out or skipped for this
        // unit.
        if( bossPhase.charaSwitchFlag ) // チェックの結果、担当キャラクターのデバフ処理を行う場合
        {
            bossPhase.userControls = true;
            bossPhase.CharaTurnDebuf(TurnDebuffData, unitIndex);
        }
        else // チェックの結果、担当キャラクターのデバフ処理を行わない場合
        {
            bossPhase.SkipDebuffTurn( unitIndex );
        }  
    }


    public eSyncStatus GetESyncStatus(int pid)
    {
        // Linear search by Photon ID. It returns None when no registered slot matches, the same
        // value as an unreported slot.
        for (int i = 0; i < photonPlayer.Length; i++)
        {
            if (photonPlayer[i] == null)
                continue;

            if (photonPlayer[i].ID == pid)
            {
                return syncStatus[i];
            }
        }

        return eSyncStatus.None;
    }
}
