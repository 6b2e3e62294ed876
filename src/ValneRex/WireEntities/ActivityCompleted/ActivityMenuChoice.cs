/*
 * Wire entity carrying one Action string, with no logic or defaults.
 */
namespace ValneRex.WireEntities.ActivityCompleted
{
    public class ActivityMenuChoice
    {
        public string Action { get; set; }
    }
}
