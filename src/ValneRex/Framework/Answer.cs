/*
 * A question-answer item that forwards all of its text and media arguments to the Item base and
 * adds only a read-only correctness flag.
 */
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public class Answer : Item
    {
        public bool IsCorrect { get; private set; }

        /// <summary>
        /// Only isCorrect is required; every media argument defaults to null.
        /// </summary>
        public Answer(bool isCorrect, string text = null, string audioMediaName = null, string graphicMediaName = null,
            IGraphic graphicMedia = null, string animationMediaName = null, IAnimation animationMedia = null,
            string videoMediaName = null, IVideo videoMedia = null, string additionalText = null) : base(text,
            audioMediaName, graphicMediaName, graphicMedia, animationMediaName, animationMedia, videoMediaName,
            videoMedia, additionalText)
        {
            IsCorrect = isCorrect;
        }
    }
}
