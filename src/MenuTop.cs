/*
 * Top of the menu. While it exists, it registers itself as menuHandle on the object tagged
 * PhotonController and sets menuData.isOpen, and OnDestroy clears both. The friend button opens
 * the friend panel, or closes it when already present, and two other buttons open external pages.
 */
using UnityEngine;

public class MenuTop : MonoBehaviour
{
	private const string friendPath = "Window/MenuList/Friend/";

	private const string changeDisp = "Window/MenuList/Friend/TransitionTo/Friend";

	private const string notChangeDisp = "Window/MenuList/Friend/TransitionTo/Close";

	private DataContainer dataContainer;

	private void Start()
	{
		GameObject gameObject = GameObject.FindWithTag("PhotonController");
		if (gameObject != null)
		{
			PhotonController component = gameObject.GetComponent<PhotonController>();
			if (component != null)
			{
				component.menuHandle = base.gameObject;
			}
		}
		// Cached here so OnDestroy can reset isOpen.
		this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
		this.dataContainer.menuData.isOpen = true;
	}

	private void OnDestroy()
	{
		this.dataContainer.menuData.isOpen = false;
        GameObject gameObject = GameObject.FindWithTag("PhotonController");
		if (gameObject != null)
		{
			PhotonController component = gameObject.GetComponent<PhotonController>();
			component.menuHandle = null;
		}
	}

	public void OnClickFriend()
	{
		string text = string.Empty;
		// Looks for an existing Friend panel under the MainCanvas PanelRoot: if none is found the
		// friend transition runs, otherwise the close transition does.
		if (null == GameObject.FindWithTag("MainCanvas").transform.Find("PanelRoot/Friend"))
		{
			text = "Window/MenuList/Friend/TransitionTo/Friend";
		}
		else
		{
			text = "Window/MenuList/Friend/TransitionTo/Close";
		}
		base.transform.Find(text).GetComponent<TransitionButton>().DoTransition();
	}

	public void OnClickLatestInfomation()
	{
		Application.OpenURL(ConstantValue.Menu.latestInfomationURL);
	}

	public void OnClickTermsOfService()
	{
		Application.OpenURL(ConstantValue.Menu.termsOfServiceURL);
	}
}
