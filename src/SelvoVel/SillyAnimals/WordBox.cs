/*
 * Shows one word as a white rectangle with centered text and a hidden highlight graphic parented
 * to it, plus a dialog audio clip for the word. The constructor only creates the parts from
 * factories using WordBoxData; Initialize must run next to style the text, center the highlight
 * and attach both to the rectangle. Location moves the rectangle itself, and Highlight and
 * Unhighlight only toggle the highlight's visibility. Download hands back wait events for the two
 * media that need fetching, and Dispose releases the children before the rectangle.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Sprites;
using ValneRex.Media;

namespace SelvoVel.SillyAnimals
{
    public class WordBox
    {
        private readonly IRectangleSprite _targetWordBox;
        private readonly IGraphic _targetWordBoxHighlight;          
        private readonly IText _targetWord;

        public IAudio WordAudio { get; set; }        

        public WordBox(IMediaSet mediaSet, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory,
            ITextFactory textFactory, IAudioFactory audioFactory, WordBoxData boxData) 
        {
            _targetWordBox = rectangleFactory.Create(boxData.BoxRect);

            _targetWordBoxHighlight = graphicFactory.Create(mediaSet, boxData.WordBoxHighlightName);

            _targetWord = textFactory.Create(boxData.WordText);

            WordAudio = audioFactory.Create(mediaSet, boxData.WordAudioName, AudioType.Dialog);
        }

        /// <summary>
        /// Must run after construction and before Highlight is used, since it sets the highlight's
        /// position and parent.
        /// </summary>
        public void Initialize()
        {
            _targetWordBox.SetColor(Colors.White);

            _targetWord.Location = Point.Origin;
            // Matching the box width lets centered alignment center the word inside the box rather
            // than within the text's own width.
            _targetWord.Width = _targetWordBox.Width;
            _targetWord.TextAlignment = TextAlignment.Centered;
            _targetWord.ChangeParentTo(_targetWordBox);

            // Offsets the highlight so its center meets the box's center, e.g. box center (100,50)
            // and highlight center (110,60) give location (-10,-10), so a larger highlight
            // overhangs evenly on all sides.
            _targetWordBoxHighlight.Location = _targetWordBox.ScreenRect.RelativeCenter - _targetWordBoxHighlight.ScreenRect.RelativeCenter;
            _targetWordBoxHighlight.Visible = false;           
            _targetWordBoxHighlight.ChangeParentTo(_targetWordBox);
            
        }

        public Point Location
        {
            get { return _targetWordBox.Location; }
            set { _targetWordBox.Location = value; }
        }

        public double FontSize
        {
            get { return _targetWord.FontSize; }
            set { _targetWord.FontSize = value; }
        }

        public void Highlight()
        {
            _targetWordBoxHighlight.Visible = true;
        }

        public void Unhighlight()
        {
            _targetWordBoxHighlight.Visible = false;
        }

        /// <summary>
        /// Only the audio and the highlight graphic are returned; the rectangle and text come from
        /// factories without media names.
        /// </summary>
        public WaitEvent[] Download()
        {
            return new[]
                   { WordAudio.Download(), 
                     _targetWordBoxHighlight.Download()
                   };
        }

        /// <summary>
        /// Children are disposed before the rectangle they were parented to.
        /// </summary>
        public void Dispose()
        {
            _targetWord.Dispose();
            _targetWordBoxHighlight.Dispose();
            _targetWordBox.Dispose();
    
        }
    }
}
