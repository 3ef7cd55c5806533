/*
 * Registers callbacks on a Unity EventTrigger for one event type and hands back the created entry.
 * Each public overload wraps its callback in a new TriggerEvent and passes it to AddEvent, which
 * builds the Entry and appends it; RemoveEventEntry takes that same Entry out again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Assets.Scripts.Framework.Extensions
{
	public static class EventTriggerExtensions
	{
		public static EventTrigger.Entry AddEventTrigger(this EventTrigger eventTrigger, UnityAction action, EventTriggerType triggerType)
		{
			EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
			// The event data is dropped, so a parameterless action can listen to any event type.
			trigger.AddListener((eventData) => action());
			return AddEvent(eventTrigger, trigger, triggerType);
		}
		public static EventTrigger.Entry AddEventTrigger(this EventTrigger eventTrigger, UnityAction<BaseEventData> action, EventTriggerType triggerType)
		{
			EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
			trigger.AddListener(action);
			return AddEvent(eventTrigger, trigger, triggerType);
		}

		public static EventTrigger.Entry AddEventTrigger<TParam>(this EventTrigger eventTrigger, UnityAction<TParam> action, EventTriggerType triggerType, TParam parameter)
		{
			EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
			// The parameter is captured when the entry is added, so every later firing passes that
			// same value.
			trigger.AddListener((eventData) => action(parameter));
			return AddEvent(eventTrigger, trigger, triggerType);
		}

		private static EventTrigger.Entry AddEvent(EventTrigger eventTrigger, EventTrigger.TriggerEvent trigger, EventTriggerType triggerType)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry
			{
				callback = trigger,
				eventID = triggerType
			};
			// A fresh component can have a null list, so it is created on first use.
			if (eventTrigger.triggers == null)
			{
				eventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
			}
			eventTrigger.triggers.Add(entry);
			return entry;
		}

		public static void RemoveEventEntry(this EventTrigger eventTrigger, EventTrigger.Entry entry)
		{
			if(eventTrigger != null)
			{
				eventTrigger.triggers.Remove(entry);
			}
		}

	}
}
