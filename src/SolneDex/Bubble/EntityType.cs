/*
 * Defines wall and entity kinds and converts entity kinds to and from their enum member names.
 */
namespace SolneDex.Bubble
{
    public class EntityType
    {
        public enum WallType
        {
            None, Left, Right, Roof
        }

        public enum Type
        {
            #region deprecate
            /// <summary>
            /// Values in this region are implicit, so None through CollectionDiamond are 0 to 5.
            /// </summary>
            None = 0,
            BubbleRender,
            ShooterDot,
            Wall,
            EmptyGrid,
            CollectionDiamond,
            #endregion

            #region normal
            /// <summary>
            /// From here on values are explicit; 6 to 51, 74 to 79 and 86 to 99 are unassigned.
            /// </summary>
            BucketScore = 52,
            BubbleScore = 53,
            DragonFly = 54,
            GadagetScore = 55,

            PipiActor = 56,
            AwardEffect = 57,
            LavaEffect = 58,
            DragonActor = 59,

            BubbleSlot = 60,
            BubbleLogic = 61,
            RegularBubbleShootable = 62,
            FireBubbleShootable = 63,

            AlphaPlane = 64,

            SfxSound = 65,

            GetStar = 66,
            PointForce = 67,
            Balloon = 68,
            PipiHelper = 69,
            AssimilateSkillEffect = 70,
            BurnSkillEffect = 71,

            IceSkillEffect = 72,

            IceDissolve = 73,
            #endregion

            #region visaulEffect

            VisualEffect_Award = 80,
            VisualEffect_Award10 = 81,
            VisualEffect_Get_Star = 82,
            VisualEffect_Lightning = 83,
            VisualEffect_Balloon = 84,
            VisualEffect_Assimilate = 85,

            #endregion

            #region Particles
            Particle_Thunder = 100,
            /// <summary>
            /// The following members count up implicitly from 100, so Particle_Bucket_Collection is
            /// 110 and End is 111.
            /// </summary>
            Particle_Lightening_Energy,
            Particle_Lightening_Explode,
            Particle_Bubble_Burst,
            Particle_Bubble_Ring,
            Particle_Cherry_Explode,
            Particle_Cloud_Explode,
            Particle_Ice_Break,
            Particle_Wood_Break,
            Particle_Wood_Explode,
            Particle_Bucket_Collection,
            #endregion
            End
        }

        public static Type NameToType(string name)
        {
            // Only an exact, case-sensitive member name matches; any other string, including a
            // numeric one such as "68", maps to None rather than throwing, e.g. "Balloon" gives
            // Type.Balloon but "balloon" gives None.
            if (!System.Enum.IsDefined(typeof(Type), name)) return Type.None;
            return (Type)System.Enum.Parse(typeof(Type), name);
        }

        public static string TypeToName(Type type)
        {
            // Returns the member name, which NameToType maps back for defined values; an undefined
            // numeric value yields its number as text.
            return type.ToString();
        }
    }
}
