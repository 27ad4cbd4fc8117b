// Engine stand-in (Unity): UnityEvents, the event system that delivers the host's pointer input,
// and the UI components the game and UniRx name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) => listeners.Add(call);
        public void RemoveListener(TAction call) => listeners.Remove(call);
    }
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 a) { foreach (var l in listeners.ToList()) l(a); }
    }
    /// <summary>
    /// These two- to four-argument events have no Invoke in this stub, unlike Unity's, so their
    /// listeners are never called.
    /// </summary>
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { }
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> { }
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> { }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub, whereas Unity's event data keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public enum PointerAction { Down, Up, Click, Drag }

    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// Searches the scene on every read in this stub, unlike Unity, which returns the event
        /// system registered as current.
        /// </summary>
        public static EventSystem current => FindObjectOfType<EventSystem>();

        /// <summary>Host side: delivers a pointer action at a screen position to target, or to the
        /// nearest parent that handles it. False when a raycast filter on target refuses the point.</summary>
        public static bool Pointer(GameObject target, PointerAction action, Vector2 screenPosition)
        {
            // Only the target's own filters are asked in this stub, while Unity's graphic raycast
            // also asks the filters on its parents.
            foreach (var filter in target.GetComponents<ICanvasRaycastFilter>())
                if (!filter.IsRaycastLocationValid(screenPosition, Camera.main)) return false;
            var data = new PointerEventData(current) { position = screenPosition };
            switch (action)
            {
                case PointerAction.Down: ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler); break;
                case PointerAction.Up: ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler); break;
                case PointerAction.Drag: ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dragHandler); break;
                case PointerAction.Click:
                    ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
                    ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
                    ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
                    break;
            }
            return true;
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);

        static IEnumerable<T> Handlers<T>(GameObject target) where T : IEventSystemHandler =>
            target.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target).ToList();
            foreach (var h in handlers)
                try { functor(h, eventData); } catch (Exception e) { Debug.LogException(e); }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();
        /// <summary>Interactable unless a CanvasGroup above it says otherwise.</summary>
        public bool IsInteractable() => !CanvasGroup.Above(transform, g => !g.interactable) && interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            // No mouse-button check in this stub; Unity's button ignores clicks that are not from
            // the left button.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float current;
        public float value
        {
            get => current;
            // The range is fixed to 0..1 in this stub; Unity clamps to the slider's minValue and
            // maxValue and can round to whole numbers.
            set { value = Mathf.Clamp(value, 0f, 1f); if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field in this stub, so setting it fires no onValueChanged, unlike Unity's
        /// property.
        /// </summary>
        public bool isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    }

    public class Scrollbar : Selectable
    {
        public float value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
    }

    public class InputField : Selectable
    {
        public string text;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>(), onValueChanged = new UnityEvent<string>();
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's nine anchors.
    /// </summary>
    public enum TextAnchor { UpperLeft, MiddleCenter }
}
