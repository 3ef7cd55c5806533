/*
 * Common base for pressable bindings: IsActive picks the press, hold or release check by Mode and
 * sets Value to the stored default value when active, 0 otherwise. Subclasses override the three
 * checks; here they return false.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Framework.Inputs
{
    public class ButtonInput : BaseInput, IPressableInput
    {
        public enum InputMode
        {
            Down,
            Up,
            Hold
        }
        [SerializeField, JsonProperty]
        private InputMode mode = InputMode.Down;
        [JsonIgnore]
        public InputMode Mode
        {
            get
            {
                return mode;
            }
            protected set
            {
                mode = value;
            }
        }

        [SerializeField, JsonProperty]
        private float defaulValue = 1.0f;

        [JsonIgnore]
        public bool IgnoreUpModifier
        {
            get;
            set;
        }

        public override bool IsActive()
        {
            bool active = false;
            switch (mode)
            {
                case InputMode.Down:
                    active = IsDown();
                    break;
                case InputMode.Hold:
                    active = IsHeldDown();
                    break;
                case InputMode.Up:
                    active = IsUp();
                    break;
            }
            // Value is set here as a side effect, so read it after IsActive in the same frame.
            Value = active ? defaulValue : 0.0f;
            return active;
        }

        public virtual bool IsDown()
        {
            return false;
        }
        public virtual bool IsHeldDown()
        {
            return false;
        }
        public virtual bool IsUp()
        {
            return false;
        }

        public virtual bool IsUpIgnoreModifier()
        {
            return false;
        }

        public void SetDefaultValue(float value)
        {
            defaulValue = value;
        }
    }
}
