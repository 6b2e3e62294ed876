using System.Collections.Generic;
using QuaviTix;
using ValneRex.Framework;

namespace ValneRex.Components.HiddenObjectsComponent
{
    /// <summary>
    /// Shows the review copies of the hidden objects at their review locations, fading each to the
    /// opacity for a correct or an incorrect find.
    /// </summary>
    public class ShowReviewObjects : InstructionAction
    {
        /// <summary>
        /// Where each review object goes, in the order of the objects.
        /// </summary>
        public List<Point> ReviewObjectLocations { get; set; }

        public int ReviewObjectZIndex { get; set; }

        /// <summary>
        /// Length of the fade.
        /// </summary>
        public int Milliseconds { get; set; }

        public float CorrectOpacity { get; set; }

        public float IncorrectOpacity { get; set; }

        /// <summary>
        /// Hold the instructions until the fades end.
        /// </summary>
        public bool Wait { get; set; }
    }
}
