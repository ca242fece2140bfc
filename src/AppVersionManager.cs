using UnityEngine;

/// <summary>
/// アプリケーションのバージョン取得
/// </summary>
public static class AppVersionManager
{
	/// <summary>
	/// The version of the installed app, such as "1.2.3".
	/// </summary>
	public static string GetVersion()
	{
		return Application.version;
	}
}
