/*
 * Top bar whose plus buttons open the shop: each button first records in the shared shopData which
 * section, coin or sapphire, is targeted, and then runs its transition. A blocker overlay can be
 * toggled, and it is switched off at start.
 */
using UnityEngine;

public class Header : MonoBehaviour {

    [SerializeField]
    private TransitionButton coinButtonTransition;
    [SerializeField]
    private TransitionButton sapphireButtonTransition;
    [SerializeField]
    private GameObject HeaderButtonBlocker;

	// Use this for initialization
	void Start () {
        Debug.Log("Header::Start()");

		SetButtonBlocker(false);
	}
	
	#region Charge
	public void OnClickCoinPlus()
	{
        Debug.Log("Header::OnclickCoinPlus()");

        SingletonMonoBehaviour<DataContainer>.Instance.shopData.ScrollTarget = eScrollTarget.Coin;
        coinButtonTransition.DoTransition();
    }

	public void OnClickSapphirePlus()
	{
        Debug.Log("Header::OnclickSapphirePlus()");

        SingletonMonoBehaviour<DataContainer>.Instance.shopData.ScrollTarget = eScrollTarget.Sapphire;
        sapphireButtonTransition.DoTransition();
    }
    #endregion

	public void SetButtonBlocker(bool bSet)
	{
        Debug.Log("Header::SetButtonBlocker()");

		HeaderButtonBlocker.SetActive(bSet);
	}

}
