/*
 * Runs a rhyme-matching practice activity as a chain of states: an intro, four question rounds, a
 * sliding review of the rhyme pairs, and an end screen that waits for the Let's Go button. Each
 * round, InitQuestion builds the rhyme, match and two distractor assets from the dataset entry at
 * _currentQuestionNum, and SetupQuestion places the three choice boxes on shuffled slots and
 * builds _choicesList. Press handlers then move to Correct or an incorrect state when a box is
 * dropped on the empty right-hand slot. _incorrectCount, reset each round, picks the incorrect
 * state and the score kept in _datasetScoring, which End submits; the audio overrides highlight
 * whichever box's word is playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex;
using SelvoVel.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.Attributes;
using ValneRex.Media;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Static;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.RimasPractica
{
    [ActivityVisibility(ReleaseLevel.Legacy, ReleaseVisibility.ProdBuildOnly)]
    [ProductFeature(Product.El_Sonido_de_las_Rimas)]
    public class RimasPractica : Activity
    {
        #region VARIABLES
        #region State Variable
        /// <summary>
        /// State ids used by the [State] attributes and by GoToState; inside each state method,
        /// StateManager.Interaction selects which numbered step of that state runs.
        /// </summary>
        protected const int Intro = 1;
        protected const int SetupNextQuestion = 2;
        protected const int ChooseAnswer = 3;
        protected const int FirstIncorrect = 4;
        protected const int SecondIncorrect = 5;
        protected const int Correct = 6;
        protected const int Review = 7;
        protected const int End = 8;
        #endregion State Variable

        /// <summary>
        /// Values assigned to ZIndex; the code's own comments treat a higher value as drawn above a
        /// lower one, so boxes use Layer1 or Layer2, a box being dragged Layer3 and the splash
        /// screen Layer4.
        /// </summary>
        private const int Layer1 = 1;
        private const int Layer2 = 2;
        private const int Layer3 = 3;
        private const int Layer4 = 4;

        /// <summary>
        /// Filled once in the constructor; Data is indexed by question number, and the audio
        /// overrides and the review steps read indexes 0 to 3 directly, so it needs at least four
        /// entries.
        /// </summary>
        private RimasPracticaDatasetData _data;

        /// <summary>
        /// _background is disposed when Review starts, and _reviewBackground is placed at Layer1 to
        /// replace it there.
        /// </summary>
        private IGraphic _background;
        private IGraphic _reviewBackground;
        private IGraphic _splashScreen;
        /// <summary>
        /// _leftMatchBox carries the rhyme icon and text in every round; _missingRightMatchBox is
        /// made invisible in SetupBasicActivityGraphics and serves as the drop target for every
        /// collision test, and its Location becomes the match box's final position.
        /// </summary>
        private IGraphic _leftMatchBox;
        private IGraphic _missingRightMatchBox;

        /// <summary>
        /// Recreated by InitQuestion each round and disposed by CleanUp once that round is answered
        /// correctly.
        /// </summary>
        private IGraphic _rhyme;
        private IGraphic _match;
        private IGraphic _distractor1;
        private IGraphic _distractor2;

        private IText _rhymeText;
        private IText _matchText;
        private IText _distractor1Text;
        private IText _distractor2Text;

        /// <summary>
        /// The three draggable choice boxes; only the two distractor boxes get a GraySprite, which
        /// ChoseDistractor uses to mark a wrong pick.
        /// </summary>
        private IGraphic _matchBox;
        private IGraphic _distractor1Box;
        private IGraphic _distractor2Box;

        /// <summary>
        /// Word audios named "RP_target_&lt;word&gt;_esp"; the AudioStarted and AudioStopped
        /// overrides rebuild that pattern to recognise which box's word is playing.
        /// </summary>
        private IAudio _rhymeAudio;
        private IAudio _matchAudio;
        private IAudio _distractor1Audio;
        private IAudio _distractor2Audio;
        private IAudio _incorrectAudio;
        private IAudio _correctAudio;
        private IAudio _letsGo;

        /// <summary>
        /// _instruct2En and _instruct2Es load the same name from different AudioType sources;
        /// SetupNextQuestion chooses between them.
        /// </summary>
        private IAudio _instruct1;
        private IAudio _instruct2En;
        private IAudio _instruct2Es;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _space;

        private IAudio _reviewSong;

        /// <summary>
        /// Starts at -1 so the increment in SetupNextQuestion makes the first round index 0.
        /// </summary>
        private int _currentQuestionNum = -1;
        /// <summary>
        /// Wrong drops in the current round: 0 sends the next wrong drop to FirstIncorrect, 1 to
        /// SecondIncorrect, and at Correct the count sets a score of 10, 6 or 0 out of 10.
        /// </summary>
        private int _incorrectCount = 0;

        /// <summary>
        /// The three choice slots; the list is shuffled in place each round, so a round starts from
        /// the previous round's order, and _choicesListABCOrder depends on these exact X values 50,
        /// 300 and 550.
        /// </summary>
        private List<Point> _choicePoints = new List<Point>
        {
            new Point(50,350),
            new Point(300,350),
            new Point(550,350)
        };

        /// <summary>
        /// _choicesList always holds the match at index 0, distractor 1 at index 1 and distractor 2
        /// at index 2, and the handlers index it by those positions; _choicesListABCOrder holds the
        /// same Box objects sorted by slot from left to right.
        /// </summary>
        private List<Box> _choicesList;
        private List<Box> _choicesListABCOrder;

        /// <summary>
        /// One ReviewPair per dataset entry, added by InitReview and disposed in DisposeAll.
        /// </summary>
        private List<ReviewPair> _reviewList = new List<ReviewPair>();
        #endregion VARIABLES

        /// <summary>
        /// Protected read-only access to the boxes for derived classes; each returns whatever
        /// graphic the field holds at that moment, which changes every round.
        /// </summary>
        protected IGraphic test_matchBox { get { return _matchBox; } }
        protected IGraphic test_distractor1Box { get { return _distractor1Box; } }
        protected IGraphic test_distractor2Box { get { return _distractor2Box; } }
        protected IGraphic test_missingRightMatchBox { get { return _missingRightMatchBox; } }


        //Scorekeeping: <skillname, [score, outOf]>
        private Dictionary<string, short[]> _datasetScoring = new Dictionary<string, short[]>{};


        public RimasPractica(ActivityDependencies dependencies) : base(dependencies)
        {
            // Loads the dataset selected by DataSet through a provider over DynamicDataProvider
            // before any state runs.
            _data = new RimasPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        [State(Intro)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                // Assets must exist and the cue-point handler must be on _instruct3 before any
                // later step plays it; positions and layers are set in step 1.
                case 0: //SET UP GRAPHICS, AUDIO
                    InitBasicActivityGraphics();
                    InitBasicAudio();
                    AddIntroCuePoint();
                    break;
                case 1:
                    SetupBasicActivityGraphics();
                    break;
                // The splash screen sits at Layer4 over everything while the first instruction
                // plays, then fades out before the first round is set up.
                case 2:
                    _splashScreen.Location = Point.Origin;
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 3:
                    StateManager.WaitFor(_splashScreen.FadeOut());
                    break;
                case 4:
                    StateManager.GoToState(SetupNextQuestion);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }



        [State(SetupNextQuestion)]
        public void SetupQuestion_State()        {
            switch (StateManager.Interaction)
            {
                // Runs once per round: clears the last round's drop-target highlight, advances the
                // question index, resets the wrong-drop count and creates the new round's assets.
                case 0: //New Question or reset stuff
                    if (_leftMatchBox.IsEnabled) _leftMatchBox.Disable();
                    _missingRightMatchBox.Unhighlight();
                    _currentQuestionNum++;  //Initialized to -1
                    _incorrectCount = 0;    //Reset incorrect count for new question
                    InitQuestion();         //Init question elements
                    break;
                case 1:
                    SetupQuestion();        //Setup question elements: location, zIndex, etc.
                    break;
                // On the first round with English as L1, the Global instruction plays before the
                // rhyme word; every other round and language uses the Local one. The sequence
                // itself is not waited on; a fixed 3500 ms delay holds this step.
                case 2:                                                  
                    if(_currentQuestionNum == 0 && Student.L1 == Language.English)
                    {
                        AudioManager.Play(new AudioSequence(_instruct2En,_rhymeAudio));
                    }
                    else
                    {
                        AudioManager.Play(new AudioSequence(_instruct2Es, _rhymeAudio));
                    }
                    StateManager.WaitFor(Delay(3500));
                    break;
                // These handlers attach to the box graphics InitQuestion just created and read
                // _choicesList, so this step must come after SetupQuestion in step 1.
                case 3: //Enable space presses for choice boxes
                    ChoicesPressBegan(); //for choices boxes to play their Audios
                    RhymePressBegan();   //for rhyme box to play its audio
                    MatchBoxPressEnded();
                    DistractorBoxesPressEnded();

                    _matchBox.Enable();
                    _distractor1Box.Enable();
                    _distractor2Box.Enable();
                    _leftMatchBox.Enable();

                    _matchBox.Dragging.IsEnabled = true;
                    _distractor1Box.Dragging.IsEnabled = true;
                    _distractor2Box.Dragging.IsEnabled = true;
                    break; 
                // Example: with the match at X=550, distractor 1 at X=50 and distractor 2 at
                // X=300, the sequence plays distractor 1, distractor 2, then the match, each after
                // _space, and the audio overrides highlight each box while its word plays.
                case 4: 
                    //Plays all three boxes - always in ABC order of boxes, so
                    //students get used to a set order for the boxes.
                    if(_currentQuestionNum == 0 && _data.DatasetNum == 1) //The first question of Dataset 1
                    {
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_space, _choicesListABCOrder[0].BoxAudio,
                                                                                 _space, _choicesListABCOrder[1].BoxAudio,
                                                                                 _space, _choicesListABCOrder[2].BoxAudio,
                                                                                 _space, _instruct3))); 
                    }
                    else  //Plays the three boxes without the instruction
                    {
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_space, _choicesListABCOrder[0].BoxAudio,
                                                                                 _space, _choicesListABCOrder[1].BoxAudio,
                                                                                 _space, _choicesListABCOrder[2].BoxAudio)));
                    } 
                    EnableUserInput(15000, false); 
                    AudioManager.SetLastInstruction(_instruct3); 
                    break;                    
                case 5:
                    StateManager.GoToState(ChooseAnswer);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }    
        }


        /// <summary>
        /// No step here leaves this state; the PressEnded handlers on the choice boxes call
        /// GoToState to move to Correct, FirstIncorrect or SecondIncorrect.
        /// </summary>
        [State(ChooseAnswer)]
        public void ChooseAnswer_State()
        {
            switch (StateManager.Interaction)
            {
                //NOTE: FirstIncorrect is reached through the distractor boxes' PressEnded
                //NOTE: Correct is handled by MatchBox PressEnded
                case 0: //Input enabled until user inputs a box (MatchBox OR Distractor Box)
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }         
        }



        [State(FirstIncorrect)]
        public void FirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                // ChoseDistractor must run before getStillAvailableOptionsAudios, which finds the
                // remaining distractor by checking which distractor box is still enabled after the
                // wrong one is disabled.
                case 0:
                    LoggingManager.Debug("FIRST INCORRECT STATE");
                    _incorrectCount++;
                    ChoseDistractor(); 
                    IAudio[] newChoices = getStillAvailableOptionsAudios();
                    // Example: match at X=300 and the remaining distractor at X=50 gives
                    // newChoices in the order distractor, match, so after the rhyme the two
                    // remaining options replay from left to right.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_incorrectAudio, _instruct5,
                                                                             _rhymeAudio, _space,
                                                                             newChoices[0], _space,
                                                                             newChoices[1])));
                    break;

                case 1:
                    StateManager.GoToState(ChooseAnswer);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }  
        }

        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                // ChoseDistractor grays and disables this second wrong pick; the audio then
                // repeats the rhyme and names the match word, and step 1 highlights the match box
                // as the answer.
                case 0: //instructional audio, enable box again
                    LoggingManager.Debug("SECOND INCORRECT STATE");
                    _incorrectCount++;
                    ChoseDistractor();
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_incorrectAudio, _rhymeAudio, _instruct6, _matchAudio)));
                    break;
                case 1:
                    //Re-highlight match target box, change state back to choosing
                    _matchBox.Highlight();
                    StateManager.GoToState(ChooseAnswer);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            } 
        }


        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                // Input is turned off first so no further drag can change state while the match
                // box is moved into the empty slot and the pair is announced.
                case 0:
                    LoggingManager.Debug("CORRECT BOX CHOSEN STATE");
                    UserInput.Disable();
                    
                    //Move matchbox into the missing right box's place
                    _matchBox.Location = _missingRightMatchBox.Location;
                    _missingRightMatchBox.Unhighlight();
                    break;
                case 1:
                    // The match box can still carry the highlight its PressMoved handler set
                    // during the drag.
                    if (_matchBox.IsHighlighted)
                        _matchBox.Unhighlight();

                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_correctAudio, _rhymeAudio, _space, _matchAudio,_space)));
                    break;
                // CleanUp disposes this round's icons, boxes, audios and texts, including the
                // match box that was just moved into the slot, before the next round or the
                // review.
                case 2:
                    CleanUp();
                    StateManager.WaitFor(Delay(1));
                    break;
                // Example: one wrong drop before the correct one leaves _incorrectCount at 1 and
                // stores {6, 10}; indexes 0, 1 and 2 lead to another round and index 3 to Review,
                // so there are four rounds.
                case 3:
                    //Scorekeeping
                    if (_incorrectCount == 0)
                    {
                        // Keyed by the entry's SkillName, so a later question with the same skill
                        // overwrites the earlier score.
                        _datasetScoring[_data.Data[_currentQuestionNum].SkillName] = new short[] { 10, 10 };
                    }
                    else if (_incorrectCount == 1)
                    {
                        _datasetScoring[_data.Data[_currentQuestionNum].SkillName] = new short[] { 6, 10 };
                    }
                    //If its the third attempt
                    else
                    {
                        _datasetScoring[_data.Data[_currentQuestionNum].SkillName] = new short[] { 0, 10 };
                    }

                    //If there are more questions, go to the next one, else review/end
                    if (_currentQuestionNum < 3)
                        StateManager.GoToState(SetupNextQuestion);
                    else
                        StateManager.GoToState(Review);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }   
        }


        [State(Review)]
        public void Review_State()
        {
            switch (StateManager.Interaction)
            {
                // The question screen's background and left box are disposed and the review
                // background and song take over; the song is not waited on and keeps playing
                // across the following steps.
                case 0:
                    LoggingManager.Debug("Review STATE");
                    _leftMatchBox.Dispose();
                    _background.Dispose();

                    _reviewBackground.ZIndex = Layer1;
                    _reviewBackground.Location = Point.Origin;
                    AudioManager.Play(_reviewSong);

                    InitReview();
                    break;
                // SetupReview parks every pair to the right of the screen area used by the
                // questions before any pair slides in.
                case 1:
                    SetupReview();
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 2:
                    // Each later step slides the previous pair out while the next slides in,
                    // addressing pairs 0 to 3 by index; after the 1500 ms lead the waits add up to
                    // 4000 + 4200 + 4400 + 6000 + 2000 = 20600 ms before the song is disposed.
                    _reviewList[0].SlideBoxesIn();
                    StateManager.WaitFor(Delay(4000));
                    break;
                case 3:
                    _reviewList[0].SlideBoxesOut();
                    _reviewList[1].SlideBoxesIn();
                    StateManager.WaitFor(Delay(4200));
                    break;
                case 4:
                    _reviewList[1].SlideBoxesOut();
                    _reviewList[2].SlideBoxesIn();
                    StateManager.WaitFor(Delay(4400));
                    break;
                case 5:
                    _reviewList[2].SlideBoxesOut();
                    _reviewList[3].SlideBoxesIn();
                    StateManager.WaitFor(Delay(6000));
                    break;
                case 6:
                    _reviewList[3].SlideBoxesOut();
                    StateManager.WaitFor(Delay(2000));
                    break;
                case 7:
                    _reviewSong.Dispose();
                    StateManager.GoToState(End);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }   
        }

        
        [State(End)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                // Scores are submitted first, then the boxes and nav bar are set up; playing
                // "RP_letsgo" makes AudioManager_AudioStarted flash the Let's Go button until
                // AudioManager_AudioStopped sees that audio end.
                case 0:
                    LoggingManager.Debug("END STATE");
                    SetPercentageScoresData(_datasetScoring);
                    _matchBox.Disable();
                    _leftMatchBox.Disable();
                    _distractor1Box.Disable();
                    _distractor2Box.Disable();
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000, false);
                    AudioManager.PlayInstruction(_letsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region helper functions


        /// <summary>
        /// Instruction and feedback audios loaded once for the whole activity; the per-round word
        /// audios are loaded separately in InitQuestion.
        /// </summary>
        private void InitBasicAudio()
        {
            _instruct1 = InitializeAudio("RP_instruct_1", AudioType.Local);
            _instruct2En = InitializeAudio("RP_instruct_2", AudioType.Global);
            _instruct2Es = InitializeAudio("RP_instruct_2", AudioType.Local);
            // _instruct3 is the clip the intro cue point is attached to, and its name
            // "RP_instruct_3" is what AudioManager_AudioStopped checks to stop the drop-target
            // flash.
            _instruct3 = InitializeAudio("RP_instruct_3", AudioType.SharedLibrary);
            _instruct4 = InitializeAudio("RP_instruct_4", AudioType.SharedLibrary);
            _instruct5 = InitializeAudio("RP_instruct_5", AudioType.SharedLibrary);
            _instruct6 = InitializeAudio("RP_instruct_6", AudioType.SharedLibrary);
            _space = InitializeAudio("rp_space", AudioType.Shared);
            
            _incorrectAudio = InitializeAudio("rp_incorrect", AudioType.Shared);
            _correctAudio   = InitializeAudio("rp_correct", AudioType.Shared);
            _letsGo         = InitializeAudio("RP_letsgo", AudioType.Local);

            _reviewSong = InitializeAudio("ReviewSong", AudioType.Local);
        }

        /// <summary>
        /// Both slots use the same box and highlight graphics; the right one is kept hidden and
        /// only acts as the drop target.
        /// </summary>
        private void InitBasicActivityGraphics()
        {
            _background         = InitializeGraphic("rhyme_bg");
            _reviewBackground   = InitializeGraphic("bg_end_activity");
            _splashScreen       = InitializeGraphic("splashscreen_practica");
            _leftMatchBox       = InitializeGraphic("icon_box");
            _missingRightMatchBox   = InitializeGraphic("icon_box");
            _leftMatchBox.HighlightSprite        = InitializeGraphic("icon_box_hi");
            _missingRightMatchBox.HighlightSprite = InitializeGraphic("icon_box_hi");
        }

        private void SetupBasicActivityGraphics()
        {
            _background.Location            = Point.Origin; 
            _leftMatchBox.Location          = new Point(196, 52);
            _missingRightMatchBox.Location  = new Point(400, 52);
            // The left highlight at (194, 50) sits 2 px up and left of its box at (196, 52), the
            // same offset the choice boxes' highlights get in SetupQuestion.
            _leftMatchBox.HighlightSprite.Location   = new Point(194, 50);
            _missingRightMatchBox.HighlightSprite.Location = new Point(403, 52);
            _missingRightMatchBox.Visible   = false;

            _background.ZIndex              = Layer1;
            _leftMatchBox.ZIndex            = Layer2;
            _missingRightMatchBox.ZIndex    = Layer2;
            _splashScreen.ZIndex            = Layer4;
            _leftMatchBox.HighlightSprite.ZIndex     =  Layer2;
            _missingRightMatchBox.HighlightSprite.ZIndex = Layer2;
        }


        /// <summary>
        /// Graphics are named "icon_" plus the entry's English field, while audio and text use the
        /// plain field.
        /// </summary>
        private void InitQuestion()
        {
            RimasPracticaData questionData = _data.Data[_currentQuestionNum];
            _rhyme = InitializeGraphic("icon_" + questionData.RhymeEng);
            _match = InitializeGraphic("icon_" + questionData.MatchEng);
            _distractor1 = InitializeGraphic("icon_" + questionData.Distractor1Eng);
            _distractor2 = InitializeGraphic("icon_" + questionData.Distractor2Eng);

            // New box graphics every round, so the handlers added in SetupNextQuestion step 3
            // belong to these objects.
            _matchBox       = InitializeGraphic("icon_box");
            _distractor1Box = InitializeGraphic("icon_box");
            _distractor2Box = InitializeGraphic("icon_box");

            _matchBox.HighlightSprite = InitializeGraphic("icon_box_hi");
            _distractor1Box.HighlightSprite = InitializeGraphic("icon_box_hi");
            _distractor2Box.HighlightSprite = InitializeGraphic("icon_box_hi");

            _distractor1Box.GraySprite = InitializeGraphic("icon_box_gray");
            _distractor2Box.GraySprite = InitializeGraphic("icon_box_gray");

            // Names are built as "RP_target_" + word + "_esp", the same form the audio overrides
            // rebuild to match a playing audio to its box.
            _rhymeAudio = InitializeAudio("RP_target_"+questionData.Rhyme+"_esp", AudioType.Local);
            _matchAudio = InitializeAudio("RP_target_" + questionData.Match + "_esp", AudioType.Local);
            _distractor1Audio = InitializeAudio("RP_target_" + questionData.Distractor1 + "_esp", AudioType.Local);
            _distractor2Audio = InitializeAudio("RP_target_" + questionData.Distractor2 + "_esp", AudioType.Local);

            _rhymeText = InitializeText(questionData.Rhyme);
            _matchText = InitializeText(questionData.Match);
            _distractor1Text  = InitializeText(questionData.Distractor1);
            _distractor2Text  = InitializeText(questionData.Distractor2);
        }

        /// <summary>
        /// Builds a rhyme box and a match box for every dataset entry, each pairing a box graphic
        /// with its icon and word text, for the review slideshow.
        /// </summary>
        private void InitReview()
        {
            for (int index = 0; index < _data.Data.Count; index++)
            {
                RimasPracticaData questionData = _data.Data[index];

                IGraphic RhymeIcon      = InitializeGraphic("icon_" + questionData.RhymeEng);
                IGraphic MatchIcon      = InitializeGraphic("icon_" + questionData.MatchEng);
                IGraphic rhymeBoxGraph  = InitializeGraphic("icon_box");
                IGraphic matchBoxGraph  = InitializeGraphic("icon_box");
                IText    rhymeText      = InitializeText(questionData.Rhyme);
                IText    matchText      = InitializeText(questionData.Match);

                ReviewBox rhymeBox = new ReviewBox(rhymeBoxGraph, RhymeIcon, rhymeText);
                ReviewBox matchBox = new ReviewBox(matchBoxGraph, MatchIcon, matchText);
                
                ReviewPair reviewPair = new ReviewPair(rhymeBox, matchBox);
                _reviewList.Add(reviewPair);
            }
        }

        /// <summary>
        /// Within each pair, text details and centred reg points are set before PlaceIconOnBox and
        /// PlaceTextOnBox, which place the elements by those reg points and the box size.
        /// </summary>
        private void SetupReview()
        {
            for (int index = 0; index < _reviewList.Count; index++)
            {
                ReviewPair pairs = _reviewList[index];
                ReviewBox rhymeBox = pairs.RhymeBox;
                ReviewBox matchBox = pairs.MatchBox;
                
                //CENTER the reg point of Icon and Text
                rhymeBox.SetTextDetails();
                matchBox.SetTextDetails();
                rhymeBox.CenterIconRegPoints();
                matchBox.CenterIconRegPoints();

                //Place the Icon/Text according to their reg points and size of box
                rhymeBox.PlaceIconOnBox();
                matchBox.PlaceIconOnBox();

                //Initially places it to the right, so it can be "slid in."
                rhymeBox.Box.Location = new Point(1000, 194);
                // The rhyme box starts at X=1000 and the match box 316 px further right at X=1316,
                // both at Y=194, the positions from which each pair is slid in.
                matchBox.Box.Location = new Point(1316, 194);
                

                rhymeBox.PlaceTextOnBox();
                matchBox.PlaceTextOnBox();


                //Set all the zIndex so they stack correctly
                matchBox.Box.ZIndex = 1; 
                // Boxes at 1 and icons and text at 2 so each box is drawn beneath its contents.
                rhymeBox.Box.ZIndex = 1; 
                matchBox.Icon.ZIndex = 2;
                rhymeBox.Icon.ZIndex = 2; 
                rhymeBox.Text.ZIndex = 2;
                matchBox.Text.ZIndex = 2;
            }
        }


        /// <summary>
        /// Example: a text 120 wide and 30 high gets reg point (60, 15), so the later Location of
        /// (108, 165) puts the word's centre at that point in its box.
        /// </summary>
        private void SetUpText(IText text)
        {
            //Set Up Text
            text.TextAlignment = TextAlignment.Center;
            text.FontFamily = FontFamily.Arial;
            text.FontSize = 26;
            //CENTERED THE REGPOINT ON THE TEXT, SO IT LINES UP PROPERLY!
            text.RegPoint = new Point(text.Width / 2, text.Height / 2);
        }

        /// <summary>
        /// Icons and texts are reparented to their boxes first, so the locations set afterwards
        /// place them within the parent box.
        /// </summary>
        private void SetupQuestion()
        {
            _rhyme.ChangeParentTo(_leftMatchBox);
            _match.ChangeParentTo(_matchBox);
            _distractor1.ChangeParentTo(_distractor1Box);
            _distractor2.ChangeParentTo(_distractor2Box);
            _rhymeText.ChangeParentTo(_leftMatchBox);
            _matchText.ChangeParentTo(_matchBox);
            _distractor1Text.ChangeParentTo(_distractor1Box);
            _distractor2Text.ChangeParentTo(_distractor2Box);

            SetUpText(_rhymeText);
            SetUpText(_matchText);
            SetUpText(_distractor1Text);
            SetUpText(_distractor2Text);

            //Set reg points according to their size (they can be different heights/widths) for center position
            _rhyme.RegPoint = new Point(_rhyme.Width / 2, _rhyme.Height / 2);
            // Example: an icon 80 by 60 gets reg point (40, 30), so the location set below places
            // its centre rather than its corner.
            _match.RegPoint = new Point(_match.Width / 2, _match.Height / 2);
            _distractor1.RegPoint = new Point(_distractor1.Width / 2, _distractor1.Height / 2);
            _distractor2.RegPoint = new Point(_distractor2.Width / 2, _distractor2.Height / 2);

            //Positions all icons at the center of their parent box
            _rhyme.Location = new Point(_matchBox.Width / 2, _matchBox.Height / 2);
            _match.Location = new Point(_matchBox.Width / 2, _matchBox.Height / 2);
            _distractor1.Location = new Point(_matchBox.Width / 2, _matchBox.Height / 2);
            _distractor2.Location = new Point(_matchBox.Width / 2, _matchBox.Height / 2);


            //Shuffle choice point's order and then place boxes accordingly to get
            //random position of the boxes on each question
            _choicePoints.Shuffle(RandomFactory);
            // Example: a shuffle to (550,350), (50,350), (300,350) puts the match box on the
            // right, distractor 1 on the left and distractor 2 in the middle.
            _matchBox.Location = _choicePoints[0];
            _distractor1Box.Location = _choicePoints[1];
            _distractor2Box.Location = _choicePoints[2];
            
            // Highlight sprites sit 2 px up and left of their box; a box at (300, 350) gets its
            // highlight at (298, 348).
            _matchBox.HighlightSprite.Location = _choicePoints[0] + new Point(-2, -2);
            _distractor1Box.HighlightSprite.Location = _choicePoints[1] + new Point(-2, -2);
            _distractor2Box.HighlightSprite.Location = _choicePoints[2] + new Point(-2, -2);

            //Making the corresponding gray box sprites to each distractor box; gray for when they want to go back to a box that was once chose but was wrong.
            _distractor1Box.GraySprite.Location = _choicePoints[1];
            // Gray sprites sit exactly on the two distractor slots.
            _distractor2Box.GraySprite.Location = _choicePoints[2];

            //Text locs
            _rhymeText.Location = new Point(108, 165);
            _matchText.Location = new Point(108, 165);
            _distractor1Text.Location = new Point(108, 165);
            _distractor2Text.Location = new Point(108, 165);

            //z-index management: all boxes should be "underneath" icons/text
            _matchBox.ZIndex = Layer1;
            // Boxes rest at Layer1; a pressed box is raised to Layer3 by ChoicesPressBegan and set
            // to Layer2 when released.
            _distractor1Box.ZIndex = Layer1;
            _distractor2Box.ZIndex = Layer1;

            //Icons and Text should be one layer above the boxes
            _rhyme.ZIndex = Layer2;
            _distractor1.ZIndex = Layer2;
            _distractor2.ZIndex = Layer2;
            //Text:
            _rhymeText.ZIndex = Layer2;
            _matchText.ZIndex = Layer2;
            _distractor1Text.ZIndex = Layer2;
            _distractor2Text.ZIndex = Layer2;

            //Gray boxes should be above the distractors
            _distractor1Box.GraySprite.ZIndex = Layer3;
            // At Layer3 the gray sprites cover the distractor icons and texts at Layer2.
            _distractor2Box.GraySprite.ZIndex = Layer3;

            _matchBox.HighlightSprite.ZIndex = Layer1;
            _distractor1Box.HighlightSprite.ZIndex = Layer1;
            _distractor2Box.HighlightSprite.ZIndex = Layer1;

            // Each Box records the slot its box started on; missed drops and wrong picks return
            // boxes to these BoxOrigPoint values.
            _choicesList = new List<Box>{new Box(_matchBox,_matchAudio, _matchBox.Location),                         
                                      new Box(_distractor1Box,_distractor1Audio, _distractor1Box.Location),
                                      new Box(_distractor2Box,_distractor2Audio, _distractor2Box.Location)}; 
            
            // Filled by slot X; continuing the shuffle example, index 0 gets distractor 1 (X=50),
            // index 1 distractor 2 (X=300) and index 2 the match (X=550), each slot matching
            // exactly one Box.
            _choicesListABCOrder = new List<Box>{null, null, null};
            foreach (Box item in _choicesList)
            {
                if (item.BoxOrigPoint.X == 50)
                    _choicesListABCOrder[0] = item;
                if(item.BoxOrigPoint.X == 300)
                    _choicesListABCOrder[1] = item;
                if (item.BoxOrigPoint.X == 550)
                    _choicesListABCOrder[2] = item;
            }
        }

        /// <summary>
        /// Adds a highlight event to dotted box location.
        /// </summary>
        private void AddIntroCuePoint()
        {
            // Starts flashing the drop target at a cue point inside _instruct3;
            // AudioManager_AudioStopped stops it when "RP_instruct_3" ends. The handler is added
            // once, in the intro, and stays for every later play of _instruct3.
            _instruct3.CuePointReached += new CuePointReachedEventHandler(
                delegate (object sender, CuePointReachedEventArgs args){
                                                _missingRightMatchBox.StartFlashing();});
        }


        /// <summary>
        /// Gets the audios of the match and of the distractor still available, in left-to-right order.
        /// </summary>
        private IAudio[] getStillAvailableOptionsAudios()
        {
            // Whichever distractor box is still enabled counts as the remaining option, which
            // depends on ChoseDistractor having disabled the wrong one first.
            Box stillAvailableOpts  = (_distractor1Box.IsEnabled)? _choicesList[1] : _choicesList[2];
            IAudio tempRM           = _matchAudio;
            IAudio tempStillAvailOp = stillAvailableOpts.BoxAudio;
            
            //If they are in reverse order
            if(stillAvailableOpts.BoxOrigPoint.X < _choicesList[0].BoxOrigPoint.X)
            {
                // The remaining distractor is left of the match, so its audio comes first to keep
                // left-to-right order.
                tempRM          = stillAvailableOpts.BoxAudio;
                tempStillAvailOp= _matchAudio;
            }
            // Returns two audios, which FirstIncorrect plays after the rhyme.
            return new IAudio[] { tempRM, tempStillAvailOp };
        }


        /// <summary>
        /// Collision is tested before the boxes return to their slots; moving them first would
        /// leave no box on the target and nothing would be grayed.
        /// </summary>
        private void ChoseDistractor()
        {
            _missingRightMatchBox.Unhighlight();

            if(_distractor1Box.IsCollidingWith(_missingRightMatchBox))
            {
                _distractor1Box.Disable();
                _distractor1Box.Gray();
                _distractor1Box.Visible = true;
            } 
            if(_distractor2Box.IsCollidingWith(_missingRightMatchBox))
            {
                _distractor2Box.Disable();
                _distractor2Box.Gray();
                _distractor2Box.Visible = true;
            }

            // Both distractors return to their recorded slots, including one that was not dropped.
            _distractor1Box.Location = _choicesList[1].BoxOrigPoint;
            _distractor2Box.Location = _choicesList[2].BoxOrigPoint;
        }


        /// <summary>
        /// Releases only this round's assets; the backgrounds, instruction audios and the two slot
        /// boxes stay for the next round.
        /// </summary>
        private void CleanUp()
        {
            _rhyme.Dispose();
            _match.Dispose();
            _distractor1.Dispose();
            _distractor2.Dispose();

            _matchBox.Dispose();
            _distractor1Box.Dispose();
            _distractor2Box.Dispose();

            _matchAudio.Dispose();
            _rhymeAudio.Dispose();
            _distractor1Audio.Dispose();
            _distractor2Audio.Dispose();

            _rhymeText.Dispose();
            _matchText.Dispose();
            _distractor1Text.Dispose();
            _distractor2Text.Dispose();
        }
    

        /// <summary>
        /// With _incorrectCount at 2 or more neither branch applies, so a further wrong drop leaves
        /// the state unchanged.
        /// </summary>
        private void GoToRightIncorrectState()
        {
            if (_incorrectCount == 0)
                StateManager.GoToState(FirstIncorrect);
            else if (_incorrectCount == 1)
                StateManager.GoToState(SecondIncorrect);
        }
        #endregion


        #region event handling functions

        /// <summary>
        /// The handler reads _rhymeAudio at press time, so it plays the rhyme word of the round in
        /// progress.
        /// </summary>
        private void RhymePressBegan()
        {
            _leftMatchBox.PressBegan += new EventHandler<PressEventArgs>(
                delegate (object sender, PressEventArgs args){ AudioManager.Play(_rhymeAudio);});
        }

        /// <summary>
        /// For each choice box, pressing raises it above the others and plays its word; moving
        /// highlights it and highlights the drop target only while the two overlap, giving feedback
        /// before release.
        /// </summary>
        private void ChoicesPressBegan()
        {           
            foreach (Box choiceObj in _choicesList)
            {
                IGraphic choice = choiceObj.BoxGraphic;
                // choice and choiceObj are separate for each iteration, so each handler acts on
                // its own box and audio.
                choice.PressBegan += new EventHandler<PressEventArgs>(
                    delegate (object sender, PressEventArgs args){ 
                        choice.ZIndex = Layer3; //Move to top layer
                        AudioManager.Play(choiceObj.BoxAudio);});
                    choice.PressMoved += new EventHandler<PressEventArgs>(
                    delegate (object sender, PressEventArgs args) {
                        choice.Highlight();
                        if (choice.IsCollidingWith(_missingRightMatchBox))
                        {
                            _missingRightMatchBox.Highlight();
                        }
                        else
                        {
                            _missingRightMatchBox.Unhighlight();
                        }
                     });
            }
        }

        private void MatchBoxPressEnded()
        {
            // A drop on the target advances to Correct; any other drop returns the match box to
            // its slot from _choicesList[0] and clears its drag highlight.
            _matchBox.PressEnded += new EventHandler<PressEventArgs>(
                delegate (object sender, PressEventArgs args){
                _matchBox.ZIndex = Layer2;
                if (_matchBox.IsCollidingWith(_missingRightMatchBox))
                    StateManager.GoToState(Correct);
                else
                {
                    _matchBox.Location = _choicesList[0].BoxOrigPoint;
                    _matchBox.Unhighlight();
                }
                });
        }

        private void DistractorBoxesPressEnded()
        {
            // Starts at 1 to skip the match at index 0, whose drops are handled in
            // MatchBoxPressEnded.
            for(int i = 1; i < _choicesList.Count; i++)
            {
                IGraphic choice = _choicesList[i].BoxGraphic;
                choice.PressEnded += new EventHandler<PressEventArgs>(
                    delegate (object sender, PressEventArgs args){
                        choice.Unhighlight();
                        choice.ZIndex = Layer2;
                        
                        // A distractor dropped on the target counts as a wrong answer; otherwise
                        // it returns to its recorded slot, chosen by comparing the graphic with
                        // the two distractor fields.
                        if (choice.IsCollidingWith(_missingRightMatchBox))
                        {
                            GoToRightIncorrectState();
                        }
                        else
                        {
                            if(choice.Equals(_distractor1Box)) choice.Location = _choicesList[1].BoxOrigPoint;
                            if(choice.Equals(_distractor2Box)) choice.Location = _choicesList[2].BoxOrigPoint;
                        }
                    });
            }            
        }

        #endregion

        #region overrides

        /// <summary>
        /// Rebuilds each entry's word audio names and compares them with the starting audio; the i
        /// == _currentQuestionNum test limits highlighting to the current round's words even if
        /// another entry uses the same word. Example: when the current Match audio starts,
        /// _matchBox is highlighted until the stop override clears it.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            base.AudioManager_AudioStarted(sender, e);
            string name = e.Audio.AudioName;
            string prefix = "RP_target_";
            string suffix = "_esp";

            // Loops over entries 0 to 3, so _data.Data must hold at least four items.
            for(int i = 0; i < 4; i++)
            {
                if(name.Equals(prefix+_data.Data[i].Rhyme+suffix)      && i == _currentQuestionNum)    _leftMatchBox.Highlight();
                if(name.Equals(prefix+_data.Data[i].Match+suffix)      && i == _currentQuestionNum)    _matchBox.Highlight();
                if(name.Equals(prefix+_data.Data[i].Distractor1+suffix)&& i == _currentQuestionNum)    _distractor1Box.Highlight();
                if(name.Equals(prefix+_data.Data[i].Distractor2+suffix)&& i == _currentQuestionNum)    _distractor2Box.Highlight();
            }
            if(name.Equals("RP_letsgo")) NavBar.StartFlashing(NavBarButton.LetsGo);
        }

        /// <summary>
        /// Mirrors the start override: clears the highlight when a word ends, and stops the Let's
        /// Go flash and the drop-target flash that the intro cue point started.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            base.AudioManager_AudioStopped(sender, e);
            string name = e.Audio.AudioName;
            string prefix = "RP_target_";
            string suffix = "_esp";

            for(int i = 0; i < 4; i++)
            {
                if(name.Equals(prefix+_data.Data[i].Rhyme+suffix)      && i == _currentQuestionNum)    _leftMatchBox.Unhighlight();
                if(name.Equals(prefix+_data.Data[i].Match+suffix)      && i == _currentQuestionNum)    _matchBox.Unhighlight();
                if(name.Equals(prefix+_data.Data[i].Distractor1+suffix)&& i == _currentQuestionNum)    _distractor1Box.Unhighlight();
                if(name.Equals(prefix+_data.Data[i].Distractor2+suffix)&& i == _currentQuestionNum)    _distractor2Box.Unhighlight();
            }
            if(name.Equals("RP_letsgo")) NavBar.StopFlashing(NavBarButton.LetsGo);
            if(name.Equals("RP_instruct_3"))  _missingRightMatchBox.StopFlashing();
        }

        /// <summary>
        /// Disposes the remaining assets; called when the Let's Go button is pressed.
        /// </summary>
        private void DisposeAll()
        {
            // Releases the drop target, the current choice fields, the instruction audios and
            // every review pair.
            _missingRightMatchBox.Dispose();

            _match.Dispose();
            _distractor1.Dispose();
            _distractor2.Dispose();
            
            _matchBox.Dispose();
            _distractor1Box.Dispose();
            _distractor2Box.Dispose();
            
            _instruct1.Dispose();
            _instruct2En.Dispose();
            _instruct2Es.Dispose();
            _instruct3.Dispose();
            _instruct4.Dispose();
            _instruct5.Dispose();
            _instruct6.Dispose();

            for (int index = 0; index < _reviewList.Count; index++)
            {
                _reviewList[index].Dispose();
            }
        }


        /// <summary>
        /// Assets are released before the base class handles the button.
        /// </summary>
        public override void OnLetsGoButton()
        {
            DisposeAll();
            base.OnLetsGoButton();
        }
        #endregion
    }
}
