/*
 * Lays out the play field's edge colliders each time a level loads and passes trigger hits from
 * attached bubbles on to those bubbles. SetupCollider puts the left and right walls at the play
 * area's x bounds as vertical edges 100 units tall, the top wall at the roof height plus one cell
 * radius, and the level-bottom trigger one unit under the play area. The left, right, top and
 * bottom triggers are enabled only in WHEEL mode. When the layout is done it publishes
 * OnEnvColliderSetupEvent. enableCollision switches the Rigidbody2D's simulation, which Start
 * turns off.
 */
using DG.Tweening;
using SolneDex.Bubble;
using SolneDex.Bubble.Play.Event;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class EnvColliderManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last instance to wake becomes Instance.
        /// </summary>
        public static EnvColliderManager Instance { get; protected set; }
        public EdgeCollider2D leftTrigger;
        public EdgeCollider2D rightTrigger;
        public EdgeCollider2D topTrigger;
        public EdgeCollider2D bottomTrigger;
        public WallEntity leftWall;
        public WallEntity rightWall;
        public WallEntity topWall;
        public EdgeCollider2D levelBottomTrigger;

        private GameLevel m_gameLevel;
        private Rigidbody2D m_physicsBody;

        private void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        private void Start()
        {
            m_gameLevel = CachedMonoBehavior<GameLevel>.Instance;
            m_physicsBody = GetComponent<Rigidbody2D>();
            // A non-simulated Rigidbody2D leaves its colliders inactive, so no trigger here fires
            // until enableCollision is set to true.
            m_physicsBody.simulated = false;

            CurrentEventManager.Subscribe<OnLevelLoadedEvent>(OnLevelLoaded);
        }

        private void OnDestroy()
        {
            CurrentEventManager.Unsubscribe<OnLevelLoadedEvent>(OnLevelLoaded);
        }

        private void OnLevelLoaded(OnLevelLoadedEvent e)
        {
            SetupCollider();
        }

        private void SetupCollider()
        {
            float roofHeight = m_gameLevel.RoofHeightInBubbleObject + m_gameLevel.m_bubbleCellRadius;

            var gMode = CachedMonoBehavior<GameMode>.Instance;
            var levelScroll = CachedMonoBehavior<LevelScroll>.Instance;

            //get 3 borders in the game 
            GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
            // Checks that exactly three objects are tagged Wall; the placement below uses the
            // serialized leftWall, rightWall and topWall.
            DebugUtils.assert(walls.Length == 3, string.Empty);


            Rect spawnZone = m_gameLevel.m_playArea;
            // m_playArea is in the level's local space; only its position is moved to world space
            // and its size is kept.
            spawnZone.position = m_gameLevel.transform.TransformPoint(spawnZone.position);

            float leftX = spawnZone.xMin;
            float rightX = spawnZone.xMax;

            // Side edges run from y 50 to -50 around their object, 100 units tall, so they cover
            // the whole height in use.
            float yHigh = 50f;
            float yLow = -50f;
            var isRoofLimited = gMode.m_modeType == GameModeType.WHEEL;

            //wall left
            EdgeCollider2D ec = leftWall.m_edgeCollider2D;
            ec.points = new Vector2[]
            {
                new Vector2(0f, yHigh),
                new Vector2(0f, yLow),
            };

            leftWall.transform.localPosition = new Vector2(leftX, 0);

            //left trigger
            var ecTg = leftTrigger;

            ecTg.enabled = isRoofLimited;
            ecTg.points = new Vector2[]
            {
                new Vector2(0f, yHigh),
                new Vector2(0f, yLow),
            };

            leftTrigger.transform.localPosition = new Vector2(leftX, 0);

            ec = rightWall.m_edgeCollider2D;
            ec.points = new Vector2[]
            {
                new Vector2(0f, yHigh),
                new Vector2(0f, yLow),
            };

            rightWall.transform.localPosition = new Vector2(rightX, 0);

            ecTg = rightTrigger;
            ecTg.enabled = isRoofLimited;
            ecTg.points = new Vector2[]
            {
                new Vector2(0f, yHigh),
                new Vector2(0f, yLow),
            };

            rightTrigger.transform.localPosition = new Vector2(rightX, 0);

            ec = topWall.m_edgeCollider2D;
            // Horizontal edges carry the x span in their points and are moved only in y; a play
            // area from x -4 to 4 gives an edge from (-4, 0) to (4, 0).
            ec.points = new Vector2[]
            {
                new Vector2(leftX, 0f),
                new Vector2(rightX, 0f),
            };

            topWall.transform.localPosition = new Vector2(0, roofHeight);
            // Whether bubbles bounce off the roof comes from the level setting.
            topWall.m_canBounce = m_gameLevel.m_roofCanBounce;

            ecTg = topTrigger;
            if (isRoofLimited)
            {
                ecTg.enabled = true;

                ecTg.points = new Vector2[]
                {
                    new Vector2(leftX, 0f),
                    new Vector2(rightX, 0f),
                };

                // The top trigger follows the scroll's limited roof height plus one cell radius,
                // not the wall's roof height.
                topTrigger.transform.localPosition = new Vector2(0, levelScroll.m_roofLimitedHeight + m_gameLevel.m_bubbleCellRadius);
            }
            else
            {
                ecTg.enabled = false;
            }

            // level bottom trigger
            ec = levelBottomTrigger;
            ec.points = new Vector2[]
            {
                new Vector2(leftX, 0f),
                new Vector2(rightX, 0f),
            };

            // One unit under the play area's bottom, below the WHEEL-only bottom trigger that sits
            // exactly on yMin; its enabled state is not changed here.
            levelBottomTrigger.transform.localPosition = new Vector2(0, spawnZone.yMin - 1f);

            //trigger bottom
            ecTg = bottomTrigger;
            ecTg.enabled = isRoofLimited;
            ecTg.points = new Vector2[]
            {
                new Vector2(leftX, 0f),
                new Vector2(rightX, 0f),
            };

            bottomTrigger.transform.localPosition = new Vector2(0, spawnZone.yMin);

            // Published only after every collider has been placed, so listeners see the final
            // layout.
            CurrentEventManager.Publish(default(OnEnvColliderSetupEvent));
        }

        void DoCheckTrigger(Collider2D other)
        {
            // Anything not on an attached-bubble layer is ignored.
            if (!BubbleLayer.IsAttachedLayer(other.gameObject.layer))
            {
                return;
            }

            var graphic = other.GetComponentInParent<BubbleGraphic>();
            // The wall reaction runs only for bubbles that are attached and visible.
            if (graphic.m_bubbleEntity.IsAttachedAndVisible)
            {
                graphic.m_bubbleEntity.OnCollisionWithWall();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            DoCheckTrigger(other);
        }

        /// <summary>
        /// Switches the physics simulation of this object's Rigidbody2D, and with it the triggers
        /// above.
        /// </summary>
        public bool enableCollision
        {
            get
            {
                return m_physicsBody.simulated;
            }
            set
            {
                m_physicsBody.simulated = value;
            }
        }

    }
}
