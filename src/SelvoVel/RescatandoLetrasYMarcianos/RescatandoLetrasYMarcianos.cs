/*
 * Spanish letter activity built on FreeTheAliens: it reuses that activity's media, loads its own
 * dataset of a target letter, target audio and distractors, and picks narration by dataset number
 * and by score. InitializeDataSet fills the weighted letter pool that OpenDoorAndShowAlien draws
 * from. It also creates instruct4 and the dataset data that InitializeState1Audios needs, so
 * InitializeState1Audios depends on it having run. State1Case4 sets a one-shot flag that
 * AddSpanishAudio clears once it has replayed instruct4 after the tick count passes 21.6.
 * InitializeState3Audios picks the closing line from _tally and ties the free-play button's
 * highlight to the "let's go" audio.
 */
using System.Collections.Generic;
using SelvoVel.FreeTheAliens;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace SelvoVel.RescatandoLetrasYMarcianos
{
    [ActivityVisibilityAttribute(ReleaseLevel.Quantum, ReleaseVisibility.All)]
    [ProductFeature(Product.Spanish)]
    public class RescatandoLetrasYMarcianos : FreeTheAliens.FreeTheAliens
    {
        private Common.DynamicDataPOCOs.RescatandoLetrasYMarcianosDatasetData _datasetData;
        /// <summary>
        /// Set in State1Case4 and cleared by AddSpanishAudio, so instruct4 plays there at most once
        /// per set.
        /// </summary>
        private bool playAudio = false;

        /// <summary>
        /// Cached pool size used as the bound for random letter picks.
        /// </summary>
        private int numLetters;
        private IAudio instruct4;

        public RescatandoLetrasYMarcianos(ActivityDependencies dependencies) : base(dependencies)
        {
            // The state manager is told to wait for the FreeTheAliens media to be added, because
            // the inherited activity needs it.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("FreeTheAliens"));
        }

        protected override void InitializeDataSet()
        {
            _datasetData = new RescatandoLetrasYMarcianosDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _correctLetter = _datasetData.TargetLetter;
            _distractorLetter1 = _datasetData.Distractor1;
            _distractorLetter2 = _datasetData.Distractor2;


            // Only Distractor3 decides the layout. In both layouts the target fills half the pool:
            // four of eight entries, or two of four.
            if (_datasetData.Distractor3 != "")
            {
                _letters = new List<string>
                    {
                        _datasetData.TargetLetter,
                        _datasetData.TargetLetter,
                        _datasetData.TargetLetter,
                        _datasetData.TargetLetter,
                        _datasetData.Distractor1,
                        _datasetData.Distractor2,
                        _datasetData.Distractor3,
                        _datasetData.Distractor4
                    };
            }
            else
            {
                _letters = new List<string>
                    {
                        _datasetData.TargetLetter,
                        _datasetData.TargetLetter,
                        _datasetData.Distractor1,
                        _datasetData.Distractor2
                    };
            }
            numLetters = _letters.Count;

            instruct4 = InitializeAudio("Instruct4");
        }

        protected override void InitializeState1Audios()
        {
            // The target sound is loaded once as an SFX and reused in the intro, the reminder and
            // the outro.
            _correct = InitializeAudio(_datasetData.TargetAudio, AudioType.SFX);

            // Three branches by dataset. Below 50, the intro names the target sound. For 53 and
            // 54, neither the intro nor the reminder plays it. Every other dataset, for example
            // 52, uses RLYM_2_esp followed by the target sound.
            if (DataSet < 50)//Datasets 1-49
            {
                _intro = InitializeAudioSequence(
                    InitializeAudio("Instruct1"),
                    InitializeAudio("Instruct2"),
                    _correct,
                    InitializeAudio("Instruct3"),
                    instruct4
                );
                _justClick = InitializeAudioSequence(InitializeAudio("RLYM_8_esp"), _correct);
            }
            else if (DataSet == 53 || DataSet == 54)//LL datasets
            {
                _intro = InitializeAudioSequence(
                    InitializeAudio("Instruct1"),
                    InitializeAudio("RLYM_10_esp"),
                    InitializeAudio("Instruct3"),
                    instruct4
                );
                _justClick = InitializeAudioSequence(InitializeAudio("RLYM_10_esp"));

            }
            else
            {
                _intro = InitializeAudioSequence(
                    InitializeAudio("Instruct1"),
                    InitializeAudio("RLYM_2_esp"),//alien Respondio
                    _correct,
                    InitializeAudio("Instruct3"),
                    instruct4
                );
                _justClick = InitializeAudioSequence(InitializeAudio("RLYM_9_esp"), _correct);
            }
        }

        protected override void State1Case4()
        {
            // Arms the one-shot instruct4 replay, registers _justClick as the last instruction,
            // starts a 10000 timeout, and disables the free-play and levels buttons.
            playAudio = true;
            AudioManager.SetLastInstruction(_justClick);
            TimeOutManager.Start(10000);
            NavBar.DisableButton(NavBarButton.PlayFreePlay, true);
            NavBar.DisableButton(NavBarButton.Levels, true);
            NavBar.LegacyShow(false);
        }



        protected override void InitializeState3Audios()
        {
            // The timeout started in State1Case4 is stopped before the closing audio is chosen.
            TimeOutManager.Stop();
            // A tally of 17 or more gets a success line; 16 or less gets only Instruct8. The ch,
            // rr and ll checks are case-sensitive, while h is compared lower-cased, so "H" matches
            // but "CH" falls to the last branch.
            if (_tally > 16)
            {
                if (_correctLetter == "ch" || _correctLetter == "rr" || _correctLetter == "ll")
                {
                    var audio = InitializeAudio("RLYM_5_esp");
                    _outro = InitializeAudioSequence(
                        audio,
                        _correct
                    );
                }
                else if (_correctLetter.ToLower() == "h")
                {
                    var audio = InitializeAudio("RLYM_11_esp");
                    _outro = InitializeAudioSequence(
                        audio
                    );
                }
                else
                {
                    var audio = InitializeAudio("Instruct5");
                    _outro = InitializeAudioSequence(
                        audio,
                        _correct
                    );
                }
                
            }
            else
            {
                var audio = InitializeAudio("Instruct8");
                _outro = InitializeAudioSequence(audio);
            }
            
            _letsGo = InitializeAudio("Instruct7");
            // The free-play button stays highlighted exactly while Instruct7 plays.
            _letsGo.Started += LetsGoOnStarted;
            _letsGo.Stopped += LetsGoOnStopped;
            // Instruct6 plays first, so the highlight only begins when _letsGo starts.
            _playAgain = InitializeAudioSequence(
                InitializeAudio("Instruct6"),
                _letsGo);
        }

        public override void OpenDoorAndShowAlien()
        {
            // The door index and the letter are two separate random draws, so the same door can be
            // picked on different calls.
            int rand = RandomFactory.Next(12);
            string letter = _letters[RandomFactory.Next(numLetters)];
            _doors[rand].OpenDoorAndShowAlien(letter);
        }

        protected override void AddSpanishAudio()
        {
            // Both the tick threshold and the flag must hold; clearing the flag stops later calls
            // from replaying instruct4.
            if (_ticks > 21.6)
            {
                if (playAudio)
                {
                    AudioManager.Play(instruct4);
                    playAudio = false;
                }
            }
        }

        private void LetsGoOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Unhighlight(NavBarButton.PlayFreePlay);
        }

        private void LetsGoOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Highlight(NavBarButton.PlayFreePlay);
        }
    }
}
