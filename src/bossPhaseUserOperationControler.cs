using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボスフェイズのユーザー操作制御
/// Switches what the player may touch in the boss phase: the turn frame (skill button) of the
/// character labels, the dice throw area (DiceShoot.IsDiceEnable) and the menu button. BossPhase
/// creates one per battle; the newest one is kept in staticInstance for the dice and skill popups.
/// </summary>
public class bossPhaseUserOperationControler
{
	public static bossPhaseUserOperationControler staticInstance = null;

	private DiceShoot diceShoot;
	private Button menuButton;
	private userOperationType currentType = userOperationType.userOperationStop;
	private CharaLabel currentLabel;		// ターン中のキャラのラベル
	private bool systemPause = false;		// システム側の操作一時停止中

	public bossPhaseUserOperationControler()
	{
		Debug.Log("bossPhaseUserOperationControler::bossPhaseUserOperationControler()");
		staticInstance = this;
	}

	/// <summary>
	/// 全キャララベルのターン表示を解除する
	/// </summary>
	public void resetAllCharaLabel(CharaLabel[] charaLabels)
	{
		Debug.Log("bossPhaseUserOperationControler::resetAllCharaLabel()");
		currentLabel = null;
		foreach (CharaLabel label in charaLabels) {
			label.EnableTurn(false, false);
		}
	}

	/// <summary>
	/// ターン中のキャラの操作状態を設定する
	/// </summary>
	/// <param name="type">操作状態</param>
	/// <param name="charaLabel">ターン中のキャラのラベル</param>
	public void setUserOperationEnable(userOperationType type, CharaLabel charaLabel)
	{
		Debug.Log("bossPhaseUserOperationControler::setUserOperationEnable() type:" + type);
		currentType = type;
		currentLabel = charaLabel;
		switch (type) {
		case userOperationType.playerTurn:
		case userOperationType.tutorialOperationUnLock:
			// The player's own turn: dice and skill are open, and a system pause (the turn banner)
			// is over.
			systemPause = false;
			charaLabel.EnableTurn(true, true);
			SetDiceEnable(true);
			SetMenuEnable(true);
			break;
		case userOperationType.otherPlayerTurn:
			// Another player's character: the turn is shown, nothing can be touched.
			charaLabel.EnableTurn(true, false);
			SetDiceEnable(false);
			break;
		case userOperationType.tutorialOperationOnce:
			// Tutorial step: only the dice can be thrown.
			charaLabel.EnableTurn(false, false);
			SetDiceEnable(true);
			break;
		default:
			charaLabel.EnableTurn(false, false);
			SetDiceEnable(false);
			break;
		}
	}

	/// <summary>
	/// 全キャラの操作状態を設定する
	/// </summary>
	/// <param name="type">操作状態</param>
	/// <param name="charaLabels">全キャラのラベル</param>
	public void setUserOperationEnable(userOperationType type, CharaLabel[] charaLabels)
	{
		Debug.Log("bossPhaseUserOperationControler::setUserOperationEnable() all type:" + type);
		currentType = type;
		currentLabel = null;
		foreach (CharaLabel label in charaLabels) {
			label.EnableTurn(false, false);
		}
		switch (type) {
		case userOperationType.playerTurn:
		case userOperationType.tutorialOperationUnLock:
		case userOperationType.tutorialOperationOnce:
			// No character is named, so only the dice are opened.
			SetDiceEnable(true);
			break;
		default:
			// The battle is over or stopped: nothing can be touched.
			SetDiceEnable(false);
			break;
		}
	}

	/// <summary>
	/// システム側の操作一時停止
	/// While paused, the skill button of the turn character cannot be pressed; the dice area keeps
	/// its own state (DiceShoot closes it when a throw starts). The next playerTurn ends a pause.
	/// </summary>
	/// <param name="pause">true:一時停止 false:再開</param>
	/// <param name="withMenu">メニューボタンも一緒に停止・再開するか</param>
	public void setSystemUserOperationPause(bool pause, bool withMenu)
	{
		Debug.Log("bossPhaseUserOperationControler::setSystemUserOperationPause() pause:" + pause + " withMenu:" + withMenu);
		systemPause = pause;
		if (currentLabel != null) {
			bool ownTurn = (currentType == userOperationType.playerTurn || currentType == userOperationType.tutorialOperationUnLock);
			if (pause) {
				currentLabel.EnableTurn(ownTurn || currentType == userOperationType.otherPlayerTurn, false);
			} else if (ownTurn) {
				currentLabel.EnableTurn(true, true);
			}
		}
		if (withMenu) {
			SetMenuEnable(!pause);
		}
	}

	/// <summary>
	/// ボスフェイズがサブキャンバスに出している物を強制的に閉じる
	/// The turn banner, skill cut-ins and the boss phase popups (skill, skill confirm, dice info)
	/// are placed under the SubCanvas, outside the BossPhase object, so they are closed here when
	/// the battle is left by a disconnection or a give-up.
	/// </summary>
	/// <param name="destroy">true:破棄する false:非表示にするだけ</param>
	public static void ForceCloseSubCanvasObj(bool destroy)
	{
		Debug.Log("bossPhaseUserOperationControler::ForceCloseSubCanvasObj() destroy:" + destroy);
		CloseAll<YourTurnDisp>(destroy);
		CloseAll<CutInControl>(destroy);
		CloseAll<SkillOugiPopup>(destroy);
		CloseAll<SkillConfirmPopup>(destroy);
		CloseAll<DiceInfoPopup>(destroy);
	}

	private static void CloseAll<T>(bool destroy) where T : MonoBehaviour
	{
		foreach (T target in Object.FindObjectsOfType<T>()) {
			if (destroy) {
				Object.Destroy(target.gameObject);
			} else {
				target.gameObject.SetActive(false);
			}
		}
	}

	private void SetDiceEnable(bool enable)
	{
		if (diceShoot == null) {
			GameObject bossPhaseBase = GameObject.FindWithTag("BossPhaseBase");
			if (bossPhaseBase == null) { return; }
			Transform trigger = bossPhaseBase.transform.Find("DiceShootTrigger");
			if (trigger == null) { return; }
			diceShoot = trigger.GetComponent<DiceShoot>();
			if (diceShoot == null) { return; }
		}
		diceShoot.IsDiceEnable = enable;
	}

	private void SetMenuEnable(bool enable)
	{
		if (menuButton == null) {
			GameObject bossPhaseBase = GameObject.FindWithTag("BossPhaseBase");
			if (bossPhaseBase == null) { return; }
			Transform menu = bossPhaseBase.transform.Find("MenuButton");
			if (menu == null) { return; }
			menuButton = menu.GetComponent<Button>();
			if (menuButton == null) { return; }
		}
		menuButton.interactable = enable;
	}
}
