/*
 * Stage selection button. SetStageIdRun works out the stage index, with an offset in hard mode,
 * then reads that stage's id and the stage, dungeon and world cleared flags. It reads them from
 * quest progress using either the Single* or the Multi* map, world and dungeon indices. It then
 * stores the stage name and calls ConditionCheck. If the check passes, the same TransitionButton
 * is set to open helper select for single play or the multiplayer standby screen. If the check
 * fails, ConditionCheck itself turns that button into a popup opener and fires it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetStageId : MonoBehaviour {
	/// <summary>
	/// Stage index within the current dungeon, set in the Inspector. Hard mode adds
	/// ConstantValue.Quest.hardStageAddNum to it.
	/// </summary>
	[SerializeField]
	private int									stageNum;
	[SerializeField]
	private Text								stageName;

	private DataContainer						dataContainer;

	// Use this for initialization
	void Start () {
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}

	//　対象のステージを番号指定
	public void SetStageIdRun()
	{
		Debug.Log ("SetStageId::SetStageIdRun()");
		switch(dataContainer.questData.questType)
		{
		case (eQuestType.single):
			// Only IsHardMode == 1 counts as hard mode. With stageNum 2, hard mode selects index 2
			// + hardStageAddNum and normal mode selects index 2.
			if (dataContainer.questData.IsHardMode == 1) {
				dataContainer.questData.SingleStageNum = stageNum + ConstantValue.Quest.hardStageAddNum;
			} else {
				dataContainer.questData.SingleStageNum = stageNum;
			}
			// Every index in the map, world, dungeon, stage chain comes from questData. Any index
			// out of range throws here.
			dataContainer.questData.stageId = dataContainer.questProgressData.maps [dataContainer.questData.SingleMapNum].worlds [dataContainer.questData.SingleWorldNum].dungeons [dataContainer.questData.SingleDungeonNum].stages [dataContainer.questData.SingleStageNum].id;
			// The cleared flags are strings. Only "1" counts as cleared, and any other value,
			// including null, gives false.
			if ("1" == dataContainer.questProgressData.maps [dataContainer.questData.SingleMapNum].worlds [dataContainer.questData.SingleWorldNum].dungeons [dataContainer.questData.SingleDungeonNum].stages [dataContainer.questData.SingleStageNum].singleClearedFlag)
			{
				dataContainer.questData.isStageCleared = true;
            } else {
				dataContainer.questData.isStageCleared = false;
			}
			if ("1" == dataContainer.questProgressData.maps [dataContainer.questData.SingleMapNum].worlds [dataContainer.questData.SingleWorldNum].dungeons [dataContainer.questData.SingleDungeonNum].singleClearedFlag)
			{
				dataContainer.questData.isDungeonCleared = true;
			} else {
				dataContainer.questData.isDungeonCleared = false;
			}
			if ("1" == dataContainer.questProgressData.maps [dataContainer.questData.SingleMapNum].worlds [dataContainer.questData.SingleWorldNum].singleClearedFlag)
			{
				dataContainer.questData.isWorldCleared = true;
			} else {
				dataContainer.questData.isWorldCleared = false;
			}
			break;
		// Multiplayer mirrors the single branch but uses the Multi* indices and the
		// multiClearedFlag fields.
		case (eQuestType.multi):
			if (dataContainer.questData.IsHardMode == 1) {
				dataContainer.questData.MultiStageNum = stageNum + ConstantValue.Quest.hardStageAddNum;
			} else {
				dataContainer.questData.MultiStageNum = stageNum;
			}
			dataContainer.questData.stageId = dataContainer.questProgressData.maps [dataContainer.questData.MultiMapNum].worlds [dataContainer.questData.MultiWorldNum].dungeons [dataContainer.questData.MultiDungeonNum].stages [dataContainer.questData.MultiStageNum].id;
			if ("1" == dataContainer.questProgressData.maps [dataContainer.questData.MultiMapNum].worlds [dataContainer.questData.MultiWorldNum].dungeons [dataContainer.questData.MultiDungeonNum].stages [dataContainer.questData.MultiStageNum].multiClearedFlag)
			{
				dataContainer.questData.isStageCleared = true;
			} else {
				dataContainer.questData.isStageCleared = false;
			}
			if ("1" == dataContainer.questProgressData.maps [dataContainer.questData.MultiMapNum].worlds [dataContainer.questData.MultiWorldNum].dungeons [dataContainer.questData.MultiDungeonNum].multiClearedFlag)
			{
				dataContainer.questData.isDungeonCleared = true;
			} else {
				dataContainer.questData.isDungeonCleared = false;
			}
			if ("1" == dataContainer.questProgressData.maps [dataContainer.questData.MultiMapNum].worlds [dataContainer.questData.MultiWorldNum].multiClearedFlag)
			{
				dataContainer.questData.isWorldCleared = true;
			} else {
				dataContainer.questData.isWorldCleared = false;
			}
			break;
		default:
			// For an unknown type, the error is logged, but the stage name is still stored and
			// ConditionCheck still runs. Its own else branch also logs and lets the stamina test
			// pass.
			Debug.LogError ("SetStageId::SetStageIdRun() questType:" + dataContainer.questData.questType);
			break;
		}

		// The selected stage name comes from this button's label text.
		dataContainer.questData.selectStageName = stageName.text;
		if (ConditionCheck ())
		{
			switch(dataContainer.questData.questType)
			{
			case (eQuestType.single):
				// Overwrites path slots 0 to 2 each time, so the TransitionButton's PathList needs
				// at least three entries. Setting the mode back to Transition undoes any popup
				// mode left by an earlier failed check.
				GetComponent<TransitionButton> ().TransitionMode = TransitionMode.Transition;
				GetComponent<TransitionButton> ().PathList [0] = "SamplePanels/Main/Footer";
				GetComponent<TransitionButton> ().PathList [1] = "SamplePanels/Main/Header";
				GetComponent<TransitionButton> ().PathList [2] = "SamplePanels/Main/Quest/NormalQuest/Window/HelperSelect";
				break;
			case (eQuestType.multi):
				GetComponent<TransitionButton> ().TransitionMode = TransitionMode.Transition;
				GetComponent<TransitionButton> ().PathList [0] = "SamplePanels/Main/Footer";
				GetComponent<TransitionButton> ().PathList [1] = "SamplePanels/Main/Header";
				GetComponent<TransitionButton> ().PathList [2] = "SamplePanels/Main/Quest/NormalQuest/Window/MultiPlayStandby";
				break;
			default:
				Debug.LogError ("SetStageId::SetStageIdRun() eQuestType is Failed:" + dataContainer.questData.questType);
				break;
			}
			gameObject.GetComponent<TransitionButton> ().DoTransition ();
		}
	}

	private bool ConditionCheck()
	{
		Debug.Log ("SetStageId::ConditionCheck()");
		// Starts as true. Only a stamina shortfall sets it false, and an unknown quest type leaves
		// it true.
		bool success = true;
		if(dataContainer.questData.questType == eQuestType.single)
		{
			// Fails only when stamina is strictly below the stage's cost. Stamina 10 against a
			// cost of 10 passes.
			if (dataContainer.userData.Stamina < dataContainer.questProgressData.maps [dataContainer.questData.SingleMapNum].worlds [dataContainer.questData.SingleWorldNum].dungeons [dataContainer.questData.SingleDungeonNum].stages [dataContainer.questData.SingleStageNum].stamina)
			{
				Debug.Log("SetStageId::ConditionCheck() stamina is few. necessary stamina :" + dataContainer.questProgressData.maps [dataContainer.questData.SingleMapNum].worlds [dataContainer.questData.SingleWorldNum].dungeons [dataContainer.questData.SingleDungeonNum].stages [dataContainer.questData.SingleStageNum].stamina);
				success = false;
			}
		}
		else if(dataContainer.questData.questType == eQuestType.multi)
		{
			if (dataContainer.userData.Stamina < dataContainer.questProgressData.maps [dataContainer.questData.MultiMapNum].worlds [dataContainer.questData.MultiWorldNum].dungeons [dataContainer.questData.MultiDungeonNum].stages [dataContainer.questData.MultiStageNum].stamina)
			{
				Debug.Log("SetStageId::ConditionCheck() stamina is few. necessary stamina :" + dataContainer.questProgressData.maps [dataContainer.questData.MultiMapNum].worlds [dataContainer.questData.MultiWorldNum].dungeons [dataContainer.questData.MultiDungeonNum].stages [dataContainer.questData.MultiStageNum].stamina);
				success = false;
			}
		}
		else
		{
			Debug.LogError ("SetStageId::SetStageIdRun() questType:" + dataContainer.questData.questType);
		}

		if (!success)
		{
			// The shared TransitionButton is switched to OpenPopup with the recovery popup path.
			// That setting stays on the button until the next successful run resets it.
			GetComponent<TransitionButton> ().TransitionMode = TransitionMode.OpenPopup;
			GetComponent<TransitionButton>().Path = "SamplePanels/Main/Quest/Popup/RecoveryStaminaConfirmPopup";
			gameObject.GetComponent<TransitionButton> ().DoTransition ();
			return false;
		}

		//スタミナ枚分のキャラクターが所持できるかチェック
		if (dataContainer.userData.MaxCharacter < dataContainer.userData.UserCharacterCount)
		{
			Debug.Log ("SetStageId::ConditionCheck() character is overflow");
			GetComponent<TransitionButton> ().TransitionMode = TransitionMode.OpenPopup;
			GetComponent<TransitionButton>().Path = "SamplePanels/Main/Quest/Popup/CharaOverConfirmPopup";
			gameObject.GetComponent<TransitionButton> ().DoTransition ();
			return false;
		}

		Debug.Log ("SetStageId::ConditionCheck() Success");
		return true;
	}
}
