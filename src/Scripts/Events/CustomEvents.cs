/*
 * Concrete serializable UnityEvent types carrying a MutationType or DamageType, so the inspector
 * can show them.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class MutationTypeEvent : UnityEvent<MutationType> { }

[Serializable]
public class DamageTypeEvent : UnityEvent<DamageType> { }
