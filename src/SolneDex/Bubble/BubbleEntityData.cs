/*
 * Holds per-bubble settings for one asset, edited in the inspector and exposed through read-only
 * properties: type, color and its display color, flags for special ammo, shooting, hit shaking and
 * invincibility, height bounds, default health and inventory sprite. It also maps a serialized
 * body point count of 1, 3 or 7 to a shared static array of hex offsets around HexPoint.Zero.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public class BubbleEntityData : ScriptableObject
    {
        [SerializeField]
        private BubbleType.Type _bubbleType;

        [SerializeField]
        private BubbleColor.Color _bubbleColor;

        // _bubbleColor convert to real UnityEngine.Color value, so we can tuning color
        [SerializeField]
        private Color _realColor;

        [SerializeField]
        private bool _isSpecialAmmo; //Bomb, Lightning, Auto, Changer

        [SerializeField]
        private bool _shootable;

        [SerializeField]
        private bool _canShakeByHit;

        public BubbleType.Type bubbleType
        { get { return _bubbleType; } }

        public BubbleColor.Color bubbleColor
        { get { return _bubbleColor; } }

        public Color realColor
        { get { return _realColor; } }

        public bool IsSpecialAmmo
        { get { return _isSpecialAmmo; } }

        public bool shootable
        { get { return _shootable; } }

        public bool canShakeByHit
        { get { return _canShakeByHit; } }

        #region Body Point

        [SerializeField]
        private int bodyPointIndex;

        /// <summary>
        /// These arrays are returned by reference; readonly stops only reassignment of the field,
        /// so changing an element would affect every asset.
        /// </summary>
        private static readonly HexPoint[] fixedBodyPoint1 = new HexPoint[]{
            HexPoint.Zero
        };

        private static readonly HexPoint[] fixedBodyPoint3 = new HexPoint[]{
            HexPoint.Zero, HexPoint.SouthWest, HexPoint.SouthEast
        };

        /// <summary>
        /// The centre plus its six neighbours.
        /// </summary>
        private static readonly HexPoint[] fixedBodyPoint7 = new HexPoint[]{
            HexPoint.Zero, HexPoint.West, HexPoint.SouthWest, HexPoint.SouthEast,
            HexPoint.East, HexPoint.NorthEast, HexPoint.NorthWest
        };

        internal HexPoint[] getFixedBodyPoint()
        {
            // Example: 3 returns Zero, SouthWest and SouthEast; any value other than 1, 3 or 7,
            // including the default 0, returns null.
            switch (this.bodyPointIndex)
            {
                case 1:
                    return GetFixedBodyPoint1();
                case 3:
                    return GetFixedBodyPoint3();
                case 7:
                    return GetFixedBodyPoint7();
                default:
                    break;
            }
            return null;
        }

        internal HexPoint[] GetFixedBodyPoint1()
        {
            return fixedBodyPoint1;
        }

        internal HexPoint[] GetFixedBodyPoint3()
        {
            return fixedBodyPoint3;
        }

        internal HexPoint[] GetFixedBodyPoint7()
        {
            return fixedBodyPoint7;
        }

        #endregion

        [SerializeField]
        private Vector2 _heightBounds;

        public Vector2 HeightBounds
        {
            get { return _heightBounds; }
        }

        [SerializeField]
        private int _defaultHealth;

        public int defaultHealth
        {
            get { return _defaultHealth; }
        }

        [SerializeField]
        private bool _invincible;

        public bool IsInvincible {
            get { return _invincible; }
        }

        #region UI

        [SerializeField]
        private Sprite _inventorySprite;

        public Sprite inventorySprite
        {
            get { return _inventorySprite; }
        }

        #endregion

        public void OnEnable()
        {

        }
    }
}
