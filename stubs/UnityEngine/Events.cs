// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction), UnityEngine.EventSystems (pointer
// event data and handler interfaces; nothing raycasts, the host calls the handlers) and
// UnityEngine.Serialization (imported only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Listeners added with AddListener sit in a serialized list, so Instantiate copies them
        /// into the clone; Unity does not serialize runtime listeners.
        /// </summary>
        [SerializeField] List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);

        public void Invoke()
        {
            foreach (var l in m_Listeners.ToArray())
                l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
    }
}
