/*
 * Drives the metaphor lessons of the Figuratively Speaking activity as a set of numbered states,
 * each a switch on StateManager.Interaction that takes one step per interaction: build audio, text
 * or graphics, play narration and wait on it, then open input for a choice. The states share
 * fields on the partial class, so text, audio and the scroll graphic created in one state or step
 * are positioned, highlighted, reused or disposed in later ones. Highlights are timed by attaching
 * handlers to the Started, Stopped or CuePointReached events of audio before the sequence that
 * contains it is played. Pressed handlers such as AnswerClicked, WhatWordClicked and
 * SelectMetaphor are attached just before a text is enabled, and state changes are made with
 * StateManager.GoToState.
 */
namespace SelvoVel.FigurativelySpeaking
{
    #region


    using QuaviTix;
    using SelvoVel;
    using ValneRex.Attributes;
    using ValneRex.Media;
    using ValneRex.Primitives;
    using ValneRex.Sprites;
    using ValneRex.Event;
    using ValneRex.Enum;

    #endregion

    /// <summary>
    /// Lanvania activity implementation for Figuratively Speaking.
    /// </summary>
    public partial class FigurativelySpeaking : Activity
    {
        #region Public Methods and Operators

        /// <summary>
        /// The metaphor use is.
        /// </summary>
        [State(310)]
        public void MetaphorUseIs()
        {
            // Each case is one step of this state; a step that waits on playback hands the wait to
            // StateManager, and a step with no WaitFor, such as the input step, returns at once.
            switch (StateManager.Interaction)
            {
                case 0:
                    // The "is" text is made a child of the scroll graphic at size 88 and placed at
                    // (370, 280) while the explanation and example prompt play in sequence.
                    IAudio saying = InitializeAudio(
                        "SayingOneThingIsSomethingElse", AudioType.Instruction, AudioRequirement.Demand);
                    IAudio lookAtExample = InitializeAudio("LetsLookAtExample", AudioType.Instruction);
                    this._isText = InitializeText("is", 88d, this._scrollGraphic);
                    AudioSequence audioSequence = InitializeAudioSequence(saying, lookAtExample);
                    this._isText.Location = new Point(370d, 280);
                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;

                case 1:
                    // Both texts are disposed before the example sentence is built, so
                    // _metaphorText and _isText must already exist at this point;
                    // TwoKindsOfFigurativeLanguage is one state that creates them.
                    this._metaphorText.Dispose();
                    this._isText.Dispose();
                    IAudio readThis = InitializeAudio(
                        "ReadThisMetaphorWithMe", AudioType.Instruction, AudioRequirement.Demand);
                    IAudio paulaIsAClown = InitializeAudio(
                        "PaulaIsAClown", AudioType.Instruction, AudioRequirement.Demand);
                    // Kept in a field rather than a local because step 2 registers it as the last
                    // instruction after this sequence has finished.
                    this._whatWordPaulaComparedToAudio = InitializeAudio(
                        "SelectWordPaulaCompared", AudioType.Instruction, AudioRequirement.Demand);
                    // The sentence is built by the paragraph factory so that "clown" can be added
                    // as a selectable choice inside it; font, width and highlight color are then
                    // set on its underlying text object.
                    this._selectWhatWordText = this._paragraphTextFactory.Create("Paula is a clown.");
                    this._selectWhatWordText.AddChoice("clown", 1, true, false, false, true);
                    this._selectWhatWordText.TextObject.ChangeParentTo(this._scrollGraphic);
                    this._selectWhatWordText.TextObject.SetHighlightColor(this._defaultHighlightColor);
                    this._selectWhatWordText.TextObject.FontSize = 76;
                    this._selectWhatWordText.TextObject.Width = 650;
                    this._selectWhatWordText.Location = new Point(91, 225);
                    // The handler is attached before the sequence is played, so the word is
                    // highlighted as soon as the question audio begins.
                    this._whatWordPaulaComparedToAudio.Started += (a, b) =>
                        {
                            // Index 11 of "Paula is a clown." starts "clown", and 5 characters
                            // cover exactly that word, so the highlight matches the word learners
                            // are asked to pick.
                            this._selectWhatWordText.TextObject.HighlightSubstring(11, 5);
                        };
                    AudioSequence toThePlace = InitializeAudioSequence(
                        readThis, paulaIsAClown, this._whatWordPaulaComparedToAudio);
                    StateManager.WaitFor(AudioManager.Play(toThePlace));
                    break;

                case 2:
                    // The highlight from the question is cleared first, so the learner picks the
                    // word without it being marked for them.
                    this._selectWhatWordText.TextObject.Unhighlight();
                    // Registers only the question, not the whole read-along sequence, as the last
                    // instruction.
                    AudioManager.SetLastInstruction(this._whatWordPaulaComparedToAudio);
                    // The handler is attached before Enable so that the very first press already
                    // reaches WhatWordClicked.
                    this._selectWhatWordText.TextObject.Pressed += this.WhatWordClicked;
                    this._selectWhatWordText.Enable();
                    // Every answer step in this file opens input with these same arguments.
                    this.EnableUserInput(15000, false);
                    break;

                default:
                    // Any interaction index past the last listed case repeats the current
                    // interaction instead of falling out of the state.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The which sentence is metaphor1.
        /// </summary>
        [State(360)]
        public void WhichSentenceIsMetaphor1()
        {
            switch (StateManager.Interaction)
            {
                // Resets the sub-activity counter to 0; the results state sets it to 1 once an
                // answer has been given.
                case 0:
                    this._activityNumber = 0;
                   
                    // The four prompts are kept in fields because the results state replays
                    // _correctAudio and _actuallyAudio and swaps in new sentence audio for the
                    // second pair.
                    this._correctAudio = InitializeAudio(
                        "MyDogIsTornado", AudioType.Instruction, AudioRequirement.Demand);
                    this._incorrectAudio = InitializeAudio(
                        "MyDogNamedPeanut", AudioType.Instruction, AudioRequirement.Demand);
                    this._whichSentenceIsMetaphorAudio = InitializeAudio(
                        "WhichSentenceMetaphor", AudioType.Instruction, AudioRequirement.Demand);
                    this._actuallyAudio = InitializeAudio(
                        "Actually", AudioType.Instruction, AudioRequirement.Demand);

                    // Question, correct and incorrect sentences all come from the _data table, so
                    // their wording is set by content rather than by code; nothing here is shown
                    // or played until the next steps lay it out.
                    this._whichSentenceText = InitializeText(
                        this._data["WhichSentence"], 32d, this._scrollGraphic);
                    this._correctText = InitializeText(
                        this._data["CorrectSentence"], 45d, this._scrollGraphic);
                    this._incorrectText = InitializeText(
                        this._data["IncorrectSentence"], 45d, this._scrollGraphic);
                    this._dividerGraphic = InitializeGraphic(
                        "Divider", this._scrollGraphic, false);
                    break;

                case 1:
                    // The scroll is made visible and moved to the origin before the question text
                    // is placed on it, because all texts here are its children.
                    this._scrollGraphic.Visible = true;
                    this._scrollGraphic.Location = new Point(0, 0);
                    this._whichSentenceText.Width = 700;
                    this._whichSentenceText.Location = new Point(165, 75);
                    IAudio sayingSomething = InitializeAudio(
                        "SayingSomethingIsDoesntMeanMetaphor", AudioType.Instruction, AudioRequirement.Demand);
                    IAudio metaphorsAre = InitializeAudio(
                        "MetaphorsAreComparisons", AudioType.Instruction, AudioRequirement.Demand);
                    // _rememberAudio is a shared field that is not set in this method and sits
                    // between the two new prompts.
                    AudioSequence toThePlace =
                        InitializeAudioSequence(sayingSomething, this._rememberAudio, metaphorsAre);
                    StateManager.WaitFor(AudioManager.Play(toThePlace));
                    break;

                case 2:
                    // Lays the two choices out either side of the divider at x 390: the correct
                    // sentence on the left at x 115 and the incorrect one on the right at x 475,
                    // both at y 200.
                    this._dividerGraphic.Location = new Point(390, 170);
                    this._correctText.Width = 235;
                    this._correctText.SetHighlightColor(this._defaultHighlightColor);
                    this._correctText.Location = new Point(115, 200);
                    this._incorrectText.Width = 225;
                    this._incorrectText.SetHighlightColor(this._defaultHighlightColor);
                    this._incorrectText.Location = new Point(475, 200);
                    // Each sentence is highlighted only while its own reading plays; step 3 moves
                    // the highlight from the correct sentence to the incorrect one.
                    this._correctText.Highlight();
                    StateManager.WaitFor(AudioManager.Play(this._correctAudio));
                    break;

                case 3:
                    this._correctText.Unhighlight();
                    this._incorrectText.Highlight();
                    StateManager.WaitFor(AudioManager.Play(this._incorrectAudio));
                    break;

                case 4:
                    this._incorrectText.Unhighlight();
                    // PlayInstruction is used for the question itself, while the sentence readings
                    // before it go through plain Play.
                    StateManager.WaitFor(AudioManager.PlayInstruction(this._whichSentenceIsMetaphorAudio));
                    break;

                case 5:
                    // Both sentences are highlighted and given AnswerClicked as their Pressed
                    // handler, so either one can be chosen.
                    this._incorrectText.Highlight();
                    this._incorrectText.Pressed += this.AnswerClicked;
                    this._incorrectText.Enable();

                    this._correctText.Highlight();
                    this._correctText.Pressed += this.AnswerClicked;
                    this._correctText.Enable();

                    this.EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The which sentence is metaphor results.
        /// </summary>
        [State(361)]
        public void WhichSentenceIsMetaphorResults()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Moves the counter to 1 and turns input off before any feedback plays, so no
                    // second answer can come in during the explanation.
                    this._activityNumber = 1;
                    this.DisableUserInput();

                    // Either branch ends by replaying the correct sentence; a right answer starts
                    // with the correct effect and praise, a wrong one with the second incorrect
                    // effect and the "Actually" prompt.
                    if (this._correctAnswer)
                    {
                        var correctAudio = InitializeAudioSequence(this._correctSfxAudio, this._rightAudio, this._correctAudio);
                        StateManager.WaitFor(AudioManager.Play(correctAudio));
                    }
                    else
                    {
                        var actuallyAudio = InitializeAudioSequence(this._incorrectSfx2Audio, this._actuallyAudio, this._correctAudio);
                        StateManager.WaitFor(AudioManager.Play(actuallyAudio));
                    }
                    break;

                case 1:
                    // The offsets 3,3 and then 12,7 in the next step are fixed, so they mark the
                    // intended words only while the CorrectSentence text in _data keeps that exact
                    // layout.
                    this._correctText.Unhighlight();
                    this._correctText.HighlightSubstring(3, 3);
                    var audio = InitializeAudio("IsMetaphorComparingDog");
                    // Loaded here but played only in the next step, after the comparison question
                    // has finished.
                    this._tempAudio = InitializeAudio("ToATornado");

                    StateManager.WaitFor(AudioManager.Play(audio));
                    break;

                case 2:
                    this._correctText.Unhighlight();
                    this._correctText.HighlightSubstring(12, 7);
                    // Loaded one step early so that step 3 can play it at once.
                    this._tempAudio2 = InitializeAudio("KeepTrying");
                    StateManager.WaitFor(AudioManager.Play(this._tempAudio));
                    break;

                case 3:
                    this._correctText.Unhighlight();

                    // Only a wrong answer hears the encouragement; after a right answer this step
                    // starts no wait.
                    if (!this._correctAnswer)
                    {
                        StateManager.WaitFor(AudioManager.Play(this._tempAudio2));
                    }
                    break;

                case 4:
                    // Replaces the first pair's audio and reuses the same two text objects for the
                    // second pair from _data, moving both up from y 200 to y 175.
                    this._correctAudio = InitializeAudio("BrianWasLightingRunning");
                    this._incorrectAudio = InitializeAudio("TheLightingWasBright");

                    this._correctText.SetText(this._data["CorrectSentence2"]);
                    this._correctText.Location = new Point(115, 175);
                    this._incorrectText.SetText(this._data["IncorrectSentence2"]);
                    this._incorrectText.Location = new Point(475, 175);

                    this._correctText.Highlight();
                    StateManager.WaitFor(AudioManager.Play(this._correctAudio));
                    break;

                case 5:
                    this._correctText.Unhighlight();
                    this._incorrectText.Highlight();
                    // The Stopped handler highlights the incorrect sentence again once its reading
                    // ends, while the question audio that follows it in the sequence plays.
                    this._incorrectAudio.Stopped += (sender, args) =>
                        {
                            this._incorrectText.Highlight();
                        };
                    AudioSequence instruction =
                        InitializeAudioSequence(this._incorrectAudio, this._whichSentenceIsMetaphorAudio);
                    StateManager.WaitFor(AudioManager.Play(instruction));
                    break;

                case 6:
                    // Both sentences are highlighted, wired to AnswerClicked and enabled again for
                    // the second question.
                    this._correctText.Highlight();
                    this._incorrectText.Highlight();
                    this._correctText.Pressed += this.AnswerClicked;
                    this._incorrectText.Pressed += this.AnswerClicked;
                    this._correctText.Enable();
                    this._incorrectText.Enable();

                    this.EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The simile metaphor wrap up.
        /// </summary>
        [State(240)]
        public void SimileMetaphorWrapUp()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The video file named in _data is fetched first, and playback starts only in
                    // the next step after the download has finished.
                    this._video = this.InitializeVideo(this._data["Video"]);
                    StateManager.WaitFor(this._video.Download());
                    break;
                case 1:
                    this._video.Location = new Point(0, 0);
                    StateManager.WaitFor(this._video.Play());
                    break;
                case 2:
                    // Disposes the quiz texts, the check button and the quiz question, which are
                    // not created in this file.
                    foreach (IText t in this._quizText)
                        t.Dispose();

                    this._checkButtonGraphic.Dispose();
                    this._quizQuestionText.Dispose();


                    // The next state depends on _dataSet: 2 disposes the meaning prompt and goes
                    // to EndState; 4 disposes the scroll and goes to TwoKindsOfFigurativeLanguage;
                    // any other value makes no state change here.
                    if (this._dataSet == 2)
                    {
                        this._whatDoesThisMeanText.Dispose();
                        StateManager.GoToState(EndState);
                    }
                    else if (this._dataSet == 4)
                    {
                        this._checkButtonGraphic.Dispose();
                        this._scrollGraphic.Dispose();
                        StateManager.GoToState(TwoKindsOfFigurativeLanguageState);
                    }
                    break;
            }
        }

        /// <summary>
        /// The two kinds of figurative language.
        /// </summary>
        [State(450)]
        public void TwoKindsOfFigurativeLanguage()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Disposes the video that SimileMetaphorWrapUp left in place when it jumped to
                    // this state.
                    this._video.Dispose();

                    this._orAsAudio = this.InitializeAudio("OrAs");

                    // A new scroll is created on the background because the previous one was
                    // disposed in the wrap-up before this state was entered.
                    this._scrollGraphic = this.InitializeGraphic("Scroll", this._backgroundGraphic, false);

                    this._simileText = this.InitializeText("Similes", 122d, this._scrollGraphic);
                    this._likeText = this.InitializeText("like", 88d, this._scrollGraphic);
                    // "as" is created with no size argument, unlike the other texts, which get
                    // 122, 88 or 48.
                    this._asText = this.InitializeText("as", this._scrollGraphic);

                    this._metaphorText = this.InitializeText("Metaphors", 122d, this._scrollGraphic);
                    this._isText = this.InitializeText("is", 48d, this._scrollGraphic);
                    break;
                case 1:
                    // Only the scroll and the two headings are placed here; the "like", "as" and
                    // "is" texts keep the position InitializeText gives them.
                    this._scrollGraphic.Location = new Point(0, 0);

                    this._metaphorText.SetHighlightColor(this._defaultHighlightColor);

                    this._simileText.Location = new Point(210, 100);
                    this._metaphorText.Location = new Point(95, 275);

                    // ShowAs is attached to the "or as" audio's cue point now, before that audio
                    // is played as the last item of the next step's sequence.
                    this._orAsAudio.CuePointReached += this.ShowAs;
                    break;
                case 2:
                    IAudio drop = this.InitializeAudio("YouNowKnowtwoKindsOfFl");
                    IAudio similes = this.InitializeAudio("Similes");
                    // Highlights the first six characters of the "Similes" heading when its
                    // narration begins.
                    similes.Started += (a, b) =>
                        {
                            this._simileText.HighlightSubstring(0, 6);
                        };

                    IAudio likeOrAs = this.InitializeAudio("ThatUseTheWordsLike");
                    // At the cue point both keywords are highlighted in full: four characters of
                    // "like" and two of "as".
                    likeOrAs.CuePointReached += (a, b) =>
                        {
                            this._likeText.HighlightSubstring(0, 4);
                            this._asText.HighlightSubstring(0, 2);
                        };

                    IAudio[] audios = { drop, similes, likeOrAs, this._orAsAudio };

                    AudioSequence audioSequence = this.InitializeAudioSequence(audios);
                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;
                case 3:
                    // All three simile texts fade at once with the same 1000 duration, and the
                    // step waits for all three fades.
                    StateManager.WaitFor(
                        this._simileText.FadeOut(1000), this._likeText.FadeOut(1000), this._asText.FadeOut(1000));
                    break;
                case 4:
                    IAudio metaphorsAudio = this.InitializeAudio("Metaphors");
                    // Two Started handlers are attached, one highlighting the first six characters
                    // and one the whole heading; they run in the order they were attached.
                    metaphorsAudio.Started += (a, b) =>
                        {
                            this._metaphorText.HighlightSubstring(0, 6);
                        };
                    metaphorsAudio.Started += (a, b) => this._metaphorText.Highlight();
                    IAudio likeOrAs2 = this.InitializeAudio("ThatSayOneThingIs");

                    // At the cue point the whole "is" text, both of its characters, is highlighted
                    // to match the narration.
                    likeOrAs2.CuePointReached += (a, b) =>
                        {
                            this._isText.HighlightSubstring(0, 2);
                            this._isText.Highlight();
                        };

                    IAudio somethingElse = this.InitializeAudio("SomethingElse");

                    // _andAudio is a shared field that opens this sequence; it is not created in
                    // this method.
                    IAudio[] audios2 = { this._andAudio, metaphorsAudio, likeOrAs2, somethingElse };
                    AudioSequence audioSequence2 = this.InitializeAudioSequence(audios2);
                    StateManager.WaitFor(AudioManager.Play(audioSequence2));
                    break;
                case 5:
                    // The heading is highlighted as the select prompt starts, showing where to
                    // press.
                    this._selectHereAudio.Started += (a, b) => this._metaphorText.Highlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(this._selectHereAudio));
                    break;
                case 6:
                    // SelectMetaphor is attached before Enable, so only the "Metaphors" heading
                    // accepts a press in this step.
                    this._metaphorText.Pressed += this.SelectMetaphor;
                    this._metaphorText.Enable();
                    this.EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The metaphors other forms.
        /// </summary>
        [State(460)]
        public void MetaphorsOtherForms()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The three simile texts created in TwoKindsOfFigurativeLanguage are no longer
                    // used and are disposed before the other forms of the verb are introduced.
                    this._simileText.Dispose();
                    this._likeText.Dispose();
                    this._asText.Dispose();

                    IAudio otherFormsOfThis = this.InitializeAudio("OtherFormsOfThis");
                    IAudio verbAre = this.InitializeAudio("VerbAre");
                    IAudio am = this.InitializeAudio("Am");
                    IAudio are = this.InitializeAudio("Are");
                    IAudio wasA = this.InitializeAudio("Was");
                    IAudio wereA = this.InitializeAudio("Were");
                    IAudio anyOfThese = this.InitializeAudio("AnyOfThese");
                    // The four alternative verbs are made at the same size, 48, as the "is" text
                    // they stand beside.
                    var metaphorWords = new[]
                    {
                            this.InitializeText("am", 48d, this._scrollGraphic),
                            this.InitializeText("are", 48d, this._scrollGraphic),
                            this.InitializeText("was", 48d, this._scrollGraphic),
                            this.InitializeText("were", 48d, this._scrollGraphic)
                        };

                    // Since C# 5 a foreach variable is new on each pass, so each lambda captures
                    // its own word; "AnyOfThese" then highlights all four at its start and clears
                    // all four when it stops.
                    foreach (IText t in metaphorWords)
                    {
                        t.SetHighlightColor(this._defaultHighlightColor);
                        
                        anyOfThese.Started += (a, b) => t.Highlight();
                        anyOfThese.Stopped += (a, b) => t.Unhighlight();
                    }
                    this._isText.SetHighlightColor(this._defaultHighlightColor);
                    // "is" stays highlighted from the start of "OtherFormsOfThis" until "VerbAre"
                    // stops, and is highlighted again when "AnyOfThese" starts.
                    otherFormsOfThis.Started += (a, b) => this._isText.Highlight();
                    verbAre.Stopped += (a, b) => this._isText.Unhighlight();
                    // As each verb's audio starts, its own word gets a partial highlight whose
                    // length is worked out from that word's text when the handler runs.
                    am.Started += (a, b) => metaphorWords[0].HighlightSubstring(0, metaphorWords[0].GetText().Length - 1);
                    are.Started += (a, b) => metaphorWords[1].HighlightSubstring(0, metaphorWords[1].GetText().Length - 1);
                    wasA.Started += (a, b) => metaphorWords[2].HighlightSubstring(0, metaphorWords[2].GetText().Length - 1);
                    wereA.Started += (a, b) => metaphorWords[3].HighlightSubstring(0, metaphorWords[3].GetText().Length - 1);
                    anyOfThese.Started += (a, b) => this._isText.Highlight();

                    // The click effect opens the sequence, and every handler above is attached
                    // before it plays.
                    IAudio[] audios = {
                            this._clickSfxAudio, otherFormsOfThis, verbAre, am, are, wasA, wereA, anyOfThese
                        };
                    AudioSequence audioSequence = this.InitializeAudioSequence(audios);
                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;
                case 2:
                    // Waits on the task that Delay returns, given EndState as its argument.
                    StateManager.WaitFor(this.Delay(EndState));
                    break;
                case 3:
                    IAudio metaphor = this.InitializeAudio("Metaphor");
                    IAudio canBeUsedToMakeA = this.InitializeAudio("CanBeUsedToMakeA");
                    // The "is" highlight from "AnyOfThese" is cleared once this phrase stops,
                    // while "Metaphor" plays after it.
                    canBeUsedToMakeA.Stopped += (a, b) => this._isText.Unhighlight();

                    IAudio[] audios2 = { canBeUsedToMakeA, metaphor };
                    AudioSequence audioSequence2 = this.InitializeAudioSequence(audios2);
                    StateManager.WaitFor(AudioManager.Play(audioSequence2));
                    break;
                case 4:
                    // Once the closing phrase has played, the lesson moves to EndState.
                    StateManager.GoToState(EndState);
                    break;
            }
        }

        #endregion
    }
}
