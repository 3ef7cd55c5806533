// Stand-in for UIWidgets: Spinner, an input field holding an integer kept between Min and Max; the text typed is read into Value when an edit ends.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
    [Serializable]
    public class OnChangeEventInt : UnityEvent<int>
    {
    }

    public class Spinner : InputField
    {
        public OnChangeEventInt onValueChangeInt = new OnChangeEventInt();
        public OnChangeEventInt onEndEditInt = new OnChangeEventInt();

        private int min = int.MinValue;
        private int max = int.MaxValue;
        private int value;

        protected override void Awake()
        {
            onEndEdit.AddListener(typed =>
            {
                Value = int.TryParse(typed, out int number) ? number : Value;
                onEndEditInt.Invoke(Value);
            });
        }

        public int Min
        {
            get { return min; }
            set
            {
                min = value;
                Value = this.value;
            }
        }

        public int Max
        {
            get { return max; }
            set
            {
                max = value;
                Value = this.value;
            }
        }

        public int Value
        {
            get { return value; }
            set
            {
                int clamped = Math.Max(min, Math.Min(max, value));
                bool changed = clamped != this.value;
                this.value = clamped;
                text = clamped.ToString();
                if (changed)
                {
                    onValueChangeInt.Invoke(clamped);
                }
            }
        }
    }
}
