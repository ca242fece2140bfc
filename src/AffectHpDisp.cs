/*
 * Shows a hit-point change as a row of sprite digits on a StringPerform instance, which Start
 * loads from Resources and attaches as a child. Damage of zero is shown as a miss image; other
 * amounts are split into decimal digits and mapped to sprites from the damage or recovery list.
 * stringPerform is set only in Start, so a display call before Start runs would find it null.
 */
using UnityEngine;
using System.Collections.Generic;

public class AffectHpDisp : MonoBehaviour
{
	private enum eDispType
	{
		Damage,
		Recovery,
		Miss
	}

	//==================================================================================================================================
	[SerializeField] private List<Sprite>	damageNumList;
	[SerializeField] private List<Sprite>	recoveryNumList;
	[SerializeField] private Sprite			missImage;

	private GameObject						stringPerformObject = null;
	private StringPerform					stringPerform = null;

	//==================================================================================================================================
	void Start()
	{
		stringPerformObject = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/StringPerform"));
		stringPerformObject.transform.SetParent(this.transform, false);

		stringPerform = stringPerformObject.GetComponent<StringPerform>();
	}

	//==================================================================================================================================
	public void DispDamageNum(int num)
	{
		// A zero amount shows the miss image instead of a "0" digit.
		if (num == 0) {
			SetAffectHpNum (eDispType.Miss, num);
		} else {
			SetAffectHpNum (eDispType.Damage, num);
		}
	}

	public void DispRcouveryNum(int num)
	{
		SetAffectHpNum(eDispType.Recovery, num);
	}

	/// <summary>
	/// Each sprite list is indexed by digit value, so it must hold entries for digits 0 to 9.
	/// </summary>
	private void SetAffectHpNum(eDispType type, int num)
	{
		List<Sprite> numList = new List<Sprite>();
		if( type == eDispType.Miss )
		{
			numList.Add(missImage);
		}
		else
		{
			// Digit count, e.g. 305 gives log10 about 2.48, so 3 digits; zero is counted as a
			// single digit.
			int count = (num == 0) ? 1 : (int)Mathf.Log10 (num) + 1;
			int[] numType = new int[count];

			int mathNum = num;
			// Digits are stored least significant first, so 305 gives numType [5, 0, 3].
			for(int loop = 0; loop < count; loop++)
			{
				numType[loop] = mathNum % 10;
				mathNum /= 10;
			}

			// Walking backwards adds the sprites most significant first, so 305 displays as 3, 0,
			// 5.
			for(int loop = count - 1; loop >= 0; loop--)
			{
				if (type == eDispType.Damage)
				{
					numList.Add(damageNumList[numType[loop]]);
				}
				else
				{
					numList.Add(recoveryNumList[numType[loop]]);
				}
			}
		}

		stringPerform.SetStringPerform(numList, StringPerform.eStringPerformType.FadeOutUp);
	}
}
