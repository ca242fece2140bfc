/*
 * Applies the results of an ability-board level-up to the shared character and shows its status.
 * Start updates the skill list when mass index 0 was among the selected masses. It then copies
 * five stats from the opened ability's character and passes the character to charaStatusData.
 * BackToAbilityBoardTop only invokes checkBackToTopAction and runs the back transition, with no
 * server request.
 */
using UnityEngine;

public class LevelUpCharacterStatus : MonoBehaviour
{
	private DataContainer		dataContainer;				// データコンテナ

	[SerializeField] private CharacterStatusDisp charaStatusDisp;

	// Use this for initialization
	private void Start ()
	{
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
            
        // ●値の更新
        if (Extensions.Contains(dataContainer.abilityBoardTransitionData.selectMassIndices, 0))
        {
            AbilityUserCharacterSkills[] characterSkills = dataContainer.abilityboardData.abilityUserCharacter.abilityUserCharacterSkills;
            int skillNum = characterSkills == null ? 0 : characterSkills.Length;
            // The skill array is copied entry by entry. The entry whose name matches the opened
            // skill gets that skill's description and is marked learned, and all others stay as
            // they were. A null list gives an empty array.
            AbilityUserCharacterSkills[] characterSkillsTmp = new AbilityUserCharacterSkills[skillNum];
            for (int i = 0; i < skillNum; i++)
            {
                characterSkillsTmp[i] = characterSkills[i];
                if (characterSkillsTmp[i].skillName == dataContainer.abilityboardData.abilityboard.openAbility.skillName)
                {
                    characterSkillsTmp[i].skillName = dataContainer.abilityboardData.abilityboard.openAbility.skillName;
                    characterSkillsTmp[i].description = dataContainer.abilityboardData.abilityboard.openAbility.skillDescription;
                    characterSkillsTmp[i].learnedFlag = 1;
                }
            }
            dataContainer.abilityboardData.abilityUserCharacter.abilityUserCharacterSkills = characterSkillsTmp;
        }
		// The stats must be copied before charaStatusData reads the character, or the status would
		// show the values from before the level-up.
		CharacterStatusUpdate();
		dataContainer.charaStatusData.SetCharaDataFromAbilityUserCharacter(dataContainer.abilityboardData.abilityUserCharacter, true);
    }

	// 奥義ボードトップに戻る
	public void BackToAbilityBoardTop()
	{
        dataContainer.abilityBoardTransitionData.checkBackToTopAction.Invoke();
        charaStatusDisp.BackTransition();
    }

	// ステータスを更新
	private void CharacterStatusUpdate()
	{
		dataContainer.abilityboardData.abilityUserCharacter.hitpoint = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.hitpoint;	dataContainer.abilityboardData.abilityUserCharacter.attack = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.attack;
		dataContainer.abilityboardData.abilityUserCharacter.defense = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.defense;
		dataContainer.abilityboardData.abilityUserCharacter.heal = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.heal;
		dataContainer.abilityboardData.abilityUserCharacter.agility = dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.agility;
	}
}
