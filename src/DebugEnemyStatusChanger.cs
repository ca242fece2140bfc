/*
 * Writes typed HP, attack and agility values into one enemy's battle data. A press starts a
 * one-second WaitCor and a MainProc that waits for it to finish. MainProc then reads the index
 * field first, so targetEnemyIndex is set before the stat fields are applied. Presses during the
 * wait are ignored.
 */
using UnityEngine;
using System.Collections;

public class DebugEnemyStatusChanger : MonoBehaviour
{
	public	UnityEngine.UI.InputField				inputEnemyIndex;
	public	UnityEngine.UI.InputField				inputHP;
	public	UnityEngine.UI.InputField				inputAttack;
	public	UnityEngine.UI.InputField				inputAgility;
	
	private BattleControl	prvBattaleControl;
	private	int				targetEnemyIndex;
	private	bool			waitFlag = false;
	
	public enum inputFieldType
	{
		index,
		hp,
		attack,
		agility,
	}

	void Start()
	{
		prvBattaleControl = GameObject.FindGameObjectWithTag("BossPhaseBase").GetComponent<BattleControl>();
	}

	public void DebugEnemyParamValues()
	{
		if( waitFlag == false )
		{
			StartCoroutine(WaitCor());
		}
		else
		{
			return;
		}

		StartCoroutine(MainProc());
	}

	private	IEnumerator MainProc()
	{
		yield return null;

		while(waitFlag)
		{
			yield return null;
		}

		ConvertInputFieldValues(inputEnemyIndex, inputFieldType.index);
		ConvertInputFieldValues(inputHP, inputFieldType.hp);
		ConvertInputFieldValues(inputAttack, inputFieldType.attack);
		ConvertInputFieldValues(inputAgility, inputFieldType.agility);
	}

	private IEnumerator WaitCor()
	{
		waitFlag = true;
		yield return new WaitForSeconds(1.0f);
		waitFlag = false;
	}

	private	void ConvertInputFieldValues(UnityEngine.UI.InputField argsInputF, inputFieldType argsIFType)
	{
		switch( argsIFType )
		{
			case inputFieldType.index:
				// If parsing fails, TryParse stores 0, so the first enemy becomes the target.
				int.TryParse( argsInputF.text, out targetEnemyIndex );
				break;
			default:
				int tempInt;
				// Blank or non-numeric stat fields leave that stat unchanged.
				if( int.TryParse( argsInputF.text, out tempInt ) )
				{
					SetDebugEnemyStatuValues( argsIFType, tempInt, targetEnemyIndex);
				}
				break;
		}
	}

	public void SetDebugEnemyStatuValues(inputFieldType argsType, int argsValue, int argsEnemyIndex)
	{
		BattleControl.FieldData fData = prvBattaleControl.GetFieldData();

		// Enemies follow the players in the unit arrays, so enemy 0 maps to unit PlayerMaxNum.
		int targetUnitIndex = argsEnemyIndex + ConstantValue.Quest.PlayerMaxNum;
		
		// Indexes past the end of unitHitpoint are ignored.
		if( targetUnitIndex >= fData.unitHitpoint.Length )
		{
			return;
		}


		EnemyLabel labelObject;


		switch( argsType )
		{
			case inputFieldType.hp:
				// HP sets both the current and maximum value, and the enemy's label is refreshed
				// to match.
				fData.unitHitpoint[targetUnitIndex] = argsValue;
				fData.unitParams[targetUnitIndex].maxHitpoint = argsValue;

				labelObject = EnemyLabel.GetEnemyLabel( argsEnemyIndex );
				labelObject.UpdateHitpoint( argsValue, true );
				break;
			case inputFieldType.attack:
				fData.unitParams[targetUnitIndex].attack = argsValue;
				break;
			case inputFieldType.agility:
				fData.unitParams[targetUnitIndex].agility = argsValue;
				break;
		}
	}
}
