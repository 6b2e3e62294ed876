/*
 * Creates one moving clickable object from a correctness flag, a seed, a media set and an object
 * id.
 */
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Media;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IMovingClickableObjectFactory
    {
        /// <summary>
        /// Background, animation, foreground and highlight names default to null, and so do the
        /// audio sequences. isForegroundText defaults to true.
        /// </summary>
        IMovingClickableObject Create(bool isCorrect, IMovingClickableObjectSeed movingClickableObjectSeed, IMediaSet mediaSet, string objectId,
            string backgroundName = null, string animationName = null, string foregroundName = null, string foregroundHighlightName = null, bool isForegroundText = true, IList<AudioSequence> audioSequences = null);
    }
}
