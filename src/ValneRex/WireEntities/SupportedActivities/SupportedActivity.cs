/*
 * Describes one activity a client can run and the data set numbers it accepts. Its value-based
 * hash feeds the combined hash in ClientActivitiesSupported.
 */
namespace ValneRex.WireEntities.SupportedActivities
{
    public class SupportedActivity
    {
        public string Activity { get; set; }
        public string ActivityDescription { get; set; }
        public short[] SupportedDataSetNums { get; set; }

        /// <summary>
        /// Activity and ActivityDescription must be non-null, or their GetHashCode calls throw.
        /// Starting at 13, each string is folded in as h*7+hash. When the array is present, it is
        /// seeded with its length and each number is folded in as d*17+n. For example, {1,2} gives
        /// 2, then 35, then 597. Unchecked int arithmetic wraps on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 13;
            hashCode = hashCode * 7 + Activity.GetHashCode();
            hashCode = hashCode * 7 + ActivityDescription.GetHashCode();

            if (SupportedDataSetNums != null)
            {
                var dataHashCode = SupportedDataSetNums.Length;

                for (var i = 0; i < SupportedDataSetNums.Length; i++)
                {
                    dataHashCode = dataHashCode * 17 + SupportedDataSetNums[i];
                }

                hashCode = hashCode * 7 + dataHashCode;
            }

            return hashCode;
        }

        /// <summary>
        /// Equal when activity, description and data set numbers all match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if ((obj as SupportedActivity) == null)
                return false;

            var other = (SupportedActivity)obj;
            if (Activity != other.Activity || ActivityDescription != other.ActivityDescription)
                return false;

            // A null array equals only another null array. Otherwise the numbers are compared
            // element by element, in order.
            if (SupportedDataSetNums == null || other.SupportedDataSetNums == null)
                return SupportedDataSetNums == other.SupportedDataSetNums;

            return System.Linq.Enumerable.SequenceEqual(SupportedDataSetNums, other.SupportedDataSetNums);
        }
    }
}
