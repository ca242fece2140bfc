/*
 * Carries the ability stone count, starting at zero, with the board and character data.
 */
using UnityEngine;

public class AbilityboardData
{
	public int				abilityStone;
	public Abilityboard		abilityboard;						// アビリティーボードのデータ.
	public AbilityUserCharacter abilityUserCharacter;

	public AbilityboardData()
	{
		this.abilityStone = 0;
	}
}
