/*
 * Confirmation popup for the skill chosen in SkillOugiPopup. Start finds that popup by object name
 * and copies the selected skill's name and description, so it must start after a skill is chosen.
 * Execute and ClosePopup first move this popup back under SkillOugiPopup. The close button only
 * runs the transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillConfirmPopup : MonoBehaviour {

	private TransitionButton transitionButton;
	private SkillOugiPopup skillOugiPopup;

	[SerializeField]
	private Text txtDescription;

	[SerializeField]
	private Text txtSkillName;

	// 開始時に1度だけ呼ばれます。
	void Start () {
		Debug.Log("SkillConfirmPopup::Start() ");

		this.skillOugiPopup = GameObject.Find("SkillOugiPopup").GetComponent<SkillOugiPopup>();
		this.transitionButton = this.GetComponent<TransitionButton>();
		this.txtDescription.text = this.skillOugiPopup.getDescriptionText();
		this.txtSkillName.text = this.skillOugiPopup.getSkillNameText();
	}
	public void ClosePopup()
    {
        // Passing false keeps the local position, rotation and scale rather than the world ones.
        this.transform.SetParent(this.skillOugiPopup.transform, false);
        this.transitionButton.DoTransition();
    }
    // 破棄時に呼ばれます。
    void OnDestroy () {
		Debug.Log("SkillConfirmPopup::OnDestroy() ");
	}

    /// <summary>
    /// 確認画面から演出実施ボタンのイベント
    /// </summary>
	public void OnClickExecuteButton () {
		Debug.Log("SkillConfirmPopup::OnClickExecuteButton() ");

		this.transform.SetParent(this.skillOugiPopup.transform, false);
		this.skillOugiPopup.ExecuteSkillOugi();
	}


	/// <summary>
	/// CloseButtonのイベント
	/// </summary>
	public void OnclickCloseButton () {
		Debug.Log("CharaSkillConfirmPopup::OnclickCloseButton() ");
		this.CloseWindow ();
	}

	/// <summary>
	/// ウィンドウを閉じる
	/// </summary>
	private void CloseWindow () {
		Debug.Log("CharaSkillConfirmPopup::CloseWindow() ");
		this.transitionButton.DoTransition();
	}
}
