// Stand-in for Unity's UI, event and event-system modules (UnityEngine.UI, .Events, .EventSystems).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Only AddListener and Invoke exist here. Unity's UnityEvent also offers RemoveListener and
    /// RemoveAllListeners, and the generic one below lacks RemoveAllListeners.
    /// </summary>
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }

        // The player drags and scrolls only over the 3D view, never over a control.
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

        public class ButtonClickedEvent : UnityEvent { }
    }

    // Holds its value within min and max, and tells its listeners only of a change.
    public class Slider : Selectable
    {
        /// <summary>
        /// There is no wholeNumbers option here, so values are never rounded as Unity's Slider can
        /// round them.
        /// </summary>
        float min, max = 1f, current;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float minValue { get => min; set { min = value; Set(current, true); } }
        public float maxValue { get => max; set { max = value; Set(current, true); } }
        public float value { get => current; set => Set(value, true); }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool notify)
        {
            input = Mathf.Clamp(input, min, max);
            if (input == current) return;
            current = input;
            if (notify) onValueChanged.Invoke(current);
        }

        public class SliderEvent : UnityEvent<float> { }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
