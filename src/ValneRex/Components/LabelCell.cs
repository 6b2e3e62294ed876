/*
 * Wraps a cell rectangle with a word-wrapped text label parented to it, sized to the default cell
 * dimensions and recentred whenever the cell is moved. Font size is tracked in a field alongside
 * the label so it can be read back.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public class LabelCell : Cell
    {
        private readonly IText _label;

        private double _fontSize = 24;


        public LabelCell(IRectangleSprite rect, IText label, double fontSize)
            : base(rect)
        {
            _fontSize = fontSize;
            _label = label;
            // Parent the label to the inherited cell sprite so that later centring is done
            // relative to that cell.
            _label.ChangeParentTo(_cell, false);
            _label.FontSize = _fontSize;
            _label.Width = DefaultCellWidth;
            _label.Height = DefaultCellHeight;
            _label.FitTextToHeight(DefaultCellHeight);
            _label.WordWrap = true;
        }


        public IText TextSprite
        {
            get
            {
                return _label;
            }
        }


        public void SetCellLocation(Point location)
        {
            // set inherited cell location
            base.SetCellLocation(location);

            // Runs after the base call so centring uses the cell's new location.
            _label.CenterOnParent();
        }


        public void ShowLabel()
        {
            _label.Visible = true;
        }


        public void HideLabel()
        {
            _label.Visible = false;
        }

        public void SetText(string text)
        {
            _label.SetText(text);
        }


        public string GetText()
        {
            return _label.GetText();
        }


        /// <summary>
        /// Kept in the field as well, since GetFontSize reads the field rather than the label.
        /// </summary>
        public void SetFontSize(double fontSize)
        {
            _fontSize = fontSize;
            _label.FontSize = _fontSize;
        }


        public double GetFontSize()
        {
            return _fontSize;
        }


    }
}
