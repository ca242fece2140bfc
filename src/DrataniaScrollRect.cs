/*
 * ScrollRect that also reports clicks: after normal drag handling, a drag that ends less than 20
 * pixels from its start invokes onClickedEvent with the end event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;


// ================= スクローラーを作成  =================
public class DrataniaScrollRect : ScrollRect
{
    private const float DISTANCE_THRESHOLD = 20f;

    public DrataniaScrollRectEvent onClickedEvent; // クリックした時、どのオブジェクトが反応するかを設定するパブリック変数

    Vector2 startPos = Vector2.zero; // ドラッグを始めた位置ベクトル


    // Use this for initialization
    void Start()
    {
        base.Start();
        // Created when not assigned, so listeners can be added from code.
        if (onClickedEvent == null)
        {
            onClickedEvent = new DrataniaScrollRectEvent();
        }
    }


    public override void OnBeginDrag(PointerEventData eventData)
    {

        startPos = eventData.position;
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        // Distance is in screen space: start (100, 100) and end (110, 112) are about 15.6 apart,
        // which counts as a click.
        float distance = Vector2.Distance(startPos, eventData.position);
        if (distance < DISTANCE_THRESHOLD)
        {
            if (onClickedEvent != null)
            {
                onClickedEvent.Invoke(eventData);
            }
        }
    }
}


/// ================= クリック判定UnityEvent  =================
public class DrataniaScrollRectEvent : UnityEvent<PointerEventData>
{
}
