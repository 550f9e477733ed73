/*
 * Orders named groups so ranked groups come first by descending rank, unranked groups (rank -1)
 * come last, and equal ranks fall back to comparing names.
 */
namespace Actions
{
    public class RankedGroup : System.IComparable<RankedGroup>
    {
        public readonly string GroupName;
        /// <summary>
        /// -1 marks a group with no rank yet.
        /// </summary>
        public int Rank = -1;

        public RankedGroup(string groupName)
        {
            GroupName = groupName;
        }

        public int CompareTo(RankedGroup other)
        {
            if (other == null)
            {
                return 1;
            }

            if (Rank == other.Rank)
            {
                return GroupName.CompareTo(other.GroupName);
            }

            if (Rank == -1)
            {
                return 1;
            }
            if (other.Rank == -1)
            {
                return -1;
            }
            // Operands are reversed for descending order: rank 5 against rank 2 gives
            // 2.CompareTo(5), which is negative, so 5 sorts first.
            return other.Rank.CompareTo(Rank);
        }
    }
}
