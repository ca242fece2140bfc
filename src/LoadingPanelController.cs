using UnityEngine;

/// <summary>
/// 通信中のローディングアイコンと背景の表示切替。"LoadingPanel"タグのオブジェクトに付ける。
/// </summary>
public class LoadingPanelController : MonoBehaviour
{
	[SerializeField]
	private GameObject loadingIcon;		// 通信中アイコン

	[SerializeField]
	private GameObject background;		// タッチを遮る背景

	private bool isLoading = false;

	/// <summary>
	/// True from EnableLoadingIconAndBackground until DisableLoadingIconAndBackground.
	/// </summary>
	public bool IsLoading
	{
		get { return isLoading; }
	}

	public void EnableLoadingIconAndBackground()
	{
		Debug.Log("LoadingPanelController::EnableLoadingIconAndBackground()");

		isLoading = true;
		SetVisible(loadingIcon, true);
		SetVisible(background, true);
	}

	/// <summary>
	/// Hides the icon and the background. abortedProcess tells that the work they covered was
	/// given up rather than finished.
	/// </summary>
	public void DisableLoadingIconAndBackground(bool abortedProcess = false)
	{
		Debug.Log("LoadingPanelController::DisableLoadingIconAndBackground() abortedProcess:" + abortedProcess);

		isLoading = false;
		SetVisible(loadingIcon, false);
		SetVisible(background, false);
	}

	private void SetVisible(GameObject target, bool visible)
	{
		if (target != null)
		{
			target.SetActive(visible);
		}
	}
}
