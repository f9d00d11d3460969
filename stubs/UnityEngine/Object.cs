// Stand-in for Unity's engine: UnityEngine.Object, ScriptableObject and TextAsset (no native side),
// plus the by-name message dispatch Unity does for script callbacks.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = System.Threading.Interlocked.Increment(ref lastId);
        internal string objName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.go is object ? c.go.objName : objName;
            set
            {
                if (this is Component c && c.go is object)
                    c.go.objName = value;
                else
                    objName = value;
            }
        }

        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        // Null-equal once destroyed; otherwise identity (so two destroyed objects stay distinct in lists).
        public override bool Equals(object other) => other is null ? !this : ReferenceEquals(this, other);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static implicit operator bool(Object o) => o is object && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Destroys at the end of the frame (after delay seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t = 0f) => EngineLoop.ScheduleDestroy(obj, t);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        /// <summary>
        /// A nested object moves its whole root hierarchy here, while Unity accepts only root
        /// GameObjects and logs a warning otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go)
                go.transform.root.gameObject.sceneHandle = SceneManager.DontDestroyHandle;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var g in EngineLoop.objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                {
                    if (g is T t)
                        list.Add(t);
                    foreach (var c in g.comps)
                        if (c is T ct)
                            list.Add(ct);
                }
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    // Finds and calls script messages by name (any access, declared on the type or its bases).
    internal static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> cache = new ConcurrentDictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name) => cache.GetOrAdd((type, name), k =>
        {
            for (var t = k.Item1; t != null && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethod(k.Item2, All, null, Type.EmptyTypes, null);
                if (m != null)
                    return m;
            }
            return null;
        });

        internal static void Call(object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m != null)
                Invoke(m, target, null);
        }

        // Calls a method with 0 or 1 parameter; the argument is value, or for an animation event the
        // event parameter matching the parameter type. False when there is no such method.
        internal static bool Send(object target, string name, object value, AnimationEvent ev)
        {
            for (var t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(All))
                {
                    if (m.Name != name)
                        continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0)
                    {
                        Invoke(m, target, null);
                        return true;
                    }
                    if (ps.Length != 1)
                        continue;
                    var pt = ps[0].ParameterType;
                    var arg = ev == null ? value
                        : pt == typeof(string) ? ev.stringParameter
                        : pt == typeof(float) ? ev.floatParameter
                        : pt == typeof(int) ? ev.intParameter
                        : pt == typeof(AnimationEvent) ? ev : (object)ev.objectReferenceParameter;
                    if (arg == null || pt.IsInstanceOfType(arg))
                    {
                        Invoke(m, target, new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
                        return true;
                    }
                }
            return false;
        }

        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
