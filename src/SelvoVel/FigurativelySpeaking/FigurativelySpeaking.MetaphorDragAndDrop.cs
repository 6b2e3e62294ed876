/*
 * Runs the simile and metaphor lesson as numbered states, each switching on
 * StateManager.Interaction so that one case runs per step. IntroMetaphorAndSimile plays a video
 * and a narrated audio sequence whose cue-point and stop events move and highlight word labels. It
 * then builds a one-blank sentence with five draggable phrases. The drag handlers at the bottom
 * use shared fields (_currentWordText, _currentWordlocation, _attempts, _activityNumber) to record
 * the picked phrase, test where it was dropped and snap it back. Which phrase counts as correct
 * depends only on whether DropCorrectWordFinal or DropIncorrectWordFinal is attached to its
 * PressEnded event.
 */
using System;
using System.Linq;
using ValneRex;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Manager;

namespace SelvoVel.FigurativelySpeaking
{
    public partial class FigurativelySpeaking : Activity
    {
        /// <summary>
        /// Most cases hand a download, playback or delay to StateManager.WaitFor; any step past the
        /// last case repeats.
        /// </summary>
        [State(500)]
        public void IntroMetaphorAndSimile()
        {
            switch (StateManager.Interaction)
            {
                // _orAsAudio is kept in a field because later cases reuse it in other sequences
                // and detach a handler from it.
                case 0:
                    _orAsAudio = InitializeAudio("OrAs");
                    _video = InitializeVideo(_data["Video"], null, true);
                    StateManager.WaitFor(_video.Download());
                    break;
                case 1:
                    _video.Location = new QuaviTix.Point(0, 0);
                    StateManager.WaitFor(_video.Play());
                    break;
                // The video is disposed before the narration so it is not kept alive beside the
                // new labels.
                case 2:
                    _video.Dispose();

                    var makeMentalImageAudio = InitializeAudio("MakeAMentalImage");
                    var introSimilesAudio = InitializeAudio("LearnedAboutSimiles");
                    var similesUseLikeAudio = InitializeAudio("SimilesUseTheWordsLike");
                    var somethingElseAudio = InitializeAudio("SomethingElse");
                    var andMetaphorsBeginAudio = InitializeAudio("AndMetaphorsBegin");
                    var sayOneThingIsAudio = InitializeAudio("SayThatOneThingIs");
                    var similesMetaphorsAreComparisons = InitializeAudio("SimilesAndMetaphorsAreComparisons");
                    var andMetaphorEndsAudio = InitializeAudio("AndMetaphorsEnd");

                    // Only the simile label gets a position here; the other labels get theirs in
                    // the Stopped handler below.
                    _simileText = InitializeText("Similes", 122, _scrollGraphic);
                    _simileText.Location = new Point(210, 100);
                    _metaphorText = InitializeText("Metaphors", 122, _scrollGraphic);
                    _likeText = InitializeText("like", 88, _scrollGraphic);
                    _asText = InitializeText("as", _scrollGraphic);
                    _isText = InitializeText("is", 88, _scrollGraphic);


                    // These handlers fire while the sequence plays, so their timing follows the
                    // clip order in the array further down rather than the order of subscription.
                    introSimilesAudio.CuePointReached += (sender, args) =>
                    {
                        _likeText.HighlightText("like.", 1, false, true, true, 0);
                        _isText.HighlightText("is.", 1, false, true, true, 0);
                    };


                    andMetaphorEndsAudio.CuePointReached += (sender, args) =>
                    {
                        _simileText.HighlightText("Metaphors");
                        _metaphorText.HighlightText("Similes");
                    };

                    // Once the comparisons clip finishes, the five word labels are stacked in one
                    // column at x = 350, at y = 38, 100, 165, 228 and 290.
                    similesMetaphorsAreComparisons.Stopped += (o, eventArgs) =>
                    {
                        _simileText.Location = new Point(350, 38);
                        _metaphorText.Location = new Point(350, 100);
                        _isText.Location = new Point(350, 165);
                        _likeText.Location = new Point(350, 228);
                        _asText.Location = new Point(350, 290);

                        _simileText.UnHighlightText("Similes");
                    };

                    similesUseLikeAudio.CuePointReached += (sender, args) =>
                    {
                        _likeText.UnHighlightText("like.");
                        _isText.UnHighlightText("is.");
                    };


                    // ShowAs is attached by method name so that it can be detached later, when
                    // _orAsAudio is reused as feedback.
                    _orAsAudio.CuePointReached += ShowAs;
                    andMetaphorsBeginAudio.CuePointReached += SwitchSimileWithMetaphor;
                    sayOneThingIsAudio.CuePointReached += (sender, args) => _metaphorText.HighlightText("is.", 1, false, true, true, 0);

                    // The inline notes mark the clips whose cue points drive the label changes
                    // above.
                    var sequence = InitializeAudioSequence(new[]
                    {
                        introSimilesAudio,
                        andMetaphorEndsAudio, //cue point
                        similesMetaphorsAreComparisons,
                        similesUseLikeAudio,
                        _orAsAudio,
                        andMetaphorsBeginAudio, //cue point
                        sayOneThingIsAudio, //cue point
                        somethingElseAudio,
                        makeMentalImageAudio
                    });

                    StateManager.WaitFor(AudioManager.Play(sequence));
                    break;
                // The first drag round is set up here, and _scrollGraphic is disposed because none
                // of the old labels are used again.
                case 3:
                    _scrollGraphic.Dispose();
                    _byDraggingAudio = InitializeAudio("ByDraggingTheCorrectPhrase");
                    _totheSentenceAudio = InitializeAudio("ToTheSentence");
                    _isARocketAudio = InitializeAudio("IsARocket");
                    _droveFastAudio = InitializeAudio("DroveFastAsLightning");
                    _wentReallyFastAudio = InitializeAudio("WentReallyFast");
                    _isWhiteAudio = InitializeAudio("IsWhite");
                    _makesALoudNoiseAudio = InitializeAudio("MakesALoudNoise");
                    _inSimilesThingsAreComparedUsingLikeAudio = InitializeAudio("InSimilesThingsAreComparedUsingLike");
                    _chooseThisOneAudio = InitializeAudio("ChooseThisOne");


                    _topScrollGraphic = InitializeGraphic("TopScroll");
                    _bannerGraphic = InitializeGraphic("Banner", _topScrollGraphic);
                    // The rectangle at (240, 350) that is 250 wide and 150 tall is the drop target
                    // that both Final drop handlers test against.
                    _recDragAreaSprite = InitializeRectangleSprite(new Rect(240, 350, 250, 150), _topScrollGraphic);


                    _simileText = InitializeText("simile", 6 * 10, _topScrollGraphic);
                    // _orAsAudio closes the incorrect-answer sequence built in case 7, so ShowAs
                    // is detached to stop it from running again during feedback.
                    _orAsAudio.CuePointReached -= ShowAs;
                    // The placeholder string is kept so the same text can be highlighted and
                    // unhighlighted in the sentence later.
                    _blankText = new[] { BlankLine };
                    _dragDropText = InitializeText("The car " + _blankText[0] + ".", 43, _bannerGraphic);

                    // The order of this array matters: OnItemPickedUpFinal matches its clips to it
                    // by index, and index 1 is the correct answer in the first round.
                    _dragOptions = new[] {
                        InitializeText(_data["Rocket"], _topScrollGraphic),
                        InitializeText(_data["Lightning"], _topScrollGraphic),
                        InitializeText(_data["Fast"], _topScrollGraphic),
                        InitializeText(_data["White"], _topScrollGraphic),
                        InitializeText(_data["Noise"], _topScrollGraphic)
                    };

                    // Zero marks the simile round, so a correct drop moves on to the metaphor
                    // state.
                    _activityNumber = 0;
                    break;
                case 4:
                    _topScrollGraphic.Location = new Point(0, 0);
                    _bannerGraphic.Location = new Point(-10, 290);
                    _simileText.Location = new Point(150, 120);
                    // The options form a column at x = 475, 50 apart, so indexes 0 to 4 sit at y =
                    // 50, 100, 150, 200 and 250.
                    for (var i = 0; i < _dragOptions.Length; i++)
                    {
                        _dragOptions[i].SetHighlightColor(_defaultHighlightColor);
                        _dragOptions[i].Location = new Point(475, 50 * (i + 1));
                    }

                    // The sentence stays hidden until case 5, when the narration that introduces
                    // it starts.
                    _dragDropText.Visible = false;
                    _dragDropText.Location = new Point(95, 100);
                    _dragDropText.SetHighlightColor(_defaultHighlightColor);

                    var makeASimileAudio = InitializeAudio("MakeASimile");
                    StateManager.WaitFor(AudioManager.Play(makeASimileAudio));
                    break;
                case 5:
                    _dragDropText.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_byDraggingAudio));
                    break;
                case 6:
                    HighlightDragOptions();
                    StateManager.WaitFor(AudioManager.Play(_totheSentenceAudio));
                    break;
                // The feedback sequence is built here, after every clip in it has been created,
                // and it is played from DropIncorrectWordFinal.
                case 7:
                    UnhighlightDragOptions();
                    _incorrectAudioSequence = InitializeAudioSequence(new[]
                        {
                            _incorrectSfx2Audio,
                            _rememberAudio,
                            _inSimilesThingsAreComparedUsingLikeAudio,
                            _orAsAudio
                        });

                    // The blank stays highlighted during the delay and is cleared in the next
                    // case, once dragging is enabled.
                    _dragDropText.HighlightText(_blankText[0], 1, false, false, true, 0);

                    StateManager.WaitFor(Delay(EndState, true));

                    break;
                // Every option gets the incorrect drop handler, and option 1 is then switched to
                // the correct one.
                case 8:
                    _tempAudio = InitializeAudio("ChoosePhraseThatMakesSimile");
                    _dragDropText.UnHighlightText(_blankText[0], 1, false, false, 0);
                    foreach (var text in _dragOptions)
                    {
                        text.Dragging.IsEnabled = true;
                        text.PressBegan += OnItemPickedUpFinal;
                        text.PressEnded += DropIncorrectWordFinal;
                        text.Enable();
                    }
                    _dragOptions[1].PressEnded -= DropIncorrectWordFinal;
                    _dragOptions[1].PressEnded += DropCorrectWordFinal;
                    // Attempts start at zero so that the hint after two wrong drops counts only
                    // this round.
                    _attempts = 0;
                    EnableUserInput(15000, false);

                    // _tempAudio is stored as the last instruction, to be replayed as the prompt
                    // for this step.
                    AudioManager.SetLastInstruction(_tempAudio);

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }


        /// <summary>
        /// MetaphorDragAndDropState is entered from DropCorrectWordFinal when _activityNumber is 0;
        /// it turns the same five options into the metaphor round.
        /// </summary>
        [State(510)]
        public void MetaphorDragAndDrop()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The follow-up clip is loaded now but is played only after the success sound,
                    // in case 1.
                    _tempAudio = InitializeAudio("YesThatIsASimile");
                    StateManager.WaitFor(AudioManager.Play(_correctSfxAudio));
                    break;
                case 1:
                    // The handlers are swapped so that option 0 becomes the only correct drop and
                    // option 1 joins the wrong ones; PressBegan is still OnItemPickedUpFinal from
                    // the first round.
                    _attempts = 0;
                    _activityNumber = 1;
                    _dragOptions[0].PressEnded -= DropIncorrectWordFinal;
                    _dragOptions[0].PressEnded += DropCorrectWordFinal;
                    _dragOptions[1].PressEnded -= DropCorrectWordFinal;
                    _dragOptions[1].PressEnded += DropIncorrectWordFinal;
                    StateManager.WaitFor(AudioManager.Play(_tempAudio));
                    break;
                case 2:
                    // Options that were grayed and disabled by wrong drops or by the hint in the
                    // first round are restored here.
                    foreach (var text in _dragOptions)
                    {
                        text.IsGrayed = false;
                        text.Enable();
                    }

                    // The correct first-round option was hidden when it was dropped, so it is
                    // shown again as an ordinary choice.
                    _dragOptions[1].Visible = true;
                    _dragDropText.Visible = false;
                    _simileText.Dispose();
                    var makeMetaphorAudio = InitializeAudio("NowMakeTheMetaphor");
                    _sayingOneThingIsSomethingElse = InitializeAudio("SayingOneThingIsSomethingElse");
                    _metaphorText = InitializeText("metaphor", 6 * 10, _topScrollGraphic);
                    _metaphorText.Location = new Point(100, 120);
                    // The sentence goes back to its blank form, replacing the phrase placed in the
                    // first round.
                    _dragDropText.SetText("The car " + BlankLine + ".");
                    StateManager.WaitFor(AudioManager.Play(makeMetaphorAudio));
                    break;
                case 3:
                    // The feedback for this round drops the like/as reminder and ends with the
                    // metaphor explanation clip instead.
                    _incorrectAudioSequence = InitializeAudioSequence(new[]
                        {
                            _incorrectSfx2Audio,
                            _rememberAudio,
                            _sayingOneThingIsSomethingElse
                        });
                    _dragDropText.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_byDraggingAudio));
                    break;
                case 4:
                    HighlightDragOptions();
                    StateManager.WaitFor(AudioManager.Play(_totheSentenceAudio));
                    break;
                case 5:
                    UnhighlightDragOptions();
                    _dragDropText.HighlightText(BlankLine, 1, false, false, true, 0);
                    StateManager.WaitFor(Delay(EndState, true));
                    break;
                // Input is enabled with the same arguments as in the first round, and the last
                // instruction is set in the step after.
                case 6:
                    _tempAudio2 = InitializeAudio("ChoosePhraseThatIsMetaphor");

                    _dragDropText.UnHighlightText(BlankLine, 1, false, false, 0);

                    EnableUserInput(15000, false);
                    break;
                case 7:
                    AudioManager.SetLastInstruction(_tempAudio2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// The closing state plays a success sequence and then moves to EndState; with no default
        /// case, any later step does nothing.
        /// </summary>
        [State(520)]
        public void MetaphorDragAndDropEnd()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    var thatsAMetaAudio = InitializeAudio("ThatsAMetaphor");
                    var metaphorAudioSequence =
                        InitializeAudioSequence(new[]
                        {
                            _correctSfxAudio,
                            _rightAudio,
                            thatsAMetaAudio
                        });

                    StateManager.WaitFor(AudioManager.Play(metaphorAudioSequence));
                    break;
                case 1:
                    StateManager.GoToState(EndState);
                    break;
            }
        }

        /// <summary>
        /// The final state turns off the continue button, starts it flashing and prompts the
        /// learner.
        /// </summary>
        [State(1000)]
        public void End()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    NavBar.EnableButton(NavBarButton.CONTINUE, false);
                    NavBar.LegacyShow(false);
                    NavBar.StartFlashing(NavBarButton.CONTINUE);

                    var letsGoAudio = InitializeAudio("LetsGo");
                    StateManager.WaitFor(AudioManager.PlayInstruction(letsGoAudio));
                    EnableUserInput(15000, false);
                    break;
                // Both remaining branches repeat the step, so the state waits here for input.
                case 1:
                    StateManager.RepeatInteraction();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Nothing happens unless "white" is among the selected choices; a correct pick swaps in
        /// the full line, highlights the simile and detaches itself so it runs only once.
        /// </summary>
        private void WhiteClicked(object sender, PressEventArgs e)
        {
            if (_maryHadALambText.GetSelectedChoices().Contains("white"))
            {
                _maryHadALambText.Disable();
                DisableUserInput(true);
                _maryHadALambText.TextObject.SetText(_data["MarysLambSnow"]);
                _maryHadALambText.TextObject.HighlightText("white as snow.", 1, false, true, true, 0);
                _maryHadALambText.TextObject.Pressed -= WhiteClicked;
                StateManager.GoToState(SelectedSimileExampleState);
            }
        }

        /// <summary>
        /// Any press counts, and the handler detaches itself and disables the text before changing
        /// state, so it runs at most once.
        /// </summary>
        private void SimileTextClicked(object sender, PressEventArgs e)
        {
            _simileSelectText.TextObject.Unhighlight();
            _simileSelectText.TextObject.Pressed -= SimileTextClicked;
            _simileSelectText.Disable();
            DisableUserInput(true);
            StateManager.GoToState(SimileTextSelectedState);
        }

        private void MetaphorPressed(object sender, PressEventArgs e)
        {
            DisableUserInput(true);
            _metaphorText.Pressed -= MetaphorPressed;
            StateManager.GoToState(MetaphorUseIsState);
        }

        /// <summary>
        /// The pick is graded but the state always moves on; the expected word is "like" when
        /// _dataSet is 1 and "clown" otherwise.
        /// </summary>
        private void WhatWordClicked(object sender, PressEventArgs e)
        {
            _selectWhatWordText.TextObject.Pressed -= WhatWordClicked;
            _selectWhatWordText.Disable();
            DisableUserInput(true);
            _correctAnswer = _selectWhatWordText.GetSelectedChoices().Contains(_dataSet == 1 ? "like" : "clown");
            StateManager.GoToState(DragWordsState);
        }

        /// <summary>
        /// Saves the pressed sprite and its start location for the drop handlers, then plays the
        /// clip at the same index in _choicesAudioArray, so that array must line up with
        /// _dragOptions.
        /// </summary>
        private void OnItemPickedUp(object sender, PressEventArgs e)
        {
            _currentWordSprite = (ISprite)sender;
            _currentWordlocation = _currentWordSprite.Location;
            for (int i = 0; i < _dragOptions.Length; i++)
            {
                if (_currentWordSprite == _dragOptions[i])
                {
                    AudioManager.Play(_choicesAudioArray[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Fills the first empty slot the sprite overlaps, then always returns the sprite to where
        /// it was picked up.
        /// </summary>
        private void DropCorrectWord(object sender, PressEventArgs e)
        {
            for (int i = 0; i < _slotsFull.Length; i++)
            {
                // Checking _slotsFull keeps a word from filling a slot twice when rectangles
                // overlap.
                if (_currentWordSprite.IsCollidingWith(_recBlankTextSprites[i]) && !_slotsFull[i])
                {
                    FillInWord(i);
                    break;
                }
            }
            _currentWordSprite.Location = _currentWordlocation;
        }

        /// <summary>
        /// A wrong word counts only if it lands on the banner; there it plays the error sound and
        /// is grayed out, and in either case it snaps back.
        /// </summary>
        private void DropIncorrectWord(object sender, PressEventArgs e)
        {
            if (_currentWordSprite.IsCollidingWith(_bannerGraphic))
            {
                AudioManager.Play(_incorrectSfx2Audio);
                _currentWordSprite.Location = _currentWordlocation;
                GreyOutButton(_currentWordSprite);
            }
            else
            {
                _currentWordSprite.Location = _currentWordlocation;
            }
        }

        /// <summary>
        /// Highlights the picked phrase and plays its spoken clip, chosen by comparing it with each
        /// of the five options in array order.
        /// </summary>
        private void OnItemPickedUpFinal(object sender, PressEventArgs e)
        {
            _currentWordText = (IText)sender;
            _currentWordlocation = _currentWordText.Location;
            _currentWordText.Highlight();
            if (_currentWordText == _dragOptions[0])
            {
                AudioManager.Play(_isARocketAudio);
            }
            else if (_currentWordText == _dragOptions[1])
            {
                AudioManager.Play(_droveFastAudio);
            }
            else if (_currentWordText == _dragOptions[2])
            {
                AudioManager.Play(_wentReallyFastAudio);
            }
            else if (_currentWordText == _dragOptions[3])
            {
                AudioManager.Play(_isWhiteAudio);
            }
            else if (_currentWordText == _dragOptions[4])
            {
                AudioManager.Play(_makesALoudNoiseAudio);
            }
        }

        /// <summary>
        /// A drop inside the drag rectangle completes the sentence; any other drop just snaps the
        /// phrase back and clears its highlight.
        /// </summary>
        private void DropCorrectWordFinal(object sender, PressEventArgs e)
        {
            if (_currentWordText.IsCollidingWith(_recDragAreaSprite))
            {
                // Input is turned off before changing state so that no second drop can land during
                // the transition.
                DisableUserInput(true);
                _dragDropText.SetText("The car " + _currentWordText.GetText() + ".");
                // The phrase is hidden because its text now shows in the sentence; it is still
                // moved back to its slot, so MetaphorDragAndDrop can show it there again.
                _currentWordText.Visible = false;
                _currentWordText.Location = _currentWordlocation;
                _currentWordText.Unhighlight();
                _correctAnswer = true;
                // In round 0 a correct drop leads to the metaphor round; in round 1 the swapped
                // handlers on options 0 and 1 are detached before the closing state.
                if (_activityNumber == 0)
                {
                    StateManager.GoToState(MetaphorDragAndDropState);
                }
                else
                {
                    _dragOptions[0].PressEnded -= DropCorrectWordFinal;
                    _dragOptions[1].PressEnded -= DropIncorrectWordFinal;

                    StateManager.GoToState(MetaphorAndSimileEndState);
                }
            }
            else
            {
                _currentWordText.Location = _currentWordlocation;
                _currentWordText.Unhighlight();
            }
        }

        /// <summary>
        /// Drops outside the drag rectangle count for nothing; inside it, each drop adds an attempt
        /// and grays and disables that phrase.
        /// </summary>
        private void DropIncorrectWordFinal(object sender, PressEventArgs e)
        {
            if (_currentWordText.IsCollidingWith(_recDragAreaSprite))
            {
                _correctAnswer = false;
                _attempts++;
                _currentWordText.Gray();
                _currentWordText.Disable();
                // Example: the first wrong drop makes _attempts 1, so the feedback sequence plays;
                // the second makes it 2, so the hint plays instead.
                if (_attempts < 2)
                {
                    AudioManager.Play(_incorrectAudioSequence);
                }
                else
                {
                    // For the hint, every option is grayed and disabled, and then only the correct
                    // one is highlighted and enabled: index 1 in round 0 and index 0 in round 1.
                    AudioManager.Play(_chooseThisOneAudio);
                    foreach (var text in _dragOptions)
                    {
                        text.Disable();
                        text.Gray();
                    }
                    var index = _activityNumber == 0 ? 1 : 0;
                    _dragOptions[index].Highlight();
                    _dragOptions[index].Enable();
                }
            }
            // This runs for every drop; Unhighlight touches only the dropped phrase, so the hint
            // highlight on the correct option stays.
            _currentWordText.Location = _currentWordlocation;
            _currentWordText.Unhighlight();
        }
    }
}
