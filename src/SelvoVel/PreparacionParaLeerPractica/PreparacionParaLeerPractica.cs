/*
 * Runs a Spanish variant of the MegaMazels word activity by overriding selected states and hooks
 * of the MegaMazels base class. Each state method switches on StateManager.Interaction, handles
 * only the steps it changes and hands every other step to the matching base state method, so a
 * case here replaces just that one base step. Most audio prompts are loaded with a text-to-speech
 * length picked from the dataset number. The tutorials end in ReadyState (34), which prompts the
 * child before input, and a progress text "1 2 3 4" replaces the progress dots. Scores are kept
 * per skill name, looked up through the cached PreparacionParaLeerPracticaDataProvider, and sent
 * as percentage pairs.
 */
using System.Collections.Generic;
using SelvoVel.MegaMazels;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Enum;
using QuaviTix.Effects;
using ValneRex.Factory;
using QuaviTix;

namespace SelvoVel.PreparacionParaLeerPractica
{
    [ActivityVisibility(ReleaseLevel.Production, ReleaseVisibility.Public)]
    [ProductFeature(Product.Espanol)]
    public class PreparacionParaLeerPractica : MegaMazels.MegaMazels
    {
        /// <summary>
        /// Time in milliseconds given to the ReadyState timer whose handler, UnhighlightWord, ends
        /// the word's flashing and highlight.
        /// </summary>
        private const int ActivityTimerTimeInMillis = 3000;

        /// <summary>
        /// Kept typed as the derived provider so GetSkillName can reach GetScoringString; set in
        /// GetDataProvider.
        /// </summary>
        private PreparacionParaLeerPracticaDataProvider _dataProvider;

        // sentence instructions 
        private IAudio _instruct3A, _instruct3C;
        private IAudio _readyInstruct;
        private IAudio _instruct6;
        private IAudio _instruct15;
        private IAudio _wordStretch;

        /// <summary>
        /// State number used both as the State attribute of SpanishReadyState and as the GoToState
        /// target at the end of both tutorials.
        /// </summary>
        protected const int ReadyState = 34;

        public PreparacionParaLeerPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies, progressDotsFactory)
        {
            // Score map filled by UpdateScore, keyed by skill name, and handed over in SendScores.
            _percentageData = new Dictionary<string, short[]>();
            
            // add the filler activity.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("MegaMazels"));
            
            // Inherited flags: no translation and no syllable highlighting at the start, with the
            // tutorial on; the tutorial flag is also checked in InitializeIntroAudios and State31.
            _activityUsesTranslation = false;
            _highlightSllyablesAtBeginning = false;
            _activityUsesTutorial = true;
            WaitTime = 5000;
        }


        /// <summary>
        /// DataSet 5 or higher yields LongTTS, 4 or lower ShortTTS; every prompt except instruct23
        /// and the stretched word uses this choice.
        /// </summary>
        private AudioType DetermineAudioType()
        {
            if (DataSet > 4)
            {
                return AudioType.LongTTS;
            }
            return AudioType.ShortTTS;
        }


        [State(2)]
        public void State2_SpanishBlending()
        {
            // Interactions 3 and 4 replace the base blending steps; all others run
            // base.State2_Blending.
            switch (StateManager.Interaction) 
            {
                case 3:
                    // The named base handlers are swapped for lambdas that flash the word while
                    // the general instruction plays.
                    _generalInstructAudio.Started -= GeneralInstructAudioOnStarted;
                    _generalInstructAudio.Started += (sender, args) => _word.StartFlashing();

                    _generalInstructAudio.Stopped -= GeneralInstructAudioOnStopped;
                    _generalInstructAudio.Stopped += (sender, args) => _word.StopFlashing();

                    // The word flashes while the read-word prompt plays; the prompt itself is
                    // played only from the second word on.
                    _readWordAudio.Started += (sender, args) => _word.StartFlashing();
                    _readWordAudio.Stopped += (sender, args) => _word.StopFlashing();
                    // read the word
                    if (_wordCounter > 1)
                    {
                        AudioManager.PlayInstruction(_readWordAudio);
                    }
                    break;
                case 4:
                    // go to ready state on the second (fourth technically) time through
                    if (_wordCounter > 1)
                    {
                        EnableUserInput(15000);
                        StateManager.GoToState(3);
                    }
                    else // wait here so that the user might explore the input sentence before being prompted to say the word
                    {
                        // After this pause, later interactions fall to the default branch and run
                        // the base blending steps.
                        StateManager.WaitFor(Delay(1000));
                    }
                    
                    break;
                default:
                    base.State2_Blending();
                    break;
            }
        }


        [State(30)]
        public void State30_SpanishFullTutorialState()
        {
            // Interactions 0 to 8 replace the base full tutorial: they load prompts, then
            // alternate plays and 750 ms pauses before jumping to ReadyState; any other
            // interaction runs State30_FullTutorialForChoosingTheMazel.
            switch (StateManager.Interaction)
            {
                case 0:
                    // The instruct2a, 2b and 2c prompts go into _instruct3A, _instruct3 and
                    // _instruct3C; _instruct3 is the inherited field played at interaction 4.
                    _instruct3A = InitializeAudio("instruct2a", DetermineAudioType(), AudioRequirement.Mandatory);
                    _instruct3 = InitializeAudio("instruct2b", DetermineAudioType(), AudioRequirement.Mandatory);
                    _instruct3C = InitializeAudio("instruct2c", DetermineAudioType(), AudioRequirement.Mandatory);

                    foreach (var choice in _mazelChoices)
                    {
                        // add flashing
                        var mazel = choice;
                        // Copying to a local gives each lambda its own mazel; while blinking, each
                        // blink-on applies an orange tint and each blink-off clears the effect.
                        mazel.ButtonNormal.BlinkAction = (blink => mazel.ButtonNormal.Effect = blink ? new TintEffect
                        {
                            TintColor = _orangeHighlightColor
                        } : null );
                    }

                    break;
                case 1:
                    break;
                case 2:
                    // Handlers are attached before the play so the word flashes exactly while
                    // instruct2a is heard.
                    _instruct3A.Started += Instruct3AOnStarted;
                    _instruct3A.Stopped += Instruct3AOnStopped;
                    StateManager.WaitFor(AudioManager.Play(_instruct3A));
                    break;
                case 3:
                    // Attached here but fired only at interaction 6, when instruct2c plays and the
                    // target flashes with a white fill.
                    _instruct3C.Started += Instruct3COnStarted;
                    _instruct3C.Stopped += Instruct3COnStopped;
                    StateManager.WaitFor(Delay(750));
                    break;
                case 4:
                    foreach (var choice in _mazelChoices)
                    {
                        var mazel = choice;
                        // All mazels blink during instruct2b and stop at interaction 5, after it
                        // has finished.
                        mazel.ButtonNormal.StartBlinking();
                    }
                    StateManager.WaitFor(AudioManager.Play(_instruct3));
                    break;
                case 5:
                    foreach (var choice in _mazelChoices)
                    {
                        var mazel = choice;
                        mazel.ButtonNormal.StopBlinking();
                    }
                    StateManager.WaitFor(Delay(750));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(_instruct3C));
                    break;
                case 7:
                    StateManager.WaitFor(Delay(750));
                    break;
                case 8:
                    StateManager.GoToState(ReadyState);
                    break;
                default:
                    State30_FullTutorialForChoosingTheMazel();
                    break;
            }
        }

        [State(31)]
        public void State31_SpanishPartialTutorialState()
        {
            // Interaction 0 and any step past 3 are left to
            // State31_PartialTutorialForChoosingTheMazel.
            switch (StateManager.Interaction)
            {
                case 1:
                        // With the tutorial flag off, interaction 1 does nothing.
                        if (_activityUsesTutorial)
                        {
                            _word.StartFlashing();
                            StateManager.WaitFor(AudioManager.Play(_instruct19)); // say the sentence
                        }
                    break;
                case 2:
                    _word.StopFlashing();
                    // Input is enabled before the tutorial prompt starts rather than after it.
                    EnableUserInput(15000);
                    StateManager.WaitFor(AudioManager.Play(_tutorialInstructAudio));
                    break;

                case 3:
                    StateManager.GoToState(ReadyState);
                    break;
                default:
                    State31_PartialTutorialForChoosingTheMazel();
                    break;
            }
        }

        [State(6)]
        public void State6_Spanish1stIncorrect()
        {
            switch (StateManager.Interaction)
            {
                // Only interaction 2 is replaced; all other steps run State6_1stIncorrect.
                case (2):
                    StateManager.WaitFor(AudioManager.PlayInstruction(_firstIncorrectAudioSequence));
                    break;
                default:
                    State6_1stIncorrect();
                    break;
            }
        }
        [State(7)]
        public void State7_SpanishSecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case (0):
                    // Interaction 0 only loads Instruct7 with the dataset-dependent TTS length;
                    // the base State7_2ndIncorrect does not run for that step.
                    _instruct7 = InitializeAudio("Instruct7", DetermineAudioType(), AudioRequirement.Mandatory);
                    break;

                default:
                    State7_2ndIncorrect();
                    break;

            }
        }

        [State(11)]
        public void State11_SpanishAnimateNewMazels()
        {
            switch (StateManager.Interaction)
            {
                case (2):
                    // Jumping to state 13 here means the base steps from interaction 2 on are not
                    // run.
                    StateManager.GoToState(13);
                    break;
                default:
                    State11_AnimateNewMazels();
                    break;
            }
        }

        [State(13)]
        public void State13_SpanishLetsGo()
        {
            switch (StateManager.Interaction)
            {
                case (2):
                    // Interaction 2 only enables input and does not change state itself.
                    EnableUserInput(15000);
                    break;
                default:
                    State13_LetsGo();
                    break;
            }
        }

        [State(ReadyState)]
        public void SpanishReadyState()
        {
            // Interaction 0 loads the prompt and timer, 1 plays instruct23, and 2 starts
            // highlighting and moves to state 3; any later interaction repeats.
            switch (StateManager.Interaction)
            {
                case (0):
                    // Unlike the other prompts, instruct23 is always long TTS, whatever the
                    // dataset.
                    _readyInstruct = InitializeAudio("instruct23", AudioType.LongTTS, AudioRequirement.Mandatory);

                    // A new timer is created on each entry to ReadyState, set to 3000 ms with
                    // UnhighlightWord as its handler.
                    _unhighlightTimer = InitializeActivityTimer(ActivityTimerTimeInMillis, UnhighlightWord);
                    break;

                case (1):
                    StateManager.WaitFor(AudioManager.Play(_readyInstruct));
                    break;

                case (2):
                    // show the progress text
                    _progressText.Visible = true;
                    // start the timer that unhighlights the word
                    _unhighlightTimer.Start();
                    // highlight the word
                    _word.StartFlashing();
                    // The word is both flashing and fully highlighted until the timer's handler
                    // clears both.
                    _word.HighlightAllText();

                    StateManager.GoToState(3);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Stops flashing only if it is running, then clears all highlight, undoing interaction 2
        /// of ReadyState.
        /// </summary>
        private void UnhighlightWord(object sender, ActivityTimerEventArgs e)
        {
            if (_word.IsFlashing)
            {
                _word.StopFlashing();
            }
            _word.UnHighlightAllText();
        }


        protected override MegaMazelsDataProvider GetDataProvider()
        {
           // The instance is kept in _dataProvider so GetSkillName can call GetScoringString,
           // which is defined on the derived type.
           _dataProvider = new PreparacionParaLeerPracticaDataProvider(DynamicDataProvider);
            return _dataProvider;
        }


        protected override bool RequiresTutorial
        {
            // True only for the first word while TimesThrough is below 3; for example,
            // TimesThrough 3 or the second word gives false.
            get { return (TimesThrough < 3 && _wordCounter == 1); }
        }

        #region progress dots
        private IText _progressText;
        /// <summary>
        /// Character index of the highlighted digit in "1 2 3 4"; the digits sit at 0, 2, 4 and 6.
        /// </summary>
        private int _progressIndex; 

        protected override void InitializeProgressDots()
        {
            // Digits are separated by single spaces, which is why UpdateScore steps _progressIndex
            // by two.
            _progressText = InitializeText("1 2 3 4", 35);
            _progressText.FontFamily = FontFamily.Arial;
            _progressText.SetColor(0x80, 0x80, 0x80, 0xff);
            _progressText.HighlightSubstring(_progressIndex, 1);
            // Hidden at first; SpanishReadyState makes it visible at its interaction 2.
            _progressText.Visible = false;
        }

        protected override void HideProgressDots()
        {
            _progressText.Visible = false;
        }

        protected override void PlaceProgressDots()
        {
            _progressText.Location = new Point( 435, 540);
        }
        #endregion

        // keep track of scoring.
        private Dictionary<string, short[]> _percentageData; 
        /// <summary>
        /// Stores a percentage pair per skill: no mistakes gives {100, 100}, one mistake {60, 100}
        /// and two or more {0, 100}; a later word with the same skill name overwrites the earlier
        /// pair.
        /// </summary>
        protected override void UpdateScore(string word, int incorrectCount)
        {
            if (incorrectCount == 0)
            {
                _percentageData[GetSkillName(word)] = new short[] { 100, 100 };
            }
            else if (incorrectCount == 1)
            {
                _percentageData[GetSkillName(word)] = new short[] { 60, 100 };
            }
            else
            {
                _percentageData[GetSkillName(word)] = new short[] { 0, 100 };
            }

            // update progress dots
            if (_progressIndex < 8)
            {
                // Moves the highlight two characters, for example from index 0 ("1") to 2 ("2");
                // the guard stops any further move once the index reaches 8.
                _progressIndex = _progressIndex + 2;
                _progressText.UnHighlightAllText();
                _progressText.HighlightSubstring(_progressIndex, 1);
            }
        }

        protected override void DisposeProgressDots()
        {
            _progressText.Dispose();
        }

        protected override string GetSkillName(string word)
        {
            // Returns null for a word absent from the provider's latest dataset.
            return _dataProvider.GetScoringString(word);
        }

        // send the results for scoring.
        protected override void SendScores()
        {
             // Hands over every pair stored by UpdateScore in one call.
             SetPercentageScoresData(_percentageData);
        }

        protected override void SetProgressDotStatusToRed()
        {

        }

        protected override void AddBoosterBit()
        {

        }

        #region MegaMazels Template M2 Overrides
        protected override void AddRewardAudio(ReviewState reviewState, AudioSequence sequence)
        {
            IAudio audio = null;

            switch (reviewState)
            {
                case ReviewState.OneCorrect:
                case ReviewState.TwoCorrectOutOfFourTries:
                    
                    break;
                case ReviewState.OneCorrectOneIncorrect:
                    
                    break;
                case ReviewState.OneCorrectOneNotCompleted:
                    
                    break;

            }

            if (audio != null)
            {
                sequence.Audios.Add(audio);
            }
        }

        protected override void AddCorrectAudio(ReviewState reviewState, AudioSequence sequence)
        {
            IAudio audio = null;

            // OneCorrect, TwoCorrectOutOfFourTries and OneCorrectOneNotCompleted add instruct13;
            // other review states add nothing.
            switch (reviewState)
            {
                case ReviewState.OneCorrect:
                case ReviewState.TwoCorrectOutOfFourTries:
                case ReviewState.OneCorrectOneNotCompleted:
                case ReviewState.TwoCorrect: // < Not possible, but needs to be here to stop warnings
                    audio = InitializeAudio("instruct13", DetermineAudioType(), AudioRequirement.Mandatory);
                    break;
            }

            if (audio != null)
            {
                sequence.Audios.Add(audio);
            }
        }

        protected override void AddIncorrectAudio(ReviewState reviewState, AudioSequence sequence)
        {
            IAudio audio = null;

            // OneCorrectOneIncorrect, TwoIncorrect and OneCorrectOneNotCompleted add instruct10,
            // so OneCorrectOneNotCompleted gets both the correct and the incorrect prompt.
            switch (reviewState)
            {
                case ReviewState.OneCorrectOneIncorrect:
                case ReviewState.TwoIncorrect:
                case ReviewState.OneCorrectOneNotCompleted:
                case ReviewState.TwoCorrect:  // < Not possible, but needs to be here to stop warnings
                    audio = InitializeAudio("instruct10", DetermineAudioType(), AudioRequirement.Mandatory);
                    break;
            }

            if (audio != null)
            {
                sequence.Audios.Add(audio);
            }
        }
        #endregion

        protected override void InitializeLevelUpAudio()
        {

        }

        protected override void InitializeReadWordAudio()
        {
            // Loaded here and played from the second word on by State2_SpanishBlending.
            _readWordAudio= InitializeAudio("instruct12", DetermineAudioType(), AudioRequirement.Mandatory);
        }

        protected override void SetUpMazelsForTutorial()
        {
        }

        protected override void InitializeIntroAudios()
        {
            // we have two different sounds for the initial instructions
            if (RequiresTutorial && _activityUsesTutorial)
            {
                // instruct1a is used while RequiresTutorial holds, which means the first word with
                // TimesThrough below 3; otherwise instruct1.
                _instruct1 = InitializeAudio("instruct1a", DetermineAudioType(), AudioRequirement.Mandatory);
            }
            else
            {
                _instruct1 = InitializeAudio("instruct1", DetermineAudioType(), AudioRequirement.Mandatory);
            }

            // The name comes from the inherited _generalInstructAudioName; State2_SpanishBlending
            // later replaces its start and stop handlers.
            _generalInstructAudio = InitializeAudio(_generalInstructAudioName, DetermineAudioType(), AudioRequirement.Mandatory);
        }

        protected override void InitializeTutorialInstruct(string tutorialInstructAudioName)
        {
            _tutorialInstructAudio = InitializeAudio(tutorialInstructAudioName, DetermineAudioType(), AudioRequirement.Mandatory);
        }

        protected override void InitializeInstruct19()
        {
            _instruct19 = InitializeAudio("instruct19", DetermineAudioType(), AudioRequirement.Mandatory);
        }

        protected override AudioSequence GetFirstAudioSequenceIncorrect()
        {
            _instruct15 = InitializeAudio("Instruct15", DetermineAudioType(), AudioRequirement.Mandatory);

            // The stretched word file is chosen by word position, so _wordCounter 2 loads
            // "Word2_Stretch", always as long TTS.
            _wordStretch = InitializeAudio(string.Format("Word{0}_Stretch", _wordCounter), AudioType.LongTTS, AudioRequirement.Mandatory);
            // The word stays highlighted while the stretched audio plays.
            _wordStretch.Started += (sender, args) => _word.HighlightAllText();
            _wordStretch.Stopped += (sender, args) => _word.UnHighlightAllText();

            // instruct15 is followed by the stretched word in the returned sequence.
            return InitializeAudioSequence(_instruct15, _wordStretch);
        }

        private void Instruct3COnStopped(object sender, AudioEventArgs e)
        {
            _target.StopFlashing();
        }

        private void Instruct3COnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Sets the white fill before flashing so the target flashes with that effect during
            // instruct2c.
            _target.HighlightEffect = _whiteFillEffect;
            _target.StartFlashing();
        }

        private void Instruct3AOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _word.StartFlashing();
        }

        private void Instruct3AOnStopped(object sender, AudioEventArgs e)
        {
            _word.StopFlashing();
        }

        /// <summary>
        /// Created in SpanishReadyState and started at its interaction 2.
        /// </summary>
        private IActivityTimer _unhighlightTimer;

    }
}
