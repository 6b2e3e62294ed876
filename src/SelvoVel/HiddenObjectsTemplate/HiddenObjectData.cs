/*
 * Holds one hidden object read from a dataset row: its media, audio, text, display type and a
 * correctness flag that may be unknown.
 */
namespace SelvoVel.HiddenObjectsTemplate
{
    public class HiddenObjectData
    {
        public string MediaName;
        public string AudioName;
        public bool IsAnimated;
        public HiddenObjectType Type;
        public string Text;

        public bool? IsCorrect;
    }
}
