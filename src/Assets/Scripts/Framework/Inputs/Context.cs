/*
 * A named group of user actions, stored by action name and serialized through a concrete
 * dictionary subclass. Actions are ticked only once registered with SetActionUpdateMode: Automatic
 * puts an action in the Update or LateUpdate list, Manual takes it out. Those lists are not
 * serialized, so they start empty and are filled at runtime, and IsActive switches off both passes
 * at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Inputs
{
	[System.Serializable]
	public class Context
    {
		[SerializeField]
		private string name;
		[SerializeField]
		private bool isPersistant;
		public string Name { get { return name; } }
		public bool IsPersistant { get { return isPersistant; } }

        [SerializeField]
        private UserActionDictionary actions = new UserActionDictionary();

		public int ActionCount { get { return actions.Count; } }

		[System.Serializable]
		private class UserActionDictionary : GenericDictionary<string, UserAction> { }

        /// <summary>
        /// Passes initialization on to every action in the dictionary, whether or not it is
        /// registered for updates.
        /// </summary>
        public void Initialize()
        {
			foreach (var action in actions.Values)
            {
                action.Initialize();
            }
        }

        [System.NonSerialized]
        private bool isActive = true;
        public bool IsActive { get { return isActive; } set { isActive = value; } }

        [System.NonSerialized]
        private readonly List<UserAction> updateActions = new List<UserAction>();
        [System.NonSerialized]
        private readonly List<UserAction> lateUpdateActions = new List<UserAction>();

        public void Update()
        {
            if (isActive == false)
            {
                return;
            }
            for (int i = 0; i < updateActions.Count; ++i)
            {
                updateActions[i].Update();
            }
        }

        public void LateUpdate()
        {
            if (isActive == false)
            {
                return;
            }
            // This list calls the same UserAction.Update; only the point in the frame differs.
            for (int i = 0; i < lateUpdateActions.Count; ++i)
            {
                lateUpdateActions[i].Update();
            }
        }

		/// <summary>
		/// Returns null for names not in the dictionary; the string overload of SetActionUpdateMode
		/// logs an error and does nothing in that case.
		/// </summary>
		public UserAction GetAction(string actionName)
		{
			if (actions.ContainsKey(actionName))
			{
				return actions[actionName];
			}
			return null;
		}

		public void SetActionUpdateMode(string actionName, UserAction.UpdateType type, UserAction.UpdateMode mode)
		{
			UserAction action = GetAction(actionName);
			if(action == null)
			{
				Debug.LogError("InputManager: Trying to set update mode to a null action, name: " + actionName);
				return;
			}
			SetActionUpdateMode(action, type, mode);
		}

		public void SetActionUpdateMode(UserAction action, UserAction.UpdateType type, UserAction.UpdateMode mode)
		{
			switch (mode)
			{
				case UserAction.UpdateMode.Update:
					SetActionUpdateMode(action, type, updateActions);
					break;
				case UserAction.UpdateMode.LateUpdate:
					SetActionUpdateMode(action, type, lateUpdateActions);
					break;
			}
		}

		private void SetActionUpdateMode(UserAction action, UserAction.UpdateType type, List<UserAction> actionContainer)
		{
			// The Contains check keeps an action from being listed twice and updated twice in one
			// pass; the two lists are separate, so one action can still sit in both.
			bool contains = actionContainer.Contains(action);
			switch (type)
			{
				case UserAction.UpdateType.Automatic:
					if (contains == false)
					{
						actionContainer.Add(action);
					}
					break;
				case UserAction.UpdateType.Manual:
					if (contains)
					{
						actionContainer.Remove(action);
					}
					break;
			}
		}

		public IEnumerable<UserAction> GetAllActions()
		{
			return actions.Values;
		}
	}
}
