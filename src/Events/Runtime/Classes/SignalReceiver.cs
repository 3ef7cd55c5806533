/*
 * Binds a signal to one method on a component, either directly from a delegate or later from
 * stored data: a target object or its id, a component type name and a method name. Initialize
 * looks the object up by id when the reference is missing, finds the component and builds a
 * delegate by reflection; Receive then calls whichever delegate is set. ApplyDeserialize copies
 * only the stored fields and not the bound receiver or delegates, so Initialize must run after it.
 * The type cache is static and shared by every instance.
 */
#region

using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

#endregion

namespace Framework.Events
{
	[Serializable]
	public class SignalReceiver : IDeserializeByCopy
	{
		/// <summary>
		/// Lets GetMethod also find non-public and static methods with the stored name, not only
		/// public instance ones.
		/// </summary>
		const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static;

		[SerializeField] UnityEngine.Object targetObject;
        
		/// <summary>
		/// Starts at -1. Unlike targetObject it carries JsonProperty, so after a JSON load the
		/// object is found again through this id in Initialize.
		/// </summary>
		[SerializeField] [JsonProperty] int targetObjectId = -1;
		[SerializeField] BaseComponent receiver;
		[JsonIgnore]
		public BaseComponent Receiver
		{
			get { return receiver; }
		}

		//cache of the type lookups by name
		static readonly Dictionary<string, Type> cachedType = new Dictionary<string, Type>();

		[SerializeField]
		[JsonProperty]
		string componentName = "";

		[JsonIgnore]
		public string ComponentName
		{
			get { return componentName; }
		}

		[SerializeField]
		[JsonProperty]
		string methodName = "";
		[JsonIgnore]
		public string MethodName
		{
			get { return methodName; }
		}

		[JsonIgnore]
		public GameObject Target
		{
			get { return targetObject as GameObject; }
		}

		/// <summary>
		/// Chooses which delegate Initialize builds: true looks for a method taking one Parameters
		/// argument, false for one with no arguments; Equals also compares it.
		/// </summary>
		[SerializeField]
		[JsonProperty]
		bool methodHasParam;

		/// <summary>
		/// The constructors set at most one of these; once either is set, Initialize returns true
		/// at once without any lookup.
		/// </summary>
		Action<Parameters> actionWithParam;
		Action action;

		//used to position node in node view
		[SerializeField]
		[JsonProperty]
		Vector2 labelPosition = new Vector2();
		
		[JsonIgnore]
		public Vector2 LabelPosition
		{
			get { return labelPosition; }
			set { labelPosition = value; }
		}

		public SignalReceiver()
		{ }

		public SignalReceiver(BaseComponent receiver, Action<Parameters> actionWithParam)
		{
			this.receiver = receiver;

			this.actionWithParam = actionWithParam;
			methodHasParam = true;
		}

		public SignalReceiver(BaseComponent receiver, Action action)
		{
			this.receiver = receiver;

			this.action = action;
			methodHasParam = false;
		}

        /// <summary>
        /// Stores names and the object id only; the component and method are resolved later in
        /// Initialize.
        /// </summary>
        public SignalReceiver(UnityEngine.GameObject gameObject, string component, string method, Vector2 position, bool withParams = false)
        {
	        targetObject = gameObject;
	        targetObjectId = gameObject.GetIdentifier();

	        this.componentName = component;
	        this.methodName = method;

	        this.methodHasParam = withParams;
	        labelPosition = position;

        }

        /// <summary>
        /// Looks the object up now, but Initialize retries the lookup by id if it is still missing
        /// then; labelPosition keeps its default.
        /// </summary>
        public SignalReceiver(int gameObjectId, string component, string method, bool withParams = false)
        {
	        targetObject = Identifier.GetGameObjectById(gameObjectId);
	        targetObjectId = gameObjectId;

	        this.componentName = component;
	        this.methodName = method;

	        this.methodHasParam = withParams;
        }

        
		/// <summary>
		/// Caches the result even when it is null, so an unresolvable name is not looked up again.
		/// Type.GetType finds a name that is not assembly-qualified only in the calling assembly or
		/// mscorlib.
		/// </summary>
		static Type getType(string typeName)
		{
			if (!cachedType.ContainsKey(typeName))
			{
				cachedType[typeName] = Type.GetType(typeName);
			}
			return cachedType[typeName];
		}

		/// <summary>
		/// Resolve the target object by its id when needed and bind the receiver method.
		/// </summary>
		/// <returns>True if the receiver can be invoked otherwise false.</returns>
		public bool Initialize()
		{
			//check if receiver has been count as valid event
			if (actionWithParam != null || action != null)
			{
				return true;
			}

			bool res = false;
			// Unity's bool test also treats a destroyed object as missing, so a stale reference
			// triggers the id lookup too.
			if(!targetObject)
			{
				targetObject = Identifier.GetGameObjectById(targetObjectId);
			}
			// Still missing after the lookup: warns and returns false, so SignalSender.Initialize
			// drops this receiver.
			if (!targetObject)
			{
				Debug.LogWarningFormat("SignalReceiver::Init - No target receiver specified, receiver should be removed if this is intended, target: {0}", componentName);

			}
			else if (componentName.IsNullOrEmpty() || methodName.IsNullOrEmpty())
			{
				Debug.LogErrorFormat("SignalReceiver::Init - Invalid receiver and method name on {0}", targetObject.name);
			}
			else
			{

				// A GameObject target is searched for a component of the named type; any other
				// target is used as the component itself if it is a BaseComponent.
				var go = targetObject as GameObject;
				if (go != null)
				{
					//unfortunately GetComponent(componentName) will not work, so we have to cast it manually
					var type = getType(componentName);
					// If the name does not resolve, receiver keeps whatever it already held, such
					// as a reference set through Unity serialization.
					if (type != null)
					{
						receiver = go.GetComponent(type) as BaseComponent;
					}
				}
				else
				{
					receiver = targetObject as BaseComponent;
				}
				if (!receiver)
				{
					Debug.LogErrorFormat("SignalReceiver::Init - There is no receiver on {0}.{1} with target method: {2}", targetObject.name, componentName, methodName);
				}
				else
				{
					var missingComponent = false;
					try
					{
						if (methodHasParam)
						{
							// A trailing " (param)" label is replaced with empty and written back
							// to methodName, so "OnHit (param)" becomes "OnHit" before the lookup.
							methodName = methodName.ReplaceLast(" (param)", string.Empty);
							// If no method matches, GetMethod returns null and CreateDelegate
							// throws ArgumentNullException, which the ArgumentException handler
							// below catches.
							MethodInfo method = receiver.GetType().GetMethod(methodName, Flags, null, new Type[] { typeof(Parameters) }, null);
							actionWithParam = Delegate.CreateDelegate(typeof(Action<Parameters>), receiver, method) as Action<Parameters>;
						}
						else
						{
							MethodInfo method = receiver.GetType().GetMethod(methodName, Flags, null, new Type[] { }, null);
							action = Delegate.CreateDelegate(typeof(Action), receiver, method) as Action;
						}
					}
					catch (MissingMethodException)
					{
						missingComponent = true;
						Debug.LogErrorFormat("SignalReceiver::Init - Receiver does not have the specified methodName {0}, try refreshing the signal.", methodName);
					}
					catch (ArgumentException)
					{
						missingComponent = true;
						Debug.LogErrorFormat("SignalReceiver::Init - Receiver does not have the correct parameters on {0}, try refreshing the signal.", methodName);
					}
					catch (Exception)
					{
						missingComponent = true;
						Debug.LogErrorFormat("SignalReceiver::Init - Unknow Error on {0}", methodName);
					}
					finally
					{
						// True only when none of the handlers ran.
						res = !missingComponent;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Returns false only when no receiver is bound; otherwise true, even when the object is
		/// inactive and nothing was called or the call threw, as the exception is logged and not
		/// rethrown. The no-parameter delegate wins if both are set.
		/// </summary>
		public bool Receive(Parameters parameters)
		{
			try
			{
				if (!receiver)
				{
					return false;
				}

				if (receiver.gameObject.activeInHierarchy || receiver.CanReceiveSignalsInactive)
				{
					if (action != null)
					{
						action();
					}
					else if (actionWithParam != null)
					{
						actionWithParam(parameters);
					}
					else
					{
						Debug.LogWarning("Signal Receiver as no actions set.");
					}

				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		/// <summary>
		/// targetObject, receiver and the delegates are left untouched, so on a fresh instance
		/// Initialize resolves the target through the copied id.
		/// </summary>
		public void ApplyDeserialize(object serialized)
		{
			var serializedReceiver = serialized as SignalReceiver;
			if (serializedReceiver != null)
			{
				this.targetObjectId = serializedReceiver.targetObjectId;
				this.componentName = serializedReceiver.componentName;
				this.methodName = serializedReceiver.methodName;
				this.methodHasParam = serializedReceiver.methodHasParam;
				this.labelPosition = serializedReceiver.labelPosition;
			}
		}


		/// <summary>
		/// Names are not compared: two receivers built from names alone are equal before Initialize
		/// if their receivers and flags match, as both delegates are null. After Initialize,
		/// delegate equality compares the bound target and method.
		/// </summary>
		public override bool Equals(object obj)
		{
			var target = obj as SignalReceiver;
			if (target == null)
			{
				return false;
			}

			return receiver == target.receiver
				&& methodHasParam == target.methodHasParam
				&& ((methodHasParam && actionWithParam == target.actionWithParam)
					|| (!methodHasParam && action == target.action));
		}

        /// <summary>
        /// Hash of the receiver, the parameter flag and both actions.
        /// </summary>
        /// <returns>the hash of the receiver</returns>
		public override int GetHashCode()
		{
			// Chains from seed 17 through the receiver, the flag, then both delegates, whichever
			// one the flag selects.
			return Hash.HashObject(Hash.HashObject(Hash.HashValue<bool>(Hash.HashObject(17, this.receiver), this.methodHasParam), this.actionWithParam), this.action);
		}
	}


}
