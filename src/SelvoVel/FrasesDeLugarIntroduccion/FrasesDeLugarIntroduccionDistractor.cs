using QuaviTix;

namespace SelvoVel.FrasesDeLugarIntroduccion
{
    /// <summary>
    /// A thing in the picture that is not a crayon: its graphic's media name and where it stands.
    /// </summary>
    public class FrasesDeLugarIntroduccionDistractor
    {
        public string Distractor { get; set; }

        public Point Location { get; set; }
    }
}
