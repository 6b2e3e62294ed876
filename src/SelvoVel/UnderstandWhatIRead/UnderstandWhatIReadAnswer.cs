/*
 * Represents one selectable answer row: a rectangle container that holds a radio button and a
 * word-wrapped text, plus a spoken answer clip when the owning question plays Q&A audio. The
 * constructor copies settings from the owning UnderstandWhatIReadQuestion and creates the sprites.
 * Download returns wait events for the media. Layout sizes and places the children and hooks the
 * container's press handler. A finished press calls the question's SelectAnswer, which switches
 * highlights through VisualSelect and VisualDeselect, and then the answer audio plays.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.UnderstandWhatIRead
{
    public class UnderstandWhatIReadAnswer : IDisposable
    {
        #region Fields

        #region Events

        private EventHandler<PressEventArgs> _speakerPressed;

        #endregion

        #region private Members

        private readonly IRectangleSprite _answerContainer;
        private readonly IButtonSprite _radioButton;
        private readonly IText _answerText;
        /// <summary>
        /// Created only when _playsQaAudio is true and null otherwise, so every use of it is
        /// guarded by that flag.
        /// </summary>
        private readonly IAudio _answerAudio;
        private readonly Color _highlightColor;
        private readonly int _questionWidth;
        private readonly IAudioManager _audioManager;
        /// <summary>
        /// Owning question: it supplies LayoutBuffer and FontFamily during Layout and receives
        /// SelectAnswer when this row is pressed.
        /// </summary>
        private readonly UnderstandWhatIReadQuestion _question;
        private readonly bool _playsQaAudio;
        #endregion

        #endregion

        #region Shared
        public IButtonSprite RadioButton
        {
            get { return _radioButton; }
        }

        public IAudio AnswerAudio
        {
            get { return _answerAudio; }
        }

        public IText AnswerText
        {
            get { return _answerText; }
        }

        public IRectangleSprite AnswerContainer
        {
            get { return _answerContainer; }
        }

        public Point Location
        {
            get { return _answerContainer.Location; }
            set { _answerContainer.Location = value; }
        }

        /// <summary>
        /// Row height is the taller of the radio button and the text, e.g. a 40-high button beside
        /// wrapped text 66 high gives 66; Layout centers both children within it.
        /// </summary>
        public double Height
        {
            get { return Math.Max(_radioButton.Height, _answerText.Height); }
        }

        public bool Visible
        {
            get { return _answerContainer.Visible; }
            set { _answerContainer.Visible = value; }
        }

        /// <summary>
        /// Reflects the gray state set by VisualDisable; the question's EnableInput reads it to
        /// keep grayed rows disabled.
        /// </summary>
        public bool IsGrayed
        {
            get { return _answerText.IsGrayed; }
        }

        #endregion

        public event EventHandler<PressEventArgs> SpeakerPressed
        {
            add { _speakerPressed += value; }
            remove { _speakerPressed -= value; }
        }

        #region Init

        /// <summary>
        /// answerNum is the zero-based index in the question's data order and is used here only to
        /// name the answer audio.
        /// </summary>
        public UnderstandWhatIReadAnswer(IMediaSet mediaSet, IFactory factory, string answerText, uint fontSize, int answerNum, UnderstandWhatIReadQuestion question, ISprite parentSprite = null, IAudioManager audioManager = null)
        {
            _audioManager = audioManager;
            _highlightColor = question.HighlightColor;
            _questionWidth = question.QuestionWidth;
            _question = question;
            _playsQaAudio = question.PlaysQaAudio;

            // The container is the parent of the button and the text, so moving, hiding or
            // disabling it acts on the whole row.
            _answerContainer = factory.RectangleFactory.Create(parentSprite);
            _radioButton = factory.ButtonFactory.Create(mediaSet, "radioButton", "radioButtonSelected", "radioButtonGray", _answerContainer);
            _answerText = factory.TextFactory.Create(answerText, _answerContainer);
            _answerText.FontSize = fontSize;

            if (_playsQaAudio)
            {
                // Audio names are one-based, e.g. question name q3 with answerNum 0 gives
                // answer.q3.1.
                var audioName = "answer." + question.QuestionName + "." + (answerNum + 1);
                _answerAudio = factory.AudioFactory.Create(mediaSet, audioName, AudioType.Cast, AudioRequirement.Mandatory);
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// Always waits on the radio button and adds the answer audio only when it was created; the
        /// text has no download step here.
        /// </summary>
        public WaitEvent[] Download()
        {
            var answerWaits = new List<WaitEvent>{_radioButton.Download()};

            if (_playsQaAudio)
            {
                answerWaits.Add(_answerAudio.Download());
            }
            
            return answerWaits.ToArray();
        }

        public void Layout()
        {
            double radioButtonX = 0;
            // Integer division: a LayoutBuffer of 10 gives a 5-unit gap between the button and the
            // text.
            int verticalAlignmentOffset = _question.LayoutBuffer/2;

            // The button takes no input of its own; row presses are handled through the
            // container's PressEnded, hooked at the end of Layout.
            _radioButton.Disable();
            _radioButton.Resize(0.8, true);
            _radioButton.Location = new Point(radioButtonX, 0);

            // Text starts after the resized button plus the gap, e.g. width 600, a button 40 wide
            // and offset 5 give answerX 45 and text width 555. Width and wrap are set before
            // Height is read below, because the wrapped text height feeds Height.
            double answerX = radioButtonX + _radioButton.Width + verticalAlignmentOffset;
            _answerText.FontFamily = _question.FontFamily;
            _answerText.WordWrap = true;
            _answerText.Width = _questionWidth - answerX;

            _answerText.SetHighlightColor(_highlightColor);

            // Both children are centered vertically in the row height, so the shorter one is
            // offset and the taller one sits at 0.
            _answerText.Location = new Point(answerX, (Height - _answerText.Height)/2);
            _radioButton.Y = (Height - _radioButton.Height)/2;

            // The container spans the full question width and the row height, so it covers the
            // entire row.
            _answerContainer.Resize(_questionWidth, Height, false, false, false);
            _answerContainer.Enable();

            _answerContainer.PressEnded += AnswerContainerOnPressEnded;
        }

        /// <summary>
        /// Unhooks the press handler first, and disposes the audio only when it exists.
        /// </summary>
        public void Dispose()
        {
            _answerContainer.PressEnded -= AnswerContainerOnPressEnded;

            if (_playsQaAudio) _answerAudio.Dispose();
            _answerContainer.Dispose();
        }

        /// <summary>
        /// Toggles input on the container only; the row's look is unchanged.
        /// </summary>
        public void InputEnable()
        {
            _answerContainer.Enable();
        }

        public void InputDisable()
        {
            _answerContainer.Disable();
        }

        /// <summary>
        /// Grays the text (which IsGrayed then reports), shows the button depressed and stops input
        /// on the row.
        /// </summary>
        public void VisualDisable()
        {
            _answerText.Gray();
            _radioButton.ShowDepressed();
            _answerContainer.Disable();
        }

        /// <summary>
        /// Called from the question's SelectAnswer; the text highlight uses the color set in Layout
        /// through SetHighlightColor.
        /// </summary>
        public void VisualSelect()
        {
            _radioButton.Highlight();
            Highlight();
        }

        public void VisualDeselect()
        {
            _radioButton.ShowNormal();
            Unhighlight();
        }

        public void Highlight()
        {
            _answerText.Highlight();
        }

        public void Unhighlight()
        {
            _answerText.Unhighlight();
        }
        /// <summary>
        /// The question updates the selection and raises AnswerSelected first; this answer's audio
        /// plays afterwards, and only when it exists.
        /// </summary>
        private void AnswerContainerOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            _question.SelectAnswer(this, pressEventArgs);

            if (_playsQaAudio) _audioManager.Play(_answerAudio, false);
        }
        #endregion
    }
}
