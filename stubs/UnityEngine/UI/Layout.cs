// Stand-in for Unity's auto layout (UnityEngine.UI): layout elements and groups, AspectRatioFitter, CanvasScaler and
// LayoutRebuilder. Own code, written from the game's calls. Groups place their active children from the top-left
// corner (no child alignment); a rebuild marked during a frame runs after LateUpdate, a forced one at once.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    /// <summary>The sizes a child asks for: of its enabled layout elements, the highest priority wins (negative = unset).</summary>
    static class LayoutSizes
    {
        internal static List<T> Enabled<T>(GameObject go)
        {
            var list = new List<T>();
            foreach (var c in go.GetComponents<T>())
                if (!(c is Behaviour b) || b.isActiveAndEnabled) list.Add(c);
            return list;
        }

        static float Pick(RectTransform rect, Func<ILayoutElement, float> value)
        {
            float best = 0f;
            int priority = int.MinValue;
            foreach (var e in Enabled<ILayoutElement>(rect.gameObject))
            {
                float v = value(e);
                if (v < 0f) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; best = v; }
                else if (e.layoutPriority == priority && v > best) best = v;
            }
            return best;
        }

        internal static float Min(RectTransform rect, int axis) => Pick(rect, e => axis == 0 ? e.minWidth : e.minHeight);
        internal static float Preferred(RectTransform rect, int axis) =>
            Math.Max(Min(rect, axis), Pick(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight));
        internal static float Flexible(RectTransform rect, int axis) => Pick(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight);
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        readonly List<RectTransform> m_rectChildren = new List<RectTransform>();
        Vector2 m_totalMin, m_totalPreferred, m_totalFlexible;

        public RectOffset padding { get => m_Padding; set { m_Padding = value; SetDirty(); } }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>The active children laid out, gathered by CalculateLayoutInputHorizontal.</summary>
        protected List<RectTransform> rectChildren => m_rectChildren;

        /// <summary>
        /// Every active RectTransform child is gathered here; Unity also leaves out children whose
        /// layout ignorer, such as a LayoutElement with ignoreLayout set, asks to be skipped.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_rectChildren.Clear();
            foreach (Transform child in transform)
                if (child is RectTransform rt && rt.gameObject.activeInHierarchy) m_rectChildren.Add(rt);
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => m_totalMin.x;
        public virtual float preferredWidth => m_totalPreferred.x;
        public virtual float flexibleWidth => m_totalFlexible.x;
        public virtual float minHeight => m_totalMin.y;
        public virtual float preferredHeight => m_totalPreferred.y;
        public virtual float flexibleHeight => m_totalFlexible.y;
        public virtual int layoutPriority => 0;

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_totalMin[axis] = totalMin;
            m_totalPreferred[axis] = totalPreferred;
            m_totalFlexible[axis] = totalFlexible;
        }

        /// <summary>Places the child <paramref name="pos"/> from this rect's left (axis 0) or top (axis 1) edge, keeping its size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null) return;
            SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
        }

        /// <summary>Sizes the child and places it <paramref name="pos"/> from this rect's left (axis 0) or top (axis 1) edge.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            // Unity also moves the child's anchors to the parent's top-left corner and measures
            // from there; this stub leaves the anchors as they are and writes a position taken
            // from the parent's rect, with the child's pivot counted in.
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
            Rect own = rectTransform.rect;
            Vector2 p = rect.anchoredPosition;
            if (axis == 0) p.x = own.xMin + pos + rect.pivot.x * size;
            else p.y = own.yMax - pos - (1f - rect.pivot.y) * size;
            rect.anchoredPosition = p;
        }

        protected void SetDirty()
        {
            if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected override void OnEnable() { SetDirty(); }
        protected override void OnDisable() { LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }
    }

    /// <summary>Stacks its children from the top down.</summary>
    public class VerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_spacing;
        [SerializeField] bool m_childControlWidth = true;
        [SerializeField] bool m_childControlHeight = true;
        [SerializeField] bool m_childForceExpandWidth = true;
        [SerializeField] bool m_childForceExpandHeight = true;

        float ChildSize(RectTransform child, int axis) =>
            (axis == 0 ? m_childControlWidth : m_childControlHeight) ? LayoutSizes.Preferred(child, axis) : child.sizeDelta[axis];

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            float min = 0f, preferred = 0f, flexible = 0f;
            foreach (var child in rectChildren)
            {
                min = Math.Max(min, m_childControlWidth ? LayoutSizes.Min(child, 0) : child.sizeDelta.x);
                preferred = Math.Max(preferred, ChildSize(child, 0));
                flexible = Math.Max(flexible, m_childForceExpandWidth ? 1f : LayoutSizes.Flexible(child, 0));
            }
            SetLayoutInputForAxis(min + padding.horizontal, preferred + padding.horizontal, flexible, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            float min = 0f, preferred = 0f, flexible = 0f;
            foreach (var child in rectChildren)
            {
                min += m_childControlHeight ? LayoutSizes.Min(child, 1) : child.sizeDelta.y;
                preferred += ChildSize(child, 1);
                flexible += m_childForceExpandHeight ? 1f : LayoutSizes.Flexible(child, 1);
            }
            float gaps = Math.Max(0, rectChildren.Count - 1) * m_spacing;
            SetLayoutInputForAxis(min + gaps + padding.vertical, preferred + gaps + padding.vertical, flexible, 1);
        }

        public override void SetLayoutHorizontal()
        {
            float inner = rectTransform.rect.width - padding.horizontal;
            foreach (var child in rectChildren)
            {
                if (!m_childControlWidth) { SetChildAlongAxis(child, 0, padding.left); continue; }
                bool expand = m_childForceExpandWidth || LayoutSizes.Flexible(child, 0) > 0f;
                float size = expand ? Math.Max(inner, LayoutSizes.Min(child, 0)) : Math.Min(inner, LayoutSizes.Preferred(child, 0));
                SetChildAlongAxis(child, 0, padding.left, size);
            }
        }

        public override void SetLayoutVertical()
        {
            // Room left over after the preferred sizes goes to the children that expand, in equal shares.
            float inner = rectTransform.rect.height - padding.vertical;
            float used = Math.Max(0, rectChildren.Count - 1) * m_spacing;
            int expanders = 0;
            foreach (var child in rectChildren)
            {
                used += ChildSize(child, 1);
                if (m_childControlHeight && (m_childForceExpandHeight || LayoutSizes.Flexible(child, 1) > 0f)) expanders++;
            }
            // When the preferred sizes do not fit, children keep them and overflow, since extra
            // never drops below zero; Unity shrinks such children toward their minimum sizes
            // instead. Unity also hands spare room out in proportion to the flexible sizes, where
            // this stub gives each expanding child an equal share.
            float extra = expanders > 0 ? Math.Max(0f, inner - used) / expanders : 0f;
            float pos = padding.top;
            foreach (var child in rectChildren)
            {
                float size = ChildSize(child, 1);
                if (m_childControlHeight && (m_childForceExpandHeight || LayoutSizes.Flexible(child, 1) > 0f)) size += extra;
                if (m_childControlHeight) SetChildAlongAxis(child, 1, pos, size); else SetChildAlongAxis(child, 1, pos);
                pos += size + m_spacing;
            }
        }
    }

    /// <summary>Places its children in cells, row by row from the top-left corner.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] Vector2 m_cellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_spacing = Vector2.zero;
        [SerializeField] Constraint m_constraint = Constraint.Flexible;
        [SerializeField] int m_constraintCount = 2;

        public Vector2 cellSize { get => m_cellSize; set { m_cellSize = value; SetDirty(); } }
        public Constraint constraint { get => m_constraint; set { m_constraint = value; SetDirty(); } }
        public int constraintCount { get => m_constraintCount; set { m_constraintCount = Math.Max(1, value); SetDirty(); } }

        int Columns()
        {
            int n = Math.Max(1, rectChildren.Count);
            switch (m_constraint)
            {
                case Constraint.FixedColumnCount: return m_constraintCount;
                case Constraint.FixedRowCount: return (n + m_constraintCount - 1) / m_constraintCount;
                default:
                    float width = rectTransform.rect.width - padding.horizontal;
                    return Math.Max(1, (int)Math.Floor((width + m_spacing.x + 0.001f) / (m_cellSize.x + m_spacing.x)));
            }
        }

        int Rows(int columns) => Math.Max(1, (rectChildren.Count + columns - 1) / columns);

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            // In flexible mode, both the minimum and the preferred width use the square-root
            // column count; Unity keeps that count for the preferred width only and sets the
            // minimum to a single column.
            int cols = m_constraint == Constraint.Flexible ? (int)Math.Ceiling(Math.Sqrt(rectChildren.Count)) : Columns();
            cols = Math.Max(1, cols);
            float size = padding.horizontal + cols * m_cellSize.x + (cols - 1) * m_spacing.x;
            SetLayoutInputForAxis(size, size, 0f, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int rows = Rows(Columns());
            float size = padding.vertical + rows * m_cellSize.y + (rows - 1) * m_spacing.y;
            SetLayoutInputForAxis(size, size, 0f, 1);
        }

        public override void SetLayoutHorizontal() => Place(0);
        public override void SetLayoutVertical() => Place(1);

        void Place(int axis)
        {
            int cols = Columns();
            for (int i = 0; i < rectChildren.Count; i++)
            {
                int cell = axis == 0 ? i % cols : i / cols;
                float start = axis == 0 ? padding.left : padding.top;
                SetChildAlongAxis(rectChildren[i], axis, start + cell * (m_cellSize[axis] + m_spacing[axis]), m_cellSize[axis]);
            }
        }
    }

    /// <summary>Sizes its object asks its layout group for (negative = unset).</summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] float m_minWidth = -1f, m_minHeight = -1f;
        [SerializeField] float m_preferredWidth = -1f, m_preferredHeight = -1f;
        [SerializeField] float m_flexibleWidth = -1f, m_flexibleHeight = -1f;
        [SerializeField] int m_layoutPriority = 1;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get => m_minWidth; set { m_minWidth = value; SetDirty(); } }
        public virtual float minHeight { get => m_minHeight; set { m_minHeight = value; SetDirty(); } }
        public virtual float preferredWidth { get => m_preferredWidth; set { m_preferredWidth = value; SetDirty(); } }
        public virtual float preferredHeight { get => m_preferredHeight; set { m_preferredHeight = value; SetDirty(); } }
        public virtual float flexibleWidth { get => m_flexibleWidth; set { m_flexibleWidth = value; SetDirty(); } }
        public virtual float flexibleHeight { get => m_flexibleHeight; set { m_flexibleHeight = value; SetDirty(); } }
        public virtual int layoutPriority { get => m_layoutPriority; set { m_layoutPriority = value; SetDirty(); } }

        void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform); }
        /// <summary>
        /// Unity also queues a rebuild when a LayoutElement is disabled; this stub has no
        /// OnDisable, so only enabling it or changing a value marks the layout dirty.
        /// </summary>
        protected override void OnEnable() { SetDirty(); }
    }

    /// <summary>Keeps its rect at an aspect ratio by resizing one side (or to fit / envelope the parent).</summary>
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] AspectMode m_aspectMode = AspectMode.None;
        [SerializeField] float m_aspectRatio = 1f;

        public AspectMode aspectMode { get => m_aspectMode; set { m_aspectMode = value; UpdateRect(); } }
        public float aspectRatio { get => m_aspectRatio; set { m_aspectRatio = value; UpdateRect(); } }

        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() => UpdateRect();
        protected override void OnEnable() => UpdateRect();

        void UpdateRect()
        {
            var rt = transform as RectTransform;
            if (rt == null || !IsActive() || m_aspectRatio <= 0f) return;
            switch (m_aspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_aspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_aspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    if (!(rt.parent is RectTransform parent)) break;
                    Vector2 room = parent.rect.size;
                    float w = room.x, h = room.x / m_aspectRatio;
                    bool fit = m_aspectMode == AspectMode.FitInParent;
                    if (fit ? h > room.y : h < room.y) { h = room.y; w = h * m_aspectRatio; }
                    // Only sizeDelta is set to the fitted size; Unity also stretches the anchors
                    // over the whole parent and sets the anchored position to zero, which centres
                    // the rect, while this stub leaves the rect's position where it was.
                    rt.sizeDelta = new Vector2(w, h);
                    break;
            }
        }
    }

    /// <summary>Would work out the canvas scale factor; nothing reads one, so it holds nothing.</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour { }

    /// <summary>Runs layout passes: input sizes bottom-up, then placement top-down, horizontal then vertical.</summary>
    public static class LayoutRebuilder
    {
        static readonly List<RectTransform> s_pending = new List<RectTransform>();

        static LayoutRebuilder()
        {
            Engine.AddUpdater(Flush);
        }

        /// <summary>Queues the outermost layout group holding the rect for a rebuild at the end of the frame.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            RectTransform root = rect;
            for (var p = rect.parent as RectTransform; p != null && LayoutSizes.Enabled<ILayoutGroup>(p.gameObject).Count > 0; p = p.parent as RectTransform)
                root = p;
            if (!s_pending.Contains(root)) s_pending.Add(root);
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null || !layoutRoot.gameObject.activeInHierarchy) return;
            Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Control(layoutRoot, c => c.SetLayoutHorizontal());
            Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
            Control(layoutRoot, c => c.SetLayoutVertical());
        }

        static void Flush()
        {
            for (int guard = 0; s_pending.Count > 0 && guard < 10; guard++)
            {
                var roots = s_pending.ToArray();
                s_pending.Clear();
                foreach (var root in roots)
                {
                    try { ForceRebuildLayoutImmediate(root); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        // Children first, then the rect itself; only through layout groups.
        static void Calculate(RectTransform rect, Action<ILayoutElement> calc)
        {
            if (!rect.gameObject.activeInHierarchy) return;
            if (LayoutSizes.Enabled<ILayoutGroup>(rect.gameObject).Count > 0)
                foreach (Transform child in rect)
                    if (child is RectTransform rt) Calculate(rt, calc);
            foreach (var e in LayoutSizes.Enabled<ILayoutElement>(rect.gameObject)) calc(e);
        }

        // The rect's own controllers (self-sizers first), then its children; only through controllers.
        static void Control(RectTransform rect, Action<ILayoutController> set)
        {
            if (!rect.gameObject.activeInHierarchy) return;
            var controllers = LayoutSizes.Enabled<ILayoutController>(rect.gameObject);
            if (controllers.Count == 0) return;
            foreach (var c in controllers) if (c is ILayoutSelfController) set(c);
            foreach (var c in controllers) if (!(c is ILayoutSelfController)) set(c);
            foreach (Transform child in rect)
                if (child is RectTransform rt) Control(rt, set);
        }
    }
}
