/*
 * Debug panel that adds a buff or debuff to a battle unit from UI input. Start fills the dropdown
 * with buff type names and finds the BattleControl and BossPhase on the object tagged
 * BossPhaseBase. SetDropDownValue then parses the input fields, builds a buff entry, appends it to
 * the unit's list and refreshes the icons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DebugAddBuff : MonoBehaviour
{
	public  InputField unitIndexInputField;
	public  InputField turnInputField;
	public  InputField ownerIndexInputField;
	public  InputField valueField;

	public Dropdown buffDropDown;

	private BattleControl battleCtrl;
	private BossPhase bossPhaseBase;

	// Use this for initialization
	void Start ()
	{
		List<string> dropDownList = new List<string>(){
			BattleControl.eBuffType.AttackUp.ToString(),
			BattleControl.eBuffType.DefenseUp.ToString(),
			BattleControl.eBuffType.HealUp.ToString(),
			BattleControl.eBuffType.AgilityUp.ToString(),
			BattleControl.eBuffType.HitpointUp.ToString(),
			BattleControl.eBuffType.Regeneration.ToString(),
			BattleControl.eBuffType.IncreaseDice.ToString(),
			BattleControl.eBuffType.ForceGaurd.ToString(),
			BattleControl.eBuffType.Decoy.ToString(),
			BattleControl.eBuffType.ForceDratania.ToString(),
			BattleControl.eBuffType.Poison.ToString(),
			BattleControl.eBuffType.Paralysis.ToString()
		};
		// The option texts are the enum names, so SetDropDownValue can turn the caption back into
		// an eBuffType with Enum.Parse.
		this.buffDropDown.AddOptions (dropDownList);
		this.battleCtrl = GameObject.FindWithTag ("BossPhaseBase").GetComponent<BattleControl>();
		this.bossPhaseBase = GameObject.FindWithTag ("BossPhaseBase").GetComponent<BossPhase>();
	}
	/////////////////////////////////////////////////////
	public void SetDropDownValue()
	{
		int unitIndex = -1;
		int turn = -1;
		int ownerIndex=-1;
		int value = -1;

		// If any of the four fields is not an integer, the method returns here before it touches
		// battle data.
		if (!int.TryParse (this.unitIndexInputField.text, out unitIndex)) {
			return;
		}

		if (!int.TryParse (this.turnInputField.text, out turn)) {
			return;
		}
		if (!int.TryParse (this.ownerIndexInputField.text, out ownerIndex)) {
			return;
		}
		if (!int.TryParse (this.valueField.text, out value)) {
			return;
		}
		var battleField = this.battleCtrl.GetFieldData ();
		var buff=new BattleControl.FieldData.UnitState.BuffsInfo();

		//debug用にbufftypeを個人的に追加して
		buff.buffType = (BattleControl.eBuffType)System.Enum.Parse(typeof(BattleControl.eBuffType),this.buffDropDown.captionText.text);
		buff.buffValue=value;
		buff.buffRootCharaIndex=ownerIndex;
		buff.stayTurn=turn;

		// Paralysis and Poison go into unitDebuffs, and every other type goes into unitBuffs; both
		// lists are indexed by unitIndex.
		switch (buff.buffType) {
		case BattleControl.eBuffType.Paralysis:
		case BattleControl.eBuffType.Poison:
			battleField.unitDebuffs [unitIndex].buffList.Add (buff);
			break;

		default:
			battleField.unitBuffs [unitIndex].buffList.Add (buff);
			break;
		}

		// Redraws the buff icons so the new entry shows.
		this.bossPhaseBase.updateBuffIconDisplay ();

	}
}
