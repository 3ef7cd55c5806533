/*
 * Collects reflection, enum, type-discovery, input and coroutine helpers. The Initialize methods
 * find the fields and properties of a type whose type is T, or whose elements are T, and pass each
 * non-null value to a callback. Member lists are filtered once per type, element type, member
 * kind, filter mode and binding flags, and kept in membersCache. Type searches scan only the
 * loaded assembly whose name starts with Assembly-CSharp.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Utils
{
    private static readonly Dictionary<Type, HashSet<MemberInfo>> fieldsCache = new();
    private static readonly Dictionary<Type, HashSet<MemberInfo>> propertiesCache = new();
    private static readonly Dictionary<Type, HashSet<MemberInfo>> fieldsEnumCache = new();
    private static readonly Dictionary<Type, HashSet<MemberInfo>> propertiesEnumCache = new();
    /// <summary>
    /// The key covers every argument that changes the filtered result, so one type queried with a
    /// different T or different flags gets a separate set.
    /// </summary>
    private static readonly Dictionary<(Type, Type, MemberType, FilterMode, BindingFlags), HashSet<MemberInfo>> membersCache = new();

	public static object GetDefault(Type type)
	{
		if (type.IsValueType)
		{
			// Activator gives the zeroed value, for example 0 for int; reference types get null.
			return Activator.CreateInstance(type);
		}
		return null;
	}

	public static void DestroyChildrens(GameObject obj)
	{
		foreach (Transform item in obj.transform)
		{
			// Destroy is deferred until the end of the frame, so removing children while iterating
			// the transform does not disturb the loop.
			UnityEngine.Object.Destroy(item.gameObject);
		}
	}
	
	public static void InitializeFields<T>(System.Type type, Action<T> initCallback) where T : class
	{
		// In this overload obj is null and only static members are scanned.
		InitializeFields<T>(null, type, true, initCallback);
	}

	public static void InitializeFields<T>(object obj, Action<T> initCallback) where T : class
	{
		InitializeFields<T>(obj, obj.GetType(), false, initCallback);
	}

	public static void InitializeEnumerable<T>(System.Type type, Action<IEnumerable<T>> initCallback) where T : class
	{
		// Passes IEnumerable<T> as the element type, so it selects members holding collections
		// whose elements are IEnumerable<T>, and the callback receives each inner sequence.
		InitializeEnumerable<IEnumerable<T>>(null, type, true, initCallback);
	}
	
	public static void InitializeEnumerable<T>(object obj, Action<T> initCallback) where T : class
	{
		InitializeEnumerable<T>(obj, obj.GetType(), false, initCallback);
	}

	static void InitializeFields<T>(object obj, System.Type type, bool staticClass, Action<T> initCallback) where T : class
	{
		BindingFlags flags = !staticClass ? BindingFlags.Instance : BindingFlags.Static;
		// FlattenHierarchy adds public and protected static members of base classes; private
		// members declared in base classes are not included.
		flags |= BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.GetProperty;

		HashSet<MemberInfo> fields = GetCachedMembers<T>(type, MemberType.Fields, FilterMode.Single, flags);
		InitializeMembers<T>(obj, fields, initCallback);

		HashSet<MemberInfo> properties = GetCachedMembers<T>(type, MemberType.Properties, FilterMode.Single, flags);
		InitializeMembers<T>(obj, properties, initCallback);
	}

	static void InitializeMembers<T>(object obj, HashSet<MemberInfo> members, Action<T> initCallback) where T : class
	{
		foreach (var item in members)
		{
			// Members whose value is null or not a T are skipped; obj is null when static members
			// are read.
			T value = ReflectionHelper.GetMemberValue(item, obj) as T;
			if (value != null)
			{
				initCallback(value);
			}
		}
	}
	
	static void InitializeEnumerable<T>(object obj, System.Type type, bool staticClass, Action<T> initCallback) where T : class
	{
		BindingFlags flags = !staticClass ? BindingFlags.Instance : BindingFlags.Static;
		flags |= BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.GetProperty;

		HashSet<MemberInfo> fields = GetCachedMembers<T>(type, MemberType.Fields, FilterMode.Enumerable, flags);
		InitializeIEnumerableMembers(obj, fields, initCallback);

		HashSet<MemberInfo> properties = GetCachedMembers<T>(type, MemberType.Properties, FilterMode.Enumerable, flags);
		InitializeIEnumerableMembers(obj, properties, initCallback);
	}
	
	static void InitializeIEnumerableMembers<T>(object obj, HashSet<MemberInfo> members, Action<T> initCallback) where T : class
	{
		foreach (var member in members)
		{
			var value = ReflectionHelper.GetMemberValue(member, obj) as IEnumerable;
			// Null collections are skipped, and so are elements that are null or not a T.
			if (value == null) continue;
			foreach (var element in value)
			{
				var convertedElement = element as T;
				if (convertedElement != null)
					initCallback(convertedElement);
			}
		}
	}

	private enum FilterMode
	{
		Single,
		Enumerable
	}

	private enum MemberType
	{
		Fields,
		Properties,
	}
	
	static void FilterMemberInfos<T>(Type type, FilterMode filterMode, IEnumerable<MemberInfo> members, ref HashSet<MemberInfo> result)
		where T : class
	{
		switch (filterMode)
		{
			case FilterMode.Single:
				foreach (var member in members)
				{
					Type memberType = ReflectionHelper.GetMemberType(member);
					// A member matches when its declared type is exactly T or implements T as an
					// interface; a class deriving from a class T does not match.
					if (memberType != typeof(T) &&
						!Array.Exists(memberType.GetInterfaces(), t => t == typeof(T)))
						continue;
					result.Add(member);

				}
				break;
			case FilterMode.Enumerable:
				foreach (var member in members)
				{
					Type memberType = ReflectionHelper.GetMemberType(member);
					if (memberType == null)
						continue;
					foreach (var item in memberType.GetInterfaces())
					{
						// A member is added if any IEnumerable<X> it implements has an X
						// assignable to T. When several such interfaces match, the HashSet still
						// keeps the member once.
						if (item.IsGenericType &&
							item.GetGenericTypeDefinition() == typeof(IEnumerable<>))
						{
							var genericArguments = item.GetGenericArguments();
							if (typeof(T).IsAssignableFrom(genericArguments[0]))
							{
								result.Add(member);
							}
						}
					}
				}
				break;
		}
	}

	static HashSet<MemberInfo> GetCachedMembers<T>(Type type, MemberType memberType, FilterMode filterMode, BindingFlags flags)
		where T : class
	{
		Dictionary<Type, HashSet<MemberInfo>> cacheMap;
		switch (memberType)
		{
			case MemberType.Fields:
				cacheMap = filterMode == FilterMode.Single ? fieldsCache : fieldsEnumCache;
				break;
			case MemberType.Properties:
				cacheMap = filterMode == FilterMode.Single ? propertiesCache : propertiesEnumCache;
				break;
			default:
				return null;
		}

		HashSet<MemberInfo> cache;
		var key = (type, typeof(T), memberType, filterMode, flags);
		// On a miss the empty set is stored first and then filled in place, and later calls with
		// the same key return it without reflection.
		if (membersCache.TryGetValue(key, out cache) == false)
		{
			cache = new HashSet<MemberInfo>();
			membersCache[key] = cache;
			cacheMap[type] = cache;
			switch (memberType)
			{
				case MemberType.Fields:
					{
						var fields = type.GetFields(flags);
						FilterMemberInfos<T>(type, filterMode, fields, ref cache);
					}
					break;
				case MemberType.Properties:
					{
						var properties = type.GetProperties(flags);
						FilterMemberInfos<T>(type, filterMode, properties, ref cache);
					}
					break;
			}
		}
		return cache;
	}
	
	public static T ConvertTo<T>(this object convertValue) where T : IConvertible
	{
		// Convert.ChangeType throws for values that cannot convert; for example, "abc" to int
		// gives a FormatException.
		return (T)Convert.ChangeType(convertValue, typeof(T));
	}

	public static bool IsType<T, TU>()
	{
		return typeof(T) == typeof(TU);
	}

	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;
		// Measured against realtimeSinceStartup, so it waits the full time even when
		// Time.timeScale is 0, yielding once per frame.
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}

	public static bool IsMouseMoving(float threshold)
	{
		// Reads the per-frame mouse delta axes, and either axis above threshold in absolute value
		// counts as moving.
		return Math.Abs(Input.GetAxis("Mouse X")) > threshold ||
				Math.Abs(Input.GetAxis("Mouse Y")) > threshold;
	}

	// Selects Single Item In Collection By Any Object Property.
	// Is Like Distinct " use with Class, example weapon => weapon.id "
	// Is Like DistinctBy - Return Enumearble, enumerate single first result only.
	public static IEnumerable<T> DistinctBy<T>(this IEnumerable<T> list, Func<T, object> propertySelector)
	{
		// GroupBy keeps first-appearance order and the first element of each key is kept, so ids
		// 1, 2, 1 yield the first 1 and then 2.
		return list.GroupBy(propertySelector).Select(x => x.First());
	}

	public static bool IsValidEnumName<T>(string value, bool ignoreCase = false) where T : struct
	{
		try
		{
			// Numeric strings such as "5" also parse without matching a named member. A null value
			// throws ArgumentNullException, which this catch also handles.
			Enum.Parse(typeof(T), value, ignoreCase);
			return true;
		}
		catch (ArgumentException)
		{
			Debug.Log("cannot parse " + value);
			return false;
		}
	}

	public static IEnumerable<System.Type> GetImplementingInterface<T>(bool getChildren = true, bool ignoreGeneric = true)
	{
		// First throws InvalidOperationException if no such assembly is loaded.
		Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.FullName.StartsWith("Assembly-CSharp,"));
		Type interf = typeof(T);
		if (!getChildren)
		{
			if (ignoreGeneric)
				return assembly.GetTypes().Where(t => t.IsClass && interf.IsAssignableFrom(t) && !t.IsGenericType);
			return assembly.GetTypes().Where(t => t.IsClass && interf.IsAssignableFrom(t));
		}

		// With getChildren, the result holds the strict subclasses of each implementing class,
		// plus generic implementing classes when ignoreGeneric is false. The HashSet merges a
		// class reached from several ancestors.
		var types = assembly.GetTypes().Where(t => t.IsClass && interf.IsAssignableFrom(t));
		HashSet<Type> result = new HashSet<Type>(); // Removes possible duplicates.
		foreach (var item in types)
		{
			if (!ignoreGeneric && item.IsGenericType)
			{
				result.Add(item);
			}
			foreach (var subclass in GetSubclassOf(item, true, ignoreGeneric))
			{
				result.Add(subclass);
			}
		}
		return result;
	}

	public static IEnumerable<Type> GetSubclassOf<T>(bool inheritOnly = true, bool ignoreGeneric = true)
	{
		Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.FullName.StartsWith("Assembly-CSharp,"));
		Type type = typeof(T);
		if (ignoreGeneric)
			return assembly.GetTypes().Where(t => (!inheritOnly && t == type) || (t.IsSubclassOf(type) && !t.IsGenericType));
		return assembly.GetTypes().Where(t => (!inheritOnly && t == type) || t.IsSubclassOf(type));
	}

	public static IEnumerable<Type> GetSubclassOf(Type type, bool inheritOnly = true, bool ignoreGeneric = true)
	{
		Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.FullName.StartsWith("Assembly-CSharp,"));
		if (ignoreGeneric)
			return assembly.GetTypes().Where(t => (!inheritOnly && t == type) || (t.IsSubclassOf(type) && !t.IsGenericType));
		return assembly.GetTypes().Where(t => (!inheritOnly && t == type) || t.IsSubclassOf(type));
	}
}
