/// <summary>
/// Edge from which the web view slides in or out.
/// </summary>
public enum UniWebViewTransitionEdge
{
    /// <summary>
    /// 0 is the default, so an unset edge means no slide.
    /// </summary>
    None = 0,
    Top = 1,
    Left = 2,
    Bottom = 3,
    Right = 4,
}
