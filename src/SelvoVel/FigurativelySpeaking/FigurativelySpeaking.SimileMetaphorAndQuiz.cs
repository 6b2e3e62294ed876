/*
 * Runs the simile-and-metaphor part of a lesson activity as a set of numbered states. Each state
 * is a switch over StateManager.Interaction, and most steps start a clip, clip sequence, video or
 * delay and pass it to StateManager.WaitFor. The passage state builds a clickable paragraph of
 * four sentence choices and a check button inside the scroll graphic. It then reads the sentences
 * aloud with per-clip highlighting and opens input; the feedback states that follow either dispose
 * the paragraph or reopen it. The quiz state builds a quoted question and four answers with
 * bullets, and its feedback states reuse clips that this file loads only in the passage and quiz
 * states, so those must run first. Fields such as _tempAudio carry a clip from one step to the
 * next, and _dataSet picks per-set highlights and answers.
 */
using System;
using System.Linq;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using Enumerable = System.Linq.Enumerable;

namespace SelvoVel.FigurativelySpeaking
{
    public partial class FigurativelySpeaking : Activity
    {
        #region States

        /// <summary>
        /// Plays feedback chosen by _correctAnswer, then, for data sets 1 and 3, walks through
        /// spans of _correctText, lighting one span per step while its clip plays; step 4 leaves
        /// for EndState. This file assigns _yesAudio and _actuallyAudio only in
        /// SimileMetaphorActivityCorrect and QuizIncorrect2, so this state relies on them being
        /// loaded before it runs.
        /// </summary>
        [State(174)]
        public void WhichSentence2Results()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Nothing in this state turns input back on, so it stays off through the whole
                    // explanation until EndState.
                    DisableUserInput(true);

                    if (_correctAnswer)
                    {
                        // Both sequences end with the same _correctAudio clip; only the lead-in
                        // clips differ.
                        var correctSequence = InitializeAudioSequence(new IAudio[] { _correctSfxAudio, _yesAudio, _correctAudio });
                        StateManager.WaitFor(AudioManager.Play(correctSequence, false));
                    }
                    else
                    {
                        var incorrectSequence = InitializeAudioSequence(new IAudio[] { _incorrectSfx2Audio, _actuallyAudio, _correctAudio });
                        StateManager.WaitFor(AudioManager.Play(incorrectSequence, false));
                    }
                    break;
                case 1:
                    // Both texts are cleared first so no highlight from the answer carries into
                    // the explanation.
                    _incorrectText.Unhighlight();
                    _correctText.Unhighlight();

                    // Only data sets 1 and 3 have a walkthrough here; for any other set this step
                    // starts nothing and passes nothing to WaitFor.
                    if (_dataSet == 1)
                    {
                        // The HighlightSubstring arguments here and in the next steps are
                        // hard-coded per data set, so they only line up with that set's
                        // _correctText wording; editing the sentence means recounting them.
                        _correctText.HighlightSubstring(23, 1);
                        StateManager.WaitFor(AudioManager.Play(_isASimileComparingMyselfAudio, false));
                    }
                    else if (_dataSet == 3)
                    {
                        var isMetaphorComparingAudio = InitializeAudio("IsMetaphorComparingBrian");
                        _correctText.HighlightSubstring(0, 5);
                        StateManager.WaitFor(AudioManager.Play(isMetaphorComparingAudio, false));
                    }

                    // Loaded for every data set and played in step 2; the quiz states also
                    // reassign _tempAudio, so its value only holds from here to that step.
                    _tempAudio = InitializeAudio(_data["ComparedToAudio"]);
                    break;
                case 2:
                    _correctText.Unhighlight();

                    if (_dataSet == 1)
                    {
                        // Prepared one step early and played in step 3; only data set 1 sets
                        // _tempAudio2 and only data set 1 plays it.
                        _tempAudio2 = InitializeAudio("SimileUsesWordAs");
                        _correctText.HighlightSubstring(40, 5);
                    }
                    else if (_dataSet == 3)
                    {
                        _correctText.HighlightSubstring(10, 9);
                    }

                    // Played for every data set, unlike the per-set clips in steps 1 and 3.
                    StateManager.WaitFor(AudioManager.Play(_tempAudio, false));
                    break;
                case 3:
                    _correctText.Unhighlight();

                    // Data set 3 has no third span, so for it this step lights and plays nothing.
                    if (_dataSet == 1)
                    {
                        _correctText.HighlightSubstring(35, 2);
                        StateManager.WaitFor(AudioManager.Play(_tempAudio2, false));
                    }
                    break;
                case 4:
                    StateManager.GoToState(EndState);
                    break;
            }
        }

        /// <summary>
        /// Builds the passage exercise: four sentences as toggle choices in one paragraph, a check
        /// button, a read-aloud with per-sentence highlighting, then open input with the click
        /// handlers attached.
        /// </summary>
        [State(200)]
        public void SimileMetaphorActivity()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _readPassageText = _paragraphTextFactory.Create(_data["ReadPassageText"]);

                    var lookForPassageAudio = InitializeAudio(_data["LookForPassageAudio"]);
                    var noticeAudio = InitializeAudio(_data["NoticeAudio"]);
                    // Kept in a field because QuizCorrect and QuizIncorrect2 replay this same clip
                    // after the quiz; it is also the second clip of the read-aloud in step 1.
                    _similieMetaphorAudio = InitializeAudio(_data["PassageAudio2"]);

                    // Each choice is registered by its sentence text from _data; the highlight
                    // handlers below and SimileMetaphorActivityIncorrect2 refer to the sentences
                    // by that same text.
                    _readPassageText.AddChoice(_data["PassageIncorrect1"], 1, true, false, false, true);
                    _readPassageText.AddChoice(_data["PassageCorrect"], 1, true, false, false, true);
                    _readPassageText.AddChoice(_data["PassageIncorrect2"], 1, true, false, false, true);
                    _readPassageText.AddChoice(_data["PassageIncorrect3"], 1, true, false, false, true);

                    _readPassageText.TextObject.ChangeParentTo(_scrollGraphic, false);
                    _readPassageText.TextObject.FontSize = 45;
                    _readPassageText.TextObject.SetHighlightColor(_defaultHighlightColor);
                    _readPassageText.TextObject.Width = 500;
                    _readPassageText.Location = new Point(165, 75);
                    _readPassageText.Toggle = true;

                    _checkButtonGraphic = InitializeGraphic("CheckButton", _scrollGraphic, false, true);
                    _checkButtonGraphic.HighlightSprite = InitializeGraphic("CheckButton_hi", _checkButtonGraphic, false, true);
                    _checkButtonGraphic.Location = new Point(655, 410);

                    var introSequence = InitializeAudioSequence(new IAudio[] { lookForPassageAudio, noticeAudio });
                    StateManager.WaitFor(AudioManager.Play(introSequence, false));
                    break;
                case 1:
                    var passageAudio1 = InitializeAudio(_data["PassageAudio1"]);
                    var passageAudio3 = InitializeAudio(_data["PassageAudio3"]);
                    var passageAudio4 = InitializeAudio(_data["PassageAudio4"]);

                    // Each clip gets a Started/Stopped pair so its sentence is lit only while it
                    // plays; the handlers are attached before the sequence is built and played, so
                    // the first clip's Started is already hooked.
                    passageAudio1.Started += PassageAudio1Started;
                    passageAudio1.Stopped += PassageAudio1Stopped;
                    _similieMetaphorAudio.Started += PassageAudio2Started;
                    _similieMetaphorAudio.Stopped += PassageAudio2Stopped;
                    passageAudio3.Started += PassageAudio3Started;
                    passageAudio3.Stopped += PassageAudio3Stopped;
                    passageAudio4.Started += PassageAudio4Started;
                    passageAudio4.Stopped += PassageAudio4Stopped;

                    var passageSequence = InitializeAudioSequence(new IAudio[] { passageAudio1, _similieMetaphorAudio, passageAudio3, passageAudio4 });
                    StateManager.WaitFor(AudioManager.Play(passageSequence, false));
                    break;
                case 2:
                    // The whole paragraph is lit while the select instruction plays and cleared in
                    // step 3 when input opens.
                    _readPassageText.TextObject.Highlight();

                    var selectPassageAudio = InitializeAudio(_data["SelectPassageAudio"]);
                    StateManager.WaitFor(AudioManager.PlayInstruction(selectPassageAudio, false));
                    break;
                case 3:
                    _readPassageText.TextObject.Unhighlight();
                    // Enable and the click handlers come only here, after the read-aloud and the
                    // instruction have finished.
                    _readPassageText.TextObject.Pressed += ReadInPassageClicked;
                    _readPassageText.Enable();

                    _checkButtonGraphic.Pressed += ReadInPassageCheckButtonPressed;

                    EnableUserInput(15000, false);
                    break;
                default:
                    // Interaction indexes past the last step fall to RepeatInteraction; states
                    // without a default case do nothing for such indexes.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // The passage clips highlight the sentence they read, in the order the choices were
        // added: the first wrong sentence, the right one, then the other two wrong ones.
        private void PassageAudio1Started(object sender, AudioEventArgs e) { _readPassageText.TextObject.HighlightText(_data["PassageIncorrect1"]); }

        /// <summary>
        /// Each Stopped handler clears by the same _data key its Started partner lit, so the keys
        /// in each pair must match.
        /// </summary>
        private void PassageAudio1Stopped(object sender, AudioEventArgs e) { _readPassageText.TextObject.UnHighlightText(_data["PassageIncorrect1"]); }

        private void PassageAudio2Started(object sender, AudioEventArgs e) { _readPassageText.TextObject.HighlightText(_data["PassageCorrect"]); }

        private void PassageAudio2Stopped(object sender, AudioEventArgs e) { _readPassageText.TextObject.UnHighlightText(_data["PassageCorrect"]); }

        private void PassageAudio3Started(object sender, AudioEventArgs e) { _readPassageText.TextObject.HighlightText(_data["PassageIncorrect2"]); }

        private void PassageAudio3Stopped(object sender, AudioEventArgs e) { _readPassageText.TextObject.UnHighlightText(_data["PassageIncorrect2"]); }

        private void PassageAudio4Started(object sender, AudioEventArgs e) { _readPassageText.TextObject.HighlightText(_data["PassageIncorrect3"]); }

        private void PassageAudio4Stopped(object sender, AudioEventArgs e) { _readPassageText.TextObject.UnHighlightText(_data["PassageIncorrect3"]); }

        /// <summary>
        /// The word "metaphor" lights up while the learner is asked to select it.
        /// </summary>
        private void SelectMetaphorAudioStarted(object sender, AudioEventArgs e) { _metaphorText.Highlight(); }

        /// <summary>
        /// Praises the right passage choice and marks the ThatsAText part of the paragraph, then
        /// disposes the paragraph and moves to QuizState; _yesAudio is stored here for
        /// WhichSentence2Results to reuse.
        /// </summary>
        [State(211)]
        public void SimileMetaphorActivityCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    var thatsAAudio = InitializeAudio(_data["ThatsAAudio"]);
                    _yesAudio = InitializeAudio("Yes!");
                    _readPassageText.TextObject.HighlightText(_data["ThatsAText"], 1, false, true, true, 0);

                    var correctSequence = InitializeAudioSequence(new IAudio[] { _correctSfxAudio, _yesAudio, thatsAAudio });
                    StateManager.WaitFor(AudioManager.Play(correctSequence, false));
                    break;
                case 1:
                    ((IDisposable)_readPassageText).Dispose();
                    // After the dispose, any later state that uses _readPassageText, such as the
                    // two incorrect passage states, needs SimileMetaphorActivity step 0 to build
                    // it again.
                    StateManager.GoToState(QuizState);
                    break;
            }
        }

        /// <summary>
        /// First wrong passage answer: plays a reminder about comparisons and a try-again prompt,
        /// then re-enables the same paragraph; the click handlers attached in
        /// SimileMetaphorActivity step 3 are not added again here.
        /// </summary>
        [State(212)]
        public void SimileMetaphorActivityIncorrect1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    var comparisonsAudio = InitializeAudio(_data["ComparisonsAudio"]);
                    var tryAgainAudio = InitializeAudio("TryAgain");

                    var incorrectSequence = InitializeAudioSequence(new IAudio[] { _incorrectSfx2Audio, _rememberAudio, comparisonsAudio, tryAgainAudio });
                    StateManager.WaitFor(AudioManager.Play(incorrectSequence, false));
                    break;
                case 1:
                    _readPassageText.Enable();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Second wrong passage answer: plays three prompts as separate waited steps, then adds the
        /// correct sentence as a choice again, lights it and attaches ReadInPassageClickedFinal to
        /// the paragraph's Pressed event.
        /// </summary>
        [State(213)]
        public void SimileMetaphorActivityIncorrect2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSfx2Audio, false));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_oopsAudio, false));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_selectHereAudio, false));
                    break;
                case 3:
                    // The correct sentence is found by its _data text, the same key used when the
                    // choices were first added.
                    _readPassageText.AddChoice(_data["PassageCorrect"], 1, true, false, false, true);
                    _readPassageText.HighlightChoice(_data["PassageCorrect"], 1);
                    _readPassageText.TextObject.Pressed += ReadInPassageClickedFinal;
                    _readPassageText.Enable();

                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds the quiz on the scroll graphic: the correct passage sentence in quotes as the
        /// question, a prompt and four answer texts with bullets. It reads the prompt, lights all
        /// answers briefly, then opens all eight items to ReadPassageQuizChoiceClicked.
        /// </summary>
        [State(220)]
        public void Quiz()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    // Attempts restart at zero each time the quiz is built.
                    _attempts = 0;

                    // The question reuses the passage's correct sentence text, wrapped in quote
                    // characters, at size 38.
                    _quizQuestionText = InitializeText("\"" + _data["PassageCorrect"] + "\"", 38, _scrollGraphic);
                    _whatDoesThisMeanText = InitializeText(_data["WhatDoesThisMean"], _scrollGraphic);

                    _quizText = new[]
                              {
                                  InitializeText(_data["QuizTextA"], 32, _scrollGraphic),
                                  InitializeText(_data["QuizTextB"], 32, _scrollGraphic),
                                  InitializeText(_data["QuizTextC"], 32, _scrollGraphic),
                                  InitializeText(_data["QuizTextD"], 32, _scrollGraphic)
                              };

                    _quizCorrectAudio = InitializeAudio(_data["QuizCorrectAudio"]);

                    // Data set 2 starts the question further left, at x 100 instead of 160.
                    _quizQuestionText.Location = new Point(_dataSet == 2 ? 100 : 160, 120);
                    _quizQuestionText.SetHighlightColor(_defaultHighlightColor);

                    _meansAudio = InitializeAudio("Means");

                    // One bullet per answer in the same order, so _bulletGraphics[i] always
                    // belongs to _quizText[i]; QuizIncorrect2 relies on that pairing.
                    _bulletGraphics = new[]
                              {
                                  InitBulletHelper(_quizText[0]),
                                  InitBulletHelper(_quizText[1]),
                                  InitBulletHelper(_quizText[2]),
                                  InitBulletHelper(_quizText[3])
                              };

                    _whatDoesThisMeanText.Location = new Point(95, 75);
                    _whatDoesThisMeanText.SetHighlightColor(_defaultHighlightColor);

                    var quizTextSpacing = 65;
                    // Answers stack 65 apart from y 195: indexes 0 to 3 land at 195, 260, 325 and
                    // 390, all at x 100.
                    for (var i = 0; i < _quizText.Length; i++)
                    {
                        _quizText[i].Location = new Point(100, 195 + quizTextSpacing * i);
                        _quizText[i].SetHighlightColor(_defaultHighlightColor);
                    }

                    _quizQuestionText.Highlight();

                    var whatDoesThisMeanAudio = InitializeAudio(_data["WhatDoesThisMeanAudio"]);
                    _tempAudio = InitializeAudio("MakeMentalImage");

                    StateManager.WaitFor(AudioManager.Play(whatDoesThisMeanAudio, false));
                    break;
                case 1:
                    _quizQuestionText.Unhighlight();

                    var makeMentalImageAudio = InitializeAudio("MakeMentalImage");
                    StateManager.WaitFor(AudioManager.PlayInstruction(makeMentalImageAudio, false));
                    break;
                case 2:
                    for (var i = 0; i < _quizText.Length; i++)
                    {
                        _quizText[i].Highlight();
                        _bulletGraphics[i].Highlight();
                    }

                    // Answers and bullets stay lit for Delay(1000, true), then step 3 clears them
                    // as it enables them.
                    StateManager.WaitFor(Delay(1000, true));
                    break;
                case 3:
                    for (var i = 0; i < _quizText.Length; i++)
                    {
                        _quizText[i].Unhighlight();
                        _quizText[i].Pressed += ReadPassageQuizChoiceClicked;
                        _quizText[i].Enable();

                        _bulletGraphics[i].Unhighlight();
                        _bulletGraphics[i].Pressed += ReadPassageQuizChoiceClicked;
                        _bulletGraphics[i].Enable();
                    }

                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Chains _similieMetaphorAudio from the passage state with _meansAudio and
        /// _quizCorrectAudio from Quiz step 0, so both states must have run first; step 1 moves to
        /// SimileMetaphorWrapUpState.
        /// </summary>
        [State(231)]
        public void QuizCorrect()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    var correctSequence = InitializeAudioSequence(new IAudio[] { _correctSfxAudio, _rightAudio, _similieMetaphorAudio, _meansAudio, _quizCorrectAudio });
                    StateManager.WaitFor(AudioManager.Play(correctSequence, false));
                    break;
                case 1:
                    StateManager.GoToState(SimileMetaphorWrapUpState);
                    break;
            }
        }

        /// <summary>
        /// First wrong quiz answer: plays a reminder, loads the try-again clip into _tempAudio,
        /// pauses for Delay(1000, true), plays the clip, then reopens input.
        /// </summary>
        [State(232)]
        public void QuizIncorrect1()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    var comparingAudio = InitializeAudio(_data["ComparingAudio"]);
                    var thinkAudio = InitializeAudio(_data["ThinkAboutAudio"]);

                    var incorrectSequence = InitializeAudioSequence(new IAudio[] { _incorrectSfx2Audio, _oopsAudio, _rememberAudio, comparingAudio, thinkAudio });
                    StateManager.WaitFor(AudioManager.Play(incorrectSequence, false));
                    break;
                case 1:
                    _tempAudio = InitializeAudio("MakeMentalImageTryAgain");

                    StateManager.WaitFor(Delay(1000, true));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_tempAudio, false));
                    break;
                case 3:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Second wrong quiz answer: plays the full correct explanation plus a choose-this-one
        /// prompt, then lights and enables only the right answer for data sets 2 and 4.
        /// </summary>
        [State(233)]
        public void QuizIncorrect2()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    // This step only loads clips and passes nothing to WaitFor.
                    _actuallyAudio = InitializeAudio("Actually");
                    _chooseThisOneAudio = InitializeAudio("ChooseThisOne");
                    break;
                case 1:
                    var incorrectSequence = InitializeAudioSequence(new IAudio[] { _incorrectSfx2Audio, _actuallyAudio, _similieMetaphorAudio, _meansAudio, _quizCorrectAudio, _chooseThisOneAudio });
                    StateManager.WaitFor(AudioManager.Play(incorrectSequence, false));
                    break;
                case 2:
                    AudioManager.SetLastInstruction(_chooseThisOneAudio);

                    // The right answer is hard-coded by data set: answer A (index 0) for set 2,
                    // answer B (index 1) for set 4; any other set lights and enables nothing here.
                    if (_dataSet == 2)
                    {
                        _quizText[0].Highlight();
                        _bulletGraphics[0].Highlight();
                        _quizText[0].Enable();
                    }
                    else if (_dataSet == 4)
                    {
                        _quizText[1].Highlight();
                        _bulletGraphics[1].Highlight();
                        _quizText[1].Enable();
                    }

                    // The 20000 value is the only one in this file; every other input step passes
                    // 15000.
                    EnableUserInput(20000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the metaphor intro video at (0, 0), then shows the large word "metaphor", narrates
        /// what metaphors are and waits for the learner to press that word.
        /// </summary>
        [State(300)]
        public void IntroMetaphor()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    _video = InitializeVideo(_data["Video"], null, true);
                    // This step waits only for the download; playback starts in step 1 once the
                    // video is ready.
                    StateManager.WaitFor(_video.Download());
                    break;
                case 1:
                    _backgroundGraphic.Location = new Point(0, 0);
                    _scrollGraphic.Location = new Point(0, 0);
                    _video.Location = new Point(0, 0);

                    StateManager.WaitFor(_video.Play());
                    break;
                case 2:
                    ((IDisposable)_video).Dispose();

                    var metaphorsAudio = InitializeAudio("Metaphors");

                    _metaphorText = InitializeText("metaphor", 122, _scrollGraphic);
                    _scrollGraphic.Location = new Point(0, 0);
                    _metaphorText.Location = new Point(109, 120);
                    _metaphorText.SetHighlightColor(_defaultHighlightColor);

                    // This clip is not passed to WaitFor; the step's wait is the fixed Delay(2000,
                    // true), not the clip's length.
                    AudioManager.Play(metaphorsAudio, false);

                    StateManager.WaitFor(Delay(2000, true));
                    break;
                case 3:
                    var likeSimileMetaphorAudio = InitializeAudio("LikeSimiles");
                    var usesLikeAsAudio = InitializeAudio("AuthorsUseIToCompareTwo");
                    var noLikeAsAudio = InitializeAudio("MetaphorsDontUseLikeOrAs");
                    var selectMetaphorAudio = InitializeAudio("SelectTheWordMetaphor");

                    var metaphorSequence = InitializeAudioSequence(new IAudio[] { likeSimileMetaphorAudio, usesLikeAsAudio, noLikeAsAudio, selectMetaphorAudio });

                    // Subscribed before the sequence plays, so the word lights up when the final
                    // prompt starts; MetaphorPressed is attached now, but the text is only enabled
                    // in step 4.
                    selectMetaphorAudio.Started += SelectMetaphorAudioStarted;

                    _metaphorText.Pressed += MetaphorPressed;

                    StateManager.WaitFor(AudioManager.Play(metaphorSequence, false));
                    break;
                case 4:
                    _metaphorText.StopFlashing();
                    _metaphorText.Enable();

                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion
    }
}
