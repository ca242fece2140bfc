/// <summary>
/// ポテンシャルレベル
/// The server's potential level ids: 1 is E and 6 is S.
/// </summary>
public enum ePotentialLevel
{
    PotentialLevel1 = 1,    // E
    PotentialLevel2 = 2,    // D
    PotentialLevel3 = 3,    // C
    PotentialLevel4 = 4,    // B
    PotentialLevel5 = 5,    // A
    PotentialLevel6 = 6     // S
}
