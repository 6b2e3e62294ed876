/*
 * Runs a multiple-choice word activity on top of the MegaMazels base class. The data provider
 * supplies target words with three distractors, plus robot names, and each overridden state method
 * is stepped through by StateManager.Interaction to play audio, gray out a wrong pick, highlight
 * syllables and re-enable input. A question counts as correct only when choice zero is picked on
 * the first try. The per-skill tally created in the constructor is handed on when activity data is
 * saved.
 */
namespace SelvoVel.MultiDecoder
{
    using System;
    using System.Collections.Generic;
    using SelvoVel.MegaMazels;
    using QuaviTix;
    using ValneRex;
    using ValneRex.Attributes;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Factory;
    using ValneRex.Framework;
    using ValneRex.Media;
    using ValneRex.Sprites;

    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Public)]
    [ProductFeature(Product.LanvaniaProgressions)]
    public class MultiDecoder : MegaMazels
    {
        /// <summary>
        /// Holds a single entry keyed by _skillName; ScoreQuestionPercentage reads that key back,
        /// so the entry must exist before any question is scored.
        /// </summary>
        private readonly Dictionary<string, ActivityPercentageData> _percentageData;
        private string _skillName;
        private IGraphic[] _xOutGraphicArray;
        private IGraphic _xOutGraphic;
        private readonly IParticleSystem _correctSparks;

        protected override void InitializeData()
        {
            var dataProvider = new MultiDecoderDataProvider(DynamicDataProvider);

            _data = dataProvider.GetWordsForDataSet(DataSet);
            _mazelNames = dataProvider.RobotNames;
            _skillName = dataProvider.SkillName;
        }

        /// <summary>
        /// Screen position for the correct-answer sparks. As a field initializer it is set before
        /// the constructor body applies it to the particle system.
        /// </summary>
        Point _sparksPoint = new Point(494, 310);

        /// <summary>
        ///     Lanvania Progressions M05S16A01 Multi Decoder
        /// </summary>
        /// <param name="dependencies"> The dependencies. </param>
        /// <param name="progressDotsFactory"> The progress Dots Factory. </param>
        public MultiDecoder(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory)
            : base(dependencies, progressDotsFactory)
        {
            // Four choices per question, matching the four words each data row carries: the target
            // and its three distractors.
            _numMazelOptions = 4;

            _percentageData = new Dictionary<string, ActivityPercentageData>();
            // Needs _skillName and _data to be set already when this runs. NumPossible is the word
            // count, so ten words start at 0 correct of 10 possible.
            _percentageData.Add(_skillName, new ActivityPercentageData {NumCorrect = 0, NumPossible = Convert.ToInt16(_data.Length)});

            #region Settings

            _playIntroInstruction = false;
            _highlightSllyablesAtBeginning = false;
            _activityUsesTutorial = false;
            _activityUsesTranslation = false;
            _highlightSllyablesOnIncorrect = true;

            // On a wrong answer, syllable highlighting runs in State33, starting from interaction
            // 2, with a time value of 1500.
            _highlightSllyableState = StateNames.State33_IncorrectHighlightSyllable;
            _highlightSllyableInteraction = 2;
            _highlightSllyableTime = 1500;

            _choicePixelBuffer = 130;
            _choiceYPixelStart = 35;

            _letsGoAudioName = "letsGo";
            _generalInstructAudioName = "instruct2";
            _correctAnswerAudioName = "instruct3";
            _readWordAudioName = "instruct1";

            #endregion

            // The sparks are built once here and played by CorrectEffect on each correct pick.
            // ZIndex 150 draws them over sprites with a lower index.
            _correctSparks = InitializeParticleSystem("RobotSparks");
            _correctSparks.ZIndex = 150;
            _correctSparks.Location = _sparksPoint;
            _correctSparks.Visible = true;

        }



        /// <summary>
        /// Each call handles one step: count the miss, then gray, hide and move the pick home, then
        /// play the incorrect sound with Instruct4, then Instruct6, then jump to syllable
        /// highlighting. Step 5 restores the last instruction and input, and any later step
        /// repeats.
        /// </summary>
        public override void State6_1stIncorrect()
        {
            IAudio audio;
            switch (StateManager.Interaction)
            {
                case 0:
                    _overallIncorrectCount++;
                    break;
                case 1:
                    _selectedMazel.DisableAndGray();

                    hideMazel();

                    // The move back to StartLocation goes to WaitFor, as does the audio in the
                    // following steps.
                    StateManager.WaitFor(_selectedMazel.MoveTo(_selectedMazel.StartLocation));
                    break;
                case 2:
                    audio = InitializeAudio("incorrect_sfx", AudioType.Effect, AudioRequirement.Required);
                    var instruct4 = InitializeAudio("Instruct4", AudioType.Letter, AudioRequirement.Required);
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(audio, instruct4)));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudio("Instruct6", AudioType.Letter, AudioRequirement.Required)));
                    break;
                case 4:
                    StateManager.GoToState(StateNames.State33_IncorrectHighlightSyllable);
                    break;
                case 5:
                    _target.Unhighlight();
                    AudioManager.SetLastInstruction(_generalInstructAudio);
                    EnableUserInput();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Unhighlights the target and hands over to State32 to highlight the syllables. Once
        /// control is back here, it clears the word's highlighting and then enables input.
        /// </summary>
        public override void State33_IncorrectHighlightSyllable()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _target.Unhighlight();
                    AudioManager.SetLastInstruction(_generalInstructAudio);
                    break;
                case 1:
                    StateManager.GoToState(StateNames.State32_CorrectHighlightSyllables);
                    break;
                case 2:
                    // While syllables remain, control goes back to State32. UnHighlightAllText
                    // still runs in this same call either way.
                    if (_syllableIndex < _syllables.Length)
                    {
                        StateManager.GoToState(StateNames.State32_CorrectHighlightSyllables);
                    }
                    _word.UnHighlightAllText();
                    
                    break;
                case 3:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// There is no review here: the first interaction moves straight to State13_Finish.
        /// </summary>
        public override void State8_ReviewWords()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.GoToState(StateNames.State13_Finish);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected override void SaveActivityData()
        {
            SetPercentageScoresData(_percentageData);
        }

        protected override void ScoreQuestionPercentage()
        {
            var activityPercentageData = _percentageData[_skillName];
            var selectedIndex = _mazelChoices.IndexOf(_selectedMazel);
            // Only index 0 on the first try earns credit. For example, picking index 0 after one
            // miss records AttemptNumber 2 with no credit, and picking index 2 first records
            // Response 2 with no credit.
            if (selectedIndex == 0 && _incorrectCount == 0)
                activityPercentageData.NumCorrect += 1;

            var activityQuestionInfo = new ActivityQuestionInfo()
            {
                Response = Convert.ToInt16(selectedIndex),
                AttemptNumber = Convert.ToInt16(_incorrectCount + 1),
                QuestionNumber = Convert.ToInt16(_wordCounter)
            };

            activityPercentageData.Responses.Add(activityQuestionInfo);
        }

        protected override AudioSequence GetSecondAudioSequenceIncorrect()
        {
            var audio = InitializeAudio("incorrect_sfx", AudioType.Effect, AudioRequirement.Required);
            return InitializeAudioSequence(audio, _instruct7);
        }

        protected override AudioSequence GetCorrectAudioSequence()
        {
            var audio = InitializeAudio("correct_sfx", AudioType.Effect, AudioRequirement.Required);
            // Plays the correct sound, then _instruct5, then the audio of choice 0, the same
            // choice ScoreQuestionPercentage treats as right.
            return InitializeAudioSequence(audio, _instruct5, _mazelChoices[0].Audio);
        }


        protected override void CorrectEffect()
        {
            _correctSparks.Play();
        }
        /// <summary>
        /// Hides only the normal button and the shadow of the given mazel, or of the selected one
        /// when none is passed. Its other graphics are left as they are.
        /// </summary>
        protected override void hideMazel(Mazel mazel = null)
        {
            if (mazel == null)
                mazel = _selectedMazel;

            mazel.ButtonNormal.Visible = false;
            mazel.Shadow.Visible = false;
        }
    }
}
