/*
 * Confirmation dialog for evolution or conversion. When shown, it attaches itself under the given
 * object, keeps that object's SelectCharacterStatus, fills in the question from
 * afterCharacterIndex and reports success. OK forwards to ExecuteChange.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectCharacterConfirmDisp : TransitionPanel
{
	[SerializeField] private Text description;
	private SelectCharacterStatus selectCharacter;

    protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
    {
        if (null != obj)
        {
            transform.SetParent(obj.transform, false);
            selectCharacter = obj.transform.GetComponent<SelectCharacterStatus>();
        }

        SetDescription(SingletonMonoBehaviour<DataContainer>.Instance.abilityBoardTransitionData.afterCharacterIndex);
        succeeded();
    }

	// ダイアログの内容をセット
	private void SetDescription(int dispIndex)
	{
		// The index is cast straight to the enum; any value other than Evolution or Conversion
		// leaves the type word empty.
		SelectCharacterStatus.EN_CURRENT_DISP dispStatus = (SelectCharacterStatus.EN_CURRENT_DISP)dispIndex;
		string type = string.Empty;
		switch (dispStatus)
		{
			case SelectCharacterStatus.EN_CURRENT_DISP.Evolution:		type = "進化";		break;
			case SelectCharacterStatus.EN_CURRENT_DISP.Conversion:		type = "転化";		break;
		}
		description.text = string.Format("本当に{0}してもよろしいですか？", type);
	}

	// OKボタンを押したときの挙動
	public void OnClickOK()
	{
		// If no object was passed to PanelUpdate, OK does nothing.
		if (null != selectCharacter)
		{
			selectCharacter.ExecuteChange();
		}
	}
}
