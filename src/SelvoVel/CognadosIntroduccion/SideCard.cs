/*
 * Models a side card with a picture, a Spanish label and an English label. The picture is
 * reparented to the card, so its location is relative to the card. The English label arrives only
 * through SetEnglishText, which also runs SetUp, so that call must come before SetUp or
 * SetLocation can be used. SetLocation lays out the labels according to their font size and lines
 * the shorter label up with where the longer one's text starts.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.CognadosIntroduccion
{
    internal class SideCard
    {
        private readonly IGraphic _card;

        private readonly IGraphic _graphic;

        private readonly IText _spanishText;

        private IText _englishText;

        public SideCard(IGraphic card, IGraphic graphic, IText spanishText)
        {
            _card = card;
            _graphic = graphic;
            _spanishText = spanishText;
        }

        public void SetUp()
        {
            _graphic.ChangeParentTo(_card, false);

            var oOffset = _card.Location;
            _graphic.Location = new Point(86d, 97d);
            _englishText.Location = oOffset + new Point(20d, 32d);
            _spanishText.Location = oOffset + new Point(20d, 8d);
            _card.ZIndex = 1;
            _graphic.ZIndex = 2;
            _englishText.ZIndex = 2;
            _spanishText.ZIndex = 2;

            _englishText.TextAlignment = TextAlignment.Center;
            _englishText.Resize(150d, 30d);
            _englishText.FontFamily = FontFamily.HalvarBreit;
            _englishText.FontSize = 22f;
            _spanishText.TextAlignment = TextAlignment.Center;
            _spanishText.Resize(150d, 30d);
            _spanishText.FontFamily = FontFamily.HalvarBreit;
            _spanishText.FontSize = 22f;

            _spanishText.SetColor(200, 77, 3);
            _englishText.SetColor(56, 142, 115);
        }

        /// <summary>
        /// If both widths are equal, the second argument counts as the longer one. Example: Spanish
        /// 120 wide and English 90 wide makes the Spanish label the longer one; if its first
        /// character starts at x = 15, the English label becomes left-aligned and shifts right by
        /// 18. The shift is relative to the current location, so the caller must reset the location
        /// first.
        /// </summary>
        private void CenterLongestAndLeftJustifyShortest(IText first, IText second)
        {
            var longTxt = second;
            var shortTxt = first;
            if (first.NaturalWidth > second.NaturalWidth)
            {
                longTxt = first;
                shortTxt = second;
            }

            var textOffsetX = longTxt.ConvertPositionToLocation(0).X;
            shortTxt.TextAlignment = TextAlignment.Left;
            shortTxt.Location = shortTxt.Location + new Point(textOffsetX + 3d, 0d);
        }

        public void SetEnglishText(IText englishText)
        {
            _englishText = englishText;
            SetUp();
        }

        public void SetLocation(Point location)
        {
            // Centre registration point, as in the main card's picture.
            _graphic.RegPoint = new Point(_graphic.NaturalWidth / 2, _graphic.NaturalHeight / 2);

            _card.Location = location;

            // Font size 26 and up, which SetForNextRound sets, uses the lower label offsets (30
            // and 60) instead of (8 and 32).
            if (_spanishText.FontSize >= 26)
            {
                _englishText.Location = _card.Location + new Point(12d, 60d);
                _spanishText.Location = _card.Location + new Point(12d, 30d);
            }
            else
            {
                _englishText.Location = _card.Location + new Point(12d, 32d);
                _spanishText.Location = _card.Location + new Point(12d, 8d);
            }

            CenterLongestAndLeftJustifyShortest(_spanishText, _englishText);
        }

        /// <summary>
        /// Hides the picture and enlarges both labels, so the next SetLocation uses the larger-font
        /// layout.
        /// </summary>
        public void SetForNextRound()
        {
            _englishText.FontSize = 26f;
            _spanishText.FontSize = 26f;

            _graphic.Visible = false;
        }

        public void Dispose()
        {
            _graphic.Dispose();
            _card.Dispose();
            _spanishText.Dispose();
            _englishText.Dispose();
        }
    }
}
