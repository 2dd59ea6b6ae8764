// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, Toggle, Dropdown and InputField keep their
// state and raise their events; the host's click and set commands drive them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        /// <summary>When none is set, the Graphic on the same object (as Unity picks it when the control is made).</summary>
        public Graphic targetGraphic
        {
            get => m_TargetGraphic != null ? m_TargetGraphic : m_TargetGraphic = GetComponent<Graphic>();
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => targetGraphic as Image;
            set => m_TargetGraphic = value;
        }
    }

    /// <summary>The host's click invokes onClick when the button is interactable (Button is no IPointerClickHandler here).</summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value raises onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            m_IsOn = value;
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Setting a new value (clamped to the options) raises onValueChanged; with no options nothing changes.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (value != m_Value && m_Options.Count > 0)
                {
                    m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                    m_OnValueChanged.Invoke(m_Value);
                }
            }
        }

        public void SetValueWithoutNotify(int input)
        {
            m_Value = m_Options.Count > 0 ? Mathf.Clamp(input, 0, m_Options.Count - 1) : input;
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Raised when editing ends (the host's set raises it after setting the text).</summary>
        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        /// <summary>Setting a new text raises onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value != m_Text)
                {
                    m_Text = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        public void SetTextWithoutNotify(string input)
        {
            m_Text = input ?? "";
        }
    }
}
