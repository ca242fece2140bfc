/// <summary>
/// Plain holder for one deck slot's character and dice values, starting at zero and empty text.
/// </summary>
public class DeckCharaParam{
	public int charaId;
	public string charaImage;
	public int charaLevel;
	public int diceId;
	public string DiceImage;
	
	public DeckCharaParam()
	{
		charaId = 0;
		charaImage = string.Empty;
		charaLevel = 0;
		diceId = 0;
		DiceImage = string.Empty;
	}
}
