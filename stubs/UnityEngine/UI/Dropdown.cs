// Stand-in for UnityEngine.UI.Dropdown (Unity UI), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
namespace UnityEngine.UI
{
    /// <summary>Option list and selected index; the caption shows the selected option's text (the drop-down list itself is not shown).</summary>
    public partial class Dropdown : Selectable
    {
        [Serializable]
        public partial class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }

        [Serializable]
        public partial class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public Text captionText;
        public Image captionImage;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) { Set(input, false); }

        void Set(int input, bool notify)
        {
            // Unity compares the unclamped input with the current value before clamping, but this
            // clamps first. With three options and value 2, setting 7 therefore does nothing here,
            // while Unity keeps 2 and still raises onValueChanged(2).
            input = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (input == m_Value || m_Options.Count == 0)
                return;
            m_Value = input;
            RefreshShownValue();
            if (notify)
                onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            // An index outside the options shows an empty caption here. Unity clamps the index and
            // shows the nearest option.
            OptionData data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : new OptionData();
            if (captionText != null)
                captionText.text = data.text ?? "";
            if (captionImage != null)
            {
                captionImage.sprite = data.image;
                captionImage.enabled = data.image != null;
            }
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options)
                m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }
}
