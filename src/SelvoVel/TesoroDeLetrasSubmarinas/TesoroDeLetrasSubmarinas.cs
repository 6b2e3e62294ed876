/*
 * Adapts UnderwaterAdventure to Spanish by replacing its clips and choosing prompts by DataSet.
 * Datasets 50 to 52 use the SLDL_5 prompt, 53 and 54 use TS_11 and TS_12, and the rest use TS_1
 * and TS_5. Only for 53 and 54 do the click, incorrect and timeout sequences leave out the target
 * letter's sound. A win plays TS_9 and TS_9b and then the outro video; a loss highlights the gold
 * while TS_6 and TS_6b play. Both end by going to state 5. State1InitializeAudio must set the
 * prompts before InitializeClickAudio builds sequences from them.
 */
using System;
using SelvoVel.UnderwaterAdventure;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.TesoroDeLetrasSubmarinas
{
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.Everyone, ReleaseVisibility.Preview)]
    public class TesoroDeLetrasSubmarinas : UnderwaterAdventure.UnderwaterAdventure
    {
        #region Class variables

        /// <summary>
        /// TS_10, played between the incorrect sound effect and the prompt after a wrong press.
        /// </summary>
        private IAudio _noAudio;
        private IAudio _rewardAudio;
        /// <summary>
        /// Second half of the loss message, played right after the base _lg311.
        /// </summary>
        private IAudio _lg311B;
        /// <summary>
        /// Second half of the win message, played right after _rewardAudio.
        /// </summary>
        private IAudio _lg39B;
        #endregion

        #region Constructor

        public TesoroDeLetrasSubmarinas(ActivityDependencies dependencies) : base(dependencies)
        {
            // Registers the UnderwaterAdventure media set so the base activity's assets load
            // alongside this one's.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("UnderwaterAdventure"));
        }

        #endregion

        #region State Overrides

        /// <summary>
        /// Interaction 0 waits for _vidWait and a one-second delay while loading the win clips, 1
        /// plays them, 2 shows the outro video, and 3 releases it and moves to state 5.
        /// </summary>
        public override void State3PlayerWon()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(_vidWait);
                    StateManager.WaitFor(Delay(1000));
                    // AnyLanguage lets these clips load under a language requirement other than
                    // the default.
                    _rewardAudio = InitializeAudio("TS_9", requirement: AudioRequirement.AnyLanguage);
                    _lg39B = InitializeAudio("TS_9b", requirement: AudioRequirement.AnyLanguage);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_rewardAudio, _lg39B)));
                    break;
                case 2:
                    _outroVid.Location = new Point(0,-7);
                    _outroVid.Resize(800,614);
                    _outroVid.ZIndex = 10;
                    StateManager.WaitFor(_outroVid.Play());
                    break;
                case 3:
                    // The video is disposed and its field cleared only after Play has finished, so
                    // nothing in state 5 refers to it.
                    _outroVid.Dispose();
                    _outroVid = null;
                    StateManager.GoToState(5);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Loss path: the clips are loaded during the first interaction's one-second delay.
        /// </summary>
        public override void State4_PlayerLost()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _lg311 = InitializeAudio("TS_6", requirement: AudioRequirement.AnyLanguage);
                    _lg311B = InitializeAudio("TS_6b", requirement: AudioRequirement.AnyLanguage);
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 1:
                    // The gold stays highlighted for the whole two-part message and is
                    // unhighlighted in the next interaction.
                    _sTreasure.Gold.Highlight(); 
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_lg311, _lg311B)));
                    break;
                case 2:
                    _sTreasure.Gold.Unhighlight();
                    StateManager.GoToState(5);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Audio

        protected override void State1InitializeAudio()
        {
            _lg32 = InitializeAudio("TS_2");
            _lg33 = InitializeAudio("TS_3");
            // 50 to 52 keep TS_1 as the opening but switch the prompt to SLDL_5; any other dataset
            // outside 53 and 54 uses TS_5.
            if (DataSet == 50 || DataSet == 51 || DataSet == 52)
            {
                _lg31 = InitializeAudio("TS_1");
                // _lg310 and _lg39 get the same clip: _lg310 feeds only the bubble click sequence,
                // and _lg39 feeds the click, incorrect and timeout sequences.
                _lg310 = InitializeAudio("SLDL_5");
                _lg39 = InitializeAudio("SLDL_5");
            }
            else if (DataSet == 53 || DataSet == 54)
            {
                _lg31 = InitializeAudio("TS_11");
                _lg310 = InitializeAudio("TS_12");
                _lg39 = InitializeAudio("TS_12");
            }
            else
            {
                _lg31 = InitializeAudio("TS_1");
                _lg310 = InitializeAudio("TS_5");
                _lg39 = InitializeAudio("TS_5");
            }
            _noAudio = InitializeAudio("TS_10");

            // Must come last, because it builds sequences from _lg310 and _lg39 set just above.
            InitializeClickAudio();
        }

        protected override void InitializeClickAudio()
        {
            // For 53 and 54 the prompt plays alone; otherwise the current target's sound is
            // appended, looked up in _letterAudios by _currLetterSet.TargetAudio.
            ClickBubbleAudioSequence = DataSet == 53 || DataSet == 54 ? new AudioSequence(_lg310) : new AudioSequence(_lg310, _letterAudios[_currLetterSet.TargetAudio]);
            ClickAudioSequence = DataSet == 53 || DataSet == 54 ? new AudioSequence(_lg39) : new AudioSequence(_lg39, _letterAudios[_currLetterSet.TargetAudio]);
        }

        protected override void PlayInstructionAudio()
        {
            StateManager.WaitFor(AudioManager.Play(_lg31));
        }

        protected override void State5InitializeAudio()
        {
            // The first pass builds TS_7 then TS_8 as LetsGoAudioSequence, highlighting Right and
            // then LetsGo while each plays; later passes build only _lg313 and leave
            // LetsGoAudioSequence as it was.
            if (_timesThrough == 0)
            {
                //Double audio pieces for midway in state 5 for button highlighting
                _lg37 = InitializeAudio("TS_7", requirement: AudioRequirement.AnyLanguage);
                _lg37.Started += (s, e) => NavBar.Highlight(NavBarButton.Right);
                _lg37.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.Right);

                _letsgo = InitializeAudio("TS_8");
                _letsgo.Started += (s, e) => NavBar.Highlight(NavBarButton.LetsGo);
                _letsgo.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.LetsGo);
                LetsGoAudioSequence = new AudioSequence(_lg37, _letsgo);
            }
            else
            {
                _lg313 = InitializeAudio("TS_8");
                _lg313.Started += (s, e) => NavBar.Highlight(NavBarButton.LetsGo);
                _lg313.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.LetsGo);
            }
        }

        protected override void InitializeBubblePressAudio()
        {
            // A bubble press replays only the current target's letter sound.
            _lg3_9 = new[] {_letterAudios[_currLetterSet.TargetAudio]};
        }

        protected override void InitializeIncorrectPressAudio()
        {
            // Wrong press: sound effect, TS_10 and the prompt, plus the target sound except for
            // datasets 53 and 54.
            IncorrectAudioSequence = DataSet == 53 || DataSet == 54 ? new AudioSequence(_incorrectSfx, _noAudio, _lg39) : new AudioSequence(_incorrectSfx, _noAudio, _lg39, _letterAudios[_currLetterSet.TargetAudio]);
        }

        protected override void LastLetterTimedOut(object sender, ActivityTimerEventArgs e)
        {
            // Replays the prompt without WaitFor, so the timer handler returns at once.
            AudioManager.Play(DataSet == 53 || DataSet == 54 ? new AudioSequence(_lg39) : new AudioSequence(_lg39, _letterAudios[_currLetterSet.TargetAudio]));
        }

        #endregion

    }
}
