/*
 * Holds an ordered list of SignalReceiver entries and forwards each Send to all of them in list
 * order. Initialize creates the list when missing, drops every receiver whose own Initialize
 * fails, and only then wraps the list in a read-only view. That view wraps the live list, so later
 * adds and removes show through it. AddReceiver and Send expect the list to exist, which
 * Initialize or ApplyDeserialize ensure.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using UnityEngine;

#endregion

namespace Framework.Events
{
	[Serializable]
	public class SignalSender : IInitializable, IDeserializeByCopy
	{
		[SerializeField]
		[JsonProperty]
		List<SignalReceiver> Receivers;
		ReadOnlyCollection<SignalReceiver> readReceivers;
		public void Initialize()
		{
			if (Receivers == null)
            {
				Receivers = new List<SignalReceiver>();
            }

			// Failures are collected first and removed afterwards so the index loop is not
			// disturbed by removal.
			List<SignalReceiver> toRemove = new List<SignalReceiver>();
            for (int i = 0; i < this.Receivers.Count; i++)
            {
                SignalReceiver signalReceiver = Receivers[i];
                if (!signalReceiver.Initialize())
                {
                    toRemove.Add(signalReceiver);
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                SignalReceiver signalReceiver = toRemove[i];
                Debug.Log("Remove invalid receiver " + signalReceiver.ComponentName + " - " + signalReceiver.MethodName);

                // List.Remove uses SignalReceiver.Equals, so it removes the first equal entry,
                // which may be an earlier receiver rather than this instance.
                Receivers.Remove(signalReceiver);
            }

            readReceivers = new ReadOnlyCollection<SignalReceiver>(this.Receivers);
        }

		public void Send(Parameters parameters = null)
		{
			// Receive's result is ignored; a receiver with no bound component just returns false
			// and is passed over.
			for (int i = 0; i < this.Receivers.Count; i++)
			{
				Receivers[i].Receive(parameters);
			}
		}

		/// <summary>
		/// Added as given, without Initialize or a duplicate check.
		/// </summary>
		public SignalReceiver AddReceiver(SignalReceiver receiver)
		{
			Receivers.Add(receiver);
			return receiver;
		}

		public SignalReceiver AddReceiver(BaseComponent component, Action<Parameters> actionWithParam)
		{
			var receiver = new SignalReceiver(component, actionWithParam);
			Receivers.Add(receiver);
			return receiver;
		}

		public SignalReceiver AddReceiver(BaseComponent component, Action action)
		{
			var receiver = new SignalReceiver(component, action);
			Receivers.Add(receiver);
			return receiver;
		}

		/// <summary>
		/// Returns false and sets receiver to null when it fails to initialize or equals an
		/// existing entry; allowDuplicate skips only the equality check.
		/// </summary>
		public bool AddReceiver(UnityEngine.GameObject gameObject, string component, string method, Vector2 position, out SignalReceiver receiver, bool withParams = false, bool allowDuplicate = false)
		{
			receiver = new SignalReceiver(gameObject, component, method, position, withParams);
			return CheckDuplicate(ref receiver, allowDuplicate);
		}

	    public bool AddReceiver(int gameObjectId, string component, string method, out SignalReceiver receiver, bool withParams = false, bool allowDuplicate = false)
	    {
	        receiver = new SignalReceiver(gameObjectId, component, method, withParams);
	        return CheckDuplicate(ref receiver, allowDuplicate);
	    }

	    /// <summary>
	    /// Initialize runs first so that Contains, through SignalReceiver.Equals, compares bound
	    /// components and delegates; the same method on the same component counts as a duplicate.
	    /// </summary>
	    bool CheckDuplicate(ref SignalReceiver receiver, bool allowDuplicate)
	    {
	        if (receiver.Initialize())
	        {
	            if (allowDuplicate)
	            {
	                Receivers.Add(receiver);
	                return true;
	            }
	            if (!Receivers.Contains(receiver))
	            {
	                Receivers.Add(receiver);
	                return true;
	            }
	        }

	        receiver = null;
	        return false;
	    }

		/// <summary>
		/// Null until Initialize has run.
		/// </summary>
		public ReadOnlyCollection<SignalReceiver> GetReceivers()
		{
			return readReceivers;
		}

		public void Clear()
		{
			Receivers.Clear();
		}

		public int Count
		{
			get { return Receivers != null ? Receivers.Count : 0; }
		}

		public void RemoveReceiver(SignalReceiver receiver)
		{
			if (receiver != null)
			{
				Receivers.Remove(receiver);
			}
		}

		public void RemoveReceiver(GameObject container)
		{
			// Target is null for receivers whose target is not a GameObject, so passing null
			// removes all of those.
			Receivers.RemoveAll(receiver => receiver.Target == container);
		}

		public void ApplyDeserialize(object serialized)
		{
			var serializedSender = serialized as SignalSender;
			if (serializedSender != null)
			{
				try
				{
					if (Receivers == null)
					{
						Receivers = new List<SignalReceiver>();

					}
					else
					{
						Receivers.Clear();

					}


					// Each entry is copied into a new SignalReceiver, so no instance is shared
					// with the source; the copies need Initialize before they can dispatch.
					if (serializedSender.Receivers != null && serializedSender.Receivers.Count > 0)
					{
						//copy each serialized receiver into this sender
						for (int idx = 0; idx < serializedSender.Receivers.Count; idx++)
						{
							var newSerializedReceiver = new SignalReceiver();
							newSerializedReceiver.ApplyDeserialize(serializedSender.Receivers[idx]);
							Receivers.Add(newSerializedReceiver);
						}
					}
				}
				catch (Exception ex)
				{
					// An exception partway through leaves the receivers copied so far in the list.
					Debug.LogErrorFormat("Possible loss of signal information {0}", ex.ToString());
				}
			}
		}
	}


}
