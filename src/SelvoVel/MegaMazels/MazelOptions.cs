using System.Linq;
using ValneRex.Sprites;
using QuaviTix;
namespace SelvoVel.MegaMazels
{
    /// <summary>
    /// All properties have private setters and only the constructor assigns them, so an instance's
    /// settings stay fixed once built.
    /// </summary>
    public class MazelOptions
    {
        public string MediaNameNormal { get; private set; }
        public string MediaNameDrag { get; private set; }
        public string MediaNameDepressed { get; private set; }
        public IGraphic Shadow { get; private set; }
        public IAudio IAudio { get; private set; }
        public Point StartLocation { get; private set; }
        /// <param name="mediaNameNormal">This is a graphic that represents the mazel when it is not clicked</param>
        /// <param name="mediaNameDrag">This a graphic that represents the mazel when it is being draged any other mazel... (this may not be a graphic)</param>
        /// <param name="mediaNameDepressed">This a graphic that represents the mazel when it is being depressed or pulled from the image </param>
        /// <param name="shadow">This is the shadow of the mazel</param>
        /// <param name="audio">Any audio that my need to be associated with the mazel</param>
        /// <param name="startLocation">Starting screen location</param>
        public MazelOptions(string mediaNameNormal, string mediaNameDrag, string mediaNameDepressed, IGraphic shadow, IAudio audio, Point startLocation)
        {
            // Each argument is stored exactly as given, null included; nothing here checks or
            // substitutes a value, so callers must handle missing media.
            this.MediaNameNormal = mediaNameNormal;
            this.MediaNameDrag = mediaNameDrag;
            this.MediaNameDepressed = mediaNameDepressed;
            this.Shadow = shadow;
            this.IAudio = audio;
            this.StartLocation = startLocation;
        }



    }
}
