// Stand-in for Unity's engine: UnityEngine.Transform, RectTransform and RectTransformUtility
// (hierarchy and positions only; world position = parent position + localPosition, no rotation or scale math).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 position
        {
            get => parentT is null ? m_LocalPosition : parentT.position + m_LocalPosition;
            set => m_LocalPosition = parentT is null ? value : value - parentT.position;
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        public Transform root => parentT is null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, parentT))
                return;
            bool before = go.activeInHierarchy;
            var world = position;
            int scene = root.go.sceneHandle;
            parentT?.children.Remove(this);
            parentT = p;
            if (p is null)
                go.sceneHandle = scene;
            else
                p.children.Add(this);
            if (worldPositionStays)
                position = world;
            if (before != go.activeInHierarchy)
            {
                if (before)
                    Lifecycle.Deactivate(go);
                else
                    Lifecycle.Activate(go);
            }
        }

        /// <summary>Finds a descendant by a '/'-separated path of child names (inactive ones too).</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.go.objName == part);
                if (t is null)
                    return null;
            }
            return t;
        }

        List<Transform> Siblings => parentT?.children ?? EngineLoop.objects
            .Where(g => g.transform.parentT is null && g.sceneHandle == go.sceneHandle).Select(g => g.transform).ToList();

        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);

        /// <summary>Corners of a rect of m_SizeDelta centred on position: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // Unity also applies the pivot, anchors, rotation and scale; here only position and
            // m_SizeDelta count.
            var p = position;
            float w = m_SizeDelta.x / 2, h = m_SizeDelta.y / 2;
            corners[0] = new Vector3(p.x - w, p.y - h, p.z);
            corners[1] = new Vector3(p.x - w, p.y + h, p.z);
            corners[2] = new Vector3(p.x + w, p.y + h, p.z);
            corners[3] = new Vector3(p.x + w, p.y - h, p.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and x, y pass straight through here, while Unity projects the
        /// point through cam and passes it through only when cam is null.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}
