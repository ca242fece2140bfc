/// <summary>
/// Wraps a single Character record, one of DataContainer's shared data holders.
/// </summary>
public class CharaInfoData
{
	public Character character;
}
