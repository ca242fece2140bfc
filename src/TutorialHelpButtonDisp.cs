/*
 * Wraps the help button and the pointing finger image so callers can attach a click handler and
 * toggle either one.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// チュートリアルガイドのボタンを画面右下のメニューボタンの横に追加する
/// </summary>
public class TutorialHelpButtonDisp : MonoBehaviour
{
	[SerializeField]
	private DrataniaButton helpButton;

	[SerializeField]
	private GameObject FingerImage;

	private void OnDestroy()
	{
		// Drops every listener added through SetOnClickHelpButton when this object is destroyed.
		if(helpButton != null)
		{
			helpButton.onClick.RemoveAllListeners();
			helpButton = null;
		}
	}

	public void SetOnClickHelpButton(UnityAction onClick)
	{
		helpButton.onClick.AddListener(onClick);
	}

	public void EnableHelpButton(bool enable)
	{
		helpButton.interactable = enable;
	}

	public void EnableFingerImage(bool enable)
	{
		if(FingerImage != null)
		{
			FingerImage.SetActive(enable);
		}
	}
}
