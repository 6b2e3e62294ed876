/*
 * Adapts the letter-blackout activity it inherits from AlphabetBlackout by overriding that class's
 * setup hooks and replacing three of its states. The constructor queues media from the
 * AlphabetBlackout set. Init swaps in dataset data from SilabasPracticaDataProvider and sets its
 * own tile and timing limits. The audio and graphic hooks build media names from each target
 * string. NextLetter and Blackout handle only the interactions they change and pass every other
 * one to the inherited State2 and State5. Blackout ends by jumping to EspanolActivityComplete,
 * which records mastery per target before calling ActivityComplete.
 */
using SelvoVel.AlphabetBlackout;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.SilabasPractica
{

    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Production)]
    public class SilabasPractica : AlphabetBlackout.AlphabetBlackout
    {
        /// <summary>
        /// The AlphabetBlackout states that this activity replaces, and its own last state.
        /// </summary>
        protected enum States
        {
            /// <summary>
            /// These numbers are what the State attributes below register. The default cases of
            /// NextLetter and Blackout call the inherited State2 and State5, which match the values
            /// 2 and 5.
            /// </summary>
            NextLetter = 2,
            Blackout = 5,
            EspanolActivityComplete = 7
        }

        /// <summary>
        /// The interactions of NextLetter that replace AlphabetBlackout's letter-case prompt and
        /// letter instruction; the others are AlphabetBlackout's own.
        /// </summary>
        protected enum NextLetterStates
        {
            /// <summary>
            /// Only interactions 3 and 4 are handled in NextLetter; every other interaction number
            /// falls to the default case and the inherited State2.
            /// </summary>
            ChooseNewLetter = 3,
            PlayInstructions = 4
        }

        public SilabasPractica(ActivityDependencies dependencies)
            : base(dependencies)
        {

            // The state manager waits on adding the media of the AlphabetBlackout set before the
            // activity goes on.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("AlphabetBlackout", true));
        }

        protected override void Init()
        {

            // The dataset comes from SilabasPracticaDataProvider, which returns the same
            // AlphabetBlackoutData type, filled with a ColorPattern and a TargetAndDistractors
            // map.
            _datasetData = new SilabasPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            // MaxNumLettersOnScreen is also the initial capacity in GetAlphabetDatasetGraphics.
            // The starting show time of 3300 lies between the 2600 floor and the 5300 ceiling set
            // below.
            MaxNumLettersOnScreen = 4;
            _showTargetTime = 3300;
            MinShowTargetTime = 2600;
            MaxShowTargetTime = 5300;
            IsSpanishActivity = true;
        }

        /// <summary>
        /// Loads the intro video and the instruction and sound-effect audios by name; on a first
        /// pass, GetTargetAudio puts _instructClick before the target audio.
        /// </summary>
        protected override void InitializeIntroAudios()
        {
            _introVideo = InitializeVideo("intro", null, true);
            _instructHowFast = InitializeAudio("instructIntro", AudioType.Instruct);
            _instructClickLetter = InitializeAudio("instructClickLetter", AudioType.Instruct);
            _correctSfx = InitializeAudio("correctSfx", AudioType.Sound);
            _incorrectSfx = InitializeAudio("incorrectSfx", AudioType.Sound);
            _instructClick = InitializeAudio("instructClick", AudioType.Instruct);
        }

        /// <summary>
        /// These are empty overrides, so no title audio is played and no booster bits are added.
        /// </summary>
        protected override void PlayTitleAudio() { }

        protected override void AddBoosterBit(BoosterBitColor color) { }

        protected override void SetUpSkillShuffler()
        {
            // path choice based on dataset number
            if (DataSet < 7)
            {
                // Any DataSet below 7 gives the arguments (2, 3) and any from 7 up gives (4, 4);
                // for example, DataSet 6 gives (2, 3) and DataSet 7 gives (4, 4).
                _skillShuffler = new SkillShuffler(RandomFactory, _targets, 2, 3);
            }
            else
            {
                _skillShuffler = new SkillShuffler(RandomFactory, _targets, 4, 4);
            }
        }

        /// <summary>
        /// The target audio is loaded by the name target + "_audio". On the first time through,
        /// _instructClick plays before it: for target "pa", the first pass gives [instructClick,
        /// pa_audio] and later passes give just [pa_audio].
        /// </summary>
        protected override AudioSequence GetTargetAudio(string target, bool firstTimeThrough = false)
        {
            IAudio[] audio;

            if (!firstTimeThrough)
            {
                audio = new IAudio[] { InitializeAudio(target + "_audio", AudioType.Target) };
            }
            else
            {
                audio = new[] { _instructClick, InitializeAudio(target + "_audio", AudioType.Target) };
            }
            return InitializeAudioSequence(audio);
        }

        /// <summary>
        /// Flattens every list in _targetAndDistractors into one map from each letter to "tile_" +
        /// letter, skipping letters already added. Only the value lists are read, so a key gets a
        /// tile only if it also appears in some list. Example: {a: [a, b], c: [b, c]} gives a, b
        /// and c once each. MaxNumLettersOnScreen is only the starting capacity, and the map grows
        /// past it.
        /// </summary>
        protected override Dictionary<string, string> GetAlphabetDatasetGraphics()
        {
            var targetAndDistractorGraphics = new Dictionary<string, string>(MaxNumLettersOnScreen);
            foreach (var kvp in _targetAndDistractors)
            {
                foreach (var letter in kvp.Value)
                {
                    if (!targetAndDistractorGraphics.ContainsKey(letter))
                    {
                        targetAndDistractorGraphics.Add(letter, "tile_" + letter);
                    }
                }
            }
            return targetAndDistractorGraphics;
        }

        /// <summary>
        /// The letter instruction is the next target's own "_audio" clip, which the
        /// PlayInstructions interaction of NextLetter later plays.
        /// </summary>
        protected override void InitializeTargetLetterAudios()
        {
            _instructLetter = InitializeAudio(_nextTarget + "_audio", AudioType.Target);
        }

        [State((int)States.NextLetter)]
        public void NextLetter()
        {
            switch (StateManager.Interaction)
            {
                case (int)NextLetterStates.ChooseNewLetter:
                    // The delay is registered for the state manager to wait on, while the board's
                    // targets and distractors are enabled at once.
                    StateManager.WaitFor(Delay(200, true));
                    _gameBoard.EnableTargetsAndDistractors();
                    break;
                case (int)NextLetterStates.PlayInstructions:
                    // Plays the target audio, records it as the last instruction and opens user
                    // input with the value 15000.
                    AudioManager.Play(_instructLetter);
                    _lastInstruction = new AudioSequence(_instructLetter);
                    AudioManager.SetLastInstruction(_lastInstruction);
                    EnableUserInput(15000);
                    break;
                default:
                    State2();
                    break;
            }
        }
[State((int)States.Blackout)]
        public void Blackout()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Stops the clock only if it is running, then loads the blackout instruction,
                    // the title background and the end video that interactions 1 to 4 use.
                    if (_clock.IsRunning)
                    {
                        _clock.Stop();
                    }
                    _instructBlackout = InitializeAudio("instructBlackout", AudioType.Instruct);
                    _titleScreen = InitializeGraphic("bg_titleScreen");
                    _endBlackout = InitializeVideo("endBlackout", null, true);
                    break;
                case 1:
                    // Both graphics are placed at the origin before the end video plays, and the
                    // 800 delay then holds the state until it passes.
                    _titleScreen.Location = new QuaviTix.Point(0, 0);
                    _endBlackout.Location = new QuaviTix.Point(0, 0);
                    _endBlackout.Play();
                    StateManager.WaitFor(Delay(800, true));
                    break;
                case 2:
                    // Waits until the blackout instruction finishes.
                    StateManager.WaitFor(AudioManager.Play(_instructBlackout));
                    break;
                case 3:
                    // The clock stays highlighted through the 700 delay and is unhighlighted in
                    // interaction 4.
                    _clock.Highlight();
                    StateManager.WaitFor(Delay(700, true));
                    break;
                case 4:
                    // The end video is disposed here, and then control goes to
                    // EspanolActivityComplete instead of the inherited flow.
                    _endBlackout.Dispose();
                    _clock.Unhighlight();
                    StateManager.GoToState((int)States.EspanolActivityComplete);
                    break;
                default:
                    // Only interactions past 4 reach the inherited State5, since interaction 4
                    // leaves the state.
                    State5();
                    break;
            }
        }

        [State((int)States.EspanolActivityComplete)]
        public void EspanolActivityComplete()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Builds one mastery flag per target under the key "esp_phonics_syllablerec_"
                    // + target, set to true when the shuffler lists the target as mastered. For
                    // targets [pa, ma] with only pa mastered, the result is {..._pa: true, ..._ma:
                    // false}. A target repeated in _targets makes Dictionary.Add throw.
                    _instructLetsGo = InitializeAudio("instructLetsGo", AudioType.Target);

                    // Update ScoresData
                    var masteryScoresData = new Dictionary<string, bool>();
                    foreach (var target in _targets)
                    {
                        if (_skillShuffler.GetMasteredSkills().Contains(target))
                        {
                            masteryScoresData.Add("esp_phonics_syllablerec_" + target, true);
                        }
                        else
                        {
                            masteryScoresData.Add("esp_phonics_syllablerec_" + target, false);
                        }
                    }
                    SetMasteryScoresData(masteryScoresData);
                    break;
                default:
                    // Once the scores are set, any later interaction ends the activity.
                    ActivityComplete();
                    break;
            }
        }
    }
}
