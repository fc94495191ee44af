// Stand-in for Unity's ScrollRect (UnityEngine.UI): own code, written from the game's calls. The content moves inside
// the viewport under drag events, with inertia and an elastic or clamped edge in LateUpdate. Positions are
// in the viewport's local space, and the content is taken to sit in that space (a child of the viewport).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_content;
        [SerializeField] RectTransform m_viewport;
        [SerializeField] bool m_horizontal = true;
        [SerializeField] bool m_vertical = true;
        /// <summary>
        /// Unity's ScrollRect exposes movementType, elasticity, inertia, decelerationRate, viewport
        /// and velocity as public properties; here they are only serialized fields, with no
        /// property to set them from code.
        /// </summary>
        [SerializeField] MovementType m_movementType = MovementType.Elastic;
        [SerializeField] float m_elasticity = 0.1f;
        [SerializeField] bool m_inertia = true;
        [SerializeField] float m_decelerationRate = 0.135f;
        [SerializeField] ScrollRectEvent m_onValueChanged = new ScrollRectEvent();

        Vector2 m_velocity;
        bool m_dragging;
        Vector2 m_pointerStart, m_contentStart, m_lastFramePosition;
        // What the last onValueChanged saw: content position and size, view size.
        bool m_seen;
        Vector2 m_seenPosition, m_seenContentSize, m_seenViewSize;

        public RectTransform content { get => m_content; set => m_content = value; }
        public bool horizontal { get => m_horizontal; set => m_horizontal = value; }
        public bool vertical { get => m_vertical; set => m_vertical = value; }
        public ScrollRectEvent onValueChanged { get => m_onValueChanged ?? (m_onValueChanged = new ScrollRectEvent()); set => m_onValueChanged = value; }

        /// <summary>The visible area: the viewport, else this object's own rect.</summary>
        protected RectTransform viewRect => m_viewport != null ? m_viewport : transform as RectTransform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        /// <summary>0 = content's left edge in view, 1 = its right edge.</summary>
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        /// <summary>0 = content's bottom edge in view, 1 = its top edge.</summary>
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        public void StopMovement() { m_velocity = Vector2.zero; }

        // ---- bounds, in the view's local space ----

        Bounds ViewBounds()
        {
            Rect r = viewRect.rect;
            return new Bounds(r.center, r.size);
        }

        /// <summary>The content's corners in view space; an axis smaller than the view counts as the view's size, about the pivot.</summary>
        Bounds ContentBounds()
        {
            if (m_content == null) return new Bounds();
            var corners = new Vector3[4];
            m_content.GetWorldCorners(corners);
            var view = viewRect;
            Vector3 min = view.InverseTransformPoint(corners[0]), max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector3 p = view.InverseTransformPoint(corners[i]);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            var b = new Bounds((min + max) * 0.5f, max - min);
            Vector3 size = b.size, center = b.center, viewSize = ViewBounds().size;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = viewSize[axis] - size[axis];
                if (excess <= 0f) continue;
                center[axis] -= excess * (m_content.pivot[axis] - 0.5f);
                size[axis] = viewSize[axis];
            }
            return new Bounds(center, size);
        }

        float GetNormalizedPosition(int axis)
        {
            Bounds c = ContentBounds(), v = ViewBounds();
            float hidden = c.size[axis] - v.size[axis];
            if (hidden <= 0f) return v.min[axis] > c.min[axis] ? 1f : 0f;
            return (v.min[axis] - c.min[axis]) / hidden;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_content == null) return;
            Bounds c = ContentBounds(), v = ViewBounds();
            float hidden = c.size[axis] - v.size[axis];
            float wantedMin = v.min[axis] - value * hidden;
            float move = wantedMin - c.min[axis];
            if (Math.Abs(move) <= 0.01f) return;
            Vector2 pos = m_content.anchoredPosition;
            pos[axis] += move;
            m_content.anchoredPosition = pos;
            m_velocity[axis] = 0f;
            // This raises onValueChanged at once, inside the setter. Unity's ScrollRect moves the
            // content here but raises the event only later, from LateUpdate, when it sees that the
            // position or bounds changed.
            RaiseValueChanged();
        }

        /// <summary>How far the content, moved by delta, must move back to cover the view (zero if unrestricted).</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_movementType == MovementType.Unrestricted || m_content == null) return offset;
            Bounds c = ContentBounds(), v = ViewBounds();
            Vector2 min = (Vector2)c.min + delta, max = (Vector2)c.max + delta;
            if (m_horizontal)
            {
                if (min.x > v.min.x) offset.x = v.min.x - min.x;
                else if (max.x < v.max.x) offset.x = v.max.x - max.x;
            }
            if (m_vertical)
            {
                if (max.y < v.max.y) offset.y = v.max.y - max.y;
                else if (min.y > v.min.y) offset.y = v.min.y - min.y;
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize) =>
            (1f - 1f / (Math.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Math.Sign(overStretching);

        /// <summary>Moves the content along the enabled axes.</summary>
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (m_content == null) return;
            Vector2 current = m_content.anchoredPosition;
            if (!m_horizontal) position.x = current.x;
            if (!m_vertical) position.y = current.y;
            if (position == current) return;
            m_content.anchoredPosition = position;
            // As in SetNormalizedPosition, the event fires at once; in Unity it waits for
            // LateUpdate to notice the move.
            RaiseValueChanged();
        }

        /// <summary>Raises onValueChanged if the content moved or a size changed since it was last raised (or first seen).</summary>
        void NotifyIfChanged()
        {
            if (m_content == null) return;
            bool changed = m_seen && (m_content.anchoredPosition != m_seenPosition || m_content.sizeDelta != m_seenContentSize
                || viewRect.sizeDelta != m_seenViewSize);
            if (changed) RaiseValueChanged(); else Remember();
        }

        void RaiseValueChanged()
        {
            Remember();
            onValueChanged.Invoke(normalizedPosition);
        }

        void Remember()
        {
            m_seen = true;
            m_seenPosition = m_content.anchoredPosition;
            m_seenContentSize = m_content.sizeDelta;
            m_seenViewSize = viewRect.sizeDelta;
        }

        /// <summary>Screen movement from one point to another, in the view's local units.</summary>
        Vector2 ScreenToViewDelta(Vector2 from, Vector2 to)
        {
            // Unity's ScrollRect converts pointer positions with the event's pressEventCamera.
            // This stub ignores the event data and uses the root canvas's worldCamera, or none for
            // an overlay canvas.
            var canvas = GetComponentInParent<Canvas>();
            Camera cam = canvas != null && canvas.rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.worldCamera : null;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(to) - cam.ScreenToWorldPoint(from) : (Vector3)(to - from);
            return viewRect.InverseTransformVector(world);
        }

        // ---- pointer events ----

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // Unity's handlers ignore drags not made with the left mouse button. This stub, here
            // and in the drag handlers below, reacts to any button.
            m_velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_content == null) return;
            m_pointerStart = eventData.position;
            m_contentStart = m_content.anchoredPosition;
            m_dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_dragging || !IsActive() || m_content == null) return;
            Vector2 position = m_contentStart + ScreenToViewDelta(m_pointerStart, eventData.position);
            Vector2 offset = CalculateOffset(position - m_content.anchoredPosition);
            position += offset;
            if (m_movementType == MovementType.Elastic)
            {
                // Past the edge the content follows the pointer less and less.
                Vector2 viewSize = ViewBounds().size;
                if (offset.x != 0f) position.x -= RubberDelta(offset.x, viewSize.x);
                if (offset.y != 0f) position.y -= RubberDelta(offset.y, viewSize.y);
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_dragging = false;
        }

        // ---- frame ----

        protected override void OnEnable() { m_seen = false; NotifyIfChanged(); }
        protected override void OnDisable() { m_dragging = false; m_velocity = Vector2.zero; }

        protected virtual void LateUpdate()
        {
            if (m_content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0f) return;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_dragging && (offset != Vector2.zero || m_velocity != Vector2.zero))
            {
                Vector2 position = m_content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_movementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        // Spring back to the edge; snap once it is close.
                        float speed = m_velocity[axis];
                        float target = position[axis] + offset[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], target, ref speed, m_elasticity, Mathf.Infinity, dt);
                        if (Math.Abs(target - position[axis]) < 0.01f) { position[axis] = target; speed = 0f; }
                        m_velocity[axis] = speed;
                    }
                    else if (m_inertia)
                    {
                        m_velocity[axis] *= Mathf.Pow(m_decelerationRate, dt);
                        if (Math.Abs(m_velocity[axis]) < 1f) m_velocity[axis] = 0f;
                        position[axis] += m_velocity[axis] * dt;
                    }
                    else m_velocity[axis] = 0f;
                }
                if (m_movementType == MovementType.Clamped) position += CalculateOffset(position - m_content.anchoredPosition);
                SetContentAnchoredPosition(position);
            }
            if (m_dragging && m_inertia)
            {
                Vector2 frameVelocity = (m_content.anchoredPosition - m_lastFramePosition) / dt;
                m_velocity = Vector2.Lerp(m_velocity, frameVelocity, dt * 10f);
            }
            m_lastFramePosition = m_content.anchoredPosition;
            NotifyIfChanged();
        }
    }
}
