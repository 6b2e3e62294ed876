/*
 * A Spanish-language version of a letter shapes and sounds activity. It subclasses the base
 * activity, overrides its timing and feedback constants, and replaces the handlers for states 1,
 * 2, 3, 4 and 31. Chosen interaction numbers run extra steps here, and every other interaction
 * falls through to the base Initialize, IntroduceLetter, TraceLetter, SelectFirstLetterOfWord or
 * Correct. InitializeMedia builds the Spanish audio sequences and graphics before the common
 * media, and each download is registered with StateManager.WaitFor. Data sets 49–52 add an intro
 * video, a "_HAndQ" suffix on narration names and paragraph-type reward audio, and 51 and 52 also
 * use a "letter_q" clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using ValneRex;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Event;
using SelvoVel.LetterShapesAndSounds;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Attributes;
using ValneRex.Enum;

using QuaviTix.Effects;

namespace SelvoVel.LasLetrasYSusSonidos
{
    [ProductFeature(Product.ElTiempoEspanol)]
    [ActivityVisibility(ReleaseLevel.CPR, ReleaseVisibility.Hidden)]
    public class LasLetrasYSusSonidos : LetterShapesAndSounds.LetterShapesAndSounds
    {
        /// <summary>
        /// Used as the Delay length in state 1, interaction 15, after the learner is asked to say
        /// the letter.
        /// </summary>
        protected override int LETTER_SOUND_TIMER_DELAY { get { return 2000; } }
        protected override int LETTER_DRAWING_TOLERANCE { get { return 80; } }
        /// <summary>
        /// Checked against CorrectClicks in state 31, interaction 1: with a minimum of 1, the
        /// letter sequence plays on any counted correct click.
        /// </summary>
        protected override int CORRECT_FEEDBACK_MINIMUM { get { return 1; } }
        /// <summary>
        /// Checked against _correctClicks in state 31, interaction 3: the LLYSS_11 prompt plays
        /// only while that count is below 2, so a count of 1 plays it and a count of 2 does not.
        /// </summary>
        protected override int CORRECT_FEEDBACK_MAXIMUM { get { return 2; } }

        /// <summary>
        /// Shown and faded in over the regular background in state 2, interaction 1, before the
        /// letter is introduced.
        /// </summary>
        protected IGraphic _tracingBackground;
        /// <summary>
        /// Highlight attached to the first letter of the word in state 4; for data sets 16 and 23
        /// it is tinted first.
        /// </summary>
        protected IGraphic _gFirstLetterHi;
        /// <summary>
        /// Played only on the first tracing pass (state 3, interaction 2, when _timesTraced is 0).
        /// </summary>
        protected AudioSequence _tracingIntroduction;
        protected AudioSequence _aLSAS_9;
        /// <summary>
        /// Holds the four "congrats" sequences; GetRandomReward indexes into it with a bound of 4,
        /// so the two counts must change together.
        /// </summary>
        protected List<AudioSequence> _aRewardPossibilities;

        protected IGraphic _gLetterHi;
        protected IGraphic _gButtonYellow;

        /// <summary>
        /// Created only for data sets 49–52; every use is behind the same data set check, so for
        /// other sets it stays null.
        /// </summary>
        private IVideo _introVideo;
        /// <summary>
        /// Suffix appended to several narration names; it is "" unless state 1, interaction 0 sets
        /// it to "_HAndQ". That happens before InitializeMedia, so names like "LLYSS_8" become
        /// "LLYSS_8_HAndQ" for data sets 49–52.
        /// </summary>
        private string HandQInstructions;
        /// <summary>
        /// Data sets whose first-letter highlight gets an AliceBlue tint in state 4, interaction 4.
        /// </summary>
        private readonly List<int> _alternativeHighlightDatasets;
        private readonly char[] _vowelsLetters;

        /// <summary>
        /// Lowercases the target letter and tests only its first character against the five plain
        /// vowels in _vowelsLetters. For example, "E" becomes "e" and counts as a vowel. An empty
        /// target letter makes letter[0] throw IndexOutOfRangeException.
        /// </summary>
        private bool IsVowel
        {
            get
            {
                string letter = _targetLetter.ToLower();
                return _vowelsLetters.Contains(letter[0]);
            }
        }

        public LasLetrasYSusSonidos(ActivityDependencies dependencies)
            : base(dependencies)
        {
            HandQInstructions = "";
           _alternativeHighlightDatasets = new List<int> { 16, 23 };
            _vowelsLetters = new[] { 'a', 'e', 'i', 'o', 'u' };
            // Makes the activity wait until the media of the "LetterShapesAndSounds" set have been
            // added, so names from that set can be initialized here.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("LetterShapesAndSounds"));
        }

        [State(1)]
        public void EspanolInitialize()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Only data sets 49–52 load the intro video and switch the narration suffix,
                    // and this must happen before InitializeMedia reads HandQInstructions.
                    if (DataSet == 49 || DataSet == 50 || DataSet == 51 || DataSet == 52)
                    {
                        _introVideo = InitializeVideo("_introVideo");
                        HandQInstructions = "_HAndQ";
                    }

                    InitializeMedia();
                    break;

                case 1:
                    if (DataSet == 49 || DataSet == 50 || DataSet == 51 || DataSet == 52)
                    {
                        _introVideo.Location = Point.Origin;
                        _introVideo.ZIndex = 1000;
                        _introVideo.Visible = true;

                        // _gLetter is pointed at the regular letter before ConfigureMedia so
                        // configuration applies to it. It is then hidden, and the jump to state 2
                        // skips all remaining state 1 interactions for these data sets.
                        _gLetter = _gRegularLetter;
                        
                        ConfigureMedia();
                        _gLetter.Visible = false;
                        StateManager.GoToState(2);
                    }
                    else
                    {
                        ConfigureMedia();
                        // For data sets that are neither capital nor LasLetras2, interactions 2–9
                        // are skipped and never reach the base Initialize through default.
                        if (!_isCapitalDataSet && !_isLasLetras2)
                            StateManager.GoToInteraction(10);
                    }
                    break;

                // Interactions 13–15 play the LLYSS_4 prompt, then the say-the-letter sequence,
                // then wait LETTER_SOUND_TIMER_DELAY; interaction 16 jumps to 20, skipping 17–19.
                case 13:
                    StateManager.WaitFor(AudioManager.Play(_aLSAS_5));
                    break;   
                     
                case 14:
                    StateManager.WaitFor(AudioManager.Play(_aSayLetter));
                    break;

                case 15:
                    StateManager.WaitFor(Delay(LETTER_SOUND_TIMER_DELAY));
                    break;

                case 16:
                    StateManager.GoToInteraction(20);
                    break;

                case 20:
                    // Puts the letter one layer above _gBackground5, which was loaded from the
                    // tracing background image.
                    _gLetter.ZIndex = _gBackground5.ZIndex + 1;

                    _gLetter.HighlightSprite = _gLetterHi;
                    _gLetterHi.ChangeParentTo(_gLetter);
                    // After reparenting, the location is relative to the letter: its center minus
                    // the highlight's center. If RelativeCenter is half the size, a 200×200 letter
                    // (100,100) and a 220×220 highlight (110,110) give (-10,-10), which centers
                    // the highlight.
                    _gLetterHi.Location = _gLetter.ScreenRect.RelativeCenter - _gLetterHi.ScreenRect.RelativeCenter;
                    Initialize();
                    break;

                default:
                    Initialize();
                    break;
            }
        }
		
		[State(2)]
        public void EspanolIntroduceLetter()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The letter is disabled for the whole intro, and the state only waits on the
                    // video for data sets 49–52.
                    _gLetter.Disable();
                    if (DataSet == 49 || DataSet == 50 || DataSet == 51 || DataSet == 52)
                    {
                        StateManager.WaitFor(_introVideo.Play());
                    }
                    break;

                case 1:
                    if (DataSet == 49 || DataSet == 50 || DataSet == 51 || DataSet == 52)
                    {
                        // The video has finished by this interaction, so it is disposed here; it
                        // is not used after state 2.
                        _introVideo.Dispose();
                    }

                    _tracingBackground.Location = Point.Origin;
                    _tracingBackground.Visible = true;
                    // Opacity is set to 0 before FadeIn so the tracing background starts invisible
                    // while the old background fades out, and the interaction waits on both 500
                    // fades.
                    _tracingBackground.Opacity = 0;

                    StateManager.WaitFor(_gBackground.FadeOut(500f));
                    StateManager.WaitFor(_tracingBackground.FadeIn(500f));
                    break;

                default:
                    IntroduceLetter();
                    break;
            }
        }

        [State(3)]
        public void EspanolTraceLetter()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Tracing media are set up at the start of every pass, because interaction 12
                    // can restart tracing through OnPlayAgainButton.
                    InitializeCommonTracingMedia();
                    break;

                case 2:
                    // The introduction plays only before the first trace; the second pass skips
                    // it.
                    if (_timesTraced == 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_tracingIntroduction));
                    }
                    break;

                case 6:
                    // The first pass gets the LLYSS_9 instruction and the second gets LLYSS_10;
                    // for data sets 51 and 52 each is followed by the letter name or sound.
                    if (_timesTraced == 0)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_aLSAS_9));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_aLSAS_10));
                    }
                    break;
                
                case 12:
                    // Counts finished traces. From 0 it becomes 1 and OnPlayAgainButton restarts
                    // tracing; from 1 it becomes 2 and the activity moves to state 4, so the
                    // letter is traced exactly twice.
                    _timesTraced++;

                    if (_timesTraced == 1)
                    {
                        OnPlayAgainButton();
                    }
                    else
                    {
                        StateManager.GoToState(4);
                    }
                    break;

                default:
                    TraceLetter();
                    break;

            }
        }
		
		protected override void ActivityTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            // Repeats the letter sound on each timer tick, but only when no audio is playing, so
            // it never cuts into other narration.
            if (AudioManager.IsFinished) AudioManager.Play(_aLetterSound);
        }

        [State(4)]
        public void EspanolSelectFirstLetterOfWord()
        {
            switch (StateManager.Interaction)
            {
                // Interactions 1 and 5 do nothing here, which keeps the base
                // SelectFirstLetterOfWord from handling them.
                case 1:
                    break;

                case 4:
                    // The large letter is hidden and the first-letter highlight is attached and
                    // centered, as in state 1, before the base logic runs for this interaction.
                    _gLargeLetter4.Visible = false;
                    if (_alternativeHighlightDatasets.Contains(DataSet))
                        _gFirstLetterHi.Effect = new TintEffect {TintColor = Colors.AliceBlue};

                    _gFirstLetter4.HighlightSprite = _gFirstLetterHi;
                    _gFirstLetterHi.ChangeParentTo(_gFirstLetter4);
                    _gFirstLetterHi.Location = _gFirstLetter4.ScreenRect.RelativeCenter - _gFirstLetterHi.ScreenRect.RelativeCenter;

                    SelectFirstLetterOfWord();

                    break;

                case 5:
                    break;

                default:
                    SelectFirstLetterOfWord();
                    break;
            }
        }

        [State(31)]
        public void EspanolCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A new reward is drawn on each entry to the correct state, so repeated
                    // correct answers can hear different congrats clips.
                    _aReward = GetRandomReward();
                    Correct();
                    break;

                case 1:
                    // The yellow circle is parented to the clicked button at (0,0), so it sits at
                    // the button's own origin and moves with it.
                    _gButtonYellow.ChangeParentTo(_gClickedButton);
                    _gButtonYellow.Location = new Point(0, 0);
                    _gButtonYellow.Visible = true;

                    if (CorrectClicks >= CORRECT_FEEDBACK_MINIMUM)
                    {
                        StateManager.WaitFor(AudioManager.Play(_aCorrectLetterSequence));
                    }
                    break;

                case 3:
                    // The circle is hidden and detached before the base Correct runs, so it is not
                    // left on the button.
                    _gButtonYellow.Visible = false;
                    _gButtonYellow.ChangeParentTo(null);
                    Correct();
                    if (_correctClicks < CORRECT_FEEDBACK_MAXIMUM)
                    {
                        StateManager.WaitFor(AudioManager.Play(_aLSAS_14));
                    }
                    break;

                default:
                    Correct();
                    break;
            }
        }

        /// <summary>
        /// The Spanish media are built before the common media.
        /// </summary>
        protected override void InitializeMedia()
        {
            InitializeSpanishMedia();
            InitializeCommonMedia();
        }

        private void InitializeSpanishMedia()
        {
            _gButtonYellow = InitializeGraphic("yellowCircle");
            InitializeUniqueAudiosAndGraphics();

            // _aCorrectLetterSequence is built at the end of InitializeUniqueAudiosAndGraphics, so
            // its download can only be registered after that call.
            StateManager.WaitFor(_aCorrectLetterSequence.Download());
            _gBackground5 = InitializeGraphic("tracingBackground");
            _tracingBackground = InitializeGraphic("tracingBackground");

            // Audio Reward //
            if (DataSet == 49 || DataSet == 50 || DataSet == 51 || DataSet == 52)
            {
                // Range(1, 4) gives "congrats1" to "congrats4"; data sets 49–52 load them as
                // Paragraph audio and the others use the default type.
                _aRewardPossibilities = Enumerable.Range(1, 4)
                .Select(num => InitializeAudioSequence("congrats" + num, AudioType.Paragraph))
                .ToList();
            }
            else
            {
                _aRewardPossibilities = Enumerable.Range(1, 4)
                .Select(num => InitializeAudioSequence("congrats" + num))
                .ToList();
            }
            
            StateManager.WaitFor(_aRewardPossibilities.Select(audio => audio.Download()).ToArray());
            // A first reward is picked as soon as the four sequences are created, so _aReward is
            // set before any correct answer.
            _aReward = GetRandomReward();
            // End of Audio Reward //

            _gLetterHi = InitializeGraphic("letterHi");
            _gFirstLetterHi = InitializeGraphic("smallLetterHi");

            StateManager.WaitFor(
                _gLetterHi.Download(),
                _gFirstLetterHi.Download()
                );
        }

        /// <summary>
        /// Builds every letter-specific audio sequence. The choice of clips depends on DataSet,
        /// HandQInstructions, _isCapitalDataSet and whether the target letter is a vowel, so those
        /// must be set before this runs.
        /// </summary>
        protected virtual void InitializeUniqueAudiosAndGraphics()
        {
            // 8.mp3 //
            if (DataSet == 49 || DataSet == 50)
            {
                // Data sets 49 and 50 follow the tracing introduction with "letterNameDown"; the
                // others use "letter".
                _tracingIntroduction = new AudioSequence(
                    InitializeAudio("LLYSS_8" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                    InitializeAudio("letterNameDown", AudioType.Paragraph, AudioRequirement.None)
                    );
            }
            else
            {
                _tracingIntroduction = new AudioSequence(
                    InitializeAudio("LLYSS_8" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                    InitializeAudio("letter", AudioType.Paragraph, AudioRequirement.None)
                    );
            }
            /* End 8.mp3 */

            // If LLYSS_16 Exists //
            if (MediaSet.Audios.ContainsKey(new AudioLookup("LLYSS_16", Language.Spanish)))
            {
                // If the Spanish media set holds "LLYSS_16", that clip (without the suffix) sits
                // between the word and the letter sound. Otherwise "LLYSS_7" plus the suffix is
                // used.
                _aLetterSoundAndWord = new AudioSequence(
                    InitializeAudio("word", AudioType.Paragraph, AudioRequirement.None),
                    InitializeAudio("LLYSS_16", AudioType.Narration, AudioRequirement.None),
                    InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None),
                    InitializeAudio("word", AudioType.Paragraph, AudioRequirement.None)
                    );
            }
            else
            {
                _aLetterSoundAndWord = new AudioSequence(
                InitializeAudio("word", AudioType.Paragraph, AudioRequirement.None),
                InitializeAudio("LLYSS_7" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None),
                InitializeAudio("word", AudioType.Paragraph, AudioRequirement.None)
                );
            }
            StateManager.WaitFor(_aLetterSoundAndWord.Download());
            // End of If LLYSS_16 Exists //
            
            _aLetterAndSound = new AudioSequence();
            _aLetterAndSound.Audios.Add(InitializeAudio("letter", AudioType.Paragraph, AudioRequirement.None));

            // For capital data sets "mayuscula" goes between the letter name and its sound. For
            // example, a capital set plays letter, mayuscula, letterSound, and the others play
            // letter, letterSound.
            if (_isCapitalDataSet)
                _aLetterAndSound.Audios.Add(InitializeAudio("mayuscula", AudioType.Paragraph, AudioRequirement.None));

            _aLetterAndSound.Audios.Add(InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None));

            StateManager.WaitFor(_aLetterAndSound.Download());

            _aLetterCapital = InitializeAudioSequence(InitializeAudio("LLYSS_1", AudioType.Narration, AudioRequirement.None),
                InitializeAudio("letter", AudioType.Paragraph, AudioRequirement.None));

            // A vowel gets "vowelSoundsLike" after the letter. A consonant gets "laLetra", the
            // letter name and "suena" instead.
            if (IsVowel)
            {
                _aLetterCapital.Audios.Add(InitializeAudio("vowelSoundsLike", AudioType.Narration, AudioRequirement.None));
            }
            else
            {
                _aLetterCapital.Audios.Add(InitializeAudio("laLetra", AudioType.Narration, AudioRequirement.None));
                _aLetterCapital.Audios.Add(InitializeAudio("letterNameDown", AudioType.Paragraph, AudioRequirement.None));
                _aLetterCapital.Audios.Add(InitializeAudio("suena", AudioType.Narration, AudioRequirement.None));
            }

            _aSayLetterCapital = InitializeAudioSequence(InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None),
                InitializeAudio("LLYSS_5", AudioType.Narration, AudioRequirement.Recommended),
                InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None));

            // Both fields refer to the same sequence, so a change to one is seen through the
            // other.
            _aSayLetter = _aSayLetterCapital;

            _aLSAS_2 = InitializeAudioSequence(InitializeAudio("teAcuerdas", AudioType.Narration, AudioRequirement.Recommended),
                InitializeAudio("letterNameDown", AudioType.Paragraph, AudioRequirement.None),
                InitializeAudio("mayusculaQuestion", AudioType.Narration, AudioRequirement.Recommended));

            _aLSAS_3 = InitializeAudioSequence("LLYSS_2");
                        
            // LLYSS_3.mp3 //
            _aLSAS_4 = InitializeAudioSequence(
                InitializeAudio("laLetra", AudioType.Narration, AudioRequirement.Recommended),
                InitializeAudio("letter", AudioType.Paragraph, AudioRequirement.None),
                InitializeAudio("minuscula", AudioType.Narration, AudioRequirement.Recommended),
                InitializeAudio("LLYSS_3", AudioType.Narration, AudioRequirement.Recommended),
                InitializeAudio("letter", AudioType.Paragraph, AudioRequirement.None),
                InitializeAudio("mayuscula", AudioType.Narration, AudioRequirement.Recommended),
                InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None)
                );

            _aLSAS_5 = InitializeAudioSequence(InitializeAudio("LLYSS_4", AudioType.Narration, AudioRequirement.Recommended)
                );

            var LLYSS_6 = InitializeAudio("LLYSS_6" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended);
            _aLSAS_6 = InitializeAudioSequence(LLYSS_6);

            // Let's trace the big letter. //
            if (DataSet == 51 || DataSet == 52)
            {
                // Data sets 51 and 52 add the letter name after LLYSS_9 and the letter sound after
                // LLYSS_10.
                _aLSAS_9 = new AudioSequence(InitializeAudio("LLYSS_9" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                        InitializeAudio("letterNameDown", AudioType.Paragraph, AudioRequirement.None));
                _aLSAS_10 = new AudioSequence(InitializeAudio("LLYSS_10" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                        InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.Recommended));
            }
            else
            {
                _aLSAS_9 = new AudioSequence(InitializeAudio("LLYSS_9" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended));

                _aLSAS_10 = new AudioSequence(InitializeAudio("LLYSS_10" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended));
            }

            StateManager.WaitFor(_aLSAS_9.Download());
            StateManager.WaitFor(_aLSAS_10.Download());
            // End of Let's trace the big letter. //

            // Para empezar, la letra y el sonido de la letra se pronuncia: 
            _aLSAS_12 = new AudioSequence(
                InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None),
                InitializeAudio("word", AudioType.Paragraph, AudioRequirement.None)
                );
            StateManager.WaitFor(_aLSAS_12.Download());

            if (DataSet == 51 || DataSet == 52)
            {
                // Data sets 51 and 52 end these prompts with "letter_q"; the others end them with
                // "letterSound". _aLSAS_14 and _aLSAS_16 are built the same way.
                _aLSAS_14 = new AudioSequence(InitializeAudio("LLYSS_11" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                        InitializeAudio("letter_q", AudioType.Paragraph, AudioRequirement.None));
                _aLSAS_16 = new AudioSequence(InitializeAudio("LLYSS_11" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                        InitializeAudio("letter_q", AudioType.Paragraph, AudioRequirement.None));
            }
            else
            {
                _aLSAS_14 = new AudioSequence(InitializeAudio("LLYSS_11" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                        InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None));
                _aLSAS_16 = new AudioSequence(InitializeAudio("LLYSS_11" + HandQInstructions, AudioType.Narration, AudioRequirement.Recommended),
                        InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None));
            }
            StateManager.WaitFor(_aLSAS_14.Download());
            StateManager.WaitFor(_aLSAS_16.Download());

            _aLSAS_17 = InitializeAudioSequence("LLYSS_13");
            _aLSAS_18 = InitializeAudioSequence("LLYSS_14");

            _aCorrectLetterSequence = new AudioSequence(
                InitializeAudio("letter", AudioType.Paragraph, AudioRequirement.None)
            );
            // The letter sound (or "letter_q" for 51 and 52) is added only for consonants outside
            // data sets 49 and 50; otherwise the sequence is just the letter name. This vowel test
            // comes from the data provider, not IsVowel, and the cast needs the provider created
            // in GetDataProvider.
            if (!((LasLetrasYSusSonidosDataProvider)_dataProvider).IsLetterVowel(_targetLetter) && DataSet != 49 && DataSet != 50)
            {
                if (DataSet == 51 || DataSet == 52)
                {
                    _aCorrectLetterSequence.Audios.Add(InitializeAudio("letter_q", AudioType.Paragraph, AudioRequirement.None));
                }
                else
                {
                    _aCorrectLetterSequence.Audios.Add(InitializeAudio("letterSound", AudioType.Paragraph, AudioRequirement.None));
                }
            }
        }

        // Audio Reward //
        private AudioSequence GetRandomReward()
        {
            // Index range follows RandomFactory.Next with bound 4, matching the four entries in
            // _aRewardPossibilities.
            return _aRewardPossibilities[RandomFactory.Next(4)];
        }

        protected override void GetDataProvider()
        {
            // Creates the provider that InitializeUniqueAudiosAndGraphics casts to
            // LasLetrasYSusSonidosDataProvider.
            _dataProvider = new LasLetrasYSusSonidosDataProvider(DynamicDataProvider);
        }

        protected override void PrepareIncorrectFeedback()
        {
            IAudio LLYSS_12;

            // Data sets 49–52 load LLYSS_12 as optional Paragraph audio; the others load it as
            // recommended Narration.
            if (DataSet == 49 || DataSet == 50 || DataSet == 51 || DataSet == 52)
            {
                LLYSS_12 = InitializeAudio("LLYSS_12", AudioType.Paragraph, AudioRequirement.None);
            }
            else
            {
                LLYSS_12 = InitializeAudio("LLYSS_12", AudioType.Narration, AudioRequirement.Recommended);
            }

            // The second clip's name comes from the clicked button's "buttonNum" variable; for
            // example, buttonNum 2 gives "distractorLetter2". This needs _gClickedButton to be set
            // before the call.
            _aLSAS_15 = new AudioSequence(
                LLYSS_12,
                InitializeAudio("distractorLetter" + _gClickedButton.Vars["buttonNum"], AudioType.Paragraph, AudioRequirement.None));
            StateManager.WaitFor(_aLSAS_15.Download());
        }
    }
}
