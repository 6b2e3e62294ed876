/*
 * Runs a letter-selection test question in which each option sits inside its own letter box
 * graphic, and the box, not the option, takes the press. Initialize picks a singular or plural
 * instruction and queues one box per option. SetUp parents each option into its box, stores the
 * option in the box's Vars and lays the boxes out in one or two rows. A box press forwards its
 * stored option as the answer, and the end of the question audio starts LetterGapTimer and opens
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    class IdentifyLettersFromSoundPlayer : SelectLettersPlayer
    {
        private const String KEY_LETTER = "AALP_Letter";

        /// <summary>
        /// SetUp pairs entry i with Options[i], so both lists must have the same length.
        /// </summary>
        protected readonly List<IGraphic> _letterRects;

        protected override int TimeoutInterval
        {
            get
            {
                return 15000;
            }
        }

        /// <summary>
        /// Stays true unless some option text is longer than one character, which switches to the
        /// plural instruction.
        /// </summary>
        private bool _singleLetter = true;

        public IdentifyLettersFromSoundPlayer(QuestionPlayerDependencies dependencies)
            : base(dependencies, true)
        {
            _letterRects = new List<IGraphic>();

            _useOriginalClickTheLetter = false;
        }

        public override WaitEvent[] Initialize()
        {
            var waitEvents = new List<WaitEvent>(base.Initialize());

            // Check if options contain more than one letter
            foreach (var option in Data.TestQuestionTestOptions.Where(option => option.Text.Length > 1))
            {
                _singleLetter = false;
                break;
            }

            // Download instructions
            if (_singleLetter)
            {
                _clickTheLetter = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clicklettersound_audio", GetAudioTypeByAudioName("PPT_instruction_clicklettersound_audio"));
            }
            else
            {
                _clickTheLetter = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickletterssound_audio", GetAudioTypeByAudioName("PPT_instruction_clickletterssound_audio"));
            }

            waitEvents.Add(_clickTheLetter.Download());

            // Graphics
            for (var i = 0; i < Data.TestQuestionTestOptions.Count; i++)
            {
                var letterRect = Factory.GraphicFactory.Create(MediaSet, "PPT_letter_box");
                waitEvents.Add(letterRect.Download());
                _letterRects.Add(letterRect);
            }

            return waitEvents.ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            // The branch for the click-word instruction also fits the text to the box, turns it
            // white and may use two rows.
            if (_clickTheLetter.AudioName != "PPT_instruction_clickword_audio")
            {

                for (int i = 0; i < _letterRects.Count; i++)
                {
                    Options[i].ChangeParentTo(_letterRects[i]);
                    Options[i].Location = GetOptionPointInFrame(_letterRects[i], Options[i]);
                    _letterRects[i].ZIndex = 2;
                    _letterRects[i].Pressed += RectangleOnPressed;
                    _letterRects[i].Enable();
                    _letterRects[i].Vars[KEY_LETTER] = Options[i];

                    QuestionDisposables.Add(_letterRects[i]);
                }

                // Spread the letters out
                _letterRects.EvenlyDistribute(new Point(0, 200 - (Options[0].Height / 2)), new Point(800, 200 - (Options[0].Height / 2)));
            }
            else
            {
                foreach (var text in Options.OfType<IText>())
                {
                    text.FontSize = SetFontSize(text, _letterRects[0].Width - 10);
                    text.SetColor(Colors.White);
                }

                for (int i = 0; i < _letterRects.Count; i++)
                {
                    Options[i].ChangeParentTo(_letterRects[i]);
                    Options[i].Location = GetOptionPointInFrame(_letterRects[i], Options[i]);
                    _letterRects[i].ZIndex = 2;
                    _letterRects[i].Pressed += RectangleOnPressed;
                    _letterRects[i].Enable();
                    _letterRects[i].Vars[KEY_LETTER] = Options[i];

                    QuestionDisposables.Add(_letterRects[i]);
                }

                // Spread the letters out
                if (Options.Count() > 3)
                {
                    _letterRects.GetRange(0, Options.Count / 2).EvenlyDistribute(new Point(0, 125), new Point(800, 125));
                    _letterRects.GetRange(Options.Count/2, Options.Count - Options.Count/2).EvenlyDistribute(new Point(0, 350), new Point(800, 350));
                }
                else
                {
                    _letterRects.EvenlyDistribute(new Point(0, 200 - (Options[0].Height / 2)), new Point(800, 200 - (Options[0].Height / 2)));
                }
            }
        }

        protected void SetLetterRectangleVisibility(Boolean visible)
        {
            foreach (var letterRect in _letterRects)
            {
                letterRect.Visible = visible;
            }
        }

        /// <summary>
        /// Event handler for the on pressed event for the letter rectangle.
        /// </summary>
        private void RectangleOnPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
        {
            var rect = sender as ISprite;
            if (rect == null)
            {
                LoggingManager.Warning("Unknown sender in RectangleOnPressed event handler.");
                return;
            }
            
            // Only the first press plays the submit instruction while it exists.
            if (_clickHereToSubmit != null && !_haveSelectedAnswer)
            {
                // First answer given, remove 'click here to submit' instruction
                AudioManager.PlayInstruction(_clickHereToSubmit, false);

                // Do not repeat instruction
                _haveSelectedAnswer = true;
            }

            // The option stored in the box's Vars is what gets judged as the answer.
            SingleSelectionAnswerPressed(rect.Vars[KEY_LETTER], pressEventArgs);
        }

        protected override void QuestionAudioStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            LetterGapTimer.Start();
            EnableUserInput();
        }

        /// <summary>
        /// Only disposes the check-button flash timer.
        /// </summary>
        protected override void SetupTimers()
        {
            CheckButtonFlashTimer.SafeDispose();
        }

        public override void Dispose()
        {
            foreach (var letterRect in _letterRects)
            {
                letterRect.Pressed -= RectangleOnPressed;
            }

            base.Dispose();
        }

        private double SetFontSize(IText theText, double theWidth)
        {
            // Starts at 48 and drops one point at a time until the text is no wider than theWidth.
            // The size is set on the text and also returned, and the caller assigns it again.
            theText.FontSize = 48; //BIG STYLE FONT
            if (theText.Width <= theWidth)
            {
                return 48;
            }
            while (theText.Width > theWidth)
            {
                theText.FontSize--;
            }
            return theText.FontSize;
        }
    }
}
