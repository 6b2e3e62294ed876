/*
 * Describes which activities a client supports: a nullable all-supported flag, plus integer white
 * and black lists.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities 
{
    public class ClientActivitySupport
    {
        public bool? AllActivitiesSupportedByClient { get; set; }
        public IEnumerable<int> ClientSupportedActivitiesWhiteList { get; set; }
        public IEnumerable<int> ClientSupportedActivitiesBlackList { get; set; }
    }
}
