// Stand-in for UIWidgets: Progressbar, a value between 0 and Max (nothing is drawn).
using System;
using UnityEngine;

namespace UIWidgets
{
    public class Progressbar : MonoBehaviour
    {
        [SerializeField] private int max = 100;
        [SerializeField] private int value;

        public int Max
        {
            get { return max; }
            set
            {
                max = Math.Max(value, 0);
                Value = this.value;
            }
        }

        public int Value
        {
            get { return value; }
            set { this.value = Math.Max(0, Math.Min(max, value)); }
        }
    }
}
