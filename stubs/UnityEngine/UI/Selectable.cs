// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, Slider, Scrollbar, InputField): they hold their values and invoke their listeners on a click or a change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;

        /// <summary>False when not interactable or when a CanvasGroup on this object or a parent is not interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable) return false;
            return true;
        }

        // Highlighting is not drawn; these exist so that ExecuteEvents finds a handler, as on a real control.
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button counts as a click in this stub, while Unity's Button reacts only
            // to the left button.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        private float _minValue, _maxValue = 1f, _value;

        public float minValue { get { return _minValue; } set { _minValue = value; this.value = _value; } }
        public float maxValue { get { return _maxValue; } set { _maxValue = value; this.value = _value; } }

        public float value
        {
            get { return _value; }
            set
            {
                var v = Mathf.Clamp(value, _minValue, _maxValue);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        private float _value;

        /// <summary>
        /// Setting the value fires no event in this stub, while Unity's Scrollbar invokes
        /// onValueChanged.
        /// </summary>
        public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable
    {
        private string _text = "";

        /// <summary>
        /// Setting the text fires no event in this stub, while Unity's InputField invokes
        /// onValueChanged.
        /// </summary>
        public string text { get { return _text; } set { _text = value ?? ""; } }
    }
}
