// Stand-in for UIWidgets: SpinnerFloat, an input field holding a number kept between Min and Max; the text typed is read into Value when an edit ends.
using System;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
    [Serializable]
    public class OnChangeEventFloat : UnityEvent<float>
    {
    }

    public class SpinnerFloat : InputField
    {
        public OnChangeEventFloat onValueChangeFloat = new OnChangeEventFloat();
        public OnChangeEventFloat onEndEditFloat = new OnChangeEventFloat();

        private float min = float.MinValue;
        private float max = float.MaxValue;
        private float value;

        protected override void Awake()
        {
            onEndEdit.AddListener(typed =>
            {
                Value = float.TryParse(typed, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : Value;
                onEndEditFloat.Invoke(Value);
            });
        }

        public float Min
        {
            get { return min; }
            set
            {
                min = value;
                Value = this.value;
            }
        }

        public float Max
        {
            get { return max; }
            set
            {
                max = value;
                Value = this.value;
            }
        }

        public float Value
        {
            get { return value; }
            set
            {
                float clamped = Math.Max(min, Math.Min(max, value));
                bool changed = clamped != this.value;
                this.value = clamped;
                text = clamped.ToString(CultureInfo.InvariantCulture);
                if (changed)
                {
                    onValueChangeFloat.Invoke(clamped);
                }
            }
        }
    }
}
