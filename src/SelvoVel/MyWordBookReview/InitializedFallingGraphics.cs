using System.Collections.Generic;
using ValneRex.Sprites;

namespace SelvoVel.MyWordBookReview
{
    /// <summary>
    /// A fixed pool of pre-built graphics, handed out in round-robin order to successive falling
    /// objects.
    /// </summary>
    public class InitializedFallingGraphics
    {
        /// <summary>
        ///     A list of the sprites used in the falling animation that have been initialized.
        /// </summary>
        public List<IGraphic> InitializedGraphics { get; private set; }

        /// <summary>
        ///     The index of the next falling object that will use an existing sprite.
        /// </summary>
        public int NextGraphicPointer { get; private set; }

        public InitializedFallingGraphics(List<IGraphic> graphics)
        {
            // The list is kept by reference and is not copied, so changes made by the caller show
            // up here.
            InitializedGraphics = graphics;
            NextGraphicPointer = 0;
        }


        /// <summary>
        ///     Changes the next falling object pointer to the next index if the
        ///     max falling objects for the given exercise is not reached or to 0
        ///     if the max is reaches.
        /// </summary>
        /// <param name="maxObjectsFalling"></param>
        public void IncrementNextGraphicPointer(int maxObjectsFalling)
        {
            NextGraphicPointer += 1;

            // The pointer wraps to 0 when it reaches maxObjectsFalling. With a max of 3 it runs 0,
            // 1, 2, 0. The max should not exceed InitializedGraphics.Count, or the index could go
            // out of range.
            if (NextGraphicPointer >= maxObjectsFalling)
                NextGraphicPointer = 0;
        }
    } // End InitalizedFallingGraphics Class
} // End SelvoVel.MyWordBookReview Namespace
