/*
 * Confirmation popup for opening ability-board masses or for mastering the board, followed by the
 * server request. Start picks the message from the transition data and shows the stone cost. OK
 * shows the loading panel and posts ability ids: either the ids of the selected masses or the
 * single mastery id. On success, the new stone count and level are copied from openAbility, the
 * events fire and the popup transitions away. On failure, the loading panel is hidden and the
 * server object's transition runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopUpDisp : MonoBehaviour
{
	[SerializeField] private GameObject imageObject;
	[SerializeField] private Image massImage;
	[SerializeField] private Text descriptionText;
	[SerializeField] private Text abilityStoneCountText;

	[SerializeField] private TransitionButton okTransition;
	[SerializeField] private TransitionButton cancelTransition;

	[SerializeField] private Sprite[] massSprites;

	private bool isMastery;
	private int masteryId;

	private LoadingPanelController loadingPanelController;
	private DataContainer dataContainer;							// データコンテナ
	private ServerRequest serverRequest;							// サーバへのリクエスト

	private void Start()
	{
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

		// メッセージ決定
		string displayMessage = string.Empty;
		isMastery = dataContainer.abilityBoardTransitionData.isMastery;
		// There are three cases: mastery, exactly one selected mass (which also shows its image),
		// or several masses.
		if (isMastery)
		{
			masteryId = dataContainer.abilityBoardTransitionData.masteryId;
			displayMessage = "奥義を修得します";
			imageObject.SetActive(false);
		}
		else if(dataContainer.abilityBoardTransitionData.selectMassIndices.Length == 1)
		{
			int selectIndex = dataContainer.abilityBoardTransitionData.selectMassIndices[0];
			Abilities abilities = dataContainer.abilityboardData.abilityboard.abilities[selectIndex];
			massImage.sprite = GetMassImage(abilities.abilityTypeId);
			if(abilities.abilityTypeId == 0)
			{
				int skillNum = 0;
				// A skill mass on round 1 reads as skill 1; any other round reads as skill 2.
				if(1 == abilities.abilityboardRound)
				{
					skillNum = 1;
				}
				else
				{
					skillNum = 2;
				}
				displayMessage = "スキル" + skillNum + "を修得します";
			}
			else
			{
				displayMessage = abilities.abilityName + "上昇";
			}
		}
		else
		{
			// 複数選んだ場合
			displayMessage = "選択したマスを解放します";
			imageObject.SetActive(false);
		}
		descriptionText.text = displayMessage;
		abilityStoneCountText.text = "×" + dataContainer.abilityBoardTransitionData.selectStoneNum + "個";
	}

	// マスの種類に対したマスの画像を取り出す
	private Sprite GetMassImage(int typeId)
	{
		// Falls back to the first sprite when typeId is out of range, for example typeId 7 with
		// five sprites. massSprites must not be empty.
		Sprite displaySprite = massSprites[0];
		if (typeId >= 0 && typeId < massSprites.Length)
		{
			displaySprite = massSprites[typeId];
		}
		return displaySprite;
	}

	// オーケーボタンを押したときの挙動
	public void OnClickOK()
	{
		// フリック、ボタンを無効化
		loadingPanelController.EnableLoadingIconAndBackground();
		
		if(isMastery)
		{
			ExecuteMastery();
		}
		else
		{
			ExecuteLevelUp();
		}
	}

	// 奥義ボードのレベルアップを始める
	private void ExecuteLevelUp()
	{
		// Maps the selected mass indices to ability ids; for example, indices {2, 5} send the ids
		// of abilities[2] and abilities[5].
		int[] ids = new int[dataContainer.abilityBoardTransitionData.selectMassIndices.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			int index = dataContainer.abilityBoardTransitionData.selectMassIndices[i];
			ids[i] = dataContainer.abilityboardData.abilityboard.abilities[index].id;
		}
		serverRequest.PostOpenAbility(ids, SucceededLevelUp, FailedConnection);
	}

	// 奥義ボードのレベルアップに成功
	private void SucceededLevelUp()
	{
		// ロードの終了
		loadingPanelController.DisableLoadingIconAndBackground(false);
		// The new stone count and level are taken from openAbility as it stands when the callback
		// runs.
		dataContainer.userData.AbilityStone = dataContainer.abilityboardData.abilityboard.openAbility.abilityStone;
		dataContainer.abilityboardData.abilityUserCharacter.level = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.level;
		dataContainer.abilityBoardTransitionData.checkBackToTopAction.Invoke();
		okTransition.DoTransition();
		dataContainer.abilityBoardTransitionData.levelUpEvent.Invoke();
	}

	// 奥義の修得を始める
	public void ExecuteMastery()
	{
		int[] ids = new int[] { masteryId };
		serverRequest.PostOpenAbility(ids, SuccessMasterMastery, FailedConnection);
	}

	// 奥義の修得に成功
	public void SuccessMasterMastery()
	{
		loadingPanelController.DisableLoadingIconAndBackground(false);
		dataContainer.abilityBoardTransitionData.checkBackToTopAction.Invoke();
		dataContainer.abilityBoardTransitionData.masterMasteryEvent.Invoke();
		// learnedFlag is set only after the events have fired, so their handlers still see the
		// earlier value.
		dataContainer.abilityboardData.abilityboard.learnedFlag = "1";
		dataContainer.userData.AbilityStone = dataContainer.abilityboardData.abilityboard.openAbility.abilityStone;
		dataContainer.abilityboardData.abilityUserCharacter.level = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.level;
		okTransition.DoTransition();
	}

	// 通信に失敗
	private void FailedConnection(string err)
	{
		Debug.Log("LevelUpPopUpDisp::FailedConnection error : " + err);
		loadingPanelController.DisableLoadingIconAndBackground(false);
		serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();

	}

	// キャンセルボタンを押したときの挙動
	public void OnClickCancel()
	{
		dataContainer.abilityBoardTransitionData.checkBackToTopAction.Invoke();
		cancelTransition.DoTransition();
	}
}
