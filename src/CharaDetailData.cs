/*
 * Holds the user character whose details CharaStatusData updates with dice and skills.
 */
using UnityEngine;

public class CharaDetailData 
{
	public UserCharacter userCharacter;
}
