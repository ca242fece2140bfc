/*
 * Edits forced dice values: one text slot is selected at a time and highlighted yellow, and its
 * value is stepped within 0 to 6. The nonzero slot values are then parsed into an int array and
 * sent to the parent's DebugInputGUI.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Linq;

public class DebugDiceSelectCtrl : MonoBehaviour
{
	public	Text[] diceNumberTextUI;

	private int	sideIndexCash = 0;
	private	int	thisTextVal = 0;

	/// <summary>
	/// The selected index is clamped to 0 to 6, so at least seven text slots are needed.
	/// </summary>
	public void SetDiceUITextIndex(int uiTextIndex)
	{
		sideIndexCash += uiTextIndex;
		if( sideIndexCash < 0 )
		{
			sideIndexCash = 0;
		}
		if( 6 < sideIndexCash )
		{
			sideIndexCash = 6;
		}
		// Caches the selected slot's current number as the value that SetTextUpDown steps.
		thisTextVal = int.Parse( diceNumberTextUI[sideIndexCash].transform.GetComponent<Text>().text );

		ResetUITextColor();
		diceNumberTextUI[sideIndexCash].transform.parent.GetComponent<Image>().color = Color.yellow;
	}

	private void ResetUITextColor()
	{
		for( int count = 0; count < diceNumberTextUI.Length; ++count )
		{
			Text thisText = diceNumberTextUI[count];
			thisText.transform.parent.GetComponent<Image>().color = new Color( 225, 225, 255, 196);
		}
	}

	public void SetTextUpDown(int addValue)
	{
		thisTextVal += addValue;
		if( thisTextVal < 0 )
		{
			thisTextVal = 0;
		}
		if( 6 < thisTextVal )
		{
			thisTextVal = 6;
		}
		diceNumberTextUI[sideIndexCash].transform.GetComponent<Text>().text = thisTextVal.ToString("0");

		// Slots showing "0" are skipped, so texts 3, 0, 5 build "3,5,", which is trimmed and split
		// into [3, 5].
		string	textListStr = string.Empty;
		foreach(Text thisText in diceNumberTextUI)
		{
			if( thisText.text != "0" )
			{
				textListStr += thisText.text + ",";
			}
		}
		// When every slot is zero, nothing is sent.
		if( textListStr.Length == 0 )
		{
			return;
		}
		string[] diceNumStrings = textListStr.Substring( 0, textListStr.Length - 1 ).Split(',');

		int[] debugForceDices = diceNumStrings.Select(strs => int.Parse(strs)).ToArray();


		transform.parent.GetComponent<DebugInputGUI>().SetForceDiceNumber( debugForceDices );
	}
}
