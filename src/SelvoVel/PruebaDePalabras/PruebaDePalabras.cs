/*
 * Runs a Spanish vocabulary check in which each round shows a written target word and three
 * pictures, and the child presses the picture that matches the word and then presses Done. Dataset
 * words are used three at a time from one ordered list: the first word of each triple is the
 * target and the next two are distractors, and the pictures are shuffled across three fixed box
 * positions. StateManager drives the state methods one interaction at a time: Intro loads media
 * and data, Main builds each round, Correct or Incorrect reacts to Done, and End reports scores
 * and shows the reward screen. Box presses and Done presses arrive through event handlers that
 * share flags (_targetSelected, _progDots), and the submit handler reads these flags to pick the
 * next state. Only an answer that is right on the first try counts toward the score.
 */
using SelvoVel;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Attributes;
using System.Collections.Generic;

namespace SelvoVel.PruebaDePalabras
{
    [ProductFeature(Product.Spanish)]
    [ActivityVisibility(ReleaseLevel.Internal, ReleaseVisibility.Hide)]
    public class PruebaDePalabras : Activity
    {
        //States
        protected const int IntroState = 1;
        /// <summary>
        /// State ids passed to StateManager.GoToState; each one matches the State attribute on one
        /// of the state methods below.
        /// </summary>
        protected const int MainAssessment = 2;
        protected const int CorrectState = 3;
        protected const int IncorrectState = 4;
        protected const int EndState = 5;

        //Constants
        const int Fade = 500;

        //Dependency Injected
        readonly PruebaDePalabrasDataProvider _dataProvider;
        /// <summary>
        /// Filled once in Init for the current DataSet; GetData reads its Words during the intro.
        /// </summary>
        PruebaDePalabrasDatasetData _data;

        //Local
        int _numCorrect;
        /// <summary>
        /// Index in _wordList of the current target word; it starts at 0 and grows by 3 in
        /// Correct_State, so _start / 3 is the zero-based round number.
        /// </summary>
        int _start;
        /// <summary>
        /// Count of all dataset word entries, duplicates included; _numOfWords / 3 is the number of
        /// rounds, so with 10 words there are 3 rounds and the tenth word is never shown.
        /// </summary>
        int _numOfWords;
        
        //sprites
        IGraphic _background,
            _questionBox,
            _answerBox1,
            _answerBox2,
            _answerBox3,
            _answerBoxHighlight,
            _targetGraphicHolder,
            _dis1GraphicHolder,
            _dis2GraphicHolder;

        //buttons
        IButtonSprite _doneSprite;

        //data lists
        Dictionary<string, List<string>> _wordSets;
        /// <summary>
        /// Words in dataset order; each consecutive triple forms one round.
        /// </summary>
        List<string> _wordList;
        /// <summary>
        /// The three answer boxes in the order that PlaceAnswerBoxes pairs with the unshuffled
        /// _boxLocations.
        /// </summary>
        List<IGraphic> _answerBoxes;
        /// <summary>
        /// Filled each round as target, distractor 1, distractor 2; PlaceIcons gives each holder
        /// the position at its index.
        /// </summary>
        List<IGraphic> _graphicHolderList;
        /// <summary>
        /// The three box centres; the answer boxes are placed from this list once, and PlaceIcons
        /// reorders it each round to move the pictures among those same points.
        /// </summary>
        List<Point> _boxLocations;

        //target sprites
        bool _targetSelected;
        /// <summary>
        /// Written target word shown over the question box; it is rebuilt each round and disposed
        /// in Correct_State.
        /// </summary>
        IText _targetWordHolder;
        string _targetWord;
        string _targetWordGraphic;
        string _distractor1Graphic;
        string _distractor2Graphic;

        //progress dots
        IProgressDots _progressDots;
        readonly IProgressDotsFactory _progressDotsFactory;

        //reward screen
        ISpanishRewardScreen _spanishRewardScreen;
        readonly ISpanishRewardScreenFactory _spanishRewardScreenFactory;

        //Audio content

        //instructions
        IAudio  _instruct1,
                _correctAudio,
                _incorrectAudio,
                _letsgoAudio,
                _targetWordAudio,
                _correctSound,
                _incorrectSound,
                _clickHere,
                _instruct2;

        //sequences
        AudioSequence _correctSequence,
            _incorrectSequence,
            _introSequence;

        IAudio[] _correctAudiosList,
                 _incorrectAudiosList,
                 _introAudios;

        //progress dots
        bool _progDots = true;

        //scoring
        Dictionary<string, bool> _scoring;
        /// <summary>
        /// Built only in End_State, with one entry for the dataset holding the correct count and
        /// the round count.
        /// </summary>
        Dictionary<string, short[]> _datasetScoring;

        public PruebaDePalabras(ActivityDependencies dependencies,
                          IProgressDotsFactory progressDotsFactory,
                          ISpanishRewardScreenFactory spanishRewardScreenFactory) : base(dependencies)
        {
            _spanishRewardScreenFactory = spanishRewardScreenFactory;
            // The provider wraps the base class's DynamicDataProvider and is used in Init to read
            // this dataset's words.
            _dataProvider = new PruebaDePalabrasDataProvider(DynamicDataProvider);
            _progressDotsFactory = progressDotsFactory;
        }

        /// <summary>
        /// Gets targetword for test
        /// </summary>
        protected string test_targetWord
        {
            get { return _targetWord; }
        }

        /// <summary>
        /// Gets answerbox graphic list for test
        /// </summary>
        protected List<IGraphic> test_answerBoxes
        {
            get { return _answerBoxes; }
        }

        /// <summary>
        /// Gets target graphic holder for test
        /// </summary>
        protected IGraphic test_targetGraphicHolder
        {
            get { return _targetGraphicHolder; }
        }

        /// <summary>
        /// Gets Distractor 1 graphic holders for test
        /// </summary>
        protected IGraphic test_dis1GraphicHolder
        {
            get { return _dis1GraphicHolder; }
        }

        /// <summary>
        /// Gets Distractor 2 graphic holders for test
        /// </summary>
        protected IGraphic test_dis2GraphicHolder
        {
            get { return _dis2GraphicHolder; }
        }

        /// <summary>
        /// Gets Done button ediable sprites for test
        /// </summary>
        protected IButtonSprite test_doneSprite
        {
            get { return _doneSprite; }
        }

        /// <summary>
        /// Gets variable for counting time in data collection
        /// </summary>
        protected int test_start
        {
            // Returns the current target index _start, from which tests can tell how many rounds
            // have passed, at three words per round.
            get { return _start; }
        }
        protected override void Init()
        {
            // StateManager waits on adding the reward screen's media set, which End_State needs
            // when it creates the reward screen.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Component_SpanishRewardScreen"));
            _data = _dataProvider.GetDatasetData(DataSet);
            _wordSets = new Dictionary<string, List<string>>();
            _wordList = new List<string>();
            // Three centres on one row at y 325, 250 apart; PlaceAnswerBoxes uses them in this
            // order.
            _boxLocations = new List<Point>
                    {
                        new Point(150, 325),
                        new Point(400, 325),
                        new Point(650, 325)
                    };
            // Collects one mastery entry per answered target word, keyed as es_<word>_vocabulary,
            // and is written out in End_State.
            _scoring = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Intro State
        /// </summary>
        [State(IntroState)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                //load intro screen with disabled user input
                case 0:
                    // Input stays off through the whole intro; EnableUserInput is first called in
                    // Main_State.
                    DisableUserInput();
                    InitializeAudios();
                    _background = InitializeGraphic("Background");
                    // GetData must run here, before case 3 reads _numOfWords to size the progress
                    // dots.
                    GetData();
                    break;

                //say intro audio
                case 1:
                    PlayIntro();
                    ((IVisibleComponent)_background).Location = new Point(0, 0);
                    InitializeStartSprites();
                    // The list order decides which _boxLocations point each box gets in
                    // PlaceAnswerBoxes.
                    _answerBoxes = new List<IGraphic> { _answerBox1, _answerBox2, _answerBox3 };
                    break;

                //set regpoints
                case 2:
                    // RegPoints are set to the centre, so the Location values below place the
                    // centre of each sprite.
                    _doneSprite.RegPoint = new Point(_doneSprite.Width / 2, _doneSprite.Height / 2);
                    _questionBox.RegPoint = new Point(_questionBox.Width / 2, _questionBox.Height / 2);
                    
                    //locations of start and done buttons
                    _doneSprite.Location = new Point(404, 485);
                    _doneSprite.Highlight();                   
                    // Done starts disabled; BoxSelected enables it after the first box press in a
                    // round.
                    _doneSprite.Disable();
                    _questionBox.Location = new Point(400, 130);
                    // The question box and the answer boxes start invisible and appear through
                    // FadeInto in Main_State.
                    _questionBox.Opacity = 0;
                    PlaceAnswerBoxes();
                    break;

                //initialize stuff for main
                case 3:
                    // One dot per round, so a 9-word dataset gives 3 dots.
                    _progressDots = _progressDotsFactory.Create(_numOfWords / 3, 20);
                    StateManager.WaitFor(_progressDots.Download());
                    break;

                //finish intro and move on
                case 4:
                    // These handlers are attached once; SubmitButtonSelected then picks the next
                    // state after each Done press.
                    _doneSprite.Pressed += SubmitButtonSelected;
                    SelectMainBox();
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);
                    NavBar.EnableButton(NavBarButton.Back, false);
                    StateManager.GoToState(MainAssessment);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Main Assessment State
        /// </summary>
        [State(MainAssessment)]
        public void Main_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //checks for end of data
                    if (_start + 3 > _numOfWords)
                    {
                        StateManager.GoToState(EndState);
                        break;
                    }
                    break;

                //get current dataset
                case 1:
                    // CurrentDataSet sets _targetWordAudio, which InitializeAudioSequences puts
                    // into the correct sequence, so this order must hold.
                    CurrentDataSet();
                    InitializeAudioSequences();
                    _progressDots.Show();
                    InitializeHolders();
                    // Index 0 must be the target holder, because PlaceIcons gives each holder the
                    // _boxLocations point at its index.
                    _graphicHolderList = new List<IGraphic> { _targetGraphicHolder, _dis1GraphicHolder, _dis2GraphicHolder };
                    break;

                //places the graphics at random locations in the boxes
                case 2:
                    foreach (var gh in _graphicHolderList)
                    {
                        gh.RegPoint = new Point(gh.Width / 2, gh.Height / 2);
                        // ZIndex 2 draws the pictures above the answer boxes, which have ZIndex 1.
                        gh.ZIndex = 2;
                    }
                    PlaceIcons();
                    break;

                //fade into
                case 3:
                    // FadeInto returns eight wait events, one for each per-round item and box, and
                    // all of them go to WaitFor.
                    StateManager.WaitFor(FadeInto());
                    break;

                //flash done button and say click here (first time only)
                case 4:
                    // _start is 0 only in the first round, so the flashing Done prompt and the
                    // click-here audio play once per session.
                    if (_start == 0)
                    {
                        _doneSprite.Unhighlight();
                        _doneSprite.StartFlashing();
                        StateManager.WaitFor(AudioManager.Play(_clickHere));
                    }
                    break;
                case 5:
                    //Stop flashing done button (first time only)
                    if (_start == 0)
                    {
                        _doneSprite.StopFlashing();
                        _doneSprite.Highlight();
                    }

                    //Enable user input for the answer boxes and say target word
                    for (int i = 0; i < _answerBoxes.Count; i++)
                    {
                        _answerBoxes[i].Enable();
                        _answerBoxes[i].Pressed += BoxSelected;                        
                    }
                    // Speaks this round's target word; pressing the question box plays it again.
                    AudioManager.PlayInstruction(_targetWordAudio);
                    break;

                //Enable user input and start timer
                case 6:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays Correct then loads new words
        /// </summary>
        [State(CorrectState)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                //disables user input and distractors, blinks highlight and plays correct audio
                case 0:
                    // The box that shares the target picture's location keeps its normal look, and
                    // the other two are disabled with true; case 1 ungrays any grayed box.
                    DisableUserInput();
                    foreach (var item in _answerBoxes)
                    {
                        var temp = item;
                        if (temp.Location != _targetGraphicHolder.Location)
                        {
                            temp.Disable(true);
                        }
                    }
                    _dis1GraphicHolder.Disable(true);
                    _dis2GraphicHolder.Disable(true);

                    // Resets the first-try flag for the next round; SubmitButtonSelected has
                    // already used it for this one.
                    _progDots = true;
                    _answerBoxHighlight.StartBlinking();
                    _doneSprite.Highlight();
                    _doneSprite.Disable();
                    // Advancing here makes the next Main_State pass build the next triple;
                    // SubmitButtonSelected already read the old _start for its dot index.
                    _start = _start + 3;
                    // Plays the correct sound, then the correct phrase, then the target word
                    // again.
                    StateManager.WaitFor(AudioManager.Play(_correctSequence));
                    break;

                case 1:
                    _answerBoxHighlight.StopBlinking();
                    foreach (var box in _answerBoxes)
                    {
                        var temp = box;
                        if (temp.IsGrayed)
                        {
                            temp.Ungray();
                        }
                    }
                    _answerBoxHighlight.Visible = false;
                    break;
                case 2:
                    StateManager.WaitFor(FadeAway());
                    break;
                case 3:
                    // Only the per-round sprites are disposed; the answer boxes, the question box
                    // and the highlight stay for the next round.
                    foreach (var item in _graphicHolderList)
                    {
                        item.Dispose();
                    }
                    _targetWordHolder.Dispose();
                    StateManager.GoToState(MainAssessment); 
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
           }                
        }

        /// <summary>
        /// Plays incorrect then repeats target word until correct word is selected
        /// </summary>
        [State(IncorrectState)]
        public void Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                // Say Incorrect Audio, disable user input
                case 0:
                    DisableUserInput();
                    // Plays the incorrect sound and phrase; _start does not advance, so the child
                    // stays on this triple.
                    StateManager.WaitFor(AudioManager.Play(_incorrectSequence));
                    _doneSprite.Highlight();
                    _doneSprite.Disable();

                    foreach (var item in _answerBoxes)
                    {
                        var temp = item;
                        // The box at the target picture's location stays enabled and gets the
                        // blinking highlight to show the right answer, while the other boxes are
                        // disabled.
                        if (temp.Location != _targetGraphicHolder.Location)
                        {
                            temp.Disable(true);
                        }
                        else
                        {
                            _answerBoxHighlight.Location = temp.Location;
                            _answerBoxHighlight.StartBlinking();
                        }
                    }

                    //disable incorrect answer graphic holders
                    _dis1GraphicHolder.Disable(true);
                    _dis2GraphicHolder.Disable(true);
                    break;

                // Say word
                case 1:
                    // After the word is replayed and input returns, only the target box is
                    // enabled; pressing it stops the blinking, and Done then leads to
                    // Correct_State without adding to the score because _progDots is false.
                    AudioManager.Play(_targetWordAudio);
                    break;

                // Enable User Input & Timer
                case 2:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EndState)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                // set scoring
                case 0:
                    _datasetScoring = new Dictionary<string, short[]>();
                    // Percentage entry for the dataset: 2 correct out of 9 words stores {2, 3},
                    // with both values cast to short.
                    _datasetScoring["es_Vocab Assessment " + DataSet + "_vocabulary"] = new[] {(short) _numCorrect, (short) (_numOfWords/3)};
                    // Answer boxes, the question box, Done and the highlight live across rounds,
                    // so they are disposed only here.
                    foreach (var item in _answerBoxes)
                    {
                        item.Dispose();
                    }
                    _questionBox.Dispose();
                    _doneSprite.Dispose();
                    _answerBoxHighlight.Dispose();
                    // The reward screen gets the same correct count and round count as the score
                    // entry.
                    _spanishRewardScreen = _spanishRewardScreenFactory.Create(MediaSet, _numCorrect, _numOfWords/3, true);
                    StateManager.WaitFor(_spanishRewardScreen.Download());
                    break;

                case 1:
                    _spanishRewardScreen.Show();
                    // Moves the dots up to y 475 from the 555 used during play.
                    _progressDots.CenterOnScreenAtY(475);
                    NavBar.LegacyShow(false, false);
                    break;

                case 2:
                    // set mastary and percentage scores
                    SetMasteryScoresData(_scoring);
                    SetPercentageScoresData(_datasetScoring);
                    StateManager.WaitFor(AudioManager.Play(_spanishRewardScreen.PlayAudio()));
                    break;

                case 3:
                    AudioManager.PlayInstruction(_letsgoAudio);
                    NavBar.EnableButton(NavBarButton.DataDashboard, false);
                    NavBar.StartFlashing(NavBarButton.DataDashboard);
                    NavBar.LegacyShow(false, false);
                    break;

                // enable user input and timer
                case 4:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void InitializeAudios()
        {
            // Loads the fixed instruction clips and sound effects once; the per-word clip is
            // loaded in CurrentDataSet instead.
            _instruct1 = InitializeAudio("PDP_intro_esp");
            _correctAudio = InitializeAudio("PDP_correct_esp");
            _incorrectAudio = InitializeAudio("PDP_incorrect_esp");
            _letsgoAudio = InitializeAudio("PDP_letsgo_esp");
            _correctSound = InitializeAudio("correct_sfx", AudioType.Sfx);
            _incorrectSound = InitializeAudio("incorrect_sav_sfx", AudioType.Sfx);
            _instruct2 = InitializeAudio("LDP_instruct_1_esp");
            _clickHere = InitializeAudio("CS_done_esp");
        }

        private void InitializeAudioSequences()
        {
            // Rebuilt each round because _targetWordAudio changes; the correct sequence ends by
            // repeating the word.
            _correctAudiosList = new[] { _correctSound, _correctAudio, _targetWordAudio };
            _correctSequence = new AudioSequence(_correctAudiosList);
            _incorrectAudiosList = new[] { _incorrectSound, _incorrectAudio};
            _incorrectSequence = new AudioSequence(_incorrectAudiosList);
        }

        private void PlayIntro()
        {
            // The two intro clips play in this order as one instruction.
            _introAudios = new[] { _instruct1, _instruct2 };
            _introSequence = new AudioSequence(_introAudios);
            StateManager.WaitFor(AudioManager.PlayInstruction(_introSequence));
        }

        public override void OnLetsGoButton()
        {
            // Disposes the items that End_State leaves alive before the base class handles the
            // button.
            _spanishRewardScreen.Dispose();
            _progressDots.Dispose();
            _background.Dispose();
            base.OnLetsGoButton();
        }

        private void GetData()
        {            
            // The first entry for a word sets its audio and graphic names; later duplicates are
            // still appended to _wordList, so they fill triple slots and count toward _numOfWords.
            foreach (var i in _data.Words)
            {
                // Index 0 holds the audio name and index 1 the graphic name; CurrentDataSet reads
                // them by these positions.
                var wordList = new List<string> {i.Audio, i.Graphic};

                if (!_wordSets.ContainsKey(i.Word))
                {
                    _wordSets.Add(i.Word, wordList);
                }
                _wordList.Add(i.Word);
            }
            _numOfWords = _wordList.Count;
        }

        private void CurrentDataSet()
        {
            // Reads the triple that starts at _start; Main_State calls this only after checking
            // that _start + 3 <= _numOfWords, so all three indexes are in range.
            _targetWord = _wordList[_start];
            var distractor1 = _wordList[_start + 1];
            var distractor2 = _wordList[_start + 2];
            List<string> holder;

            // GetData added every word in _wordList as a key, so these lookups find an entry; if
            // one failed, the fields below would keep the previous round's values.
            if (!_wordSets.TryGetValue(_targetWord, out holder)) return;
            _targetWordGraphic = holder[1];
            _targetWordAudio = InitializeAudio(holder[0], AudioType.Word);
            if (!_wordSets.TryGetValue(distractor1, out holder)) return;
            _distractor1Graphic = holder[1];
            if (!_wordSets.TryGetValue(distractor2, out holder)) return;
            _distractor2Graphic = holder[1];
        }

        private void InitializeHolders()
        {
            // The target text is centred at the question box position, black with a red highlight,
            // and starts invisible for FadeInto.
            _targetWordHolder = InitializeText(_targetWord);
            _targetWordHolder.FontSize = 50;
            _targetWordHolder.ZIndex = 2;
            _targetWordHolder.SetColor(0, 0, 0);
            _targetWordHolder.RegPoint = new Point(_targetWordHolder.Width/2, _targetWordHolder.Height/2);
            _targetWordHolder.Location = new Point(400, 130);
            _targetWordHolder.SetHighlightColor(255, 0, 0);
            _targetWordHolder.Opacity = 0;
            // Holders are created from the graphic names set in CurrentDataSet; Main_State sets
            // their RegPoint and ZIndex afterward.
            _targetGraphicHolder = InitializeGraphic(_targetWordGraphic);
            _dis1GraphicHolder = InitializeGraphic(_distractor1Graphic);
            _dis2GraphicHolder = InitializeGraphic(_distractor2Graphic);
        }

        private void InitializeStartSprites()
        {
            // Done gets its normal, dim and highlighted images, and the three answer boxes share
            // the AnswerBox image.
            _doneSprite = InitializeButtonSprite("done", "done_dim", "done_hi");
            _questionBox = InitializeGraphic("QuestionBox");
            _answerBox1 = InitializeGraphic("AnswerBox");
            _answerBox2 = InitializeGraphic("AnswerBox");
            _answerBox3 = InitializeGraphic("AnswerBox");
            _answerBoxHighlight = InitializeGraphic("HiFrame");
            // ZIndex 2 keeps the highlight frame above the answer boxes.
            _answerBoxHighlight.ZIndex = 2;
        }

        private void PlaceAnswerBoxes()
        {
            // Runs before any shuffle, so box i sits at the i-th point from Init, at x 150, 400
            // and 650.
            for (var i = 0; i < _answerBoxes.Count; i++)
            {
                    _answerBoxes[i].RegPoint = new Point(_answerBoxes[i].Width / 2, _answerBoxes[i].Height /2);
                    _answerBoxes[i].Location = _boxLocations[i];
                    _answerBoxes[i].ZIndex = 1;
                    _answerBoxes[i].Opacity = 0;
            }
            _answerBoxHighlight.RegPoint = new Point(_answerBoxHighlight.Width / 2, _answerBoxHighlight.Height / 2);
        }

        private void PlaceIcons()
        {
            // After reordering, holder i takes point i, so the target picture lands on whichever
            // point comes first; BoxSelected later finds it by matching locations.
            _boxLocations.Shuffle(RandomFactory);
                for (var i = 0; i < _graphicHolderList.Count; i++)
                {
                    _graphicHolderList[i].Location = _boxLocations[i];
                    _graphicHolderList[i].Opacity = 0;
                }            
        }

        private void SelectMainBox()
        {
            _questionBox.Enable();   
            // The lambdas read _targetWordAudio and _targetWordHolder at press time, so this
            // single subscription serves every round; holding the box highlights the word and
            // releasing it removes the highlight.
            _questionBox.PressBegan += (sender, args) =>
            {               
                AudioManager.Play(_targetWordAudio);
                _targetWordHolder.Highlight();
            };
            _questionBox.PressEnded += (sender, args) =>
            {
                _targetWordHolder.Unhighlight();
            };
        }

        private void SubmitButtonSelected(object sender, PressEventArgs args)
        {
            int spot;
            // Both branches give _start / 3, the zero-based round number; for example, _start 6
            // gives dot 2.
            if (_start == 0)
            {
                spot = _start;
            }
            else
            {
                spot = _start/3;
            }
            
            if (_targetSelected)
            {
             
                // _progDots is false when an earlier Done press in this round was wrong, so a
                // later correct answer neither adds to _numCorrect nor replaces the dot or the
                // false score entry.
                if (_progDots)
                {
                    _numCorrect ++;
                    _progressDots.SetStatus(ProgressStatus.Correct, spot);
                    _scoring["es_" + _targetWord + "_vocabulary"] = true;
                }
                StateManager.GoToState(CorrectState);
            }
            else
            {
                // Marks the round as failed right away; any retry in this round reaches
                // Correct_State without scoring.
                _progDots = false;
                _progressDots.SetStatus(ProgressStatus.Incorrect, spot);
                _scoring["es_" + _targetWord + "_vocabulary"] = false;
                StateManager.GoToState(IncorrectState);
            }
        }

        private void BoxSelected(object sender, PressEventArgs args)
        {
            // sender is cast to IGraphic, so this handler expects the answer boxes as senders.
            var check = (IGraphic)sender;
            if (_answerBoxHighlight.Visible == false)
            {
                _answerBoxHighlight.Visible = true;
            }
            // The highlight moves to the pressed box; the picture in that box is identified by
            // comparing the box location with the holder locations, since each holder sits on one
            // box point.
            _answerBoxHighlight.Location = check.Location;
            if (check.Location == _targetGraphicHolder.Location)
            {
                _targetSelected = true;
                // Stopping the blink matters after Incorrect_State, which leaves the highlight
                // blinking on the target box.
                _answerBoxHighlight.StopBlinking();
            }
            else if (check.Location == _dis1GraphicHolder.Location || check.Location == _dis2GraphicHolder.Location)
            {
                _targetSelected = false;
            }
            // The first box press in a round enables Done and drops its highlighted look.
            if (!_doneSprite.IsEnabled)
            {
                _doneSprite.Unhighlight();
                _doneSprite.Enable();
            }
        }

        private WaitEvent[] FadeAway()
        {
            // Slots 0 to 2 take the answer boxes, slot 3 the question box, slots 4 to 6 the
            // pictures and slot 7 the target text; eight slots fit because _answerBoxes is built
            // with three entries.
            var fadeList = new WaitEvent[8];
            for (var i = 0; i < _answerBoxes.Count; i++)
            {
                fadeList[i] = _answerBoxes[i].FadeOut(Fade);
            }
            fadeList[3] = _questionBox.FadeOut(Fade);
            fadeList[4] = _targetGraphicHolder.FadeOut(Fade);
            fadeList[5] = _dis1GraphicHolder.FadeOut(Fade);
            fadeList[6] = _dis2GraphicHolder.FadeOut(Fade);
            fadeList[7] = _targetWordHolder.FadeOut(Fade);
            return fadeList;
        }

        private WaitEvent[] FadeInto()
        {
            // Same layout as FadeAway, but fading in; Main_State case 3 waits on it so that each
            // round's items appear together.
            var fadeList = new WaitEvent[8];
            for (var i = 0; i < _answerBoxes.Count; i++)
            {
                fadeList[i] = _answerBoxes[i].FadeIn(Fade);
            }
            fadeList[3] = _questionBox.FadeIn(Fade);
            fadeList[4] = _targetGraphicHolder.FadeIn(Fade);
            fadeList[5] = _dis1GraphicHolder.FadeIn(Fade);
            fadeList[6] = _dis2GraphicHolder.FadeIn(Fade);
            fadeList[7] = _targetWordHolder.FadeIn(Fade);
            return fadeList;
        }
    }
}
