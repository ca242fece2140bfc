// Stand-in for the Unity engine (UnityEngine.UI scrolling and layout: ScrollRect, LayoutElement,
// VerticalLayoutGroup): a ScrollRect moves its content while dragged and keeps it gliding with
// decelerating velocity afterwards, as Unity's does (without elastic bounds); the layout
// components keep their settings, and no layout pass arranges children here.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform contentValue;
        private bool horizontalValue = true;
        private bool verticalValue = true;
        private float decelerationRateValue = 0.135f;
        private Vector2 velocityValue;
        private bool dragging;
        private Vector2 pointerStart;
        private Vector2 contentStart;
        private Vector2 previousPosition;

        /// <summary>The RectTransform that scrolls.</summary>
        public RectTransform content { get { return contentValue; } set { contentValue = value; } }
        /// <summary>Whether dragging moves the content sideways.</summary>
        public bool horizontal { get { return horizontalValue; } set { horizontalValue = value; } }
        /// <summary>Whether dragging moves the content up and down.</summary>
        public bool vertical { get { return verticalValue; } set { verticalValue = value; } }
        /// <summary>The share of the velocity left after one second of gliding.</summary>
        public float decelerationRate { get { return decelerationRateValue; } set { decelerationRateValue = value; } }
        /// <summary>The content's speed, in units per second.</summary>
        public Vector2 velocity { get { return velocityValue; } set { velocityValue = value; } }

        public void StopMovement() { velocityValue = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || contentValue == null) return;
            pointerStart = eventData.position;
            contentStart = contentValue.anchoredPosition;
            previousPosition = contentStart;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || contentValue == null) return;
            Vector2 target = contentStart + (eventData.position - pointerStart);
            Vector2 position = contentValue.anchoredPosition;
            if (horizontalValue) position.x = target.x;
            if (verticalValue) position.y = target.y;
            contentValue.anchoredPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            dragging = false;
        }

        /// <summary>While dragged, the velocity follows the content; afterwards the content glides and slows down.</summary>
        protected virtual void LateUpdate()
        {
            if (contentValue == null) return;
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0f) return;
            Vector2 position = contentValue.anchoredPosition;
            if (dragging)
            {
                Vector2 newVelocity = (position - previousPosition) / dt;
                velocityValue = Vector2.Lerp(velocityValue, newVelocity, dt * 10f);
            }
            else if (velocityValue != Vector2.zero)
            {
                Vector2 v = velocityValue;
                for (int axis = 0; axis < 2; axis++)
                {
                    v[axis] *= Mathf.Pow(decelerationRateValue, dt);
                    if (Mathf.Abs(v[axis]) < 1f) v[axis] = 0f;
                }
                velocityValue = v;
                if (horizontalValue) position.x += v.x * dt;
                if (verticalValue) position.y += v.y * dt;
                contentValue.anchoredPosition = position;
            }
            previousPosition = contentValue.anchoredPosition;
        }

        protected virtual void OnDisable()
        {
            dragging = false;
            velocityValue = Vector2.zero;
        }
    }

    public class LayoutElement : UIBehaviour
    {
        private float preferredHeightValue = -1f;

        /// <summary>The height a layout group would give this element; -1 when not set.</summary>
        public float preferredHeight { get { return preferredHeightValue; } set { preferredHeightValue = value; } }
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
        private float spacingValue;

        /// <summary>The gap between children.</summary>
        public float spacing { get { return spacingValue; } set { spacingValue = value; } }
    }
}
