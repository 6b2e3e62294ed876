/*
 * Builds and runs one multiple-choice question: a question text with an optional speaker button
 * and question audio, an optional graphic organizer, and a stack of UnderstandWhatIReadAnswer rows
 * inside an answers container. The constructor creates every sprite and answer and hands each
 * answer this question, so the answer can read layout settings and report presses. Download
 * gathers the wait events for the media. Layout places everything from top to bottom and can
 * shuffle the display order of the answers. Selection is kept as a data-order index: an answer's
 * press calls SelectAnswer, and GetAnswerAtVisualIndex maps screen positions back to data indexes.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using SelvoVel.Extensions;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.UnderstandWhatIRead
{
    public class UnderstandWhatIReadQuestion : IDisposable
    {
        #region Fields

        #region Events

        /// <summary>
        /// Raised by SelectAnswer with the chosen answer as sender.
        /// </summary>
        private EventHandler<PressEventArgs> _answerSelected;
        /// <summary>
        /// Raised when the question's speaker button finishes a press, with the button as sender.
        /// </summary>
        private EventHandler<PressEventArgs> _speakerPressed;

        #endregion

        #region Private Members

        /// <summary>
        /// Supplies randomness to the Shuffle of the display order in Layout.
        /// </summary>
        private readonly IRandomFactory _randomFactory;

        /// <summary>
        /// Plays the question audio and is passed on to each answer for its own audio; it is null
        /// when the caller does not supply one.
        /// </summary>
        private readonly IAudioManager _audioManager;

        //Sprites
        private readonly IButtonSprite _questionSpeakerButton;
        /// <summary>
        /// Created only when _hasGraphicOrganizer is true.
        /// </summary>
        private readonly IGraphic _graphicOrganizer;
        /// <summary>
        /// Like the speaker button, this exists only when _playsQaAudio is true, and every use
        /// checks that flag first.
        /// </summary>
        private readonly IAudio _questionAudio;
        private readonly IText _questionText;

        private readonly IRectangleSprite _questionContainer;
        private readonly IRectangleSprite _answersContainer;

        /// <summary>
        /// Answers in data order; SelectedAnswer, VisualDisableAnswer and
        /// VisualDisableIncorrectAnswers all use indexes into this list.
        /// </summary>
        private readonly List<UnderstandWhatIReadAnswer> _questionAnswers;
        /// <summary>
        /// Maps each display position to a data index; Layout fills it.
        /// </summary>
        private readonly Dictionary<int, int> _visualToAnswerIndex; 

        //Properties like Color that are used in things like highlighting need to be passed down to their respective children.
        private readonly FontFamily _fontFamily;
        private readonly Color _highlightColor;

        //Various layout properties that need to be passed down to their respective children.
        private readonly int _questionWidth;
        private readonly int _answerMargin;
        /// <summary>
        /// Base spacing unit: it is the gap beside the speaker and around the graphic organizer,
        /// and half of it is the gap beside each answer's radio button.
        /// </summary>
        private readonly int _layoutBuffer;

        private readonly string _questionName;
        private readonly uint _questionFontSize;

        private readonly bool _shuffleAnswers;
        private readonly bool _hasGraphicOrganizer;
        private readonly bool _playsQaAudio;

        #endregion

      

        #endregion

        #region Shared
        public IButtonSprite QuestionSpeakerButton
        {
            get { return _questionSpeakerButton; }
        }

        public IGraphic GraphicOrganizer
        {
            get { return _graphicOrganizer; }
        }

        //This audio set here is for the question, not the answers
        public IAudio QuestionAudio
        {
            get { return _questionAudio; }
        }

        public IText QuestionText
        {
            get { return _questionText; }
        }

        public IRectangleSprite QuestionContainer
        {
            get { return _questionContainer; }
        }

        public IRectangleSprite AnswersContainer
        {
            get { return _answersContainer; }
        }

        public List<UnderstandWhatIReadAnswer> QuestionAnswers
        {
            get { return _questionAnswers; }
        }

        public Point Location
        {
            get { return _questionContainer.Location; }
            set { _questionContainer.Location = value; }
        }

        /// <summary>
        /// Each answer reads this and the settings below in its constructor or its Layout.
        /// </summary>
        public Color HighlightColor
        {
            get { return _highlightColor; }
        }

        public int QuestionWidth
        {
            get { return _questionWidth; }
        }

        public int LayoutBuffer
        {
            get { return _layoutBuffer; }
        }

        public FontFamily FontFamily
        {
            get { return _fontFamily; }
        }

        public string QuestionName
        {
            get { return _questionName; }
        }

        /// <summary>
        /// -1 means no answer is selected; otherwise it is a data-order index into
        /// _questionAnswers.
        /// </summary>
        private int _curAnswerSelection = -1;
        public int SelectedAnswer
        {
            get { return _curAnswerSelection; }
        }

        public bool PlaysQaAudio
        {
            get { return _playsQaAudio; }
        }

        #endregion

        public bool Visible
        {
            get { return _questionContainer.Visible; }
            set { _questionContainer.Visible = value; }
        }

        public event EventHandler<PressEventArgs> AnswerSelected
        {
            add { _answerSelected += value; }
            remove { _answerSelected -= value; }
        }

        public event EventHandler<PressEventArgs> SpeakerPressed
        {
            add { _speakerPressed += value; }
            remove { _speakerPressed -= value; }
        }
    
        #region Init

        /// <summary>
        /// Fields are assigned before the answers are built, because each answer's constructor
        /// reads HighlightColor, QuestionWidth, PlaysQaAudio and QuestionName through this.
        /// </summary>
        public UnderstandWhatIReadQuestion(IMediaSet mediaSet,
                                           IFactory factory,
                                           string questionString,
                                           List<string> questionAnswerStrings,
                                           string questionName,
                                           int questionWidth,
                                           int answerMargin,
                                           uint questionFontSize,
                                           uint answerFontSize,
                                           FontFamily fontFamily,
                                           Color highlightColor,
                                           IRandomFactory randomFactory,
                                           bool playsQaAudio   = false,
                                           bool hasGraphicOrganizer = false,
                                           bool shuffleAnswers = true,
                                           ISprite parentSprite = null,
                                           IAudioManager audioManager = null,
                                           int layoutBuffer = 10)
        {
            _randomFactory = randomFactory;
            _audioManager = audioManager;

            //Properties that need to be passed down to children
            _questionName = questionName;
            _highlightColor = highlightColor;
            _questionWidth = questionWidth;
            _answerMargin = answerMargin;
            _layoutBuffer = layoutBuffer;
            _questionFontSize = questionFontSize;
            _fontFamily = fontFamily;
            _shuffleAnswers = shuffleAnswers;
            _hasGraphicOrganizer = hasGraphicOrganizer;
            _playsQaAudio = playsQaAudio;

            // Sprites
            _questionContainer = factory.RectangleFactory.Create(parentSprite);
            _questionText = factory.TextFactory.Create(questionString, _questionContainer);

            if (_playsQaAudio)
            {
                _questionSpeakerButton = factory.ButtonFactory.Create(mediaSet, "speakerButton", "speakerButtonDown", "speakerButtonDown", _questionContainer);
                // Question audio is named question. plus the question name, alongside the answer
                // clips named answer.<name>.<n>.
                _questionAudio = factory.AudioFactory.Create(mediaSet, "question." + _questionName, AudioType.Cast, AudioRequirement.Mandatory);
            }
            

            if(_hasGraphicOrganizer)
            {
                _graphicOrganizer = factory.GraphicFactory.Create(mediaSet, "graphicOrganizer." + _questionName, _questionContainer, false);
            }
            
            
            // Answers share a child container, so Layout places the whole block with one Location
            // and each answer's Y is relative to it.
            _answersContainer = factory.RectangleFactory.Create(_questionContainer);

            

            //Question Answers
            _questionAnswers = new List<UnderstandWhatIReadAnswer>();
            // The loop index is passed as answerNum, so audio numbering follows data order, not
            // the shuffled display order.
            for(int i = 0; i < questionAnswerStrings.Count; i++)
            {
                var questionAnswerString = questionAnswerStrings[i];
                var answer = new UnderstandWhatIReadAnswer(mediaSet, factory, questionAnswerString, answerFontSize, i, this, _answersContainer, audioManager);
                _questionAnswers.Add(answer);    
            }
            
            //Needed as a lookup for when answers are shuffled (shuffling the list has to be done every time an answer is held)
            _visualToAnswerIndex = new Dictionary<int, int>();
        }

        #endregion
        #region Interface

        /// <summary>
        /// Collects waits in a fixed order: speaker button and question audio, then graphic
        /// organizer, then each answer's own waits.
        /// </summary>
        public WaitEvent[] Download()
        {
            var answerWaits = new List<WaitEvent>();

            //Speaker button for whole question
            if(_playsQaAudio)
            {
                answerWaits.Add(_questionSpeakerButton.Download());
                answerWaits.Add(_questionAudio.Download());
            }

            if (_hasGraphicOrganizer)
                answerWaits.Add(_graphicOrganizer.Download());

            //Select buttons and sounds for each answer
            foreach (var answer in _questionAnswers)
            {
                answerWaits.AddRange(answer.Download());
            }

            return answerWaits.ToArray();
        }

        /// <summary>
        /// Works from top to bottom: answerY tracks the next free vertical position as each block
        /// is placed.
        /// </summary>
        public void Layout()
        {
            #region Question Text and Speaker

            _questionText.FontSize = _questionFontSize;
            _questionText.FontFamily = _fontFamily;
            _questionText.WordWrap = true;
            _questionText.Width = _questionWidth;
            _questionText.Location = Point.Origin;

            _questionText.SetHighlightColor(_highlightColor);

            // The handler is hooked here, not in the constructor, so the speaker responds only
            // after Layout.
            if (_playsQaAudio)
            {
                _questionSpeakerButton.PressEnded += QuestionSpeakerButtonOnPressEnded;
                _questionSpeakerButton.Enable();

                // Text moves right by the button width plus buffer, e.g. a button 40 wide, buffer
                // 10 and width 600 give text at X 50 and 550 wide; the button is then centered on
                // the text height measured at that narrower width.
                var x = _questionSpeakerButton.Width + _layoutBuffer;
                _questionText.Width -= x;
                _questionText.X += x;

                _questionSpeakerButton.Location = new Point(0, (_questionText.Height - _questionSpeakerButton.Height) / 2);
            }
            

            // Start Position for items below the question text
            var answerY = _questionText.Y + _questionText.Height;

            if (_playsQaAudio)
            {
                // Answers start below whichever ends lower, the text or the speaker, since one
                // line of text can be shorter than the button.
                answerY = Math.Max(answerY, _questionSpeakerButton.Y + _questionSpeakerButton.Height);
            }

            #endregion

            if (_hasGraphicOrganizer)
            {

                // Only an organizer wider than the question is scaled down to QuestionWidth; a
                // narrower one keeps its size and is centered.
                if (_graphicOrganizer.Width > QuestionWidth)
                {
                    var scale = QuestionWidth/_graphicOrganizer.Width;
                    _graphicOrganizer.Resize(scale, true);
                }

                // Placed two buffers below the question, with one buffer left under it before the
                // answers.
                _graphicOrganizer.Location = new Point((QuestionWidth - _graphicOrganizer.Width) / 2,
                                                      answerY + _layoutBuffer * 2);

                answerY = _graphicOrganizer.Y + _graphicOrganizer.Height + _layoutBuffer;
            }

            else
            {
                // Without an organizer the gap is twice the question font size, e.g. 24 gives 48.
                answerY = answerY + _questionFontSize * 2;
            }

            #region Answers

            //We define the visual order in a different list and then use this list for the lookup (see visualToAnswerIndex)
            _answersContainer.Location = new Point(0, answerY);
            // visualOrder holds data indexes in display order; unshuffled it is 0 to n-1.
            var visualOrder = new List<int>();
            for (int i = 0; i < _questionAnswers.Count; i++) visualOrder.Add(i);
            if (_shuffleAnswers) visualOrder.Shuffle(_randomFactory);

            double answerVerticalLocation = 0;
            // Each answer is placed before its Layout, and its Height is read after Layout has
            // wrapped the text; e.g. heights 40 and 60 with margin 8 give Y values 0, 48 and 116.
            for (int i = 0; i < visualOrder.Count; i++)
            {
                //Selecting the correct answer in the order we need
                var trueAnswerIndex = visualOrder[i];
                var answer = _questionAnswers[trueAnswerIndex];

                // layout the rest of the answers
                answer.Location = new Point(0, answerVerticalLocation);
                answer.Layout();

                // set the next point
                answerVerticalLocation += (answer.Height + _answerMargin);

                //After all the logic, we add it to our dictionary
                _visualToAnswerIndex.Add(i, trueAnswerIndex);
            }
            #endregion

        }

        /// <summary>
        /// Returns the data index shown at a screen position, e.g. for order [2, 0, 1] visual index
        /// 0 gives 2; an index with no entry throws KeyNotFoundException.
        /// </summary>
        public int GetAnswerAtVisualIndex(int visualIndex)
        {
            return _visualToAnswerIndex[visualIndex];
        }

        /// <summary>
        /// Unhooks and disposes the question media only when they were created, then disposes each
        /// answer before the container that holds them.
        /// </summary>
        public void Dispose()
        {
            if (PlaysQaAudio)
            {
                _questionSpeakerButton.PressEnded -= QuestionSpeakerButtonOnPressEnded;
                _questionAudio.Dispose();
            }

            foreach(var answer in _questionAnswers)
            {
                answer.Dispose();
            }

            _questionContainer.Dispose();
        }

        /// <summary>
        /// Called from an answer's press handler; IndexOf gives -1 for an answer not in this
        /// question, and the bound check returns without any change.
        /// </summary>
        public void SelectAnswer(UnderstandWhatIReadAnswer answer, PressEventArgs args)
        {
            var answerSelection = _questionAnswers.IndexOf(answer);

            if (answerSelection < 0 || answerSelection >= _questionAnswers.Count) return;

            // The previous answer is deselected before the new one is highlighted; pressing the
            // current answer again deselects it, reselects it and raises the event again.
            if (_curAnswerSelection != -1)
            {
                _questionAnswers[_curAnswerSelection].VisualDeselect();
            }

            _curAnswerSelection = answerSelection;
            _questionAnswers[_curAnswerSelection].VisualSelect();

            _answerSelected.RaiseEvent(answer, args);
        }
        #endregion

        /// <summary>
        /// Listeners are notified before the question audio starts.
        /// </summary>
        private void QuestionSpeakerButtonOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            _speakerPressed.RaiseEvent(sender, pressEventArgs);
            _audioManager.Play(_questionAudio, false);
        }

        /// <summary>
        /// The speaker is toggled only when it exists. Enabling skips grayed answers, so answers
        /// that had VisualDisable stay unpressable; disabling applies to every answer.
        /// </summary>
        public void EnableInput(bool enable)
        {
            if (PlaysQaAudio)
            {
                if (enable) _questionSpeakerButton.Enable();
                else _questionSpeakerButton.Disable();
            }

            foreach (var answer in _questionAnswers)
            {
                if (enable && !answer.IsGrayed)
                {
                    answer.InputEnable();
                }

                else
                    answer.InputDisable();
            }
        }

        /// <summary>
        /// answerIndex is a data-order index, not a display position; GetAnswerAtVisualIndex
        /// converts between them.
        /// </summary>
        public void VisualDisableAnswer(int answerIndex)
        {
            var answer = _questionAnswers[answerIndex];
            answer.VisualDisable();
        }

        /// <summary>
        /// Treats the answer at data index 0 as correct and acts on all the others: hide removes
        /// them from view, and otherwise they are grayed and disabled.
        /// </summary>
        public void VisualDisableIncorrectAnswers(bool hide)
        {
            for (int i = 1; i < _questionAnswers.Count; i++)
            {
                var answer = _questionAnswers[i];
                if (hide)
                    answer.Visible = false;
                else
                    answer.VisualDisable();
            }
        }

        /// <summary>
        /// Clears only the stored index; the previously selected answer keeps its highlighted look,
        /// and the next SelectAnswer does not deselect it.
        /// </summary>
        public void ResetAnswerSelected()
        {
            _curAnswerSelection = -1;
        }
    }
}
