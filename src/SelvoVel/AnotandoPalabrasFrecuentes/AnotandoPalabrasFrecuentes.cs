/*
 * Specializes the shared NoteThis sight-word activity for a Spanish word set. It loads its dataset
 * before calling the base Init, then swaps in its own sticky, box and word-list positions, and
 * overrides state and hook methods inherited from NoteThis. Each state is a switch on
 * StateManager.Interaction: State1 plays an intro video and jumps to state 2, State17 starts an
 * arrangement timer whose expiry moves to state 18, and State18 plays the sticker reward and
 * instruction. Sight words, cloze sentences, pages and word audio are all read at _wordNum - 1, so
 * _wordNum is treated as one-based.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.NoteThis;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.AnotandoPalabrasFrecuentes
{
	[ProductFeature(Product.Max)]
	[ActivityVisibility(ReleaseLevel.Released, ReleaseVisibility.Spanish)]
	[ActivitySequenceName("AnotandoPalabrasFrecuentes")]
	public class AnotandoPalabrasFrecuentes : NoteThis.NoteThis
	{
	    /// <summary>
	    /// Length of the sticker arrangement window given to the activity timer in State17. When it
	    /// runs out, TimerEnded moves the activity to state 18.
	    /// </summary>
	    private const int StickerArrangementTime = 8000;
        private readonly AnotandoPalabrasFrecuentesDataProvider _dataProvider;
		private AnotandoPalabrasFrecuentesDatasetData _data;
        /// <summary>
        /// Counts PlayRecordAudio calls so that the full record instruction is spoken only the
        /// first time.
        /// </summary>
        private int _timesThroughRecordAudio;
        /// <summary>
        /// Index into _rewards for PlayRandomRewardAudio. It stops advancing at 2, so that method
        /// only ever plays the first two entries.
        /// </summary>
        private int _timeThroughCorrectPlacement;
        /// <summary>
        /// The sticker whose press last moved, kept so TimerEnded can send it back to its stored
        /// BaseLocation.
        /// </summary>
        private IGraphic _lastPickedSticker;
        private IAudio _stickerReward3Audio;

		public AnotandoPalabrasFrecuentes(ActivityDependencies dependencies)
			: base(dependencies)
		{
		    _dataProvider = new AnotandoPalabrasFrecuentesDataProvider(DynamicDataProvider);
            // Adds the NoteThis media set and has StateManager wait on that load before moving on.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("NoteThis", true));
		}
		/// <summary>
		/// Initial call. Gets data, sets context.
		/// </summary>		
		protected override void Init()
		{
		    // _data is filled before base.Init, and the location arrays are assigned after it, so
		    // these values replace whatever base.Init set.
		    _data = _dataProvider.GetDatasetData(DataSet);
            
			base.Init();

            StickyLocs = AnotandoStickyLocs;
            BoxLocs = AnotandoBoxLocs;
		    MyWordLocs = AnotandoMyWordLocs;

            WordListName = "Mis Palabras";
		}

        //play intro vid
        public override void State1()
        {
            // Each call handles one interaction step. Steps 0–2 choose, place and play the intro
            // video, step 3 does nothing, step 4 disposes it and preloads the page-turn video, and
            // step 5 jumps to state 2; any other step repeats.
            switch (StateManager.Interaction)
            {
                case 0:
                    // First-time users get the long intro; everyone else gets the short one.
                    if (IsFirstTimeEver)
                        _introVid = InitializeVideo("long_intro", null);
                    else
                        _introVid = InitializeVideo("short_intro", null);
                    break;
                case 1:
                    _introVid.Location = Origin;
                    _introVid.Visible = true;
                    break;
                case 2:
                    StateManager.WaitFor(_introVid.Play());
                    break;
                case 3:
                    break;
                case 4:
                    _introVid.Dispose();
                    _pageTurn = InitializeVideo("pageTurn", null);
                    break;
                case 5:
                    StateManager.GoToState(2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        public override void State17()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _notebookOpen.StopFlashing();
                    // The timer is created here and started in the next interaction step.
                    _stickerArrangementTimer = InitializeActivityTimer(StickerArrangementTime, TimerEnded, false);
                    break;
                case 1:
                    _stickerArrangementTimer.Start();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        public override void State18()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays disabled while sticker positions are saved and the rewards play;
                    // step 2 re-enables it with 15000.
                    DisableUserInput(true);
                    _stickerReward3Audio = InitializeAudio("sticker3");
                    _instruction17 = InitializeAudio("instruction17");
                    SaveStickerLocations();
                    break;
                case 1:
                    AudioManager.SetLastInstruction(_instruction17);
                    // The randomly picked sticker reward plays before sticker3, and the step waits
                    // for the pair to finish.
                    var rewardSequence = new AudioSequence(_stickerReward, _stickerReward3Audio);
                    StateManager.WaitFor(AudioManager.Play(rewardSequence));
                    break;
                case 2:
                    AudioManager.PlayInstruction(_instruction17);
                    // The Let's Go button is disabled and the nav bar hidden while instruction17
                    // plays.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected override void InitializeRewardAudios()
        {
            // Loads reward1, reward2 and reward3 in that order, so _rewards[0] is reward1.
            _rewards = Enumerable.Range(1, 3).Select(num => InitializeAudio("reward" + num)).ToList();
        }
        protected override void InitializeRecordingInstructions()
        {
            _instruction22 = InitializeAudio("instruction22");
            _instruction8 = InitializeAudio("instruction8");
            _instruction18 = InitializeAudio("instruction18");
            _instruction21 = InitializeAudio("instruction21");
            _instruction24 = InitializeAudio("instruction24");
        }
        protected override void InitializeInstruct9And10()
        {
            _instruction9 = InitializeAudio("instruction9");
            _instruction10 = InitializeAudio("instruction10");
        }
        protected override void InitializeInstruct13And14()
        {
            _instruction13 = InitializeAudio("instruction13");
            _instruction14 = InitializeAudio("instruction14");
        }
        protected override void InitializeInstruct4()
        {
            _instruction4 = InitializeAudio("instruction4");
        }
        protected override void InitializeInstruct15And16And19()
        {
            _instruction15 = InitializeAudio("instruction15");
            _instruction16 = InitializeAudio("instruction16");
            _instruction19 = InitializeAudio("instruction19");
        }
        protected override void InitializeInstruct5()
        {
            _instruction5 = InitializeAudio("instruction5");
        }
        protected override void InitializeInstruct1And2()
        {
            _instruction1 = InitializeAudio("instruction1");
            _instruction2 = InitializeAudio("instruction2");
        }

        protected override void StickerPressMoved(object sender, PressEventArgs e)
        {
            base.StickerPressMoved(sender, e);

            var picked = sender as IGraphic;
            if (picked == null) return;

            _lastPickedSticker = picked;
        }

        private void TimerEnded(object sender, ActivityTimerEventArgs e)
        {
            // When time runs out off the sticker background, the last dragged sticker snaps back
            // to the BaseLocation stored in its Vars. In every case the activity then moves to
            // state 18.
            if (!_onStickerBg)
            {
                if (_lastPickedSticker != null)
                    _lastPickedSticker.Location = (Point)_lastPickedSticker.Vars["BaseLocation"];
            }

            StateManager.GoToState(18);
        }

        protected override void WaitForAMoment()
        {
            StateManager.WaitFor(Delay(500, true));
        }
        protected override void SetFontSize(IText text)
        {
            // Words longer than nine characters, such as a ten-letter word, use
            // TenLetterWordFontSize (38); shorter words keep the base sizing.
            if (text.GetText().Length > 9)
            {
                text.FontSize = TenLetterWordFontSize;
            }
            else
            {
                base.SetFontSize(text);
            }
        }

        public override void OnLetsGoButton()
        {
            // Stopping the timer here keeps its later expiry from also triggering TimerEnded's
            // jump to state 18.
            _stickerArrangementTimer.Stop();
            base.OnLetsGoButton();
        }

        public override void AudioManagerCuePointReached(object sender, CuePointReachedEventArgs e)
        {
            // Highlights the spoken word in the blank sentence as each cue point arrives. The cue
            // text is lowercased and, when it matches a sentence word once punctuation and accents
            // are stripped, it is swapped for that accented word so it can be found in the
            // sentence. Example: cue "si" with sentence "¿Sí, mamá?" yields the words "sí" and
            // "mamá", and "sí" is what gets highlighted.
            _blankSentence.Unhighlight();
            var secWord = e.Text.ToLower();
            var sentence = _blankSentence.GetText().ToLower();
            var individualWords = sentence.Split(' ');
            string symbols = ".,?!¡¿";

            // Strips each punctuation mark from every split word for comparison only; the sentence
            // string itself keeps its punctuation.
            foreach (char c in symbols){
                for (int i = 0; i < individualWords.Count(); i++)
                {
                    if (individualWords[i].Contains(c))
                    {
                        individualWords[i] = individualWords[i].Replace(c.ToString(), "");
                    }
                }
            }


            // If several words match the cue, the last one wins.
            foreach (string word in individualWords)
            {
                var newString = TakeOutAccents(word);
                if (newString == secWord)
                {
                    secWord = word;
                }
            }

            // The search starts at the previous match, so _highlightIndex only moves forward when
            // the word is found at or after it; a miss leaves it unchanged.
            int match = sentence.IndexOf(secWord, _highlightIndex, StringComparison.Ordinal);
            if (match >= 0) _highlightIndex = match;

            // _wordIndex counts how many times each word has been cued, and that count is passed
            // to HighlightText together with the word.
            if (_wordIndex.ContainsKey(secWord))
            {
                _wordIndex[secWord] = _wordIndex[secWord] + 1;
            }
            else
            {
                _wordIndex.Add(secWord, 1);
            }

            _blankSentence.HighlightText(secWord, _wordIndex[secWord]);

        }
       
        protected override void InitializeStickerRewardAudios()
        {
            string currSticker = "sticker";
            // The number from RandomFactory.Next(1, 3) is appended to "sticker" to choose which
            // sticker reward audio is loaded.
            currSticker = currSticker + RandomFactory.Next(1, 3);

            _stickerReward = InitializeAudio(currSticker);
        }

        protected override void PlayRandomRewardAudio()
        {
            // Plays _rewards[0] and then _rewards[1] on the first two calls; later calls play
            // nothing.
            if (_timeThroughCorrectPlacement < 2)
            {
                StateManager.WaitFor(AudioManager.Play(_rewards[_timeThroughCorrectPlacement]));
                _timeThroughCorrectPlacement++;
            }
        }
        protected override void PlayRecordAudio()
        {
            // The sequence is instruction8, the current word's audio from _words at _wordNum - 1,
            // then instruction18.
            var sequence =
          new AudioSequence(_instruction8, _words[_wordNum - 1], _instruction18);
            // Only the first call plays the sequence. Later calls flash the record button and just
            // register the sequence as the last instruction.
            if (_timesThroughRecordAudio < 1)
            {
                _timesThroughRecordAudio++;
                AudioManager.PlayInstruction(sequence);
            }
            else
            {
                _recordNormal.StartFlashing();
                AudioManager.SetLastInstruction(sequence);
            }
        }

        protected override void InitializeAudios11And23()
        {
            // instruction23 is loaded only while _instruction11 is unset.
            if (_instruction11 == null)
            {
                _instruction23 = InitializeAudio("instruction23");
            }
        }

        protected override void PlayInstruction11()
        {
        }
        protected override void WaitForStickiesToMove()
        {
            // Shows each dotted box and the gray letter at the same index. _grayLetters needs at
            // least as many entries as _dottedBoxes.
            for (int i = 0; i < _dottedBoxes.Count; i++)
            {
                var currBox = _dottedBoxes[i];
                currBox.Visible = true;
                _grayLetters[i].Visible = true;
            }

            base.WaitForStickiesToMove();
        }

        protected override void EnableStickies()
        {
            List<IText> bigLetters = new List<IText>();

            // For each sticky note, the spelled letter is reparented onto the note and offset, and
            // the note's bookkeeping is reset through the indexer, which overwrites. The box at
            // the same index is added to _spriteLetter and _boxCovered with Add, mapped to the
            // word's letter at that index. The box is then enabled along with the note's press
            // handlers.
            for (int i = 0; i < _stickyNotes.Count; i++)
            {
                var currBox = _dottedBoxes[i];
                var currStick = _stickyNotes[i];

                _wordToSpell[i].ChangeParentTo(_stickyNotes[i], false);
                _wordToSpell[i].Location = GetLetterOffset(_wordToSpell[i]);
                bigLetters.Add(_wordToSpell[i]);

                _stickyIncorrect[currStick] = 0;
                // The note is keyed to the first character of its letter text, and the box at the
                // same index to _currWord[i]. This pairs each note with one box by position.
                _spriteLetter[currStick] = _wordToSpell[i].GetText()[0];
                _stickyPlaced[currStick] = false;

                _spriteLetter.Add(currBox, _currWord[i]);
                _boxCovered.Add(currBox, false);

                currBox.Enable();


                _stickyNotes[i].Enable();
                _stickyNotes[i].PressBegan += StickyNoteGrabbed;
                _stickyNotes[i].PressEnded += StickyNoteDropped;
                _stickyNotes[i].PressMoved += StickyNotePressMoved;
            }
        }

		protected override void SetRecordingName()
		{
            // Accents are stripped from _currWord itself, so later uses during this word see the
            // plain form. For example, "también" gives the recording name APF_tambien.
            _currWord = TakeOutAccents(_currWord);
		    _recordingWordName = "APF_" + _currWord;
		}

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;

            // While instruction18 plays, the stop button flashes instead of the record button;
            // when it stops, the record button flashes again.
            if (name == "instruction18")
            {
                _recordNormal.StopFlashing();
                _stopNormal.StartFlashing();
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;

            if (name == "instruction18")
            {
                _stopNormal.StopFlashing();
                _recordNormal.StartFlashing();
            }

            base.AudioManager_AudioStopped(sender, e);
        }

        protected override void ResizePage()
        {
            _pages[_wordNum - 1].Resize(360, 270, true, true);
        }

        protected override bool IsSpanishProduct()
        {
            return true;
        }

        protected override void FindSentence()
        {
            // Builds two versions of the current cloze sentence: one with the blank replaced by
            // the sight word, and one with a blank exactly as long as that word. The blank is
            // rebuilt by counting every underscore, so one contiguous run is expected. Example:
            // sight word "para" and "Es ___ mí." give "Es para mí." and "Es ____ mí.". With no
            // underscore the old value is empty, and String.Replace throws ArgumentException.
            var currSightWord = _data.SightWord[_wordNum - 1];
            var sencWithBlank = "";
            var blank = "";

            foreach (char c in _data.DecodableBookData[_wordNum - 1].ClozeSentence)
            {
                if (c.ToString() == "_")
                {
                    blank += "_";
                }
            }

            foreach (char c in currSightWord)
            {
                sencWithBlank += "_";
            }

            _sentence = _data.DecodableBookData[_wordNum - 1].ClozeSentence.Replace(blank, currSightWord);
            _sentenceWBlank = _data.DecodableBookData[_wordNum - 1].ClozeSentence.Replace(blank, sencWithBlank);
           
        }

        protected override string FindWordBlank()
        {
            // Returns one underscore per character of the current sight word; for example, "como"
            // gives "____".
            var word = _data.SightWord[_wordNum - 1];
            int letterCount = word.Length;
            string blank = "";

            for (int i = 0; i < letterCount; i++)
                blank += '_';

            return blank;
        }
        protected override void FindNumWordsInDataset()
        {
            _numOfWordsInDataset = _data.SightWord.Count;
        }
        protected override void GetCurrentWord()
        {
            _currWord = _data.SightWord[_wordNum - 1];
        }

        protected override void InitializeCards()
        {
            // Uses only as many card names as there are sight words, taken from the front of
            // _cardNames.
            _cards = _cardNames.Take(_data.SightWord.Count)
                .Select(card => InitializeGraphic(card)).ToList();
        }
        private string TakeOutAccents(string currWord)
        {
            // Replaces every occurrence of only the first accent kind found, checking in the order
            // ñ, é, ú, á, ó, í; uppercase letters are untouched. "mamá" becomes "mama", but
            // "ñandú" becomes "nandú".
            string newString = currWord;

            if (newString.Contains("ñ"))
            {
                newString = newString.Replace("ñ", "n");
            }
            else if (newString.Contains("é"))
            {
                newString = newString.Replace("é", "e");
            }
            else if (newString.Contains("ú"))
            {
                newString = newString.Replace("ú", "u");
            }
            else if (newString.Contains("á"))
            {
                newString = newString.Replace("á", "a");
            }
            else if (newString.Contains("ó"))
            {
                newString = newString.Replace("ó", "o");
            }
            else if (newString.Contains("í"))
            {
                newString = newString.Replace("í", "i");
            }

            return newString;
        }

        //Sticky note location constants
        private const int TenLetterWordFontSize = 38;
        /// <summary>
        /// Ten positions each for sticky notes and boxes. The boxes sit on one row, starting at
        /// x=370 and alternating right and left in steps of 60.
        /// </summary>
        private static readonly Point[] AnotandoStickyLocs = {
            new Point(100, 302),
            new Point(190, 253),
            new Point(217, 406),
            new Point(284, 287),
            new Point(351, 428),
            new Point(426, 277),
            new Point(456, 395),
            new Point(540, 295),
            new Point(608, 403),
            new Point(140, 460)
        };
        private static readonly Point[] AnotandoBoxLocs = { 
            new Point(370, 125),
            new Point(310, 125),
            new Point(430, 125),
            new Point(250, 125),
            new Point(490, 125),
            new Point(190, 125),
            new Point(550, 125),
            new Point(130, 125),
            new Point(610, 125),
            new Point(70, 125)
        };
        /// <summary>
        /// Five word-list slots stacked 40 apart at x=585.
        /// </summary>
        private static readonly Point[] AnotandoMyWordLocs = { 
            new Point(585, 100),
            new Point(585, 140),
            new Point(585, 180),
            new Point(585, 220),
            new Point(585, 260)
        };
    }
}
