// Stand-in for the UniClipboard plug-in (the device clipboard): the text is kept in memory.
public static class UniClipboard
{
    private static string text = "";

    public static void SetText(string str) { text = str ?? ""; }
    public static string GetText() { return text; }
}
