/*
 * Builds the help screen from server data. Start shows the loading overlay and requests the help
 * data. On success it creates one parent item per help entry under contentsList and nests a child
 * item for each of that entry's children, taking prefabs from ResourceManager by the configured
 * paths. The overlay is hidden on every outcome, including a null or empty list, and a failed
 * request fires the TransitionButton on the request object.
 */
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// ヘルプクラス
/// </summary>
/// 
public class MenuHelp : MonoBehaviour {

	// 親項目のprefab
	[SerializeField] private string	helpItemPath;
	// 子項目のprefab
	[SerializeField] private string	helpChildItemPath;
	// 親、子を生成するオブジェクトの親。アタッチする。
	[SerializeField] GameObject		contentsList;

	LoadingPanelController loadingPanelController;
	ServerRequest serverRequest;

	// 初期設定
	void Start () {

		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		loadingPanelController.EnableLoadingIconAndBackground();
		
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		serverRequest.GetHelpData(
			() =>{GetHelpDataSucceeded();},
			(error) => {GetHelpDataFailed(error);}
		);
	}

	/// <summary>
	/// ヘルプ情報取得が成功したときの処理
	/// </summary>
	private void GetHelpDataSucceeded()
	{
		HelpListData helpListData = SingletonMonoBehaviour<DataContainer>.Instance.helpListData;

		// With no list or no entries, nothing is built and only the overlay is hidden.
		if (helpListData == null || helpListData.Helps == null || helpListData.Helps.Length <= 0)
		{
			loadingPanelController.DisableLoadingIconAndBackground(false);
			return;
		}
					
		foreach (HelpData help in helpListData.Helps)
		{
			// 親項目を作成
			GameObject parentObject=SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(helpItemPath);
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position.
			parentObject.transform.SetParent(contentsList.transform, false);
			MenuHelpItem parentItem = parentObject.transform.GetComponent<MenuHelpItem>();
			parentItem.SetHelpData(help.Title,help.Description);
			
			// 子項目があるなら
			if (help.Children != null && help.Children.Length >0)
			{
				foreach (ChildHelpData child in help.Children)
				{
					// 子項目を作成
					GameObject childObject=SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(helpChildItemPath);
					MenuHelpItem childItem = childObject.transform.GetComponent<MenuHelpItem>();
					childItem.SetHelpData(child.Title,child.Tips);

					parentItem.AddChildItem(childItem);
				}
				// Called only for entries that have children, so the border ends up after all of
				// them.
				parentItem.SetBorder();
			}
		}
		loadingPanelController.DisableLoadingIconAndBackground(false);
	}

	/// <summary>
	/// ヘルプ情報取得が失敗したときの処理
	/// </summary>
	private void GetHelpDataFailed(string error)
	{
		Debug.Log("MenuHelp::GetHelpDataFailed()");
		loadingPanelController.DisableLoadingIconAndBackground(false);
		this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
	}
}
