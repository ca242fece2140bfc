/*
 * Guide panel that completes PanelUpdate at once, keeping the Home component of the passed object
 * if there is one. Closing runs its transition and then, when a Home was given, shows that Home's
 * tutorial guide.
 */
using UnityEngine;
using System;
using TMPro;

public class TakeOverGuideDisp : TransitionPanel {

    Home homeObject = null;

    [SerializeField]
    private TransitionButton closeTransition;

	protected override void PanelUpdate (Action succeeded, Action failed,GameObject obj)
    {
        if(obj != null)
        {
		    homeObject = obj.GetComponent<Home>();
        }
        succeeded();
    }

    public void OnClickClose()
    {
        closeTransition.DoTransition();

        if(homeObject != null)
        {
            homeObject.ShowTutorialGuide();
        }
    }
}
