// Stand-in for Zenject's DiContainer (bindings, resolving, injection, prefab instantiation), written for this build.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, MemberInfo[]> InjectMembers = new ConcurrentDictionary<Type, MemberInfo[]>();

        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();
        private readonly HashSet<Type> _constructing = new HashSet<Type>();

        public DiContainer(DiContainer parent = null)
        {
            Parent = parent;
        }

        public DiContainer Parent { get; }

        /// <summary>Where FromComponentInHierarchy looks; null means the active scene's roots.</summary>
        internal List<GameObject> SearchRoots { get; set; }

        public BindingBuilder Bind<T>()
        {
            return Add(typeof(T), typeof(T));
        }

        public BindingBuilder BindInterfacesAndSelfTo<T>()
        {
            return Add(typeof(T), new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).ToArray());
        }

        private BindingBuilder Add(Type concrete, params Type[] contracts)
        {
            var b = new Binding { Concrete = concrete };
            b.Contracts.AddRange(contracts);
            _bindings.Add(b);
            return new BindingBuilder(b);
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if (TryGet(type, out object value))
            {
                return value;
            }
            throw new ZenjectException($"Unable to resolve '{type}': no binding");
        }

        private bool TryGet(Type type, out object value)
        {
            value = null;
            if (type == typeof(DiContainer))
            {
                value = this;
                return true;
            }
            for (DiContainer c = this; c != null; c = c.Parent)
            {
                // The first binding that lists the contract wins, searching this container before
                // its parents; Zenject's Resolve throws instead when several bindings in one
                // container match.
                Binding b = c._bindings.FirstOrDefault(x => x.Contracts.Contains(type));
                if (b != null)
                {
                    value = c.Produce(b);
                    return true;
                }
            }
            return false;
        }

        private object Produce(Binding b)
        {
            if (b.Single && _singles.TryGetValue(b.Concrete, out object single))
            {
                return single;
            }
            if (b.FromHierarchy)
            {
                object found = FindInHierarchy(b.Concrete);
                if (b.Single)
                {
                    _singles[b.Concrete] = found;
                }
                return found;
            }
            object made = Construct(b.Concrete, b.Args);
            if (b.Single)
            {
                // Stored before member injection so [Inject] cycles between singletons resolve.
                _singles[b.Concrete] = made;
            }
            Inject(made);
            return made;
        }

        private Component FindInHierarchy(Type type)
        {
            IEnumerable<GameObject> roots = SearchRoots ?? (IEnumerable<GameObject>)SceneManager.GetActiveScene().GetRootGameObjects();
            foreach (GameObject root in roots)
            {
                if (root == null)
                {
                    continue;
                }
                Component c = root.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType);
                if (c != null)
                {
                    return c;
                }
            }
            throw new ZenjectException($"Unable to resolve '{type}': no such component in the scene hierarchy");
        }

        private object Construct(Type type, List<KeyValuePair<Type, object>> args)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new ZenjectException($"Unable to create '{type}': abstract type or interface");
            }
            ConstructorInfo[] ctors = type.GetConstructors();
            if (ctors.Length == 0)
            {
                ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            }
            ConstructorInfo ctor = ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
            {
                return Activator.CreateInstance(type);
            }
            if (!_constructing.Add(type))
            {
                throw new ZenjectException($"Circular constructor dependency on '{type}'");
            }
            try
            {
                var unused = new List<KeyValuePair<Type, object>>(args);
                ParameterInfo[] ps = ctor.GetParameters();
                var values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    Type pt = ps[i].ParameterType;
                    int at = unused.FindIndex(a => pt.IsAssignableFrom(a.Key) || pt.IsInstanceOfType(a.Value));
                    if (at >= 0)
                    {
                        values[i] = unused[at].Value;
                        unused.RemoveAt(at);
                    }
                    else if (TryGet(pt, out object v))
                    {
                        values[i] = v;
                    }
                    else if (ps[i].HasDefaultValue)
                    {
                        values[i] = ps[i].DefaultValue;
                    }
                    else
                    {
                        throw new ZenjectException($"Unable to resolve '{pt}' for parameter '{ps[i].Name}' of '{type}'");
                    }
                }
                if (unused.Count > 0)
                {
                    throw new ZenjectException($"Argument of type '{unused[0].Key}' not used by a constructor of '{type}'");
                }
                try
                {
                    return ctor.Invoke(values);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                _constructing.Remove(type);
            }
        }

        /// <summary>
        /// Fills the [Inject] fields and properties of an object (base classes' private ones too);
        /// a GameObject has every MonoBehaviour of its hierarchy injected, inactive ones included.
        /// </summary>
        public void Inject(object target)
        {
            if (target is GameObject go)
            {
                foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Inject(mb);
                }
                return;
            }
            if (target == null)
            {
                return;
            }
            foreach (MemberInfo m in InjectMembers.GetOrAdd(target.GetType(), FindInjectMembers))
            {
                var field = m as FieldInfo;
                Type type = field != null ? field.FieldType : ((PropertyInfo)m).PropertyType;
                // A List<T> member needs a binding of its own here, while Zenject fills such
                // members with every instance bound to T.
                if (!TryGet(type, out object value))
                {
                    throw new ZenjectException($"Unable to resolve '{type}' for '{m.Name}' of '{target.GetType()}'");
                }
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    ((PropertyInfo)m).SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Only fields and properties are gathered; Zenject also calls methods marked [Inject].
        /// </summary>
        private static MemberInfo[] FindInjectMembers(Type type)
        {
            var list = new List<MemberInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                list.AddRange(t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute), true)));
                list.AddRange(t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute), true) && p.SetMethod != null));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Copies a prefab (a GameObject or a component's GameObject) under parent and injects the whole
        /// copy before it becomes active, so its Awake/OnEnable see the injected members.
        /// </summary>
        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parent)
        {
            GameObject source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (source == null)
            {
                throw new ZenjectException("InstantiatePrefab needs a GameObject or component prefab");
            }
            bool wasActive = source.activeSelf;
            GameObject copy;
            source.SetActive(false);
            try
            {
                copy = UnityEngine.Object.Instantiate(source, parent);
                Inject(copy);
            }
            finally
            {
                source.SetActive(wasActive);
            }
            copy.SetActive(wasActive);
            return copy;
        }

        /// <summary>
        /// Creates every NonLazy and every IInitializable binding of this container in binding order;
        /// returns the IInitializables (each instance once) for the context to initialize.
        /// </summary>
        internal List<IInitializable> ResolveRoots()
        {
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var result = new List<IInitializable>();
            foreach (Binding b in _bindings.ToList())
            {
                bool init = b.Contracts.Contains(typeof(IInitializable));
                if (!b.NonLazy && !init)
                {
                    continue;
                }
                object o = Produce(b);
                if (init && o is IInitializable i && seen.Add(o))
                {
                    result.Add(i);
                }
            }
            return result;
        }
    }
}
