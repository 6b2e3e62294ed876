/*
 * Sums up the activities a client supports as one integer, built from the order-sensitive
 * combination of each SupportedActivity hash. Instances are compared by that integer.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValneRex.WireEntities.SupportedActivities
{
    public class ClientActivitiesSupported
    {
        public int ClientActivitySupport
        {
            get { return GetHashCode(); }
        }

        public IEnumerable<SupportedActivity> SupportedActivities { get; set; }

        /// <summary>
        /// SupportedActivities must be non-null, because ToList throws on null. The hash starts at
        /// the count, then each item is folded in as h*17+item. Two activities with hashes a and b
        /// give (2*17+a)*17+b, so reordering the items changes the result.
        /// </summary>
        public override int GetHashCode()
        {
            var list = SupportedActivities.ToList();

            var activitiesHashCode = list.Count;
            foreach (var supportedActivity in list)
            {
                activitiesHashCode = activitiesHashCode * 17 + supportedActivity.GetHashCode();
            }

            return activitiesHashCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if ((obj as ClientActivitiesSupported) == null)
                return false;

            // Equality is hash equality, so it follows the same order-sensitive rule.
            return GetHashCode() == obj.GetHashCode();
        }
    }
}
