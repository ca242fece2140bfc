/*
 * Chooses the base URLs for the API server and for web-view pages. Each property returns the
 * scene's override string when it is non-empty. Otherwise it returns the ConstantValue entry for
 * serverType. Awake only logs the chosen server URL.
 */
using UnityEngine;

/// <summary>
/// 接続先サーバーとWebViewのURLを選ぶ。
/// The addresses come from ConstantValue.ServerUrl / WebUrl by serverType, unless the scene sets
/// serverURLSetting / webViewURLSetting, which then take their place.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	public enum eServerType
	{
		Product,
		Staging,
		Test,
		Dev,
		PreJudge
	}

	[SerializeField]
	private eServerType serverType = eServerType.Product;

	[SerializeField]
	private string serverURLSetting;		// 空でなければConstantValueより優先

	[SerializeField]
	private string webViewURLSetting;		// 空でなければConstantValueより優先

	private void Awake()
	{
		Debug.Log("GameManager::Awake() ServerURL:" + ServerURL);
	}

	/// <summary>
	/// APIサーバーのURL（末尾はスラッシュ）
	/// </summary>
	public string ServerURL
	{
		get
		{
			// A null or empty override falls through to serverType, so clearing the field in the
			// scene restores the built-in address.
			if (!string.IsNullOrEmpty(serverURLSetting))
			{
				return serverURLSetting;
			}

			switch (serverType)
			{
				case eServerType.Staging:	return ConstantValue.ServerUrl.StagingURL;
				case eServerType.Test:		return ConstantValue.ServerUrl.TestURL;
				case eServerType.Dev:		return ConstantValue.ServerUrl.DevURL;
				case eServerType.PreJudge:	return ConstantValue.ServerUrl.PreJudgeURL;
				// Product and any value not listed here both get the production address.
				default:					return ConstantValue.ServerUrl.ProductURL;
			}
		}
	}

	/// <summary>
	/// WebViewで開くページのURL（末尾はスラッシュ）
	/// </summary>
	public string WebViewURL
	{
		get
		{
			if (!string.IsNullOrEmpty(webViewURLSetting))
			{
				return webViewURLSetting;
			}

			switch (serverType)
			{
				case eServerType.Staging:	return ConstantValue.WebUrl.StagingURL;
				case eServerType.Test:		return ConstantValue.WebUrl.TestURL;
				case eServerType.Dev:		return ConstantValue.WebUrl.DevURL;
				case eServerType.PreJudge:	return ConstantValue.WebUrl.PreJudgeURL;
				default:					return ConstantValue.WebUrl.ProductURL;
			}
		}
	}
}
