/*
 * Drives a data-migration form: each frame it enables the register button only when the code and
 * password labels both hold text. On click it posts the transfer code, the password, a device id
 * and any stored user id to "auth/migration". OnConnectSucceeded is passed to ConnectionInitPost
 * as the handler that receives the response dictionary, and it stores the returned uid, token and
 * timestamps in PlayerPrefs. On failure the connection status is reset and an error popup is
 * shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DataTransferPopup : MonoBehaviour
{
	[SerializeField]
	private Text transferCode = null;

	[SerializeField]
	private Text passWord = null;

	[SerializeField]
	private GameObject disableImage = null;

	[SerializeField]
	private Button registButton = null;

	[SerializeField]
	private TransitionButton inputErrorPopup = null;

	[SerializeField]
	private TransitionButton inputSuccessPopup = null;

    private LoadingPanelController loadingPanelController = null;
    /// <summary>
    /// Holds the stored "uid", or an empty string on a device that has never stored one.
    /// </summary>
    private string sendUid = null;
    /// <summary>
    /// Set only by ChangePassWordText; if that handler never ran, null is sent as the password.
    /// </summary>
    private string sendPassword = null;

    // Use this for initialization
    void Start()
	{
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    }

    // Update is called once per frame
    void Update()
	{
		// Only the passWord label's length is checked here, not sendPassword, so the button can be
		// enabled while sendPassword is still null.
		if (0 < passWord.text.Length && 0 < transferCode.text.Length) {
			disableImage.SetActive (false);
			registButton.interactable = true;

		} else {
			disableImage.SetActive (true);
			registButton.interactable = false;
		}
	}

    //登録ボタン押した時のレスポンス
	public void OnClickRegistButton(){
        loadingPanelController.EnableLoadingIconAndBackground();

        //UUIDの取得
        var uuid = GetOrCreateUuid();
        if (PlayerPrefs.HasKey("uid"))
        {
            sendUid = PlayerPrefs.GetString("uid");
        }
        else
        {
            sendUid = string.Empty;
        }

        // Keys and values are paired by index, so the order of keys must match the order of datas.
        var keys = new[]
        {
            "cd",
            "ps",
            "uuid",
            "uid"
        };

        var datas = new[]
        {
            transferCode.text,
            sendPassword,
            uuid,
            sendUid
        };

        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ConnectionInitPost("auth/migration", keys, datas, OnSucceeded, OnFailed, OnConnectSucceeded);
    }

    /// <summary>
    /// データ引き継ぎに成功した
    /// </summary>
    private void OnSucceeded()
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);
        inputSuccessPopup.DoTransition();
        return;
    }

    /// <summary>
    /// データ引き継ぎに失敗した
    /// </summary>
    /// <param name="errorCode">エラーコード</param>
    private void OnFailed(string errorCode)
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);
        //サーバ接続状態を未接続に変更（次の接続に影響するので）
        SingletonMonoBehaviour<ServerConnectionManager>.Instance.ServerStatus = eServerStatus.disconnect;
        inputErrorPopup.DoTransition();
    }

    private void OnConnectSucceeded(Dictionary<string, object> dict, Action onSucceeded, Action<string> onFailed)
    {
        // The direct casts throw if the response lacks "uid" or "access_token" or holds a
        // non-string value.
        string uid = (string)dict["uid"];
        PlayerPrefs.SetString("uid", uid);
        SingletonMonoBehaviour<DataContainer>.Instance.userData.Uid = uid;
        PlayerPrefs.SetString("accessToken", (string)dict["access_token"]);
        // The single "time" value from the response is used as the last-call time for all four
        // lists.
        PlayerPrefs.SetInt("LastCallAchievementListTime", DictToParam.IntToInt(dict, "time"));
        PlayerPrefs.SetInt("LastCallFriendListTime", DictToParam.IntToInt(dict, "time"));
        PlayerPrefs.SetInt("LastCallShopListTime", DictToParam.IntToInt(dict, "time"));
        PlayerPrefs.SetInt("LastCallGachaInfoTime", DictToParam.IntToInt(dict, "time"));
        PlayerPrefs.SetInt(ConstantValue.Common.KeyTutorial, -1);
        // Calls the success callback supplied with the response, after all PlayerPrefs writes are
        // done.
        onSucceeded();
    }



    public void ChangePassWordText(string text){

		// Stores the text for sending; the password label itself is never read.
		sendPassword = text;

	}

    /// <summary>
    /// UUIDを取得 or 新規作成する
    /// </summary>
    /// <returns>UUID</returns>
    private string GetOrCreateUuid()
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, so empty means no id
        // has been generated yet.
        string uuid = PlayerPrefs.GetString("uuid");
        if (uuid != String.Empty)
        {
            Debug.Log(uuid);
            return uuid;
        }

        // Removing the hyphens turns the 36-character GUID into 32 hex characters; Save persists
        // it at once so later calls reuse the same id.
        uuid = Guid.NewGuid().ToString().Replace("-", String.Empty);
        PlayerPrefs.SetString("uuid", uuid);
        PlayerPrefs.Save();
        Debug.Log(uuid);

        return uuid;
    }


}
