/*
 * Lets the player set a password for the transfer code shown on screen. The password and
 * confirmation inputs feed ChangePassWordText and ChangeConfirmPassWordText, which both re-run
 * CheckPassWord. That check sets the error texts and enables the register button only when the
 * password has at least eight characters and both entries match. OnClickRegistButton applies a
 * stricter pattern before posting, then routes to the success or failure transition, with the
 * loading overlay covering the request.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// データ引継ぎ処理
/// </summary>
public class MenuDataTransfer : MonoBehaviour
{
	// Inspector上設定要
	[SerializeField] private Text 		passWordErrorText;
	[SerializeField] private Text 		confirmPassWordErrorText;
	[SerializeField] private Button		registButton;
	[SerializeField] private Text		transferCode;

	[SerializeField] private TransitionButton registPasswordSuccessTransiton;
	[SerializeField] private TransitionButton registPasswordFailedTransiton;

	// 非公開固有メンバ変数
	private LoadingPanelController loadingPanelController = null;
	private ServerRequest serverRequest = null;
	private bool isMatch = false;

	private string 	confirmPassWord = null;
	/// <summary>
	/// Public so SetTransferSuccessPopup can read it to show the registered password; NonSerialized
	/// keeps it out of Unity's serialization and the Inspector.
	/// </summary>
	[System.NonSerialized]
	public string	passWord = null;


	/// <summary>
	/// 初期値処理
	/// </summary>
	private void Start()
	{
		serverRequest = SingletonMonoBehaviour
			<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		// Both are set to empty here because CheckPassWord reads Length on each of them.
		passWord = string.Empty;
		confirmPassWord = string.Empty;
		transferCode.text = SingletonMonoBehaviour<DataContainer>.Instance.userData.MigrationCode;
	}

	/// <summary>
	/// パスワードの判別
	/// </summary>
	private void CheckPassWord()
	{
		// An empty password clears both error texts and disables the button, whatever the
		// confirmation holds.
		if (0 < passWord.Length)
		{
			// パスワードの文字数が足りない
			if (8 <= passWord.Length)
			{
				if (passWord == confirmPassWord)
				{
					passWordErrorText.text = string.Empty;
					confirmPassWordErrorText.text = string.Empty;
					registButton.interactable = true;
				}
				else
				{
					// The mismatch message appears only once the confirmation has text. For
					// example, password "abcd1234" with an empty confirmation just disables the
					// button, while a confirmation of "abcd123" shows the mismatch text.
					if (0 < confirmPassWord.Length)
					{
						passWordErrorText.text = string.Empty;
						confirmPassWordErrorText.text = "パスワードが一致していません";
						registButton.interactable = false;
					}
					else
					{
						passWordErrorText.text = string.Empty;
						confirmPassWordErrorText.text = string.Empty;
						registButton.interactable = false;
					}
				}
			}
			else
			{
				passWordErrorText.text = "文字数が足りません(半角英数字8文字以上)";
				registButton.interactable = false;
			}
		}
		else
		{
			passWordErrorText.text = string.Empty;
			confirmPassWordErrorText.text = string.Empty;
			registButton.interactable = false;
		}
	}

	/// <summary>
	/// パスワード文字列書き換え
	/// </summary>
	/// <param name="text"></param>
	public void ChangePassWordText(string text)
	{
		passWord = text;
		CheckPassWord();
	}

	/// <summary>
	/// 確認パスワード文字列書き換え
	/// </summary>
	/// <param name="text"></param>
	public void ChangeConfirmPassWordText(string text)
	{
		confirmPassWord = text;
		CheckPassWord();
	}

	/// <summary>
	/// 登録ボタンを押した
	/// </summary>
	public void OnClickRegistButton()
	{
		// The password must be 8 to 12 lowercase letters and digits, with at least one letter and
		// one digit. "abcd1234" passes, while "abcdefgh" (no digit) and "Abcd1234" (uppercase)
		// fail and go straight to the failure transition without any request. A 13-character
		// password passes CheckPassWord but fails here.
		if (Regex.IsMatch(passWord, "^(?=.*?[a-z])(?=.*?\\d)[a-z\\d]{8,12}$"))
		{
			loadingPanelController.EnableLoadingIconAndBackground();
			serverRequest.PostTransferPassword(
				passWord,
				() => { Succeeded(); },
				(errorCode) => { Failed(errorCode); }
				);
		}
		else
		{
			registPasswordFailedTransiton.DoTransition();
		}

	}

	/// <summary>
	/// 書き換え成功
	/// </summary>
	private void Succeeded()
	{
		loadingPanelController.DisableLoadingIconAndBackground(false);
		registPasswordSuccessTransiton.DoTransition();
	}

	/// <summary>
	/// 書き換え失敗
	/// </summary>
	private void Failed(string errorCode)
	{
		// The error code is not inspected, so every failure takes the same transition.
		loadingPanelController.DisableLoadingIconAndBackground(false);
		registPasswordFailedTransiton.DoTransition();	
	}
}
