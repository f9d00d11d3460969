// Stand-in for Unity's engine: the copy behind UnityEngine.Object.Instantiate. New instances come from
// constructors; only serialized fields are copied (public or [SerializeField], not static, readonly or
// [NonSerialized]); lists, arrays, dictionaries and [Serializable] classes deeply; Object references
// inside the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                var copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = Tree(src, map);
            foreach (var kv in map)
                if (kv.Key is Component c)
                    CopyFields(c, kv.Value, map, 0);
            root.objName = src.objName + "(Clone)";
            if (parent is object)
            {
                root.transform.parentT = parent;
                parent.children.Add(root.transform);
            }
            if (root.activeInHierarchy)
                Lifecycle.Activate(root);
            return map[original];
        }

        static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.objName, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            g.activeSelfField = src.activeSelfField;
            g.tag = src.tag;
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.comps)
                if (!(c is Transform))
                {
                    var n = (Component)Create(c.GetType());
                    g.AddRaw(n);
                    map[c] = n;
                }
            foreach (var ch in src.transform.children)
            {
                var cg = Tree(ch.go, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static object Create(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>The fields Unity would serialize on t and its bases.</summary>
        internal static FieldInfo[] Fields(Type type) => fieldCache.GetOrAdd(type, t =>
        {
            var list = new List<FieldInfo>();
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Kept(f.FieldType))
                        list.Add(f);
            return list.ToArray();
        });

        /// <summary>
        /// Delegate and dictionary fields count as serialized here, so a clone shares the source's
        /// delegates and gets a deep copy of its dictionaries; Unity serializes neither, so its
        /// clone keeps those fields' initial values.
        /// </summary>
        static bool Kept(Type t) =>
            t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
            || (!t.IsInterface && (typeof(IList).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)))
            || (!t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
            {
                var v = Copy(f.GetValue(src), map, depth);
                if (v != Skip)
                    f.SetValue(dst, v);
            }
        }

        static object Item(object x, Dictionary<Object, Object> map, int depth)
        {
            var c = Copy(x, map, depth + 1);
            return c == Skip ? x : c;
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is null)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate)
                return v;
            if (depth > 10)
                return Skip;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    na.SetValue(Item(a.GetValue(i), map, depth), i);
                return na;
            }
            if (v is IDictionary d)
            {
                var nd = (IDictionary)Create(t);
                foreach (DictionaryEntry e in d)
                    nd[Item(e.Key, map, depth)] = Item(e.Value, map, depth);
                return nd;
            }
            if (v is IList l)
            {
                var nl = (IList)Create(t);
                foreach (var x in l)
                    nl.Add(Item(x, map, depth));
                return nl;
            }
            if (!Kept(t))
                return Skip;
            var n = Create(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
