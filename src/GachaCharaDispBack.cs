/*
 * Returns from the character detail screen: invokes the charaListBack delegate, which
 * GachaCharaListDisp points at RestartListDisp, then runs this object's TransitionButton.
 */
using UnityEngine;
using UnityEngine.UI;

/**********************************************************************
 * Class Name    : GachaCharaDispBack
 * 
 **********************************************************************/
public class GachaCharaDispBack : MonoBehaviour
{
	public void GachaCaharaDispBack()
	{
		SingletonMonoBehaviour<DataContainer>.Instance.gachaTransitionData.charaListBack();
		transform.GetComponent<TransitionButton>().DoTransition();
	}
}
