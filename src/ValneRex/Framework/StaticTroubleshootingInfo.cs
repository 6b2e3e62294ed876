/*
 * Supplies troubleshooting text fixed at construction, though the public setter on Info still
 * allows it to be replaced.
 */
namespace ValneRex.Framework
{
    public class StaticTroubleshootingInfo : ITroubleshootingInfo
    {
        private readonly string _text;

        public StaticTroubleshootingInfo(string text)
        {
            Info = text;
        }

        public string Info { get; set; }
    }
}
