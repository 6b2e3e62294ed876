/*
 * A key/value string pair with no logic; both properties start null.
 */
namespace ValneRex.WireEntities.ActivityCompleted
{
    public class ActivitySavedData
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
