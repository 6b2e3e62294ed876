/*
 * Arranges a reading-passage screen from sprites supplied by the caller. These are a background at
 * the origin, a text panel near the center of the 800×600 screen, a container holding an optional
 * title and the passage text, a graphic with its caption toward the panel's right, and a listen
 * button at the panel's lower right. Positions are computed from the sprites' current widths and
 * heights. Dispose disposes only the text panel, the graphic and the container.
 */
using System;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.SolveIt.Utilities
{
  public class PassageDisplay : IDisposable
  {
    private const FontFamily DefalutFont = FontFamily.Regular;
    private const FontFamily DefalutBoldFont = FontFamily.Bold;
    private const int ActivityHeight = 600;
    private const int ActivityWidth = 800;
    private ISprite _background;
    private ISprite _textBackground;
    private ISprite _passageGraphic;
    private IButtonSprite _listenButton;
    private ISprite _passageContainer;
    private IText _passageTitle;
    private IText _passageText;
    private IText _passageCaption;

    public PassageDisplay(ISprite background, 
      ISprite textBackground, 
      ISprite passageGraphic, 
      IButtonSprite listenButton, 
      ISprite passageContainer, 
      IText passageTitle, 
      IText passageText, 
      IText passageCaption)
    {
      _background = background;
      _textBackground = textBackground;
      _passageGraphic = passageGraphic;
      _listenButton = listenButton;
      _passageContainer = passageContainer;
      _passageTitle = passageTitle;
      _passageText = passageText;
      _passageCaption = passageCaption;
    }

    public void Layout()
    {
      // The title is optional; every other sprite is used without a null check.
      if (_passageTitle != null)
        _passageTitle.FontFamily = DefalutBoldFont;

      _passageText.FontFamily = DefalutFont;
      _passageCaption.FontFamily = DefalutFont;

      _background.Location = Point.Origin;
      // Centers as if the panel were 15 smaller each way. For a 700×500 panel this gives
      // (800-685)/2 = 57.5 and (600-485)/2 = 57.5, which is 7.5 right of and below the true
      // center.
      _textBackground.Location = CenterOnScreen(_textBackground.Width - 15, _textBackground.Height - 15 ); 

      _passageContainer.Width = 370;
      _passageContainer.Height = 500;
      _passageContainer.ChangeParentTo(_textBackground, false);
      _passageContainer.Location = new Point(20,0);

      if(_passageTitle != null)
      {
        _passageTitle.ChangeParentTo(_passageContainer, false);
        _passageTitle.Location = new Point(0, 5);
      }

      _passageText.ChangeParentTo(_passageContainer, false);
      _passageText.FontSize = 24;
      _passageText.CenterAndLeftJustifyOnParent();
      _passageText.VerticalContentAlignment = VerticalContentAlignment.Top;
      // The text moves 40 down from its centered position and is fitted to 500 - 50 = 450 in
      // height.
      _passageText.Y += 40;
      _passageText.FitTextToHeight(_passageContainer.Height - 50);
      
      _passageGraphic.ChangeParentTo(_textBackground, false);
      // Puts the graphic's right edge 35 inside the panel, 15 plus 20. Its top matches the passage
      // text's Y, which is relative to the container, and the container sits at y 0 in the panel.
      _passageGraphic.Location = new Point(_textBackground.Width - 15 - _passageGraphic.Width - 20, _passageText.Y);

      _passageCaption.ChangeParentTo(_passageGraphic, false);
      _passageCaption.FontSize = 12;
      _passageCaption.CenterAndLeftJustifyOnParent(10);
      _passageCaption.VerticalContentAlignment = VerticalContentAlignment.Top;
      // Puts the caption's top at the graphic's bottom edge, in the graphic's own coordinates.
      _passageCaption.Y = _passageGraphic.Height;

    
      // The button is not reparented, so the panel's X and Y are added. Panel size minus button
      // size minus 15 places the button at the panel's lower right, 15 in from each edge.
      _listenButton.Location = new Point((_textBackground.Width - _listenButton.Width + _textBackground.X - 15),(_textBackground.Height - _listenButton.Height + _textBackground.Y - 15));
    }

    private Point CenterOnScreen(double width, double height , int offsetX = 0, int offsetY = 0)
    {
      return new Point((ActivityWidth - width) / 2 + offsetX, (ActivityHeight - height) / 2 + offsetY);
    }

    public void Dispose()
    {
      _textBackground.Dispose();
      _passageGraphic.Dispose();
      _passageContainer.Dispose();
    }
  }
}
