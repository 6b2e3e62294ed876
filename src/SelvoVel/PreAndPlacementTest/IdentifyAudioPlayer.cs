/*
 * Runs one test question whose answers are speaker buttons, each with its own sound, shown beneath
 * a letter box that holds the question text. Initialize creates every graphic and audio and queues
 * its download. SetUp lays them out and ties the question clips to highlighting and input. Play
 * then starts the resulting sequence. QuestionAudios must have at least three entries: the first
 * opens input and lights the box, the second reveals the buttons, and the third lights them.
 * Whether the buttons start hidden, and which clips play, depend on IsFirstTime and on whether any
 * question has been answered yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class IdentifyAudioPlayer : TestQuestionPlayer
    {
        /// <summary>
        /// Keys for each speaker button's Vars, which hold its sound and its
        /// TestQuestionTestOption; OptionOnPressed reads the sound back through KEY_AUDIO.
        /// </summary>
        private const String KEY_AUDIO = "LAABP_Audio";
        private const String KEY_OPTION = "LAABP_Option";
		
        protected IRectangleSprite _banner;
        protected IGraphic _letterBox;

        private IGraphic _letterBoxHi;

        private IAudio _clickHere;
        private IText _questionText;

        /// <summary>
        /// Kept in the same order as Options, so index i in both lists belongs to the same button.
        /// </summary>
        private List<IGraphic> _buttonHighlights;

        private AudioSequence _questionAudio;

        /// <summary>
        /// Set by the first press while _clickHereToSubmit exists; after that, presses only reset
        /// the replay instruction.
        /// </summary>
        private bool _havePressedAnswer;
        /// <summary>
        /// Created only while no question has been answered yet; null switches off the submit
        /// instruction, the check-button flashing and the sound played on the first press.
        /// </summary>
        private IAudio _clickHereToSubmit;

        protected override int TimeoutInterval
        {
            get
            {
                return 15000;
            }
        }

        public IdentifyAudioPlayer(QuestionPlayerDependencies dependencies)
            : base(dependencies, false)
        {
            // We're using our own audio system, so get rid of this
            if (IsFirstTime)
            {
                PlayTheAttachedAudio = false;
            }
        }

        public override WaitEvent[] Initialize()
        {
            // Base wait events come first, so the caller waits for the base media as well as for
            // what this method adds.
            var waitEvents = new List<WaitEvent>(base.Initialize());

            // Instructions
            _clickHere = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickhere_audio", GetAudioTypeByAudioName("PPT_instruction_clickhere_audio"));

            if (TestResults.AnsweredQuestionIds.Count == 0)
            {
                _clickHereToSubmit = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clicksubmit_audio", GetAudioTypeByAudioName("PPT_instruction_clicksubmit_audio"));
                waitEvents.Add(_clickHereToSubmit.Download());
            }
            else
            {
                // Questions after the first answered one turn attached audio back on, overriding
                // the constructor.
                PlayTheAttachedAudio = true;
            }
            
            // Question area graphic
            _letterBox = Factory.GraphicFactory.Create(MediaSet, "PPT_letter_box");
            _letterBoxHi = Factory.GraphicFactory.Create(MediaSet, "PPT_letter_box_hi");

            waitEvents.Add(_letterBox.Download());
            waitEvents.Add(_letterBoxHi.Download());

            Options = new List<ISprite>();
            _buttonHighlights = new List<IGraphic>();

            // Graphics/audio for question buttons
            for (var i = 0; i < Data.TestQuestionTestOptions.Count; i++)
            {
                var option = Data.TestQuestionTestOptions.ToList()[i];

                // Button graphics are numbered from 1, so the third option uses
                // PPT_big_speaker_button_3; every button shares the same highlight graphic name.
                var optionButton = Factory.GraphicFactory.Create(MediaSet, "PPT_big_speaker_button_" + (i + 1));
                var optionButtonHighlight = Factory.GraphicFactory.Create(MediaSet, "PPT_big_speaker_button_hi");
                // Single throws unless the option has exactly one media item, which becomes the
                // button's sound.
                var audio = Factory.AudioFactory.Create(MediaSet, option.MediaItems.Single().MediaName, AudioType.Sound);

                // Store the audio in the button's vars for later reference
                // Also store the option, so you can figure out if the option is correct
                optionButton.Vars[KEY_AUDIO] = audio;
                optionButton.Vars[KEY_OPTION] = option;

                Options.Add(optionButton);
                _buttonHighlights.Add(optionButtonHighlight);

                // Make sure these get disposed later
                QuestionDisposables.Add(optionButton);
                QuestionDisposables.Add(optionButtonHighlight);
                QuestionDisposables.Add(audio);

                // Add to list of waitable items
                waitEvents.Add(optionButton.Download());
                waitEvents.Add(optionButtonHighlight.Download());
                waitEvents.Add(audio.Download());
            }

            // Question text
            _questionText = Factory.TextFactory.Create(this.Data.Text);
            // Texts of up to two characters get size 84; longer ones take GetFontSize, so four
            // characters give 62 and eight give 40.
            _questionText.FontSize = _questionText.GetText().Length > 2 ? this.GetFontSize() : 84;

            QuestionDisposables.Add(_questionText);

            return waitEvents.ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            // Set up the letter area
            _questionText.ZIndex = 3;
            _questionText.SetColor(PPUTCommon.COLOR_LETTER);
            _questionText.Width += 40;
            _questionText.Height += 20;
            _questionText.TextAlignment = TextAlignment.Center;
            _questionText.VerticalContentAlignment = VerticalContentAlignment.Middle;

            // Set up audio
            _questionAudio = new AudioSequence(QuestionAudios.ToArray());
            _questionAudio.Stopped += QuestionAudio_Stopped;

            _letterBox.HighlightSprite = _letterBoxHi;
            _letterBox.ZIndex = 2;

            // Make sure these get disposed later
            QuestionDisposables.Add(_letterBox);
            QuestionDisposables.Add(_letterBoxHi);
            
            // The text is placed relative to the box while it is the box's child. The box is then
            // centred on x 400 with its top at y 50, and the text is detached again.
            _questionText.ChangeParentTo(_letterBox);
            _questionText.Location = GetOptionPointInFrame(_letterBox, _questionText);
            _letterBox.Location = new Point(400 - (_letterBox.Width / 2), 50);
            _questionText.ChangeParentTo();

            // Set up sprites AKA buttons

            for (var i = 0; i < Options.Count; i++)
            {
                var sprite = Options[i];
                var option = sprite as IGraphic;
                // IndexOf returns the sprite's own position, which equals i, so each button gets
                // the highlight created with it.
                option.HighlightSprite = _buttonHighlights[Array.IndexOf(Options.ToArray(), sprite)];

                // Scaling, spacing, position logic is here:
                SetSpriteProperties(sprite.Vars[KEY_OPTION] as TestQuestionTestOption, sprite, i);

                // Evenly distribute the speakers across
                Options.EvenlyDistribute(new Point(0, 280), new Point(800, 280));

                // Set up pressed handler.
                sprite.ZIndex = 3;
                sprite.Pressed += OptionOnPressed;
                sprite.Enable();
                // On a first-time run the buttons stay hidden until the second clip starts and
                // MatchLtr_Started shows them.
                sprite.Visible = !IsFirstTime;
            }

            // Set up audio
            _clickHere.Started += ClickHere_Started;
            _clickHere.Stopped += ClickHere_Stopped;

            // First sound (and description) are played in all cases
            QuestionAudios.First().Started += WhatSound_Started;
            QuestionAudios[1].Stopped += WhatSound_Stopped;
            QuestionAudios[1].Started += MatchLtr_Started;
            QuestionAudios[2].Started += ClickBtn_Started;
            QuestionAudios[2].Stopped += ClickBtn_Stopped;

            // New in Test UI: Instruction to submit
            if (_clickHereToSubmit != null)
            {
                // Appended after the question clips, so the check button flashes only after the
                // spoken question has finished.
                _questionAudio.Audios.Add(_clickHereToSubmit);
                _clickHereToSubmit.Started += ClickHereToSubmitStarted;
                _clickHereToSubmit.Stopped += ClickHereToSubmitStopped;
            }

            // Not used in PPT 2013
            CheckButtonFlashTimer.SafeDispose();

        }

        public override void Play()
        {
            base.Play();
            // Later runs shorten the sequence to a single question clip: the first clip, or the
            // second when the first is the read-word instruction. The third clip is dropped either
            // way, and an appended submit instruction stays.
            if (!IsFirstTime)
            {
                if (QuestionAudios[0].AudioName != "PPT_instruction_readword_audio")
                {
                    _questionAudio.Audios.Remove(QuestionAudios[1]);
                    _questionAudio.Audios.Remove(QuestionAudios[2]);
                }
                else
                {
                    _questionAudio.Audios.Remove(QuestionAudios[0]);
                    _questionAudio.Audios.Remove(QuestionAudios[2]);
                }
            }
            AudioManager.Play(_questionAudio, false);
            // The replay instruction pairs the third clip with whichever of the first two Play
            // keeps; it is built from QuestionAudios, so the removals above do not affect it.
            AudioManager.SetLastInstruction(QuestionAudios[0].AudioName != "PPT_instruction_readword_audio" ? new AudioSequence(QuestionAudios[0], QuestionAudios[2]) : new AudioSequence(QuestionAudios[1], QuestionAudios[2]));
        }

        public override void Dispose()
        {
            // Detaches the handlers that SetUp attached to the sequence, the click-here clip, the
            // buttons and the submit clip.
            _questionAudio.Stopped -= QuestionAudio_Stopped;
            _clickHere.Started -= ClickHere_Started;
            _clickHere.Stopped -= ClickHere_Stopped;

            foreach (var button in Options)
            {
                button.Pressed -= OptionOnPressed;
            }

            if (_clickHereToSubmit != null)
            {
                _clickHereToSubmit.Started -= ClickHereToSubmitStarted;
                _clickHereToSubmit.Stopped -= ClickHereToSubmitStopped;
            }

            base.Dispose();
        }

        private int GetFontSize()
        {
            var size = 0;

            // Lengths 3, 4 and 5 give 80, 62 and 54, and anything longer gives 40. Shorter lengths
            // leave 0, which Initialize avoids by calling this only for texts over two characters.
            if (_questionText.GetText().Length <= 5)
            {
                switch (_questionText.GetText().Length)
                {
                    case 3:
                        size = 80;
                        break;
                    case 4:
                        size = 62;
                        break;
                    case 5:
                        size = 54;
                        break;
                }
            }
            else
            {
                size = 40;
            }

            return size;
        }
        #region Event handlers

        private void ClickHere_Started(object sender, AudioEventArgs e)
        {
            CheckButton.Highlight();
        }

        private void ClickHere_Stopped(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.Unhighlight();
        }

        private void ClickHereToSubmitStopped(object sender, AudioEventArgs e)
        {
            CheckButton.StopFlashing();
        }

        private void ClickHereToSubmitStarted(object sender, AudioEventArgs e)
        {
            CheckButton.StartFlashing();
        }

        void QuestionAudio_Stopped(object sender, AudioSequenceEventArgs e)
        {
            // Clears the box highlight if the sequence ends while it is still lit, then
            // unsubscribes so this runs once per question.
            if (_letterBox.IsHighlighted)
            {
                _letterBox.Unhighlight();
            }

            _questionAudio.Stopped -= QuestionAudio_Stopped;
        }

        private void OptionOnPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
        {
            var pressed = sender as ISprite;
            if (pressed == null)
            {
                LoggingManager.Warning("Invalid option type.");
                return;
            }

            // A button without a stored sound is logged and ignored.
            var audio = pressed.Vars[KEY_AUDIO] as IAudio;
            if (audio == null)
            {
                LoggingManager.Warning("No audio associated with option.");
                return;
            }

            // Only the first press while the submit instruction exists plays the option's sound
            // and turns on attached audio; every press makes the click-here clip the replay
            // instruction.
            if (_clickHereToSubmit != null && !_havePressedAnswer)
            {
                AudioManager.Play(audio, false);
                AudioManager.SetLastInstruction(_clickHere);
                _havePressedAnswer = true;
                PlayTheAttachedAudio = true;
            }
            else
            {
                AudioManager.SetLastInstruction(_clickHere);
            }



        }

        private void ClickBtn_Stopped(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (var button in Options.OfType<IHighlightable>())
            {
                button.Unhighlight();
            }
        }

        private void ClickBtn_Started(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (var button in Options.OfType<IHighlightable>())
            {
                button.Highlight();
            }
        }

        private void MatchLtr_Started(object sender, AudioEventArgs audioEventArgs)
        {
            // Shows the buttons hidden on first-time runs, then opens input once they are visible.
            foreach (var option in Options)
            {
                option.Visible = true;
            }

            EnableUserInput();
        }

        private void WhatSound_Stopped(object sender, AudioEventArgs audioEventArgs)
        {
            _letterBox.Unhighlight();
        }

        private void WhatSound_Started(object sender, AudioEventArgs e)
        {
            // Input opens as soon as the first clip starts, so a later run that keeps only this
            // clip can still be answered.
            EnableUserInput();
            _letterBox.Highlight();
        }

        #endregion


    }
}
