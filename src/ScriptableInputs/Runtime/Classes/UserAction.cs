using System;
using System.Collections.Generic;

using UnityEngine;

namespace Framework.Inputs
{
    /// <summary>
    /// Class that represents an action that can be activated by different inputs.
    /// </summary>
    [Serializable]
    public class UserAction
    {
        /// <summary>
        /// How the action gets updated.
        /// </summary>
        public enum UpdateType
        {
            /// <summary>
            /// automatically called from update
            /// </summary>
            Automatic, 
            
            /// <summary>
            /// manually called
            /// </summary>
            Manual
        }
        
        /// <summary>
        /// When the action detects its events.
        /// </summary>
        public enum UpdateMode
        {
            /// <summary>
            /// Detect event on update.
            /// </summary>
            Update,
            
            /// <summary>
            /// Detect event on late update.
            /// </summary>
            LateUpdate,
        }
        
        
        
        [SerializeField] private string name;
        /// <summary>
        /// Get the name of the action as defined in the action instance.
        /// </summary>
        public string Name
        {
            get { return name; }
        }
        
        [SerializeField] private string descriptiveName;
        /// <summary>
        /// Get the descriptive name of the action as defined in the action instance.
        /// </summary>
        public string DescriptiveName 
        {
            get { return descriptiveName; }
        }
        
        [SerializeField] private bool rebindable;
        /// <summary>
        /// Can the input of this action be rebound.
        /// </summary>
        public bool Rebindable 
        {
            get { return rebindable; }
        }

        /// <summary>
        /// Get the default mode of the inputs of this action when throwing the callback.
        /// </summary>
        public AxisInput.InputMode DefaultAxisMode 
        {
            get{ return defaultAxisMode; }
        }
        
        /// <summary>
        /// Get the default mode of the inputs of this action when throwing the callback.
        /// </summary>
        public ButtonInput.InputMode DefaultButtonMode 
        {
            get{ return defaultButtonMode; }
        }

        /// <summary>
        /// Get the default value of a button input.
        /// On axis input the value is returned based on their axis mode dispite of this value.
        /// </summary>
        public float DefaultButtonValue
        {
            get { return defaultButtonValue; }
        }
        
        /// <summary>
        /// Get the inputs that are associated with this action.
        /// </summary>
        public List<BaseInput> Inputs
        {
            get { return inputs; }
        }
        
        /// <summary>
        /// The inputs the action is reset to.
        /// </summary>
        [SerializeField] protected List<BaseInput> defaultInputs = new List<BaseInput>();
        
        /// <summary>
        /// The input key(s) as defined in the action instance.
        /// </summary>
        [SerializeField] protected List<BaseInput> inputs = new List<BaseInput>();
        
        /// <summary>
        /// THe mode of the button input when throwing the callback.
        /// </summary>
        [SerializeField] private ButtonInput.InputMode defaultButtonMode = ButtonInput.InputMode.Up;
        
        /// <summary>
        /// The button value when using the <see cref="ButtonInput.InputMode.Up"/> or <see cref="ButtonInput.InputMode.Down"/>.
        /// </summary>
        [SerializeField] private float defaultButtonValue = 1f;

        /// <summary>
        /// Store the AxisMode when trigerring the callback
        /// </summary>
        [SerializeField] private AxisInput.InputMode defaultAxisMode = AxisInput.InputMode.Both;

        /// <summary>
        /// Cached inputs that can be pressed, rebuilt when set to null.
        /// </summary>
        protected List<IPressableInput> pressableInputs;

        /// <summary>
        /// Not serialized, so the callback has to be set again after deserialization.
        /// </summary>
        [NonSerialized] private FloatEvent callback;

        /// <summary>
        /// Passed to the pressable inputs when checking their state.
        /// </summary>
        [NonSerialized] public bool IgnoreUpModifier;

        #region Public

        /// <summary>
        /// Copies the list, not the inputs, so defaults share the same BaseInput objects. Calling
        /// this again makes the current bindings the new defaults.
        /// </summary>
        public void Initialize()
        {
            defaultInputs = new List<BaseInput>(inputs);
        }

        /// <summary>
        /// The cache is reset so IsDown, IsHold and IsUp rebuild it from the restored inputs. The
        /// same list instance is kept, so references obtained from Inputs stay valid.
        /// </summary>
        public void Reset()
        {
            this.inputs.Clear();
            this.pressableInputs = null;

            for (int i = 0; i < defaultInputs.Count; i++)
            {
                this.inputs.Add(defaultInputs[i]);
            }
        }
        
        /// <summary>
        /// Update the action based on his active state and call the callback.
        /// </summary>
        /// <returns>True if an input was active otherwise false.</returns>
        public bool Update()
        {
            // List order is priority: only the first active input's value is sent. True is
            // returned even when no callback is set.
            for (int i = 0; i < inputs.Count; i++)
            {
                var input = inputs[i];
                if (input.IsActive())
                {
                    SendCallback(input.Value);
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Is the action active, that is a input as the value bigger than 0.
        /// </summary>
        /// <returns>True if active otherwise false.</returns>
        public bool IsActive()
        {
            for (int i = 0; i < inputs.Count; i++)
            {
                if (inputs[i].IsActive())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Remove the callback associated with this action.
        /// </summary>
        public void ClearCallback()
        {
            callback = null;
        }
        
        /// <summary>
        /// Set new callback for this action.
        /// </summary>
        /// <param name="newCallback">New callback to apply.</param>
        public void SetCallback(FloatEvent newCallback)
        {
            callback = newCallback;
        }
        
        /// <summary>
        /// Set new callback for this action.
        /// </summary>
        /// <param name="action">Callback representation.</param>
        public void SetCallback(Action<float> action)
        {
            // Replaces any previous callback, including listeners added to a FloatEvent passed
            // earlier.
            callback = new FloatEvent();
            callback.AddListener(value =>
            {
                action(value);
            });
        }

        /// <summary>
        /// Send the input value to the callback.
        /// </summary>
        /// <param name="value">The value to send.</param>
        private void SendCallback(float value)
        {
            if (callback != null)
            {
                callback.Invoke(value);
            }
        }
        
        /// <summary>
        /// Set the input at index. If the same input already exists at another index, the duplicate is resolved instead.
        /// </summary>
        /// <param name="input">The input to set.</param>
        /// <param name="index">The index of the input to set.</param>
        public void SetInput(BaseInput input, int index)
        {
            // is this input a duplicate?
            for (var i = inputs.Count -1; i >= 0; --i)
            {
                // The slot being replaced is not a duplicate of itself.
                if (index == i)
                {
                    continue;
                }
                
                // Duplicates are detected by string form, so different input objects with equal
                // ToString count as the same. The scan runs from the end, and only the last match
                // is handled.
                if (inputs[i].ToString() == input.ToString())
                {
                    // Only override if smaller to prevent infinate loop
                    if (index < i)
                    {
                        // With [A, B, C] and SetInput(C', 0), where C' matches C, slot 2 becomes
                        // C', then slot 0 is removed, giving [B, C']. With SetInput(A', 2), where
                        // A' matches A, A is kept and slot 2 is removed, giving [A, B].
                        inputs[i] = input;
                    }
                    
                    if (inputs.IsIndexValid(index))
                    {
                        inputs.RemoveAt(index);
                    }
                    
                    // a duplicate input all work is done here
                    pressableInputs = null;
                    return;
                }
            }
            
            // dirty inputs for reinitialization
            pressableInputs = null;
            
            // An index that is negative or past the end appends instead.
            if (inputs.IsIndexValid(index))
            {
                inputs[index] = input;
            }
            else
            {
                inputs.Add(input);
            }
        }

        /// <summary>
        /// Delete the input at index. Nothing happens if the given index is invalid.
        /// </summary>
        /// <param name="index">The index of the inout to delete.</param>
        public void DeleteInputAt(int index)
        {
            // The cache is cleared even when the index was invalid and nothing was removed.
            if (inputs.IsIndexValid(index))
            {
                inputs.RemoveAt(index);
            }
            
            // dirty inputs for reinitialization
            pressableInputs = null;
            
        }
        
        /// <summary>
        /// Set the input at index with the <see cref="InputScanner.Result"/> or create a new one. 
        /// The index must be in defined in result.
        /// </summary>
        /// <param name="scanResult">The result of a <see cref="InputScanner"/>.</param>
        public void SetInput(InputScanner.Result scanResult)
        {
            var index = scanResult.Index;
            
            // A negative index means the scan produced nothing to add.
            if (index < 0) // Index is invalid or not a valid input to add 
            {
                return;
            }

            BaseInput newInput = null;
            switch (scanResult.Type)
            {
                case(InputScanner.Result.InputType.Keyboard):
                    var keyInput = ScriptableObject.CreateInstance<KeyboardInput>();
                    // A new key takes the action's default mode and value, not those of the input
                    // it replaces.
                    keyInput.Setup(scanResult.Modifiers, scanResult.KeyboardKey, defaultButtonMode, defaultButtonValue);
                    newInput = keyInput;
                    break;
                    
                case(InputScanner.Result.InputType.Mouse):
                    var mouseInput = ScriptableObject.CreateInstance<MouseInput>();
                    mouseInput.Setup(scanResult.Modifiers, scanResult.MouseButton, defaultButtonMode, defaultButtonValue);
                    newInput = mouseInput;
                    break;
                
                case(InputScanner.Result.InputType.Axis):
                    // The axis mode comes from the sign of the scanned value, not from
                    // defaultAxisMode. A value of exactly 0 maps to Negative.
                    var axisMode = scanResult.AxisValue > 0.0f ? AxisInput.InputMode.Positive : AxisInput.InputMode.Negative;
                    var axisInput = ScriptableObject.CreateInstance<AxisInput>();
                    axisInput.Setup(scanResult.Modifiers, scanResult.AxisName, axisMode);
                    newInput = axisInput;
                    break;
            }
            
            // add or replace the new input at index with new input
            SetInput(newInput, index);
        }
        
        /// <summary>
        /// Get the input at index as string.
        /// Return an empty string when not found.
        /// </summary>
        public string GetInputName(int index)
        {
            var input = GetInput(index);
            if (input != null)
            {
                return input.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the input at index. If there is no input as the specified index return null;
        /// </summary>
        private BaseInput GetInput(int index)
        {
            if (inputs.IsIndexValid(index))
            {
                return inputs[index];
            }
            
            return null;
        }

        /// <summary>
        /// Get the default input at index. If there is no input as the specified index return null;
        /// </summary>
        private BaseInput GetDefaultInput(int index)
        {
            if (defaultInputs.IsIndexValid(index))
            {
                return defaultInputs[index];
            }
            
            return null;
        }

        /// <summary>
        /// Is at least one input down. <see cref="IPressableInput.IsDown"/>
        /// </summary>
        /// <returns>True if down otherwise false.</returns>
        public virtual bool IsDown()
        {
            // False when no input implements IPressableInput.
            return CheckPressed(input => input.IsDown());
        }
        
        /// <summary>
        /// Is at least one input held. <see cref="IPressableInput.IsHeldDown"/>
        /// </summary>
        /// <returns>True if held otherwise false.</returns>
        public virtual bool IsHold()
        {
            return CheckPressed(input => input.IsHeldDown());
        }
        
        /// <summary>
        /// Is at least one input up. <see cref="IPressableInput.IsUpIgnoreModifier"/>
        /// </summary>
        /// <returns>True if up otherwise false.</returns>
        public virtual bool IsUp()
        {
            return CheckPressed(input => input.IsUpIgnoreModifier());
        }
        
        #endregion
        
        #region Private
        
        /// <summary>
        /// Check the pressable inputs against the given method, building their cache when needed.
        /// </summary>
        /// <param name="check">The method to check against.</param>
        /// <returns>The result of the check result.</returns>
        private bool CheckPressed(Func<IPressableInput, bool> check)
        {
            // Built lazily from inputs that implement IPressableInput. IgnoreUpModifier is copied
            // only at build time, so changing it later takes effect only after Reset, SetInput or
            // DeleteInputAt clears the cache. Edits made through the Inputs list do not clear it.
            if (pressableInputs == null)
            {
                pressableInputs = new List<IPressableInput>();
                for (int i = 0; i < this.inputs.Count; i++)
                {
                    var pressableInput = this.inputs[i] as IPressableInput;
                    if (pressableInput != null)
                    {
                        pressableInput.IgnoreUpModifier = IgnoreUpModifier;
                        pressableInputs.Add(pressableInput);
                    }
                }
            }
            
            for (int i = 0; i < pressableInputs.Count; i++)
            {
                var input = pressableInputs[i];
                if (check(input))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
