/*
 * Runs a Spanish letter-sound round on top of BuildAMonster, supplying its own clips, loading its
 * dataset through SuperLaboratorioDeLetrasDataProvider and keeping per-letter scores. The firstTry
 * flag carries the round's outcome between audio setups: InitializeState2Audios sets it,
 * InitializeState3And4Audios clears it after a wrong pick, and InitializeState5Audios reads it to
 * decide what to count. Counts build up in _numForScoring and _totalsForScoring, keyed by letter
 * plus "_lettersound", and InitializeState8Audios merges them into _scoring for
 * SetPercentageScoresData. SetUpData must run before the state 5 and 8 audio setups, because it
 * creates those dictionaries.
 */
using System;
using System.Collections.Generic;
using SelvoVel.BuildAMonster;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Static;

namespace SelvoVel.SuperLaboratorioDeLetras
{
    [ProductFeature(Product.Espanol)]
    [ActivitySequenceName("SúperLaboratorioDeLetras")]
    [ActivityVisibility(ReleaseLevel.Everyone, ReleaseVisibility.Preview)]
    public class SuperLaboratorioDeLetras : BuildAMonster.BuildAMonster
    {
        #region Class variables

        /// <summary>
        /// Prefix and suffix wrap a letter into its sound clip name, so "m" becomes
        /// "LS_m_sound_esp"; used for both the clicked letter and the correct letter.
        /// </summary>
        private const string AudioPrefix = "LS_";
        private const string AudioSuffix = "_sound_esp";

        private SuperLaboratorioDeLetrasDatasetData _datasetData;
        /// <summary>
        /// True from the start of each round's state 2 audio setup until a wrong answer reaches
        /// state 3/4; state 5 reads it to score the round.
        /// </summary>
        private bool firstTry;
        private IAudio _placeBodyPart;
        /// <summary>
        /// Per-letter result pairs {first-try correct, total rounds}, filled only in
        /// InitializeState8Audios.
        /// </summary>
        private Dictionary<string, short[]> _scoring;
        /// <summary>
        /// Rounds played per letter key, counted in InitializeState5Audios whether or not the first
        /// try was right.
        /// </summary>
        private Dictionary<string, short> _totalsForScoring;
        /// <summary>
        /// Rounds answered right on the first try, per letter key; a key may be absent if a letter
        /// was never right first time.
        /// </summary>
        private Dictionary<string, short> _numForScoring;

        #endregion

        #region Constructor

        public SuperLaboratorioDeLetras(ActivityDependencies dependencies) : base(dependencies)
        {
            firstTry = false;
            // Registers the BuildAMonster media set so the base activity's assets load alongside
            // this one's.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("BuildAMonster"));
        }

        #endregion

        #region States

        /// <summary>
        /// Feedback after a wrong pick: interaction 0 builds the audio and locks input, 1 plays the
        /// incorrect clip with the clicked letter, 2 flashes the correct holder during instruction
        /// 7, and 3 unlocks input; later interactions repeat.
        /// </summary>
        public override void State4()
        {
            IText correctLetter = null;
            foreach (IText letter in _letterHolders)
            {
                // Exact, case-sensitive match against the holder's "Letter" var; if several
                // holders match, the last one in _letterHolders is kept.
                if ((string)letter.Vars["Letter"] == _data.CorrectLetter)
                {
                    correctLetter = letter;
                }
            }

            switch (StateManager.Interaction)
            {
                case 0:
                    InitializeState3And4Audios();
                    UserInput.Disable();
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    break;
                case 2:
                    correctLetter.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    break;
                case 3:
                    UserInput.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Only interactions 4 and 5 are replaced, with this activity's letter prompt and its input
        /// opening; every other interaction goes to the base State2.
        /// </summary>
        public override void State2()
        {
            switch (StateManager.Interaction)
            {
                case 4:
                    WaitForInstruction(_instruct5);
                    break;
                case 5:
                    EnableUserInput(15000, false);
                    break;
                default:
                    base.State2();
                    break;
            }
        }

        #endregion

        #region Audio

        protected override void InitializeState1Audios()
        {
            _instruct1 = InitializeAudio("ESL_1_esp");
            _instruct2 = InitializeAudio("ESL_2_esp");
            _instruct3 = InitializeAudio("ESL_3_esp");

            _instruct4 = InitializeAudio("ESL_4_esp");
            _placeBodyPart = InitializeAudio("ESL_6_esp");
        }

        protected override void InitializeState2Audios()
        {
            // Resetting here makes each new round start as a first try.
            firstTry = true;
            _lettersAudio = new List<IAudio>();
            // The first returned clip is the letter sound appended to the prompt below, so
            // GetAudios must return at least one entry.
            List<string> lettersAudioString = _data.GetAudios();
            foreach (string letter in lettersAudioString)
            {
                _lettersAudio.Add(InitializeAudio(letter, AudioType.Letter));
            }

            // The digraphs rr, ch and ll are matched case-sensitively and get the SLDL_5 prompt;
            // "h" is matched in any case and gets TDLS_12 with no letter sound after it.
            if (_data.CorrectLetter == "rr" || _data.CorrectLetter == "ch" || _data.CorrectLetter == "ll")
            {
                _instruct5 = InitializeAudioSequence(new[] { InitializeAudio("SLDL_5_esp"), _lettersAudio[0] });
            }
            else if (_data.CorrectLetter.ToLower() == "h")
            {
                _instruct5 = InitializeAudioSequence(new[] { InitializeAudio("TDLS_12_esp") });
            }
            else
            {
                _instruct5 = InitializeAudioSequence(new[] {InitializeAudio("ESL_5_esp"), _lettersAudio[0]});
            }

            _instruct7 = InitializeAudio("ESL_7_esp");
        }

        protected override void InitializeState3And4Audios()
        {
            
            // Reaching this setup means the player picked wrong, so state 5 will count the round
            // only toward the total.
            firstTry = false;
            // _clickedLetter is the wrong letter the player chose, so the feedback names it.
            _instruct6 = InitializeAudioSequence(new[]
                {InitializeAudio("SLDL_incorrect_esp"), InitializeAudio(AudioPrefix + _clickedLetter + AudioSuffix, AudioType.Letter)});
        }

        protected override void InitializeState5Audios()
        {

            _instruct8 = InitializeAudio("ESL_8_esp");

            _letter = InitializeAudio(AudioPrefix + _data.CorrectLetter + AudioSuffix, AudioType.Letter);

            // Stays empty for an unsupported game type, which is logged; the clip name then starts
            // with the part name alone.
            string gameType= "";
            switch (_gameType)
            {
                case GameType.Monster:
                    gameType = "ESL_monster_";
                    break;
                case GameType.Robot:
                    gameType = "ESL_robot_";
                    break;
                default:
                    LoggingManager.Error($"Unsupported GameType: {_gameType} ");
                    break;
            }

            // _timeThrough is 1-based here: on the first pass, index 0 of Instruct9Parts is used,
            // so Robot with part "Arm" gives "ESL_robot_arm_esp".
            _instruct13 = InitializeAudio(gameType + _data.Instruct9Parts[_timeThrough - 1].ToLower() + "_esp");

            // First-try rounds get the correct clip and count in both tallies; otherwise only the
            // total rises. Example: "m" right first time once and after a miss once gives num 1,
            // total 2.
            if (firstTry)
            {
                _congrats = InitializeAudioSequence(new[] { InitializeAudio("SLDL_correct_esp"), _instruct13 });
                // Keys are seeded with 0 because ++ through the indexer needs the key to exist
                // already.
                if (!_numForScoring.ContainsKey(_data.CorrectLetter + "_lettersound"))
                {
                    _numForScoring[_data.CorrectLetter + "_lettersound"] = 0;
                }

                if (!_totalsForScoring.ContainsKey(_data.CorrectLetter + "_lettersound"))
                {
                    _totalsForScoring[_data.CorrectLetter + "_lettersound"] = 0;
                }

                _numForScoring[_data.CorrectLetter + "_lettersound"]++;
                _totalsForScoring[_data.CorrectLetter + "_lettersound"]++;
            }
            else
            {
                _congrats = InitializeAudioSequence(new[] { _instruct13 });
                if (!_totalsForScoring.ContainsKey(_data.CorrectLetter + "_lettersound"))
                {
                    _totalsForScoring[_data.CorrectLetter + "_lettersound"] = 0;
                }

                _totalsForScoring[_data.CorrectLetter + "_lettersound"]++;
            }
        }

        /// <summary>
        /// The first play-through offers another round by flashing the Right button; later
        /// play-throughs flash LetsGo and publish the scores.
        /// </summary>
        protected override void InitializeState8Audios()
        {
            if (_playThrough < 1)
            {
                var playAnotherRound = InitializeAudio("ESL_8_esp");
                _instruct11 = InitializeAudioSequence(new[] {playAnotherRound});
                _instruct11.Started += FlashPlayAgain;
                _instruct11.Stopped += StopFlashingPlayAgain;
                NavBar.EnableButton(NavBarButton.Right, false);
            }
            else
            {
                var letsGo = InitializeAudio("ESL_9_esp");
                _instruct11 = InitializeAudioSequence(new[] {letsGo});
                _instruct11.Started += FlashLetsGo;
                _instruct11.Stopped += StopFlashingLetsGo;
                NavBar.EnableButton(NavBarButton.LetsGo, false);
                // Every letter played gets a score entry; letters never right on a first try get a
                // 0 numerator.
                foreach (var key in _totalsForScoring.Keys)
                {
                    if (!_numForScoring.ContainsKey(key))
                    {
                        _numForScoring[key] = 0;
                    }

                    // Entries are replaced, not added, so repeated calls publish the running
                    // totals, for example {1, 2}.
                    _scoring[key] = new [] {_numForScoring[key] , _totalsForScoring[key]};
                }

                SetPercentageScoresData(_scoring);
            }
        }

        #endregion

        #region PlayAnimation
        /// <summary>
        /// Only the first play-through plays the intro instruction; later ones skip it and move
        /// straight to the next assessment.
        /// </summary>
        protected override void PlayIntro()
        {
            if (_playThrough < 1)
            {
                StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
            }
            else
            {
                _data = BuildAMonsterData.NextAssessment();
            }
        }

        /// <summary>
        /// Played without WaitFor, so the state keeps running while the clip plays.
        /// </summary>
        protected override void PlaceBodyPartAudio()
        {
            AudioManager.PlayInstruction(_placeBodyPart);
        }
        #endregion

        #region Play again

        /// <summary>
        /// Attached to _instruct11 in InitializeState8Audios: Right flashes while the play-again
        /// clip is playing.
        /// </summary>
        private void StopFlashingPlayAgain(object sender, AudioSequenceEventArgs e)
        {
            NavBar.StopFlashing(NavBarButton.Right);
        }

        private void FlashPlayAgain(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            NavBar.StartFlashing(NavBarButton.Right);
        }

        #endregion

        #region lets go crowd

        /// <summary>
        /// Same pairing for the LetsGo button on later play-throughs.
        /// </summary>
        private void StopFlashingLetsGo(object sender, AudioSequenceEventArgs e)
        {
            NavBar.StopFlashing(NavBarButton.LetsGo);
        }

        private void FlashLetsGo(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            NavBar.StartFlashing(NavBarButton.LetsGo);
        }
        #endregion

        #region different ending

        /// <summary>
        /// Empty overrides: this activity places and disposes no final letter.
        /// </summary>
        protected override void DisposeFinalLetter()
        {
        }

        protected override void PlaceFinalLetter()
        {
        }

        #endregion

        #region Background

        /// <summary>
        /// Empty overrides: no top monster background is created or placed.
        /// </summary>
        protected override void InitializeMonsterBackgroundTop()
        {
        }

        protected override void PlaceMonsterBackgroundTop()
        {
        }

        #endregion

        #region Data

        protected override void SetUpData()
        {
            // Fresh score dictionaries, so counts from an earlier SetUpData call are dropped.
            _scoring = new Dictionary<string, short[]>();
            _totalsForScoring = new Dictionary<string, short>();
            _numForScoring = new Dictionary<string, short>();
            _datasetData =  new SuperLaboratorioDeLetrasDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            // The parsed dataset is turned into the current round's letters; later rounds come
            // from NextAssessment.
            _data = BuildAMonsterData.SetUpLetters(_datasetData);
        }


        protected override void SetUpNextLetters()
        {
            _data = BuildAMonsterData.NextAssessment();
        }
        #endregion
    }
}
