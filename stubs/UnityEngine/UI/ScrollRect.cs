// Stand-in for UnityEngine.UI.ScrollRect: drags move the content along the enabled axes within the room
// it has beyond the viewport (none when no layout sized them); normalized positions map onto that room.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        /// <summary>The visible rect; this object's own when unset.</summary>
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        /// <summary>The content's units a second in the current drag; there is no inertia, so 0 when not dragging.</summary>
        public Vector2 velocity { get; set; }

        private Vector2 mNormalized = new Vector2(0f, 1f);
        private Vector2 mLastDrag;
        private bool mDragging;

        /// <summary>Setting it places the content and fires onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get { return mNormalized; }
            set { Set(value, true, true); }
        }

        public float verticalNormalizedPosition
        {
            get { return mNormalized.y; }
            set { Set(new Vector2(mNormalized.x, value), false, true); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            mDragging = true;
            mLastDrag = eventData.position;
            velocity = Vector2.zero;
        }

        /// <summary>Moves the content by the pointer's movement, within its room, and fires onValueChanged.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!mDragging || content == null) return;
            Vector2 d = eventData.position - mLastDrag;
            mLastDrag = eventData.position;
            if (!horizontal) d.x = 0;
            if (!vertical) d.y = 0;
            Vector2 room = Room(), p = content.anchoredPosition, n = mNormalized;
            if (room.x > 0) n.x = Mathf.Clamp01(-(p.x + d.x) / room.x);
            if (room.y > 0) n.y = Mathf.Clamp01(1f - (p.y + d.y) / room.y);
            Set(n, horizontal, vertical);
            velocity = Time.deltaTime > 0 ? (content.anchoredPosition - p) * (1f / Time.deltaTime) : Vector2.zero;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            mDragging = false;
            velocity = Vector2.zero;
        }

        /// <summary>Places the content on the chosen axes that have room; top-left is (0, 1).</summary>
        private void Set(Vector2 value, bool x, bool y)
        {
            mNormalized = value;
            if (content != null)
            {
                Vector2 room = Room(), p = content.anchoredPosition;
                if (x && room.x > 0) p.x = -value.x * room.x;
                if (y && room.y > 0) p.y = (1f - value.y) * room.y;
                content.anchoredPosition = p;
            }
            onValueChanged.Invoke(value);
        }

        private Vector2 Room()
        {
            RectTransform view = viewport != null ? viewport : GetComponent<RectTransform>();
            return view == null ? Vector2.zero : content.sizeDelta - view.sizeDelta;
        }
    }
}
