/*
 * Drags a map content object under an orthographic camera and keeps it covering the camera's view.
 * Init sizes the view bounds from the camera. Left-button drags move the content, with rubber-band
 * resistance past its edges. Once the pointer is released, LateUpdate springs the content back
 * into range or lets it glide with decaying velocity. Content and view bounds share one space
 * because both are offset by this object's local position, and they are refreshed before each use.
 * After each move, the overlap of view and content is written to the content's m_visibleBounds,
 * which MapTriggerManager passes to the range-trigger system.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapScroller: MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler {
    #region 复制至ScrollRect
    
    /// <summary>
    /// Smoothing time that SmoothDamp uses when springing back from past an edge; smaller values
    /// return faster.
    /// </summary>
    [SerializeField] protected float m_elasticity = 0.1f;           // 弹性，即回弹速度。
    [SerializeField] protected bool m_inertia = true;               // 是否启用惯性
    /// <summary>
    /// Share of glide velocity left after one second. Each frame the velocity is multiplied by this
    /// value raised to the frame time, so 0.135 keeps 13.5% after 1 s.
    /// </summary>
    [SerializeField] protected float m_decelerationRate = 0.135f;   // 减速率
    [SerializeField] private float m_scrollSensitivity = 1.0f;      // 鼠标滚轮滚动的系数

    [SerializeField] protected bool m_horizontal = true;
    [SerializeField] protected bool m_vertical = true;

    // 屏幕可视bounds
    public Bounds m_viewBounds = new Bounds();
    /// <summary>
    /// Content extent refreshed by UpdateBounds: MapContent.GetLocalBounds shifted by this object's
    /// local position, so it lines up with m_viewBounds.
    /// </summary>
    public Bounds m_contentBounds = new Bounds();
    public Bounds m_maxContentBounds = new Bounds();

    /// <summary>
    /// Content position at the last LateUpdate snapshot; while dragging, the change since then
    /// divided by frame time gives the velocity estimate.
    /// </summary>
    protected Vector3 m_prevPosition = Vector3.zero;
    protected Bounds m_prevViewBounds = new Bounds();
    protected Bounds m_prevContentBounds = new Bounds();

    public MapContent m_mapContent;

    // The offset from handle position to mouse down position
    protected Vector3 m_pointerStartLocalCursor = Vector3.zero;
    protected Vector3 m_contentStartPosition = Vector3.zero;

    /// <summary>
    /// Set between a left-button OnBeginDrag and OnEndDrag; while set, LateUpdate estimates
    /// velocity instead of applying spring or inertia.
    /// </summary>
    protected bool m_dragging = false;

    private readonly Vector3[] m_Corners = new Vector3[4];

    public float elasticity {
        get {
            return m_elasticity;
        }
        set {
            m_elasticity = value;
        }
    }

    public bool inertia {
        get {
            return m_inertia;
        }
        set {
            m_inertia = value;
        }
    }

    public float decelerationRate {
        get {
            return m_decelerationRate;
        }
        set {
            m_decelerationRate = value;
        }
    }

    public float scrollSensitivity {
        get {
            return m_scrollSensitivity;
        }
        set {
            m_scrollSensitivity = value;
        }
    }

    public bool horizontal {
        get {
            return m_horizontal;
        }
        set {
            m_horizontal = value;
        }
    }

    public bool vertical {
        get {
            return m_vertical;
        }
        set {
            m_vertical = value;
        }
    }

    /// <summary>
    /// Per-axis glide velocity in local units per second. It is zeroed on pointer press and on an
    /// axis moved by SetNormalizedPosition.
    /// </summary>
    private Vector2 m_velocity;

    private Transform _cachedTr;
    public Transform m_cacheTr {
        get {
            if (_cachedTr == null) {
                _cachedTr = transform;
            }
            return _cachedTr;
        }
    }

    /// <summary>
    /// Returns how far the content, moved by delta, must shift back to cover the view again on each
    /// enabled axis, or zero where it already does. Example: view x -5..5, content x -10..10,
    /// delta.x 7 puts content min at -3, inside the view, so offset.x is -2. When content is
    /// narrower than the view both tests can hold, and the first one wins.
    /// </summary>
    protected virtual Vector3 CalculateOffset(Vector3 delta) {
        Vector2 offset = Vector2.zero;
        Vector2 min = m_contentBounds.min;
        Vector2 max = m_contentBounds.max;

        if (m_horizontal) {
            min.x += delta.x;
            max.x += delta.x;
            if (min.x > m_viewBounds.min.x) {
                offset.x = m_viewBounds.min.x - min.x;
            } else if (max.x < m_viewBounds.max.x) {
                offset.x = m_viewBounds.max.x - max.x;
            }
        }

        // The top edge is tested first, so content shorter than the view is pulled to align with
        // the view's top.
        if (m_vertical) {
            min.y += delta.y;
            max.y += delta.y;
            if (max.y < m_viewBounds.max.y) {
                offset.y = m_viewBounds.max.y - max.y;
            } else if (min.y > m_viewBounds.min.y) {
                offset.y = m_viewBounds.min.y - min.y;
            }
        }

        return offset;
    }

    /// <summary>
    /// Damped overshoot for an excess of overStretching: it grows with the excess, keeps its sign
    /// and stays below viewSize. Example: excess 10 with viewSize 10 gives (1 - 1/1.55) × 10, about
    /// 3.55.
    /// </summary>
    protected static float RubberDelta(float overStretching, float viewSize) {
        return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
    }

    #endregion

    #region 触摸事件

    /// <summary>
    /// Records the cursor's world point and the content position, so OnDrag works from absolute
    /// displacement instead of summing per-event deltas.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if(eventData.button != PointerEventData.InputButton.Left) {

            return;
        }

        UpdateBounds();

        Vector3 cursor = eventData.enterEventCamera.ScreenToWorldPoint(eventData.position);
        m_pointerStartLocalCursor = cursor;
        m_contentStartPosition = m_mapContent.m_cacheTr.localPosition;

        m_dragging = true;
    }

    public void OnDrag(PointerEventData eventData) {
        if (eventData.button != PointerEventData.InputButton.Left) {
            return;
        }

        UpdateBounds();

        Camera cam = eventData.enterEventCamera ?? eventData.pressEventCamera;

        Vector3 cursor = cam.ScreenToWorldPoint(eventData.position);
        Vector3 worldIncrement = cursor - m_pointerStartLocalCursor;
        Vector3 startPos = m_contentStartPosition + worldIncrement;

        // The delta is taken from the current position because m_contentBounds describes the
        // content where it is now; adding the offset puts startPos exactly at the edge.
        Vector2 positionOffset = CalculateOffset(startPos - m_mapContent.m_cacheTr.localPosition);
        startPos.x += positionOffset.x;
        startPos.y += positionOffset.y;

        // positionOffset points back into range, so subtracting its rubber delta leaves the
        // content a damped distance past the edge instead of the full excess.
        if (positionOffset.x != 0) {
            // 调整
            startPos.x = startPos.x - RubberDelta(positionOffset.x, m_viewBounds.size.x);
        }
        if (positionOffset.y != 0) {
            // 开始偏差
            float offset = 0;
            // A positive offset means the content's top has come below the view's top. The excess
            // is capped at twice the map's top or bottom offset before damping.
            if (positionOffset.y > 0) {
                offset = m_mapContent.m_topOffset * 2;
            } else {
                offset = m_mapContent.m_bottomOffset * 2;
            }
            positionOffset.y = Mathf.Clamp(positionOffset.y, -offset, offset);

            startPos.y = startPos.y - RubberDelta(positionOffset.y, m_viewBounds.size.y);
        }

        SetContentPosition(startPos);

    }

    public void OnEndDrag(PointerEventData eventData) {
        if (eventData.button != PointerEventData.InputButton.Left) {
            return;
        }
        // Releasing hands control to LateUpdate, which uses the velocity gathered while dragging.
        m_dragging = false;
    }

    public void OnInitializePotentialDrag(PointerEventData eventData) {
        // Zeroing the velocity on press stops any glide as soon as the pointer goes down, even if
        // no drag follows.
        m_velocity = Vector2.zero;
    }

    public void OnScroll(PointerEventData eventData) {

    }

    #endregion

    /// <summary>
    /// Must run before dragging. Sets the view to the camera's visible area (height 2 ×
    /// orthographicSize, width height × aspect), centred on this object's local position, and adds
    /// a 2D collider of that size. Example: size 5 and aspect 1.6 give a 16 × 10 view.
    /// </summary>
    public void Init(MapManager mapManager) {
        // 创建碰撞器
        BoxCollider2D _boundsCollider = gameObject.AddComponent<BoxCollider2D>();
        m_viewBounds = new Bounds();
        Camera cam = mapManager.m_worldCamera;
        float height = cam.orthographicSize * 2.0f;
        var width = height * cam.aspect;
        Vector2 colliderSize = new Vector2(width, height);
        _boundsCollider.size = colliderSize;
        m_viewBounds.center = m_cacheTr.localPosition;
        m_viewBounds.size = new Vector3(width, height, 1f);
    }
    
    #region 获取、更新bounds

    protected Bounds GetBounds() {
        Bounds bounds = m_mapContent.GetLocalBounds();
        bounds.center = bounds.center + m_cacheTr.localPosition;
        return bounds;
    }

    protected void UpdateBounds() {
        // 获取可滚动区范围
        m_contentBounds = GetBounds();
    }

    protected void UpdatePrevData() {
        m_prevPosition = m_mapContent.m_cacheTr.localPosition;
        m_prevViewBounds = m_viewBounds;
        m_prevContentBounds = m_contentBounds;
    }

    #endregion

    /// <summary>
    /// Disabled axes keep their current value, and z is preserved. The transform and derived bounds
    /// change only when the position actually differs.
    /// </summary>
    protected virtual void SetContentPosition(Vector2 position) {
        Vector2 prevPosition = m_mapContent.m_cacheTr.localPosition;
        if (!m_horizontal) {
            position.x = prevPosition.x;
        }
        if (!m_vertical) {
            position.y = prevPosition.y;
        }
        if (position != prevPosition) {
            m_mapContent.m_cacheTr.localPosition = new Vector3(position.x, position.y, m_mapContent.m_cacheTr.localPosition.z);
            UpdateBounds();
            UpdateContentVisibleBounds();
        }
    }

    /// <summary>
    /// Intersects view and content after shifting both so the content's min corner is the origin,
    /// giving a content-relative box. Example: content min (-10,-20) size (20,40) and a 10 × 10
    /// view centred at 0 give (5,15)-(15,25). Where the two do not overlap, min exceeds max and
    /// Encapsulate yields a box spanning the gap.
    /// </summary>
    public void UpdateContentVisibleBounds() {
        var bounds = m_contentBounds;
        var screenBounds = m_viewBounds;

        var ofs = bounds.min;
        bounds.center = bounds.center - ofs;
        screenBounds.center = screenBounds.center - ofs;

        Vector2 min, max;
        min = new Vector2();
        max = new Vector2();

        min.x = Math.Max(bounds.min.x, screenBounds.min.x);
        min.y = Math.Max(bounds.min.y, screenBounds.min.y);
        max.x = Math.Min(bounds.max.x, screenBounds.max.x);
        max.y = Math.Min(bounds.max.y, screenBounds.max.y);

        Bounds visibleBounds = new Bounds(min, Vector3.zero);
        visibleBounds.Encapsulate(max);
        m_mapContent.m_visibleBounds = visibleBounds;
    }

    #region 设置ScrollRect参数

    #region 获取水平和垂直位置
    public Vector2 normalizedPosition {
        get {
            return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
        }
        set {
            SetNormalizedPosition(value.x, 0);
            SetNormalizedPosition(value.y, 1);
        }
    }

    /// <summary>
    /// Fraction of the full content width at which the view's left edge sits, so the value tops out
    /// at (content - view) / content. Example: content 0..40 with a 10-wide view gives 0 at the
    /// left end and 0.75 at the right. Content no wider than the view yields only 0 or 1.
    /// </summary>
    public float horizontalNormalizedPosition {
        get {
            UpdateBounds();
            if (m_contentBounds.size.x <= m_viewBounds.size.x) {
                return (m_viewBounds.min.x > m_contentBounds.min.x) ? 1 : 0;
            }

            return (m_viewBounds.min.x - m_contentBounds.min.x) / m_contentBounds.size.x;
        }
        set {
            SetNormalizedPosition(value, 0);
        }
    }
    public float verticalNormalizedPosition {
        get {
            UpdateBounds();
            if (m_contentBounds.size.y <= m_viewBounds.size.y) {
                return (m_viewBounds.min.y > m_contentBounds.min.y) ? 1 : 0;
            }

            return (m_viewBounds.min.y - m_contentBounds.min.y) / m_contentBounds.size.y;
        }
        set {
            SetNormalizedPosition(value, 1);
        }
    }

    private void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
    private void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

#endregion

    /// <summary>
    /// 设置坐标
    /// </summary>
    protected void SetNormalizedPosition(float value, int axis) {
        // Places value × content size at the view's min edge on the axis (0 is x, 1 is y), clamped
        // to the hidden length. Example: content 40, view 10, value 0.75 gives 30; any larger
        // value also lands at 30.
        UpdateBounds();
        float hiddenLength = m_contentBounds.size[axis] - m_viewBounds.size[axis];
        float contentBoundsMinPosition = value * m_contentBounds.size[axis];
        contentBoundsMinPosition = Mathf.Clamp(contentBoundsMinPosition, 0f, hiddenLength);
        float targetPosition = m_viewBounds.min[axis] - contentBoundsMinPosition;

        float currentPosition = m_mapContent.m_cacheTr.localPosition[axis] + targetPosition - m_contentBounds.min[axis];
        Vector3 localPosition = m_mapContent.m_cacheTr.localPosition;
        // Skips tiny changes. On a real move it clears that axis's velocity so LateUpdate does not
        // keep gliding.
        if (Mathf.Abs(localPosition[axis] - currentPosition) > 0.0001f) {
            localPosition[axis] = currentPosition;
            m_mapContent.m_cacheTr.localPosition = localPosition;
            m_velocity[axis] = 0;
            UpdateBounds();
            UpdateContentVisibleBounds();
        }
    }

    #endregion

    #region 惯性回弹效果
    public void LateUpdate() {
        // Unscaled time keeps spring-back and glide running while Time.timeScale is 0.
        float deltaTime = Time.unscaledDeltaTime;
        UpdateBounds();

        // 计算偏移
        Vector2 offset = CalculateOffset(Vector2.zero);

        // A zero delta measures how far the content now sits past an edge. After release, this
        // block runs while that offset or the velocity is nonzero.
        if (!m_dragging && (offset != Vector2.zero || m_velocity != Vector2.zero)) {
            
            // 当前坐标
            Vector2 currentPosition = m_mapContent.m_cacheTr.localPosition;
            for (int axis = 0; axis < 2; axis++) {
                // Apply spring physics if movement is elastic and content has an offset from the view.
                if (offset[axis] != 0) {
                    // SmoothDamp eases toward the corrected position, carrying the axis velocity
                    // from frame to frame.
                    float speed = m_velocity[axis];
                    // 弹性使当前坐标到达目标坐标
                    currentPosition[axis] = Mathf.SmoothDamp(currentPosition[axis], currentPosition[axis] + offset[axis],
                        ref speed, m_elasticity, Mathf.Infinity, deltaTime);
                    m_velocity[axis] = speed;
                }
                // Else move content according to velocity with deceleration applied.
                else if (m_inertia) {
                    // 惯性减速
                    m_velocity[axis] *= Mathf.Pow(m_decelerationRate, deltaTime);
                    // Below 1 unit per second the glide stops. Example: 100 at 60 fps decays to
                    // about 96.7 in one frame.
                    if (Mathf.Abs(m_velocity[axis]) < 1) {
                        m_velocity[axis] = 0;
                    }
                    currentPosition[axis] += m_velocity[axis] * deltaTime;
                }
                else {
                    m_velocity[axis] = 0;
                }
            }


            // Spring-back produces a nonzero velocity, so content out of range still moves even
            // though the position is written only when velocity remains.
            if (m_velocity != Vector2.zero) {
                SetContentPosition(currentPosition);
            }
        }

        // While dragging, displacement since the snapshot divided by frame time is blended in with
        // weight deltaTime × 10 (about 0.17 at 60 fps). The result is the release velocity.
        if (m_dragging && m_inertia) {
            // 拖动时的惯性
            Vector3 newVelocity = (m_mapContent.m_cacheTr.localPosition - m_prevPosition) / deltaTime;
            m_velocity = Vector3.Lerp(m_velocity, newVelocity, deltaTime * 10);
        }

        // The snapshot follows the velocity estimate, so the next frame measures movement from
        // here.
        if (m_viewBounds != m_prevViewBounds || m_contentBounds != m_prevContentBounds || m_mapContent.m_cacheTr.localPosition != m_prevPosition) {
            UpdatePrevData();
        }
    }

    #endregion
}
