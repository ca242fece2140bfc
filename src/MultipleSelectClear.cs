using UnityEngine;

/// <summary>
/// Clears every pick of a multiple selection (characters or items chosen for selling). The list
/// window that holds it redraws its cells afterwards; item windows zero their counts first.
/// </summary>
public class MultipleSelectClear : MonoBehaviour
{
	/// <summary>
	/// Unmarks every entry, sets the selected count to 0 and lets the sell buttons follow.
	/// </summary>
	public void OnClick()
	{
		Debug.Log("MultipleSelectClear::OnClick()");

		ListWindowData listWindowData = SingletonMonoBehaviour<DataContainer>.Instance.listWindowData;

		if (listWindowData.isSelected != null)
		{
			for (int i = 0; i < listWindowData.isSelected.Length; i++)
			{
				listWindowData.isSelected[i] = false;
			}
		}
		listWindowData.selectedLength = 0;

		// With nothing selected, the sell and cancel buttons switch off and the price returns to 0.
		if (listWindowData.SellButtonSwitchAction != null)
		{
			listWindowData.SellButtonSwitchAction();
		}
	}
}
