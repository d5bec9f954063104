// Stand-in for the Unity engine (Unity UI, TextMeshPro, UnityEngine.Events and EventSystems): UI components as plain state, events that call their listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners only; Invoke calls those registered when it starts.</summary>
    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveAllListeners() => m_Calls.Clear();

        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class PointerEventData
    {
        /// <summary>The object being dragged.</summary>
        public GameObject pointerDrag { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [field: SerializeField]
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        [field: SerializeField]
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        /// <summary>The Image on the same object.</summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        /// <summary>Runtime listeners; a clone starts with none.</summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        float m_MaxValue = 1f;
        [SerializeField]
        float m_Value;
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        /// <summary>
        /// Fixed at zero and read-only in this stub; Unity's Slider lets minValue be set, and the
        /// value is then clamped to the new range.
        /// </summary>
        public float minValue => 0f;

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        /// <summary>Clamped to minValue..maxValue; onValueChanged fires only when it changes.</summary>
        public float value
        {
            get => m_Value;
            set => Set(value);
        }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, minValue, m_MaxValue);
            if (m_Value == clamped)
            {
                return;
            }
            m_Value = clamped;
            onValueChanged.Invoke(clamped);
        }

        public class SliderEvent : UnityEvent<float>
        {
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [field: UnityEngine.SerializeField]
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.SceneManagement
{
    // The game imports this namespace but calls nothing in it.
    internal static class Placeholder
    {
    }
}
