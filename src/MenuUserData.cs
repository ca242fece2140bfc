/*
 * Player name change menu. OnValueChanged strips newlines and tabs, truncates the text to
 * LimitStringLength and enables the modify button only for 1 to 10 characters. OnClickChangeButton
 * checks the name with CheckNgWord; when that returns true it posts the name, then reloads user
 * data, refreshes the UserParam display and shows the success transition. A false result clears
 * the field and shows the NG popup instead. The overlay stays up from the post to the end, and any
 * failure transitions through the request object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザーデータメニュー
/// </summary>
public class MenuUserData : MonoBehaviour
{
	[SerializeField]
	private InputField	afterUserNameField;

	[SerializeField] private TransitionButton ngPopupTransition;
	[SerializeField] private TransitionButton changeUserNameSuccessTransition;

	[SerializeField] private Button 			modifyButton;

	/// <summary>
	/// Truncation length only; the button uses its own fixed 1 to 10 range, so with a limit above
	/// 10 longer text stays in the field while the button is off.
	/// </summary>
	[SerializeField] private int 				LimitStringLength;


	private LoadingPanelController loadingPanelController = null;
	private ServerRequest serverRequest = null;

	private string afterName = null;

	// 使えない文字コード（改行、タブ）
	private string[] exclusionWord = { "\n", "\t" };

	void Start()
	{
		this.serverRequest = SingletonMonoBehaviour
			<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

		// Stays disabled until an edit produces a valid length.
		modifyButton.interactable = false;
	}

	/// <summary>
	/// プレイヤーネーム変更ボタンを押したときのイベント
	/// </summary>
	public void OnClickChangeButton()
	{
		bool isNgWord = false;

		afterName = this.afterUserNameField.text;
		isNgWord = GetComponent<CheckNgWord>().DoCheck(afterName);

		// The name is sent only when DoCheck returns true.
		if (isNgWord)
		{
			loadingPanelController.GetComponent<LoadingPanelController>().EnableLoadingIconAndBackground();

			this.serverRequest.PostChangeUserName(
				this.afterName,
				//変更成功
				() => { this.ChangeNameSucceeded(); },
				// 更新失敗
				(errorCode) => { this.ChangeNameFailed(errorCode); }
			);
		}
		else
		{
			afterUserNameField.text = string.Empty;
			ngPopupTransition.DoTransition();
		}
	}

	// プレイヤーネームインプットフィールドの文字が変更された
	public void OnValueChanged(string stringname)
	{
		foreach (string str in exclusionWord)
		{
			// Removes every newline and tab, so "ab\ncd" becomes "abcd".
			afterUserNameField.text = afterUserNameField.text.Replace(str, string.Empty);
		}

		if (LimitStringLength < afterUserNameField.text.Length)
		{
			// With a limit of 12, a 15-character entry keeps its first 12 characters.
			afterUserNameField.text = afterUserNameField.text.Substring(0, LimitStringLength);
		}

		// 空文字か10文字を超えるならボタン押せない
		if (0 < afterUserNameField.text.Length && 
			10 >= afterUserNameField.text.Length)
		{
			modifyButton.interactable = true;
		}
		else
		{
			modifyButton.interactable = false;
		}
	}

	/// <summary>
	/// プレイヤーネームの更新成功
	/// </summary>
	private void ChangeNameSucceeded()
	{
		// userデータ取りにいく
		this.serverRequest.GetUserData(
			() => { this.UserDataSucceeded(); },
			(errorCode) => { UserDataFailed(errorCode); }
		);
	}

	/// <summary>
	/// ユーザーデータ取ってこれた
	/// </summary>
	private void UserDataSucceeded()
	{
		// The display is refreshed before the overlay is hidden and the success transition runs.
		GameObject.FindWithTag("UserParam").GetComponent<DispUserData>().DispUserDataRun();
		loadingPanelController.DisableLoadingIconAndBackground(false);

		changeUserNameSuccessTransition.DoTransition();
	}

	/// <summary>
	/// プレイヤーネーム更新失敗
	/// </summary>
	/// <param name="error">エラーメッセージ</param>
	private void ChangeNameFailed(string errorCode)
	{
		loadingPanelController.DisableLoadingIconAndBackground(false);
		this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

	/// <summary>
	/// ユーザーデータ取れなかったー
	/// </summary>
	/// <param name="error">エラーメッセージ</param>
	private void UserDataFailed(string errorCode)
	{
		loadingPanelController.DisableLoadingIconAndBackground(false);
		this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}

}
