using UnityEngine;
using System;

using ExitGames.Client.Photon;

/// <summary>
/// ServerConnectionManagerを操作して、各通信用メソッドを呼び出します。<br />
/// 通信成功時、SetData.cs内の各メソッドが呼び出され、セットされた値に変化があった場合は各画面の更新用メソッドが呼び出されます。
/// </summary>
public class ServerRequest : MonoBehaviour
{
    private SetData setData;

    // ユーザーデータ取得
    private UserData userData
    {
        get { return SingletonMonoBehaviour<DataContainer>.Instance.userData; }
    }

    void Awake()
    {
        setData = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<SetData>();
    }

    /// <summary>
    /// 通信認可用のアクセストークン更新
    /// </summary>
    public void GetUpdateAccessToken(string uuid, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetUpdateAccessToken()");

        string urlStr = "auth/auth_uuid/" + userData.Uid + "?uuid=" + uuid;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetUpdateAccessToken, true);
    }

    /// <summary>
    /// サーバーメンテナンスの状態取得
    /// </summary>
    public void GetMaintenanceStatus(Action Succeeded, Action<string> Failed, bool purchaseCheck = false, bool gachaCheck = false)
    {
        Debug.Log("ServerRequest::GetMaintenanceStatus()");

        string urlStr = "maintenances/get";

        if (PlayerPrefs.HasKey("uid"))
        {
            urlStr += "/" + PlayerPrefs.GetString("uid");
        }

        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.isPurchase = purchaseCheck;
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.isGacha = gachaCheck;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetMaintenanceStatus, true);
    }

    /// <summary>
    /// 他画面移動時、変化するパラメータ取得
    /// </summary>
    public void GetUserData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetUserData()");

        string urlStr = "users/get/" + userData.Uid + 
            "?access_token=" + userData.AccessToken;

        // 全メンテカウント加算
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.allMaintenanceSkipCount++;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetUserData, true);
    }

    /// <summary>
    /// ユーザー名を登録（新規追加オリジナル）
    /// </summary>
    public void RegistUserName(string userNameStr, string uuid, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::SetUserName() userNameStr:" + userNameStr + ", uuid:" + uuid);

        string urlStr = "auth/add_user";

        string[] sendFieldNames = { "name", "uuid" };
        string[] sendVals = { userNameStr, uuid };

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldNames, sendVals, Succeeded, Failed, setData.SetUserName);
    }

    /// <summary>
    /// お手伝いクエストミッション開始宣言
    /// </summary>
    public void PostSingleQuestStart(int stageId, string huid, int isFriend, int udid, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostSingleQuestStart() stageId:" + stageId + ", huid:" + huid + ", isFriend:" + isFriend + ", udid:" + udid);

        string urlStr = "quests/start/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "sid", "udid", "huid", "isf" };
        string[] sendStr = { stageId.ToString(), udid.ToString(), huid.ToString(), isFriend.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetSingleQuestStart);
    }

    /// <summary>
    /// マルチクエストミッション開始宣言
    /// </summary>
    public void PostMultiQuestStart(int stageId, int hudid, string multiUids, string mudids, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostMultiQuestStart() stageId:" + stageId + ", multiUids:" + multiUids + ", hudid;" + hudid + ", mudids:" + mudids);

        string urlStr = "multi/quests/start/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "sid", "hudid", "muids", "mudids" };
        string[] sendStr = { stageId.ToString(), hudid.ToString(), multiUids, mudids.ToString() };

        if (sendFieldName.Length == sendStr.Length)
        {
            for (int i = 0; i < sendFieldName.Length; i++)
            {
                Debug.Log("ServerRequest::PostMultiQuestStart() " + "sendFieldName[i]:" + sendFieldName[i] + ", sendStr[i]:" + sendStr[i] + ", i:" + i);
            }
        }
        else
        {
            Debug.Log("ServerRequest::PostMultiQuestStart() send param Length error");
        }

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetMultiQuestStart);
    }

    public void PostSingleResultData(string sendQuestCode, string sendResult, string sendItemGet, string sendPerfectFlag, string allUserAliveFlag, string oneUserAliveFlag, string tigersEyeAllGetFlag, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostSinglResultData() sendQuestCode:" + sendQuestCode + ", sendResult:" + sendResult + ", sendItemGet:" + sendItemGet + ", sendPerfectFlag:" + sendPerfectFlag + ", allUserAliveFlag:" + allUserAliveFlag + ", oneUserAliveFlag:" + oneUserAliveFlag + ", tigersEyeAllGetFlag:" + tigersEyeAllGetFlag);

        string urlStr = "quests/result/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "code", "result", "item", "pf", "auf", "ouf", "atf" };
        string[] sendStr = { sendQuestCode, sendResult, sendItemGet, sendPerfectFlag, allUserAliveFlag, oneUserAliveFlag, tigersEyeAllGetFlag };

        // 全メンテカウント加算
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.allMaintenanceSkipCount++;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetResultData);
    }

    /// <summary>
    /// クエスト結果を送信
    /// </summary>
    public void PostMultiResultData(string sendQuestCode, string sendResult, string sendItemGet, string uids, bool isMaster, string sendPerfectFlag, string allUserAliveFlag, string oneUserAliveFlag, string tigersEyeAllGetFlag, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostResultData() sendQuestCode:" + sendQuestCode + ", sendResult:" + sendResult + ", sendItemGet:" + sendItemGet + ", uids:" + uids + ", isMaster:" + isMaster + ", sendPerfectFlag:" + sendPerfectFlag);

        // マスターか否かはリザルトで必要
        SingletonMonoBehaviour<DataContainer>.Instance.questData.isHost = isMaster;

        // 全メンテカウント加算
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.allMaintenanceSkipCount++;

        if (isMaster)
        {
            string urlStr = "multi/quests/result/" + userData.Uid +
                "?access_token=" + userData.AccessToken;

            string[] sendFieldName = { "code", "result", "item", "uids", "pf", "auf", "ouf", "atf" };
            string[] sendStr = { sendQuestCode, sendResult, sendItemGet, uids, sendPerfectFlag, allUserAliveFlag, oneUserAliveFlag, tigersEyeAllGetFlag };

            SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetResultData);
        }
        else
        {
            string urlStr = "multi/member/quests/result/" + userData.Uid +
                "?access_token=" + userData.AccessToken;

            string[] sendFieldName = { "code", "result", "uids", "pf", "auf", "ouf", "atf" };
            string[] sendStr = { sendQuestCode, sendResult, uids, sendPerfectFlag, allUserAliveFlag, oneUserAliveFlag, tigersEyeAllGetFlag };

            SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetResultData);
        }
    }

    /// <summary>
    /// クエスト進捗取得
    /// </summary>
    public void GetQuestProgress(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetQuestProgress()");

        string urlStr = "quests/all/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        // 全メンテカウント加算
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.allMaintenanceSkipCount++;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetQuestProgress, true);
    }

    /// <summary>
    /// デッキ取得
    /// </summary>
    public void GetUserDecks(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetUserDecks()");

        string urlStr = "user/decks/all/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetUserDeck, true);
    }

    /// <summary>
    /// キャラクターの基本データを取得する
    /// </summary>
    public void GetCharaInfoData(int characterId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetCharaInfoData()");

        string urlStr = "characters/get/" + userData.Uid + "/" + characterId.ToString() +
            "?access_token=" + userData.AccessToken;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetCharaInfo, true);
    }

    /// <summary>
    /// 詳細画面用の所持キャラクター詳細取得
    /// </summary>
    public void GetCharaDetail(int CharacterId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetCharaDetail()");

        string urlStr = "user/characters/get/" + userData.Uid + "/" + CharacterId.ToString()
             + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetCharaDetail, true);
    }

    /// <summary>
    /// 詳細画面用の所持キャラクター詳細取得(フレンド用)
    /// </summary>
    public void GetCharaDetail(string uid, int CharacterId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetCharaDetail()");

        string urlStr = "user/characters/get/" + uid + "/" + CharacterId.ToString() + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetCharaDetail, true);
    }
    
    /// <summary>
    /// 所持キャラ一覧取得
    /// </summary>
    public void GetCharaList(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetCharaList()");

        string urlStr = string.Empty;

        // チュートリアルキャラ一覧を取得
        if (SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress != TutorialProgress.NONE)
        {
            urlStr = "user/characters/tutorial/" + userData.Uid + 
                "?access_token=" + userData.AccessToken;
        }
        else
        {
            urlStr = "user/characters/all/" + userData.Uid +
                "?access_token=" + userData.AccessToken;
        }

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetCharaList, true);
    }

    /// <summary>
    /// 所持ダイス一覧取得
    /// </summary>
    public void GetDiceList(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetDiceList()");

        string urlStr = "user/dices/all/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

            // 接続前の初期設定が必要なメソッド
            SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetDiceList, true);
        }

    /// <summary>
    /// 詳細ダイス詳細情報獲得
    /// </summary>
    public void GetDiceDetail(string uid, int sendUserDiceId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetDiceDetail()");

        string urlStr = "user/dices/get/" + uid + "/" + sendUserDiceId +
            "?access_token=" + userData.AccessToken;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetDiceDetail, true);
    }

    /// <summary>
    /// 所持アイテム一覧取得
    /// </summary>
    public void GetItemList(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetItemList()");

        string urlStr = "user/items/all/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetItemList, true);
    }

    /// <summary>
    /// 特性ボード情報
    /// </summary>
    public void GetAbilityboard(int abilityboardId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetAbilityboard() abilityboardId:" + abilityboardId);

        string urlStr = "user/abilityboards/get/" + userData.Uid + "/" + abilityboardId.ToString() +
            "?access_token=" + userData.AccessToken;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetAbilityboard, true);
    }

    /// <summary>
    /// 開放マスリスト情報
    /// </summary>
    public void PostOpenAbility(int[] openAbilityId, Action Succeeded, Action<string> Failed)
    {
        string openAbilityIdStr = string.Empty;

        if (openAbilityId != null && openAbilityId.Length > 0)
        {
            foreach (int id in openAbilityId)
            {
                openAbilityIdStr += id.ToString() + ",";
            }

            openAbilityIdStr = openAbilityIdStr.TrimEnd(',');
        }

        Debug.Log("ServerRequest::PostOpenAbility() openAbilityId:" + openAbilityIdStr);

        string urlStr = "user/abilityboards/open/" + userData.Uid + 
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "uaaids" };
        string[] sendStr = { openAbilityIdStr };

        Debug.Log("ServerRequest::PostOpenAbility() uaaids:" + openAbilityIdStr);

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetOpenAbility);
    }

    /// <summary>
    /// ガチャ情報
    /// </summary>
    public void GetGachaInfo(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetGachaInfo()");

        string urlStr = "gacha/all" +
            "?access_token=" + userData.AccessToken;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetGachaInfo, true);
    }

    /// <summary>
    /// ガチャ実行
    /// </summary>
    public void PostGachaCall(int gid, int cType, int pType, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostGachaCall() gid:" + gid + ", cType" + cType + ", pType" + pType);

        string urlStr = "gacha/call/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "gid", "ctype", "ptype" };
        string[] sendStr = { gid.ToString(), cType.ToString(), pType.ToString() };

        // ガチャ時処理中フラグOn
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.isGacha = true;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetGachaData);
    }

    /// <summary>
    /// お助け一覧取得
    /// </summary>
    public void GetHelperData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetHelperData()");

        string urlStr = "quests/helpers/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetHelperData, true);
    }

    /// <summary>
    /// 仲間一覧取得
    /// </summary>
    public void GetFriendData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetFriendData()");

        string urlStr = "user/friends/all/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetFriendData, true);
    }

    /// <summary>
    /// 仲間申請一覧取得
    /// </summary>
    public void GetFriendApprovalPendingList(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetFriendApprovalPendingList()");

        string urlStr = "user/friend/requests/all/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetFriendApprovalPendingData, true);
    }

    /// <summary>
    /// 申請承認
    /// </summary>
    public void PostFriendAccept(int sendId, int response, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::SendFriendRequest() rid:" + sendId + ", response:" + response);

        string urlStr = "user/friend/requests/response/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "rid", "rf" };
        string[] sendStr = { sendId.ToString(), response.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetSendFriendRequest);
    }

    /// <summary>
    /// 申請(交流申請）
    /// </summary>
    public void SendFriendRequest(string sendUid, string isAfterMulti, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::SendFriendRequest() ruid:" + sendUid);

        string urlStr = "user/friends/request/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "ruid", "is_after_multi" };
        string[] sendStr = { sendUid, isAfterMulti };

        // 全メンテカウント加算
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.allMaintenanceSkipCount++;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetSendFriendRequest);
    }

    /// <summary>
    /// フレンドコードから検索
    /// </summary>
    public void PostSearchFriend(string friendCode, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostSearchFriend() friendCode:" + friendCode);

        string urlStr = "user/friends/search/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "fc" };
        string[] sendStr = { friendCode };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetSearchFriend);
    }

    /// <summary>
    ///  クエスト相棒申請承認
    /// </summary>
    public void PostRegistFriend(string sendUid, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostRegistFriend() sendUid:" + sendUid);

        string urlStr = "user/friends/make/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "fuid" };
        string[] sendStr = { sendUid };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetSendRegistFriend);
    }

    /// <summary>
    /// 仲間を削除
    /// </summary>
    public void PostFriendDelete(string sendFriendUid, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostFriendDelete() sendFriendId:" + sendFriendUid);

        string urlStr = "user/friends/delete/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "fuid" };
        string[] sendStr = { sendFriendUid };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.CallNonReturnValueAPI);
    }

    /// <summary>
    /// 仲間ロック処理
    /// </summary>
    public void PostFriendFavorite(string friendIds, string lockFlags, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostFriendFavorite() friendIds:" + friendIds + ", lockFlags:" + lockFlags);

        string urlStr = "user/friends/lock/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "ufids", "flags" };
        string[] sendStr = { friendIds, lockFlags };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.CallNonReturnValueAPI);
    }

    /// <summary>
    /// デッキ編成を送信
    /// </summary>
    public void PostDeckOrganize(int sendDeckId, string userCharacterIds, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostDeckOrganize() sendDeckId:" + sendDeckId);
        Debug.Log("ServerRequest::PostDeckOrganize() userCharacterIds:" + userCharacterIds);

        string urlStr = "user/decks/organize/" + userData.Uid + 
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "user_deck_id", "user_character_ids" };
        string[] sendStr = { sendDeckId.ToString(), userCharacterIds };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetDeckOrganize);
    }

    /// <summary>
    /// キャラクターロック処理
    /// </summary>
    public void PostCharaLock(int characterId, int lockFlag, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostCharaLock() characterId:" + characterId + ", lockFlag:" + lockFlag);

        string urlStr = "user/characters/lock/" + userData.Uid+ 
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "ucids", "flags" };
        string[] sendStr = { characterId.ToString(), lockFlag.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.CallNonReturnValueAPI);
    }

    /// <summary>
    /// ダイスお気に入り
    /// </summary>
    public void PostDiceFavorite(int userDiceId, int favoriteFlag, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostDiceFavorite() userDiceId:" + userDiceId + ", favoriteFlag:" + favoriteFlag);

        string urlStr = "user/dices/favorite/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "udid", "flag" };
        string[] sendStr = { userDiceId.ToString(), favoriteFlag.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetFavoriteDice);
    }

    /// <summary>
    /// ダイスの変更
    /// </summary>
    public void PostChangeDice(int userCharaId, int userDiceId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostChangeDice() userCharaId:" + userCharaId + ", userDiceId" + userDiceId);

        string urlStr = "user/characters/dice/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "ucid", "udid" };
        string[] sendStr = { userCharaId.ToString(), userDiceId.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetChangeDice);

    }

    /// <summary>
    /// デッキ内のダイスの変更
    /// </summary>
    public void PostChangeDeckDice(int userDeckNum, int charaPosId, int userDiceId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostChangeDice() userCharaId:" + charaPosId + ", userDiceId" + userDiceId);

        string urlStr = "user/decks/dice/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "udkid", "ono", "udid" };
        string[] sendStr = { userDeckNum.ToString(), charaPosId.ToString(), userDiceId.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetChangeDice);
    }


    /// <summary>
    /// お助けしてくれたキャラのダイスを使用
    /// </summary>
    public void PostChangeFriendDice(int userDiceId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostChangeDice() userDiceId" + userDiceId);

        string urlStr = "/user/characters/use_friend_dice/" + userData.Uid + "?access_token=" + userData.AccessToken;
        string[] sendFieldName = { "udid" };
        string[] sendStr = { userDiceId.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetChangeDice);

    }

    /// <summary>
    /// ダイスの強化
    /// </summary>
     public void PostStrengtheningDice(int diceId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostStrengtheningDice() diceId:" + diceId);

        string urlStr = "user/dices/up/" + userData.Uid + "?access_token=" + userData.AccessToken;
        string[] sendFieldName = { "udid" };
        string[] sendStr = { diceId.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetStrengtheningDice);
    }

    /// <summary>
    /// フレンドキャラクター使用
    /// </summary>
    public void PostFriendUseChara(string userCharaId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostFriendUseChara() userCharaId:" + userCharaId);

        string urlStr = "user/characters/use_friend/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "user_character_id" };
        string[] sendStr = { userCharaId };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.CallNonReturnValueAPI);
    }

    /// <summary>
    /// アイテム使用
    /// </summary>
    public void PostUseItem(int itemId, int charaId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostUseItem() itemId:" + itemId + ", charaId:" + charaId);

        string urlStr = "user/items/use/" + userData.Uid + "?access_token=" + userData.AccessToken;
        string[] sendFieldName = { "uiid", "ucid" };
        string[] sendStr = { itemId.ToString(), charaId.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetUseItem);
    }

    /// <summary>
    /// スタミナ回復
    /// </summary>
    public void PostRecovStamina(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostRecovStamina()");

        string urlStr = "user/stamina/recover/" + userData.Uid + "?access_token=" + userData.AccessToken;
        string[] sendFieldName = { string.Empty };
        string[] sendStr = { string.Empty };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetRecovStamina);
    }

    /// <summary>
    /// キャラ売却
    /// </summary>
    public void PostSellChara(string ucids, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostSellChara() ucids:" + ucids);

        string urlStr = "user/characters/sell/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "ucids" };
        string[] sendStr = { ucids };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetCharaSoldCoin);
    }

    /// <summary>
    /// アイテム売却
    /// </summary>
    public void PostSellItem(string uiids, string uics, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostSellChara() uiids:" + uiids + ", uics;" + uics);

        string urlStr = "user/items/sell/" + userData.Uid + "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "uiids", "uics" };
        string[] sendStr = { uiids, uics };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetCharaSoldCoin);
    }

    /// <summary>
    /// デイリーボーナスデータ取得
    /// </summary>
    public void GetDailyBonusData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetLoginBonusData()");

        string urlStr = "daily/bonuses/get/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetDailyBonusData, true);
    }

    /// <summary>
    /// マルチ中の仲間の状態確認
    /// </summary>
    public void GetMateStatus(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetMateStatus()");

        string urlStr = "user/mate/status/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetMateStatus, true);
    }

    /// <summary>
    /// マルチ中の仲間に対するアクションの成否
    /// </summary>
    public void PostMateAction(string aid, string uiid, string uic, string mdid, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostMateAction() aid:" + aid + ", uiid:" + uiid + ", uic:" + uic + ", mdid:" + mdid);

        string urlStr = "user/mate/action/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "aid", "uiid", "uic", "mdid" };
        string[] sendStr = { aid, uiid, uic, mdid };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetMateActionResult);
    }

    /// <summary>
    /// プレゼントボックス内容取得
    /// </summary>
    public void GetPresentBoxData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetPresentBoxData()");

        string urlStr = "user/presents/all/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetPresentBoxData, true);
    }

    /// <summary>
    /// プレゼントボックス内の物を受け取る
    /// </summary>
    public void PostPresentGet(string presentIds, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostPresentGet() presentIds:" + presentIds);

        string urlStr = "user/presents/receive/" + userData.Uid + "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "upis" };
        string[] sendStr = { presentIds };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetPresentGetResult);
    }

    /// <summary>
    /// 実績一覧情報取得
    /// </summary>
    public void GetAchievementListData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetAchievementData()");

        string urlStr = "achievements/all/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetAchievementList, true);
    }

    /// <summary>
    /// 実績の報酬を受け取る
    /// </summary>
    public void PostAchievementGet(string achievementId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostAchieveentGet() achievementId:" + achievementId);

        string urlStr = "user/achievements/receive/" + userData.Uid + "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "uaid" };
        string[] sendStr = { achievementId };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetAchievementGet);
    }

    /// <summary>
    /// 年齢制限に関して、年齢制限アイテムを購入した際の処理
    /// </summary>
    public void PostPurchaseAgeType(string ageType, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostAchieveentGet() ageType:" + ageType);

        string urlStr = "users/age_type/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "at" };
        string[] sendStr = { ageType };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.CallNonReturnValueAPI);
    }

    /// <summary>
    /// 購入
    /// </summary>
    public void PostPurchaseSapphireGoogle(string receipt, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostPurchaseSapphireGoogle() receipt:" + receipt);

        string urlStr = "purchase/google/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "receipt" };
        string[] sendStr = { receipt };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetBuySapphire);
    }

    /// <summary>
    /// 購入
    /// </summary>
    public void PostPurchaseSapphireApple(string productId, string receipt, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostPurchaseSapphireApple() productId:" + productId + ", receipt:" + receipt);

        string urlStr = "purchase/apple/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "product_id", "receipt" };
        string[] sendStr = { productId, receipt };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetBuySapphire);
    }

    /// <summary>
    /// コイン購入
    /// </summary>
    public void PostPurchaseCoin(int coinId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostPurchaseCoin() cid:" + coinId);

        string urlStr = "user/coins/add/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "cid" };
        string[] sendStr = { coinId.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetPurchaseCoin);
    }

    /// <summary>
    /// ダイス購入
    /// </summary>
    public void PostBuyDice(int buyDiceId, int buyNum, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostBuyDice() buyDiceId:" + buyDiceId + ",buyNum:" + buyNum );

        string urlStr = "user/dices/add/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "did", "pc" };
        string[] sendStr = { buyDiceId.ToString(), buyNum.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetBuyDice);
    }

    /// <summary>
    /// アイテム購入
    /// </summary>
    public void PostBuyItem(int buyItemId, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostBuyItem() buyItemId:" + buyItemId);

        string urlStr = "user/items/add/" + userData.Uid + "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "iid" };
        string[] sendStr = { buyItemId.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetBuyDice);

    }


    /// <summary>
    /// キャラボックスの拡張
    /// </summary>
    public void PostExtensions(int eid, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostExtensionCharaBox() eid:" + eid);

        string urlStr = "user/extensions/add/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "eid" };
        string[] sendStr = { eid.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetExtensions);
    }

    /// <summary>
    /// アイテムロック処理
    /// </summary>
    public void PostItemLock(int itemId, int lockFlag, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostItemLock() itemId:" + itemId + ", lockFlag:" + lockFlag);

        string urlStr = "user/items/lock/" + userData.Uid + 
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "uiids", "flags" };
        string[] sendStr = { itemId.ToString(), lockFlag.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.CallNonReturnValueAPI);
    }

    public void PostChangeUserName(string name, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostChangeUserName() name:" + name);

        string urlStr = "users/rename/" + userData.Uid + "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "name" };
        string[] sendStr = { name };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetChangeUserName);
    }

    public void PostTransferPassword(string password, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostTransferPassword()");

        string urlStr = "users/password/" + userData.Uid + "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "password" };
        string[] sendStr = { password };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.CallNonReturnValueAPI);
    }

    /// <summary>
    /// 全画面対応のバッジの取得
    /// </summary>
    public void GetBadgeData(int friendTime, int achievementTime, int gachaTime, int shopTime, int questTime, int presentNum, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetBadgeData()");

        string urlStr = "user/badges/get/" + userData.Uid + "?access_token=" + userData.AccessToken;

        if (friendTime >= 0)
        {
            urlStr += "&ft=" + friendTime;
        }
        if (achievementTime >= 0)
        {
            urlStr += "&at=" + achievementTime;
        }
        if (gachaTime >= 0)
        {
            urlStr += "&gt=" + gachaTime;
        }
        if (shopTime >= 0)
        {
            urlStr += "&st=" + shopTime;
        }
        if (questTime >= 0)
        {
            urlStr += "&qt=" + questTime;
        }
        if (presentNum >= 0)
        {
            urlStr += "&upc=" + presentNum;
        }

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetBadgeData, false);
    }

    /// <summary>
    /// イベントクエスト（アリーナ）一覧情報取得
    /// </summary>
    public void GetEventQuestListData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetEventQuestListData()");

        string urlStr = "quests/event/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetEventQuestListData, true);
    }

    /// <summary>
    /// 販売情報を取得
    /// </summary>
    public void GetSellingItemsData(bool isQuest, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetSellingItemsData()");

        string platformType = string.Empty;

#if UNITY_IPHONE
        platformType = "1";
#elif UNITY_ANDROID
        platformType = "2";
#else
        platformType = "1";// iOS
#endif

        string urlStr = string.Empty;

        if (isQuest)
        {
            urlStr = "shop/sapphire/" + userData.Uid +
                "?pt=" + platformType +
                "&access_token=" + userData.AccessToken;
        }
        else
        {
            urlStr = "shop/all/" + userData.Uid +
                "?pt=" + platformType +
                "&access_token=" + userData.AccessToken;
        }

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetSellingItemsData, true);
    }

    /// <summary>
    /// チュートリアル用のデータを取得
    /// </summary>
    public void GetTutorialQuestData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetTutorialData()");

        string urlStr = "tutorial/start/" + userData.Uid + 
            "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetTutorialQuestData, true);
    }

    /// <summary>
    /// チュートリアルの結果を送信
    /// </summary>
    public void PostTutorialResult(int resulut, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostTutorialResult() resulut:" + resulut);

        string urlStr = "tutorial/result/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "result" };
        string[] sendStr = { resulut.ToString() };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetTutorialResultData);
    }

    /// <summary>
    /// コンティニュー
    /// </summary>
    public void PostQuestContinue(string questCode, Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::PostQuestContinue() questCode:" + questCode);

        string urlStr = "quests/continue/" + userData.Uid +
            "?access_token=" + userData.AccessToken;

        string[] sendFieldName = { "qc" };
        string[] sendStr = { questCode };

        // 全メンテカウント加算
        SingletonMonoBehaviour<DataContainer>.Instance.maintenanceData.allMaintenanceSkipCount++;

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost(urlStr, sendFieldName, sendStr, Succeeded, Failed, setData.SetQuestContinue);
    }

    /// <summary>
    /// ヘルプページ情報取得
    /// </summary>
    public void GetHelpData(Action Succeeded, Action<string> Failed)
    {
        Debug.Log("ServerRequest::GetHelpData()");

        string urlStr = "helps/all/" + userData.Uid + "?access_token=" + userData.AccessToken;

        // 接続前の初期設定が必要なメソッド
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitGet(urlStr, Succeeded, Failed, setData.SetHelpData, true);
    }

}
