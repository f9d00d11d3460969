// Stand-in for LINQ to GameObject (Unity.Linq), written for this build: hierarchy walks over
// Transform children, inactive ones included.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        /// <summary>The direct children, in sibling order.</summary>
        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            Transform t = origin.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                yield return t.GetChild(i).gameObject;
            }
        }

        /// <summary>Every object below origin (not origin itself), depth first.</summary>
        public static IEnumerable<GameObject> Descendants(this GameObject origin)
        {
            foreach (GameObject child in origin.Children().ToList())
            {
                yield return child;
                foreach (GameObject d in child.Descendants())
                {
                    yield return d;
                }
            }
        }

        /// <summary>Object.Destroy on each (gone at the end of the frame).</summary>
        public static void Destroy(this IEnumerable<GameObject> source)
        {
            foreach (GameObject go in source.ToList())
            {
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
        }
    }
}
