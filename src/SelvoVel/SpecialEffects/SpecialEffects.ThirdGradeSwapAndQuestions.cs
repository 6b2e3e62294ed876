/*
 * Runs one screen's chain of states: the user first picks a signal word in a sentence, then that
 * screen is cleared, then the user answers two drag questions about a passage, one for the effect
 * box and one for the cause box. Each [State] method is a step machine driven by
 * StateManager.Interaction. Case 0 builds the media, later cases lay out, prompt and open input,
 * and the default case repeats the current step. Handlers for choice presses, drops, closes and
 * the end of audio move the chain on with GoToState. Shared fields ending in _3 carry audio,
 * sprites, attempt counters and the selectable-to-corrected text pairs from one state to the next,
 * so the state order SWAP_3_STATE_3, SWAP_CLEAN_STATE_3, QUESTION_EFFECT_STATE_3,
 * QUESTION_CAUSE_STATE_3 matters.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SelvoVel.Extensions;
using SelvoVel.Media;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.SpecialEffects
{
    public partial class SpecialEffects : Activity
    {
        #region Swap Functions

        /// <summary>
        /// Step machine for the signal-word question. Any Interaction index past 2 repeats the
        /// interaction, so the state idles until the choice handler calls GoToState.
        /// </summary>
        [State(SWAP_3_STATE_3)]
        public void Swap3State_3()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    // Earlier instances of these three prompts are disposed and nulled before they
                    // are loaded again below.
                    _clickHereAudio_3.SafeDispose(); _clickHereAudio_3 = null;
                    _trySignalAgainAudio_3.SafeDispose(); _trySignalAgainAudio_3 = null;
                    _clickSignalTimeoutAudio_3.SafeDispose(); _clickSignalTimeoutAudio_3 = null;


                    // All five prompts are loaded as required voice-over. clickHere answers a
                    // second or later wrong pick, and clickSignalTimeout is registered as the
                    // timeout reminder in case 1.
                    _selectSignalAudio_3 = InitializeAudio("selectSignal", AudioType.Vo, AudioRequirement.Required, true);
                    _explainSignalAudio_3 = InitializeAudio("explainSignal", AudioType.Vo, AudioRequirement.Required, true);
                    _trySignalAgainAudio_3 = InitializeAudio("trySignalAgain", AudioType.Vo, AudioRequirement.Required, true);
                    _clickHereAudio_3 = InitializeAudio("clickHere", AudioType.Vo, AudioRequirement.Required, true);
                    _clickSignalTimeoutAudio_3 = InitializeAudio("clickSignalTimeout", AudioType.Vo, AudioRequirement.Required, true);

                    // Builds the sentence from the first SwapStringsFinal entry and makes every
                    // word a choice. The handler removes each pressed word, so no word can be
                    // counted twice.
                    _selectSignalInSwapping_3 = _selectableTextFactory.Create(_data["SwapStringsFinal"][0]);
                    _selectSignalInSwapping_3.AddAllWordsAsChoices();
                    _selectSignalInSwapping_3.Toggle = true;
                    _selectSignalInSwapping_3.HighlightChoiceWhenSelected = true;
                    _selectSignalInSwapping_3.ChangeParentTo(_textBackdropGraphic_3, false);
                    _selectSignalInSwapping_3.ChoicePressed += OnSelectSignalInSwapChoicePressed_3;
                    _selectSignalInSwapping_3.HighlightColor = TEXT_HIGHLIGHT_COLOR;

                    // Reset on every entry, so the first wrong pick always gets the try-again
                    // prompt.
                    _signalWordAttempts_3 = 0;
                    break;

                case 1:
                    // Places the sentence inside the backdrop it was parented to, then fits the
                    // text to a height of 80 at a width of 720.
                    _selectSignalInSwapping_3.Location = new Point(10, 10);
                    _selectSignalInSwapping_3.TextObject.FontFamily = FontFamily.UbuntuRegular;
                    _selectSignalInSwapping_3.TextObject.Width = 720;
                    _selectSignalInSwapping_3.TextObject.FitTextToHeight(80);

                    // Hides the swappable sentences from the earlier step, so only this selectable
                    // sentence is shown.
                    foreach (var text in _swappableTexts_3)
                    {
                        text.Visible = false;
                    }

                    WaitForAudio(_selectSignalAudio_3);
                    AudioManager.SetLastInstruction(_clickSignalTimeoutAudio_3);

                    break;

                case 2:
                    // Opens input with a 15000 timeout; the press handler decides what happens
                    // next.
                    EnableUserInput(15000);

                    break;


                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The pressed occurrence is removed first, then the attempt count rises and the word is
        /// checked against the third SwapStringsPost entry. Trace: first wrong pick makes attempts
        /// 1 and plays try-again; second wrong pick makes attempts 2 and leaves only the signal
        /// word.
        /// </summary>
        private void OnSelectSignalInSwapChoicePressed_3(object sender, ChoicePressEventArgs e)
        {
            _selectSignalInSwapping_3.RemoveChoice(e.ChoicePressed, e.ChoiceOccurrence);

            _signalWordAttempts_3++;
            var signalWord = _data["SwapStringsPost"][2];

            if (e.ChoicePressed == signalWord)
            {
                // Disabling input and unhooking the handler stop further presses while the
                // explanation plays. Its Stopped handler then moves to the clean-up state.
                DisableUserInput();
                _selectSignalInSwapping_3.ChoicePressed -= OnSelectSignalInSwapChoicePressed_3;
                _selectSignalInSwapping_3.HighlightChoice(signalWord, 1);
                AudioManager.Play(new AudioSequence(_correctSfx, _explainSignalAudio_3), false);                    

                _explainSignalAudio_3.Stopped += OnExplainSignalAudioStopped_3;
            }

            else if (_signalWordAttempts_3 <= 1)
            {
                // Reached only on the first wrong pick, because attempts is exactly 1 here.
                AudioManager.Play(new AudioSequence(_incorrectSfx, _trySignalAgainAudio_3), false);                    
            }

            else
            {
                // On a second or later wrong pick, every choice except the signal word is removed
                // and that word is highlighted, so the next press can only be correct.
                _selectSignalInSwapping_3.ClearSelections();
                _selectSignalInSwapping_3.RemoveAllChoices();
                _selectSignalInSwapping_3.AddChoice(signalWord, 1);
                _selectSignalInSwapping_3.HighlightChoice(signalWord, 1);
                AudioManager.Play(new AudioSequence(_incorrectSfx, _clickHereAudio_3), false);                
            }
        }

        private void OnExplainSignalAudioStopped_3(object sender, AudioEventArgs e)
        {
            // Unsubscribes before the transition, so a later Stopped event from this audio object
            // cannot trigger GoToState again.
            _explainSignalAudio_3.Stopped -= OnExplainSignalAudioStopped_3;

            GoToState(SWAP_CLEAN_STATE_3);
        }

        /// <summary>
        /// Clean-up state: case 1 fades out, case 2 disposes this screen's media, and case 3 moves
        /// to the effect question.
        /// </summary>
        [State(SWAP_CLEAN_STATE_3)]
        public void SwapCleanState_3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    break;

                case 1:
                    FadeOutElements();
                    break;

                case 2:
                    DisposeMany(_effectFirstAudio_3,
                        _clickSentenceForSwapAudio_3,
                        _carBackpackSwappedPassageAudio_3,
                        _selectSignalAudio_3,
                        _explainSignalAudio_3,
                        _trySignalAgainAudio_3,
                        _clickSignalTimeoutAudio_3,
                        _clickHereAudio_3);

                    // Select and ToArray turn the collection into an array, so its items are
                    // passed as the argument list.
                    DisposeMany(_swappableTexts_3.Select(x => x).ToArray());
                    // These three fields are disposed here but not nulled. QuestionEffectState_3
                    // case 0 passes them to SafeDispose again and nulls them before building new
                    // ones.
                    DisposeMany(_textBackdropGraphic_3,
                        _causeBox_3,
                        _effectBox_3);
                    DisposeMany(_selectSignalInSwapping_3);


                    break;

                case 3:
                    GoToState(QUESTION_EFFECT_STATE_3);
                    break;


                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region SpecialEffects Functions & Coroutines


        /// <summary>
        /// Step machine for the effect question: case 0 loads media and wiring, case 1 lays out and
        /// fades in, cases 2 and 3 play instructions, and case 4 plays the passage and opens input.
        /// </summary>
        [State(QUESTION_EFFECT_STATE_3)]
        public void QuestionEffectState_3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _dragEffectTimeoutAudio_3.SafeDispose(); _dragEffectTimeoutAudio_3 = null;
                    _tryEffectAgainAudio_3.SafeDispose(); _tryEffectAgainAudio_3 = null;
                    _causeBox_3.SafeDispose(); _causeBox_3 = null;
                    _effectBox_3.SafeDispose(); _effectBox_3 = null;
                    _draggable_3.SafeDispose(); _draggable_3 = null;
                    _textBackdropGraphic_3.SafeDispose(); _textBackdropGraphic_3 = null;

                    // Reset so that scoring and the second-wrong handling both count from this
                    // entry.
                    _effectAttempts_3 = 0;

                    _textBackdropGraphic_3 = InitializeGraphic("textBackdrop");

                    _readPassageAudio_3 = InitializeAudio("readPassage", AudioType.Vo, AudioRequirement.Required, true);
                    _clickAndDragEffectAudio_3 = InitializeAudio("clickAndDragEffect", AudioType.Vo, AudioRequirement.Required, true);
                    _passageAudio_3 = InitializeAudio("passage1", AudioType.Vo, AudioRequirement.Required, true);

                    _tryEffectAgainAudio_3 = InitializeAudio("tryEffectAgain", AudioType.Vo, AudioRequirement.Required, true);
                    _dragEffectTimeoutAudio_3 = InitializeAudio("dragEffectTimeout", AudioType.Vo, AudioRequirement.Required, true);

                    _selectAndDragEffectTimeoutAudio_3 = InitializeAudio("selectAndDragEffectTimeout", AudioType.Vo, AudioRequirement.Required, true);
                    _effectSecondIncorrectAudio_3 = InitializeAudio("effectSecondIncorrect", AudioType.Vo, AudioRequirement.Required, true);

                    // The download is handed to StateManager.WaitFor; the dots are only
                    // initialized later, in case 1.
                    _progressDots_3 = _progressDotsFactory.Create(3, 10);
                    StateManager.WaitFor(_progressDots_3.Download());

                    // Fresh boxes and a draggable are built, and the draggable gets the effect
                    // handlers. QuestionState_3 later swaps these for cause handlers on the same
                    // object.
                    _causeBox_3 = new Box(MediaSet, Factory, StateManager, "causeBox", "causeBox_hi");
                    _effectBox_3 = new Box(MediaSet, Factory, StateManager, "effectBox", "effectBox_hi");
                    _draggable_3 = new DraggableBox(MediaSet, Factory, StateManager, "draggableBox");
                    _draggable_3.Closed += OnDraggableClosedFromEffect2_3;
                    _draggable_3.PressEnded += OnDraggableReleasedFromEffect2_3;

                    _passageText_3 = _selectableTextFactory.Create(_data["Carnival"][0]);
                    _passageText_3.ChangeParentTo(_textBackdropGraphic_3, false);
                    // Each CarnivalSelectable phrase becomes a choice and is paired by index with
                    // its CarnivalSelectableCorrected text, so the corrected list needs at least
                    // as many entries. The handlers look pairs up with Single in both directions,
                    // which throws unless each key and each value matches exactly one pair.
                    for (var i = 0; i < _data["CarnivalSelectable"].Count(); i++)
                    {
                        _passageText_3.AddChoice(_data["CarnivalSelectable"][i], 1);
                        _selectablesPairs_3.Add(new KeyValuePair<string, string>(_data["CarnivalSelectable"][i], _data["CarnivalSelectableCorrected"][i]));
                    }
                    _passageText_3.Enable();
                    _passageText_3.ChoicePressed += OnChoicePressedFromEffect2_3;
                    _passageText_3.HighlightChoiceWhenSelected = true;
                    _passageText_3.HighlightColor = TEXT_HIGHLIGHT_COLOR;

                    break;

                case 1:
                    _textBackdropGraphic_3.Location = new Point(30, 180);

                    // Each box is centred on a fixed x (200 for the cause box, 600 for the effect
                    // box) and placed 30 below the backdrop's bottom. For a 160-wide box, the
                    // cause box's left edge is 200 - 80 = 120.
                    _causeBox_3.Location = new Point(200 - (_causeBox_3.Width / 2), _textBackdropGraphic_3.Y + _textBackdropGraphic_3.Height + 30);
                    _effectBox_3.Location = new Point(600 - (_effectBox_3.Width / 2), _causeBox_3.Location.Y);

                    _passageText_3.Location = new Point(10, 5);
                    _passageText_3.TextObject.FontFamily = FontFamily.UbuntuRegular;
                    _passageText_3.TextObject.Width = 720;
                    _passageText_3.TextObject.FitTextToHeight(80);

                    _progressDots_3.Initialize();

                    NavBar.LegacyShow(false, false);
                    FadeInElements();

                    break;

                case 2:
                    WaitForAudio(_readPassageAudio_3);
                    break;

                case 3:
                    WaitForAudio(_clickAndDragEffectAudio_3);
                    AudioManager.SetLastInstruction(_selectAndDragEffectTimeoutAudio_3);

                    // The effect box is highlighted as the drop target before the passage is
                    // played.
                    _effectBox_3.Highlight();
                    break;

                case 4:
                    AudioManager.Play(_passageAudio_3, false);
                    // The input window lasts the passage length plus SHORT_TIMEOUT. TotalTime is
                    // multiplied by 1000 and truncated, so 12.3456 becomes 12345, and then
                    // SHORT_TIMEOUT is added.
                    EnableUserInput((int)(_passageAudio_3.TotalTime * 1000) + SHORT_TIMEOUT);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A phrase press shows the draggable with the corrected text paired to that phrase. The
        /// passage is disabled so that no second phrase can be picked while the draggable is out.
        /// </summary>
        private void OnChoicePressedFromEffect2_3(object sender, ChoicePressEventArgs e)
        {
            // Centres the draggable on the backdrop: its midpoint minus half the draggable's size.
            // For example, midpoint (400,100) with a 120x40 box gives (340,80).
            _draggable_3.Location = _textBackdropGraphic_3.GetMidPoint() - new Point(_draggable_3.Width / 2, _draggable_3.Height / 2);
            _draggable_3.SetText(_selectablesPairs_3.Single(x => x.Key == e.ChoicePressed).Value);

            _passageText_3.Disable();

            AudioManager.PlaySfx(_clickSfx);
            AudioManager.SetLastInstruction(_dragEffectTimeoutAudio_3);
            EnableUserInput(SHORT_TIMEOUT);
        }

        private void OnDraggableReleasedFromEffect2_3(object sender, PressEventArgs e)
        {
            // Only a drop over the effect box's container sprite counts as an attempt. Any other
            // drop goes to the else branch, which re-centres the draggable while the passage stays
            // disabled.
            if (e.SpritesUnderPoint.AllSprites.Contains(_effectBox_3.ContainerSprite))
            {
                _effectAttempts_3++;

                _passageText_3.Enable();
                _passageText_3.ClearSelections();
                // The dropped phrase is found again by reverse lookup from its corrected text and
                // removed, so it is not offered again. The draggable is moved far off-screen
                // rather than disposed, because the next pick reuses it.
                _passageText_3.RemoveChoice(_selectablesPairs_3.Single(x => x.Value == _draggable_3.GetText()).Key, 1);
                _draggable_3.Location = new Point(-10000, -10000);

                // The effect answer is the fourth corrected text.
                if (_data["CarnivalSelectableCorrected"][3] == _draggable_3.GetText()) // Correct answer
                {
                    // A score is recorded only when attempts is 1, in either branch, so
                    // EFFECT_SKILL_NAME is added to _scores_3 once per pass. The response stores
                    // the chosen text's one-based position: index 3 is stored as 4.
                    if (_effectAttempts_3 == 1)
                    {
                        var score = new ActivityPercentageData
                        {
                            NumCorrect = 1
                        };
                        score.Responses.Add(new ActivityQuestionInfo(1, 1, (short)(_data["CarnivalSelectableCorrected"].IndexOf(x => x == _draggable_3.GetText()) + 1)));
                        _scores_3.Add(EFFECT_SKILL_NAME, score);
                    }

                    _effectBox_3.SetText(_draggable_3.GetText());
                    _effectBox_3.Unhighlight();
                    _effectBox_3.Disable();

                    // The correct branch passes the attempt count and true; the wrong branch below
                    // passes the count plus one and false.
                    SetProgressDots(_progressDots_3, 0, _effectAttempts_3, true);
                    DisableUserInput();
                    // Kept in a field so that its Stopped handler can unsubscribe from this same
                    // sequence.
                    _endEffectSequence_3 = new AudioSequence(_correctSfx, GetRandomPositive());
                    AudioManager.Play(_endEffectSequence_3, false);
                    _endEffectSequence_3.Stopped += OnInstructEffectAudioStopped2_3;
                }
                else
                {
                    if (_effectAttempts_3 == 1)
                    {
                        var score = new ActivityPercentageData()
                        {
                            NumCorrect = 0
                        };
                        score.Responses.Add(new ActivityQuestionInfo(1, 1, (short)(_data["CarnivalSelectableCorrected"].IndexOf(x => x == _draggable_3.GetText()) + 1)));
                        _scores_3.Add(EFFECT_SKILL_NAME, score);
                    }

                    SetProgressDots(_progressDots_3, 0, _effectAttempts_3 + 1, false);

                    // The first wrong drop only prompts a retry. Later wrong drops narrow the
                    // passage to the correct phrase.
                    if (_effectAttempts_3 == 1)
                    {
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _tryEffectAgainAudio_3), false);
                    }

                    else
                    {
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _effectSecondIncorrectAudio_3), false);
                        _passageText_3.RemoveAllChoices();
                        // Maps the effect answer back to its passage phrase, makes it the only
                        // choice and highlights it.
                        _passageText_3.AddChoice(_selectablesPairs_3.Single(x => x.Value == _data["CarnivalSelectableCorrected"][3]).Key, 1);
                        _passageText_3.HighlightChoice(_selectablesPairs_3.Single(x => x.Value == _data["CarnivalSelectableCorrected"][3]).Key, 1);
                    }
                    // Restores the general reminder, replacing the drag reminder set when the
                    // phrase was picked.
                    AudioManager.SetLastInstruction(_selectAndDragEffectTimeoutAudio_3);
                }
            }
            else
            {
                _draggable_3.Location = _textBackdropGraphic_3.GetMidPoint() - new Point(_draggable_3.Width / 2, _draggable_3.Height / 2);
            }
        }

        /// <summary>
        /// Closing the draggable cancels the pick: the passage is re-enabled and its selection
        /// cleared, and the draggable is moved off-screen. After two or more wrong drops, the
        /// correct phrase is the only choice left and is highlighted again.
        /// </summary>
        private void OnDraggableClosedFromEffect2_3(object sender, PressEventArgs e)
        {
            AudioManager.PlaySfx(_clickSfx);
            AudioManager.SetLastInstruction(_selectAndDragEffectTimeoutAudio_3);

            _passageText_3.Enable();
            _passageText_3.ClearSelections();
            if (_effectAttempts_3 >= 2)
            {
                _passageText_3.HighlightChoice(_selectablesPairs_3.Single(x => x.Value == _data["CarnivalSelectableCorrected"][3]).Key, 1);
            }
            _draggable_3.Location = new Point(-10000, -10000);
        }

        private void OnInstructEffectAudioStopped2_3(object sender, AudioSequenceEventArgs e)
        {
            // Unsubscribes before moving on, so the transition to the cause question happens once.
            _endEffectSequence_3.Stopped -= OnInstructEffectAudioStopped2_3;
            GoToState(QUESTION_CAUSE_STATE_3);
        }

        /// <summary>
        /// Step machine for the cause question. It reuses the passage, boxes and draggable from the
        /// effect question and only reloads its own prompts.
        /// </summary>
        [State(QUESTION_CAUSE_STATE_3)]
        public void QuestionState_3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Earlier instances of these prompts are disposed and nulled before they are
                    // loaded again.
                    _clickHereAudio_3.SafeDispose(); _clickHereAudio_3 = null;

                    _dragCauseTimeoutAudio_3.SafeDispose(); _dragCauseTimeoutAudio_3 = null;
                    _tryCauseAgainAudio_3.SafeDispose(); _tryCauseAgainAudio_3 = null;

                    _causeAttempts_3 = 0;

                    _clickAndDragCauseAudio_3 = InitializeAudio("clickAndDragCause", AudioType.Vo, AudioRequirement.Required, true);
                    _selectAndDragCauseTimeoutAudio_3 = InitializeAudio("selectAndDragCauseTimeout", AudioType.Vo, AudioRequirement.Required, true);
                    _dragCauseTimeoutAudio_3 = InitializeAudio("dragCauseTimeout", AudioType.Vo, AudioRequirement.Required, true);
                    _tryCauseAgainAudio_3 = InitializeAudio("tryCauseAgain", AudioType.Vo, AudioRequirement.Required, true);
                    _clickHereAudio_3 = InitializeAudio("clickHere", AudioType.Vo, AudioRequirement.Required, true);                

                    // The handlers are removed before the cause ones are added, so effect scoring
                    // never runs on cause presses or drops.
                    _draggable_3.Closed -= OnDraggableClosedFromEffect2_3;
                    _draggable_3.PressEnded -= OnDraggableReleasedFromEffect2_3;


                    _draggable_3.Closed += OnDraggableClosedFromCause2_3;
                    _draggable_3.PressEnded += OnDraggableReleasedFromCause2_3;

                    _passageText_3.ChoicePressed -= OnChoicePressedFromEffect2_3;
                    _passageText_3.ChoicePressed += OnChoicePressedFromCause2_3;

                    // Choices are rebuilt from every corrected text except the effect answer, each
                    // mapped back to its passage phrase. Five pairs give four choices, including
                    // phrases removed after wrong effect drops.
                    _passageText_3.RemoveAllChoices();

                    foreach (var text in _data["CarnivalSelectableCorrected"].Where(x => x != _data["CarnivalSelectableCorrected"][3]).Select(text => _selectablesPairs_3.Single(x => x.Value == text).Key))
                    {
                        _passageText_3.AddChoice(text, 1);
                    }

                    break;

                case 1:
                    WaitForAudio(_clickAndDragCauseAudio_3);
                    AudioManager.SetLastInstruction(_selectAndDragCauseTimeoutAudio_3);

                    // The cause box is highlighted as the new drop target.
                    _causeBox_3.Highlight();

                    break;

                case 2:
                    // Opens input with a 15000 timeout; the cause handlers take over from here.
                    EnableUserInput(15000);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Works like the effect press handler but sets the cause drag reminder. Input is not
        /// reopened here.
        /// </summary>
        private void OnChoicePressedFromCause2_3(object sender, ChoicePressEventArgs e)
        {
            _draggable_3.Location = _textBackdropGraphic_3.GetMidPoint() - new Point(_draggable_3.Width / 2, _draggable_3.Height / 2);
            _draggable_3.SetText(_selectablesPairs_3.Single(x => x.Key == e.ChoicePressed).Value);

            _passageText_3.Disable();

            AudioManager.PlaySfx(_clickSfx);
            AudioManager.SetLastInstruction(_dragCauseTimeoutAudio_3);
        }

        #endregion



    }
}
