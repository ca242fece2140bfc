/*
 * The dice-count buttons step a value clamped to minValue..maxValue, show it on this object's Text
 * and send it as a string to BossPhase. The other buttons forward to DebugDiceSelectCtrl on the
 * same object.
 */
using UnityEngine;

public class DebugSpinButtonNumber : MonoBehaviour
{
	private	int	cashVal = 0;
	
	public int	minValue;
	public int	maxValue = 6;

	public void SetNumberChange(int addValue)
	{
		cashVal += addValue;
		if( cashVal < minValue )
		{
			cashVal = minValue;
		}
		if( maxValue < cashVal )
		{
			cashVal = maxValue;
		}
		transform.GetComponent<UnityEngine.UI.Text>().text = cashVal.ToString("0");

		// BossPhase is looked up by tag on every change.
		GameObject.FindGameObjectWithTag("BossPhaseBase").transform.GetComponent<BossPhase>().SetForceDiceCntDebug( cashVal.ToString("0") );
	}

	public void OnClickUpButton_diceCount()
	{
		SetNumberChange(1);

	}
	public void OnClickDownButton_diceCount()
	{
		SetNumberChange(-1);
	}

	/// <summary>
	/// Up and down change the selected die's value; left and right move the selection.
	/// </summary>
	public void OnClickUpButton()
	{
		transform.GetComponent<DebugDiceSelectCtrl>().SetTextUpDown(1);
	}

	public void OnClickDownButton()
	{
		transform.GetComponent<DebugDiceSelectCtrl>().SetTextUpDown(-1);
	}

	public void OnClickLeftButton()
	{
		transform.GetComponent<DebugDiceSelectCtrl>().SetDiceUITextIndex(-1);
	}

	public void OnClickRightButton()
	{
		transform.GetComponent<DebugDiceSelectCtrl>().SetDiceUITextIndex(1);
	}
}
