/*
 * Handles touches on a helper character slot: both a release and a hold call SetDeckCharaId.SetId
 * on the same object, so either gesture records the character.
 */
using UnityEngine;

// シングルクエスト準備画面にて、ヘルパーデッキ作成のためのインプットタッチクラス
public class SingleSelectHelperChara : InputTouchBase
{
    public override Collider2D TouchCollider2d
    {
        get
        {
            // The collider is fetched on each access and is null when the object has no
            // Collider2D.
            return this.GetComponent<Collider2D>();
        }
    }

    public override bool IsHoldTouchEnable() 
    { 
        return true; 
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void OnTouchRelease(TouchInfo info)
    {
        base.gameObject.GetComponent<SetDeckCharaId>().SetId();
    }

    public override void OnTouchHold(TouchInfo info)
    {
        base.gameObject.GetComponent<SetDeckCharaId>().SetId();
    }
}
