// Stand-in for Unity's UI state (UnityEngine.UI, CanvasGroup, Canvas) and the event types the
// scripts implement (UnityEngine.EventSystems, UnityEngine.Events). Nothing is drawn: these hold
// what would be shown, and the host delivers clicks and drags to them.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public bool raycastTarget = true;
        [SerializeField] Color colorField = Color.white;
        public virtual Color color { get => colorField; set => colorField = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public sealed class CanvasScaler : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only this button's own interactable flag and active state are checked. Unity also
            // refuses the click when a parent CanvasGroup is not interactable, and for any mouse
            // button but the left.
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public sealed class Scrollbar : Behaviour
    {
        public float value;
        public float size = 0.2f;
    }

    /// <summary>
    /// A drag moves the content and sets the velocity from the movement (smoothed as Unity does);
    /// after release the content coasts on, slowing by the deceleration rate each second. The
    /// content stays within its bounds: it may move by its size less the scroll view's size.
    /// </summary>
    public sealed class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public Vector2 velocity;
        [NonSerialized] bool dragging;
        [NonSerialized] Vector2 dragMoved;

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
            velocity = Vector2.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 d = new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
            dragMoved += d;
            if (content != null) Move(d);
        }

        public void OnEndDrag(PointerEventData eventData) => dragging = false;

        void Move(Vector2 d)
        {
            Vector2 range = content.sizeDelta - ((RectTransform)transform).sizeDelta;
            Vector2 p = content.anchoredPosition + d;
            // The content stops hard at its bounds, as with Unity's Clamped movement type; Unity's
            // default, Elastic, lets it overshoot and spring back.
            Vector2 clamped = new Vector2(Mathf.Clamp(p.x, Math.Min(0, -range.x), 0), Mathf.Clamp(p.y, 0, Math.Max(0, range.y)));
            if (clamped.x != p.x) velocity.x = 0;
            if (clamped.y != p.y) velocity.y = 0;
            content.anchoredPosition = clamped;
        }

        void LateUpdate()
        {
            // A fixed 1/60 s step is used here; Unity's ScrollRect uses the real unscaled frame
            // time.
            float dt = Time.FrameStep;
            if (content == null) return;
            if (dragging)
            {
                velocity = velocity + (dragMoved / dt - velocity) * Mathf.Clamp01(dt * 10);
                dragMoved = Vector2.zero;
                return;
            }
            if (!inertia) return;
            velocity *= Mathf.Pow(decelerationRate, dt);
            if (Mathf.Abs(velocity.x) < 1 && Mathf.Abs(velocity.y) < 1) velocity = Vector2.zero;
            Move(velocity * dt);
        }
    }
}
