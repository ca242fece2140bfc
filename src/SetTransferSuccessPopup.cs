/*
 * Shows the transfer code and the just-registered password, which Start reads from the object
 * named MenuDataTransfer. The back button moves this popup under that object and fires its close
 * button transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTransferSuccessPopup : MonoBehaviour
{
	[SerializeField]
	private Text transferCodeParam;

	[SerializeField]
	private Text passwordParam;

    private GameObject menuDataTransfer;

	private void Start()
	{
        menuDataTransfer = GameObject.Find("MenuDataTransfer");

		this.transferCodeParam.text = SingletonMonoBehaviour<DataContainer>.Instance.userData.MigrationCode;
        this.passwordParam.text = menuDataTransfer.GetComponent<MenuDataTransfer>().passWord;
	}

	public void OnClickBackButton()
	{
        // The popup is moved under the transfer window before that window's close transition
        // fires.
        base.transform.SetParent(menuDataTransfer.transform);
        menuDataTransfer.transform.Find("Window/CloseButton").GetComponent<TransitionButton>().DoTransition();
	}
}
