// Stand-in for Unity's engine: UnityEngine.GameObject, Component, Behaviour, MonoBehaviour and the
// script lifecycle (Awake, OnEnable, OnDisable, OnDestroy; Start and Update run in EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfField = true;
        internal int sceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            objName = name;
            sceneHandle = SceneManager.GetActiveScene().handle;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            AddRaw(transform);
            EngineLoop.objects.Add(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        public Transform transform { get; }
        /// <summary>
        /// Any string is accepted as a tag, where Unity rejects a tag that is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parentT is null
            ? sceneHandle != SceneManager.AssetHandle : transform.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
                return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            if (before != activeInHierarchy)
            {
                if (value)
                    Lifecycle.Activate(this);
                else
                    Lifecycle.Deactivate(this);
            }
        }

        /// <summary>
        /// Only an exact name matches, so a path such as "Parent/Child" finds nothing here, unlike
        /// Unity's Find, which follows it down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineLoop.objects.FirstOrDefault(g => !g.destroyed && g.objName == name && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // [DisallowMultipleComponent] is not checked, so a second component of the same type
            // is added, where Unity refuses it.
            var c = (Component)Activator.CreateInstance(type, true);
            AddRaw(c);
            if (activeInHierarchy)
                Lifecycle.Activate(c);
            return c;
        }

        internal void AddRaw(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is Behaviour b)
                EngineLoop.behaviours.Add(b);
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps)
                if (c is T t)
                    return t;
            return default;
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => comps.Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.ToArray();
        }

        // The object asked is searched even while its hierarchy is inactive; below it, inactive children are skipped.
        static void Collect<T>(GameObject g, bool inactive, List<T> list, bool top = false)
        {
            if (!inactive && !top && !g.activeSelf)
                return;
            list.AddRange(g.comps.OfType<T>());
            foreach (var ch in g.transform.children)
                Collect(ch.go, inactive, list);
        }

        /// <summary>Calls the named method (0 or 1 parameter, any access) on every MonoBehaviour here.</summary>
        public void SendMessage(string methodName, object value = null) => Send(methodName, value, null);

        internal void Send(string methodName, object value, AnimationEvent ev)
        {
            if (!activeInHierarchy)
                return;
            bool any = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    any |= Messages.Send(c, methodName, value, ev);
            if (!any)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledCalled, started;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag
        {
            get => go?.tag;
            set => go.tag = value;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (go is object && awoken && go.activeInHierarchy)
                {
                    if (value)
                        Lifecycle.Enable(this);
                    else
                        Lifecycle.Disable(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && go is object && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go is null || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return EngineLoop.Start(routine, this);
        }

        public static void print(object message) => Debug.Log(message);
    }

    internal static class Lifecycle
    {
        // Awake (once) and OnEnable for a component whose object is active in hierarchy.
        internal static void Activate(Component c)
        {
            if (c.destroyed || !c.go.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !c.destroyed && c.go.activeInHierarchy)
                Enable(b);
        }

        internal static void Activate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                Activate(c);
            foreach (var ch in g.transform.children.ToArray())
                if (ch.go.activeInHierarchy)
                    Activate(ch.go);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (c is Behaviour b)
                    Disable(b);
                if (c is MonoBehaviour mb)
                    EngineLoop.StopAll(mb);
            }
            foreach (var ch in g.transform.children.ToArray())
                if (ch.go.activeSelfField)
                    Deactivate(ch.go);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.enabledCalled)
                return;
            b.enabledCalled = true;
            Messages.Call(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enabledCalled)
                return;
            b.enabledCalled = false;
            Messages.Call(b, "OnDisable");
        }

        internal static void DestroyNow(Object o)
        {
            if (!o)
                return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy)
                    Deactivate(g);
                Tear(g);
                var p = g.transform.parentT;
                if (p is object)
                    p.children.Remove(g.transform);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is Behaviour b)
                    Disable(b);
                if (c is MonoBehaviour mb)
                    EngineLoop.StopAll(mb);
                if (c.awoken)
                    Messages.Call(c, "OnDestroy");
                Forget(c);
            }
            else
                o.destroyed = true;
        }

        static void Tear(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (c is MonoBehaviour mb)
                    EngineLoop.StopAll(mb);
                if (c.awoken && !c.destroyed)
                    Messages.Call(c, "OnDestroy");
            }
            foreach (var ch in g.transform.children.ToArray())
                if (!ch.go.destroyed)
                    Tear(ch.go);
            foreach (var c in g.comps.ToArray())
                Forget(c);
            g.destroyed = true;
            EngineLoop.objects.Remove(g);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (!(c is Transform))
                c.go.comps.Remove(c);
            if (c is Behaviour b)
                EngineLoop.behaviours.Remove(b);
        }
    }
}
