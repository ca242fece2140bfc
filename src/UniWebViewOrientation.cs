/// <summary>
/// Web view orientation.
/// </summary>
public enum UniWebViewOrientation
{
    /// <summary>
    /// Portrait is 0, so an unset field means portrait.
    /// </summary>
    Portrait = 0,
    LandScape = 1,
}
