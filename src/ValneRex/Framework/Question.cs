/*
 * A question item with no extra state: every argument is optional and is forwarded in the same
 * order to the Item base constructor.
 */
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public class Question : Item
    {
        public Question(string text = null, string audioMediaName = null, string graphicMediaName = null,
            IGraphic graphicMedia = null, string animationMediaName = null, IAnimation animationMedia = null,
            string videoMediaName = null, IVideo videoMedia = null, string additionalText = null) : base(text,
            audioMediaName,
            graphicMediaName, graphicMedia, animationMediaName, animationMedia, videoMediaName, videoMedia,
            additionalText)
        {
        }
    }
}
