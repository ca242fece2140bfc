/*
 * Touch handler for a friend character slot. A tap points the attached TransitionButton at the
 * footer, header and friend character selection, then runs it. A hold records the character id
 * through SetDeckCharaId.
 */
using UnityEngine;

public class FriendCharaButton : InputTouchBase
{
    public override Collider2D TouchCollider2d
    {
        get
        {
            return GetComponent<Collider2D>();
        }
    }

    public override bool IsHoldTouchEnable() { 
        return true;
    }

    public override void OnTouchRelease(TouchInfo info)
    {
        TransitionButton transitionButton = this.gameObject.GetComponent<TransitionButton>();
        transitionButton.TransitionMode = TransitionMode.Transition;
        // Overwrites the first three entries in place, so PathList must already hold at least
        // three.
        transitionButton.PathList[0] = "SamplePanels/Main/Footer";
        transitionButton.PathList[1] = "SamplePanels/Main/Header";
        transitionButton.PathList[2] = "SamplePanels/Main/Party/Window/UseFriendCharaSelect";
        this.gameObject.GetComponent<TransitionButton>().DoTransition();

    }

    public override void OnTouchHold(TouchInfo info)
    {
        this.gameObject.GetComponent<SetDeckCharaId>().SetId();
    }

}
