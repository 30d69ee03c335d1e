/*
 * Wraps four boolean columns (a destination, an origin and two optional potential blockers) and
 * reads fixed slots of each as named flags. Slot 1 is the low flag, slot 2 the high flag and slot
 * 3 the floor flag, and a column has standing room only when both its low and high flags are set.
 */
namespace SeltaVel.Pathfinding
{
    public class BlockerInfo
    {   
        /// <summary>
        /// Set only by the constructors; the arrays are stored as given, so later changes to the
        /// caller's array show through these properties.
        /// </summary>
        public bool[] ToColumn { get; private set; }

        public bool[] FromColumn { get; private set; }
        
        public bool[] PotentialBlockerColumn1 { get; set; }
        
        public bool[] PotentialBlockerColumn2 { get; set; }

        /// <summary>
        /// Leaves both blocker columns null, so any Blocker* property throws until the matching
        /// setter assigns an array.
        /// </summary>
        public BlockerInfo(bool[] to, bool[] from)
        {
            ToColumn   = to;
            FromColumn = from;
        }

        public BlockerInfo(bool[] to, bool[] from, bool[] aux1, bool[] aux2)
        {
            ToColumn   = to;
            FromColumn = from;

            PotentialBlockerColumn1 = aux1;
            PotentialBlockerColumn2 = aux2;
        }
        
        /// <summary>
        /// Every column read here needs at least four entries: the properties use indices 1, 2 and
        /// 3, and index 0 is never read in this class.
        /// </summary>
        public bool ToLow => ToColumn[1];
        
        public bool ToHigh => ToColumn[2];
        
        public bool ToFloorIsPresent => ToColumn[3];

        public bool FromLow => FromColumn[1];

        public bool FromHigh => FromColumn[2];

        public bool FromFloorIsPresent => FromColumn[3];

        public bool Blocker1Low => PotentialBlockerColumn1[1];

        public bool Blocker1High => PotentialBlockerColumn1[2];

        public bool Blocker1FloorIsPresent => PotentialBlockerColumn1[3];
        
        public bool Blocker2Low => PotentialBlockerColumn2[1];

        public bool Blocker2High => PotentialBlockerColumn2[2];

        public bool Blocker2FloorIsPresent => PotentialBlockerColumn2[3];

        /// <summary>
        /// Needs both flags, e.g. low true and high false gives false.
        /// </summary>
        public bool ToStandingRoom => ToLow && ToHigh;
        
        public bool FromStandingRoom => FromLow && FromHigh;
        
        public bool Blocker1StandingRoom => Blocker1Low && Blocker1High;
        
        public bool Blocker2StandingRoom => Blocker2Low && Blocker2High;
    }
}
