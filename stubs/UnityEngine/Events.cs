// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction), UnityEngine.EventSystems (pointer
// event data and handler interfaces; nothing raycasts, the host calls the handlers) and
// UnityEngine.Serialization (FormerlySerializedAs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();

        public void Invoke()
        {
            foreach (var l in m_Listeners.ToArray())
                l();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [SerializeField] List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (var l in m_Listeners.ToArray())
                l(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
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

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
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
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) => this.oldName = oldName;

        public string oldName { get; }
    }
}
