/*
 * Builds a toy's eight piece graphics and its assembled graphic through the activity, naming them
 * from the given prefix and full-toy name.
 */
using System.Collections.Generic;
using ValneRex.Sprites;

namespace SelvoVel.SoundStretch
{
    public class SoundStretchToy
    {
        public List<IGraphic> Pieces { get; set; }
        public IGraphic AssembledToy { get; set; }

        public SoundStretchToy(Activity act, string toyPrefix, string fullToy)
        {

            Pieces = new List<IGraphic>();

            // Piece names are numbered 1 to 8, so the prefix "toy" gives "toy1" through "toy8",
            // and Pieces[c] holds piece c + 1.
            for (var c = 0; c < 8; c++)
            {
                Pieces.Add(act.InitializeGraphic(toyPrefix + (c + 1), null, false, true));
            }

            AssembledToy = act.InitializeGraphic(fullToy, null, false, true);

        }

    }

}
