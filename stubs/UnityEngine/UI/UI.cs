// Stand-in for Unity's UnityEngine.UI (uGUI, no drawing): Graphic, Image, Text, Selectable, Button, Dropdown.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>interactable, and no CanvasGroup above (or here) forbids interaction.</summary>
        public bool IsInteractable()
        {
            for (var t = transform; t is object; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (!g.interactable)
                        return false;
            return interactable;
        }
    }

    /// <summary>A click (OnPointerClick) on an active, interactable button invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Setting a different value raises onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (m_Value == value)
                    return;
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }

    }
}
