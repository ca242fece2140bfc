/*
 * Tap and hold handler for the friend dice slot. Release runs the friend dice selection on
 * SelectDeckDice, and a hold stores the dice id through SetDeckDiceId; both components must sit on
 * this object.
 */
using UnityEngine;

/// <summary>
/// フレンドダイスをタップしたときのボタン制御
/// </summary>
public class FriendDiceButton : InputTouchBase
{
    public override Collider2D TouchCollider2d
    {
        get
        {
            // Colliderのみで判定
            return GetComponent<Collider2D>();
        }
    }

    public override bool IsHoldTouchEnable()
    {
        // ホールド判定を有効にする
        return true;
    }

    public override void OnTouchRelease(TouchInfo info)
    {
        this.gameObject.GetComponent<SelectDeckDice>().SelectFriendDiceRun();
    }


    public override void OnTouchHold(TouchInfo info)
    {
        this.gameObject.GetComponent<SetDeckDiceId>().SetId();
    }


}
