/*
 * Plain data holder for a name, a GroupType, a session time, a PrintOption and an organization id.
 */
namespace ValneRex.WireEntities
{
    public class Group
    {
        public string Name { get; set; }
        public GroupType GroupType { get; set; }
        public int SessionTime { get; set; }
        public PrintOption PrintOption { get; set; }
        public string OrganizationID { get; set; }
    }
}
