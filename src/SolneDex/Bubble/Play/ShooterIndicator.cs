/*
 * Builds the bubble shooter's aim path as a list of points by circle-casting from the start point
 * along the aim direction, and hands it to an IShooterIndicatorDrawer on the same object. The path
 * is rebuilt on every turret drag through updateIndicator and, in wheel mode, on every level
 * rotation, while drag-state events show or hide the drawer. It stops at an attached bubble, a
 * roof, a second wall hit, any other layer, or when nothing is hit, so it holds at most one
 * reflection.
 */
using System.Collections.Generic;
using SolneDex.Bubble;
using SolneDex.Bubble.Play.Event;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class ShooterIndicator : MonoBehaviour
    {
        /// <summary>
        /// Ordered path: the start point first, then each hit point, ending at the stop point.
        /// </summary>
        public List<Vector2> keyPoint = new List<Vector2>();

        private bool isShow = false;

        public float gap = 1f;

        private Vector2 _startPoint;

        private GamePlayScene bubbleGame;
        private LayerMask m_layerMask;
        private BubbleShooterManager m_bubbleShooterManager;

        public IShooterIndicatorDrawer m_indicatorDrawer { get; private set; }

        #region Accessors
        public Vector2 startPoint
        {
            set
            {
                _startPoint = value;
            }
            get { return _startPoint; }
        }

        private float _bubbleRadius = 0.28f;
        public float bubbleRadius
        {
            get
            {
                return _bubbleRadius;
            }

            set
            {
                _bubbleRadius = value;
            }
        }


        private Vector2 _dir = Vector2.up;
        public Vector2 dir
        {
            get
            {
                return _dir;
            }
        }

        public bool m_longerIndicator { get; set; }
        #endregion

        void Start()
        {
            // Layer mask for the casts in CollectPointFromPhysics; only colliders on its layers
            // can end or bend the path.
            m_layerMask = 1049600; // attach layer and wall layer

            m_indicatorDrawer = GetComponent(typeof(IShooterIndicatorDrawer)) as IShooterIndicatorDrawer;


            bubbleGame = GamePlayScene.Instance;
            m_bubbleShooterManager = bubbleGame.bubbleShooter;

            // The drag event only supplies a direction; updateIndicator then rebuilds the points
            // and refreshes the drawer.
            m_bubbleShooterManager.m_eventDragBubble += (s) =>
            {
                updateIndicator(s.m_bubbleTurret.m_shooterDir);
            };


            CurrentEventManager.Subscribe<OnGameLoadedEvent>(OnGameLoaded);
            GameEvent.m_onTurretDragStateChangeEvent += OnDragBubbleStateChanged;
        }

        private void OnDestroy()
        {
            CurrentEventManager.Unsubscribe<OnGameLoadedEvent>(OnGameLoaded);
            GameEvent.m_onTurretDragStateChangeEvent -= OnDragBubbleStateChanged;
        }

        private void OnGameLoaded(OnGameLoadedEvent e)
        {
            if (bubbleGame.m_gameMode.m_modeType == GameModeType.WHEEL)
            {
                WheelGameMode wheelGameMode = bubbleGame.m_gameMode as WheelGameMode;
                // Subscribed only after the game loads and only in wheel mode, so a rotating level
                // re-traces the path with the direction unchanged.
                wheelGameMode.m_onLevelRotationEvent += onLevelMove;
            }
        }

        private void OnDragBubbleStateChanged(BaseBubbleTurret turret)
        {
            if (turret.m_isValidDrag)
            {
                ShowIndicator();
            }
            else
            {
                HideIndicator();
            }
        }

        #region Draw gizmos
        void OnDrawGizmosSelected()
        {
            if (keyPoint.Count > 0)
            {
                Gizmos.color = Color.red;

                Vector2 _fromPoint = keyPoint[0];
                // The corridor lines sit half a radius either side of each segment, which is the
                // radius used by the casts.
                float _halfRadius = (bubbleRadius * 0.5f);

                for (int i = 1; i < keyPoint.Count; ++i)
                {
                    Vector2 _toPoint = keyPoint[i];
                    Gizmos.DrawLine(_fromPoint, _toPoint);

                    float _dis = Vector2.Distance(_toPoint, _fromPoint);
                    Dest.Math.Line2 _dirLine = Dest.Math.Line2.CreateFromTwoPoints(_fromPoint, _toPoint);
                    Dest.Math.Line2 _leftLine = Dest.Math.Line2.CreateParallelToGivenLineAtGivenDistance(_dirLine, _halfRadius);
                    Dest.Math.Line2 _rightLine = Dest.Math.Line2.CreateParallelToGivenLineAtGivenDistance(_dirLine, -_halfRadius);

                    Gizmos.DrawLine(_leftLine.Eval(0), _leftLine.Eval(_dis));
                    Gizmos.DrawLine(_rightLine.Eval(0), _rightLine.Eval(_dis));

                    _fromPoint = _toPoint;
                }

            }
        }

        #endregion

        public void ShowIndicator()
        {
            // isShow makes repeated calls do nothing, so StartDraw and StopDraw run once per
            // change of state.
            if (isShow)
            {
                return;
            }

            isShow = true;
            if (m_indicatorDrawer != null)
            {
                m_indicatorDrawer.StartDraw();
            }
        }

        public void HideIndicator()
        {
            if (!isShow)
            {
                return;
            }

            if (m_indicatorDrawer != null)
            {
                m_indicatorDrawer.StopDraw();
            }
            isShow = false;
        }

        #region Utils

        /// <summary>
        /// A reused two-slot buffer, so the cast allocates nothing and reports at most two hits.
        /// </summary>
        private RaycastHit2D[] tmpRays = new RaycastHit2D[2];
        public void CollectPointFromPhysics()
        {
            keyPoint.Clear();
            keyPoint.Add(startPoint);

            bool foundReflection = false;

            // BubbleEntity or WallEntity
            Collider2D lastCollider = null;

            Vector2 _castStartPoint = _startPoint;
            Vector2 _shootDir = _dir;
            float radius = bubbleRadius;
            float _halfRadius = bubbleRadius * 0.5f;
            // The first cast covers 40 radii, for example 11.2 units with the default radius of
            // 0.28.
            float _castLength = bubbleRadius * 20f * 2f; // longer ray to make sure that we can detect out the side 
            while (true)
            {
                int hitCount = Physics2D.CircleCastNonAlloc(_castStartPoint, _halfRadius, _shootDir, tmpRays, _castLength, m_layerMask);
                if (hitCount == 0)
                {
                    // No thing hit, move to far end screen so that when debug is easilyer to recognize                    
                    keyPoint.Add(_castStartPoint + _shootDir * _castLength);
                    break;
                }

                int rayPos = 0;
                for (rayPos = 0; rayPos < hitCount; rayPos++)
                {
                    // Skips the collider hit by the previous cast, since a cast starting at a wall
                    // hit point can report that same wall. If every hit is that collider, the path
                    // ends.
                    if (tmpRays[rayPos].collider == lastCollider)
                    {
                        // This is a hax to make sure that we return new collider
                        // because sometimes raycast to return the old collider
                        continue;
                    }

                    break;
                }

                if (rayPos >= hitCount)
                {
                    /* can not find any ray, for example can't find any difference ray */
                    break;
                }


                RaycastHit2D d = tmpRays[rayPos];
                lastCollider = d.collider;

                int hittingLayer = d.collider.gameObject.layer;


                // An attached bubble ends the path at the cast circle's centre at the moment of
                // contact.
                if (BubbleLayer.IsAttachedLayer(hittingLayer))
                {
                    Vector2 end = d.centroid;
                    keyPoint.Add(end);
                    break;
                }
                else if (hittingLayer == BubbleLayer.WallLayerIndex)
                {
                    WallEntity wall = d.collider.GetComponent<WallEntity>();

                    // returned point when hit is center point, change to off ray
                    Vector2 hitPoint = d.point + d.normal * radius;

                    //force point to be in the intended dir to prevent roundoff error
                    if (d.centroid.x != _castStartPoint.x)
                    {
                        // The hit point is first pushed off the wall by a full radius along the
                        // normal. Its y is then recomputed on the line through the start point and
                        // the centroid so it stays on the aim line. A vertical shot, where both x
                        // values are equal, skips this to avoid dividing by zero.
                        float slope = (d.centroid.y - _castStartPoint.y) / (d.centroid.x - _castStartPoint.x);
                        float intercept = _castStartPoint.y - (slope * _castStartPoint.x);
                        hitPoint.y = (hitPoint.x * slope) + intercept;
                    }


                    keyPoint.Add(hitPoint);

                    // A roof ends the path at the hit. A side wall reflects the aim once, and any
                    // later wall hit ends the path.
                    if (foundReflection || wall.m_wallType == EntityType.WallType.Roof)
                    {
                        break;
                    }

                    // Get the in->out of the line
                    _shootDir = Vector3.Reflect(dir, d.normal);

                    _castStartPoint = hitPoint;

                    // After the bounce the cast is 40 radii long with m_longerIndicator, otherwise
                    // 1 radius (0.28 units by default), so the reflected leg is usually short.
                    _castLength = bubbleRadius * 2f * (m_longerIndicator ? 20f : 0.5f);
                    foundReflection = true;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Re-traces the path with the current direction and asks the drawer to redraw from this
        /// component.
        /// </summary>
        public void onLevelMove()
        {
            CollectPointFromPhysics();

            if (m_indicatorDrawer != null)
            {
                m_indicatorDrawer.OnRefresh(this);
            }

        }

        public void updateIndicator(Vector2 d)
        {
            _dir = d;

            onLevelMove();
        }

        /// <summary>
        /// Sets the color of line
        /// </summary>
        /// <param name="color">Color.</param>
        public void setColor(Color color)
        {
           
            m_indicatorDrawer.SetColor(color);
        }

        #endregion
    }
}
