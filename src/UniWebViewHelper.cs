/*
 * Static screen helpers: width and height come from Screen, the scale is fixed at 1, and asset
 * paths get the Android APK asset URL prefix.
 */
using UnityEngine;

public class UniWebViewHelper
{
    // ================= 変数 =================
    public static int screenHeight
    {
        get { return Screen.height; }
    }

    public static int screenWidth
    {
        get { return Screen.width; }
    }

    public static int screenScale
    {
        get { return 1; }
    }

    // ================= 外部呼び出し =================
    public static string streamingAssetURLForPath(string path)
    {
        // Android
        return "file:///android_asset/" + path;
    }
}
