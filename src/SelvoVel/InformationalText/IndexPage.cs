/*
 * Builds an index page from newline-separated text, with one left-aligned text line per input line
 * stacked under an "Index" title. A line that is a single character is pushed 10 pixels lower, and
 * the lines below it shift by the same amount. Enable and Disable toggle only the index lines, and
 * Dispose frees the title and every line.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.InformationalText
{
    public class IndexPage : TextBookPage, IDisposable
    {
        #region Constant Variables

        private const int TITLE_FONT_SIZE = 24;
        private const int WORD_FONT_SIZE = 20;

        private const double FONT_TO_PIXEL_RATIO = 4.0/3.0;
        private const FontFamily NORMAL_FONT = FontFamily.Arial;

        #endregion

        public IText Title { get; private set; }
        public List<IText> IndexLines { get; private set; }

        public IndexPage(Activity activity, TextBook parentBook, string indexText,double width = 355, double height = 547) : base(activity, parentBook, Side.Right, null, width, height)
        {
            // Splitting on '\n' alone means every newline yields one line, including an empty one
            // for a trailing newline.
            var lines = indexText.Split('\n');
            Type = ContentType.Index;

            var i = 0;
            double textWidth = Background.Width - 8;
            Title = Activity.InitializeText("Index", textWidth, 32,
                new Point(20,7), Background, TITLE_FONT_SIZE, autoResize:true);
            Title.TextAlignment = TextAlignment.Left;
            // Lines start just below the title, which sits at y = 7 with height 32.
            double nextLineY = 41;
            IndexLines = new List<IText>();
            foreach (var line in lines)
            {
                // lines[i] is the same string as line, because i counts the iterations.
                IndexLines.Add(Activity.InitializeText(lines[i], textWidth, 28.666666666666664,  new Point(20, nextLineY),
                    Background, WORD_FONT_SIZE, autoResize:true));
                IndexLines[i].TextAlignment = TextAlignment.Left;
                IndexLines[i].FontFamily = FontFamily.Arial;
                // With nextLineY at 41, a one-character line moves to y = 51 and the following
                // line starts at 51 plus this line's height.
                if (line.Length == 1)
                {
                    IndexLines[i].Location = new Point(IndexLines[i].Location.X, IndexLines[i].Location.Y + 10);
                    nextLineY += 10;
                }
                // The height is read after autoResize, so each line's wrapped height sets the next
                // line's position.
                nextLineY += IndexLines[i].Height;
                i++;
            }
        }

        public override void Enable()
        {
            EnableIndexLines();
        }

        public override void Disable()
        {
            DisableIndexLines();
        }
  
        public void EnableIndexLines()
        {
            IndexLines.ForEach(text => text.Enable());
        }

        public void DisableIndexLines()
        {
            IndexLines.ForEach(text => text.Disable());
        }

        public void Dispose()
        {
            Title.Dispose();
            foreach (var indexLine in IndexLines)
            {
                indexLine.Dispose();
            }
        }
    }
}
