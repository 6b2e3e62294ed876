/*
 * Wraps a text sprite whose sentence holds the blank marker "____", together with the word that
 * belongs in it. At construction it builds the filled-in sentence. It then offers two highlighting
 * modes: an animated word-by-word highlight that maps word indices of the filled sentence back
 * onto the blanked text, and a directed-notice mode that steps through a list of words to
 * emphasize. Initialize must run first to size and align the text and forward its Pressed event,
 * and Dispose unhooks that handler. Blank geometry always comes from the first occurrence of the
 * marker, shifted into world coordinates for hit tests and the center point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.TimeSeekers {
  public class BlankSentence {
    private readonly IText _textWithBlank;
    private readonly String _correctWord;
    /// <summary>
    /// Sentence with every blank marker replaced by the correct word; it feeds the word-count
    /// difference in ResetHighlight and the text set by SubInCorrectWord.
    /// </summary>
    private readonly String _correctWordInSentence;
    private readonly List<String> _wordsToHighlight;
    private readonly IRectangleFactory _rectFactory;

    private IRectangleSprite _blankHighlightRectangle;

    /// <summary>
    /// Position in _wordsToHighlight; each DirectedNoticeHighlight call moves it on by one, and
    /// nothing here resets it.
    /// </summary>
    private int _directedNoticeHighlightIndex;

    public static String SentenceBlank = "____";
    
    public String CorrectWord {
      get { return _correctWord; }
    }

    public Double Height {
      get { return _textWithBlank.Height; }
    }

    public Boolean IsEnabled {
      get { return _textWithBlank.IsEnabled; }
    }

    public Point Location {
      set { _textWithBlank.Location = value; }
    }

    public Point BlankCenterLocation {
      get { return GetBlankRectInWorldCoords().Center; }
    }

    public EventHandler<PressEventArgs> Pressed;

    private readonly Color _alphaPurple = new Color(207,72,178,128);
    private readonly Color _orange = new Color(248, 90, 9, 255);
    private readonly Color _purple = new Color(207, 72, 178, 255);
    private readonly Color _highlightColor = new Color(219,74,46);

    public BlankSentence(IText textWithBlank, String correctWord, List<String> wordsToHighlight,
      IRectangleFactory rectFactory) {
      _textWithBlank = textWithBlank;
      _correctWord = correctWord;
      _correctWordInSentence = _textWithBlank.GetText().Replace(SentenceBlank, _correctWord);
      _wordsToHighlight = wordsToHighlight;
      _rectFactory = rectFactory;
      _directedNoticeHighlightIndex = 0;
    }

    public void Initialize() {
      _textWithBlank.Width = 625;
      _textWithBlank.TextAlignment = TextAlignment.Left;
      _textWithBlank.SetHighlightColor(_highlightColor);
      _textWithBlank.Pressed += TextWithBlankPressed;
    }

    private void TextWithBlankPressed(object sender, PressEventArgs e) {
      Pressed.RaiseEvent(this, e);
    }

    public void Enable() {
      _textWithBlank.Enable();
    }

    public void Disable() {
      _textWithBlank.Disable();
    }

    public void Highlight() {
      HighlightableHelperMethods.Highlight(_textWithBlank);
    }

    public void Unhighlight() {
      HighlightableHelperMethods.Unhighlight(_textWithBlank);
    }

    public void Gray() {
      _textWithBlank.Gray();
    }

    public void Ungray() {
      _textWithBlank.Ungray();
    }

    public void FontSize(int size) {
      _textWithBlank.FontSize = size;
    }

    #region for animated highlighted ChooseSentenceContinued SceneGroup
    /// <summary>
    /// Extra words the filled sentence has over the blanked one; for example, a blank filled with
    /// "New York" gives 1.
    /// </summary>
    int _sentenceDiff;
    int _locationInBlank;

    bool _beforeBlank;
    bool _inBlank;
    int _currIndex;
    /// <summary>
    /// Must run before each pass of HighlightWordAtIndex calls, since that method relies on these
    /// flags and counters starting fresh.
    /// </summary>
    public void ResetHighlight() {
      _beforeBlank = true;
      _inBlank = false;
      _sentenceDiff = _correctWordInSentence.SplitWords().Count() - _textWithBlank.GetText().SplitWords().Count();
      _locationInBlank = 0;
      _currIndex = 0;
    }

    /// <summary>
    /// Index counts words of the filled sentence. Example: "Go to ____ now." with "New York" gives
    /// diff 1. Index 2 meets the blank, draws its rectangle and enters the blank. Index 3 maps to 2
    /// and leaves the blank without highlighting. Index 4 maps to 3 and highlights "now".
    /// </summary>
    public void HighlightWordAtIndex(int index) {
      String[] textWithBlankWords = _textWithBlank.GetText().SplitWords();
      String[] correctSpokenWords = _correctWordInSentence.SplitWords();
      String textToHighlightNoPunctuation = correctSpokenWords[index].StripBeginningAndEndingPunctuation();
      
      if (_beforeBlank) {
        String textWithBlankNoPunctuation = textWithBlankWords[index].StripBeginningAndEndingPunctuation();
        if (textWithBlankNoPunctuation == BlankSentence.SentenceBlank) {
          HighlightBlank();
          _beforeBlank = false;
          _inBlank = true;
        }
        _currIndex = index;
      }
      else {
        // Past the blank, the filled sentence's indices run ahead of the blanked text by
        // _sentenceDiff words.
        _currIndex = index - _sentenceDiff;
      }

      if (_inBlank) {
        if (_locationInBlank < _sentenceDiff) {
          _locationInBlank++;
        }
        else
          _inBlank = false;
      }
      else { 
        // HighlightText takes a 1-based occurrence number, so earlier equal words are counted to
        // target the right copy of a repeated word.
        int instance = 1;
        for (int i = 0; i < _currIndex - 1; i++) {
          if (textWithBlankWords[i].StripBeginningAndEndingPunctuation() == textToHighlightNoPunctuation)
            instance++;
        }
        _textWithBlank.HighlightText(textToHighlightNoPunctuation, instance);
      }
    }
    #endregion for animated highlighted ChooseSentenceContinued SceneGroup

    #region for directed notice in normal ChooseSentenceContinued SceneGroup
    /// <summary>
    /// The null check makes repeat calls a no-op. The rectangle sits one z-level under the text and
    /// is parented to it, so it moves with the sentence.
    /// </summary>
    public void HighlightBlank() {
      if (_blankHighlightRectangle != null)
        return;
      Rect rectOfBlank = _textWithBlank.GetTextRects(SentenceBlank, 1).First();
      _blankHighlightRectangle = _rectFactory.Create(rectOfBlank);
      _blankHighlightRectangle.SetColor(_alphaPurple);
      _blankHighlightRectangle.ZIndex = _textWithBlank.ZIndex - 1;
      _blankHighlightRectangle.ChangeParentTo(_textWithBlank);
    }

    public void UnhighlightBlankWithRect() {
      if (_blankHighlightRectangle != null)
        _blankHighlightRectangle.Dispose();
    }

    /// <summary>
    /// The cheap whole-text test runs first, and only on a hit is the sprite tested against the
    /// blank's own rectangle.
    /// </summary>
    public Boolean IsBlankCollidingWith(ISprite sprite) {
      if (_textWithBlank.IsCollidingWith(sprite))
        return sprite.IsCollidingWith(GetBlankRectInWorldCoords());
      return false;
    }

    /// <summary>
    /// GetTextRects gives a rectangle relative to the text, so the text's X and Y are added. First
    /// throws if the blank marker is no longer in the text.
    /// </summary>
    private Rect GetBlankRectInWorldCoords() {
      Rect rect = _textWithBlank.GetTextRects(SentenceBlank, 1).First();
      rect.X += _textWithBlank.X;
      rect.Y += _textWithBlank.Y;
      return rect;
    }

    public void SubInCorrectWord() {
      _textWithBlank.SetText(_correctWordInSentence);
    }

    /// <summary>
    /// If the text is highlighted, it is recolored orange and every non-null word up to the current
    /// index is highlighted again; otherwise the color becomes purple. The current word is then
    /// enlarged by 4 points, bolded and highlighted, and the text is moved to (100, 50 +
    /// heightOffset).
    /// </summary>
    public void DirectedNoticeHighlight(Double heightOffset) {
      String nextWordToHighlight = _wordsToHighlight[_directedNoticeHighlightIndex];
      if (_textWithBlank.IsHighlighted) {
        _textWithBlank.SetHighlightColor(_orange);
        for (int i = 0; i <= _directedNoticeHighlightIndex; i++) {
          if (_wordsToHighlight[i] != null)
            _textWithBlank.HighlightText(_wordsToHighlight[i]);
        }
      }
      else {
        _textWithBlank.SetHighlightColor(_purple);
      }
      _directedNoticeHighlightIndex++;
      if (nextWordToHighlight != null) {
        // Height is saved and restored so that enlarging one word does not change the text's
        // reported height.
        Double origHeight = Height;
        _textWithBlank.SizeText(nextWordToHighlight, 1, Convert.ToInt32(_textWithBlank.FontSize) + 4);
        _textWithBlank.BoldText(nextWordToHighlight);
        _textWithBlank.HighlightText(nextWordToHighlight);
        _textWithBlank.Height = origHeight;
      }
      Location = new Point(100, 50 + heightOffset);
    }
    #endregion for directed notice in normal ChooseSentenceContinued SceneGroup

    public void Dispose() {
      // The handler is removed before disposal so the disposed text no longer raises Pressed
      // through this object.
      _textWithBlank.Pressed -= TextWithBlankPressed;
      _textWithBlank.Dispose();
    }
  }
}
