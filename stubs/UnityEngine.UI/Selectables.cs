// Stand-in for the Unity engine (UnityEngine.UI controls: Selectable, Button, Toggle, ToggleGroup,
// Slider, InputField, Dropdown): the controls keep their values and fire their events as Unity's
// do. A click comes in through OnPointerClick, as Unity's event system delivers it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The base of the controls a user can press: an interactable flag and the pointer handlers.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IMoveHandler
    {
        private bool interactableValue = true;
        private Image imageValue;

        /// <summary>False makes the control ignore clicks and edits.</summary>
        public bool interactable { get { return interactableValue; } set { interactableValue = value; } }

        /// <summary>The image the control tints; by default the Image on the same object, as Unity's editor sets it.</summary>
        public Image image
        {
            get { return imageValue != null ? imageValue : GetComponent<Image>(); }
            set { imageValue = value; }
        }

        /// <summary>True while enabled on an active object and interactable.</summary>
        internal bool Pressable { get { return isActiveAndEnabled && interactableValue; } }

        // Unity's handlers only change the control's look; nothing is drawn here.
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnMove(AxisEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent onClickEvent = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return onClickEvent; } set { onClickEvent = value; } }

        /// <summary>A left click invokes onClick when the button is enabled, on an active object and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!Pressable) return;
            onClickEvent.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool isOnValue;
        private ToggleGroup groupValue;
        private ToggleEvent onValueChangedEvent = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return onValueChangedEvent; } set { onValueChangedEvent = value; } }

        /// <summary>Setting a new value fires onValueChanged; turning on turns the rest of the group off.</summary>
        public bool isOn { get { return isOnValue; } set { Set(value); } }

        /// <summary>The group the toggle belongs to; joining while on turns the rest of the group off.</summary>
        public ToggleGroup group { get { return groupValue; } set { SetGroup(value, true); } }

        private void SetGroup(ToggleGroup newGroup, bool keep)
        {
            if (groupValue != null) groupValue.UnregisterToggle(this);
            if (keep) groupValue = newGroup;
            if (newGroup != null && isActiveAndEnabled)
            {
                newGroup.RegisterToggle(this);
                if (isOnValue) newGroup.NotifyToggleOn(this);
            }
        }

        // A toggle is in its group's list only while enabled on an active object.
        protected virtual void OnEnable() { SetGroup(groupValue, false); }
        protected virtual void OnDisable() { SetGroup(null, false); }

        private void Set(bool value)
        {
            if (isOnValue == value) return;
            isOnValue = value;
            if (groupValue != null && isActiveAndEnabled)
            {
                // A group that may not be empty keeps this one on.
                if (isOnValue || (!groupValue.AnyTogglesOn() && !groupValue.allowSwitchOff))
                {
                    isOnValue = true;
                    groupValue.NotifyToggleOn(this);
                }
            }
            onValueChangedEvent.Invoke(isOnValue);
        }

        /// <summary>A left click flips isOn when the toggle is enabled, on an active object and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!Pressable) return;
            isOn = !isOn;
        }
    }

    /// <summary>Keeps at most one of its toggles on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] private List<Toggle> toggles = new List<Toggle>();
        private bool allowSwitchOffValue;

        /// <summary>True lets every toggle of the group be off (the inspector's "Allow Switch Off").</summary>
        public bool allowSwitchOff { get { return allowSwitchOffValue; } set { allowSwitchOffValue = value; } }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle)) toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

        /// <summary>Turns off every other toggle of the group, firing their onValueChanged.</summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToList())
                if (t != toggle && t != null) t.isOn = false;
        }

        public bool AnyTogglesOn() { return toggles.Any(t => t != null && t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t != null && t.isOn).ToList(); }

        /// <summary>Turns every toggle off, even when the group would keep one on.</summary>
        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOffValue;
            allowSwitchOffValue = true;
            try { foreach (Toggle t in toggles.ToList()) if (t != null) t.isOn = false; }
            finally { allowSwitchOffValue = old; }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float minValueField;
        private float maxValueField = 1f;
        private float valueField;
        private SliderEvent onValueChangedEvent = new SliderEvent();

        public SliderEvent onValueChanged { get { return onValueChangedEvent; } set { onValueChangedEvent = value; } }

        public float minValue { get { return minValueField; } set { minValueField = value; Set(valueField); } }
        public float maxValue { get { return maxValueField; } set { maxValueField = value; Set(valueField); } }

        /// <summary>Kept within minValue..maxValue; a change fires onValueChanged.</summary>
        public float value { get { return valueField; } set { Set(value); } }

        private void Set(float input)
        {
            float v = minValueField <= maxValueField ? Mathf.Clamp(input, minValueField, maxValueField) : Mathf.Clamp(input, maxValueField, minValueField);
            if (valueField == v) return;
            valueField = v;
            onValueChangedEvent.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string textValue = "";
        private OnChangeEvent onValueChangedEvent = new OnChangeEvent();
        private SubmitEvent onEndEditEvent = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return onValueChangedEvent; } set { onValueChangedEvent = value; } }
        public SubmitEvent onEndEdit { get { return onEndEditEvent; } set { onEndEditEvent = value; } }

        /// <summary>The Text (set by the prefab) that shows the entered text.</summary>
        public Text textComponent;

        /// <summary>The entered text (null is kept as ""); a change shows it in textComponent and fires onValueChanged.</summary>
        public string text
        {
            get { return textValue; }
            set
            {
                string v = value ?? "";
                if (textValue == v) return;
                textValue = v;
                if (textComponent != null) textComponent.text = v;
                onValueChangedEvent.Invoke(v);
            }
        }

        /// <summary>Ends editing, as the Enter key or losing focus does: fires onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!Pressable) return;
            onEndEditEvent.Invoke(textValue);
        }
    }

    public class Dropdown : Selectable
    {
        private readonly List<string> options = new List<string>();
        private int valueField;
        private Text captionTextValue;

        /// <summary>The Text that shows the chosen option.</summary>
        public Text captionText { get { return captionTextValue; } set { captionTextValue = value; Refresh(); } }

        /// <summary>The index of the chosen option, kept within the options.</summary>
        public int value
        {
            get { return valueField; }
            set { valueField = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1); Refresh(); }
        }

        public void AddOptions(List<string> newOptions)
        {
            options.AddRange(newOptions);
            Refresh();
        }

        private void Refresh()
        {
            if (captionTextValue != null) captionTextValue.text = options.Count == 0 ? "" : options[Mathf.Clamp(valueField, 0, options.Count - 1)];
        }
    }
}
