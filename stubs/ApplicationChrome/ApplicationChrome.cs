// Stand-in for the ApplicationChrome plug-in (Android status and navigation bar control): it keeps
// the states it is given and changes no device bar.
public static class ApplicationChrome
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }

    public static States statusBarState { get; set; }
    public static States navigationBarState { get; set; }
}
