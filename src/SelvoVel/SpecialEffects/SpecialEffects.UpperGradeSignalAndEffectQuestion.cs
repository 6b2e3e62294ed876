/*
 * Drives the end of a signal-word exercise and the start of a cause-and-effect question, as state
 * and event handlers on the partial SpecialEffects activity. Pressing a soccer ball sends it into
 * the blank of its sentence. When the move completes, the sentence is filled in, its labels are
 * highlighted and its audio plays. When the last ball's audio stops, the activity enters the
 * cleanup state. Each state method runs one case per StateManager.Interaction value: cleanup, then
 * an explanatory video, then the effect question. That question builds per-passage boxes, audio,
 * progress dots and a selectable passage, while the listen button replays the passage followed by
 * the last instruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Manager;

namespace SelvoVel.SpecialEffects
{
    public partial class SpecialEffects : Activity
    {
        /// <summary>
        /// Handles a press on one soccer ball. The ball, its plate, its label and its sentence in
        /// _signalTexts_4 all share the same list index, so the handler looks up only the ball.
        /// </summary>
        private void OnSoccerBallPressed_4(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx, 0.5f);
            // Clears highlights left on every sentence by an earlier ball, so only the sentence
            // completed next is highlighted.
            foreach (var x in _signalTexts_4)
            {
                x.UnHighlightAllText();
            }
            var index = _soccerBalls_4.IndexOf(x => x == sender);
            if (index > -1)
            {
                var ball = _soccerBalls_4[index];
                // Unsubscribing here means each ball can be sent only once; a second press on the
                // same ball is not handled.
                ball.Pressed -= OnSoccerBallPressed_4;
                // The target is the sentence's own location plus the on-screen offset of the first
                // '_' in its text, nudged by 5,5. This lands the ball on the blank it fills.
                var targetPoint = _signalTexts_4[index].Location + _signalTexts_4[index].ConvertPositionToLocation(_signalTexts_4[index].GetText().IndexOf('_')) + new Point(5, 5);
                ball.MoveTo(targetPoint, FADE_TIME);
                // The ball shrinks to 1% over the same FADE_TIME as the move, so it seems to drop
                // into the blank as it arrives.
                ball.ResizeTo(0.01, (int)FADE_TIME);
                ball.MoveCompleted += OnSoccerBallMoveCompleted_4;
                _soccerPlates_4[index].MoveTo(new Point(0, 0), FADE_TIME);
                _soccerPlates_4[index].ResizeTo(0.01, (int)FADE_TIME);
                // Plate and label fade in a third of FADE_TIME, so they disappear well before
                // their move and shrink finish.
                _soccerPlates_4[index].FadeOut(FADE_TIME * 0.333f);
                _soccerLabels_4[index].MoveTo(new Point(0, 0), FADE_TIME);
                _soccerLabels_4[index].ScaleTo(0.01, FADE_TIME);
                _soccerLabels_4[index].FadeOut(FADE_TIME * 0.333f);
                // Input stays off until OnSoccerBallMoveCompleted_4 turns it back on.
                DisableUserInput();
            }
            else
            {
                throw new ArgumentException(BALL_ERROR);
            }
        }

        /// <summary>
        /// Runs when a pressed ball reaches its blank. It swaps the sentence for its completed
        /// form, highlights the signal labels and starts that sentence's audio.
        /// </summary>
        private void OnSoccerBallMoveCompleted_4(object sender, EventArgs e)
        {
            var index = _soccerBalls_4.IndexOf(x => x == sender);
            if (index > -1)
            {
                AudioManager.Play(_soccerSentences_4[index], false);
                // The Stopped subscription is what lets OnSoccerAudioStopped_4 decide when every
                // sentence has been heard.
                _soccerSentences_4[index].Stopped += OnSoccerAudioStopped_4;
                var ball = _soccerBalls_4[index];
                ball.Disable();
                // Hiding the ball is the marker OnSoccerAudioStopped_4 checks to see which balls
                // are done.
                ball.Visible = false;
                ball.MoveCompleted -= OnSoccerBallMoveCompleted_4;
                _signalTexts_4[index].SetText(_data["SoccerFinal"][index]);
                // Each entry in SoccerLabels is highlighted wherever it appears in the completed
                // sentence.
                foreach (var label in _data["SoccerLabels"])
                {
                    _signalTexts_4[index].HighlightText(label, 1);
                }
                // Input comes back with a 15-second timeout, 15 × SECONDS_TO_MILLISECONDS, while
                // the sentence audio may still be playing.
                EnableUserInput((int)TimeConvert.SECONDS_TO_MILLISECONDS * 15);
            }
            else
            {
                throw new ArgumentException(BALL_ERROR);
            }
        }

        /// <summary>
        /// Matches on e.Audio rather than sender to find which sentence finished. The state moves
        /// on only when this is the last ball, meaning all balls are hidden.
        /// </summary>
        private void OnSoccerAudioStopped_4(object sender, AudioEventArgs e)
        {
            var index = _soccerSentences_4.IndexOf(x => x == e.Audio);
            if (index > -1)
            {
                _soccerSentences_4[index].Stopped -= OnSoccerAudioStopped_4;
                if (_soccerBalls_4.All(x => !x.Visible))
                {
                    GoToState(CLEAN_SIGNAL_STATE_4);
                }
            }
            else
            {
                throw new ArgumentException(BALL_ERROR);
            }
        }

        #region State 4

        /// <summary>
        /// Step 1 fades out the exercise, step 2 disposes every state-4 signal asset, and step 3
        /// moves to the explanation video.
        /// </summary>
        [State(CLEAN_SIGNAL_STATE_4)]
        public void CleanSignalState_4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    break;

                case 1:
                    foreach (var x in _signalTexts_4)
                    {
                        x.UnHighlightAllText();
                    }
                    FadeOutElements();
                    break;

                case 2:
                    DisposeMany(_signalTextHeader_4);
                    // The lists are cast to IDisposable arrays because DisposeMany is called here
                    // with arrays of IDisposable.
                    DisposeMany(_soccerBalls_4.Select(x => (IDisposable)x).ToArray());
                    DisposeMany(_soccerPlates_4.Select(x => (IDisposable)x).ToArray());
                    DisposeMany(_soccerLabels_4.Select(x => (IDisposable)x).ToArray());
                    DisposeMany(_signalTexts_4.Select(x => (IDisposable)x).ToArray());
                    DisposeMany(_signalInstructAudios_4.Select(x => (IDisposable)x).ToArray());
                    DisposeMany(_soccerSentences_4.Select(x => (IDisposable)x).ToArray());
                    break;

                case 3:
                    GoToState(EXPLAIN_MULTI_EFFECT_STATE_4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loads the explanation video, then positions and fades it in, then waits for playback to
        /// end. It then fades out, and only disposes the video once the fade has run, before
        /// entering the question state.
        /// </summary>
        [State(EXPLAIN_MULTI_EFFECT_STATE_4)]
        public void ExplainMultiEffectState_4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _explainMultiEffectVideo_4 = InitializeVideo("explainNewConcept", null, true);
                    break;

                case 1:
                    _explainMultiEffectVideo_4.Location = new Point(0, 0);
                    FadeInElements();
                    break;

                case 2:
                    // WaitFor holds the interaction sequence on the task returned by Play, so step
                    // 3 runs only after the video ends.
                    StateManager.WaitFor(_explainMultiEffectVideo_4.Play());
                    break;

                case 3:
                    FadeOutElements((int)FADE_TIME);
                    break;

                case 4:
                    _explainMultiEffectVideo_4.SafeDispose();
                    GoToState(QUESTION_EFFECT_STATE_4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Step 0 builds everything for the next passage. Step 1 lays it out and step 2 plays the
        /// first effect instruction. Step 3 flashes the listen button during its instruction, and
        /// step 4 hands control to the user.
        /// </summary>
        [State(QUESTION_EFFECT_STATE_4)]
        public void QuestionEffectState_4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Each table holds one array per passage, indexed by _questionNumber_4, so the
                    // data must supply exactly two passages' worth of entries.
                    SELECTABLES_4 = new[] { _data["Selectable4_1"].ToArray(), _data["Selectable4_2"].ToArray() };
                    SELECTABLES_CORRECTED_4 = new[] { _data["Selectable4_Corrected_1"].ToArray(), _data["Selectable4_Corrected_2"].ToArray() };
                    SELECTABLES_CAUSES_4 = new[] { _data["Selectable4_Causes_1"].ToArray(), _data["Selectable4_Causes_2"].ToArray() };
                    SELECTABLES_EFFECTS_4 = new[] { _data["Selectable4_Effects_1"].ToArray(), _data["Selectable4_Effects_2"].ToArray() };
                    SELECTABLES_SIGNALS_4 = new[] { _data["Selectable4_Signals_1"].ToArray(), _data["Selectable4_Signals_2"].ToArray() };
                    SELECTABLES_SIGNALS_CORRECT_4 = new[] { _data["Selectable4_Signals_Correct_1"].ToArray(), _data["Selectable4_Signals_Correct_2"].ToArray() };
                    // Maps the activity's DataSet to a row of EFFECTS_4 and CAUSES_4; for example,
                    // DataSet 2 gives row 0.
                    _dataSetIndex = DataSet - 2;
                    // Incremented before use, so each entry into this state moves to the next
                    // passage. The passage audio becomes "passage" + (number + 1).
                    _questionNumber_4++;
                    _effectsFound_4 = 0;
                    _effectAttempts_4 = 0;
                    // The ?? assignments create the backdrop, button and shared audios on the
                    // first passage and reuse them afterwards. Per-passage objects are disposed
                    // and rebuilt.
                    _passageBackdrop_4 = _passageBackdrop_4 ?? InitializeGraphic("passageBackdrop");
                    _listenButton_4 = _listenButton_4 ?? InitializeButtonSprite("listen", (string)null, "listen_hi", _passageBackdrop_4);
                    _listenButton_4.Enable();
                    _listenButton_4.Pressed += OnListenPressed_4;
                    _passageAudio_4.SafeDispose();
                    _passageAudio_4 = InitializeAudio("passage" + (_questionNumber_4 + 1), AudioType.VO);
                    _listenInstructAudio_4 = _listenInstructAudio_4 ?? InitializeAudio("listenInstruct", AudioType.VO);
                    // The "are you sure" prompt exists only for the first passage; later passages
                    // set it to null, and OnChoicePressedFromEffect_4 plays it only on that
                    // passage.
                    _areYouSureAudio_4 = _questionNumber_4 == 0 ? InitializeAudio("areYouSure", AudioType.VO) : null;
                    _tryEffectAgainAudio_4 = _tryEffectAgainAudio_4 ?? InitializeAudio("tryEffectAgain", AudioType.VO);
                    _dragEffectTimeoutAudio_4 = _dragEffectTimeoutAudio_4 ?? InitializeAudio("dragEffectTimeout", AudioType.VO);
                    _instructEffectAudios_4.ForEach(x => x.SafeDispose());
                    _instructEffectAudios_4.Clear();
                    // One instruction audio per expected effect, named by passage and effect
                    // number, e.g. questionEffectInstruct_1_2 for the second effect of passage 1.
                    for (var i = 0; i < EFFECTS_4[_dataSetIndex][_questionNumber_4]; i++)
                    {
                        _instructEffectAudios_4.Add(InitializeAudio("questionEffectInstruct_" + (_questionNumber_4 + 1) + "_" + (i + 1), AudioType.VO));
                    }
                    _progressDots_4.SafeDispose();
                    // One dot per effect and per cause, plus one extra. For example, 2 effects and
                    // 1 cause give 4 dots.
                    _progressDots_4 = _progressDotsFactory.Create(EFFECTS_4[_dataSetIndex][_questionNumber_4] + CAUSES_4[_dataSetIndex][_questionNumber_4] + 1, 10);
                    StateManager.WaitFor(_progressDots_4.Download());
                    _causeBoxes_4.ForEach(x => x.SafeDispose());
                    _causeBoxes_4.Clear();
                    for (var i = 0; i < CAUSES_4[_dataSetIndex][_questionNumber_4]; i++)
                    {
                        _causeBoxes_4.Add(new Box(MediaSet, Factory, StateManager, "causeBox", "causeBox_hi"));
                    }
                    _effectBoxes_4.ForEach(x => x.SafeDispose());
                    _effectBoxes_4.Clear();
                    for (var i = 0; i < EFFECTS_4[_dataSetIndex][_questionNumber_4]; i++)
                    {
                        _effectBoxes_4.Add(new Box(MediaSet, Factory, StateManager, "effectBox", "effectBox_hi"));
                    }
                    _draggable_4.SafeDispose();
                    _draggable_4 = new DraggableBox(MediaSet, Factory, StateManager, "draggableBox", "");
                    _draggable_4.Closed += OnDraggableClosedFromEffect_4;
                    _draggable_4.PressEnded += OnDraggableReleasedFromEffect_4;
                    _passageText_4.SafeDispose();
                    _passageText_4 = _selectableTextFactory.Create(_data["Passages"][_questionNumber_4]);
                    _passageText_4.ChangeParentTo(_passageBackdrop_4);
                    foreach (var choice in SELECTABLES_4[_questionNumber_4])
                    {
                        _passageText_4.AddChoice(choice, 1, true);
                    }
                    _passageText_4.Enable();
                    _passageText_4.ChoicePressed += OnChoicePressedFromEffect_4;
                    _passageText_4.HighlightChoiceWhenSelected = true;
                    _passageText_4.HighlightColor = TEXT_HIGHLIGHT_COLOR;
                    // The choice-to-corrected-text map is built once for both passages, pairing
                    // entries by position. Each corrected array must line up with its selectable
                    // array.
                    if (!_selectablesPairs_4.Any())
                    {
                        for (var i = 0; i < SELECTABLES_4.Count(); i++)
                        {
                            for (var j = 0; j < SELECTABLES_4[i].Count(); j++)
                            {
                                _selectablesPairs_4.Add(new KeyValuePair<string, string>(SELECTABLES_4[i][j], SELECTABLES_CORRECTED_4[i][j]));
                            }
                        }
                    }
                    _highlighter.SafeDispose();
                    // The highlighter is rebuilt for each passage because it binds this passage's
                    // audio to this passage's text object.
                    _highlighter = _audioSyncHighlighterFactory.Create(_passageAudio_4, _passageText_4.TextObject);
                    break;

                case 1:
                    _passageBackdrop_4.Location = new Point(10, 10);
                    _passageText_4.Location = new Point(10, 10);
                    _passageText_4.TextObject.FontFamily = FontFamily.ChildrensJunicode;
                    _passageText_4.TextObject.Width = 300;
                    _passageText_4.TextObject.FitTextToHeight(483);
                    // Right-aligns the listen button on the backdrop and drops it so half its
                    // height hangs below the backdrop's bottom edge.
                    _listenButton_4.Location = new Point(_passageBackdrop_4.Width - _listenButton_4.Width, _passageBackdrop_4.Height - _listenButton_4.Height / 2);
                    _progressDots_4.Initialize();
                    NavBar.LegacyShow(false, false);
                    DistributeBoxes(_causeBoxes_4, 340);
                    DistributeBoxes(_effectBoxes_4, 570);
                    FadeInElements();
                    break;

                case 2:
                    // Reads index 0, so each passage needs at least one effect in EFFECTS_4.
                    WaitForAudio(_instructEffectAudios_4[0]);
                    // Registering the timeout audio as the last instruction is also what the
                    // listen button appends after the passage.
                    AudioManager.SetLastInstruction(_dragEffectTimeoutAudio_4);
                    _effectBoxes_4.ForEach(x => x.Highlight());
                    break;

                case 3:
                    WaitForAudio(_listenInstructAudio_4);
                    _listenButton_4.StartFlashing();
                    break;

                case 4:
                    _listenButton_4.StopFlashing();
                    EnableUserInput(LONG_TIMEOUT);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the passage followed by the current last-instruction audios. The timeout covers
        /// the passage length plus SHORT_TIMEOUT; for example, a 30-second passage gives 30000 ms +
        /// SHORT_TIMEOUT.
        /// </summary>
        private void OnListenPressed_4(object sender, PressEventArgs e)
        {
            var audioSequence = new AudioSequence(_passageAudio_4);
            audioSequence.Audios.AddRange(AudioManager.GetLastInstruction().Audios);
            AudioManager.Play(audioSequence, false);
            TimeOutManager.Start((int)(audioSequence.Audios.First().TotalTime * TimeConvert.SECONDS_TO_MILLISECONDS) + SHORT_TIMEOUT);
            // Input is restored by OnListenEnded_4 when the passage audio itself stops.
            _passageAudio_4.Stopped += OnListenEnded_4;
            DisableUserInput();

            // Listening closes any draggable open in the effect or cause question. The signal
            // question has nothing to close, and any other state is rejected.
            switch (StateManager.State)
            {
                case QUESTION_EFFECT_STATE_4:
                    OnDraggableClosedFromEffect_4(null, null);
                    break;

                case QUESTION_CAUSE_STATE_4:
                    OnDraggableClosedFromCause_4(null, null);
                    break;

                case QUESTION_SIGNAL_STATE_4:
                    break;

                default:
                    throw new Exception(string.Format("Listen button pressed from unknown state: [{0}]", StateManager.State));
            }
        }

        private void OnListenEnded_4(object sender, AudioEventArgs audioEventArgs)
        {
            _passageAudio_4.Stopped -= OnListenEnded_4;
            EnableUserInput(SHORT_TIMEOUT);
        }

        /// <summary>
        /// Centres the draggable on the backdrop and shows the corrected form of the pressed
        /// choice. Single throws if the choice has no entry in _selectablesPairs_4, or has more
        /// than one.
        /// </summary>
        private void OnChoicePressedFromEffect_4(object sender, ChoicePressEventArgs e)
        {
            _draggable_4.Location = _passageBackdrop_4.GetMidPoint() - new Point(_draggable_4.Width / 2, _draggable_4.Height / 2);
            _draggable_4.SetText(_selectablesPairs_4.Single(x => x.Key == e.ChoicePressed).Value);
            // Disabling the passage keeps a second choice from being picked while the draggable is
            // open.
            _passageText_4.Disable();
            AudioManager.PlaySfx(_clickSfx, 0.5f);
            // The prompt plays only on the first passage's first attempt, with every effect box
            // still empty. That is also the only case where _areYouSureAudio_4 is not null.
            if (_questionNumber_4 == 0 && _effectAttempts_4 == 0 && _effectBoxes_4.All(x => string.IsNullOrEmpty(x.GetText())))
            {
                AudioManager.Play(_areYouSureAudio_4, false);
            }
        }

        #endregion State 4
    }
}
