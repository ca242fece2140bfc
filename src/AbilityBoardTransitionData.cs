/*
 * Holds what one ability board step passes to the next: chosen mass indices, stone count, level-up
 * and mastery flags, callbacks, and character and mastery IDs.
 */
using System;

public class AbilityBoardTransitionData
{
	public int[]	selectMassIndices;
	public int		selectStoneNum;
	public bool		enableLevelUp;
	public Action	levelUpEvent;
	public Action	massLevelUpAnimEndEvent;
	public Action	checkBackToTopAction;
	public Action	changeBoardEvent;
	public Action	masterMasteryEvent;
	public Action	characterCompletedEvent;
	public int		afterCharacterIndex;
	public int		selectCharacterId;
	public bool		isMastery;
	public int		masteryId;
}
