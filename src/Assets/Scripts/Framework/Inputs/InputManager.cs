/*
 * Runtime owner of input: it loads a copy of an InputAsset from Resources, applies saved
 * rebindings to it, and each frame gathers held modifier keys, then ticks the current context and
 * every persistent context in Update and LateUpdate. Saving and loading walk every context and
 * action and move two binding slots per action through the IInputSerializer.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Assets.Scripts.Framework.Inputs;

namespace Framework.Inputs
{
	public class InputManager : ComponentSingleton<InputManager>
    {
        public const string DefaultConfigName = "Default";

		private InputAsset inputs;
		private List<Context> persistantContexts;
		private Context currentContext;

		private IInputSerializer serializer;

		/// <summary>
		/// The six keys gathered each frame; BaseInput.CheckModifiers compares a binding's
		/// modifiers against this set.
		/// </summary>
		private readonly KeyCode[] modifiers = { KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftShift, KeyCode.RightShift };
		private HashSet<KeyCode> pressedModifiers;

        protected override void OnCreate()
		{
            Initialize();
		}

        private void Initialize()
        {
			DontDestroyOnLoad();
			pressedModifiers = new HashSet<KeyCode>();
			if(inputs == null)
			{
				var inputAsset = Resources.Load<InputAsset>("Assets/InputSettings");
				if (inputAsset != null)
				{
					// Instantiate works on a copy, so loaded bindings and config changes do not
					// alter the asset in Resources.
					inputs = Instantiate(inputAsset);
				}
			}

			if (inputs == null)
			{
				Debug.LogError("InputManager Cannot be loaded, Asset file is missing. Open Input Editor to fix it.");
				return;
			}

			// The serializer must be set before LoadInputs, and contexts are read only after
			// inputs.Initialize.
			SetSerializer(new InputJsonSerializer());
			inputs.Initialize();
			persistantContexts = inputs.GetPersistantContexts().ToList();
			LoadInputs();
        }

        void Update()
        {
			// Modifiers are collected before contexts update so bindings checked this frame see
			// them.
			for(int i=0; i<modifiers.Length; ++i)
			{
				var modifier = modifiers[i];
				if (Input.GetKey(modifier))
				{
					pressedModifiers.Add(modifier);
				}
			}

			if(currentContext != null)
			{
				currentContext.Update();
			}

			for(int i=0; i<persistantContexts.Count; ++i)
			{
				persistantContexts[i].Update();
			}
        }

        private void LateUpdate()
        {
			if(currentContext != null)
			{
				currentContext.LateUpdate();
			}
			for(int i=0; i<persistantContexts.Count; ++i)
			{
				persistantContexts[i].LateUpdate();
			}
			// Cleared only after both passes, so Update and LateUpdate bindings see the same
			// modifier set.
			pressedModifiers.Clear();
        }

        public void SetCurrentConfig(string configName)
		{
			inputs.SetCurrentConfig(configName);
			// Saved rebindings are reapplied on top of the newly chosen config.
			LoadInputs();
		}

		public void TrimConfigs()
		{
			inputs.TrimConfigs();
			// The persistent list is cached, so it is rebuilt after trimming.
			persistantContexts = inputs.GetPersistantContexts().ToList();
		}

		public void SetCurrentContext(string contextName)
		{
			currentContext = contextName != null ? inputs.GetContext(contextName) : null;
		}

		public Context CurrentContext { get { return currentContext; } }

		public bool IsModifierPressed(KeyCode modifier)
		{
			return pressedModifiers.Contains(modifier);
		}

		public int PressedModifierCount { get { return pressedModifiers.Count; } }
		public Context GetContext(string contextName)
		{
			return inputs.GetContext(contextName);
		}

		public IEnumerable<Context> GetAllContexts()
		{
			return inputs.GetAllContexts();
		}

		public void SetSerializer(IInputSerializer inputSerializer)
		{
			serializer = inputSerializer;
		}

		public void SaveInputs()
		{
			// Initialize resets the serializer's dictionary, so ids from an earlier save do not
			// collide.
			serializer.Initialize();
			var contexts = inputs.GetAllContexts();
			foreach (var context in contexts)
			{
				var actions = context.GetAllActions();
				foreach (var action in actions)
				{
					for (int i = 0; i < 2; ++i)
					{
						// An empty slot is stored as null, which LoadInputs turns into a deletion.
						var input = action.Inputs.IsIndexValid(i) ? action.Inputs[i] : null;
						serializer.SetInput(context.Name, action.Name, i, input);
					}
				}
			}
			serializer.SaveToFile();
		}

		public void LoadInputs()
		{
			serializer.Initialize();
			var savedInputExists = serializer.LoadFromFile();

			if (savedInputExists == false)
			{
				// Without a saved file the asset's own bindings stay as they are.
				return;
			}

			var contexts = inputs.GetAllContexts();
			foreach (var context in contexts)
			{
				var actions = context.GetAllActions();
				foreach (var action in actions)
				{
					// Non-rebindable actions keep their asset bindings even if the file holds
					// entries for them.
					if(action.Rebindable == false)
					{
						continue;
					}
					for (int i = 0; i < 2; ++i)
					{
						var input = serializer.GetInput(context.Name, action.Name, i);
						if(input != null)
						{
							action.SetInput(input, i);
						}
						else
						{
							action.DeleteInputAt(i);
						}
					}
				}
			}
		}
	}
}
