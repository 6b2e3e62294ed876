/*
 * Runs the drag-and-drop steps of question 4: the user moves passage phrases into effect boxes,
 * then into cause boxes. Pressing a passage choice loads its text into one shared draggable.
 * Releasing the draggable over a box checks the text against the question's answer list, scores
 * only the first try at each box, updates the progress dots and queues feedback audio. When that
 * audio ends, a handler either moves to the next state or rebuilds the remaining choices and
 * re-enables input. QuestionState_4 moves the draggable and passage events from the effect
 * handlers to the matching cause handlers.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.SpecialEffects
{
    public partial class SpecialEffects : Activity
    {
        #region QuestionState_4

        /// <summary>
        /// Handles a drop during the effect phase. It finds the effect box whose container sprite
        /// lies under the release point. SingleOrDefault yields null when no box is hit and throws
        /// if two boxes overlap there.
        /// </summary>
        void OnDraggableReleasedFromEffect_4(object sender, PressEventArgs e)
        {
            var effectBoxesUnderPoint = e
                .SpritesUnderPoint
                .AllSprites
                .Intersect(_effectBoxes_4.Select(x => x.ContainerSprite)).SingleOrDefault();

            if (effectBoxesUnderPoint != null)
            {
                var box = _effectBoxes_4.Single(x => x.ContainerSprite == effectBoxesUnderPoint);

                if (box != null)
                {
                    // The attempt count is kept per box answer. It is only reset to 0 after a
                    // correct drop, so a wrong try followed by a right one leaves it at 2.
                    _effectAttempts_4++;

                    _passageText_4.Enable();
                    _passageText_4.ClearSelections();

                    // Parks the draggable at a fixed far position once it has landed on a box.
                    _draggable_4.Location = new Point(-1000, 1000);

                    //
                    // Correct
                    //

                    if (SELECTABLES_EFFECTS_4[_questionNumber_4].Contains(_draggable_4.GetText()))
                    {
                        //
                        // Score First Try
                        //

                        if (_effectAttempts_4 == 1)
                        {
                            // The skill entry is created on the first scored answer, so later
                            // answers add to the same ActivityPercentageData.
                            if (!_scores_4.ContainsKey(EFFECT_SKILL_NAME))
                            {
                                _scores_4.Add(EFFECT_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                            }

                            // Only a first try reaches this scoring. A miss then a hit adds 1 to
                            // NumPossible on the miss and nothing on the hit, so NumCorrect counts
                            // only first-try successes.
                            _scores_4[EFFECT_SKILL_NAME].NumPossible++;
                            _scores_4[EFFECT_SKILL_NAME].NumCorrect++;

                            // Question numbers follow the order in which responses were recorded:
                            // the first response stored gets 1, the second gets 2.
                            var questionNum = (short)(_scores_4[EFFECT_SKILL_NAME].Responses.Count + 1);
                            // The response number is the one-based position of the dragged text in
                            // this question's SELECTABLES_CORRECTED_4 list, so the third entry
                            // gives 3.
                            var responseNum = (short)(SELECTABLES_CORRECTED_4[_questionNumber_4].IndexOf(x => x == _draggable_4.GetText()) + 1);

                            _scores_4[EFFECT_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, questionNum, responseNum));
                        }

                        // Remove the choice and count it as found
                        {
                            // Maps the dragged value back to its display key and removes that
                            // choice from the passage, so the same phrase cannot be placed twice.
                            // Single throws unless exactly one pair has this value.
                            _passageText_4.RemoveChoice(_selectablesPairs_4.Single(x => x.Value == _draggable_4.GetText()).Key, 1, false);

                            _effectsFound_4++;
                        }

                        //
                        // Correctness Resolution
                        // 

                        box.SetText(_draggable_4.GetText());
                        box.Unhighlight();
                        box.Disable();

                        // _effectsFound_4 was already raised above, so the first correct effect
                        // passes 0 and the second passes 1.
                        SetProgressDots(_progressDots_4, _effectsFound_4 - 1, _effectAttempts_4, true);
                        // Resets the attempt count so the next box starts again on a first try.
                        _effectAttempts_4 = 0;

                        // Input stays off until OnInstructEffectAudioStopped_4 runs after the
                        // feedback sequence.
                        DisableUserInput(true);

                        _endEffectSequence_4 = new AudioSequence(
                            _correctSfx,
                            GetRandomPositive());

                        // Adds the instruction for the next effect only if one remains. With 2
                        // instruction audios and 1 effect found, index 1 is added; with 2 found,
                        // nothing is added.
                        if (_effectsFound_4 < _instructEffectAudios_4.Count)
                        {
                            _endEffectSequence_4.Audios.Add(_instructEffectAudios_4[_effectsFound_4]);
                        }

                        AudioManager.Play(_endEffectSequence_4);

                        // The handler unsubscribes itself when it runs, so each sequence triggers
                        // it once.
                        _endEffectSequence_4.Stopped += OnInstructEffectAudioStopped_4;
                    }

                    //
                    // Incorrect
                    //

                    else
                    {
                        // A wrong first try still counts as possible but not as correct, and
                        // records which response was chosen.
                        if (_effectAttempts_4 == 1)
                        {
                            if (!_scores_4.ContainsKey(EFFECT_SKILL_NAME))
                            {
                                _scores_4.Add(EFFECT_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                            }

                            _scores_4[EFFECT_SKILL_NAME].NumPossible++;

                            var questionNum = (short)(_scores_4[EFFECT_SKILL_NAME].Responses.Count + 1);
                            var responseNum = (short)(SELECTABLES_CORRECTED_4[_questionNumber_4].IndexOf(x => x == _draggable_4.GetText()) + 1);

                            _scores_4[EFFECT_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, questionNum, responseNum));
                        }

                        // Unlike the correct branch, _effectsFound_4 has not been raised here, and
                        // the attempt count is passed plus one.
                        SetProgressDots(_progressDots_4, _effectsFound_4, _effectAttempts_4 + 1, false);

                        // The first miss only asks for another try. From the second miss on, the
                        // passage is cut down to the still-missing correct effects, which are
                        // highlighted as a hint.
                        if (_effectAttempts_4 == 1)
                        {
                            AudioManager.Play(new AudioSequence(_incorrectSfx, _tryEffectAgainAudio_4));
                        }
                        else
                        {
                            AudioManager.Play(new AudioSequence(_incorrectSfx, _dragEffectTimeoutAudio_4));

                            // Correct effects whose value is not yet shown in any effect box. The
                            // query is lazy, so it reads the boxes when it is enumerated below.
                            var correctEffects = SELECTABLES_EFFECTS_4[_questionNumber_4]
                                .Where(x => _effectBoxes_4.All(box_ => box_.GetText() != x));

                            var correctEffectDisplayTexts = _selectablesPairs_4.Where(x => correctEffects.Contains(x.Value))
                                                                               .Select(x => x.Key);

                            _passageText_4.RemoveAllChoices();

                            foreach (var text in correctEffectDisplayTexts)
                            {
                                _passageText_4.AddChoice(text, 1, true, false, false, true);

                                // Entries in NO_HI_LIST_4 are added as choices but are not
                                // highlighted.
                                if (!NO_HI_LIST_4.Any(x => x.Equals(text)))
                                {
                                    _passageText_4.HighlightChoice(text, 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a box under the point, the draggable is centred on the passage
                    // backdrop. A midpoint of (400,300) and a size of 200x50 give (300,275).
                    _draggable_4.Location = _passageBackdrop_4.GetMidPoint() - new Point(_draggable_4.Width / 2, _draggable_4.Height / 2);
                }
            }
            else
            {
                _draggable_4.Location = _passageBackdrop_4.GetMidPoint() - new Point(_draggable_4.Width / 2, _draggable_4.Height / 2);
            }
        }

        /// <summary>
        /// Closing the draggable cancels the current pick: the passage is re-enabled and the
        /// draggable is parked. Existing choices are kept.
        /// </summary>
        void OnDraggableClosedFromEffect_4(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx);

            _passageText_4.Enable();
            _passageText_4.ClearSelections();

            // After two or more misses on the current box, the remaining correct effects are
            // highlighted again.
            if (_effectAttempts_4 >= 2)
            {
                var correctEffects = SELECTABLES_EFFECTS_4[_questionNumber_4]
                    .Where(x => _effectBoxes_4.All(box_ => box_.GetText() != x));

                var correctEffectDisplayTexts = _selectablesPairs_4.Where(x => correctEffects.Contains(x.Value))
                                                                   .Select(x => x.Key);

                // Except to handle commas and periods from being highlighted
                correctEffectDisplayTexts = correctEffectDisplayTexts.Except(NO_HI_LIST_4);

                foreach (var text in correctEffectDisplayTexts)
                {
                    _passageText_4.HighlightChoice(text, 1);
                }
            }

            _draggable_4.Location = new Point(-1000, -1000);
        }

        /// <summary>
        /// Runs when the effect feedback sequence ends.
        /// </summary>
        void OnInstructEffectAudioStopped_4(object sender, AudioSequenceEventArgs e)
        {
            _endEffectSequence_4.Stopped -= OnInstructEffectAudioStopped_4;

            // Once the number of effects found equals this data set's count for the question, the
            // flow moves on to the cause phase.
            if (_effectsFound_4 == EFFECTS_4[_dataSetIndex][_questionNumber_4])
            {
                GoToState(QUESTION_CAUSE_STATE_4);
            }
            else
            {
                _passageText_4.RemoveAllChoices();

                // Rebuilds the passage with every selectable for the question, minus the display
                // keys of any text already placed in an effect or cause box. Single throws if a
                // box text matches no pair or several pairs.
                var allAvailable = SELECTABLES_4[_questionNumber_4].ToList();

                var usedEffects = _effectBoxes_4
                    .Union(_causeBoxes_4)
                    .Where(x => !string.IsNullOrEmpty(x.GetText()))
                    .Select(x => _selectablesPairs_4.Single(y => y.Value == x.GetText()).Key)
                    .ToList();

                var remaining = allAvailable.Except(usedEffects).ToList();

                remaining.ForEach(x => _passageText_4.AddChoice(x, 1, true, false, false, true));

                // Re-enables input with a timeout value of 15000.
                EnableUserInput(15000, false);
            }
        }

        /// <summary>
        /// A step-driven state: StateManager.Interaction selects the step, and any value above 2
        /// repeats the interaction.
        /// </summary>
        [State(QUESTION_CAUSE_STATE_4)]
        public void QuestionState_4()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // Cause counters start from zero. Effect counters are kept, because the
                    // progress dots for causes follow on after the effect dots.
                    _causesFound_4 = 0;
                    _causeAttempts_4 = 0;

                    // The two audios are loaded only the first time; later entries reuse them.
                    _tryCauseAgainAudio_4 = _tryCauseAgainAudio_4 ?? InitializeAudio("tryCauseAgain");
                    _dragCauseTimeoutAudio_4 = _dragCauseTimeoutAudio_4 ?? InitializeAudio("dragCauseTimeout");

                    // Disposes the previous instruction audios before loading one per cause. For
                    // question index 0 with 2 causes, this loads questionCauseInstruct_1_1 and
                    // questionCauseInstruct_1_2.
                    _instructCauseAudios_4.ForEach(x => x.SafeDispose());
                    _instructCauseAudios_4.Clear();

                    for (var i = 0; i < CAUSES_4[_dataSetIndex][_questionNumber_4]; i++)
                    {
                        _instructCauseAudios_4.Add(InitializeAudio("questionCauseInstruct_" + (_questionNumber_4 + 1) + "_" + (i + 1)));
                    }

                    // Detaches the effect handlers before attaching the cause handlers, so one
                    // drop is not judged by both phases.
                    _draggable_4.Closed -= OnDraggableClosedFromEffect_4;
                    _draggable_4.PressEnded -= OnDraggableReleasedFromEffect_4;

                    _draggable_4.Closed += OnDraggableClosedFromCause_4;
                    _draggable_4.PressEnded += OnDraggableReleasedFromCause_4;

                    _passageText_4.ChoicePressed -= OnChoicePressedFromEffect_4;
                    _passageText_4.ChoicePressed += OnChoicePressedFromCause_4;

                    _passageText_4.RemoveAllChoices();

                    foreach (var choice in SELECTABLES_4[_questionNumber_4])
                    {
                        _passageText_4.AddChoice(choice, 1, true, false, false, true);
                    }

                    break;
                case 1:

                    // Reads index 0, so the question must have at least one cause. The later
                    // instructions are queued after each correct drop.
                    WaitForAudio(_instructCauseAudios_4[0]);

                    // Sets the timeout audio as the last instruction for this step.
                    AudioManager.SetLastInstruction(_dragCauseTimeoutAudio_4);

                    _causeBoxes_4.ForEach(x => x.Highlight());

                    break;

                case 2:

                    EnableUserInput(MEDIUM_TIMEOUT, false);

                    break;

                default:

                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Centres the draggable on the passage and loads the pressed phrase into it, then disables
        /// the passage until a drop or close re-enables it.
        /// </summary>
        void OnChoicePressedFromCause_4(object sender, ChoicePressEventArgs e)
        {
            _draggable_4.Location = _passageBackdrop_4.GetMidPoint() - new Point(_draggable_4.Width / 2, _draggable_4.Height / 2);
            // The length test narrows the match to a pair whose value is as long as the pressed
            // text. Single throws if no pair remains or several do.
            _draggable_4.SetText(_selectablesPairs_4.Single(x => x.Key == e.ChoicePressed && x.Value.Length == e.ChoicePressed.Length).Value);

            _passageText_4.Disable();

            AudioManager.PlaySfx(_clickSfx);
        }

        /// <summary>
        /// Mirrors the effect drop handler, but uses the cause boxes, the cause answer list and the
        /// CAUSE_SKILL_NAME score entry.
        /// </summary>
        void OnDraggableReleasedFromCause_4(object sender, PressEventArgs e)
        {
            var causeBoxesUnderPoint = e
                .SpritesUnderPoint
                .AllSprites
                .Intersect(_causeBoxes_4.Select(x => x.ContainerSprite)).SingleOrDefault();

            if (causeBoxesUnderPoint != null)
            {
                var box = _causeBoxes_4.Single(x => x.ContainerSprite == causeBoxesUnderPoint);

                if (box != null)
                {
                    _causeAttempts_4++;

                    _passageText_4.Enable();
                    _passageText_4.ClearSelections();

                    _draggable_4.Location = new Point(-1000, -1000);

                    //
                    // Correct
                    //

                    if (SELECTABLES_CAUSES_4[_questionNumber_4].Contains(_draggable_4.GetText()))
                    {
                        //
                        // Score First Try
                        //

                        if (_causeAttempts_4 == 1)
                        {
                            if (!_scores_4.ContainsKey(CAUSE_SKILL_NAME))
                            {
                                _scores_4.Add(CAUSE_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                            }

                            _scores_4[CAUSE_SKILL_NAME].NumPossible++;
                            _scores_4[CAUSE_SKILL_NAME].NumCorrect++;

                            var questionNum = (short)(_scores_4[CAUSE_SKILL_NAME].Responses.Count + 1);
                            var responseNum = (short)(SELECTABLES_CORRECTED_4[_questionNumber_4].IndexOf(x => x == _draggable_4.GetText()) + 1);

                            _scores_4[CAUSE_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, questionNum, responseNum));
                        }

                        // Remove the choice and count it as found
                        {
                            _passageText_4.RemoveChoice(_selectablesPairs_4.Single(x => x.Value == _draggable_4.GetText()).Key, 1, false);

                            _causesFound_4++;
                        }

                        //
                        // Correctness Resolution
                        // 

                        box.SetText(_draggable_4.GetText());
                        box.Unhighlight();
                        box.Disable();

                        // Cause dots continue after the effect dots. With 2 effects found, the
                        // first correct cause passes 2.
                        SetProgressDots(_progressDots_4, _effectsFound_4 + _causesFound_4 - 1, _causeAttempts_4, true);
                        _causeAttempts_4 = 0;

                        DisableUserInput(true);

                        _endCauseSequence_4 = new AudioSequence(
                            _correctSfx,
                            GetRandomPositive());

                        if (_causesFound_4 < _instructCauseAudios_4.Count)
                        {
                            _endCauseSequence_4.Audios.Add(_instructCauseAudios_4[_causesFound_4]);
                        }

                        AudioManager.Play(_endCauseSequence_4);

                        // As in the effect phase, the handler removes itself once the sequence
                        // stops.
                        _endCauseSequence_4.Stopped += OnInstructCauseAudioStopped_4;
                    }

                    //
                    // Incorrect
                    //

                    else
                    {
                        if (_causeAttempts_4 == 1)
                        {
                            if (!_scores_4.ContainsKey(CAUSE_SKILL_NAME))
                            {
                                _scores_4.Add(CAUSE_SKILL_NAME, new ActivityPercentageData { NumPossible = 0 });
                            }

                            _scores_4[CAUSE_SKILL_NAME].NumPossible++;

                            var questionNum = (short)(_scores_4[CAUSE_SKILL_NAME].Responses.Count + 1);
                            var responseNum = (short)(SELECTABLES_CORRECTED_4[_questionNumber_4].IndexOf(x => x == _draggable_4.GetText()) + 1);

                            _scores_4[CAUSE_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, questionNum, responseNum));
                        }

                        // Passes the total found so far, before any raise, and the attempt count
                        // plus one.
                        SetProgressDots(_progressDots_4, _effectsFound_4 + _causesFound_4, _causeAttempts_4 + 1, false);

                        if (_causeAttempts_4 == 1)
                        {
                            AudioManager.Play(new AudioSequence(_incorrectSfx, _tryCauseAgainAudio_4));
                        }
                        else
                        {
                            AudioManager.Play(new AudioSequence(_incorrectSfx, _dragCauseTimeoutAudio_4));

                            // Causes not yet shown in any cause box become the only choices, with
                            // a highlight unless listed in NO_HI_LIST_4.
                            var correctCauses = SELECTABLES_CAUSES_4[_questionNumber_4]
                                .Where(x => _causeBoxes_4.All(box_ => box_.GetText() != x));

                            var correctCauseDisplayTexts = _selectablesPairs_4.Where(x => correctCauses.Contains(x.Value))
                                                                               .Select(x => x.Key);

                            _passageText_4.RemoveAllChoices();

                            foreach (var text in correctCauseDisplayTexts)
                            {
                                _passageText_4.AddChoice(text, 1, true, false, false, true);

                                if (!NO_HI_LIST_4.Any(x => x.Equals(text)))
                                {
                                    _passageText_4.HighlightChoice(text, 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    _draggable_4.Location = _passageBackdrop_4.GetMidPoint() - new Point(_draggable_4.Width / 2, _draggable_4.Height / 2);
                }
            }
            else
            {
                _draggable_4.Location = _passageBackdrop_4.GetMidPoint() - new Point(_draggable_4.Width / 2, _draggable_4.Height / 2);
            }
        }

        /// <summary>
        /// Mirrors the effect close handler, but checks cause attempts and hints the remaining
        /// causes.
        /// </summary>
        void OnDraggableClosedFromCause_4(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx);

            _passageText_4.Enable();
            _passageText_4.ClearSelections();

            if (_causeAttempts_4 >= 2)
            {
                var correctCauses = SELECTABLES_CAUSES_4[_questionNumber_4]
                    .Where(x => _causeBoxes_4.All(box_ => box_.GetText() != x));

                var correctCauseDisplayTexts = _selectablesPairs_4.Where(x => correctCauses.Contains(x.Value))
                                                                   .Select(x => x.Key);

                // Except to handle commas and periods from being highlighted
                correctCauseDisplayTexts = correctCauseDisplayTexts.Except(NO_HI_LIST_4);

                foreach (var text in correctCauseDisplayTexts)
                {
                    _passageText_4.HighlightChoice(text, 1);
                }
            }

            _draggable_4.Location = new Point(-1000, -1000);
        }

        /// <summary>
        /// Runs when the cause feedback sequence ends.
        /// </summary>
        void OnInstructCauseAudioStopped_4(object sender, AudioSequenceEventArgs e)
        {
            _endCauseSequence_4.Stopped -= OnInstructCauseAudioStopped_4;

            // When every cause for this question and data set has been found, the flow moves on to
            // the signal state.
            if (_causesFound_4 == CAUSES_4[_dataSetIndex][_questionNumber_4])
            {
                GoToState(QUESTION_SIGNAL_STATE_4);
            }
            else
            {
                _passageText_4.RemoveAllChoices();

                // Rebuilds the remaining choices in the same way as the effect phase, excluding
                // phrases already placed in either set of boxes.
                var allAvailable = SELECTABLES_4[_questionNumber_4].ToList();

                var usedCauses = _effectBoxes_4
                    .Union(_causeBoxes_4)
                    .Where(x => !string.IsNullOrEmpty(x.GetText()))
                    .Select(x => _selectablesPairs_4.Single(y => y.Value == x.GetText()).Key)
                    .ToList();

                var remaining = allAvailable.Except(usedCauses).ToList();

                remaining.ForEach(x => _passageText_4.AddChoice(x, 1, true, false, false, true));

                EnableUserInput(15000, false);
            }
        }

        #endregion
    }
}
