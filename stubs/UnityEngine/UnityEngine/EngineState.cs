// Stand-in for the Unity engine: the engine's internal object registry, component lifecycle, messages, Destroy and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineState
    {
        private sealed class MessageTable
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo FixedUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
            public MethodInfo OnApplicationQuit;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Time;
            public float Rate;
            public bool Cancelled;
        }

        private const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<WeakReference<Object>> s_Others = new List<WeakReference<Object>>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> s_DelayedDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static int s_DeadGameObjects;
        private static int s_OthersCompactAt = 256;

        internal static void RegisterObject(Object o)
        {
            if (o is GameObject || o is Component)
            {
                return;
            }
            s_Others.Add(new WeakReference<Object>(o));
            if (s_Others.Count >= s_OthersCompactAt)
            {
                s_Others.RemoveAll(w => !w.TryGetTarget(out Object t) || t.m_Destroyed);
                s_OthersCompactAt = Math.Max(256, s_Others.Count * 2);
            }
        }

        internal static void RegisterGameObject(GameObject go) => s_GameObjects.Add(go);

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            if (s_DeadGameObjects > 64 && s_DeadGameObjects > s_GameObjects.Count / 2)
            {
                s_GameObjects.RemoveAll(g => g.m_Destroyed);
                s_DeadGameObjects = 0;
            }
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> LiveOthers()
        {
            foreach (WeakReference<Object> w in s_Others.ToArray())
            {
                if (w.TryGetTarget(out Object o) && !o.m_Destroyed)
                {
                    yield return o;
                }
            }
        }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed)
                {
                    yield return mb;
                }
            }
        }

        internal static Component CreateComponent(Type type, GameObject go)
        {
            Component component;
            Component.s_Constructing = go;
            try
            {
                component = (Component)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            finally
            {
                Component.s_Constructing = null;
            }
            component.m_GameObject = go;
            go.m_Components.Add(component);
            if (component is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
            }
            return component;
        }

        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            if (old.GetType() == type || !old.GetType().IsAssignableFrom(type))
            {
                return old.GetType() == type ? old : null;
            }
            var t = (Transform)CreateComponent(type, go);
            go.m_Components.Remove(t);
            go.m_Components[go.m_Components.IndexOf(old)] = t;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = t;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            go.m_Transform = t;
            return t;
        }

        internal static List<Transform> RootSiblings(Transform t)
        {
            var roots = new List<Transform>();
            int scene = t.m_GameObject.m_SceneHandle;
            foreach (GameObject go in LiveGameObjects())
            {
                if (go.m_Transform.m_Parent == null && go.m_SceneHandle == scene)
                {
                    roots.Add(go.m_Transform);
                }
            }
            return roots;
        }

        internal static List<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            var results = new List<Component>();
            CollectInChildren(go, type, includeInactive, results);
            return results;
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> results)
        {
            if (!includeInactive && !go.m_ActiveInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    results.Add(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectInChildren(child.m_GameObject, type, includeInactive, results);
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            bool sceneType = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            if (sceneType)
            {
                foreach (GameObject go in LiveGameObjects())
                {
                    if (!includeInactive && !go.m_ActiveInHierarchy)
                    {
                        continue;
                    }
                    if (type.IsInstanceOfType(go))
                    {
                        yield return go;
                    }
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c))
                        {
                            yield return c;
                        }
                    }
                }
            }
            if (type == typeof(Object) || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                foreach (Object o in LiveOthers())
                {
                    if (type.IsInstanceOfType(o))
                    {
                        yield return o;
                    }
                }
            }
        }

        private static MessageTable Table(Type type)
        {
            if (!s_Tables.TryGetValue(type, out MessageTable table))
            {
                table = new MessageTable
                {
                    Awake = FindMessage(type, "Awake"),
                    OnEnable = FindMessage(type, "OnEnable"),
                    Start = FindMessage(type, "Start"),
                    Update = FindMessage(type, "Update"),
                    LateUpdate = FindMessage(type, "LateUpdate"),
                    FixedUpdate = FindMessage(type, "FixedUpdate"),
                    OnDisable = FindMessage(type, "OnDisable"),
                    OnDestroy = FindMessage(type, "OnDestroy"),
                    OnApplicationQuit = FindMessage(type, "OnApplicationQuit")
                };
                s_Tables[type] = table;
            }
            return table;
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, DeclaredInstance, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition)
                {
                    return m;
                }
            }
            return null;
        }

        private static void Send(Object target, MethodInfo method)
        {
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return;
            }
            // Any message method that returns an IEnumerator is started as a coroutine here,
            // including Update. Unity runs Start this way but rejects an Update written as a
            // coroutine.
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject != null && mb.m_GameObject.m_ActiveInHierarchy)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static void SendAwakeAndEnable(ScriptableObject so)
        {
            MessageTable table = Table(so.GetType());
            Send(so, table.Awake);
            if (!so.m_Destroyed)
            {
                so.m_Enabled = true;
                Send(so, table.OnEnable);
            }
        }

        internal static void RefreshActive(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            Transform parent = go.m_Transform.m_Parent;
            bool now = go.m_ActiveSelf && !go.m_Constructing && (parent == null || parent.m_GameObject.m_ActiveInHierarchy);
            if (now == go.m_ActiveInHierarchy)
            {
                return;
            }
            go.m_ActiveInHierarchy = now;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.m_ActiveInHierarchy != now)
                {
                    break;
                }
                if (now)
                {
                    ActivateComponent(c);
                }
                else
                {
                    DeactivateComponent(c, true);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                RefreshActive(child.m_GameObject);
            }
        }

        internal static void ActivateComponent(Component c)
        {
            if (c.m_Destroyed || !(c is MonoBehaviour mb))
            {
                return;
            }
            MessageTable table = Table(mb.GetType());
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, table.Awake);
                if (mb.m_Destroyed || !mb.m_GameObject.m_ActiveInHierarchy)
                {
                    return;
                }
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Send(mb, table.OnEnable);
            }
            if (mb.m_Enabled && !mb.m_Started && !mb.m_StartPending && !mb.m_Destroyed)
            {
                mb.m_StartPending = true;
                s_PendingStart.Add(mb);
            }
        }

        private static void DeactivateComponent(Component c, bool gameObjectDeactivated)
        {
            if (!(c is MonoBehaviour mb))
            {
                return;
            }
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Send(mb, Table(mb.GetType()).OnDisable);
            }
            if (gameObjectDeactivated)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.m_ActiveInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled)
            {
                ActivateComponent(mb);
            }
            else
            {
                DeactivateComponent(mb, false);
            }
        }

        internal static void RunStarts()
        {
            for (int guard = 0; s_PendingStart.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in pending)
                {
                    mb.m_StartPending = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    mb.m_Started = true;
                    Send(mb, Table(mb.GetType()).Start);
                }
            }
        }

        internal enum Phase
        {
            FixedUpdate,
            Update,
            LateUpdate
        }

        internal static void RunPhase(Phase phase)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || mb.m_GameObject == null || !mb.m_GameObject.m_ActiveInHierarchy)
                {
                    continue;
                }
                MessageTable table = Table(mb.GetType());
                Send(mb, phase == Phase.Update ? table.Update : phase == Phase.LateUpdate ? table.LateUpdate : table.FixedUpdate);
            }
        }

        internal static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Awoken)
                {
                    Send(mb, Table(mb.GetType()).OnApplicationQuit);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            if (t > 0f)
            {
                s_DelayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            }
            else if (!obj.m_DestroyPending)
            {
                obj.m_DestroyPending = true;
                s_PendingDestroy.Add(obj);
            }
        }

        internal static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, double> entry in s_DelayedDestroy.ToArray())
            {
                if (Time.s_Time + Time.Epsilon >= entry.Value)
                {
                    s_DelayedDestroy.Remove(entry);
                    ScheduleDestroy(entry.Key, 0f);
                }
            }
            for (int guard = 0; s_PendingDestroy.Count > 0 && guard < 100; guard++)
            {
                Object[] pending = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in pending)
                {
                    DestroyNow(o);
                }
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            obj.m_DestroyPending = false;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + t.name + "' instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        DeactivateComponent(mb, false);
                        if (mb.m_Awoken && !mb.m_Destroyed)
                        {
                            Send(mb, Table(mb.GetType()).OnDestroy);
                        }
                    }
                    MarkDestroyed(c);
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    MessageTable table = Table(so.GetType());
                    if (so.m_Enabled)
                    {
                        so.m_Enabled = false;
                        Send(so, table.OnDisable);
                    }
                    Send(so, table.OnDestroy);
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            CollectHierarchy(go, all);
            foreach (GameObject g in all)
            {
                if (g.m_ActiveInHierarchy)
                {
                    g.m_ActiveInHierarchy = false;
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        DeactivateComponent(c, true);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        Send(mb, Table(mb.GetType()).OnDestroy);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MarkDestroyed(c);
                }
                if (!g.m_Destroyed)
                {
                    g.m_Destroyed = true;
                    s_DeadGameObjects++;
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectHierarchy(child.m_GameObject, all);
            }
        }

        private static void MarkDestroyed(Object o)
        {
            o.m_Destroyed = true;
            if (o is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
                mb.m_StartPending = false;
            }
        }

        internal static void DestroyScene(int sceneHandle)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_SceneHandle == sceneHandle)
                {
                    DestroyNow(go);
                }
            }
        }

        private static MethodInfo[] Methods(Type type, string name)
        {
            if (!s_Methods.TryGetValue((type, name), out MethodInfo[] methods))
            {
                var found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !found.Exists(f => f.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            found.Add(m);
                        }
                    }
                }
                methods = found.ToArray();
                s_Methods[(type, name)] = methods;
            }
            return methods;
        }

        internal static object CallMethod(Object target, string name, object value, bool returnRoutine, out bool found)
        {
            MethodInfo chosen = null;
            object[] args = null;
            foreach (MethodInfo m in Methods(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    chosen = m;
                    args = new[] { value };
                    break;
                }
                if (ps.Length == 0 && chosen == null)
                {
                    chosen = m;
                }
            }
            found = chosen != null;
            if (chosen == null)
            {
                return null;
            }
            object result;
            try
            {
                result = chosen.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
            if (!returnRoutine && result is IEnumerator routine && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
            return result;
        }

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed)
                {
                    CallMethod(c, methodName, value, false, out bool found);
                    received |= found;
                }
            }
            return received;
        }

        internal static bool BroadcastQuiet(GameObject go, string methodName, object value)
        {
            bool received = SendMessageTo(go, methodName, value);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveInHierarchy)
                {
                    received |= BroadcastQuiet(child.m_GameObject, methodName, value);
                }
            }
            return received;
        }

        internal static void CheckReceiver(bool received, string methodName, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.s_Time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (e.Target == (object)target && (method == null || e.Method == method))
                {
                    e.Cancelled = true;
                }
            }
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled)
                {
                    continue;
                }
                if (e.Target.m_Destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (Time.s_Time + Time.Epsilon < e.Time)
                {
                    continue;
                }
                if (e.Rate > 0f)
                {
                    e.Time += e.Rate;
                }
                else
                {
                    e.Cancelled = true;
                }
                if (e.Target.m_GameObject != null && e.Target.m_GameObject.m_ActiveInHierarchy)
                {
                    CallMethod(e.Target, e.Method, null, false, out bool _);
                }
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        internal static void ResetAll()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                try
                {
                    DestroyNow(go);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (Coroutine c in Coroutine.s_All.ToArray())
            {
                c.m_Done = true;
            }
            Coroutine.s_All.Clear();
            foreach (GameObject go in s_GameObjects)
            {
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        mb.m_Coroutines.Clear();
                    }
                }
                go.m_Destroyed = true;
            }
            foreach (WeakReference<Object> w in s_Others)
            {
                if (w.TryGetTarget(out Object o))
                {
                    o.m_Destroyed = true;
                }
            }
            s_GameObjects.Clear();
            s_Others.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_DelayedDestroy.Clear();
            s_Invokes.Clear();
            s_DeadGameObjects = 0;
        }
    }
}
