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
    }

    public class Text : Graphic
    {
        public string text = "";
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

        /// <summary>
        /// eventData is ignored here, so any pointer button clicks, unlike Unity's Button, which
        /// reacts to the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Dropdown : Selectable
    {
        [SerializeField] int m_Value;

        public int value
        {
            get => m_Value;
            // Stores any int with no clamping or onValueChanged, unlike Unity's Dropdown.
            set => m_Value = value;
        }
    }
}
