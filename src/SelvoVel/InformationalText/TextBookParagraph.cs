using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using QuaviTix;
using ValneRex.Sprites;
using System.Text.RegularExpressions;

namespace SelvoVel.InformationalText
{
    public class TextBookParagraph : IDisposable
    {
        #region CONSTANTS
        public const int TITLE_FONT_SIZE = 24;
        const int HEADING_FONT_SIZE = 20;
        const double FONT_TO_PIXEL_RATIO = 1.3333333333333333d;
        const FontFamily BOLD_FONT = FontFamily.Inconsolata_Boldff2c;
        const FontFamily NORMAL_FONT = FontFamily.Inconsolata_Regularc34b;
        #endregion

        private readonly Activity _activity;
        private int _fontSize;
        private FontFamily _font;
        private readonly ReadablePage _parentPage;
        private string _taggedText;
        private string _plainText;
        private readonly int _paraFontSize;

        #region Public Properties
        public ParagraphType Type { get; private set; }
        public bool IsTitle { get { return Type == ParagraphType.Title; } }
        public bool IsHeading { get { return Type == ParagraphType.Heading; } }
        public bool IsParagraph { get { return Type == ParagraphType.Paragraph; } }

        /// <summary>
        /// If this is just a paragraph and if it is the first text directly following the title, then
        /// make the contents bold of the paragraph. 
        /// </summary>
        public bool IsTextAfterTitle { get; private set; }

        /// <summary>
        /// If this is the first paragraph(not title) this should be 0
        /// </summary>
        public int Index { get; private set; }

        public List<IText> Texts { get; private set; }

        public Point Location
        {
            get
            {
                if (Texts != null && Texts.Count > 0)
                    return Texts[0].Location;
                else
                    return new Point(-10000, -10000);
            }
        }

        public double Height
        {
            get
            {
                double height = 0;
                if (Texts == null || Texts.Count <= 0)
                    return height;
                else
                {
                    double x = 0;
                    foreach (IText text in Texts)
                        x += text.Height;
                    // Height is the sum of line heights, which include the 2 pixel overlap that
                    // the next line's start absorbs.
                    height += x;
                    return height;
                }
            }
        }

        public double Width
        {
            get
            {
                double width = 0;
                if (Texts == null || Texts.Count <= 0)
                    return width;
                else
                {
                    foreach (IText text in Texts)
                        width = (text.Width > width) ? text.Width : width;
                    return width;
                }
            }
        }
        #endregion

        public TextBookParagraph(Activity activity, ReadablePage parentPage, string taggedText, int paraFontSize, int index, double startingY, bool isFirstParagraph = false)
        {
            this._activity = activity;
            this._taggedText = taggedText;
            this._parentPage = parentPage;
            this._paraFontSize = paraFontSize;
            this.Index = index;
            this.IsTextAfterTitle = isFirstParagraph;
            ParseTags();
            this.CreateTexts(parentPage, startingY);
        }

        #region Private Methods
        //Remove the tags and get the font properties
        private void ParseTags()
        {
            //pull out the global properties first
            if (_taggedText.StartsWith("<h1>") && _taggedText.EndsWith("</h1>"))
            {
                Type = ParagraphType.Title;
                // Removes "<h1>" and "</h1>": 4 characters from the front and 9 in all. The <h2>
                // and <p> branches use the same arithmetic with their own tag lengths.
                this._taggedText = _taggedText.Substring(4, _taggedText.Length - 9);
                this._fontSize = TITLE_FONT_SIZE;
                this._font = BOLD_FONT;
            }
            else if (_taggedText.StartsWith("<h2>") && _taggedText.EndsWith("</h2>"))
            {
                Type = ParagraphType.Heading;
                this._taggedText = _taggedText.Substring(4, _taggedText.Length - 9);
                this._fontSize = HEADING_FONT_SIZE;
                this._font = BOLD_FONT;
            }
            else if (_taggedText.StartsWith("<p>") && _taggedText.EndsWith("</p>"))
            {
                Type = ParagraphType.Paragraph;
                //cut out the starter tag
                this._taggedText = _taggedText.Substring(3, _taggedText.Length - 7);
                _fontSize = _paraFontSize;
                _font = NORMAL_FONT;
            }
            else
                throw new ArgumentException("The following taggedText is not properly tagged: " + _taggedText);

            // Inline markup is removed only after the outer tag has chosen the font, and the
            // non-greedy match strips each tag separately.
            this._plainText = Regex.Replace(this._taggedText, @"<.*?>", string.Empty);
        }

        /// <summary>
        /// Sets the coords and dimensions, takes into consideration the existence of other page images and
        /// adjusts the lenth of the string, font size, etc.
        /// </summary>
        public void CreateTexts(ReadablePage parentPage, double startingY)
        {
            Texts = new List<IText>();
            // Font points convert to pixels at 4/3, so a 24 point title gives a 32 pixel line.
            double lineHeight = _fontSize * FONT_TO_PIXEL_RATIO;
            bool morePageSpace = true;
            string remainingTextToDisplay = _plainText;

            List<VisualAid> images = _parentPage.Images.Cast<VisualAid>().ToList();
            if (_parentPage.Sidebar != null)
            {
                images.Add(_parentPage.Sidebar);
            }
            if(_parentPage.Chart != null)
            {
                images.Add(_parentPage.Chart);
            }
            // Each image rect is padded 8 to the left, 4 above, 10 to the right and 4 below, so a
            // 100x50 image at (200,30) blocks (192,26) to (310,84).
            var imageRects = images.Select(image => new Rect(image.PageLocation.X - 8, //default padding consideration
                                                             image.PageLocation.Y - 4,
                                                             image.Width + 18,
                                                             image.Height + 8)).ToList(); //another default padding
            //Calculate box dimensions
            while (morePageSpace)
            {
                Rect boxDimension = CalculateBoxDimensions(4, startingY, imageRects, lineHeight); 

                var text = _activity.InitializeText(string.Empty, parentPage.Background);
                Texts.Add(text);
                int titlePademping = 0;
                switch(Type)
                {
                    case ParagraphType.Title:
                        // The title gets 14 extra pixels of width beyond the measured box.
                        titlePademping = 14;
                        break;
                }
                text.Width = boxDimension.Width + titlePademping;
                text.Location = new Point(boxDimension.X, boxDimension.Y);
                text.SetColor(Colors.Black);
                text.FontSize = _fontSize;
                text.FontFamily = _font;
                text.SetText(remainingTextToDisplay);
                text.SetHighlightColor(PageDefaults.TEXT_COLOR);

                int lastCharPosition = GetLastVisibleCharPosition(text);
                // The line is the last one when the measured break reaches the final character, or
                // when nothing is left to place; an empty paragraph still gets one empty text.
                if (lastCharPosition >= remainingTextToDisplay.Length - 1 || remainingTextToDisplay == "")
                {
                    morePageSpace = false;
                }
                else
                {
                    // Cut at the word break so the next line resumes right after it. Example:
                    // break at 41 keeps characters 0..41 and the next text starts at 42.
                    text.SetText(remainingTextToDisplay.Substring(0, lastCharPosition + 1));
                    // Subtracting 2 lets consecutive lines overlap slightly so the paragraph does
                    // not look double spaced.
                    startingY += boxDimension.Height - 2;
                    remainingTextToDisplay = remainingTextToDisplay.Substring(lastCharPosition + 1);
                }
                text.Height = boxDimension.Height;
            }
        }

        private Rect CalculateBoxDimensions(double startingX, double startingY, List<Rect> imageRects, double lineHeight)
        {
            double width = _parentPage.Background.Width - startingX - 4; //the 4 is for the default padding of the text
            double height = lineHeight;
            Rect boxDimension = new Rect(startingX, startingY, width, height);

            // A line whose top-left or bottom-left corner falls inside an image cannot start
            // there, so the box is moved to 4 pixels below that image and measured again.
            Rect? intersectingFirstCharRect = IsFirstCharInRect(new Point(startingX, startingY), imageRects, lineHeight);

            if (intersectingFirstCharRect != null)
            {
                double newStartY = intersectingFirstCharRect.Value.Y + intersectingFirstCharRect.Value.Height + 4;
                // The recursion stops once the moved start is no longer inside any rect; rects
                // that overlap vertically can chain several moves.
                boxDimension = CalculateBoxDimensions(startingX, newStartY, imageRects, lineHeight);
            }
            else
            {
                var intersectingImageRect = IsVerticalConflict(startingY, lineHeight, imageRects);
                if (intersectingImageRect != null)
                {
                    // Only the first image overlapping the line's height is subtracted from the
                    // width, so the line runs beside it rather than through it.
                    boxDimension.Width -= intersectingImageRect.Value.Width;
                }
            }
            return boxDimension;
        }

        private Rect? IsVerticalConflict(double startingY, double lineHeight, IEnumerable<Rect> images)
        {
            return (from image in images.Select(image => new
            {image,
            conflict = (startingY > image.Y && startingY < image.Y + image.Height)
                 || ((startingY + lineHeight) > image.Y && (startingY + lineHeight) < (image.Y + image.Height))})
                 where image.conflict
                 select (Rect?)image.image).FirstOrDefault();
        }

        /// <summary>
        /// Determines if the first(first two?) character(s) of the line is/are in an image.
        /// </summary>
        private Rect? IsFirstCharInRect(Point p, IEnumerable<Rect> rects, double lineHeight)
        {
            foreach (Rect rect in rects.Where(rect => rect.Contains(p) || rect.Contains(new Point(p.X, p.Y + lineHeight))))
            {
                return rect;
            }
            return null;
        }

        /// <summary>
        /// Gets the first position which is not visible, then removes all the white space or punctuation in that line
        /// and returns the last of those positions + 1.
        /// </summary>
        private int GetLastVisibleCharPosition(IText text)
        {
            string txtToShow = text.GetText() ?? String.Empty;
            //the first occurance of a white space or punctuation char is the spot
            int index;
            // ReSharper disable once RedundantAssignment
            bool previousWhiteSpace = false;
            for (index = 0; index < txtToShow.Length; index++)
            {
                var txtChar = text.GetText().Substring(index, 1); //not the most efficient for large strings, so be careful!
                // A hyphen is treated like whitespace, so a hyphenated word may be split after the
                // hyphen.
                var currentWhiteSpace = Char.IsWhiteSpace(txtChar, 0) || txtChar[0] == '-'; //hyphen counts as a word break
                // Positions inside a word are skipped; only a transition into or out of whitespace
                // is measured, which keeps ConvertPositionToLocation calls to word boundaries.
                if (!currentWhiteSpace && !previousWhiteSpace) continue;
                //if the white spaces change then it is a word spot, start focus on white spaces from now on.
                previousWhiteSpace = currentWhiteSpace;
                var characterLocation = text.ConvertPositionToLocation(index);
                // Y greater than 0 means this boundary has wrapped onto a second line, so
                // everything before it fits on the first.
                if (characterLocation.Y > 0) //0 is inclusive here
                    break; //break out at the first word and remove all white space until we get to the last word.
            }
            // The returned value is the index before the wrapped boundary. If the loop ends
            // without wrapping it is Length - 1, which tells the caller the whole string fits.
            return index - 1;
        }
        #endregion

        #region IDisposable region

        public void Dispose()
        {
            // Texts is set in the constructor, so every created line is disposed here.
            foreach(IText text in Texts)
            {
                text.Dispose();
            }
        }

        #endregion
    }
}
