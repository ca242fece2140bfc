using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// If Buttons are used insisde a Scroll Rect, ugly things happen after you click them and drag the scroll rect, which means, 
    /// that your scroll rect only accepts scrolling, when you don't click and drag it.
    /// 
    /// Here we override the OnPointerDown and OnPointerUp from the IPointerDownHandler and IPointerUpHandler interfaces.
    /// This enables us to toggle the interactable state of the enclosing ScrollRect to fix the behaviour.
    /// </summary>
    public class ButtonInsideScrollList : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private ScrollRect scrollRect;

        private void Start()
        {
            // Also searches this GameObject. Without a ScrollRect above, both handlers do nothing.
            scrollRect = GetComponentInParent<ScrollRect>();
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (scrollRect != null)
            {
                // Stops inertia from an earlier fling, then disables the ScrollRect so dragging
                // after a press does not scroll the list.
                scrollRect.StopMovement();
                scrollRect.enabled = false;
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            // Re-enables only what OnPointerDown disabled.
            if (scrollRect != null && !scrollRect.enabled)
            {
                scrollRect.enabled = true;
            }
        }
    }
}
