using System;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;



namespace SelvoVel.SpecialEffects {
    public partial class SpecialEffects : Activity {

        /// <summary>
        /// Handles drag events, before sentence is completed
        /// </summary>
        void OnDraggableReleasedFromCause2_3(object sender, PressEventArgs e) {
            // if the user gets it right (is the sprite over the text box?)
            if (e.SpritesUnderPoint.AllSprites.Contains(_causeBox_3.ContainerSprite)) {

                // how many attempts was this? (there are two) //
                // increase cause attempts //
                _causeAttempts_3++;

                // reset //
                _passageText_3.Enable();
                _passageText_3.ClearSelections();
                // The dragged text is mapped back to its passage choice through the pairs list;
                // Single throws if no pair, or more than one pair, holds that text, so each
                // draggable text must appear exactly once in the list.
                _passageText_3.RemoveChoice(_selectablesPairs_3.Single(x => x.Value == _draggable_3.GetText()).Key, 1, false);


                // put the draggable off screen //
                _draggable_3.Location = new Point(-10000, -10000);

                // if they chose the correct answer //
                if (_data["CarnivalSelectableCorrected"][2] == _draggable_3.GetText()) {

                    // if this is their first attempt //
                    if (_causeAttempts_3 == 1) {
                        // set the score //
                        ActivityPercentageData tempPercentageInfo = new ActivityPercentageData() { NumCorrect = 1 };
                        // IndexOf returns -1 when the text is not in the list, so the +1 turns
                        // that into 0 and every found answer into a 1-based position; this
                        // recorded position is the student's chosen answer, not the correct one.
                        tempPercentageInfo.Responses.Add(new ActivityQuestionInfo(1, 1, (short)(_data["CarnivalSelectableCorrected"].IndexOf(x => x == _draggable_3.GetText(), 0) + 1)));
                        // Add sits behind the first-attempt check because a second Add with the
                        // same skill name would fail on a dictionary key that already exists.
                        _scores_3.Add(CAUSE_SKILL_NAME, tempPercentageInfo);
                    }

                    // set the text box color and text //
                    _causeBox_3.SetText(_draggable_3.GetText());
                    _causeBox_3.Unhighlight();
                    _causeBox_3.Disable();

                    // update the score //
                    SetProgressDots(_progressDots_3, 1, _causeAttempts_3, true);

                    // disable input and give positive feedback //
                    DisableUserInput(true);
                    // Input stays off while the correct-answer audio plays, and the round only
                    // moves on when this sequence's Stopped event fires.
                    _endCauseSequence_3 = new AudioSequence(_correctSfx, GetRandomPositive());
                    AudioManager.Play(_endCauseSequence_3);
                    // The handler is attached after Play, so this relies on the sequence not
                    // finishing before the handler is wired up.
                    _endCauseSequence_3.Stopped += OnInstructCauseAudioStopped2_3;
                }

                // if they did not get the correct answer //
                else {
                    // if this is their first attempt //
                    if (_causeAttempts_3 == 1) {
                        // set the score //
                        ActivityPercentageData tempPercentageInfo = new ActivityPercentageData() { NumCorrect = 0 };
                        // A wrong first try is still recorded, with NumCorrect 0 and the position
                        // of the chosen answer, so only first-try answers count toward the score.
                        tempPercentageInfo.Responses.Add(new ActivityQuestionInfo(1, 1, (short)(_data["CarnivalSelectableCorrected"].IndexOf(x => x == _draggable_3.GetText(), 0) + 1)));
                        _scores_3.Add(CAUSE_SKILL_NAME, tempPercentageInfo);
                    }

                    // update the score //
                    SetProgressDots(_progressDots_3, 1, _causeAttempts_3 + 1, false);
                    // Passing attempts + 1 fills the dot for the next try, which shows that a
                    // second chance is open.
                    if (_causeAttempts_3 == 1) AudioManager.Play(new AudioSequence(_incorrectSfx, _tryCauseAgainAudio_3));
                    // put the answer back
                    else {
                        // After the second miss every choice is removed except the correct one,
                        // which is added back and highlighted so the student can only finish on
                        // the right answer.
                        AudioManager.Play(new AudioSequence(_incorrectSfx, _clickHereAudio_3));
                        _passageText_3.RemoveAllChoices();
                        _passageText_3.AddChoice(_selectablesPairs_3.Single(x => x.Value == _data["CarnivalSelectableCorrected"][2]).Key, 1, true);
                        _passageText_3.HighlightChoice(_selectablesPairs_3.Single(x => x.Value == _data["CarnivalSelectableCorrected"][2]).Key, 1);
                    }
                    // This resets the timeout prompt so a stale instruction is not replayed after
                    // the feedback.
                    AudioManager.SetLastInstruction(_selectAndDragCauseTimeoutAudio_3);
                }
            }
            // else if they are target the wrong area //
            else {
                // A drop outside the cause box recentres the draggable on the text backdrop: its
                // midpoint minus half the draggable's size, so the centres line up.
                _draggable_3.Location = _textBackdropGraphic_3.GetMidPoint() - new Point(_draggable_3.Width / 2, _draggable_3.Height / 2);
            }
        }

        /// <summary>
        /// Handles the draggable being closed
        /// </summary>
        void OnDraggableClosedFromCause2_3(object sender, PressEventArgs e) {
            // click draggable sfx
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            // reset the audio to avoid timeouts // 
            AudioManager.SetLastInstruction(_selectAndDragCauseTimeoutAudio_3);

            // reset the passage text //
            _passageText_3.Enable();
            _passageText_3.ClearSelections();
            // Once two attempts are used, closing the draggable has to show the highlight on the
            // correct choice again, because ClearSelections just removed it.
            if (_causeAttempts_3 >= 2)
                _passageText_3.HighlightChoice(_selectablesPairs_3.Single(x => x.Value == _data["CarnivalSelectableCorrected"][2]).Key, 1);

            // move the draggable away //
            _draggable_3.Location = new Point(-10000, -10000);
        }

        /// <summary>
        /// Ends cause round when the feedback audio is done
        /// </summary>
        void OnInstructCauseAudioStopped2_3(object sender, AudioSequenceEventArgs e) {

            // make sure we don't repeat this loop //
            _endCauseSequence_3.Stopped -= OnInstructCauseAudioStopped2_3;

            // on to the next round //
            GoToState(QUESTION_SIGNAL_STATE_3);
        }


        /// <summary>
        /// Transition between "what causes X?" and "what signals X?" rounds
        /// </summary>
        [State(QUESTION_SIGNAL_STATE_3)]
        public void QuestionSignalState_3() {
            switch (StateManager.Interaction) {
                case 0:
                    // dispose of timeout audios, because we dont want to use them //
                    _trySignalAgainAudio_3.SafeDispose();
                    // The field is nulled straight after disposal so nothing can reach the
                    // disposed clip before it is set again below.
                    _trySignalAgainAudio_3 = null;

                    // set attempts //
                    _signalAttempts_3 = 0;

                    // setup audio //
                    _instructSignalAudio_3 = InitializeAudio("questionSignalInstruct");
                    _trySignalAgainAudio_3 = InitializeAudio("trySignalAgain");
                    _signalTimeoutAudio_3 = InitializeAudio("selectSignal");
                    _yesSignalIsBecauseAudio_3 = InitializeAudio("yesSignalIsBecause");

                    // remove old events from passage text //
                    _draggable_3.Closed -= OnDraggableClosedFromCause2_3;
                    // The cause-round handlers are removed before the signal handler is added;
                    // otherwise one press would be handled by both rounds.
                    _draggable_3.PressEnded -= OnDraggableReleasedFromCause2_3;
                    _passageText_3.ChoicePressed -= OnChoicePressedFromCause2_3;


                    // add new events to the passge text //
                    _passageText_3.ChoicePressed += OnChoicePressedFromSignal2_3;
                    // The cause-round choices are cleared before the full word list is loaded as
                    // choices.
                    _passageText_3.RemoveAllChoices();
                    foreach (var choice in _data["CarnivalWords"])
                        _passageText_3.AddChoice(choice, _passageText_3.GetChoices().Count(x => x == choice) + 1, true);
                    _passageText_3.Toggle = true;
                    break;

                case 1:
                    WaitForAudio(_instructSignalAudio_3);
                    AudioManager.SetLastInstruction(_signalTimeoutAudio_3);
                    break;

                case 2:
                    // Input is enabled with a 15000 timeout, which is handed to EnableUserInput.
                    EnableUserInput(15000, false);
                    break;

                default:
                    // Any interaction past the last case repeats, so the state waits here until a
                    // handler changes state.
                    StateManager.RepeatInteraction();
                    break;

            }
        }

        /// <summary>
        /// Handles passage Text choice presses
        /// </summary>
        void OnChoicePressedFromSignal2_3(object sender, ChoicePressEventArgs e) {
            // increase signal attempts //
            _signalAttempts_3++;

            // remove this choice //
            _passageText_3.RemoveChoice(e.ChoicePressed, e.ChoiceOccurrence, false);

            // if they pressed the correct choice //
            if (_data["CarnivalWords"][24] == e.ChoicePressed) {

                // if this is their first attempt //
                if (_signalAttempts_3 == 1) {
                    // set the score //
                    ActivityPercentageData tempPercentageInfo = new ActivityPercentageData() { NumCorrect = 1 };
                    // As in the cause round, the stored value is the 1-based position of the
                    // pressed word, or 0 if it is missing from the list.
                    tempPercentageInfo.Responses.Add(new ActivityQuestionInfo(1, 1, (short)(_data["CarnivalWords"].IndexOf(x => x == e.ChoicePressed, 0) + 1)));
                    // This sits behind the first-attempt check because a second Add under the same
                    // skill name would fail on the existing key.
                    _scores_3.Add(SIGNAL_SKILL_NAME, tempPercentageInfo);
                }

                // set the progress dots, disable user input and give positive feedback //
                SetProgressDots(_progressDots_3, 2, _signalAttempts_3, true);
                DisableUserInput(true);
                _endSignalSequence_3 = new AudioSequence(_correctSfx, _yesSignalIsBecauseAudio_3);
                AudioManager.Play(_endSignalSequence_3);
                // The outro begins only after this clip ends; the handler unhooks itself so the
                // state change happens once.
                _endSignalSequence_3.Stopped += OnInstructSignalAudioStopped2_3;
            }

            // if they did not pick the right choice //
            else {

                // if this was their first attempt //
                if (_signalAttempts_3 == 1) {
                    // set the score //
                    var tempPercentageInfo = new ActivityPercentageData() { NumCorrect = 0 };
                    tempPercentageInfo.Responses.Add(new ActivityQuestionInfo(1, 1, (short)(_data["CarnivalWords"].IndexOf(x => x == e.ChoicePressed, 0) + 1)));
                    _scores_3.Add(SIGNAL_SKILL_NAME, tempPercentageInfo);
                }

                // update the score //
                SetProgressDots(_progressDots_3, 2, _signalAttempts_3 + 1, false);
                if (_signalAttempts_3 == 1) AudioManager.Play(new AudioSequence(_incorrectSfx, _trySignalAgainAudio_3));
                // put correct answer back in
                else {
                    AudioManager.Play(new AudioSequence(_incorrectSfx, _signalTimeoutAudio_3));
                    // After the second miss, selections and choices are cleared so only the
                    // correct word stays pressable and highlighted.
                    _passageText_3.ClearSelections();
                    _passageText_3.RemoveAllChoices();
                    _passageText_3.AddChoice(_data["CarnivalWords"][24], 1, true);
                    _passageText_3.HighlightChoice(_data["CarnivalWords"][24], 1);
                }
            }
        }

        /// <summary>
        /// Listens for the end of the feedback clip
        /// </summary>
        void OnInstructSignalAudioStopped2_3(object sender, AudioSequenceEventArgs e) {
            // remove any old events //
            _passageText_3.ChoicePressed -= OnChoicePressedFromSignal2_3;
            // Both handlers are removed before the state change so a late press or a replayed
            // sequence cannot trigger the outro again.
            _endSignalSequence_3.Stopped -= OnInstructSignalAudioStopped2_3;

            // move on to outro state //
            GoToState(OUTRO_STATE_3);
        }


        /// <summary>
        /// Outro for third cause/effect round
        /// </summary>
        [State(OUTRO_STATE_3)]
        public void OutroState_3() {
            switch (StateManager.Interaction) {
                case 0:
                    // init outro audio //
                    _outroVideo_3 = InitializeVideo("outro");
                    _clickLetsGoAudio_3 = InitializeAudio("clickLetsGo");

                    // setup elements //
                    FadeOutElements(0);
                    DisableUserInput(true);

                    // send scores //
                    SetPercentageScoresData(_scores_3);
                    break;

                case 1:
                    _progressDots_3.Hide();
                    _outroVideo_3.Location = new Point(0, 0);
                    FadeInElements(0);
                    break;

                case 2:
                    // The state does not go on to interaction 3 until the outro video finishes.
                    StateManager.WaitFor(_outroVideo_3.Play());
                    break;

                case 3:
                    FadeOutElements();
                    EnableUserInput(15000, false);
                    AudioManager.PlayInstruction(_clickLetsGoAudio_3, false);
                    // The Forward button is shown enabled; the student is prompted to click to
                    // continue.
                    NavBar.EnableButton(NavBarButton.Forward, false);
                    NavBar.LegacyShow(false, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Watch reminder video
        /// </summary>
        [State(CAUSE_EFFECT_REVIEW_1_STATE_4)]
        public void CauseEffectReview1State_4() {
            switch (StateManager.Interaction) {
                case 0:
                    // audiovideo setup //
                    _reviewCauseEffectVideo_4 = InitializeVideo("reviewCauseEffect");
                    break;

                case 1:
                    // visual setup //
                    _reviewCauseEffectVideo_4.Location = new Point(0, 0);
                    FadeInElements();
                    break;

                case 2:
                    // play video //
                    StateManager.WaitFor(_reviewCauseEffectVideo_4.Play());
                    break;

                case 3:
                    // transition out //
                    FadeOutElements(500);
                    break;

                case 4:
                    // release resource usage //
                    _reviewCauseEffectVideo_4.SafeDispose();

                    // transition to the next pt of the state //
                    GoToState(CAUSE_EFFECT_REVIEW_2_STATE_4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Examine first cause example
        /// </summary>
        [State(CAUSE_EFFECT_REVIEW_2_STATE_4)]
        public void CauseEffectReview2State_4() {
            switch (StateManager.Interaction) {
                case 0:
                    // initialize audio //
                    _rememberCauseAudio_4 = InitializeAudio("rememberCause");
                    _clickCauseAudio_4 = InitializeAudio("clickCause");

                    // initialize images //
                    _comic1Animation_4 = InitializeAnimation("comic1");
                    _comic2Animation_4 = InitializeAnimation("comic2");

                    // initialize label images
                    _causeLabel_4 = InitializeButtonSprite("causeLabel", null, "causeLabel_hi");
                    _effectLabel_4 = InitializeButtonSprite("effectLabel", null, "effectLabel_hi");
                    break;

                case 1:
                    // set visuals //
                    _comic1Animation_4.Location = new Point(50, 50);
                    _comic1Animation_4.Resize(700, 287);
                    _comic2Animation_4.Resize(700, 287);
                    _causeLabel_4.Location = new Point(42, 303);
                    // A ZIndex of -1 puts the labels below other elements; both labels are placed
                    // at y 303, just under the 287-high comic that starts at y 50.
                    _causeLabel_4.ZIndex = -1;
                    _causeLabel_4.Enable();
                    // Only the cause label takes presses at this point; the effect label is
                    // enabled in the next state, so the student has to go in order.
                    _causeLabel_4.Pressed += OnCauseLabelPressed_4;
                    _effectLabel_4.Location = new Point(462, 303);
                    _effectLabel_4.ZIndex = -1;
                    FadeInElements();
                    break;

                case 2:
                    // read instructions //
                    WaitForAudio(_rememberCauseAudio_4);
                    AudioManager.SetLastInstruction(_clickCauseAudio_4);

                    // highlight the button //
                    _causeLabel_4.Highlight();
                    break;

                case 3:
                    // setup input //
                    EnableUserInput(TINY_TIMEOUT, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles cause label presses
        /// </summary>
        void OnCauseLabelPressed_4(object sender, PressEventArgs e) {
            // sound effect //
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            // unhighlight the button //
            _causeLabel_4.Unhighlight();

            // remove it //
            _causeLabel_4.Disable();
            // The handler is removed so a second press cannot call GoToState again.
            _causeLabel_4.Pressed -= OnCauseLabelPressed_4;

            // show an additional picture //
            GoToState(CAUSE_EFFECT_REVIEW_3_STATE_4);
        }

        /// <summary>
        /// Examine first effect example
        /// </summary>
        [State(CAUSE_EFFECT_REVIEW_3_STATE_4)]
        public void CauseEffectReview3State_4() {
            switch (StateManager.Interaction) {
                case 0:
                    // initialize audio //
                    _rememberEffectAudio_4 = InitializeAudio("rememberEffect");
                    _clickEffectAudio_4 = InitializeAudio("clickEffect");

                    // enable input //
                    _effectLabel_4.Enable();
                    _effectLabel_4.Pressed += OnEffectLabelPressed_4;
                    break;

                case 1:
                    // play animation //
                    StateManager.WaitFor(_comic1Animation_4.Play(true, -1, -1));
                    break;

                case 2:
                    // read instructions //
                    WaitForAudio(_rememberEffectAudio_4);
                    AudioManager.SetLastInstruction(_clickEffectAudio_4);

                    // highlight the button //
                    _effectLabel_4.Highlight();
                    break;

                case 3:
                    // setup input //
                    EnableUserInput(TINY_TIMEOUT, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        /// <summary>
        /// Handles effect label presses
        /// </summary>
        void OnEffectLabelPressed_4(object sender, PressEventArgs e) {
            // sound effect //
            AudioManager.PlaySfx(_clickSfx, 0.5f);

            // unhighlight the button //
            _effectLabel_4.Unhighlight();

            // remove it //
            _effectLabel_4.Disable();
            // The handler is removed so a second press cannot call GoToState again.
            _effectLabel_4.Pressed -= OnEffectLabelPressed_4;

            // show an additional picture //
            GoToState(CAUSE_EFFECT_REVIEW_CLEAN_STATE_4);
        }

        /// <summary>
        /// This state cleans up the area from the cause / effect review
        /// </summary>
        [State(CAUSE_EFFECT_REVIEW_CLEAN_STATE_4)]
        public void CauseEffectReviewCleanState_4() {
            switch (StateManager.Interaction) {
                case 0:
                    break;

                case 1:
                    // play animation + set location
                    StateManager.WaitFor(_comic2Animation_4.Play(true, -1, -1));
                    _comic2Animation_4.Location = new Point(50, 50);
                    break;

                case 2:
                    FadeOutElements();
                    break;

                case 3:
                    // remove resources //
                    DisposeMany(_causeLabel_4, _effectLabel_4, _comic1Animation_4, _comic2Animation_4);
                    DisposeMany(_rememberCauseAudio_4, _rememberEffectAudio_4, _clickCauseAudio_4, _clickEffectAudio_4);
                    break;

                case 4:
                    GoToState(SIGNAL_SETUP_STATE_4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Similar to the signal round.
        /// - This state teaches about signal words
        /// </summary>
        [State(SIGNAL_SETUP_STATE_4)]
        public void SignalSetupState_4() {
            switch (StateManager.Interaction) {
                case 0:
                    // init header text //
                    _signalTextHeader_4 = InitializeText("Signal Words");

                    // init sounds //
                    for (int i = 0; i < _signalInstructAudios_4.Count(); i++)
                        _signalInstructAudios_4[i] = InitializeAudio("signalInstruct" + (i + 1));

                    // init soccer ball sprites //
                    for (int i = 0; i < _soccerBalls_4.Count(); i++) {
                        // All four per-ball arrays use the same index, so each must be at least as
                        // long as _soccerBalls_4, and the data lists too.
                        _soccerBalls_4[i] = InitializeGraphic("soccerBall");
                        _soccerBalls_4[i].HighlightSprite = InitializeGraphic("soccerBall_hi", _soccerBalls_4[i]);
                        _soccerPlates_4[i] = InitializeGraphic("soccerPlate", _soccerBalls_4[i]);
                        _soccerLabels_4[i] = InitializeText(_data["SoccerLabels"][i], _soccerBalls_4[i]);
                        _signalTexts_4[i] = InitializeText(_data["SoccerBlanks"][i]);
                        _soccerSentences_4[i] = InitializeAudio("soccerSentence" + (i + 1));
                    } 
                    break;

                case 1:
                    // setup header audio //
                    _signalTextHeader_4.FontSize = 32;
                    _signalTextHeader_4.Location = new Point(400 - _signalTextHeader_4.Width / 2, 30);

                    #region case 1 setup soccer balls and text
                    // for the x and y respectfully for the upper left corner of the y box //
                    int signalYLocation = 80;

                    // position
                    for (int i = 0; i < _soccerBalls_4.Count(); i++) {
                        _soccerBalls_4[i].Location = new Point(
                            65 + _soccerBalls_4.First().Width * i + 10 * i,   // x
                            400);                                              // y

                        _soccerBalls_4[i].Enable();
                        _soccerBalls_4[i].Pressed += OnSoccerBallPressed_4;
                        _soccerBalls_4[i].ZIndex = 5;
                        // The highlight sits at ZIndex 0 below the ball, 3 pixels up and left, so
                        // it shows as an outline.
                        _soccerBalls_4[i].HighlightSprite.ZIndex = 0;
                        _soccerBalls_4[i].HighlightSprite.Location = new Point(-3, -3);
                        _soccerPlates_4[i].Location = new Point(
                            _soccerBalls_4[i].Width / 2 - _soccerPlates_4[i].Width / 2,
                            _soccerBalls_4[i].Height / 2 - _soccerPlates_4[i].Height / 2);
                        _soccerPlates_4[i].Enable();
                        // The plate and label pass events through so a press on them reaches the
                        // ball's Pressed handler.
                        _soccerPlates_4[i].PassthroughEvents = true;
                        _soccerLabels_4[i].Location = new Point(10, 65);
                        _soccerLabels_4[i].FontSize = 19;
                        _soccerLabels_4[i].FontFamily = FontFamily.OpenSansSemibold;
                        _soccerLabels_4[i].Width = _soccerPlates_4.First().Width - 10;
                        _soccerLabels_4[i].Center();
                        _soccerLabels_4[i].Enable();
                        _soccerLabels_4[i].PassthroughEvents = true;
                        _signalTexts_4[i].Location = new Point(30, signalYLocation);
                        _signalTexts_4[i].FontFamily = FontFamily.OpenSansSemibold;
                        _signalTexts_4[i].Width = 740;
                        _signalTexts_4[i].SetHighlightColor(TEXT_HIGHLIGHT_COLOR);

                        // increase by the height of the text and padding //
                        signalYLocation += (int)(_signalTexts_4[i].Height + 20);
                    }
                    #endregion

                    // fade in elements //
                    FadeInElements();
                    break;

                case 2:
                    // play state instruction //
                    WaitForAudio(_signalInstructAudios_4[0], _signalInstructAudios_4[1]);
                    break;

                case 3:
                    // play state instruction //
                    WaitForInstruction(_signalInstructAudios_4[2]);

                    // highlight //
                    foreach (var graphic in _soccerBalls_4)
                        graphic.Highlight();
                    break;

                case 4:
                    // unhighlight //
                    foreach (var graphic in _soccerBalls_4)
                        graphic.Unhighlight();

                    // enable input //
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
