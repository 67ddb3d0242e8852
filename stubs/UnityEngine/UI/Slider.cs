// Stand-in for UnityEngine.UI.Slider (Unity UI), written from this project's callers.
using System;
using UnityEngine.Events;
namespace UnityEngine.UI
{
    /// <summary>A value kept between minValue and maxValue (rounded when wholeNumbers); changes are reported through onValueChanged.</summary>
    public partial class Slider : Selectable
    {
        [Serializable]
        public partial class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        /// <summary>
        /// Plain fields here, so changing minValue, maxValue or wholeNumbers leaves m_Value as it
        /// was; in Unity these are properties whose setters clamp the value again.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value { get => m_Value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, m_Value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool notify)
        {
            input = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
                input = Mathf.Round(input);
            if (m_Value == input)
                return;
            m_Value = input;
            if (notify)
                onValueChanged.Invoke(input);
        }
    }
}
