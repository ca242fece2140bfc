/*
 * Builds the CharacterData shown on the character status view from one of several sources: a ready
 * CharacterData, a party user character, an ability board character, a character after a change
 * with caller-supplied images, or a gacha result. Every setter first calls Initialize, so fields
 * the source lacks fall back to zeros and empty strings, then sets dispType to mark the source.
 * The ability board paths also write dice and skill data into the shared DataContainer's
 * charaDetailData.userCharacter. ChangeLockState uses dispType to decide where a lock change is
 * written back.
 */
using System;
using UnityEngine;

public class CharaStatusData
{
	/// <summary>
	/// Taken from the DataContainer singleton at construction; the ability board and gacha setters
	/// and ChangeLockState read or write other data holders through it.
	/// </summary>
	private DataContainer dataContainer;

	public CharacterData charaData;

	public String targetUid = string.Empty;
	public int targetUserCharacterID;

	public bool forbidDisplay;

	public Action StartDisplay;
	public Action<bool> StartDisplayWithMask;

	/// <summary>
	/// DataContainer.Init constructs this while the container's Awake runs, after the singleton
	/// check has passed, so Instance here is that container.
	/// </summary>
	public CharaStatusData()
	{
		this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
	}

	/// <summary>
	/// Resets the display fields to neutral values: dispType Invalid, numbers 0, flags false, text
	/// empty and image and voice arrays zero-length. baseJobId, sound4 and characterVoiceName are
	/// not touched, so they keep the previous character's values unless the calling setter assigns
	/// them.
	/// </summary>
	private void Initialize()
	{
		this.charaData.dispType = EN_STATETYPE.Invalid;

		this.charaData.userCharacterID = 0;
		this.charaData.characterLevel = 0;

		this.charaData.characterName = string.Empty;
		this.charaData.jobName = string.Empty;
		this.charaData.jobImageID = new string[0];
		this.charaData.characterImageID = new string[0];
		this.charaData.characterVoiceID = new string[0];

		this.charaData.lockFlag = false;

		// ステ表示用データ
		this.charaData.hitpoint = 0;
		this.charaData.attack = 0;
		this.charaData.defense = 0;
		this.charaData.heal = 0;
		this.charaData.agility = 0;
		this.charaData.potentialLevel = 0;
		this.charaData.isStatusUp = false;
		this.charaData.upValue = 0;

		this.charaData.gift = string.Empty;
		this.charaData.giftDescription = string.Empty;
		this.charaData.skill1 = string.Empty;
		this.charaData.skill1Description = string.Empty;
		this.charaData.skill2 = string.Empty;
		this.charaData.skill2Description = string.Empty;
		this.charaData.mastery = string.Empty;
		this.charaData.masteryDescription = string.Empty;
		this.charaData.characterDescription = string.Empty;
	}

	/// <summary>
	/// Copies a prepared CharacterData field by field, keeping its dispType. The three ID arrays
	/// are assigned by reference, so later changes to the caller's arrays show here. baseJobId and
	/// characterDescription are not copied: baseJobId keeps its old value and characterDescription
	/// stays empty.
	/// </summary>
	public void SetCharaData(CharacterData inputData)
	{
		Initialize();

		this.charaData.dispType = inputData.dispType;

		this.charaData.userCharacterID = inputData.userCharacterID;
		this.charaData.characterLevel  = inputData.characterLevel;

		this.charaData.characterName = inputData.characterName;
		this.charaData.jobName       = inputData.jobName;
		this.charaData.jobImageID = inputData.jobImageID;
		this.charaData.characterImageID = inputData.characterImageID;
		this.charaData.characterVoiceID = inputData.characterVoiceID;
		this.charaData.sound4 = inputData.sound4;
		this.charaData.characterVoiceName = inputData.characterVoiceName;

		this.charaData.lockFlag = inputData.lockFlag;

		// ステ表示用データ
		this.charaData.hitpoint = inputData.hitpoint;
		this.charaData.attack = inputData.attack;
		this.charaData.defense = inputData.defense;
		this.charaData.heal = inputData.heal;
		this.charaData.agility = inputData.agility;
		this.charaData.potentialLevel = inputData.potentialLevel;
		this.charaData.isStatusUp   = inputData.isStatusUp;
		this.charaData.upValue = inputData.upValue;

		this.charaData.gift            = inputData.gift;
		this.charaData.giftDescription = inputData.giftDescription;
		this.charaData.skill1            = inputData.skill1;
		this.charaData.skill1Description = inputData.skill1Description;
		this.charaData.skill2            = inputData.skill2;
		this.charaData.skill2Description = inputData.skill2Description;
		this.charaData.mastery            = inputData.mastery;
		this.charaData.masteryDescription = inputData.masteryDescription;
	}

	/// <summary>
	/// Fills the view from a party user character with dispType Party; the job image becomes a
	/// one-element array and the character images a two-element array of image1 and image2.
	/// </summary>
	public void SetCharaDataFromUserCharacter(UserCharacter inputData)
	{
		Initialize();

		this.charaData.dispType = EN_STATETYPE.Party;

		this.charaData.userCharacterID = inputData.id;
		this.charaData.baseJobId = inputData.baseJobId;
		this.charaData.characterLevel = inputData.level;

		this.charaData.characterName = inputData.characterName;
		this.charaData.jobName       = inputData.jobName;
		this.charaData.jobImageID = new string[]{ inputData.jobImage };
		this.charaData.characterImageID = new string[]{ inputData.image1, inputData.image2 };
		// Array.Initialize changes nothing on the zero-length array left by Initialize, so the
		// voice ID list stays empty.
		this.charaData.characterVoiceID.Initialize();
		// lockedFlag 0 maps to false, any other value to true.
		this.charaData.lockFlag = GetLockFlag( inputData.lockedFlag );

		// コロシアム状態でのみ入力されてる部分
		this.charaData.hitpoint = inputData.hitpoint;
		this.charaData.attack = inputData.attack;
		this.charaData.defense = inputData.defense;
		this.charaData.heal = inputData.heal;
		this.charaData.agility = inputData.agility;
		this.charaData.potentialLevel = inputData.potentialLevelId;
		// The status-up marker is always off in this view.
		this.charaData.isStatusUp = false;
		this.charaData.upValue = 0;

		this.charaData.sound4 = inputData.sound4;
		this.charaData.characterVoiceName = inputData.characterVoiceName;

		this.charaData.gift = string.Empty;
		this.charaData.giftDescription = string.Empty;

		// With no skill list, the early return leaves skill and mastery text empty; the fields
		// above are already set.
		if (inputData.userCharacterSkills == null) return;

		// Skills map by position: entry 0 to skill1, 1 to skill2, 2 to mastery, names only with
		// empty descriptions; entries past the third are ignored. With two skills, mastery stays
		// empty.
		if (1 <= inputData.userCharacterSkills.Length) 
		{
			this.charaData.skill1 = inputData.userCharacterSkills[0].name;
			this.charaData.skill1Description = string.Empty;
		}
		if (2 <= inputData.userCharacterSkills.Length) 
		{
			this.charaData.skill2 = inputData.userCharacterSkills[1].name;
			this.charaData.skill2Description = string.Empty;
		}
		if (3 <= inputData.userCharacterSkills.Length) 
		{
			this.charaData.mastery = inputData.userCharacterSkills[2].name;
			this.charaData.masteryDescription = string.Empty;
		}
	}

	/// <summary>
	/// Fills the view from an ability board character with dispType AbilityBord, and also writes
	/// into the shared charaDetailData.userCharacter, so that object must exist before the call.
	/// enableUpValue true turns isStatusUp on; false leaves it off from Initialize, and upValue
	/// stays 0 either way.
	/// </summary>
	public void SetCharaDataFromAbilityUserCharacter(AbilityUserCharacter inputData, bool enableUpValue)
	{
		Initialize();

		this.charaData.dispType = EN_STATETYPE.AbilityBord;

		this.charaData.userCharacterID = inputData.id;
		this.charaData.characterLevel  = inputData.level;
		
		this.charaData.characterName = inputData.characterName;
		this.charaData.jobName       = inputData.jobName;
		this.charaData.baseJobId       = inputData.baseJobId;
        this.charaData.jobImageID     = new string[] { inputData.jobImage1 };
		this.charaData.characterImageID = new string[]{ inputData.image1, inputData.image2 };
		this.charaData.characterVoiceID.Initialize();
		this.charaData.lockFlag = GetLockFlag( inputData.lockedFlag );
		
		// レベル上限状態でのみ入力されてる部分
		this.charaData.hitpoint = inputData.hitpoint;
		this.charaData.attack = inputData.attack;
		this.charaData.defense = inputData.defense;
		this.charaData.heal = inputData.heal;
		this.charaData.agility = inputData.agility;
		this.charaData.potentialLevel = inputData.potentialLevelId;
		// Copies the dice ID onto the shared detail record, not into charaData.
		this.dataContainer.charaDetailData.userCharacter.userDiceId = inputData.userDiceId;
		if (enableUpValue)
		{
			this.charaData.isStatusUp = true;
		}
		
		this.charaData.gift = string.Empty;
		this.charaData.giftDescription = string.Empty;

		// Returns before touching the shared skill array when the source has none, so that array
		// keeps whatever it held.
		if (inputData.abilityUserCharacterSkills == null) return;

		// Replaces the shared record's skill array with a new one of the source length; every
		// entry starts at its default and the blocks below fill at most the first three. For
		// example, a source of four skills yields a four-long array whose last entry keeps default
		// values.
		this.dataContainer.charaDetailData.userCharacter.userCharacterSkills = new UserCharacterSkills[inputData.abilityUserCharacterSkills.Length];

		// Positions 0, 1 and 2 fill skill1, skill2 and mastery with names and descriptions, and
		// copy id, name, description, secret flag and learned flag to the same index of the shared
		// array.
		if (1 <= inputData.abilityUserCharacterSkills.Length)
		{
			this.charaData.skill1 = inputData.abilityUserCharacterSkills[0].skillName;
			this.charaData.skill1Description = inputData.abilityUserCharacterSkills[0].description;

			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].id = inputData.abilityUserCharacterSkills[0].id;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].name = inputData.abilityUserCharacterSkills[0].skillName;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].description = inputData.abilityUserCharacterSkills[0].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].secretFlag = inputData.abilityUserCharacterSkills[0].secretFlag;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].learned_flag = inputData.abilityUserCharacterSkills[0].learnedFlag;
		}
		if (2 <= inputData.abilityUserCharacterSkills.Length)
		{
			this.charaData.skill2 = inputData.abilityUserCharacterSkills[1].skillName;
			this.charaData.skill2Description = inputData.abilityUserCharacterSkills[1].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].id = inputData.abilityUserCharacterSkills[1].id;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].name = inputData.abilityUserCharacterSkills[1].skillName;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].description = inputData.abilityUserCharacterSkills[1].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].secretFlag = inputData.abilityUserCharacterSkills[1].secretFlag;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].learned_flag = inputData.abilityUserCharacterSkills[1].learnedFlag;
		}
		if (3 <= inputData.abilityUserCharacterSkills.Length)
		{
			this.charaData.mastery = inputData.abilityUserCharacterSkills[2].skillName;
			this.charaData.masteryDescription = inputData.abilityUserCharacterSkills[2].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].id = inputData.abilityUserCharacterSkills[2].id;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].name = inputData.abilityUserCharacterSkills[2].skillName;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].description = inputData.abilityUserCharacterSkills[2].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].secretFlag = inputData.abilityUserCharacterSkills[2].secretFlag;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].learned_flag = inputData.abilityUserCharacterSkills[2].learnedFlag;
		}
	}

	/// <summary>
	/// Builds a Party view for a character after a change, taking the potential ID and both images
	/// from the caller instead of inputData. characterLevel is not set and stays 0, lockFlag stays
	/// false, and no dice ID is written, unlike the ability board setter; skill handling matches
	/// it, including replacing the shared skill array.
	/// </summary>
	public void SetCharaDataFromAfterCharacters(AbilityUserCharacter inputData, int potentialID, string image1, string image2)
	{
		Initialize();

		this.charaData.dispType = EN_STATETYPE.Party;

		this.charaData.userCharacterID = inputData.id;

		this.charaData.characterName = inputData.characterName;
		this.charaData.jobName       = inputData.jobName;
		this.charaData.baseJobId       = inputData.baseJobId;
        this.charaData.jobImageID     = new string[] { inputData.jobImage1 };
        this.charaData.characterImageID = new string[] { image1, image2 };
        this.charaData.characterVoiceID.Initialize();
		this.charaData.hitpoint = inputData.hitpoint;
		this.charaData.attack = inputData.attack;
		this.charaData.defense = inputData.defense;
		this.charaData.heal = inputData.heal;
		this.charaData.agility = inputData.agility;
		this.charaData.potentialLevel = potentialID;
		this.charaData.isStatusUp = false;
		this.charaData.upValue = 0;

		this.charaData.gift = string.Empty;
		this.charaData.giftDescription = string.Empty;

		if (inputData.abilityUserCharacterSkills == null) return;

		this.dataContainer.charaDetailData.userCharacter.userCharacterSkills = new UserCharacterSkills[inputData.abilityUserCharacterSkills.Length];

		if (1 <= inputData.abilityUserCharacterSkills.Length)
		{
			this.charaData.skill1 = inputData.abilityUserCharacterSkills[0].skillName;
			this.charaData.skill1Description = inputData.abilityUserCharacterSkills[0].description;

			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].id = inputData.abilityUserCharacterSkills[0].id;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].name = inputData.abilityUserCharacterSkills[0].skillName;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].description = inputData.abilityUserCharacterSkills[0].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].secretFlag = inputData.abilityUserCharacterSkills[0].secretFlag;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[0].learned_flag = inputData.abilityUserCharacterSkills[0].learnedFlag;
		}
		if (2 <= inputData.abilityUserCharacterSkills.Length)
		{
			this.charaData.skill2 = inputData.abilityUserCharacterSkills[1].skillName;
			this.charaData.skill2Description = inputData.abilityUserCharacterSkills[1].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].id = inputData.abilityUserCharacterSkills[1].id;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].name = inputData.abilityUserCharacterSkills[1].skillName;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].description = inputData.abilityUserCharacterSkills[1].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].secretFlag = inputData.abilityUserCharacterSkills[1].secretFlag;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[1].learned_flag = inputData.abilityUserCharacterSkills[1].learnedFlag;
		}
		if (3 <= inputData.abilityUserCharacterSkills.Length)
		{
			this.charaData.mastery = inputData.abilityUserCharacterSkills[2].skillName;
			this.charaData.masteryDescription = inputData.abilityUserCharacterSkills[2].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].id = inputData.abilityUserCharacterSkills[2].id;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].name = inputData.abilityUserCharacterSkills[2].skillName;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].description = inputData.abilityUserCharacterSkills[2].description;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].secretFlag = inputData.abilityUserCharacterSkills[2].secretFlag;
			this.dataContainer.charaDetailData.userCharacter.userCharacterSkills[2].learned_flag = inputData.abilityUserCharacterSkills[2].learnedFlag;
		}
			
	}

	/// <summary>
	/// Shows entry index of gachaData.gachaCharaList with dispType Gacha. The entry is read before
	/// Initialize, so an out-of-range index throws before charaData changes.
	/// </summary>
	public void SetCharaDataFromGachaChara(int index)
	{
		var inputDataAll = this.dataContainer.gachaData.gachaCharaList[index];

		Initialize();

		this.charaData.dispType = EN_STATETYPE.Gacha;

		this.charaData.userCharacterID = inputDataAll.id;

		this.charaData.characterName = inputDataAll.characterName;
		this.charaData.jobName       = inputDataAll.jobName;
        this.charaData.jobImageID     = new string[] { inputDataAll.jobImage1 };
		// Gacha entries supply no character or voice images here; both arrays stay zero-length.
		this.charaData.characterImageID.Initialize();
        this.charaData.characterVoiceID.Initialize();
		this.charaData.lockFlag = false;
		this.charaData.hitpoint = inputDataAll.hitpoint;
		this.charaData.attack = inputDataAll.attack;
		this.charaData.defense = inputDataAll.defense;
		this.charaData.heal = inputDataAll.heal;
		this.charaData.agility = inputDataAll.agility;
		this.charaData.potentialLevel = inputDataAll.potentialLevelId;
		this.charaData.isStatusUp = false;
		this.charaData.upValue = 0;

		this.charaData.gift = string.Empty;
		this.charaData.giftDescription = string.Empty;

		// Here skills are plain strings, used directly as names, and descriptions stay empty. The
		// early return also skips characterDescription, so a gacha entry with no skill list shows
		// no description.
		if (inputDataAll.userCharacterSkills == null) return;

		if (1 <= inputDataAll.userCharacterSkills.Length)
		{
			this.charaData.skill1 = inputDataAll.userCharacterSkills[0];
			this.charaData.skill1Description = string.Empty;
		}
		if (2 <= inputDataAll.userCharacterSkills.Length)
		{
			this.charaData.skill2 = inputDataAll.userCharacterSkills[1];
			this.charaData.skill2Description = string.Empty;
		}
		if (3 <= inputDataAll.userCharacterSkills.Length)
		{
			this.charaData.mastery = inputDataAll.userCharacterSkills[2];
			this.charaData.masteryDescription = string.Empty;
		}
		
		// Only the gacha setter fills characterDescription; the other setters leave it empty.
		this.charaData.characterDescription = inputDataAll.description;
	}

	/// <summary>
	/// Maps an integer lock flag to bool: 0 gives false, and any other value, negative included,
	/// gives true.
	/// </summary>
	private bool GetLockFlag( int lockflag )
	{
		if( lockflag == 0 )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Writes a lock change back to the source matching dispType. Only AbilityBord writes, storing
	/// 1 or 0 on abilityboardData.abilityUserCharacter; Gacha and Party do nothing, and any other
	/// type, including Invalid after Initialize, logs an error. charaData.lockFlag itself is not
	/// updated here.
	/// </summary>
	public void ChangeLockState(bool locked)
	{
		switch (this.charaData.dispType)
		{
		case EN_STATETYPE.Gacha:
			break;
		case EN_STATETYPE.AbilityBord:
		{
			var flag = locked ? 1 : 0;
			this.dataContainer.abilityboardData.abilityUserCharacter.lockedFlag = flag;
			break;
		}
		case EN_STATETYPE.Party:
			break;
		default:
			Debug.LogError("CharaStatusData::ChangeLockState() type="+charaData.dispType);
			break;
		}
	}
}
