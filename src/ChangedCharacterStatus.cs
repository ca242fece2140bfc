/*
 * Refreshes the shared character status after an ability-board change, then returns to the board
 * top by fetching the board again from the server. Start rewrites the current character in
 * dataContainer according to abilityboard.learnedFlag and hands it to charaStatusData.
 * BackToAbilityBoardTop shows the loading panel and requests a board. That request ends in
 * SuccessGetNewBoard or FailedConnection, and each of them hides the loading panel again.
 */
using UnityEngine;

public class ChangedCharacterStatus : MonoBehaviour
{
	private DataContainer			dataContainer;					// データコンテナ
	private ServerRequest			serverRequest;					// サーバへのリクエスト

	// ローディングパネル制御
	private LoadingPanelController	loadingPanelController;
	
	[SerializeField] private CharacterStatusDisp charaStatusDisp;

	private void Start()
	{
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

		// When learnedFlag is "1", the skill list is rebuilt as exactly three slots: the first two
		// come from the current skills and the third is the newly opened ability, marked learned.
		// With one current skill, slot 0 gets it, slot 1 gets a default value and slot 2 gets the
		// opened skill.
		if(dataContainer.abilityboardData.abilityboard.learnedFlag == "1")
		{
            AbilityUserCharacterSkills[] characterSkills = dataContainer.abilityboardData.abilityUserCharacter.abilityUserCharacterSkills;
            int skillNum = characterSkills == null ? 0 : characterSkills.Length;
            AbilityUserCharacterSkills[] characterSkillsTmp = new AbilityUserCharacterSkills[3];
            for (int i = 0; i < 2; i++)
            {
                characterSkillsTmp[i] = i < skillNum ? characterSkills[i] : default(AbilityUserCharacterSkills);
            }
            characterSkillsTmp[2].skillName = dataContainer.abilityboardData.abilityboard.openAbility.skillName;
            characterSkillsTmp[2].description = dataContainer.abilityboardData.abilityboard.openAbility.skillDescription;
            characterSkillsTmp[2].learnedFlag = 1;
            dataContainer.abilityboardData.abilityUserCharacter.abilityUserCharacterSkills = characterSkillsTmp;

            dataContainer.charaStatusData.SetCharaDataFromAbilityUserCharacter(dataContainer.abilityboardData.abilityUserCharacter, false);
		}
		else
		{
            // Otherwise the status shown is that of the opened ability's character, given the
            // current potential level first. Its baseJobId is then copied back onto the current
            // character.
            dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.potentialLevel = dataContainer.abilityboardData.abilityUserCharacter.potentialLevel;
            dataContainer.charaStatusData.SetCharaDataFromAbilityUserCharacter(dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter, false);
            dataContainer.abilityboardData.abilityUserCharacter.baseJobId = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.baseJobId;
		}
	}

	// 奥義ボードトップに戻る
	public void BackToAbilityBoardTop()
	{
		loadingPanelController.EnableLoadingIconAndBackground();
		int characterId;
        // Requests the opened ability's character when its id is non-zero and differs from the
        // selected one; otherwise it requests the selected character. For example, selected id 10
        // and opened id 25 requests 25, while opened id 0 requests 10.
        if (dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.id != 0 &&
            dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.id != dataContainer.abilityBoardTransitionData.selectCharacterId)
        {
            characterId = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.id;
        }
        else
        {
            characterId = dataContainer.abilityBoardTransitionData.selectCharacterId;
        }
        serverRequest.GetAbilityboard(characterId, SuccessGetNewBoard, FailedConnection);
    }

	public void SuccessGetNewBoard()
	{
		loadingPanelController.DisableLoadingIconAndBackground(false);

        // learnedFlag decides which event fires. In the else branch the opened character becomes
        // the selected one before changeBoardEvent runs, so its handlers see the new id. Both
        // paths then invoke checkBackToTopAction before the back transition starts.
        if (dataContainer.abilityboardData.abilityboard.learnedFlag == "1")
        {
            dataContainer.abilityBoardTransitionData.characterCompletedEvent.Invoke();
        }
        else
        {
            dataContainer.abilityBoardTransitionData.selectCharacterId = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.id;
            dataContainer.abilityBoardTransitionData.changeBoardEvent.Invoke();
        }
        dataContainer.abilityBoardTransitionData.checkBackToTopAction.Invoke();
		charaStatusDisp.BackTransition();
	}
	
	public void FailedConnection(string err)
	{
        Debug.Log("AfterCharacterStatus::FailedConnection() err :" + err);
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
}
