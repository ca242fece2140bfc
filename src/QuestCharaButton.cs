/*
 * Touch handler for a deck character button. A release runs SelectDeckChara on the same object,
 * and a hold, which IsHoldTouchEnable turns on, runs SetDeckCharaId.
 */
using UnityEngine;

/// <summary>ボタンから直接メソッド呼び出して引数の処理</summary>
public class QuestCharaButton : InputTouchBase {

    /// <summary>
    /// The collider is looked up on each access, so the object needs a Collider2D.
    /// </summary>
    public override Collider2D TouchCollider2d {
        get { return GetComponent<Collider2D>(); }
    }

    public override bool IsHoldTouchEnable() {
        return true;
    }

    /// <summary>タッチ開始し、タッチを離すと処理</summary>
    /// <param name="info">タッチオブジェクト</param>
    public override void OnTouchRelease(TouchInfo info) {

        gameObject.GetComponent<SelectDeckChara>().SelectDeckCharaRun();
    }

    /// <summary>タッチを始めて１秒後に処理</summary>
    /// <param name="info">タッチオブジェクト</param>
    public override void OnTouchHold(TouchInfo info) {

        gameObject.GetComponent<SetDeckCharaId>().SetId();
    }
}
